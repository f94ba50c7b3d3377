using UnityEngine;

/// <summary>
/// Plays the ambient sound loop of a scene. No sound device exists here, so it keeps only what
/// would be looping and whether it is fading out, and plays nothing.
/// </summary>
public class AmbientPlayer : MonoBehaviour
{
    public static AmbientPlayer instance;

    private const float FADE_TIME = 0.5f;

    private AudioClip loopingClip;
    private float volume;
    private bool fadingOut;

    void Awake()
    {
        instance = this;
    }

    public void SetLooping(AudioClip clip)
    {
        loopingClip = clip;
        volume = 1f;
        fadingOut = false;
    }

    /// <summary>
    /// Fades the loop out over a short time, or stops it at once when fade is false.
    /// </summary>
    public void FadeOutSounds(bool fade = true)
    {
        if (fade)
        {
            fadingOut = true;
        }
        else
        {
            Stop();
        }
    }

    void Update()
    {
        if (fadingOut)
        {
            volume -= Time.unscaledDeltaTime / FADE_TIME;
            if (volume <= 0f)
            {
                Stop();
            }
        }
    }

    private void Stop()
    {
        loopingClip = null;
        volume = 0f;
        fadingOut = false;
    }
}
