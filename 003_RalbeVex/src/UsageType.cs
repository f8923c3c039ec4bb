/// <summary>
/// How a prop is used.
/// </summary>
public enum UsageType
{
}
