/*
 * Keeps the window at targetAspect by keeping the current width and setting the height to width /
 * targetAspect in windowed mode, at start and whenever the ratio drifts; a width of 1280 gives a
 * height of 720.
 */
using UnityEngine;

public class FixedAspectRatio : MonoBehaviour
{
    public float targetAspect = 16.0f / 9.0f; // 16:9

    void Start()
    {
        SetFixedAspectRatio();
    }

    void Update()
    {
        if (!Mathf.Approximately((float)Screen.width / Screen.height, targetAspect))
        {
            SetFixedAspectRatio();
        }
    }

    void SetFixedAspectRatio()
    {
        int windowWidth = Screen.width;

        int newHeight = Mathf.RoundToInt(windowWidth / targetAspect);
        Screen.SetResolution(windowWidth, newHeight, false);
    }
}
