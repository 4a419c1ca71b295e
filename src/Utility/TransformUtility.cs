using UnityEngine;
using CommonScripts.Common;

namespace CommonScripts.Utility
{
    public static class TransformUtility
    {
        /// <summary>
        /// Destroys every child of trans; each is detached at once, so childCount drops to 0 now.
        /// </summary>
        public static void DestroyChild(Transform trans)
        {
            while (trans.childCount > 0)
            {
                CommonFunc.Destroy(trans.GetChild(0));
            }
        }
    }
}
