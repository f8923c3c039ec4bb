/// <summary>
/// Keys of the player's common archive data; each name is the stored key.
/// </summary>
public enum ArvhiveCommonProps
{
    eCanPlayState,
    eRecoverSpeed,
    eStrength,
    eTopLevel,
    eWaitTime,
    eTopChapter,
    eFinishedLevelNum,
    eTotalStarsGained,
    eTotalWordsNumWiped,
    eTotalLetterNumWiped,
    eTotalScoreGained,
    eBombUnlocked,
    eShuffleUnlocked,
    eMagicUnclocked,
    eUniversalUnlocked,
    eUnShownWholeCastleLevel,
    eGlobalDifftOffset
}
