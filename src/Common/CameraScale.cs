using UnityEngine;


namespace CommonScripts.Common
{
public class CameraScale : MonoBehaviour
{

    void Start()
    {
        int actualWidth = this._width;
        int actualHeight = this._height;

        CameraScale.ScreenWidth = this._width;
        CameraScale.ScreenHeight = this._height;


        int dummyHeight;

        // Only screens taller than the reference aspect are adjusted. Example: reference 960x640
        // on 1920x1440 gives 720/640, so the field of view is multiplied by 1.125.
        if (((System.Convert.ToSingle(Screen.height) / Screen.width)) > ((System.Convert.ToSingle(actualHeight) / actualWidth)))
            dummyHeight = Mathf.RoundToInt((System.Convert.ToSingle(actualWidth) / Screen.width) * Screen.height);
        else
            dummyHeight = actualHeight;

        Camera camera = GetComponent<Camera>();
        float num = (System.Convert.ToSingle(dummyHeight / System.Convert.ToSingle(this._height)));
        camera.fieldOfView = camera.fieldOfView * num;
    }

    public static int ScreenWidth = 960;
    public static int ScreenHeight = 640;

    [SerializeField]
    private int _width = 960;
    [SerializeField]
    private int _height = 640;
}
}
