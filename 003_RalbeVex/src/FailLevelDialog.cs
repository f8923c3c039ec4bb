/*
 * Shows the level-failed dialog. It records in closeDetail which button closed it: 1 for retry and
 * 2 for back. Back also goes to HomeScreen half a second after the dialog closes.
 */
using SYVORIX.UIFrame;
using UnityEngine;

public class FailLevelDialog : AY_DialogView
{

    public override void OnLoad(object args)
    {
        base.OnLoad(args);
    }

    protected override void OnAfterLoadUpdated()
    {
        base.OnAfterLoadUpdated();
        viewManager.SetEnable();
    }

    void OnBtnRetryClick()
    {
        closeDetail = 1;
        viewManager.CloseDialog(viewName, AY_EffectType.None);
    }

    void OnBtnBackClick()
    {
        closeDetail = 2;
        viewManager.CloseDialog(viewName, AY_EffectType.None);

        GameUtils.WaitForSecondsDo(0.5f, () =>
        {
            viewManager.GotoScreen("HomeScreen", AY_EffectType.None);
        });
    }
}
