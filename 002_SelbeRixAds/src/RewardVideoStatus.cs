/*
 * Outcomes for ShowRewardVideo callbacks and for reward video close listeners.
 */
namespace SelbeRix.Ads
{
	public enum RewardVideoStatus
	{
		Successed, Failed, NotReady
	}
}
