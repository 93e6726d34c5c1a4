using UnityEngine;

/// <summary>
/// Debug overlay with the frames per second, averaged over updateInterval seconds of real time. The cheat
/// panel disables it together with itself.
/// </summary>
public class FPSCounter : MonoBehaviour
{
    public float updateInterval = 0.5f;

    private float accumulatedTime;
    private int frames;
    private float fps;

    public float FPS
    {
        get { return fps; }
    }

    void Update()
    {
        accumulatedTime += Time.unscaledDeltaTime;
        frames++;

        if (accumulatedTime >= updateInterval)
        {
            fps = frames / accumulatedTime;
            accumulatedTime = 0f;
            frames = 0;
        }
    }

    void OnGUI()
    {
        GUILayout.Label(string.Format("{0:F1} FPS", fps));
    }
}
