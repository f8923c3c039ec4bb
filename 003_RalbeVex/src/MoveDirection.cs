/// <summary>
/// The six directions from a cell on the board.
/// </summary>
public enum MoveDirection
{
    eUp,
    eDown,
    eLeftUp,
    eLeftDown,
    eRightUp,
    eRightDown
}
