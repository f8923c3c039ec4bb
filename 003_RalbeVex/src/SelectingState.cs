/// <summary>
/// State of a pending selection.
/// </summary>
public enum SelectingState
{
}
