/*
 * Computes where a perspective camera's view lies at a given depth, from the vertical field of
 * view and the aspect ratio. Each method turns a depth into a half-height (depth × tan(fov/2)) and
 * a half-width (half-height × aspect). It then either returns them as a rectangle centred on the
 * view axis, or adds them along the camera's right, up and forward axes to get world points on the
 * view edges. The static methods take any camera; the instance methods use the camera cached in
 * Start and must run after it.
 */
using UnityEngine;
using CommonScripts.Common;

namespace CommonScripts.Common
{
    public class CameraView : MonoBehaviour
    {
        /// <summary>
        /// Camera used by the instance methods; Start fills it from Camera.main.
        /// </summary>
        private Camera _theCamera;
        /// <summary>
        /// Transform of that camera, read by the instance GetCorners; it stays null until Start has
        /// run.
        /// </summary>
        private Transform _tx = null;
        // Start is called before the first frame update
        private void Start()
        {
            if (!_theCamera)
            {
                _theCamera = Camera.main;
            }
            _tx = _theCamera.transform;
        }

        //获取摄像机方向的面大小（在指定空间坐标轴）需要三个参数参数：相机，（指定世界坐标系）tran位置，
        public static Rect GetCameraAxisRect(Camera camera, Transform trans)
        {
            // A missing camera gives an empty Rect with every field zero.
            if (!camera)
            {
                return new Rect();
            }
            Vector3 offset = trans.position - camera.transform.position;                            //提取角色坐标与相机坐标之间的差值。
            // Depth of the target along the camera's forward axis, not the straight-line distance;
            // a target behind the camera gives a negative depth, and so negative height and width
            // below.
            float distance = camera.transform.InverseTransformVector(offset).z;                     //将差值向量坐标系转换成摄像机坐标系

            //算法如下图所示：
            /*      相机可视范围区域的宽高计算，camera.fieldOfView该属性可以获取摄像机上下可视的角度fv，
             * *********** x/distance=tan(fv/2);==>y=distance*tan(fv/2) 
             * *********** z/distance=tan(fh/2),该fh按当时窗口宽高产生，相机的aspect=width/height，aspect会改变z,动态按窗口宽高比例产生
             * *********** z=distance*tanfh*/

            float fov = camera.fieldOfView * 0.5f * Mathf.Deg2Rad; //角度变幅度的转换
            float aspect = camera.aspect;
            float height = distance * Mathf.Tan(fov);
            // Worked example: fieldOfView 60 and depth 10 give a half-angle of 30°, height = 10 ×
            // tan 30° ≈ 5.77, and with aspect 16/9 a width ≈ 10.26.
            float width = height * aspect;

            // height and width are half-extents, so the rect starts at (-width, -height) and spans
            // twice each, giving (-10.26, -5.77, 20.53, 11.55) in the example, centred on the view
            // axis.
            return new Rect(-width, -height, width * 2, height * 2);
        }
        //获取摄像机方向的任意角坐标 需要三个参数参数：指定世界坐标系的方位set，相机，（指定世界坐标系）tran位置，
        public static Vector3 GetCorner(CommonDefine.AnchorType anchorType, Camera camera, Transform trans)
        {
            if (!camera)
            {
                return Vector3.zero;
            }

            Vector3 offset = trans.position - camera.transform.position;                //捉对物体坐标与相机坐标之间的差。
            // Only the forward component of the offset is kept, so the result lies on the view
            // plane through the target.
            float distance = camera.transform.InverseTransformVector(offset).z;         //将差值坐标转换成相机坐标差值

            return GetCorner(anchorType, camera, distance, trans.position);
        }

