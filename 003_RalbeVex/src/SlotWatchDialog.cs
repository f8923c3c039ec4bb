/*
 * Offers a slot-machine spin for either a rewarded ad or 300 coins. Either way the dialog closes
 * itself, then opens "SlotMachine" with an item drawn from the player's top level and a random
 * roll, and saves that item under "changeable"/"slot_item". When coins fall short, the shop dialog
 * opens instead and is lifted to the tutorial layer while the home screen's buttons are raised,
 * then put back once the shop finishes. Closing also asks an open LevelPlayDialog to recheck its
 * buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using RalbeVex.Public;
using DG.Tweening;
using UnityEngine.Events;
using SYVORIX.UIFrame;
using SelbeRix.Analytics;
using SelbeRix.Common;
using SelbeRix.Ads;
using TMPro;

public class SlotWatchDialog : AY_DialogView
{
    public BadNet badNetBehaviour;
    private void OnBtnWatchClick()
    {
        // The outcome arrives later in CallBack, and only RewardVideoStatus.Successed grants the
        // spin.
        AdsManager.ShowRewardAds(AdsTag.SlotMachineDialog, CallBack);
    }
    public override void OnEnterEnd()
    {
        base.OnEnterEnd();
        // Starts polling at once and repeats every second, handing badNetBehaviour to
        // AdsManager.CheckNet each time.
        InvokeRepeating("CheckNet", 0, 1f);
    }
    private void CheckNet()
    {
        AdsManager.CheckNet(badNetBehaviour);
    }

    private void CallBack(RewardVideoStatus state)
    {
        if (state == RewardVideoStatus.Successed)
        {
            NormalClose();
            onClose.AddListener(
            (detail) =>
            {
                // Random.Range with int bounds excludes the upper bound, so the roll is 0 to 99.
                string item = PersistentConfigData.GetItem(PlayerArchiveDataMngr.Instance.TopLevel,
                UnityEngine.Random.Range(0, 100));
                viewManager.PopupDialogOnFade("SlotMachine", item);
                AY_Data.SetString("changeable", "slot_item", item);
            }
            );
        }
    }
    private void OnBtnPurchaseClick()
    {
        // Exactly 300 coins is enough and leaves 0 after the purchase; with 299 the shop opens
        // instead.
        if (AY_ItemMgr.GetItemCount("item_coin") >= 300)
        {
            GoodsManager.DecreaseCoin(300);
            NormalClose();
            onClose.AddListener(
             (detail) =>
             {
                 string item = PersistentConfigData.GetItem(PlayerArchiveDataMngr.Instance.TopLevel,
                 UnityEngine.Random.Range(0, 100));
                 AY_Data.SetString("changeable", "slot_item", item);
                 viewManager.PopupDialogOnFade("SlotMachine", item);
             }
             );
        }
        else
        {
            viewManager.PopupDialogByDef("ShopDialog");
            AddViewListener("ShopDialog");
        }
    }
    private void AddViewListener(string viewName = "ShopDialog")
    {
        var view = viewManager.GetDialog(viewName);
        // The listener follows the shop through its animation states and, on ANIM_STATE_FINISHED,
        // removes every listener on that event, its own included.
        view.onAnimStateChanged.AddListener(
            (detail) =>
            {
                if (detail == AY_DialogView.ANIM_STATE_OPENED)
                {
                    viewManager.PopupToLayer(view.transform, Layers.DlgTutorial, true, 0);
                    PopUpBtns();
                }
                else if (detail == AY_DialogView.ANIM_STATE_CLOSE)
                {
                    viewManager.BackToPreLayer(view.transform);
                }
                else if (detail == AY_DialogView.ANIM_STATE_FINISHED)
                {
                    PopBackBtns();
                    view.onAnimStateChanged.RemoveAllListeners();
                }
            }
        );
    }
    public void PopUpBtns()
    {
        var screen = FindObjectOfType<HomeScreen>();
        if (screen)
        {
            screen.PopUpBtns();
            screen.OnPopQuByClickRate();
        }
    }
    public void PopBackBtns()
    {
        var screen = FindObjectOfType<HomeScreen>();
        if (screen)
        {
            screen.PopBackBtns();
            screen.OnCloseQu();
        }

    }
    protected override void NormalClose()
    {
        base.NormalClose();
        // as yields null when the dialog is absent or of another type, and then no buttons are
        // rechecked.
        var dialog = viewManager.GetDialog("LevelPlayDialog") as LevelPlayDialog;
        if (dialog != null)
        {
            dialog.CheckButtons();
        }
    }
}
