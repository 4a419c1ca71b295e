using UnityEngine;
using System.IO;

namespace CommonScripts.Common
{
    public class CaptureScreen : MonoBehaviour
    {
        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// 截图全屏
        /// </summary>
        public static void CaptureScreenFull()
        {
            // The path is relative. A superSize of 0 keeps the screen resolution.
            ScreenCapture.CaptureScreenshot("Screenshot.png", 0);
            //文件存储位置 Unity Editor：Project文件夹中
        }
        /// <summary>
        /// 截屏指定的区域
        /// </summary>
        /// <param name="rect"></param>
        /*截图指定区域进行保存，其本质是还原一幅图像*/
        public static Texture2D CaptureScreenshotRect(Rect rect, bool saveFile = true)
        {
            //创建一个Texture2D
            Texture2D tx = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
            //读取屏幕像素信息并存储为纹理数据
            tx.ReadPixels(rect, 0, 0);
            // Apply uploads the pixels just read, so the texture shows them when drawn.
            tx.Apply();
            //获取图像数据
            if (saveFile)
            {
                byte[] bytes = tx.EncodeToPNG();
                // Both capture methods write the same file name, so each save overwrites the
                // previous one.
                string path = Application.dataPath + "/Screenshot.png";
                File.WriteAllBytes(path, bytes);
                Debug.Log($"截屏了一张图片: {path}");
            }


            return tx;
        }

        //截取一个相机视角的图片
        public static Texture2D CaptureCameraRect(Camera camera, Rect rect, bool saveFile = true)
        {
            // Screen-sized, so rect picks the same area of the view as on the screen. Depth 0
            // means the render texture has no depth buffer.
            RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 0);
            camera.targetTexture = rt;
            camera.Render();
            // ReadPixels copies from RenderTexture.active, so rt has to be made active before the
            // read.
            RenderTexture.active = rt;

            Texture2D tx = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
            tx.ReadPixels(rect, 0, 0);
            tx.Apply();

            //恢复相机状态
            camera.targetTexture = null;
            // Both are reset so the camera renders to the screen again and later ReadPixels calls
            // read the screen.
            RenderTexture.active = null;
            GameObject.Destroy(rt);

            if (saveFile)
            {
                byte[] bytes = tx.EncodeToPNG();
                string path = Application.dataPath + "/Screenshot.png";
                File.WriteAllBytes(path, bytes);
                Debug.Log($"截屏了一张照片: {path}");
            }

            return tx;
        }
    }
}
