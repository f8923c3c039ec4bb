/// <summary>
/// What hit a letter cell.
/// </summary>
public enum HitSource
{
    eNone,
    eSwipe,
    eMagic,
    eBomb,
    eBombBonus,
    eLastStepReward
}
