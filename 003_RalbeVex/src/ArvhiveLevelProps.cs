/// <summary>
/// Keys of a level's archive node; each name is the stored key.
/// </summary>
public enum ArvhiveLevelProps
{
    ePackID,
    eScore,
    eStar,
    eState,
    eTryTimes,
    eUsedSteps,
    eCoinsConsumed,
    eL6Times,
    eL5Times,
    eL4Times,
    eL3Times,
    eCurrentDifft,
    eGeneratedBombNum,
    eUsedBombNum,
    eWordL6,
    eWordL5,
    eWordL4,
    WordRandomMakeup
}
