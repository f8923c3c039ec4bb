// Stand-in for the Unity engine: a curve of keyframes evaluated over time.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Keys are kept sorted by time. Between two keys the value follows a cubic Hermite segment
    /// using the out-tangent of the left key and the in-tangent of the right key (slopes in value
    /// per unit of time). Before the first key and after the last the curve holds the end value.
    /// A curve with no keys evaluates to 0.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_Keys = new Keyframe[0];

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>A copy of the keys; setting replaces them all (sorted by time).</summary>
        public Keyframe[] keys
        {
            get
            {
                return (Keyframe[])Keys().Clone();
            }
            set
            {
                Keyframe[] copy = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
                m_Keys = copy;
            }
        }

        public float Evaluate(float time)
        {
            Keyframe[] k = Keys();
            if (k.Length == 0)
            {
                return 0f;
            }
            if (time <= k[0].time)
            {
                return k[0].value;
            }
            if (time >= k[k.Length - 1].time)
            {
                return k[k.Length - 1].value;
            }
            int i = 0;
            while (i < k.Length - 2 && time >= k[i + 1].time)
            {
                i++;
            }
            Keyframe left = k[i];
            Keyframe right = k[i + 1];
            float dt = right.time - left.time;
            if (dt <= 0f)
            {
                return right.value;
            }
            float t = (time - left.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * left.value + h10 * dt * left.outTangent + h01 * right.value + h11 * dt * right.inTangent;
        }

        /// <summary>
        /// Gives the key at index one tangent for both sides: the mean of the slopes to its
        /// neighbouring keys (only the one slope at either end), so the curve passes smoothly through
        /// it. The weight is not used.
        /// </summary>
        public void SmoothTangents(int index, float weight)
        {
            Keyframe[] k = Keys();
            if (index < 0 || index >= k.Length || k.Length < 2)
            {
                return;
            }
            float slope;
            if (index == 0)
            {
                slope = Slope(k[0], k[1]);
            }
            else if (index == k.Length - 1)
            {
                slope = Slope(k[index - 1], k[index]);
            }
            else
            {
                slope = (Slope(k[index - 1], k[index]) + Slope(k[index], k[index + 1])) / 2f;
            }
            k[index].inTangent = slope;
            k[index].outTangent = slope;
        }

        private Keyframe[] Keys()
        {
            if (m_Keys == null)
            {
                m_Keys = new Keyframe[0];
            }
            return m_Keys;
        }

        private static float Slope(Keyframe a, Keyframe b)
        {
            float dt = b.time - a.time;
            if (dt == 0f)
            {
                return 0f;
            }
            return (b.value - a.value) / dt;
        }
    }
}
