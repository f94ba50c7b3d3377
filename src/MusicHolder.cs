/*
 * Holds the scene's clips for other code through the static instance, which each Awake overwrites.
 * The button helpers play through MusicHandler.currentHandler, so a MusicHandler must be awake
 * first.
 */
using UnityEngine;

/// <summary>
/// The scene's sound clips, reachable from anywhere, and the button sounds.
/// </summary>
public class MusicHolder : MonoBehaviour
{
    public static MusicHolder instance;

    public AudioClip[] menuSlides;
    public AudioClip purchaseDoneSound;
    public AudioClip buttonConfirm;
    public AudioClip buttonCancel;
    public AudioClip appearDone;
    public AudioClip lightningThunder;
    public AudioClip noteRevealed;
    public AudioClip successSound;
    public AudioClip failSound;
    public AudioClip confirmSound;
    public AudioClip questDone;
    public AudioClip touristHmm;
    public AudioClip chargeUpParticleCollisionSound;
    public AudioClip[] mapSoundtracks;
    public AudioClip[] mapEventStorm;
    public AudioClip[] mapEventWind;

    void Awake()
    {
        instance = this;
    }

    public void PlayButtonConfirm()
    {
        // Default pitch and volume, so every press sounds alike at the settings' sound volume.
        MusicHandler.currentHandler.PlayAudio(buttonConfirm);
    }

    public void PlayButtonCancel()
    {
        MusicHandler.currentHandler.PlayAudio(buttonCancel);
    }
}
