/*
 * Plays sounds from clips loaded under Resources/Sounds by adding an AudioSource per call to one
 * shared object. Effects get a short-lived source: a coroutine starts it after an optional delay
 * and destroys it once the clip's length has passed. Music sources are kept in a dictionary by
 * path, so a later call can stop them. A missing clip logs a warning and plays nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The game's sound: one-shot effects and looping music channels, clips from Resources/Sounds.
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// The instance is created on first use of Instance, and its object is kept across scene loads.
    /// </summary>
    static AudioManager m_Instance;
    readonly Dictionary<string, AudioSource> m_Music = new Dictionary<string, AudioSource>();

    public static AudioManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject g = new GameObject("[AudioManager]");
                DontDestroyOnLoad(g);
                m_Instance = g.AddComponent<AudioManager>();
            }
            return m_Instance;
        }
    }

    public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f, float pitch = 1f)
    {
        StartCoroutine(PlayLater(path, volume, delay, pitch));
    }

    IEnumerator PlayLater(string path, float volume, float delay, float pitch)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);
        AudioSource source = NewSource(path, volume, false);
        if (!source)
            yield break;
        source.pitch = pitch;
        source.Play();
        // The source is removed after one clip length, counted from when it starts playing.
        yield return new WaitForSeconds(source.clip.length);
        Destroy(source);
    }

    public void PlayMusic(string path, float volume, bool loop, bool stopOthers)
    {
        if (stopOthers)
            foreach (string playing in new List<string>(m_Music.Keys))
                StopMusicByPath(playing);
        // Replaying a path stops and destroys its old source first, so each path has at most one
        // music source.
        StopMusicByPath(path);
        AudioSource source = NewSource(path, volume, loop);
        if (!source)
            return;
        source.Play();
        m_Music[path] = source;
    }

    public void StopMusicByPath(string path)
    {
        AudioSource source;
        // Stopping a path that is not playing does nothing.
        if (!m_Music.TryGetValue(path, out source))
            return;
        m_Music.Remove(path);
        source.Stop();
        Destroy(source);
    }

    AudioSource NewSource(string path, float volume, bool loop)
    {
        AudioClip clip = Resources.Load<AudioClip>("Sounds/" + path);
        if (!clip)
        {
            Debug.LogWarning("AudioManager: no sound Sounds/" + path);
            return null;
        }
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        return source;
    }
}
