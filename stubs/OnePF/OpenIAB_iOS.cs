// Stand-in for the OpenIAB billing plug-in: the name of the Apple store the game maps its skus to.
namespace OnePF
{
    public static class OpenIAB_iOS
    {
        public const string STORE = "appstore";
    }
}
