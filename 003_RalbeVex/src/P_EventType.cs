/// <summary>
/// Pointer events P_BasicEventTrigger dispatches.
/// </summary>
public enum P_EventType
{
    OnClick,
    OnDown,
    OnEnter,
    OnExit,
    OnUp
}
