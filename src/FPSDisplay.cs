/*
 * Shows a smoothed frame time and frame rate; each frame moves the average a tenth of the way
 * toward the latest delta.
 */
using UnityEngine;
using TMPro;

public class FPSDisplay : MonoBehaviour
{

    float deltaTime = 0.0f;
    public TextMeshProUGUI fpsText;

    void Update()
    {
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        fpsText.text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
    }
}
