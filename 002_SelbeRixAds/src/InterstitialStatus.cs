/*
 * Outcomes passed to the ShowInterstitial callback: closed, failed, or not ready.
 */
namespace SelbeRix.Ads
{
	public enum InterstitialStatus
	{
		Close, Failed, NotReady
	}
}
