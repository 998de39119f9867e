/*
 * DontDestroyOnLoad keeps this object alive across the load it starts, so fading back happens in
 * the new scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Made by Initiate.Fade: fades to fadeColor, loads fadeScene, fades back and removes itself.
/// </summary>
public class Fader : MonoBehaviour
{
    public bool start = false;
    public float fadeDamp = 0.0f;
    public string fadeScene;
    public Color fadeColor;
    public float alpha = 0.0f;
    bool isFadeIn = false;

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        if (!start)
        {
            return;
        }
        if (!isFadeIn)
        {
            // Aiming at 1.1 lets alpha actually pass 1; with fadeDamp 2 at 60 fps the gap shrinks
            // by a thirtieth each frame, so from 0 it crosses 1 in about 71 frames.
            alpha = Mathf.Lerp(alpha, 1.1f, fadeDamp * Time.deltaTime);
            if (alpha >= 1f)
            {
                alpha = 1f;
                isFadeIn = true;
                SceneManager.LoadScene(fadeScene);
            }
        }
        else
        {
            alpha = Mathf.Lerp(alpha, -0.1f, fadeDamp * Time.deltaTime);
            if (alpha <= 0f)
            {
                Destroy(gameObject);
            }
        }
    }
}
