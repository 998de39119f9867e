/*
 * Keeps the sound and music buttons in step with the settings saved in PlayerPrefs and applies
 * those settings to the two controllers. In each key, 1 means off, and any other value, including
 * the missing-key default 0, means on. SetButtonState applies the saved state at Start. BMusic and
 * BSound flip their key, swap which On and Off images and their Back images are shown, and mute or
 * unmute through the controllers. MusicController.Music and SoundController.Sound must already be
 * set when Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundMusicButtonControll : MonoBehaviour
{

    public Image SoundOn, MusicOn, SoundOff, MusicOff, SoundOnBack, MusicOnBack, SoundOffBack, MusicOffBack;

    void Start()
    {
        SetButtonState();
    }

    void SetButtonState()
    {
        // With the default 0, a fresh install starts with music on.
        if (PlayerPrefs.GetInt("MUSIC", 0) != 1)
        {
            MusicOn.gameObject.SetActive(true);
            MusicOff.gameObject.SetActive(false);
            MusicOnBack.gameObject.SetActive(true);
            MusicOffBack.gameObject.SetActive(false);
            MusicController.Music.MusicON();

        }
        else
        {
            MusicOn.gameObject.SetActive(false);
            MusicOff.gameObject.SetActive(true);
            MusicOnBack.gameObject.SetActive(false);
            MusicOffBack.gameObject.SetActive(true);
            MusicController.Music.MusicOFF();
        }


        if (PlayerPrefs.GetInt("SOUND", 0) != 1)
        {
            SoundOn.gameObject.SetActive(true);
            SoundOff.gameObject.SetActive(false);
            SoundOnBack.gameObject.SetActive(true);
            SoundOffBack.gameObject.SetActive(false);
            SoundController.Sound.SoundON();
        }
        else
        {
            SoundOn.gameObject.SetActive(false);
            SoundOff.gameObject.SetActive(true);
            SoundOnBack.gameObject.SetActive(false);
            SoundOffBack.gameObject.SetActive(true);
            SoundController.Sound.SoundOFF();
        }
    }
    public void BMusic()
    {
        // Only the saved key decides the new state; the button images are never read back. A press
        // writes the opposite value and updates the images to match.
        if (PlayerPrefs.GetInt("MUSIC", 0) != 1)
        {
            MusicOn.gameObject.SetActive(false);
            MusicOff.gameObject.SetActive(true);
            MusicOnBack.gameObject.SetActive(false);
            MusicOffBack.gameObject.SetActive(true);
            PlayerPrefs.SetInt("MUSIC", 1);
            Debug.Log("MUSIC OFF");
            MusicController.Music.MusicOFF();
        }
        else
        {
            MusicOn.gameObject.SetActive(true);
            MusicOff.gameObject.SetActive(false);
            MusicOnBack.gameObject.SetActive(true);
            MusicOffBack.gameObject.SetActive(false);
            PlayerPrefs.SetInt("MUSIC", 0);
            Debug.Log("MUSIC ON");
            MusicController.Music.MusicON();
        }
    }
    public void BSound()
    {
        if (PlayerPrefs.GetInt("SOUND", 0) != 1)
        {
            // Same flip as BMusic: storing 1 turns sound effects off, and the shared source is
            // muted.
            PlayerPrefs.SetInt("SOUND", 1);
            SoundOn.gameObject.SetActive(false);
            SoundOff.gameObject.SetActive(true);
            SoundOnBack.gameObject.SetActive(false);
            SoundOffBack.gameObject.SetActive(true);
            SoundController.Sound.SoundOFF();
        }
        else
        {
            PlayerPrefs.SetInt("SOUND", 0);
            SoundOn.gameObject.SetActive(true);
            SoundOff.gameObject.SetActive(false);
            SoundOnBack.gameObject.SetActive(true);
            SoundOffBack.gameObject.SetActive(false);
            SoundController.Sound.SoundON();
        }
    }

}
