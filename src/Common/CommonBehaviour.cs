/*
 * Gives a GameObject one shared CommonBehaviour carrying a public DelayDestroy delegate that other
 * code can set and call; Get reuses the existing component or adds one.
 */
using UnityEngine;

namespace CommonScripts.Common
{
    public class CommonBehaviour : MonoBehaviour
    {
        public delegate void VoidDelegate(GameObject go);
        public delegate void FloatDelegate(GameObject go, float f);

        public FloatDelegate DelayDestroy;                                  //以销毁提供接口

        public static CommonBehaviour Get(GameObject go)
        {
            CommonBehaviour listen = go.GetComponent<CommonBehaviour>();
            if (listen == null)
            {
                listen = go.AddComponent<CommonBehaviour>();
            }

            return listen;
        }       //获取CommonBehaviour接口组件
    }
}
