/// <summary>
/// The game's analytics track data, handed to GameAnalytics with the analytics service at start.
/// </summary>
public class RocksGameTrackData
{
    public static readonly RocksGameTrackData Instace = new RocksGameTrackData();

    private RocksGameTrackData()
    {
    }
}
