/*
 * Wraps a MethodInfo and its target so that a registered method can be called later by reflection
 * and matched against a method or a message enum. GetMethodInvoker fills the fields from the
 * MethodInfo. Invoke can refuse to run once a watched GameObject is gone, and IsSameMsgEnum
 * compares keys built by DelegateRegAttribute.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace CommonScripts.Common
{
    public class FastMethodInvoker
    {
        public bool hasCheckGO { get; set; }

        public GameObject invokerGO { get; set; }

        public string methodName { get; set; }

        public string[] parametersNames;

        public MyAttribute attribute { get; set; }

        private object target { get; set; }

        private MethodInfo method;

        public int paramLength { get; set; }

        /// <summary>
        /// Taken from methodInfo.GetHashCode(), so invokers for the same method get the same value.
        /// </summary>
        public int flag { get; set; } //给每个代理注册一个不同的值供事件管理器寻找目标

        public string attributeName
        {
            get
            {
                // Assumes attribute is a DelegateRegAttribute; the as cast yields null for any
                // other attribute.
                return (attribute as DelegateRegAttribute).RegEnum;
            }
        }

        public bool Invoke(params object[] args)
        {
            // With checking on, a destroyed or missing invokerGO makes the call return false
            // without invoking.
            if (hasCheckGO && !invokerGO)
            {
                return false;
            }

            // args must match the method's parameters in count and type; an exception thrown
            // inside the method arrives wrapped in a TargetInvocationException.
            method.Invoke(target, args);
            return true;
        }

        public bool IsSameMethodInfo(MethodInfo methodInfo)
        {
            return method.Equals(methodInfo);
        }

        public bool IsSameMsgEnum(Enum msgEnum)
        {
            return attributeName.Equals(DelegateRegAttribute.GetRegEnumString(msgEnum));
        }

        public static FastMethodInvoker GetMethodInvoker(object target, MethodInfo methodInfo, MyAttribute attribute, bool cacheParameterName = false, GameObject invokerGO = null, bool checkGOIsDestroy = false)
        {
            FastMethodInvoker fastMethodInvoker = new FastMethodInvoker();

            fastMethodInvoker.attribute = attribute;

            fastMethodInvoker.target = target;

            fastMethodInvoker.invokerGO = invokerGO;

            fastMethodInvoker.hasCheckGO = checkGOIsDestroy;

            fastMethodInvoker.flag = methodInfo.GetHashCode();

            fastMethodInvoker.method = methodInfo;

            fastMethodInvoker.methodName = methodInfo.Name;

            ParameterInfo[] parames = methodInfo.GetParameters();

            // parametersNames stays null unless caching is requested and the method has
            // parameters.
            if (cacheParameterName && parames.Length > 0)
            {
                fastMethodInvoker.parametersNames = new string[parames.Length];

                for (int i = 0; i < parames.Length; i++)
                {
                    // Stores each parameter's type name, e.g. Int32 for an int, not the
                    // parameter's own name.
                    fastMethodInvoker.parametersNames[i] = parames[i].ParameterType.Name;
                }
            }

            fastMethodInvoker.paramLength = parames.Length;

            return fastMethodInvoker;
        }
    }
}
