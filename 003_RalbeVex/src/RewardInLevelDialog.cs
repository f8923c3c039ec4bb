using SYVORIX.UIFrame;

/// <summary>
/// Offers a rewarded video for the longest word on the board. The battle screen closes this
/// dialog when the video has been watched and the hint is shown.
/// </summary>
public class RewardInLevelDialog : AY_DialogView
{
    void OnBtnWatchClick()
    {
        AdsManager.ShowRewardAds(AdsTag.inLevel, BattleScreen.instance.ShowLongestHint);
    }
}
