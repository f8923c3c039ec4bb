// Stand-in for the OpenIAB billing plug-in: the names of the Android stores the game maps its skus to.
namespace OnePF
{
    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
        public const string STORE_AMAZON = "com.amazon.apps";
    }
}
