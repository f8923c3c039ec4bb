/// <summary>
/// Names of the game's views.
/// </summary>
public static class ConstDefineGM2
{
    public const string ScreenName_HomeScreen = "HomeScreen";
}
