/*
 * Measures frames per second over intervals of updateInterval real seconds, stores the result in
 * the shared static fps, and writes it to this object's Text every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowFps : MonoBehaviour
{
    private double lastInterval;
    private int frames = 0;
    public float updateInterval = 0.5F;
    public static float fps = 30;

    void Start()
    {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    void Update()
    {
        ++frames;

        float timeNow = Time.realtimeSinceStartup;
        if (timeNow > lastInterval + updateInterval)
        {
            // The frame count is divided by the real time that passed; 15 frames over 0.5 s gives
            // 30. realtimeSinceStartup keeps the reading independent of Time.timeScale.
            fps = (float)(frames / (timeNow - lastInterval));
            frames = 0;
            lastInterval = timeNow;
        }
        GetComponent<Text>().text = string.Empty+fps;
    }
}
