/*
 * Gives the ad SDK every AdsTag name as an interstitial tag and no reward-video tags.
 */
using UnityEngine;

using SelbeRix.Ads;

public class RockAdsDelegate : IAdDelegate
{
	#region implemented abstract members of IAdDelegate

	public string[] InterstitialTags { 
		get {
			return System.Enum.GetNames (typeof(AdsTag));
		}
	}

	public string[] RewardVideoTags { 
		get { 
			return new string[]{ };
		}
	}

	#endregion

}
