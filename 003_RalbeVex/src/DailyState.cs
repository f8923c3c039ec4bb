/// <summary>
/// State of a day in the daily reward list.
/// </summary>
public enum DailyState
{
    Past,
    Now,
    Future,
    Fullfil
}
