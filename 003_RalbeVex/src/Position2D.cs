/// <summary>
/// Corners of a 2D grid.
/// </summary>
public enum Position2D
{
    DownLeft,
    DownRight,
    UpLeft,
    UpRight
}
