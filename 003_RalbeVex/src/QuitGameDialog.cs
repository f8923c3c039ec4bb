/*
 * Asks whether to quit the app. Quit calls Application.Quit, while later, close and Android back
 * all close the dialog with the HomeScreen close effect.
 */
using SYVORIX.UIFrame;
using UnityEngine;

public class QuitGameDialog : AY_DialogView
{
    void OnBtnQuitClick()
    {
        Application.Quit();
    }

    void OnBtnLaterClick()
    {
        OnBtnCloseDialogClick();
    }

    protected override void OnBtnCloseDialogClick()
    {
        viewManager.CloseDialog(viewName, GetEffectParam("HomeScreen", viewName, DIALOG_CLOSE));
    }

    protected override void OnAndroidBackClick()
    {
        OnBtnCloseDialogClick();
    }
}
