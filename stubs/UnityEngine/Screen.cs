// Stand-in for the Unity engine: the size of the phone screen in pixels.
namespace UnityEngine
{
    /// <summary>A 1080 x 1920 portrait screen.</summary>
    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }
}
