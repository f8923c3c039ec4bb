/// <summary>
/// The ad placements the game names. Each name is also an interstitial tag (RockAdsDelegate).
/// </summary>
public enum AdsTag
{
    levelComplete,
    levelFailed,
    levelQuit,
    onFocus,
    inLevel,
    outOfMove,
    watch4Bomb,
    LiveInside,
    LiveOutside,
    SlotMachineDialog
}
