/*
 * Marks enum declarations only; the attribute carries no data.
 */
using System;

namespace CommonScripts.Common
{
    /// <summary>
    /// 用来自动检查、生成、加载工程中的消息对象
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public class MsgEnumAttribute : Attribute
    {
        public MsgEnumAttribute() { }
    }
}
