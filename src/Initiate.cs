/*
 * Starts a scene change by creating a "Fader" object and handing it the scene, color and damp;
 * setting start makes it run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Initiate
{
    public static void Fade(string scene,Color col,float damp)
    {
        GameObject init = new GameObject();
        init.name = "Fader";

        init.AddComponent<Fader>();
        Fader script = init.GetComponent<Fader>();
        script.fadeDamp = damp;
        script.fadeScene = scene;
        script.fadeColor = col;
        script.start = true;
    }
}
