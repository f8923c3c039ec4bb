using RalbeVex.Public;
using UnityEngine;

/// <summary>
/// Plays the game's sounds and music. A sound is loaded from Resources under "Sounds/" by its name
/// ("MusicGame/1", "BattleScreen/coin_fly"), inside folder when one is given. Short sounds play
/// over each other, a long sound plays alone and StopSound ends it, and one piece of music plays
/// at a time. soundMute keeps sounds from playing; musicMute silences the music, which goes on
/// playing unheard so it is heard again when unmuted. Both switches are kept in the "sys" store,
/// so they last from one run to the next.
/// </summary>
public static class AudioHelper
{
    const string SOUND_ROOT = "Sounds/";

    static GameObject audioObject;
    static AudioSource musicSource;
    static AudioSource soundSource;
    static AudioSource longSoundSource;
    static MusicFader musicFader;

    const string KEY_MUSIC_MUTE = "music_mute";
    const string KEY_SOUND_MUTE = "sound_mute";

    public static bool musicMute
    {
        get { return AY_Data.GetBool("sys", KEY_MUSIC_MUTE); }
        set
        {
            AY_Data.SetBool("sys", KEY_MUSIC_MUTE, value, true);
            CheckSources();
            musicSource.mute = value;
        }
    }

    public static bool soundMute
    {
        get { return AY_Data.GetBool("sys", KEY_SOUND_MUTE); }
        set { AY_Data.SetBool("sys", KEY_SOUND_MUTE, value, true); }
    }

    public static void Init()
    {
        CheckSources();
    }

    /// <summary>
    /// Makes the object holding the sources when there is none yet, so sounds can be played before
    /// Init.
    /// </summary>
    static void CheckSources()
    {
        if (audioObject == null)
        {
            audioObject = new GameObject("AudioHelper");
            musicSource = audioObject.AddComponent<AudioSource>();
            soundSource = audioObject.AddComponent<AudioSource>();
            longSoundSource = audioObject.AddComponent<AudioSource>();
            musicFader = audioObject.AddComponent<MusicFader>();
            musicFader.enabled = false;
            musicSource.mute = musicMute;
        }
    }

    static AudioClip LoadClip(string name, string folder)
    {
        string path = SOUND_ROOT + (string.IsNullOrEmpty(folder) ? name : folder + "/" + name);
        AudioClip clip = Resources.Load<AudioClip>(path);
        if (clip == null)
        {
            Debug.LogWarning("AudioHelper: no sound at " + path);
        }
        return clip;
    }

    public static void PlaySound(string name, string folder = "")
    {
        if (soundMute)
        {
            return;
        }
        AudioClip clip = LoadClip(name, folder);
        if (clip != null)
        {
            CheckSources();
            soundSource.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Plays a sound that lasts, such as the level-complete tune, in place of the long sound playing.
    /// </summary>
    public static void PlayLongSound(string name, string folder = "")
    {
        if (soundMute)
        {
            return;
        }
        AudioClip clip = LoadClip(name, folder);
        if (clip != null)
        {
            CheckSources();
            longSoundSource.Stop();
            longSoundSource.clip = clip;
            longSoundSource.loop = false;
            longSoundSource.Play();
        }
    }

    public static void StopSound()
    {
        CheckSources();
        soundSource.Stop();
        longSoundSource.Stop();
    }

    /// <summary>
    /// Starts the music at full volume; the music already playing goes on when it is asked again.
    /// </summary>
    public static void PlayMusic(string name, string folder = "", bool loop = true)
    {
        StartMusic(name, folder, loop);
    }

    /// <summary>
    /// Starts the music from silence, rising to full volume over fadeTime seconds; the music
    /// already playing goes on at full volume when it is asked again.
    /// </summary>
    public static void PlayMusicFadein(string name, string folder = "", bool loop = true, float fadeTime = 1f)
    {
        if (StartMusic(name, folder, loop))
        {
            musicSource.volume = 0f;
            musicFader.speed = fadeTime > 0f ? 1f / fadeTime : float.MaxValue;
            musicFader.enabled = true;
        }
    }

    /// <summary>
    /// True when the music was started; false when it was already playing or not found.
    /// </summary>
    static bool StartMusic(string name, string folder, bool loop)
    {
        AudioClip clip = LoadClip(name, folder);
        if (clip == null)
        {
            return false;
        }
        CheckSources();
        musicFader.enabled = false;
        musicSource.volume = 1f;
        if (musicSource.clip == clip && musicSource.isPlaying)
        {
            return false;
        }
        musicSource.Stop();
        musicSource.clip = clip;
        musicSource.loop = loop;
        musicSource.Play();
        return true;
    }

    /// <summary>
    /// Raises the music volume by speed per second until it is full.
    /// </summary>
    class MusicFader : MonoBehaviour
    {
        public float speed = 1f;

        void Update()
        {
            musicSource.volume = Mathf.Min(1f, musicSource.volume + speed * Time.deltaTime);
            if (musicSource.volume >= 1f)
            {
                enabled = false;
            }
        }
    }
}
