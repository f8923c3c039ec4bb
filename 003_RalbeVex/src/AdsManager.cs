/*
 * Decides when interstitial and reward-video ads may appear, keeping cooldown times and flags as
 * strings in the data class for the "ads" category and handing approved ads to AdsService. Awake
 * sets the static instance and data, so the static members that use them rely on it having run. An
 * interstitial is blocked by a bought gift pack, a remove-ads flag, a start level from app params
 * or a cooldown time, and that cooldown restarts when an ad reports Close. Reward readiness is
 * polled each second through InvokeRepeating, which sets RewardTimeUp once the stored watch time
 * passes; resetting it stores the next allowed watch time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using SelbeRix.Ads;
using RalbeVex.Public;

public class AdsManager : MonoBehaviour
{

	public static Action OnIntersttTimeUp;
	/// <summary>
	/// Raised by the RewardTimeUp setter when the value goes from false to true.
	/// </summary>
	public static Action OnRewardTimeUp;

	public static AdsManager instance;

	static bool rewardTimeUp = false;
	static RalbeVex.Public.DataClass data;
	public const string cate = "ads";
	bool firstAdsPoped = false;

	public static bool RewardTimeUp {
		get {
			return rewardTimeUp;
		}

		set {
			// Fires only on the false-to-true change, so the once-a-second poll setting true again
			// does not raise it twice.
			if (!rewardTimeUp && value && OnRewardTimeUp != null) {
				OnRewardTimeUp ();
			}
			// Only a true-to-false change stores the next watch time (now plus
			// RewardVideoIntevalTime seconds), written with DateTime.ToString and read back
			// elsewhere with DateTime.Parse.
			if (rewardTimeUp && !value) {
                //===设置下一次可观看时间
                data.SetString("next_allow_watch_time", DateTime.Now.AddSeconds(PersistentConfigData.RewardVideoIntevalTime).ToString());
			}
			rewardTimeUp = value;
		}
	}

	public static bool FirstAdsPoped {
		get {
			// Stored as "1" or "0"; a missing key reads as "0", so false.
			return data.GetString ("fisrt_ads_poped", "0") == "1" ? true : false;
		}
		set {
			data.SetString ("fisrt_ads_poped", value ? "1" : "0");
		}
	}

	void Awake ()
	{
		instance = this;
		data = AY_Data.GetDataClass (cate);
	}

	#region 前置广告
	public static void ShowInterstitialAds 
	(AdsTag adsTag,
		Action<InterstitialStatus> callBack = null)
    {
        bool haveBuyGift = AY_Data.GetBool("eventrecorder", "HaveBuyGiftPack", false);
        #region 激活付费条件后不显示
        if (haveBuyGift)
            return;
        #endregion
        #region 购买去广告条件后不显示
		if (AY_Data.GetInt ("sys", "is_removeads", 0) > 0)
			return;
        #endregion
		string nextAllowInterstitial = data.GetString ("next_allow_insert_time", string.Empty);
        // No stored time means no interstitial has set a cooldown yet, so one is allowed.
        bool allowInterValNow = string.IsNullOrEmpty(nextAllowInterstitial) ? true : DateTime.Parse(nextAllowInterstitial) <= DateTime.Now;
        int currentLevel = PlayerArchiveDataMngr.Instance.TopLevel;
        // Example: with ad_insert_start_lv 5, levels below 5 see none, and at exactly level 6 the
        // next check lets only levelComplete through.
        if (currentLevel < RalbeVex.Public.AY_Data.GetInt("appparams", "ad_insert_start_lv"))
        {
            return;
        }
        
        if (currentLevel == (RalbeVex.Public.AY_Data.GetInt("appparams", "ad_insert_start_lv") + 1)
            && adsTag != AdsTag.levelComplete)
        {
            return;
        }
		bool canShow = false;
		switch (adsTag) {
			// Each tag has its own on/off app param; for whole numbers, level >= start+1 here is
			// the same as level > start in the other cases.
			case AdsTag.levelComplete:
				if (RalbeVex.Public.AY_Data.GetInt("appparams", "ad_insert_lvpass_status") > 0 && allowInterValNow
				    && currentLevel >= (RalbeVex.Public.AY_Data.GetInt("appparams", "ad_insert_start_lv") + 1)) {
					canShow = true;
				}
				break;
			case AdsTag.levelFailed:
				if (RalbeVex.Public.AY_Data.GetInt("appparams", "ad_insert_lvfailed_status") > 0 && allowInterValNow
				    && currentLevel > RalbeVex.Public.AY_Data.GetInt("appparams", "ad_insert_start_lv")) {
					canShow = true;
				}
				break;
			// Also needs a stored cooldown time, so the return-to-app ad waits until an
			// interstitial has closed once or AllowIntersttAdsNow has written a time.
			case AdsTag.onFocus:
				if (!string.IsNullOrEmpty (data.GetString ("next_allow_insert_time", string.Empty))
				    && RalbeVex.Public.AY_Data.GetInt("appparams", "ad_insert_return_status") > 0 && allowInterValNow
				    && currentLevel > RalbeVex.Public.AY_Data.GetInt("appparams", "ad_insert_start_lv")) {
					canShow = true;
				}
				break;
			case AdsTag.levelQuit:
				if (RalbeVex.Public.AY_Data.GetInt("appparams", "ad_insert_lvquit_status") > 0 && allowInterValNow
                    && currentLevel > RalbeVex.Public.AY_Data.GetInt("appparams", "ad_insert_start_lv")) {
                    canShow = true;
                }
				break;
			default:
				break;
		}

		if (canShow) {
			Action<InterstitialStatus> onStatus
			= (state) =>{
				if (callBack != null) {
					callBack (state);
				}
				// The cooldown starts only on Close (the ad was shown). Every other status leaves the stored time
				// unchanged.
				if (state == InterstitialStatus.Close) {
					if(!FirstAdsPoped){
						FirstAdsPoped = true;
					}
					data.SetString ("next_allow_insert_time", DateTime.Now.AddSeconds (RalbeVex.Public.AY_Data.GetInt("appparams", "ad_insert_interval")).ToString ());
				} 
			};
			AdsService.ShowInterstitial (adsTag.ToString (), onStatus);
		}
	}
	#endregion

	#region 后置广告
	public static void ShowRewardAds 
	(AdsTag adsTag, Action<RewardVideoStatus> callback)
	{
		// Reward videos skip all the gating above.
		AdsService.ShowRewardVideo(adsTag.ToString (), callback);
	}

	/// <summary>
	/// Called by name through InvokeRepeating; it only checks while the reward is not yet
	/// available.
	/// </summary>
	void CountRewardVideoTimeLives ()
	{
		if (!RewardTimeUp) {
			CheckRewardTimeUp ();
		}
	}

	public static void ResetRewardTimer ()
	{
		RewardTimeUp = false;
    }

	/// <summary>
	/// Seconds until the next interstitial; with no stored time it defaults to now, giving about
	/// zero, and it turns negative once the cooldown has passed.
	/// </summary>
	public static float AdsLeftIntersttWaitTime ()
	{
		string str = data.GetString ("next_allow_insert_time", DateTime.Now.ToString ());
		DateTime next = DateTime.Parse(str);
		TimeSpan ts = next - DateTime.Now;
		return (float)ts.TotalSeconds;
	}

	public static void AllowIntersttAdsNow ()
	{
		// Sets the allowed time three seconds ahead, not to now.
		data.SetString ("next_allow_insert_time", DateTime.Now.AddSeconds (3).ToString ());
	}

	public static string RewardVideoNextTime ()
	{
		// Returns "-" when no watch time has been stored.
		return data.GetString ("next_allow_watch_time", "-");
	}

	public static void AllowWatchVideoNow ()
	{
		data.SetString ("next_allow_watch_time", DateTime.Now.AddSeconds (3).ToString ());
	}

	public static bool CanWatchRewardNow ()
	{
		return RewardTimeUp;
	}

	/// <summary>
	/// Waits for the end of the frame after regaining focus, then tries the onFocus interstitial.
	/// </summary>
	IEnumerator OnApplicationFocus (bool focus)
	{
		if (focus) {
			yield return new WaitForEndOfFrame ();
			ShowInterstitialAds (AdsTag.onFocus);
		}
	}

	void CheckRewardTimeUp ()
	{
		string str = "";
		DateTime now = DateTime.Now;
		// Defaulting to now means a reward is available at once when no watch time is stored.
		str = data.GetString ("next_allow_watch_time", now.ToString ());
		if (!string.IsNullOrEmpty (str)) {
			if (now >= DateTime.Parse (str)) {
				RewardTimeUp = true;
			}
		}
	}

	public static void StartInvokeRewardCount ()
	{
		// The IsInvoking check stops a second repeating poll from being stacked.
		if (!instance.IsInvoking ("CountRewardVideoTimeLives"))
			instance.InvokeRepeating ("CountRewardVideoTimeLives", 0f, 1f);
	}

	public static void StopInvokeRewardCount ()
	{
		instance.CancelInvoke ("CountRewardVideoTimeLives");
	}
    #endregion

    #region 插屏广告时段发生的事件
    public static int BttlScrnClickTimes
    {
        get{
            // The count is stored as a string and parsed with int.Parse on each read.
            return int.Parse(data.GetString ("battle_scrn_click_times", "0"));
        }
        set{
            data.SetString ("battle_scrn_click_times", value.ToString ());
        }
    }

    #endregion

    public static bool IsRewardVideoReady(string adTag = "")
    {
        return SelbeRix.Ads.AdsService.IsRewardVideoAwailable(adTag);
    }
	public static void CheckNet (BadNet badNetBehaviour)
	{
		// Reward-video availability with an empty tag stands in for network state.
		if (!AdsManager.IsRewardVideoReady ()) {
			badNetBehaviour.OnBadNet ();
		} else {
			badNetBehaviour.OnGoodNet ();
		}
	}
}
