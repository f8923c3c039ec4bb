/// <summary>
/// State of a booster button; each name is the child object shown for it.
/// </summary>
public enum ButtonState
{
    none,
    locked,
    disabled,
    enabled
}
