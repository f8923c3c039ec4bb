/*
 * Routes game-side ad requests to one shared IAdClient, and routes that client's events back into
 * debug logs and, when auto-tracking is on, into the analytics tracker. Init must run first: it
 * stores the client, registers each handler below as the client's listener, and prefetches
 * interstitials and reward videos. Until a non-null client is stored, the public calls do nothing,
 * return false, or return 0. The handlers read provider names and IsLastAdFailed from the stored
 * client at callback time, so they rely on the client that raised the event still being the stored
 * one.
 */
using SelbeRix.Analytics;
using SelbeRix.Utils;
using SelbeRix.Common;
using System;


namespace SelbeRix.Ads
{
	public class AdsService
	{

		public const string logTag = "ads";

		/// <summary>
		/// Short type codes passed as the first argument of LogAdShown, LogAdClick and LogAdClosed,
		/// so the tracker can tell the three ad formats apart.
		/// </summary>
		private const string AdTypeBanner = "b";
		private const string AdTypeInterstitial = "s";
		private const string AdTypeRewardVideo = "rv";

		/// <summary>
		/// Set only by Init. It stays null until then, or if Init receives null, which is why every
		/// public method checks it first.
		/// </summary>
		private static IAdClient adClient;

		public static bool AutoTrack { get; private set;}

        /// <summary>
        /// Resolved again on each access rather than cached. It yields null when AutoTrack is
        /// false, and also when GameAnalytics.TrackService does not implement IAdsTrack, because
        /// the `as` cast then returns null. Every handler checks it before logging.
        /// </summary>
        private static SelbeRix.Common.IAdsTrack AdsTracker
        {
            get
            {
                if (AutoTrack == false)
                    return null;
                else
                    return GameAnalytics.TrackService as SelbeRix.Common.IAdsTrack;
            }
        }

        /// <summary>
        /// Calling this again replaces the stored client and registers the same handlers on the new
        /// one. mAdDelegate is only read inside the SupportTags branch.
        /// </summary>
        public static void Init(IAdClient mAdClient, IAdDelegate mAdDelegate, bool autoTrack)
        {
            AutoTrack = autoTrack;
            adClient = mAdClient;
            if (adClient != null)
            {
                adClient.SetListenerBannerOpened(OnBannerOpened);
                adClient.SetListenerBannerClicked(OnBannerClicked);
                adClient.SetListenerBannerHided(OnBannerHided);

                adClient.SetListenerInterstitialLoaded(OnInterstitialLoaded);
                adClient.SetListenerInterstitialLoadFailed(OnInterstitialLoadFailed);
                adClient.SetListenerInterstitialOpened(OnInterstitialOpened);
                adClient.SetListenerInterstitialClicked(OnInterstitialClicked);
                adClient.SetListenerInterstitialClosed(OnInterstitialClosed);

                adClient.SetListenerRewardVideoLoaded(OnRewardVideoLoaded);
                adClient.SetListenerRewardVideoLoadFailed(OnRewardVideoLoadFailed);
                adClient.SetListenerRewardVideoOpened(OnRewardVideoOpened);
                adClient.SetListenerRewardVideoClicked(OnRewardVideoClicked);
                adClient.SetListenerRewardVideoClosed(OnRewardVideoClosed);


                // With tag support, one fetch runs per configured tag. For example,
                // InterstitialTags {"menu", "level"} gives two FetchInterstitial calls. A null tag
                // array skips that format entirely.
                if (adClient.SupportTags)
                {
                    if (mAdDelegate.InterstitialTags != null)
                    {
                        for (int i = 0; i < mAdDelegate.InterstitialTags.Length; i++)
                        {
                            FetchInterstitial(mAdDelegate.InterstitialTags[i]);
                        }
                    }

                    if (mAdDelegate.RewardVideoTags != null)
                    {
                        for (int i = 0; i < mAdDelegate.RewardVideoTags.Length; i++)
                        {
                            FetchRewardVideo(mAdDelegate.RewardVideoTags[i]);
                        }
                    }
                }
                else
                {
                    // Without tag support, each format is fetched once under the empty tag, and
                    // the delegate's tag lists are ignored.
                    FetchInterstitial("");
                    FetchRewardVideo("");
                }
            }
        }

