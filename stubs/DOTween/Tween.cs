// Replacement for the DOTween tweening library used by the game: the base of tweeners and sequences.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A timed animation. Playing tweens are advanced once a frame by the hidden updater, starting
    /// with the frame after the one in which they began playing. A tween that completes is killed.
    /// A tween appended to a sequence is driven by the sequence's timeline instead of by itself.
    /// </summary>
    public abstract class Tween
    {
        /// <summary>Positions this close to the end count as the end (frame times are sums of floats).</summary>
        internal const double Epsilon = 1e-5;

        internal double m_Duration;
        internal double m_Position;
        internal Ease m_Ease = Ease.Unset;
        internal AnimationCurve m_Curve;
        internal TweenCallback m_OnStart;
        internal TweenCallback m_OnComplete;
        internal UnityEngine.Object m_Target;
        internal bool m_Playing;
        internal bool m_Started;
        internal bool m_Completed;
        internal bool m_Killed;
        internal bool m_Nested;
        internal float m_PlayStamp;

        internal Tween()
        {
        }

        /// <summary>
        /// Moves the tween to the given time (clamped to 0..duration): on the first call fires
        /// OnStart and starts up, then applies the value, and at the end fires OnComplete once.
        /// Returns false when the tween can no longer run (killed, target destroyed, or an error).
        /// </summary>
        internal abstract bool Goto(double time);

        /// <summary>Advances a playing top-level tween by one frame's time.</summary>
        internal void Advance(float deltaTime)
        {
            bool alive = Goto(m_Position + deltaTime);
            if (!alive || m_Completed)
            {
                KillNow();
            }
        }

        /// <summary>Starts or resumes playing a top-level tween.</summary>
        internal void Play()
        {
            if (m_Killed || m_Nested || m_Completed || m_Playing)
            {
                return;
            }
            m_Playing = true;
            m_PlayStamp = Time.time;
            TweenManager.Register(this);
        }

        internal virtual void KillNow()
        {
            m_Killed = true;
            m_Playing = false;
        }

        internal bool IsDone(double time)
        {
            return m_Duration <= 0 || time >= m_Duration - Epsilon;
        }

        internal bool TargetGone()
        {
            return !ReferenceEquals(m_Target, null) && m_Target == null;
        }

        /// <summary>Runs a callback; an exception it throws is logged and does not stop the tween.</summary>
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogError("DOTween callback error: " + e);
            }
        }
    }
}
