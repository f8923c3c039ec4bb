/// <summary>
/// Board materials named by id.
/// </summary>
public enum MatItemType
{
    candy_donut
}
