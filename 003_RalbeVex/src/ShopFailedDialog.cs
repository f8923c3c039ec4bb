/*
 * Offers a retry after a failed purchase. The buy id passed as args is kept and handed to
 * GoodsManager.TryBuyAgain, and the result returns through onBuyResult to the shop.
 */
using RalbeVex.Public;
using SYVORIX.UIFrame;
using UnityEngine;

public class ShopFailedDialog : AY_DialogView
{
    private int id;

    public override void OnLoad(object args)
    {
        base.OnLoad(args);

        // Args must be a boxed int, or this cast throws.
        id = (int)args;
        onAnimStateChanged.AddListener(OnAnimStateChange);
    }

    public override void OnUnload()
    {
        base.OnUnload();
        onAnimStateChanged.RemoveListener(OnAnimStateChange);
    }

    #region UI event

    /// <summary>
    /// Input is disabled at once. After 0.1 seconds the dialog closes with no effect, and the retry
    /// starts one frame after the HUD appears.
    /// </summary>
    private void OnBtnTryAgainClick()
    {
        AY_ViewManager.main.SetDisable();
        WaitForSecondsDo(0.1f, BtnStoreTryAgin);
    }

    private void BtnStoreTryAgin()
    {
        viewManager.CloseCurrDialog(AY_EffectType.None);
        AY_ViewManager.SetLoadingHud(true, 8f, false);
        GameUtils.WaitForFramesDo(1, () =>
        {
            GoodsManager.TryBuyAgain(id, "item_coin");
        });
    }

    private void OnBtnLaterClick()
    {
        OnBtnCloseDialogClick();
    }

    /// <summary>
    /// When there is no HomeScreen, the dialog is lifted into the tutorial layer as it opens and
    /// sent back when its animation finishes.
    /// </summary>
    private void OnAnimStateChange(int detail)
    {
        var homeScreen = FindObjectOfType<HomeScreen>();
        if(homeScreen == null)
        {
            if (detail == AY_DialogView.ANIM_STATE_OPEN)
            {
                viewManager.PopupToLayer(this.transform, Layers.DlgTutorial, true, 1, true);
            }
            else if (detail == AY_DialogView.ANIM_STATE_FINISHED)
            {
                viewManager.BackToPreLayer(this.transform);
            }
        }
    }
    #endregion
}
