// Stand-in for the Unity engine: simulated time, advanced by PlayerLoop one frame at a time.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        internal static float s_DeltaTime;
        internal static int s_FrameCount;

        public static float time
        {
            get { return (float)s_Time; }
        }

        public static float deltaTime
        {
            get { return s_DeltaTime; }
        }

        public static float unscaledTime
        {
            get { return (float)s_Time; }
        }
    }
}
