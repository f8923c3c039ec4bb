/// <summary>
/// When a prop can be used.
/// </summary>
public enum PropUseCondition
{
}
