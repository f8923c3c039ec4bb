/*
 * Asks the player to rate the app. The rate button closes the dialog, sets LastCloseTag to "rate",
 * logs the click and hands off to RateHelper. The tag is cleared when the app regains focus, and
 * close and back keep the base behavior.
 */
using SYVORIX.UIFrame;
using SelbeRix.App;
using UnityEngine;

public class RateAppDialog : AY_DialogView
{
    public override void OnInit()
    {
        base.OnInit();
    }

    void OnBtnToAppWinClick()
    {
        AY_ViewManager.main.CloseCurrDialogByDef();
        AppService.LastCloseTag = "rate";

        GameApp.gtaService.LogRate(viewName, "btn_ToAppWin");
        RateHelper.HandleRateBtnClicked(this.viewName, "btn_ToAppWin");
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
