/*
 * Offers a feedback email. The button closes the dialog with no effect, sets LastCloseTag to
 * "sendemail" and calls RateHelper. Regaining focus clears the tag, and close and back keep the
 * base behavior.
 */
using SYVORIX.UIFrame;
using SelbeRix.App;
using UnityEngine;

public class SendEmailDialog : AY_DialogView
{
    public override void OnInit()
    {
        base.OnInit();
    }

    void OnBtnSendEmailWinClick()
    {
        viewManager.CloseCurrDialog(AY_EffectType.None);
        AppService.LastCloseTag = "sendemail";

        RateHelper.HandleEmailBtnClickedWithRate();
    }

    protected override void OnBtnCloseDialogClick()
    {
        base.OnBtnCloseDialogClick();
    }

    protected override void OnAndroidBackClick()
    {
        base.OnAndroidBackClick();
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            AppService.LastCloseTag = string.Empty;
        }
    }
}
