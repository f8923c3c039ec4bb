/*
 * Supplies the tag arrays for interstitial and reward video placements.
 */
namespace SelbeRix.Ads
{
	public interface IAdDelegate
	{
		string[] InterstitialTags { get; }
		string[] RewardVideoTags { get; }
	}
}
