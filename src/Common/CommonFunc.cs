/*
 * Static Unity helpers for destroying an object in either play or edit mode, and for checking
 * whether a behaviour or GameObject is really active.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CommonScripts.Common
{
    public class CommonFunc
    {
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                // A Transform can't be destroyed on its own, so it is swapped for its GameObject.
                if (obj is Transform)
                {
                    obj = (obj as Transform).gameObject;
                }

                if (Application.isPlaying)
                {
                    // Object.Destroy takes effect only at the end of the frame; unparenting first
                    // removes the object from its parent's children at once.
                    if (obj is GameObject)
                        (obj as GameObject).transform.parent = null;
                    Object.Destroy(obj);
                }
                else
                {
                    // Object.Destroy is not allowed outside play mode, so DestroyImmediate is used
                    // there.
                    Object.DestroyImmediate(obj);
                }
            }
        }

        [System.Diagnostics.DebuggerHidden]
        [System.Diagnostics.DebuggerStepThrough]
        public static bool GetActive(Behaviour mb)
        {
            // True only for a live behaviour that is enabled and whose GameObject and every parent
            // are active.
            return mb && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        //是否为激活转台的自身及其父物体
        [System.Diagnostics.DebuggerHidden]
        [System.Diagnostics.DebuggerStepThrough]
        public static bool GetActive(GameObject go)
        {
            return go && go.activeInHierarchy;
        }
    }
}
