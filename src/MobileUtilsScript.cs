/*
 * Measures frame rate with a coroutine that counts frames over each roughly one-second window of
 * real time. It draws the latest figure as a label near the top-right corner. The coroutine writes
 * the text field, and OnGUI reads it on every GUI pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class MobileUtilsScript : MonoBehaviour
{
    int FramesPerSec;
    string fps;
    float frequency = 1.0f;

    private void Start()
    {
        StartCoroutine(FPS());
    }

    private IEnumerator FPS()
    {
        for (; ; )
        {
            // Capture frame-per-second
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);
            // realtimeSinceStartup ignores time scale. For example, 58 frames over 0.97 s gives 58
            // / 0.97 ≈ 59.8, which is shown as 60.
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;

            // Display it
            fps = string.Format("FPS: {0}", Mathf.RoundToInt(frameCount / timeSpan));
        }
    }

    void OnGUI()
    {
        GUI.Label(new Rect(Screen.width - 100, 10, 150, 20), fps);
    }
}
