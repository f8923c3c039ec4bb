/*
 * Declares what an ad provider client must offer for banners, interstitials and reward videos,
 * each addressed by a string tag. Interstitials and reward videos follow a fetch, availability
 * check, then show sequence. Each show call reports its outcome through a status callback, while
 * open, click, close, load and load-failure events go to listeners registered separately. Banners
 * are shown and hidden by tag, and their height can be queried in pixels.
 */
using System;

namespace SelbeRix.Ads
{
	public interface IAdClient
	{
		string AdProvider { get; }
		string AdProviderShort { get; }
		bool SupportTags { get; }
		bool IsLastAdFailed { get; }
		
		void ShowBanner(string adTag, BannerPosition bannerPosition);
		void HideBanner(string adTag);
		float GetBannerHeightPixel();
		void SetListenerBannerOpened(Action<string> listener);
		void SetListenerBannerClicked(Action<string> listener);
		void SetListenerBannerHided(Action<string> listener);
		
		void FetchInterstitial(string adTag);
		bool IsInterstitialAvailable(string adTag);
		void ShowInterstitial(string adTag, Action<InterstitialStatus> callback);
		void SetListenerInterstitialOpened(Action<string> listener);
		void SetListenerInterstitialClicked(Action<string> listener);
		void SetListenerInterstitialClosed(Action<string> listener);
		void SetListenerInterstitialLoaded(Action<string> listener);
		void SetListenerInterstitialLoadFailed(Action<string, string> listener);

		void FetchRewardVideo (string adTag);
		/// <summary>
		/// The misspelled name is part of the contract, so implementing classes must use this exact
		/// spelling.
		/// </summary>
		bool IsRewardVideoAwailable (string adTag);
		void ShowRewardVideo (string adTag, Action<RewardVideoStatus> callback);
		void SetListenerRewardVideoOpened(Action<string> listener);
		void SetListenerRewardVideoClicked(Action<string> listener);
		void SetListenerRewardVideoClosed(Action<String, RewardVideoStatus> listener);
		void SetListenerRewardVideoLoaded(Action<String> listener);
		void SetListenerRewardVideoLoadFailed(Action<string, String> listener);
	}
}
