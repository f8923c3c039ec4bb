// Replacement for the DOTween tweening library used by the game: the list of playing tweens and the hidden updater that advances them.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Holds the playing top-level tweens. They are advanced by a behaviour on a hidden object named
    /// "[DOTween]", made when the first tween plays and made again if it was destroyed (the tweens
    /// the destroyed one was running are dropped then).
    /// </summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static TweenUpdater s_Updater;

        internal static void Register(Tween t)
        {
            EnsureUpdater();
            if (!s_Tweens.Contains(t))
            {
                s_Tweens.Add(t);
            }
        }

        /// <summary>Advances every playing tween by deltaTime, except those that began playing in this frame.</summary>
        internal static void Update(float deltaTime)
        {
            float now = Time.time;
            Tween[] snapshot = s_Tweens.ToArray();
            foreach (Tween t in snapshot)
            {
                if (t.m_Killed || t.m_Nested || !t.m_Playing || t.m_PlayStamp == now)
                {
                    continue;
                }
                t.Advance(deltaTime);
            }
            s_Tweens.RemoveAll(t => t.m_Killed || t.m_Nested);
        }

        /// <summary>Kills the playing top-level tweens whose target is the given object; returns how many.</summary>
        internal static int KillTarget(Object target, bool complete)
        {
            int count = 0;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.m_Killed || t.m_Nested || !ReferenceEquals(t.m_Target, target))
                {
                    continue;
                }
                if (complete)
                {
                    t.Goto(t.m_Duration);
                }
                t.KillNow();
                count++;
            }
            return count;
        }

        private static void EnsureUpdater()
        {
            if (s_Updater != null)
            {
                return;
            }
            if (!ReferenceEquals(s_Updater, null))
            {
                foreach (Tween t in s_Tweens)
                {
                    t.KillNow();
                }
                s_Tweens.Clear();
            }
            GameObject go = new GameObject("[DOTween]");
            s_Updater = go.AddComponent<TweenUpdater>();
        }
    }

    /// <summary>The hidden behaviour that advances the tweens every frame.</summary>
    internal sealed class TweenUpdater : MonoBehaviour
    {
        private void Update()
        {
            TweenManager.Update(Time.deltaTime);
        }
    }
}
