// Replacement for the DOTween tweening library used by the game: sequences of tweens on one timeline.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// A timeline of tweens and intervals. A new sequence waits until PlayForward() is called.
    /// Each appended tween is started (OnStart, start value read) when the timeline reaches its
    /// place and completed (end value, OnComplete) when the timeline passes its end; tweens that
    /// share a frame are handled in order. The sequence's own OnStart fires before its first
    /// tween's, its OnComplete after its last tween's. If a tween's target is destroyed the whole
    /// sequence stops without further callbacks.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private struct Entry
        {
            public double start;
            public Tween tween;
        }

        private readonly List<Entry> m_Entries = new List<Entry>();

        internal Sequence()
        {
            m_Ease = Ease.Linear;
        }

        internal void AddAtEnd(Tween t)
        {
            t.m_Nested = true;
            t.m_Playing = false;
            Entry e = new Entry();
            e.start = m_Duration;
            e.tween = t;
            m_Entries.Add(e);
            m_Duration += t.m_Duration;
        }

        internal void AddInterval(float interval)
        {
            m_Duration += Math.Max(0f, interval);
        }

        internal override bool Goto(double time)
        {
            if (m_Killed)
            {
                return false;
            }
            if (!m_Started)
            {
                m_Started = true;
                Fire(m_OnStart);
                if (m_Killed)
                {
                    return false;
                }
            }
            m_Position = Math.Max(0, Math.Min(time, m_Duration));
            bool done = IsDone(m_Position);
            double timeline = done ? m_Duration : m_Duration * Easing.Evaluate(m_Ease, m_Curve, (float)(m_Position / m_Duration));
            timeline = Math.Max(0, Math.Min(timeline, m_Duration));
            for (int i = 0; i < m_Entries.Count; i++)
            {
                Entry e = m_Entries[i];
                if (!done && timeline < e.start - Epsilon)
                {
                    break;
                }
                if (e.tween.m_Completed)
                {
                    continue;
                }
                double local = done ? e.tween.m_Duration : timeline - e.start;
                if (!e.tween.Goto(local))
                {
                    KillNow();
                    return false;
                }
                if (m_Killed)
                {
                    return false;
                }
            }
            if (done && !m_Completed)
            {
                m_Completed = true;
                Fire(m_OnComplete);
            }
            return !m_Killed;
        }

        internal override void KillNow()
        {
            base.KillNow();
            foreach (Entry e in m_Entries)
            {
                e.tween.KillNow();
            }
        }
    }
}