        //指定方向，摄像机，相机距离，物体世界坐标 返回物体在该方向上，相机距离处的对应坐标
        public static Vector3 GetCorner(CommonDefine.AnchorType anchorType, Camera camera, float distance, Vector3 curPos)
        {
            // distance here is the depth along the camera's forward axis, as the overload above
            // computes it; curPos is read only by the Top, Bottom, Left and Right cases.
            if (!camera)
            {
                return Vector3.zero;
            }

            float fov = camera.fieldOfView * 0.5f * Mathf.Deg2Rad; //角度变幅度的转换
            float aspect = camera.aspect;
            float height = distance * Mathf.Tan(fov);
            float width = height * aspect;

            //世界坐标系指定方向上获取并设置与相机形同距离的对象坐标
            Transform cameraTrn = camera.transform;

            // Anchor values with no case below leave this as Vector3.zero.
            Vector3 targetPos = Vector3.zero;
            switch (anchorType)
            {
                case CommonDefine.AnchorType.LeftTop:
                    // Corner cases step a full half-width and half-height out from the view
                    // centre, then forward by the depth.
                    targetPos = cameraTrn.position - cameraTrn.right * width;
                    targetPos += cameraTrn.up * height;
                    targetPos += cameraTrn.forward * distance;
                    break;
                case CommonDefine.AnchorType.Top:
                    // Top and Bottom fix the vertical position on the edge. Their horizontal
                    // offset is the world-x gap between curPos and the camera, applied along the
                    // camera's right axis.
                    targetPos = cameraTrn.position + cameraTrn.up * height + cameraTrn.right * (curPos.x - cameraTrn.position.x);
                    targetPos += cameraTrn.forward * distance;
                    break;
                case CommonDefine.AnchorType.TopCenter:
                    // The Center variants sit at the middle of their edge and ignore curPos.
                    targetPos = cameraTrn.position + cameraTrn.up * height;
                    targetPos += cameraTrn.forward * distance;
                    break;
                case CommonDefine.AnchorType.RightTop:
                    targetPos = cameraTrn.position + cameraTrn.right * width;
                    targetPos += cameraTrn.up * height;
                    targetPos += cameraTrn.forward * distance;
                    break;
                case CommonDefine.AnchorType.Right:
                    // Right and Left fix the horizontal edge instead, applying the world-y gap
                    // along the camera's up axis.
                    targetPos = cameraTrn.position + cameraTrn.right * width + cameraTrn.up * (curPos.y - cameraTrn.position.y);
                    targetPos += cameraTrn.forward * distance;
                    break;
                case CommonDefine.AnchorType.RightCenter:
                    targetPos = cameraTrn.position + cameraTrn.right * width;
                    targetPos += cameraTrn.forward * distance;
                    break;
                case CommonDefine.AnchorType.RightBottom:
                    targetPos = cameraTrn.position + cameraTrn.right * width;
                    targetPos -= cameraTrn.up * height;
                    targetPos += cameraTrn.forward * distance;
                    break;
                case CommonDefine.AnchorType.Bottom:
                    targetPos = cameraTrn.position - cameraTrn.up * height + cameraTrn.right * (curPos.x - cameraTrn.position.x);
                    targetPos += cameraTrn.forward * distance;
                    break;
                case CommonDefine.AnchorType.BottomCenter:
                    targetPos = cameraTrn.position - cameraTrn.up * height;
                    targetPos += cameraTrn.forward * distance;
                    break;
                case CommonDefine.AnchorType.LeftBottom:
                    targetPos = cameraTrn.position - cameraTrn.right * width;
                    targetPos -= cameraTrn.up * height;
                    targetPos += cameraTrn.forward * distance;
                    break;
                case CommonDefine.AnchorType.Left:
                    targetPos = cameraTrn.position - cameraTrn.right * width + cameraTrn.up * (curPos.y - cameraTrn.position.y);
                    targetPos += cameraTrn.forward * distance;
                    break;
                case CommonDefine.AnchorType.LeftCenter:
                    targetPos = cameraTrn.position - cameraTrn.right * width;
                    targetPos += cameraTrn.forward * distance;
                    break;
                case CommonDefine.AnchorType.Center:
                    // Center is the point on the view axis at this depth.
                    targetPos = cameraTrn.position + cameraTrn.forward * distance;
                    break;
            }

            return targetPos;
        }

