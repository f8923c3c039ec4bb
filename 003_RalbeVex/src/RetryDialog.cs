/*
 * Level-failed dialog. Its title is "LEVEL" plus the string argument, or "Error" when there is no
 * argument, and an interstitial ad is shown when the enter animation ends.
 */
using SYVORIX.UIFrame;
using TMPro;
using UnityEngine;

public class RetryDialog : AY_DialogView
{
    public TextMeshProUGUI title;

    public override void OnLoad(object args)
    {
        base.OnLoad(args);

        if (args != null)
        {
            this.title.text = "LEVEL " + (string)args;
        }
        else
        {
            this.title.text = "Error";
        }
    }

    public override void OnEnterEnd()
    {
        base.OnEnterEnd();

        AdsManager.ShowInterstitialAds(AdsTag.levelFailed);
    }

    void OnBtnCloseClick()
    {
        // Close detail 2 marks dismissal and 1 marks retry; Android back counts as dismissal.
        closeDetail = 2;
        NormalClose();
    }

    void OnBtnRetryClick()
    {
        closeDetail = 1;
        NormalClose();
    }

    protected override void OnAndroidBackClick()
    {
        OnBtnCloseClick();
    }
}
