// Replacement for the DOTween tweening library used by the game: the settings chained onto tweens and sequences.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>Sets the ease; Unset means the default (OutQuad for tweeners, Linear for sequences).</summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t == null)
            {
                return t;
            }
            t.m_Ease = ease == Ease.Unset && t is Sequence ? Ease.Linear : ease;
            if (ease != Ease.INTERNAL_Custom)
            {
                t.m_Curve = null;
            }
            return t;
        }

        /// <summary>Eases by the curve, evaluated at the normalized time 0..1. A null curve changes nothing.</summary>
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t == null || animCurve == null)
            {
                return t;
            }
            t.m_Ease = Ease.INTERNAL_Custom;
            t.m_Curve = animCurve;
            return t;
        }

        /// <summary>Called once, when the tween first starts playing (for a tween in a sequence: when the timeline reaches it).</summary>
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.m_OnStart = action;
            }
            return t;
        }

        /// <summary>Called once, when the tween reaches its end.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.m_OnComplete = action;
            }
            return t;
        }

        /// <summary>
        /// Makes the tween run from the given value to the target's current one: the target jumps to
        /// the given value at once. Does nothing on a tween that has already started.
        /// </summary>
        public static T From<T>(this T t) where T : Tweener
        {
            if (t == null || t.m_Started || t.m_Killed)
            {
                return t;
            }
            if (t.TargetGone())
            {
                return t;
            }
            t.MakeFrom();
            return t;
        }

        /// <summary>Adds the tween at the end of the sequence's timeline.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s == null || t == null || s.m_Killed || t.m_Killed || t.m_Nested)
            {
                return s;
            }
            s.AddAtEnd(t);
            return s;
        }

        /// <summary>Adds an empty stretch of time at the end of the sequence's timeline.</summary>
        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && !s.m_Killed)
            {
                s.AddInterval(interval);
            }
            return s;
        }
    }
}