        //---------------------------------------------------------------------------------------------------//

        //返回窗口的四个角坐标
        public static Vector3[] GetCorners(Camera camera, float distance)
        {
            // A missing camera gives null, so callers must check before indexing.
            if (!camera)
            {
                return null;
            }

            // Order is 0 top-left, 1 top-right, 2 bottom-left, 3 bottom-right as seen through the
            // camera, and callers index by it.
            Vector3[] corners = new Vector3[4];

            float fov = camera.fieldOfView * 0.5f * Mathf.Deg2Rad; //角度变幅度的转换
            float aspect = camera.aspect;
            float height = distance * Mathf.Tan(fov);
            float width = height * aspect;

            //设置相机四个角的单位坐标
            Transform t = camera.transform;
            // With the camera at the origin facing +z and the example values, corner 0 is (-10.26,
            // 5.77, 10).
            corners[0] = t.position - t.right * width;
            corners[0] += t.up * height;
            corners[0] += t.forward * distance;

            corners[1] = t.position + t.right * width;
            corners[1] += t.up * height;
            corners[1] += t.forward * distance;

            corners[2] = t.position - t.right * width;
            corners[2] -= t.up * height;
            corners[2] += t.forward * distance;

            corners[3] = t.position + t.right * width;
            corners[3] -= t.up * height;
            corners[3] += t.forward * distance;
            return corners;
        }

        /// <summary>
        /// Same calculation as the static overload, using the cached camera and this component's
        /// own position as the target.
        /// </summary>
        public Rect GetCameraAxisRect()//获取摄像机方向的面大小
        {
            if (!_theCamera)
            {
                return new Rect();
            }
            Vector3 offset = transform.position - _theCamera.transform.position;
            float distance = _theCamera.transform.InverseTransformVector(offset).z;

            //算法如下图所示：
            /*      相机可视范围区域的宽高计算，camera.fieldOfView该属性可以获取摄像机上下可视的角度fv，
             * *********** x/distance=tan(fv/2);==>y=distance*tan(fv/2) 
             * *********** z/distance=tan(fh/2),该fh按当时窗口宽高产生，相机的aspect=width/height，aspect会改变z,动态按窗口宽高比例产生
             * *********** z=distance*tanfh*/

            float fov = _theCamera.fieldOfView * 0.5f * Mathf.Deg2Rad; //角度变幅度的转换
            float aspect = _theCamera.aspect;
            float height = distance * Mathf.Tan(fov);
            float width = height * aspect;

            return new Rect(-width, -height, width * 2, height * 2);
        }

        /// <summary>
        /// Same formula and corner order as the static GetCorners, but positions come from _tx, so
        /// Start must have run; only the camera is null-checked.
        /// </summary>
        public Vector3[] GetCorners(float distance)//需要一个参数 distance是距离摄像机的距离
        {
            if (!_theCamera)
            {
                return null;
            }

            Vector3[] corners = new Vector3[4];

            float fov = _theCamera.fieldOfView * 0.5f * Mathf.Deg2Rad; //角度变幅度的转换
            float aspect = _theCamera.aspect;
            float height = distance * Mathf.Tan(fov);
            float width = height * aspect;

            //设置相机四个角的单位坐标
            corners[0] = _tx.position - _tx.right * width;
            corners[0] += _tx.up * height;
            corners[0] += _tx.forward * distance;

            corners[1] = _tx.position + _tx.right * width;
            corners[1] += _tx.up * height;
            corners[1] += _tx.forward * distance;

            corners[2] = _tx.position - _tx.right * width;
            corners[2] -= _tx.up * height;
            corners[2] += _tx.forward * distance;

            corners[3] = _tx.position + _tx.right * width;
            corners[3] -= _tx.up * height;
            corners[3] += _tx.forward * distance;
            return corners;
        }
    }
}
