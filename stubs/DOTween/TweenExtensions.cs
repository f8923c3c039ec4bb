// Replacement for the DOTween tweening library used by the game: the controls of a tween once made.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>True while the tween is alive, playing and not yet complete.</summary>
        public static bool IsPlaying(this Tween t)
        {
            return t != null && !t.m_Killed && t.m_Playing && !t.m_Completed;
        }

        /// <summary>
        /// Stops the tween for good. With complete true it is first sent to its end (OnComplete
        /// fires). Tweens inside a sequence are controlled by the sequence and are left alone.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.m_Killed || t.m_Nested)
            {
                return;
            }
            if (complete)
            {
                t.Goto(t.m_Duration);
            }
            t.KillNow();
        }

        /// <summary>Sends the tween to its end at once (OnStart and OnComplete fire as needed); it is then killed.</summary>
        public static void Complete(this Tween t)
        {
            if (t == null || t.m_Killed || t.m_Nested)
            {
                return;
            }
            t.Goto(t.m_Duration);
            t.KillNow();
        }

        /// <summary>Starts playing a tween that is not playing (a new sequence waits for this); it advances from the next frame.</summary>
        public static void PlayForward(this Tween t)
        {
            if (t != null)
            {
                t.Play();
            }
        }

        /// <summary>The length in seconds (for a sequence: of its whole timeline).</summary>
        public static float Duration(this Tween t)
        {
            return t == null ? 0f : (float)t.m_Duration;
        }

        /// <summary>The seconds played so far.</summary>
        public static float Elapsed(this Tween t)
        {
            return t == null ? 0f : (float)t.m_Position;
        }

        /// <summary>For a coroutine: waits while the tween is alive and not complete.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new TweenCompletionWait(t);
        }

        private sealed class TweenCompletionWait : CustomYieldInstruction
        {
            private readonly Tween m_Tween;

            public TweenCompletionWait(Tween t)
            {
                m_Tween = t;
            }

            public override bool keepWaiting
            {
                get { return m_Tween != null && !m_Tween.m_Killed && !m_Tween.m_Completed; }
            }
        }
    }
}
