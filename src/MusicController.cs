using UnityEngine;

public class MusicController : MonoBehaviour
{

    public static MusicController Music;

    public AudioClip acMenu;

    public AudioSource audiosource;

    /// <summary>
    /// The first instance survives scene loads and becomes Music. Any later copy destroys itself.
    /// </summary>
    void Awake()
    {
        if (Music == null)
        {
            DontDestroyOnLoad (gameObject);
            Music = this;
        }
        else if (Music != this)
        {
            Destroy(gameObject);
        }
    }

    public void BG_menu()
    {
        // Restarts only when another clip is set or playback has stopped, so repeated calls leave
        // the menu track playing on.
        if (audiosource.clip != acMenu || !audiosource.isPlaying)
        {
            audiosource.clip = acMenu;
            audiosource.loop = true;
            audiosource.Play();
        }
    }

    public void MusicON()
    {
        audiosource.mute = false;
    }

    public void MusicOFF()
    {
        audiosource.mute = true;
    }

}
