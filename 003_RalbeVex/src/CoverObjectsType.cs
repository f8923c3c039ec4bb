/// <summary>
/// Kind of a covering object on a cell.
/// </summary>
public enum CoverObjectsType
{
}
