/// <summary>
/// Where a prop is put.
/// </summary>
public enum PropPutPositionType
{
}
