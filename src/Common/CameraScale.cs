/*
 * At start, publishes the design resolution statically and scales the camera's field of view so
 * the design width still fits screens proportionally taller than the design.
 */
using UnityEngine;


namespace CommonScripts.Common
{
public class CameraScale : MonoBehaviour
{

    void Start()
    {
        CameraScale.ScreenWidth = this._width;
        CameraScale.ScreenHeight = this._height;


        int fitHeight;

        // Example: design 960x640 on a 1024x768 screen gives fitHeight 720 and scale 1.125, so a
        // field of view of 60 becomes 67.5. Wider screens keep scale 1.
        if (((float)Screen.height / Screen.width) > ((float)_height / _width))
            fitHeight = Mathf.RoundToInt(((float)_width / Screen.width) * Screen.height);
        else
            fitHeight = _height;

        Camera camera = GetComponent<Camera>();
        float scale = fitHeight / (float)_height;
        camera.fieldOfView = camera.fieldOfView * scale;
    }

    public static int ScreenWidth = 960;
    public static int ScreenHeight = 640;

    [SerializeField]
    private int _width = 960;
    [SerializeField]
    private int _height = 640;
}
}
