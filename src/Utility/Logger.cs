/*
 * Wraps UnityEngine.Debug logging in an instance that carries a module name and a debug switch.
 * Error and Warning calls always reach the console. Debug calls are compiled out unless
 * DEBUG_OUTPUT is defined, and are skipped at run time while IsDebugEnabled is false.
 */
using UnityEngine;
using System.Diagnostics;
using System;

namespace CommonScripts.Utility
{
    /// <summary>
    /// 日志类
    /// </summary>
    public sealed class Logger
    {
        /// <summary>
        /// Only the Debug methods read this flag; errors and warnings ignore it. The constructor
        /// sets it to true.
        /// </summary>
        public bool IsDebugEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// 模块名
        /// </summary>
        public string ModuleName
        {
            get;
            private set;
        }

        /// <summary>
        /// ModuleName can only be set here, because the property's setter is private.
        /// </summary>
        public Logger(string moduleName)
        {
            this.IsDebugEnabled = true;
            this.ModuleName = moduleName;
        }

        #region Error

        /// <summary>
        /// 错误的日志，注意：请在报错情况下使用改接口
        /// </summary>
        public void Error(object message)
        {
            UnityEngine.Debug.LogError(message);
        }

        /// <summary>
        /// 错误的日志，注意：请在报错情况下使用改接口
        /// </summary>
        public void Error(object message, UnityEngine.Object context)
        {
            UnityEngine.Debug.LogError(message, context);
        }

        /// <summary>
        /// 错误的日志，注意：请在报错情况下使用改接口
        /// </summary>
        public void ErrorFormat(string format, params object[] args)
        {
            // string.Format throws FormatException when the format names an argument that was not
            // passed, for example "{1}" with only one argument.
            UnityEngine.Debug.LogError(string.Format(format, args));
        }

        /// <summary>
        /// 错误的日志，注意：请在报错情况下使用改接口
        /// </summary>
        public void ErrorFormat(string format, UnityEngine.Object context, params object[] args)
        {
            // The context object is handed to Unity, so selecting the console entry highlights
            // that object in the editor.
            UnityEngine.Debug.LogError(string.Format(format, args), context);
        }

        #endregion

        #region Warning

        /// <summary>
        /// 注意日志，注意：请在不关键的地方使用改接口
        /// </summary>
        public void Warning(object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }

        /// <summary>
        /// 注意日志，注意：请在不关键的地方使用改接口
        /// </summary>
        public void Warning(object message, UnityEngine.Object context)
        {
            UnityEngine.Debug.LogWarning(message, context);
        }

        /// <summary>
        /// 注意日志，注意：请在不关键的地方使用改接口
        /// </summary>
        public void WarningFormat(string format, params object[] args)
        {
            UnityEngine.Debug.LogWarning(string.Format(format, args));
        }

        /// <summary>
        /// 注意日志，注意：请在不关键的地方使用改接口
        /// </summary>
        public void WarningFormat(string format, UnityEngine.Object context, params object[] args)
        {
            UnityEngine.Debug.LogWarning(string.Format(format, args), context);
        }

        #endregion

        #region Debug

        /// <summary>
        /// 调试日志
        /// </summary>
        [Conditional("DEBUG_OUTPUT")]
        public void Debug(object message)
        {
            // When DEBUG_OUTPUT is not defined, the Conditional attribute makes the compiler drop
            // every call to this method, including evaluation of its arguments. When the symbol is
            // defined, this flag can still mute output.
            if (!this.IsDebugEnabled)
            {
                return;
            }
            UnityEngine.Debug.Log(message);
        }

        /// <summary>
        /// 调试日志
        /// </summary>
        [Conditional("DEBUG_OUTPUT")]
        public void Debug(object message, UnityEngine.Object context)
        {
            // This overload makes the same check as the one-argument Debug and passes the context
            // through to Unity.
            if (!this.IsDebugEnabled)
            {
                return;
            }
            UnityEngine.Debug.Log(message, context);
        }

        /// <summary>
        /// 调试日志
        /// </summary>
        [Conditional("DEBUG_OUTPUT")]
        public void DebugFormat(string format, params object[] args)
        {
            // Formatting happens after the flag check, so disabled debug output costs no
            // string.Format work.
            if (!this.IsDebugEnabled)
            {
                return;
            }
            UnityEngine.Debug.Log(string.Format(format, args));
        }

        /// <summary>
        /// 调试日志
        /// </summary>
        [Conditional("DEBUG_OUTPUT")]
        public void DebugFormat(string format, UnityEngine.Object context, params object[] args)
        {
            if (!this.IsDebugEnabled)
            {
                return;
            }
            UnityEngine.Debug.Log(string.Format(format, args), context);
        }

        #endregion
    }
}
