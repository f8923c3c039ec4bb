/// <summary>
/// Booster item ids.
/// </summary>
public enum PropertyType
{
    booster_bomb,
    booster_wand,
    booster_shuffle,
    booster_power
}
