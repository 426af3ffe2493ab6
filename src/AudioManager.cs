using UnityEngine;

/// <summary>
/// Plays the background music and the sound effects, each on its own AudioSource.
/// </summary>
public class AudioManager : MonoSingleton<AudioManager>
{
    private AudioSource _music;
    private AudioSource _effects;

    void Awake()
    {
        _music = gameObject.AddComponent<AudioSource>();
        _effects = gameObject.AddComponent<AudioSource>();
    }

    public void PlayBgMusic(AudioClip clip, bool loop)
    {
        _music.clip = clip;
        _music.loop = loop;
        _music.Play();
    }

    public void PlaySoundEffect(AudioClip clip)
    {
        _effects.PlayOneShot(clip);
    }

    /// <summary>Stops the effects, and the music too when stopMusic is true.</summary>
    public void StopAll(bool stopMusic)
    {
        _effects.Stop();
        if (stopMusic) _music.Stop();
    }
}
