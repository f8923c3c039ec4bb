using System;
using System.Collections.Generic;
using Heyzap;

namespace SelbeRix.Ads
{
	/// <summary>
	/// Ad client over the Heyzap ad network. Every ad call and event carries its placement tag. A
	/// rewarded video is fetched when the client is created, and each interstitial or rewarded video
	/// that has been shown or has failed is fetched again for the next show.
	/// </summary>
	public class AdClientHeyzap : IAdClient
	{
		private Action<string> bannerOpened, bannerClicked, bannerHided;
		private Action<string> interstitialOpened, interstitialClicked, interstitialClosed, interstitialLoaded;
		private Action<string, string> interstitialLoadFailed;
		private Action<string> rewardVideoOpened, rewardVideoClicked, rewardVideoLoaded;
		private Action<string, RewardVideoStatus> rewardVideoClosed;
		private Action<string, string> rewardVideoLoadFailed;

		/// <summary>
		/// One pending callback per placement tag. It is removed when that show ends with hide or
		/// failed.
		/// </summary>
		private readonly Dictionary<string, Action<InterstitialStatus>> interstitialCallbacks = new Dictionary<string, Action<InterstitialStatus>>();
		private readonly Dictionary<string, Action<RewardVideoStatus>> rewardVideoCallbacks = new Dictionary<string, Action<RewardVideoStatus>>();
		private readonly Dictionary<string, RewardVideoStatus> rewardVideoResults = new Dictionary<string, RewardVideoStatus>();

		public AdClientHeyzap()
		{
			// The listeners are set before the fetch below, so events from that first fetch
			// already have a handler.
			HZBannerAd.SetDisplayListener(OnBannerState);
			HZInterstitialAd.SetDisplayListener(OnInterstitialState);
			HZIncentivizedAd.SetDisplayListener(OnRewardVideoState);
			HZIncentivizedAd.Fetch("");
		}

		public string AdProvider { get { return "heyzap"; } }
		public string AdProviderShort { get { return "hz"; } }
		public bool SupportTags { get { return true; } }
		public bool IsLastAdFailed { get; private set; }

		#region Banner

		public void ShowBanner(string adTag, BannerPosition bannerPosition)
		{
			// Any position other than Top shows at the bottom.
			HZBannerAd.Show(bannerPosition == BannerPosition.Top ? "top" : "bottom", adTag);
		}

		public void HideBanner(string adTag)
		{
			HZBannerAd.Hide(adTag);
		}

		public float GetBannerHeightPixel()
		{
			return HZBannerAd.GetHeightPixel();
		}

		public void SetListenerBannerOpened(Action<string> listener) { bannerOpened = listener; }
		public void SetListenerBannerClicked(Action<string> listener) { bannerClicked = listener; }
		public void SetListenerBannerHided(Action<string> listener) { bannerHided = listener; }

		private void OnBannerState(string adState, string adTag)
		{
			// Banner states other than show, click and hide are ignored.
			if (adState == "show")
				Call(bannerOpened, adTag);
			else if (adState == "click")
				Call(bannerClicked, adTag);
			else if (adState == "hide")
				Call(bannerHided, adTag);
		}

		#endregion

		#region Interstitial

		public void FetchInterstitial(string adTag)
		{
			HZInterstitialAd.Fetch(adTag);
		}

		public bool IsInterstitialAvailable(string adTag)
		{
			return HZInterstitialAd.IsAvailable(adTag);
		}

		public void ShowInterstitial(string adTag, Action<InterstitialStatus> callback)
		{
			// An ad that is not ready gets NotReady at once. Nothing is stored and no fetch is
			// started here.
			if (!HZInterstitialAd.IsAvailable(adTag))
			{
				if (callback != null)
					callback(InterstitialStatus.NotReady);
				return;
			}
			// This replaces any earlier callback still pending for the same tag, and that earlier
			// callback is then never called.
			interstitialCallbacks[adTag] = callback;
			HZInterstitialAd.Show(adTag);
		}

		public void SetListenerInterstitialOpened(Action<string> listener) { interstitialOpened = listener; }
		public void SetListenerInterstitialClicked(Action<string> listener) { interstitialClicked = listener; }
		public void SetListenerInterstitialClosed(Action<string> listener) { interstitialClosed = listener; }
		public void SetListenerInterstitialLoaded(Action<string> listener) { interstitialLoaded = listener; }
		public void SetListenerInterstitialLoadFailed(Action<string, string> listener) { interstitialLoadFailed = listener; }

