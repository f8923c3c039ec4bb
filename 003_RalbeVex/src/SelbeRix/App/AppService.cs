namespace SelbeRix.App
{
    /// <summary>
    /// App-wide state shared by the SDK parts.
    /// </summary>
    public static class AppService
    {
        /// <summary>
        /// What the player was doing when the app was last left ("iap", "fbconnect", "rate",
        /// "sendemail"), or empty; the game clears it when the app resumes.
        /// </summary>
        public static string LastCloseTag = string.Empty;
    }
}
