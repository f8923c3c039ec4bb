/// <summary>
/// Where a score gain comes from.
/// </summary>
public enum ScoreSource
{
    eNone,
    e3L,
    e4L,
    e5L,
    e6L,
    eGoldenLetter,
    eUniversalLetter,
    eBomb,
    eBombBonus,
    eMovesBonus
}
