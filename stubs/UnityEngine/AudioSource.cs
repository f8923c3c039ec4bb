// Stand-in for the Unity engine: a sound player. It keeps what it plays; no sound is output. A blank
// clip holds no samples, so a play that does not loop ends at once, and a looping one plays until
// Stop.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private float m_Volume = 1f;
        private bool m_Playing;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public bool mute { get; set; }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public bool isPlaying
        {
            get { return m_Playing && clip != null && loop; }
        }

        public void Play()
        {
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        /// <summary>Plays clip once over what the source plays; with a blank clip it ends at once.</summary>
        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}