        #region Banner

        /// <summary>
        /// Logs and forwards the request to the client. Before Init, the call is silently dropped.
        /// </summary>
        public static void ShowBanner(string adTag, BannerPosition bannerPosition)
        {
            if (adClient != null)
            {
                Debugger.LogFormat(logTag, "ShowBanner provider:{0} tag:{1}", adClient.AdProvider, adTag);
                adClient.ShowBanner(adTag, bannerPosition);
            }
        }

        public static void HideBanner(string adTag)
        {
            if (adClient != null)
            {
                adClient.HideBanner(adTag);
            }
        }

        /// <summary>
        /// Returns 0 when no client is set, so layout code reserves no space for a banner.
        /// </summary>
        public static float GetBannerHeightPixel()
        {
            if (adClient != null)
                return adClient.GetBannerHeightPixel();

            return 0;
        }

        /// <summary>
        /// Counts a banner opening as an ad shown. The tracker receives "b", the client's short
        /// provider name, the tag, and the client's IsLastAdFailed flag as it reads at callback
        /// time.
        /// </summary>
        private static void OnBannerOpened(string adTag)
        {
            Debugger.LogFormat(logTag, "OnBannerOpened provider:{0} tag:{1}", adClient.AdProvider, adTag);
            if (AdsTracker != null)
            {
                AdsTracker.LogAdShown(AdTypeBanner, adClient.AdProviderShort, adTag, adClient.IsLastAdFailed);
            }
        }

        private static void OnBannerClicked(string adTag)
        {
            Debugger.LogFormat(logTag, "OnBannerClicked provider:{0} tag:{1}", adClient.AdProvider, adTag);
            if (AdsTracker != null)
            {
                AdsTracker.LogAdClick(AdTypeBanner, adClient.AdProviderShort, adTag, adClient.IsLastAdFailed);
            }
        }

        /// <summary>
        /// Hiding a banner is only logged and is not reported to the tracker.
        /// </summary>
        private static void OnBannerHided(string adTag)
        {
            Debugger.LogFormat(logTag, "OnBannerHided provider:{0} tag:{1}", adClient.AdProvider, adTag);
        }

        #endregion

        #region Interstitial

        /// <summary>
        /// Returns false rather than throwing when Init has not supplied a client.
        /// </summary>
        public static bool IsInterstitialAvailable(string adTag)
        {
            if (adClient != null)
            {
                return adClient.IsInterstitialAvailable(adTag);
            }
            return false;
        }

        /// <summary>
        /// The callback goes straight to the client, so its status comes from the client. Without a
        /// client the callback is never invoked, and callers waiting on it get no answer.
        /// </summary>
        public static void ShowInterstitial(string adTag, Action<InterstitialStatus> callback)
        {
            if (adClient != null)
            {
                Debugger.LogFormat(logTag, "ShowInterstitial provider:{0} tag:{1}", adClient.AdProvider, adTag);
                adClient.ShowInterstitial(adTag, callback);
            }
        }

        /// <summary>
        /// Called here only from Init. No handler in this class fetches again after an ad closes or
        /// fails to load.
        /// </summary>
        private static void FetchInterstitial(string adTag)
        {
            if (adClient != null)
            {
                adClient.FetchInterstitial(adTag);
            }
        }

        /// <summary>
        /// Load outcomes are only logged, for both success here and failure below, and never reach
        /// the tracker.
        /// </summary>
        private static void OnInterstitialLoaded(string adTag)
        {
            Debugger.LogFormat(logTag, "OnInterstitialLoaded provider:{0} tag:{1}", adClient.AdProvider, adTag);
        }

        private static void OnInterstitialLoadFailed(string adTag, string error)
        {
            Debugger.LogFormat(logTag, "OnInterstitialLoadFailed provider:{0} tag:{1} error:{2}", adClient.AdProvider, adTag, error);
        }

        /// <summary>
        /// Reported with type "s", following the same tracking pattern as the banner opening.
        /// </summary>
        private static void OnInterstitialOpened(string adTag)
        {
            Debugger.LogFormat(logTag, "OnInterstitialOpened provider:{0} tag:{1}", adClient.AdProvider, adTag);
            if (AdsTracker != null)
            {
                AdsTracker.LogAdShown(AdTypeInterstitial, adClient.AdProviderShort, adTag, adClient.IsLastAdFailed);
            }
        }

