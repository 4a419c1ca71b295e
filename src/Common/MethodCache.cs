/*
 * Keeps one MethodCache per GameObject that turns methods of its components into FastMethodInvoker
 * entries and registers them with NotifyCenter under each entry's message string. BindMethods or
 * BindMethod add entries for a component; AWAKE entries are registered once, while unloadable
 * ON_ENABLE entries are dropped on disable and registered again on enable. _methodCache holds
 * every entry per component and _regedMethods holds those registered now, so repeated registration
 * calls add nothing twice. Static methods skip the component and live in a dictionary shared by
 * the whole process, removed only by UnBindMethod. Destroying the cache or a component unregisters
 * its entries and drops them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace CommonScripts.Common
{
    public class MethodCache : MonoBehaviour
    {
        /// <summary>
        /// Set by BindMethods, possibly to null, and copied onto each scanned attribute; a later
        /// BindMethods call from another component on the same GameObject overwrites it.
        /// </summary>
        private System.Enum _mark;

        public System.Enum Mark { get { return _mark; } }

        /// <summary>
        /// Keyed by component, since all components of a GameObject share this one cache; it holds
        /// registered and unregistered entries alike.
        /// </summary>
        Dictionary<MonoBehaviour, List<FastMethodInvoker>> _methodCache = new Dictionary<MonoBehaviour, List<FastMethodInvoker>>();
        /// <summary>
        /// 缓存已经注册成功的FastMethodInvoker
        /// </summary>
        List<FastMethodInvoker> _regedMethods = new List<FastMethodInvoker>();

        /// <summary>
        /// 缓存静态方法
        /// PS：静态方法只能是手动注入，也仅限手动注入
        /// </summary>
        private static Dictionary<MethodInfo, FastMethodInvoker> _regedStaticMethods = new Dictionary<MethodInfo, FastMethodInvoker>();

        /// <summary>
        /// 在Mono脚本的Awake中调用此接口，绑定所有需要注入的方法
        /// </summary>
        /// <param name="comp"></param>
        public static void BindMethods(MonoBehaviour comp, System.Enum mark = null)
        {
            // Reuses the cache already on the GameObject, so several components bound here share
            // one instance.
            var methodCache = comp.GetComponent<MethodCache>();
            if (!methodCache)
            {
                methodCache = comp.gameObject.AddComponent<MethodCache>();
            }
            methodCache._mark = mark;
            methodCache.ScanRegMethod(comp);
            // AWAKE entries go first; because a component is passed, its ON_ENABLE entries are
            // registered even if it is currently disabled.
            methodCache.OnRegDelegate(DelegateRegAttribute.InitType.AWAKE, comp);
            methodCache.OnRegDelegate(DelegateRegAttribute.InitType.ON_ENABLE, comp);
        }

        /// <summary>
        /// 用于绑定静态方法
        /// !!!静态方法只能使用此方法进行注册
        /// !!!使用此接口要求使用静态方法所带的Attribute必须是DelegateRegAttribute
        /// </summary>
        /// <param name="type">静态方法所在的类</param>
        /// <param name="mark"></param>
        public static void BindStaticMethods(Type type, System.Enum mark = null)
        {
            // Only public static methods are examined, and inherited attributes are ignored.
            foreach (var methodInfo in type.GetMethods(BindingFlags.Static | BindingFlags.Public))
            {
                //获取该方法中所包含的Attribute
                var attrs = methodInfo.GetCustomAttributes(typeof(DelegateRegAttribute), false) as DelegateRegAttribute[];
                if (attrs != null && attrs.Length > 0)
                {
                    // Only the first DelegateRegAttribute on a method is used.
                    DelegateRegAttribute attr = attrs[0];
                    //只处理静态方法
                    if (attr.Init == DelegateRegAttribute.InitType.STATIC && !_regedStaticMethods.ContainsKey(methodInfo))
                    {
                        attr.MultiTargetMark = mark;
                        // No target and no attribute; the static flag marks the invoker as having
                        // no instance.
                        var fastMethod = FastMethodInvoker.GetMethodInvoker(null, methodInfo, null, true);
                        NotifyCenter.RegNotifyEvent(attr.RegEnum, fastMethod);
                        // Keying by MethodInfo makes a second BindStaticMethods call on the same
                        // type register nothing new.
                        _regedStaticMethods.Add(methodInfo, fastMethod);
                    }
                }
            }
        }

        /// <summary>
        /// 绑定接口方法
        /// 使用此接口后，用户可以自行控制方法对口通知监听器的激活与反激活行为
        /// </summary>
        /// <param name="initType">激活类型</param>
        /// <param name="comp">MonoBehaviour</param>
        /// <param name="msgEnum">消息枚举</param>
        /// <param name="action">要绑定的方法</param>
        /// <param name="regImmediately">是否立即注册</param>
        public static void BindMethod(DelegateRegAttribute.InitType initType, MonoBehaviour comp, System.Enum msgEnum, Action action, bool regImmediately = true)
        {
            // Only the delegate's method is kept; its target is dropped and comp becomes the
            // instance, so the action must be a method of comp.
            BindMethod(initType, comp, msgEnum, action.Method, regImmediately);
        }
        public static void BindMethod<T>(DelegateRegAttribute.InitType initType, MonoBehaviour comp, System.Enum msgEnum, Action<T> action, bool regImmediately = true)
        {
            BindMethod(initType, comp, msgEnum, action.Method, regImmediately);
        }
        public static void BindMethod<T, T1>(DelegateRegAttribute.InitType initType, MonoBehaviour comp, System.Enum msgEnum, Action<T, T1> action, bool regImmediately = true)
        {
            BindMethod(initType, comp, msgEnum, action.Method, regImmediately);
        }
        public static void BindMethod<T, T1, T2>(DelegateRegAttribute.InitType initType, MonoBehaviour comp, System.Enum msgEnum, Action<T, T1, T2> action, bool regImmediately = true)
        {
            BindMethod(initType, comp, msgEnum, action.Method, regImmediately);
        }
        public static void BindMethod<T, T1, T2, T3>(DelegateRegAttribute.InitType initType, MonoBehaviour comp, System.Enum msgEnum, Action<T, T1, T2, T3> action, bool regImmediately = true)
        {
            BindMethod(initType, comp, msgEnum, action.Method, regImmediately);
        }

        /// <summary>
        /// All BindMethod overloads arrive here; instance binds need a non-null comp.
        /// </summary>
        public static void BindMethod(DelegateRegAttribute.InitType initType, MonoBehaviour comp, System.Enum msgEnum, MethodInfo methodInfo, bool regImmediately = true)
        {
            if (null == methodInfo) return;
            // A STATIC bind that is already registered is skipped; it never goes to a component's
            // list.
            if (initType == DelegateRegAttribute.InitType.STATIC)
            {
                if (_regedStaticMethods.ContainsKey(methodInfo)) return;
                FastMethodInvoker fastMethod = FastMethodInvoker.GetMethodInvoker(null, methodInfo, null, true);
                // The message string comes from msgEnum, and UnBindMethod must pass the same enum
                // to remove it.
                NotifyCenter.RegNotifyEvent(DelegateRegAttribute.GetRegEnumString(msgEnum), fastMethod);
                _regedStaticMethods.Add(methodInfo, fastMethod);
            }
            else
            {
                var methodCache = comp.GetComponent<MethodCache>();
                if (!methodCache)
                {
                    methodCache = comp.gameObject.AddComponent<MethodCache>();
                }

                List<FastMethodInvoker> invokerList = null;
                // A component never scanned gets its own list, so manual binds work without
                // BindMethods.
                if (!methodCache._methodCache.ContainsKey(comp))
                {
                    invokerList = new List<FastMethodInvoker>();
                    methodCache._methodCache.Add(comp, invokerList);
                }
                else
                {
                    invokerList = methodCache._methodCache[comp];
                    // A duplicate needs both the same message and the same method; one method may
                    // be bound to several messages.
                    if (invokerList.Any(fastMethod => fastMethod.IsSameMsgEnum(msgEnum) && fastMethod.IsSameMethodInfo(methodInfo)))
                    {
                        return;
                    }
                }
                // A fresh attribute is built here, so no Mark is applied to manual binds.
                DelegateRegAttribute attr = new DelegateRegAttribute(initType, msgEnum);
                var fastMethodInvoker = FastMethodInvoker.GetMethodInvoker(comp, methodInfo, attr, false, comp.gameObject);
                invokerList.Add(fastMethodInvoker);

                // With regImmediately false the entry only waits: ON_ENABLE entries register on
                // the next OnComponentEnable or cache OnEnable, AWAKE entries only on a later
                // BindMethods or an immediate BindMethod for this component.
                if (regImmediately)
                {
                    // Registers every pending entry of comp, not only the one just added.
                    methodCache.OnRegDelegate(DelegateRegAttribute.InitType.AWAKE, comp);
                    methodCache.OnRegDelegate(DelegateRegAttribute.InitType.ON_ENABLE, comp);
                }
            }
        }

        public static void UnBindMethod(System.Enum msgEnum, Action action)
        {
            UnBindMethod(msgEnum, action.Method);
        }
        public static void UnBindMethod<T>(System.Enum msgEnum, Action<T> action)
        {
            UnBindMethod(msgEnum, action.Method);
        }
        public static void UnBindMethod<T, T1>(System.Enum msgEnum, Action<T, T1> action)
        {
            UnBindMethod(msgEnum, action.Method);
        }
        public static void UnBindMethod<T, T1, T2>(System.Enum msgEnum, Action<T, T1, T2> action)
        {
            UnBindMethod(msgEnum, action.Method);
        }
        public static void UnBindMethod<T, T1, T2, T3>(System.Enum msgEnum, Action<T, T1, T2, T3> action)
        {
            UnBindMethod(msgEnum, action.Method);
        }
        /// <summary>
        /// Only static binds are removed here; instance entries are left untouched.
        /// </summary>
        public static void UnBindMethod(System.Enum msgEnum, MethodInfo methodInfo)
        {
            //绑定静态方法的注销
            if (_regedStaticMethods.ContainsKey(methodInfo))
            {

                NotifyCenter.UnRegNotifyEvent(DelegateRegAttribute.GetRegEnumString(msgEnum), _regedStaticMethods[methodInfo]);
                _regedStaticMethods.Remove(methodInfo);
            }
        }

        /// <summary>
        /// 提供给外部的接口调用
        /// </summary>
        /// <param name="comp"></param>

        public static void OnComponentEnable(MonoBehaviour comp)
        {
            var methodCache = comp.GetComponent<MethodCache>();
            if (methodCache != null)
            {
                // Also registers again the entries a previous disable removed, since they stay in
                // _methodCache.
                methodCache.OnRegDelegate(DelegateRegAttribute.InitType.ON_ENABLE, comp);
            }
        }
        /// <summary>
        /// Removes only this component's unloadable ON_ENABLE entries, leaving other components on
        /// the same GameObject registered.
        /// </summary>
        public static void OnComponentDisable(MonoBehaviour comp)
        {
            var methodCache = comp.GetComponent<MethodCache>();
            if (methodCache != null)
            {
                // Entries stay cached so a later OnComponentEnable can register them again.
                methodCache.OnUnRegDelegate(false, comp);
            }
        }

        public static void OnComponentDestroy(MonoBehaviour comp)
        {
            var methodCache = comp.GetComponent<MethodCache>();
            if (methodCache != null)
            {
                // Removes comp's entries from both collections; static binds are left alone.
                methodCache.OnUnRegDelegate(true, comp);
            }
        }

        #region "Methods for Unity Framework"
        /// <summary>
        /// With no component given, only components that are active and enabled get their ON_ENABLE
        /// entries registered.
        /// </summary>
        private void OnEnable()
        {
            //激活，注册自己
            OnRegDelegate(DelegateRegAttribute.InitType.ON_ENABLE);
        }

        /// <summary>
        /// Unregisters every unloadable ON_ENABLE entry for all components on this GameObject,
        /// whichever is disabled.
        /// </summary>
        private void OnDisable()
        {
            //注销，反注册
            OnUnRegDelegate(false);
        }
        /// <summary>
        /// Unregisters every entry of every component and empties both collections.
        /// </summary>
        private void OnDestroy()
        {
            //彻底注销,清空所有委托
            OnUnRegDelegate(true);
        }
        #endregion

        /// <summary>
        /// 扫描本类中声明的所有可以被注册的方法
        /// </summary>
        private void ScanRegMethod(MonoBehaviour comp)
        {
            if (!_methodCache.ContainsKey(comp))
            {
                _methodCache.Add(comp, new List<FastMethodInvoker>());
            }

            // Without DeclaredOnly this includes inherited public and protected methods, but not
            // private ones of base types.
            foreach (var methodInfo in comp.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                //获取该方法中所包含的Attribute
                var attrs = methodInfo.GetCustomAttributes(typeof(DelegateRegAttribute), false) as DelegateRegAttribute[];

                if (attrs != null && attrs.Length > 0)
                {
                    DelegateRegAttribute attr = attrs[0];
                    // Applied to the attribute instance returned by reflection; a null Mark leaves
                    // its string unchanged.
                    attr.MultiTargetMark = Mark;
                    // A method already held under the same message, from an earlier scan or a
                    // BindMethod, is skipped, so scanning a component again adds nothing.
                    if (_methodCache[comp].Any(f => f.IsSameMethodInfo(methodInfo) && f.attributeName == attr.RegEnum))
                    {
                        continue;
                    }
                    // this.gameObject is the same GameObject as comp.gameObject, since the cache
                    // was found on comp.
                    var fastMethod = FastMethodInvoker.GetMethodInvoker(comp, methodInfo, attr, false, this.gameObject);
                    _methodCache[comp].Add(fastMethod);
                }
            }
        }

        /// <summary>
        /// 调用该方法注册对象
        /// </summary>
        /// <param name="type">初始化类型</param>
        private void OnRegDelegate(DelegateRegAttribute.InitType type, MonoBehaviour comp = null)
        {
            // The component branch does not check isActiveAndEnabled, unlike the loop below.
            if (comp != null && _methodCache.ContainsKey(comp))
            {
                foreach (var fastMethod in _methodCache[comp])
                {
                    // An entry already in _regedMethods is skipped, so calling this again
                    // registers nothing twice.
                    if (!_regedMethods.Contains(fastMethod))
                    {
                        var attr = fastMethod.attribute as DelegateRegAttribute;
                        if (attr != null && attr.Init == type)
                        {
                            NotifyCenter.RegNotifyEvent(attr.RegEnum, fastMethod);
                            _regedMethods.Add(fastMethod);
                        }
                    }
                }
            }
            else
            {
                foreach (var entry in _methodCache)
                {
                    // AWAKE entries of disabled components are still registered; only ON_ENABLE
                    // waits for the component to be enabled.
                    if (type == DelegateRegAttribute.InitType.ON_ENABLE && !entry.Key.isActiveAndEnabled)
                    {
                        continue;
                    }

                    foreach (var fastMethod in entry.Value)
                    {
                        if (!_regedMethods.Contains(fastMethod))
                        {
                            var attr = fastMethod.attribute as DelegateRegAttribute;
                            if (attr != null && attr.Init == type)
                            {
                                NotifyCenter.RegNotifyEvent(attr.RegEnum, fastMethod);
                                _regedMethods.Add(fastMethod);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 调用该方法注销对象
        /// </summary>
        private void OnUnRegDelegate(bool allUnReg, MonoBehaviour comp = null)
        {
            // Nothing cached and nothing registered means nothing to undo.
            if (_methodCache.Count == 0 && _regedMethods.Count == 0)
                return;

            if (allUnReg)
            {
                // With a component given, only its own entries go and the others stay bound.
                List<FastMethodInvoker> compMethods = null;
                // A component with no entries here leaves the others untouched.
                if (comp != null && !_methodCache.TryGetValue(comp, out compMethods))
                    return;
                //全部注销
                foreach (var fastMethod in _regedMethods)
                {
                    var attr = fastMethod.attribute as DelegateRegAttribute;
                    // Entries of comp that were never registered, or are not registered now, are
                    // not in _regedMethods and so are skipped.
                    if (attr != null && (compMethods == null || compMethods.Contains(fastMethod)))
                        NotifyCenter.UnRegNotifyEvent(attr.RegEnum, fastMethod);
                }
                if (compMethods != null)
                {
                    // Drops comp's entries from the registered list and then its whole list, so a
                    // later bind starts again from empty.
                    _regedMethods.RemoveAll(compMethods.Contains);
                    _methodCache.Remove(comp);
                    return;
                }
                // Without a component every entry goes; static binds are kept, as they live
                // outside this instance.
                _regedMethods.Clear();
                _methodCache.Clear();
            }
            else
            {
                // Unity's bool check treats a null or destroyed component as false, which takes
                // the branch for every component.
                if (comp)
                {
                    if (!_methodCache.ContainsKey(comp))
                        return;

                    foreach (var fastMethod in _methodCache[comp])
                    {
                        var attr = fastMethod.attribute as DelegateRegAttribute;
                        // Entries not marked unloadable, and AWAKE and STATIC ones, stay registered
                        // across disable and are removed only on destroy.
                        if (attr == null || !attr.isUnload || attr.Init != DelegateRegAttribute.InitType.ON_ENABLE)
                        {
                            continue;
                        }
                        if (_regedMethods.Contains(fastMethod))
                        {
                            NotifyCenter.UnRegNotifyEvent(attr.RegEnum, fastMethod);
                            _regedMethods.Remove(fastMethod);
                        }
                    }
                }
                else
                {
                    // Walking backwards keeps RemoveAt from skipping the entry after a removed
                    // one.
                    for (int i = _regedMethods.Count - 1; i >= 0; --i)
                    {
                        var attr = _regedMethods[i].attribute as DelegateRegAttribute;
                        if (attr == null || !attr.isUnload || attr.Init != DelegateRegAttribute.InitType.ON_ENABLE)
                        {
                            continue;
                        }
                        if (_regedMethods.Contains(_regedMethods[i]))
                        {
                            NotifyCenter.UnRegNotifyEvent(attr.RegEnum, _regedMethods[i]);
                            _regedMethods.RemoveAt(i);
                        }
                    }
                }
            }
        }
    }
}
