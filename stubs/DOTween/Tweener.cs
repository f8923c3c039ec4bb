// Replacement for the DOTween tweening library used by the game: tweens of one value.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A tween of one value of its target. The start value is read when the tween starts (after its
    /// OnStart callback), unless From() has already fixed it. If the target is destroyed the tween
    /// stops without callbacks.
    /// </summary>
    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
        }

        /// <summary>Reads the start value from the target.</summary>
        internal abstract void Capture();

        /// <summary>Turns the tween around: the current value becomes the end, and the target jumps to the old end.</summary>
        internal abstract void MakeFrom();

        /// <summary>Sets the target to the value at eased progress k (0 = start, 1 = end).</summary>
        internal abstract void Apply(float k);

        internal override bool Goto(double time)
        {
            if (m_Killed || TargetGone())
            {
                return false;
            }
            bool done;
            try
            {
                if (!m_Started)
                {
                    m_Started = true;
                    Fire(m_OnStart);
                    if (m_Killed || TargetGone())
                    {
                        return false;
                    }
                    Capture();
                }
                m_Position = Math.Max(0, Math.Min(time, m_Duration));
                done = IsDone(m_Position);
                float t = done ? 1f : (float)(m_Position / m_Duration);
                Apply(Easing.Evaluate(m_Ease, m_Curve, t));
            }
            catch (Exception e)
            {
                Debug.LogError("DOTween tween error: " + e);
                return false;
            }
            if (done && !m_Completed)
            {
                m_Completed = true;
                Fire(m_OnComplete);
            }
            return !m_Killed;
        }
    }

    /// <summary>A tween between two values of one type, read and written through closures.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> m_Getter;
        private readonly Action<T> m_Setter;
        private readonly Func<T, T, float, T> m_Lerp;
        private T m_Start;
        private T m_End;
        private bool m_Captured;

        internal ValueTweener(UnityEngine.Object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            m_Target = target;
            m_Getter = getter;
            m_Setter = setter;
            m_End = end;
            m_Duration = Math.Max(0f, duration);
            m_Lerp = lerp;
        }

        internal override void Capture()
        {
            if (!m_Captured)
            {
                m_Start = m_Getter();
                m_Captured = true;
            }
        }

        internal override void MakeFrom()
        {
            T current = m_Getter();
            m_Start = m_End;
            m_End = current;
            m_Captured = true;
            m_Setter(m_Start);
        }

        internal override void Apply(float k)
        {
            m_Setter(m_Lerp(m_Start, m_End, k));
        }
    }

    /// <summary>A rotation by a fixed amount around the world axes, added to the rotation the target had at the start.</summary>
    internal sealed class AddRotationTweener : Tweener
    {
        private readonly Transform m_Transform;
        private readonly Vector3 m_Delta;
        private Quaternion m_Start;
        private bool m_Captured;
        private bool m_Reversed;

        internal AddRotationTweener(Transform target, Vector3 delta, float duration)
        {
            m_Target = target;
            m_Transform = target;
            m_Delta = delta;
            m_Duration = Math.Max(0f, duration);
        }

        internal override void Capture()
        {
            if (!m_Captured)
            {
                m_Start = Quaternion.Euler(m_Transform.eulerAngles);
                m_Captured = true;
            }
        }

        internal override void MakeFrom()
        {
            Capture();
            m_Reversed = true;
            Apply(0f);
        }

        internal override void Apply(float k)
        {
            float amount = m_Reversed ? 1f - k : k;
            Quaternion turn = Quaternion.Euler(m_Delta * amount);
            m_Transform.eulerAngles = (turn * m_Start).eulerAngles;
        }
    }

    /// <summary>The interpolations the shortcuts use; progress may leave 0..1 for overshooting eases.</summary>
    internal static class Lerps
    {
        internal static float Linear(float a, float b, float k)
        {
            return a + (b - a) * k;
        }

        internal static Vector2 Linear(Vector2 a, Vector2 b, float k)
        {
            return new Vector2(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k);
        }

        internal static Vector3 Linear(Vector3 a, Vector3 b, float k)
        {
            return new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k);
        }

        internal static Color Linear(Color a, Color b, float k)
        {
            return new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k);
        }

        /// <summary>Euler angles turned the shortest way: each axis moves at most 180 degrees.</summary>
        internal static Vector3 ShortestAngles(Vector3 a, Vector3 b, float k)
        {
            return new Vector3(a.x + Wrap(b.x - a.x) * k, a.y + Wrap(b.y - a.y) * k, a.z + Wrap(b.z - a.z) * k);
        }

        private static float Wrap(float degrees)
        {
            float d = degrees % 360f;
            if (d > 180f)
            {
                d -= 360f;
            }
            else if (d < -180f)
            {
                d += 360f;
            }
            return d;
        }
    }
}
