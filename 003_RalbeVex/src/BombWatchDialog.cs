/*
 * Offers a bomb booster either for coins or for a rewarded ad. The price and item come from the
 * "booster_bomb" convert entry loaded in OnLoad. A purchase or a successful ad grants the item and
 * reports how it was obtained to LevelPlayDialog through SetBombState. When coins fall short, the
 * shop opens, and while it is open the home screen's coin and life buttons are lifted to the
 * dialog layer.
 */
using System.Collections.Generic;
using RalbeVex.Public;
using SelbeRix.Ads;
using SelbeRix.Common;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BombWatchDialog : SYVORIX.UIFrame.AY_DialogView
{
    public TextMeshProUGUI coinCount;
    public Image itemImg;
    public TextMeshProUGUI itemCount;

    private ItemConvert itemConvert;
    
    public BadNet badNetBehaviour;
    public override void OnLoad(object args)
    {
        base.OnLoad(args);
        // Caches the price and the reward item for this load; OnBtnRefillClick reads coinCount and
        // item from this entry.
        itemConvert = HPMgr.Instance.GetItemConvert("booster_bomb", 0);
    }

    void OnBtnRefillClick()
    {
        // A balance equal to the price buys; with fewer coins than the price, the shop opens
        // instead of buying.
        if (itemConvert.coinCount <= GoodsManager.coinCount)
        {
            // On purchase, this dialog closes first and the buy is logged. The goods are then
            // added, passing 101, and only after that is the price deducted.
            OnBtnCloseDialogClick();
            LogBuyItemGTA(itemConvert.item.itemType, itemConvert.item.itemCount);
            GoodsManager.IncreaseGoods(itemConvert.item.itemType, itemConvert.item.itemCount,
                101, true);
            GoodsManager.DecreaseCoin(itemConvert.coinCount);

            var levelDialog = viewManager.GetDialog("LevelPlayDialog") as LevelPlayDialog;
            if (levelDialog != null)
            {
                levelDialog.SetBombState("GOT_BY_PURCHASE");
            }
        }
        else
        {
            // The shop is opened with the argument "false", then fetched by name so its
            // animation-state events can be hooked.
            viewManager.PopupDialogByDef("ShopDialog", "false");

            var dialog = viewManager.GetDialog("ShopDialog");

            // On open, the coin and life buttons are raised above the shop and OnQuAction(true)
            // runs. On close, they return to their previous layer and OnQuAction(false) runs.
            dialog.onAnimStateChanged.AddListener((int animState) =>
            {
                if (animState == SYVORIX.UIFrame.AY_DialogView.ANIM_STATE_OPEN)
                {
                    PopUpBtns();
                }
                else if (animState == SYVORIX.UIFrame.AY_DialogView.ANIM_STATE_CLOSE)
                {
                    PopBackBtns();
                }
            });
        }
    }

    private void OnQuAction(bool isPopQu)
    {
        // Does nothing when FindObjectOfType finds no HomeScreen.
        HomeScreen homeScreen = GameObject.FindObjectOfType<HomeScreen>();
        if (homeScreen)
        {
            if (isPopQu)
            {
                homeScreen.OnPopQuByClickRate();
            }
            else
            {
                homeScreen.OnCloseQu();
            }
        }
    }
    public void PopUpBtns()
    {
        HomeScreen homeScreen = GameObject.FindObjectOfType<HomeScreen>();
        if (homeScreen)
        {
            viewManager.PopupToLayer(homeScreen.moreCoinBtn.transform, SYVORIX.UIFrame.Layers.Dialog);
            viewManager.PopupToLayer(homeScreen.moreLifeBtn.transform, SYVORIX.UIFrame.Layers.Dialog);
        }
        OnQuAction(true);
    }

    public void PopBackBtns()
    {
        HomeScreen homeScreen = GameObject.FindObjectOfType<HomeScreen>();
        if (homeScreen)
        {
            viewManager.BackToPreLayer(homeScreen.moreCoinBtn.transform);
            viewManager.BackToPreLayer(homeScreen.moreLifeBtn.transform);
        }
        OnQuAction(false);
    }
    
    private void LogBuyItemGTA(string id, int num)
    {
        Dictionary<ParamKey, string> conInfo = new Dictionary<ParamKey, string>();
        conInfo.Add(ParamKey.EItemType, id);
        conInfo.Add(ParamKey.EItemCount, num.ToString());
        // ECompleted holds the try count stored for the player's top level, or "0" when none is
        // recorded.
        conInfo.Add(ParamKey.ECompleted, PlayerArchiveDataMngr.Instance.GetLevelData(PlayerArchiveDataMngr.Instance.TopLevel.ToString(), ArvhiveLevelProps.eTryTimes.ToString(), "0"));
        // Only these three boosters add EFrom, the text of the battle screen's remaining-steps
        // label; any other id is logged without it.
        if (id == "booster_wand" ||
            id == "booster_power" ||
            id == "booster_shuffle")
        {
            conInfo.Add(ParamKey.EFrom, BattleScreen.instance.leftSteps.text);
        }
        GameApp.gtaService.LogEvent("item_buywithcoin", conInfo);
    }

    void OnBtnWatchClick()
    {
        AdsManager.ShowRewardAds(AdsTag.watch4Bomb, CallBack);
    }

    private void CallBack(RewardVideoStatus state)
    {
        // Any status other than Successed grants nothing and leaves the dialog open.
        if (state == RewardVideoStatus.Successed)
        {
            var levelDialog = viewManager.GetDialog("LevelPlayDialog") as LevelPlayDialog;
            RalbeVex.Public.AY_ItemMgr.ReceiveItem("item_bomb_by_watch", 1, 110, null, null);
            if (levelDialog != null)
            {
                levelDialog.SetBombState("GOT_BY_WATCH");
            }

            NormalClose();
        }
    }

    public override void OnEnterEnd()
    {
        base.OnEnterEnd();
        // CheckNet runs immediately and then once a second, passing badNetBehaviour to
        // AdsManager.CheckNet.
        InvokeRepeating("CheckNet", 0, 1);
    }

    void CheckNet()
    {
         AdsManager.CheckNet(badNetBehaviour);
    }

    protected override void NormalClose()
    {
        base.NormalClose();
        var levelDialog = viewManager.GetDialog("LevelPlayDialog") as LevelPlayDialog;
        if (levelDialog != null)
        {
            // After the base close, an open LevelPlayDialog is asked to re-check its buttons.
            levelDialog.CheckButtons();
        }
    }
}
