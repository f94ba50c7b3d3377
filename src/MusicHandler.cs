using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds on a pool of audio channels, at the sound volume of the settings.
/// </summary>
public class MusicHandler : MonoBehaviour
{
    public static MusicHandler currentHandler;

    /// <summary>
    /// The settings whose music volume applies (see Connect).
    /// </summary>
    [HideInInspector]
    public Settings activeInterface;
    public AudioSource musicSource;

    private List<AudioSource> channels = new List<AudioSource>();

    void Awake()
    {
        currentHandler = this;
        activeInterface = Profile.getInstance().settings;
    }

    public void Connect(Settings settings)
    {
        activeInterface = settings;
        RefreshMusicSounds();
    }

    /// <summary>
    /// Applies the settings' music volume to the music playing now.
    /// </summary>
    public static void RefreshMusicSounds()
    {
        if (currentHandler != null)
        {
            currentHandler.musicSource.volume = currentHandler.activeInterface.getMusicVolume();
        }
    }

    /// <summary>
    /// Starts the clip as the music, fading it in from silence over fadeTime.
    /// </summary>
    public void PlayMusic(AudioClip clip, float pitch, bool loop, float fadeTime)
    {
        musicSource.clip = clip;
        musicSource.pitch = pitch;
        musicSource.loop = loop;
        musicSource.Play();
        FadeIn(musicSource, 0f, activeInterface.getMusicVolume(), fadeTime);
    }

    public void FadeOutMusic(float fadeTime)
    {
        StartCoroutine(FadeVolume(musicSource, musicSource.volume, 0f, fadeTime, false));
    }

    public static void FadeIn(AudioSource source, float fromVolume, float toVolume, float fadeTime)
    {
        currentHandler.StartCoroutine(FadeVolume(source, fromVolume, toVolume, fadeTime, false));
    }

    /// <summary>
    /// Fades the channel out over fadeTime, then stops it, so it is free again.
    /// </summary>
    public void StopChannel(int channel, float fadeTime)
    {
        StartCoroutine(FadeVolume(channels[channel], channels[channel].volume, 0f, fadeTime, true));
    }

    private static IEnumerator FadeVolume(AudioSource source, float fromVolume, float toVolume, float fadeTime, bool stop)
    {
        for (float t = 0f; t < fadeTime; t += Time.unscaledDeltaTime)
        {
            source.volume = fromVolume + (toVolume - fromVolume) * t / fadeTime;
            yield return null;
        }
        source.volume = toVolume;
        if (stop)
        {
            source.Stop();
        }
    }

    /// <summary>
    /// Plays the clip on the first free channel at a random pitch between the two given, and
    /// returns that channel's number.
    /// </summary>
    public int PlayAudio(AudioClip clip, float minPitch = 1f, float maxPitch = 1f, float volume = 1f, bool unscaled = false, bool loop = false, bool keepChannel = false, bool interruptible = false, float delay = 0f)
    {
        int channel = channels.FindIndex(c => !c.isPlaying);
        if (channel < 0)
        {
            channels.Add(gameObject.AddComponent<AudioSource>());
            channel = channels.Count - 1;
        }
        AudioSource source = channels[channel];
        source.clip = clip;
        source.pitch = Random.Range(minPitch, maxPitch);
        source.volume = volume * Profile.getInstance().settings.soundVolume;
        source.loop = loop;
        source.Play();
        return channel;
    }

    public void PlayRandomizedAudio(AudioClip[] clips, float minPitch, float maxPitch, float volume)
    {
        PlayAudio(clips[Random.Range(0, clips.Length)], minPitch, maxPitch, volume);
    }
}
