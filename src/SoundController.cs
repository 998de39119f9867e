/*
 * Keeps a single sound-effect player across scene loads. The first instance stores itself in the
 * static Sound and survives loads, and later duplicates destroy themselves. Other scripts play
 * clips through Sound.audiosource, and the toggle methods just mute or unmute that source.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{

    public static SoundController Sound;

    public AudioClip acStartGame;
    public AudioClip acWin;
    public AudioClip acBonusTime;
    public AudioClip acSectionCompleted;
    public AudioClip acPackCompleted;
    public AudioClip acCorrect;
    public AudioClip acIncorrect;
    public AudioClip acCoinCollect;
    public AudioClip acTap;
    public AudioClip acWofTick;
    public AudioClip acWofLast;

    public AudioSource audiosource;

    void Awake()
    {
        if (Sound == null)
        {
            DontDestroyOnLoad (gameObject);
            Sound = this;
        }
        else if (Sound != this)
        {
            // Destroys a second copy, for example one that comes back with its scene, so Sound
            // keeps pointing at the original.
            Destroy(gameObject);
        }
    }

    public void SoundON()
    {
        audiosource.mute = false;
    }

    public void SoundOFF()
    {
        audiosource.mute = true;

    }

}
