// Stand-in for the Unity engine: the shared random number source.
using System;

namespace UnityEngine
{
    /// <summary>
    /// One shared generator. InitState(seed) makes every following draw repeat for the same seed;
    /// until it is called the generator starts from a time-based seed, as Unity's does.
    /// </summary>
    public static class Random
    {
        private static readonly object gate = new object();
        private static System.Random source = new System.Random();

        /// <summary>Restarts the generator from the given seed.</summary>
        public static void InitState(int seed)
        {
            lock (gate)
            {
                source = new System.Random(seed);
            }
        }

        /// <summary>A whole number from min up to but not including max; min when max is not above min.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            lock (gate)
            {
                return source.Next(min, max);
            }
        }

        /// <summary>A number from min to max, both ends included.</summary>
        public static float Range(float min, float max)
        {
            double t;
            lock (gate)
            {
                // Next(0, 1 << 24) / (2^24 - 1) reaches both 0 and 1.
                t = source.Next(0, 1 << 24) / (double)((1 << 24) - 1);
            }
            return (float)(min + (max - min) * t);
        }
    }
}