		private void OnInterstitialState(string adState, string adTag)
		{
			switch (adState)
			{
				case "available":
					Call(interstitialLoaded, adTag);
					break;
				case "fetch_failed":
					// The state name "fetch_failed" is passed as the failure reason.
					if (interstitialLoadFailed != null)
						interstitialLoadFailed(adTag, adState);
					break;
				case "show":
					// IsLastAdFailed is shared by interstitials and rewarded videos. It holds
					// whichever of show or failed came last, for either kind.
					IsLastAdFailed = false;
					Call(interstitialOpened, adTag);
					break;
				case "click":
					Call(interstitialClicked, adTag);
					break;
				case "hide":
					Call(interstitialClosed, adTag);
					// The closed listener runs before the show's callback, and only on hide, never
					// on failed.
					EndInterstitial(adTag, InterstitialStatus.Close);
					break;
				case "failed":
					IsLastAdFailed = true;
					EndInterstitial(adTag, InterstitialStatus.Failed);
					break;
			}
		}

		private void EndInterstitial(string adTag, InterstitialStatus status)
		{
			Action<InterstitialStatus> callback;
			if (interstitialCallbacks.TryGetValue(adTag, out callback))
			{
				// The entry is removed before the call, so a callback that shows the same tag
				// again keeps its new entry.
				interstitialCallbacks.Remove(adTag);
				if (callback != null)
					callback(status);
			}
			// Fetched again for the next show, even when no callback was waiting.
			HZInterstitialAd.Fetch(adTag);
		}

		#endregion

		#region RewardVideo

		public void FetchRewardVideo(string adTag)
		{
			HZIncentivizedAd.Fetch(adTag);
		}

		public bool IsRewardVideoAwailable(string adTag)
		{
			return HZIncentivizedAd.IsAvailable(adTag);
		}

		public void ShowRewardVideo(string adTag, Action<RewardVideoStatus> callback)
		{
			if (!HZIncentivizedAd.IsAvailable(adTag))
			{
				if (callback != null)
					callback(RewardVideoStatus.NotReady);
				return;
			}
			rewardVideoCallbacks[adTag] = callback;
			// A show counts as Failed unless incentivized_result_complete is the last result event
			// before hide.
			rewardVideoResults[adTag] = RewardVideoStatus.Failed;
			HZIncentivizedAd.Show(adTag);
		}

		public void SetListenerRewardVideoOpened(Action<string> listener) { rewardVideoOpened = listener; }
		public void SetListenerRewardVideoClicked(Action<string> listener) { rewardVideoClicked = listener; }
		public void SetListenerRewardVideoClosed(Action<string, RewardVideoStatus> listener) { rewardVideoClosed = listener; }
		public void SetListenerRewardVideoLoaded(Action<string> listener) { rewardVideoLoaded = listener; }
		public void SetListenerRewardVideoLoadFailed(Action<string, string> listener) { rewardVideoLoadFailed = listener; }

		private void OnRewardVideoState(string adState, string adTag)
		{
			switch (adState)
			{
				case "available":
					Call(rewardVideoLoaded, adTag);
					break;
				case "fetch_failed":
					if (rewardVideoLoadFailed != null)
						rewardVideoLoadFailed(adTag, adState);
					break;
				case "show":
					IsLastAdFailed = false;
					Call(rewardVideoOpened, adTag);
					break;
				case "click":
					Call(rewardVideoClicked, adTag);
					break;
				case "incentivized_result_complete":
					rewardVideoResults[adTag] = RewardVideoStatus.Successed;
					break;
				case "incentivized_result_incomplete":
					rewardVideoResults[adTag] = RewardVideoStatus.Failed;
					break;
				case "hide":
					// A hide with no stored result, such as a show not started through this class,
					// reports Failed.
					EndRewardVideo(adTag, rewardVideoResults.ContainsKey(adTag) ? rewardVideoResults[adTag] : RewardVideoStatus.Failed);
					break;
				case "failed":
					IsLastAdFailed = true;
					EndRewardVideo(adTag, RewardVideoStatus.Failed);
					break;
			}
		}

		private void EndRewardVideo(string adTag, RewardVideoStatus status)
		{
			// Cleared first so the next show starts from Failed. Unlike interstitials, the closed
			// listener runs on failed as well as on hide, and before the show's callback.
			rewardVideoResults.Remove(adTag);
			if (rewardVideoClosed != null)
				rewardVideoClosed(adTag, status);
			Action<RewardVideoStatus> callback;
			if (rewardVideoCallbacks.TryGetValue(adTag, out callback))
			{
				// As with interstitials, the entry is removed before the call, so a new show
				// started from the callback keeps its entry.
				rewardVideoCallbacks.Remove(adTag);
				if (callback != null)
					callback(status);
			}
			HZIncentivizedAd.Fetch(adTag);
		}

		#endregion

		private static void Call(Action<string> listener, string adTag)
		{
			if (listener != null)
				listener(adTag);
		}
	}
}
