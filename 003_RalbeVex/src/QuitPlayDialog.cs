/*
 * Confirms leaving a running level. OK sets close detail 1 and closes, may ease the global
 * difficulty, shows an interstitial ad and logs the level end with 2, then goes home behind a
 * loading mask when the dialog closes. Cancel only closes.
 */
using SYVORIX.UIFrame;
using SelbeRix.Common;
using UnityEngine.Events;

public class QuitPlayDialog : AY_DialogView
{
	void OnBtnOKClick()
	{
		closeDetail = 1;

		OnBtnCloseDialogClick();

		LevelInfo levelInfo = BattleScreen.instance.levelInfo;
		int tryTimes = int.Parse(PlayerArchiveDataMngr.Instance.GetLevelData(levelInfo.levelID.ToString(), ArvhiveLevelProps.eTryTimes.ToString(), "0"));
		int difficultyOffset = PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eGlobalDifftOffset);
		// The offset drops by one only when the level's try tag reaches the hard-level minimum,
		// the stored try count equals that tag, and the offset is positive, so it never goes below
		// zero.
		if (levelInfo.tryTimesTag >= PersistentConfigData.HardLevelLeastTryTimes && tryTimes == levelInfo.tryTimesTag && difficultyOffset > 0)
		{
			PlayerArchiveDataMngr.Instance.SetCommonData(ArvhiveCommonProps.eGlobalDifftOffset.ToString(), (difficultyOffset - 1).ToString());
		}

		AdsManager.ShowInterstitialAds(AdsTag.levelQuit);
	
		BattleScreen.instance.LogLevelEnd(2);

		onClose.AddListener((detail) => {
			viewManager.LoadingMask(() => {
				viewManager.GotoScreenBackNone("HomeScreen");
			});
		});
	}

	void OnBtnCancelClick()
	{
		OnBtnCloseDialogClick();
	}
}
