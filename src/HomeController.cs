/*
 * Starts the menu background music and fades to the Localization scene through black.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		MusicController.Music.BG_menu ();
	}
	
    public void OpenLanguageManager(){
        Initiate.Fade("Localization", Color.black, 5f);
    }
}
