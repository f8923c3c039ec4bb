/*
 * Enumerates the two screen edges that ShowBanner accepts for placing a banner.
 */
namespace SelbeRix.Ads
{
	public enum BannerPosition
	{
		Bottom, Top
	}
}
