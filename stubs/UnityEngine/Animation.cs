// Stand-in for the Unity engine: legacy Animation, Animator and ParticleSystem keep their play state.
// There are no clips to run, so an Animation plays only for the length of its own clip, and with no
// clip Play ends at once.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        private double m_PlayingUntil = -1;

        public bool isPlaying
        {
            get { return Time.s_Time < m_PlayingUntil; }
        }

        public bool Play()
        {
            return Play(clip != null ? clip.name : null);
        }

        public bool Play(string animation)
        {
            if (clip == null || animation == null || clip.name != animation || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                m_PlayingUntil = -1;
                return false;
            }
            m_PlayingUntil = Time.s_Time + clip.length;
            return true;
        }

        public void CrossFade(string animation)
        {
            Play(animation);
        }

        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            Play(animation);
        }

        public void Rewind()
        {
            if (isPlaying)
            {
                m_PlayingUntil = Time.s_Time + clip.length;
            }
        }

        public void Stop()
        {
            m_PlayingUntil = -1;
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>No state machine runs, so a trigger has no effect.</summary>
        public void SetTrigger(string name)
        {
        }
    }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float duration
            {
                get { return m_System.m_Duration; }
            }
        }

        internal float m_Duration = 5f;
        private float m_StartLifetime = 5f;
        private float m_Time;
        private bool m_Playing;

        public float duration
        {
            get { return m_Duration; }
        }

        public float startLifetime
        {
            get { return m_StartLifetime; }
            set { m_StartLifetime = value; }
        }

        public float time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public bool isPlaying
        {
            // Stays true until Stop. In Unity, a non-looping system stops by itself once its
            // duration has passed and its particles are gone.
            get { return m_Playing; }
        }

        public void Play()
        {
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }
}