        private static void OnInterstitialClicked(string adTag)
        {
            Debugger.LogFormat(logTag, "OnInterstitialClicked provider:{0} tag:{1}", adClient.AdProvider, adTag);
            if (AdsTracker != null)
            {
                AdsTracker.LogAdClick(AdTypeInterstitial, adClient.AdProviderShort, adTag, adClient.IsLastAdFailed);
            }
        }

        /// <summary>
        /// Unlike the reward-video close, an interstitial close is not sent to the tracker.
        /// </summary>
        private static void OnInterstitialClosed(string adTag)
        {
            Debugger.LogFormat(logTag, "OnInterstitialClosed provider:{0} tag:{1}", adClient.AdProvider, adTag);
        }

        #endregion

        #region RewardVideo

        /// <summary>
        /// Forwards the misspelled client member as it stands, and returns false when no client is
        /// set.
        /// </summary>
        public static bool IsRewardVideoAwailable(string adTag)
        {
            if (adClient != null)
            {
                return adClient.IsRewardVideoAwailable(adTag);
            }
            return false;
        }

        /// <summary>
        /// Behaves like ShowInterstitial: the status callback is handed to the client, and nothing
        /// happens before Init.
        /// </summary>
        public static void ShowRewardVideo(string adTag, Action<RewardVideoStatus> callback)
        {
            if (adClient != null)
            {
                Debugger.LogFormat(logTag, "ShowRewardVideo provider:{0} tag:{1}", adClient.AdProvider, adTag);
                adClient.ShowRewardVideo(adTag, callback);
            }
        }

        /// <summary>
        /// Called here only from Init, once per configured tag or once with the empty tag.
        /// </summary>
        private static void FetchRewardVideo(string adTag)
        {
            if (adClient != null)
            {
                adClient.FetchRewardVideo(adTag);
            }
        }

        private static void OnRewardVideoLoaded(string adTag)
        {
            Debugger.LogFormat(logTag, "OnRewardVideoLoaded provider:{0} tag:{1}", adClient.AdProvider, adTag);
        }

        private static void OnRewardVideoLoadFailed(string adTag, string error)
        {
            Debugger.LogFormat(logTag, "OnRewardVideoLoadFailed provider:{0} tag:{1} error:{2}", adClient.AdProvider, adTag, error);
        }

        /// <summary>
        /// Tracked as shown with type "rv". The IsLastAdFailed flag is passed through unchanged.
        /// </summary>
        private static void OnRewardVideoOpened(string adTag)
        {
            Debugger.LogFormat(logTag, "OnRewardVideoOpened provider:{0} tag:{1}", adClient.AdProvider, adTag);
            if (AdsTracker != null)
            {
                AdsTracker.LogAdShown(AdTypeRewardVideo, adClient.AdProviderShort, adTag, adClient.IsLastAdFailed);
            }
        }

        private static void OnRewardVideoClicked(string adTag)
        {
            Debugger.LogFormat(logTag, "OnRewardVideoClicked provider:{0} tag:{1}", adClient.AdProvider, adTag);
            if (AdsTracker != null)
            {
                AdsTracker.LogAdClick(AdTypeRewardVideo, adClient.AdProviderShort, adTag, adClient.IsLastAdFailed);
            }
        }

        /// <summary>
        /// This is the only close the tracker sees. The success argument is true only when the
        /// status equals RewardVideoStatus.Successed, and every other status is reported as false.
        /// </summary>
        private static void OnRewardVideoClosed(string adTag, RewardVideoStatus rewardVideoStatus)
        {
            Debugger.LogFormat(logTag, "OnRewardVideoClosed provider:{0} tag:{1} status:{2}", adClient.AdProvider, adTag, rewardVideoStatus);
            if (AdsTracker != null)
            {
                AdsTracker.LogAdClosed(AdTypeRewardVideo, adClient.AdProviderShort, adTag, rewardVideoStatus == RewardVideoStatus.Successed, adClient.IsLastAdFailed);
            }
        }

        #endregion

    }
}
