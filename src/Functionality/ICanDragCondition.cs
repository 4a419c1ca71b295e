using UnityEngine;

namespace CommonScripts.Functionality
{
    /// <summary>
    /// 拖动条件：可拖动参数
    /// </summary>
    public interface ICanDragCondition
    {
        /// <summary>
        /// 获得拖动参数
        /// </summary>
        bool IsCanDrag();
    }
}
