/*
 * Offers one item for coins. OnLoad receives a conversion id, looks up its ItemConvert and fills
 * in the price, icon and amount. On refill, a player with enough coins gets the item and is
 * charged, and an analytics event is logged. Otherwise the shop dialog opens; while it is open,
 * the home screen's coin and life buttons are raised to the dialog layer, and they are returned
 * when it closes. The looked-up ItemConvert is kept in a field that the refill handler reads
 * later.
 */
using System.Collections.Generic;
using UnityEngine;
using SYVORIX.UIFrame;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RalbeVex.Public;
using DG.Tweening;
using TMPro;
using SelbeRix.Analytics.GTA;
using SelbeRix.Common;

public class BuyPropDialog : AY_DialogView
{
    public TextMeshProUGUI coinCount;
    public Image itemImg;
    public TextMeshProUGUI itemCount;

    private ItemConvert itemConvert;

    public BuyPropDialog()
    {

    }

    /// <summary>
    /// args is expected to be the conversion id string; a non-string value becomes null through the
    /// as cast before the lookup.
    /// </summary>
    public override void OnLoad(object args)
    {
        base.OnLoad(args);
        var convertId = args as string;
        itemConvert = HPMgr.Instance.GetItemConvert(convertId, 0);
        InitDailyItem(itemConvert);
    }

    void OnBtnRefillClick()
    {
        // The affordability check uses <=, so an exact balance is enough: a price of 50 with 50
        // coins buys the item.
        if (itemConvert.coinCount <= GoodsManager.coinCount)
        {
            // The dialog closes first, then the purchase is logged, the goods are increased and
            // the coins are deducted, in that order.
            OnBtnCloseDialogClick();
            LogBuyItemGTA(itemConvert.item.itemType, itemConvert.item.itemCount);
            GoodsManager.IncreaseGoods(itemConvert.item.itemType, itemConvert.item.itemCount, 101, true);
            GoodsManager.DecreaseCoin(itemConvert.coinCount);
        }
        else
        {
            // Not enough coins: opens the shop instead. The listener raises the home buttons once
            // the shop reports ANIM_STATE_OPENED and restores them on ANIM_STATE_CLOSE; a new
            // listener is added on every such click.
            viewManager.PopupDialogByDef("ShopDialog", "false");
            var dlg = viewManager.GetDialog("ShopDialog");

            dlg.onAnimStateChanged.AddListener((int animState) => {
                if (animState == AY_DialogView.ANIM_STATE_OPENED)
                {
                    PopUpBtns();

                }
                else if (animState == AY_DialogView.ANIM_STATE_CLOSE)
                {
                    PopBackBtns();
                }
            });
        }
    }

    void OnQuAction(bool isPopQu)
    {
        // Looks up the HomeScreen in the scene each time; if none is found, nothing happens.
        var homeScreen = GameObject.FindObjectOfType<HomeScreen>();
        if (homeScreen)
        {
            if (isPopQu)
                homeScreen.OnPopQuByClickRate();
            else
                homeScreen.OnCloseQu();
        }
            
    }

    public void PopUpBtns()
    {
        var homeScreen = GameObject.FindObjectOfType<HomeScreen>();
        if (homeScreen)
        {
            // Both home buttons are moved to the dialog layer at the EggActBtn level; PopBackBtns
            // undoes this with BackToPreLayer.
            viewManager.PopupToLayer(homeScreen.moreCoinBtn.transform, Layers.Dialog, true, (int)LayerLevel.EggActBtn, false);
            viewManager.PopupToLayer(homeScreen.moreLifeBtn.transform, Layers.Dialog, true, (int)LayerLevel.EggActBtn, false);
        }
        OnQuAction(true);
    }

    public void PopBackBtns()
    {
        var homeScreen = GameObject.FindObjectOfType<HomeScreen>();
        if (homeScreen)
        {
            viewManager.BackToPreLayer(homeScreen.moreCoinBtn.transform);
            viewManager.BackToPreLayer(homeScreen.moreLifeBtn.transform);
        }
        OnQuAction(false);
    }

    private void LogBuyItemGTA(string id, int num)
    {
        // Builds the item_buywithcoin event from the item type, the count and, under
        // Function_Name, the top level's eTryTimes value with default "0". The three booster ids
        // also report the battle screen's leftSteps text.
        Dictionary<ParamKey, string> param = new Dictionary<ParamKey, string>();
        param.Add(ParamKey.Item_Type, id);
        param.Add(ParamKey.Item_Num, num.ToString());
        param.Add(ParamKey.Function_Name, PlayerArchiveDataMngr.Instance.GetLevelData(PlayerArchiveDataMngr.Instance.TopLevel.ToString(), ArvhiveLevelProps.eTryTimes.ToString(), "0"));
        if (id == "booster_wand" || id == "booster_power" || id == "booster_shuffle")
        {
            param.Add(ParamKey.Item_total, BattleScreen.instance.leftSteps.text);
        }
        GameApp.gtaService.LogEvent("item_buywithcoin", param);
    }

    void InitDailyItem(ItemConvert itemConvert)
    {
        // Shows the price, icon and amount; an item count of 3 is displayed as "+ 3".
        coinCount.text = itemConvert.coinCount.ToString();
        itemImg.sprite = itemConvert.item.itemSp;
        itemCount.text = string.Format("+ {0}", itemConvert.item.itemCount);
    }
}
