namespace SelbeRix.Analytics
{
    /// <summary>
    /// Holds the analytics service that the SDK parts report to. Each part casts TrackService to the
    /// track interface it needs (IAdsTrack, IIAPTrack) and skips reporting when it isn't one.
    /// </summary>
    public static class GameAnalytics
    {
        public static object TrackService { get; private set; }

        public static object TrackData { get; private set; }

        public static void Init(object trackService, object trackData)
        {
            TrackService = trackService;
            TrackData = trackData;
        }
    }
}
