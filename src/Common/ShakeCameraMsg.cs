/*
 * Enumerates camera shake message identifiers; the enum carries the MsgEnum attribute.
 */
using UnityEngine;

namespace CommonScripts.Common
{
    //镜头抖动消息--------------------------------------------------------
    [MsgEnum]
    public enum ShakeCameraMsg
    {
        DefaultShakeCamera = 0,        //默认抖动
    }
}
