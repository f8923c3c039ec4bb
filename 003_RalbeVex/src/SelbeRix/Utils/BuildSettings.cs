namespace SelbeRix.Utils
{
    /// <summary>
    /// Settings fixed when the game is built. This is a release build.
    /// </summary>
    public static class BuildSettings
    {
        public static readonly bool IsDebug = false;
    }
}
