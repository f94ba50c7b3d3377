using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds on a pool of audio channels, at the sound volume of the settings.
/// </summary>
public class MusicHandler : MonoBehaviour
{
    public static MusicHandler currentHandler;

    private List<AudioSource> channels = new List<AudioSource>();

    void Awake()
    {
        currentHandler = this;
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
