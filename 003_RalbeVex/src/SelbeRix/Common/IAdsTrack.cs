namespace SelbeRix.Common
{
    /// <summary>
    /// Ad events that AdsService reports: the ad type, the provider's short name, the placement tag,
    /// and whether the provider's last ad had failed.
    /// </summary>
    public interface IAdsTrack
    {
        void LogAdShown(string adType, string adProvider, string adTag, bool isLastAdFailed);
        void LogAdClick(string adType, string adProvider, string adTag, bool isLastAdFailed);
        void LogAdClosed(string adType, string adProvider, string adTag, bool rewarded, bool isLastAdFailed);
    }
}
