/*
 * Shown when no level is left to play; its OK button closes it through the shared close handler.
 */
using UnityEngine;
using UnityEngine.UI;
using SYVORIX.UIFrame;
using RalbeVex.Public;
using TMPro;

public class FinishGamePromptDialog : AY_DialogView
{
    public FinishGamePromptDialog ()
    {
    }

    private void OnBtnOKClick()
    {
        OnBtnCloseDialogClick();
    }
}
