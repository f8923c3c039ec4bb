/*
 * Starter-pack offer dialog that shows the localized price of "pkg_welcome_1", buys it through
 * GoodsManager and handles the result. On load it subscribes to GoodsManager.onBuyResult, which is
 * removed on unload. It also checks whether a show date was ever stored before stamping today's
 * date; if none was, it grants a watch-video coin reward after the enter animation and flies the
 * coins to the home or battle screen's counter. In battle, the battle screen's more-coin button
 * sits on the tutorial layer while the dialog is open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using RalbeVex.Public;
using DG.Tweening;
using UnityEngine.Events;
using SYVORIX.UIFrame;
using SYVORIX;
using SelbeRix.Analytics;
using SelbeRix.Common;
using System.Collections.Generic;

public class StarterPackDialog : AY_DialogView
{
    public Text giftPackPrice;
    public GameObject noAdsImg;

    public AY_Button[] btns;
    /// <summary>
    /// Defaults to true and changes only through the string passed to OnLoad; it picks how the
    /// dialog closes.
    /// </summary>
    private bool needDoHomeEnterAnim = true;

	public GameObject infoContainer;
	private bool canGiveVideoReward;

    public CoinsFlyAnim coinFlyAnim;
	public override void OnLoad(object args)
	{
		base.OnLoad(args);
		GoodsManager.onBuyResult.AddListener(OnBuyResult);
		InitAnimPram(args);
		UpdatePriceTag();
        if (CoinsFlyAnim.CoinCountText != null)
        {
            // N0 adds thousands separators and drops decimals, so 12345 becomes "12,345" under an
            // English culture.
            CoinsFlyAnim.CoinCountText.text = string.Format("{0:N0}", GoodsManager.coinCount);
        }
        // Runs before SetLastPopDate so the check sees the value from earlier loads; the flag is
        // set only while no date is stored.
        CondGiveVideoReward();
		SetLastPopDate();
	}

	private void CondGiveVideoReward()
	{
		string lastPopDate = AY_Data.GetString("apprecorder", "LastFullPopStarterPackDate");
		if (string.IsNullOrEmpty(lastPopDate))
		{
			canGiveVideoReward = true;
		}
		infoContainer.SetActive(canGiveVideoReward);
	}
	private void GiveVideoReward()
	{
		int count = ParamsUtils.GetDefault<int>("watch_video_reward");
		GoodsManager.IncreaseCoin(count, AY_ItemMgr.GET_ITEM_SOURCE_WATCH_VIDEO, false);
		PlayCoinsFlyAnim();
	}
	private static void SetLastPopDate()
	{
		// Date drops the time of day, so the stored string is today at midnight in
		// DateTime.ToString's culture-dependent form.
		var now = System.DateTime.Now.Date;
		AY_Data.SetString("apprecorder", "LastFullPopStarterPackDate", now.ToString());
	}

	private void InitAnimPram(object args)
	{
		if (args != null)
		{
			// Non-string args become null and fail to parse. bool.TryParse ignores case, so
			// "False" gives false, and anything unparsable also ends as false; null args keep the
			// default true.
			if (!bool.TryParse(args as string, out needDoHomeEnterAnim))
			{
				needDoHomeEnterAnim = false;
			}
		}
	}

	public override void OnUnload()
	{
		GoodsManager.onBuyResult.RemoveListener(OnBuyResult);
		base.OnUnload();
	}
	public override void OnEnterEnd()
	{
		base.OnEnterEnd();
		if (canGiveVideoReward)
		{
			GiveVideoReward();
		}

		// try change moreCoin btn to startpack's moreCoin btn
		BattleScreen screen = FindObjectOfType<BattleScreen>();
		if (screen)
        {
            GameObject moreCoinObj = screen.coinFlyAnim.moreCoinBtn.gameObject;
            moreCoinObj.SetActive(true);
            moreCoinObj.GetAddComponent<CanvasGroup>().alpha = 1;
            // From makes the tween run from alpha 0 up to the 1 set just above, a 0.3-second
            // fade-in.
            moreCoinObj.GetAddComponent<CanvasGroup>().DOFade(0, 0.3f).From();
            viewManager.PopupToLayer(moreCoinObj.transform, Layers.DlgTutorial, false, 1);
        }
	}


    public override void OnExitEnd()
    {
        base.OnExitEnd();

        BattleScreen screen = FindObjectOfType<BattleScreen>();
        if (screen)
        {
            GameObject moreCoinObj = screen.coinFlyAnim.moreCoinBtn.gameObject;
            viewManager.BackToPreLayer(moreCoinObj.transform);
            moreCoinObj.SetActive(false);
        }
    }
    private void StartCoinFly() {
        PlayCoinsFlyAnim();
    }

    private void PlayCoinsFlyAnim()
    {
        // Buttons stay non-interactable while coins fly and become clickable again when
        // CoinsFlyAnim invokes this callback.
        Action callback = () => {
            SetBtnState(true);
        };
        SetBtnState(false);

        HomeScreen screen = FindObjectOfType<HomeScreen>();
        if (screen)
        {
            // The home screen's coin target, more-coin button and particle are borrowed first; the
            // battle screen is tried only when no HomeScreen is found.
            coinFlyAnim.destTrans = screen.coinFlyAnim.destTrans;
            coinFlyAnim.moreCoinBtn = screen.coinFlyAnim.moreCoinBtn;
            coinFlyAnim.coinParticle = screen.coinFlyAnim.coinParticle;
            coinFlyAnim.PlayCoinsFlyAnim(callback);
            return;
        }

        BattleScreen battleScreen = FindObjectOfType<BattleScreen>();
        if (battleScreen)
        {
            coinFlyAnim.destTrans = battleScreen.coinFlyAnim.destTrans;
            coinFlyAnim.moreCoinBtn = battleScreen.coinFlyAnim.moreCoinBtn;
            coinFlyAnim.coinParticle = battleScreen.coinFlyAnim.coinParticle;
            coinFlyAnim.PlayCoinsFlyAnim(callback);
        }
    }

    private void SetBtnState(bool canClick) {
        foreach (var item in btns)
        {
            item.interactable = canClick;
        }
    }

    protected override void OnAndroidBackClick() { }
	protected override void OnBtnCloseDialogClick()
	{
		// There are three close paths. With needDoHomeEnterAnim the home-screen effect is used;
		// otherwise, if this is the only open dialog, the overload taking 1 is used; else the
		// default close runs.
		onBeginClose.Invoke(ANIM_STATE_CLOSE);
		if (needDoHomeEnterAnim)
		{
			viewManager.CloseDialog(viewName, GetEffectParam("HomeScreen", viewName, DIALOG_CLOSE));
		}
		else if (viewManager.GetDialogCount() == 1)
		{
			viewManager.CloseDialog(viewName, GetEffectParam("HomeScreen", viewName, 1, DIALOG_CLOSE));
		}
		else
		{
			viewManager.CloseCurrDialogByDef();
		}
	}
    private void OnBtnGiftPackClick() {
        BuyGiftPack();
    }

    private void UpdatePriceTag()
    {
        string itemPrice = AY_IAPMgr.GetIapData("pkg_welcome_1", "localized_price");
        // Null or empty price data shows "$--".
        giftPackPrice.text = string.IsNullOrEmpty(itemPrice) ? "$--" : itemPrice;
    }

    private void OnBuyResult(int feedback, int buyId, string goodsId)
    {
        // Undoes the input block and loading HUD set by BuyGiftPack or BuyCoin, whatever the
        // feedback value.
        viewManager.SetEnable();
        AY_ViewManager.SetLoadingHud(false);

        if (feedback == 0)
        {
            UpdatePriceTag();

            if (goodsId == "pkg_welcome_1")
            {
                List<ItemInfo> itemInfos = LevelsDataMngr.Instance.GiftPackItemList;
                viewManager.PopupDialogByDef("ShopSucDialog", itemInfos);
                AY_DialogView view = viewManager.GetDialog("ShopSucDialog");
                // When the success dialog reports ANIM_STATE_CLOSE, this dialog closes too, with
                // no effect.
                view.onAnimStateChanged.AddListener(
                    (detail) =>
                    {
                        if (detail == AY_DialogView.ANIM_STATE_CLOSE)
                        {
                            viewManager.CloseDialog(viewName, AY_EffectType.None);
                        }
                    }
                );
            }

            PopShopSucDlg();
        }
        else if (feedback == 1)
        {
            viewManager.SetEnable();
            viewManager.PopupDialogByDef("ShopFailedDialog", buyId);
        }
        else if (feedback == 2)
        {
            viewManager.SetEnable();
        }
    }

    private void PopShopSucDlg()
    {
        var screen = FindObjectOfType<HomeScreen>();
        var view = viewManager.GetDialog("ShopSucDialog");
        // The success dialog is raised to the tutorial layer only when no HomeScreen exists, and
        // it returns to its previous layer when it closes.
        if (screen == null)
        {
            viewManager.PopupToLayer(view.transform, Layers.DlgTutorial, true, 1);
            view.onClose.AddListener(
                (detail) =>
                {
                    PopBackSucDlg();
                }
            );
        }
    }

    private void PopBackSucDlg()
    {
        AY_DialogView dialog = viewManager.GetDialog("ShopSucDialog");
        viewManager.BackToPreLayer(dialog.transform);
    }

    private void BuyGiftPack()
    {
        string goodsId = "pkg_welcome_1";
        viewManager.SetDisable();
        AY_ViewManager.SetLoadingHud(true);
        // The purchase call runs one frame later, after input is disabled and the loading HUD is
        // on.
        GameUtils.WaitForFramesDo(1, () =>
        {
            GoodsManager.BuyCoin(goodsId, false);
        });
    }

    private void BuyCoin(int type)
    {
        // For type 3 the id is "pkg_coin_3".
        string goodsId = "pkg_coin_" + type;
        viewManager.SetDisable();

        AY_ViewManager.SetLoadingHud(true);
        GameUtils.WaitForFramesDo(1, () =>
        {
            GoodsManager.BuyCoin(goodsId, false);
        });
    }
}
