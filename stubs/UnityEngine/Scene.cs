// Stand-in for UnityEngine (the engine is not rebuilt here): the scene the engine keeps inside:
// live objects, the script lifecycle, coroutines, Invoke, visibility messages, Destroy and Instantiate (cloning).
// Internal; the host drives it through EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Replaces the engine's own player loop with static lists that the host steps through one
    /// phase at a time. Script messages are found by reflection as parameterless methods.
    /// Instantiate copies component fields by reflection, and that copy is shallower than Unity's
    /// serializer.
    /// </summary>
    internal static class Scene
    {
        /// <summary> Slack on game-time comparisons so float sums of FrameStep hit exact times. </summary>
        internal const float TimeEpsilon = 1e-4f;

        private const BindingFlags DeclaredInstance =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Renderer> _renderers = new List<Renderer>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> _pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methodCache =
            new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // ---- registry -------------------------------------------------------------------

        internal static void Register(GameObject go)
        {
            _objects.Add(go);
        }

        internal static void RegisterComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                _behaviours.Add(behaviour);
            }
            if (component is Renderer renderer)
            {
                _renderers.Add(renderer);
            }
        }

        internal static GameObject[] LiveObjects()
        {
            return _objects.ToArray();
        }

        // ---- lifecycle ------------------------------------------------------------------

        /// <summary> Brings the components of go and its children in line with their active state. </summary>
        internal static void RefreshHierarchy(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            foreach (Component c in go.Components.ToArray())
            {
                RefreshComponent(c);
            }
            Transform t = go.transform;
            var children = new List<Transform>();
            for (int i = 0; i < t.childCount; i++)
            {
                children.Add(t.GetChild(i));
            }
            foreach (Transform child in children)
            {
                RefreshHierarchy(child.gameObject);
            }
        }

        /// <summary> Awake once when first active in hierarchy, then OnEnable/OnDisable as the state changes. </summary>
        internal static void RefreshComponent(Component component)
        {
            var mb = component as MonoBehaviour;
            if (mb == null || mb.Dying)
            {
                return;
            }
            GameObject go = mb.gameObject;
            if (go.activeInHierarchy && !mb.Awoken)
            {
                mb.Awoken = true;
                Call(mb, "Awake");
            }
            bool shouldBeEnabled = mb.enabled && go.activeInHierarchy && !mb.Dying && !mb.IsDestroyed;
            if (shouldBeEnabled && !mb.EnabledState)
            {
                mb.EnabledState = true;
                Call(mb, "OnEnable");
            }
            else if (!shouldBeEnabled && mb.EnabledState)
            {
                mb.EnabledState = false;
                Call(mb, "OnDisable");
            }
            if (!go.activeInHierarchy)
            {
                StopCoroutines(mb);
            }
        }

        internal static MethodInfo FindMethod(Type type, string methodName)
        {
            lock (_methodCache)
            {
                if (!_methodCache.TryGetValue(type, out Dictionary<string, MethodInfo> methods))
                {
                    methods = new Dictionary<string, MethodInfo>();
                    _methodCache.Add(type, methods);
                }
                if (!methods.TryGetValue(methodName, out MethodInfo found))
                {
                    for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        found = t.GetMethod(methodName, DeclaredInstance, null, Type.EmptyTypes, null);
                        if (found != null)
                        {
                            break;
                        }
                    }
                    methods.Add(methodName, found);
                }
                return found;
            }
        }

        private static object Call(MonoBehaviour target, string methodName)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName);
            return method == null ? null : Call(target, method);
        }

        private static object Call(MonoBehaviour target, MethodInfo method)
        {
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
                return null;
            }
        }

        internal static void RunStartPhase()
        {
            foreach (MonoBehaviour mb in _behaviours.Where(b => b.EnabledState && !b.Started).ToArray())
            {
                if (mb.Started || !mb.EnabledState || mb.Dying || mb.IsDestroyed)
                {
                    continue;
                }
                mb.Started = true;
                if (Call(mb, "Start") is IEnumerator routine)
                {
                    mb.StartCoroutine(routine);
                }
            }
        }

        internal static void RunUpdatePhase()
        {
            _behaviours.RemoveAll(b => b.IsDestroyed);
            foreach (MonoBehaviour mb in _behaviours.Where(b => b.Started && b.EnabledState).ToArray())
            {
                if (!mb.EnabledState || mb.Dying || mb.IsDestroyed)
                {
                    continue;
                }
                MethodInfo update = FindMethod(mb.GetType(), "Update");
                if (update != null)
                {
                    Call(mb, update);
                }
            }
        }

        // ---- visibility -----------------------------------------------------------------

        /// <summary>
        /// Nothing is drawn, so a renderer counts as seen while its object is active and an active
        /// camera exists. When that changes, the scripts on its object get OnBecameVisible or
        /// OnBecameInvisible.
        /// </summary>
        internal static void RunVisibilityPhase()
        {
            _renderers.RemoveAll(r => r.IsDestroyed);
            if (_renderers.Count == 0)
            {
                return;
            }
            bool cameraOn = Camera.main != null;
            foreach (Renderer renderer in _renderers.ToArray())
            {
                bool visible = cameraOn && renderer.gameObject.activeInHierarchy && !renderer.Dying;
                if (visible == renderer.isVisible)
                {
                    continue;
                }
                renderer.isVisible = visible;
                foreach (MonoBehaviour mb in renderer.gameObject.GetComponents<MonoBehaviour>())
                {
                    Call(mb, visible ? "OnBecameVisible" : "OnBecameInvisible");
                }
            }
        }

        // ---- coroutines -----------------------------------------------------------------

        internal static void AddCoroutine(Coroutine coroutine)
        {
            _coroutines.Add(coroutine);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in _coroutines)
            {
                if (ReferenceEquals(c.Owner, owner))
                {
                    c.Stop();
                }
            }
        }

        internal static void RunCoroutinePhase()
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c.Done)
                {
                    continue;
                }
                MonoBehaviour owner = c.Owner;
                if (owner.IsDestroyed || owner.Dying || !owner.gameObject.activeInHierarchy)
                {
                    c.Stop();
                    continue;
                }
                if (c.IsDue)
                {
                    c.Step();
                }
            }
            _coroutines.RemoveAll(c => c.Done);
        }

        // ---- invoke ---------------------------------------------------------------------

        internal static void AddInvoke(MonoBehaviour target, string methodName, MethodInfo method, float time, float repeatRate)
        {
            _invokes.Add(new InvokeEntry
            {
                Target = target,
                Name = methodName,
                Method = method,
                Due = Time.time + Math.Max(0f, time),
                Repeat = repeatRate,
            });
        }

        internal static void CancelInvokes(MonoBehaviour target, string methodName)
        {
            foreach (InvokeEntry e in _invokes)
            {
                if (ReferenceEquals(e.Target, target) && (methodName == null || e.Name == methodName))
                {
                    e.Cancelled = true;
                }
            }
        }

        internal static void RunInvokePhase()
        {
            float now = Time.time;
            foreach (InvokeEntry e in _invokes.OrderBy(i => i.Due).ToArray())
            {
                if (e.Cancelled)
                {
                    continue;
                }
                if (e.Target.IsDestroyed)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (now < e.Due - TimeEpsilon)
                {
                    continue;
                }
                if (e.Repeat > 0f)
                {
                    e.Due += e.Repeat;
                }
                else
                {
                    e.Cancelled = true;
                }
                Call(e.Target, e.Method);
            }
            _invokes.RemoveAll(i => i.Cancelled);
        }

        private sealed class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Name;
            public MethodInfo Method;
            public float Due;
            public float Repeat;
            public bool Cancelled;
        }

        // ---- destroy --------------------------------------------------------------------

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        /// <summary> The end of the frame: performs the Destroy calls that are due. </summary>
        internal static void RunDestroyPhase()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                float now = Time.time;
                var due = _pendingDestroys.Where(p => p.Value <= now + TimeEpsilon).ToList();
                if (due.Count == 0)
                {
                    return;
                }
                _pendingDestroys.RemoveAll(p => p.Value <= now + TimeEpsilon);
                foreach (KeyValuePair<Object, float> p in due)
                {
                    DestroyNow(p.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.IsDestroyed || obj.Dying)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
            }
            else
            {
                obj.IsDestroyed = true;
            }
        }

        /// <summary> The first step of a destroy: marks it dying, stops its coroutines, OnDisable. </summary>
        private static void MarkDying(Component component)
        {
            component.Dying = true;
            if (component is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                if (mb.EnabledState)
                {
                    mb.EnabledState = false;
                    Call(mb, "OnDisable");
                }
            }
        }

        private static void DestroyComponent(Component component)
        {
            MarkDying(component);
            if (component is MonoBehaviour mb && mb.Awoken)
            {
                Call(mb, "OnDestroy");
            }
            component.gameObject.DetachComponent(component);
            component.IsDestroyed = true;
        }

        private static void DestroyGameObject(GameObject root)
        {
            var all = new List<GameObject>();
            CollectHierarchy(root, all);
            foreach (GameObject go in all)
            {
                go.Dying = true;
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.Components.ToArray())
                {
                    MarkDying(c);
                }
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.Awoken)
                    {
                        Call(mb, "OnDestroy");
                    }
                }
            }
            root.transform.DetachFromParent();
            foreach (GameObject go in all)
            {
                foreach (Component c in go.Components)
                {
                    c.IsDestroyed = true;
                }
                go.IsDestroyed = true;
                _objects.RemoveAll(o => ReferenceEquals(o, go));
            }
        }

        private static void CollectHierarchy(GameObject go, List<GameObject> result)
        {
            result.Add(go);
            for (int i = 0; i < go.transform.childCount; i++)
            {
                CollectHierarchy(go.transform.GetChild(i).gameObject, result);
            }
        }

        /// <summary> Destroys at once every root object not kept by DontDestroyOnLoad. </summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (!go.IsDestroyed && !go.Dying && go.transform.parent == null && !go.KeepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            _pendingDestroys.RemoveAll(p => p.Key.IsDestroyed);
        }

        // ---- instantiate ----------------------------------------------------------------

        internal static Object Instantiate(Object original, Object.Pose? pose)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.CloneCore();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneStructure(source, map, false);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from)
                {
                    CopyComponent(from, (Component)pair.Value, map);
                }
            }
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = source.transform.position;
            clone.transform.localRotation = source.transform.rotation;
            if (pose.HasValue)
            {
                clone.transform.position = pose.Value.Position;
                clone.transform.rotation = pose.Value.Rotation;
            }
            clone.SetActive(source.activeSelf);
            return original is GameObject ? clone : map[original];
        }

        private static GameObject CloneStructure(GameObject source, Dictionary<Object, Object> map, bool activeSelf)
        {
            var clone = new GameObject(source.name, activeSelf);
            map.Add(source, clone);
            map.Add(source.transform, clone.transform);
            foreach (Component c in source.Components)
            {
                if (c is Transform)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.AttachComponent(copy);
                map.Add(c, copy);
            }
            for (int i = 0; i < source.transform.childCount; i++)
            {
                GameObject child = source.transform.GetChild(i).gameObject;
                GameObject childClone = CloneStructure(child, map, child.activeSelf);
                childClone.transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        /// <summary> Copies what the engine serializes: public and [SerializeField] fields, remapping references. </summary>
        private static void CopyComponent(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(from.GetType()))
            {
                if (!typeof(Events.UnityEventBase).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(to, Remap(field.GetValue(from), map));
                }
            }
            CreateSerializedEvents(to);
            if (from is Behaviour behaviour)
            {
                ((Behaviour)to).SetEnabledSilently(behaviour.enabled);
            }
            to.CopyBuiltInState(from);
        }

        /// <summary>
        /// Serialized UnityEvent fields are never null in the engine: fills those still null with
        /// an empty event (a clone keeps its own, fresh ones; listeners are not copied).
        /// </summary>
        internal static void CreateSerializedEvents(Component component)
        {
            foreach (FieldInfo field in SerializedFields(component.GetType()))
            {
                if (typeof(Events.UnityEventBase).IsAssignableFrom(field.FieldType)
                    && !field.FieldType.IsAbstract
                    && field.GetValue(component) == null)
                {
                    field.SetValue(component, Activator.CreateInstance(field.FieldType, true));
                }
            }
        }

        /// <summary> The serialized fields of the type and its bases below MonoBehaviour/Component. </summary>
        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(DeclaredInstance))
                {
                    if (IsSerialized(field))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(field.FieldType))
            {
                return false;
            }
            Type type = field.FieldType;
            if (type.IsGenericType && type.GetGenericTypeDefinition() != typeof(List<>) && !type.IsValueType)
            {
                return false;
            }
            // A public field is copied whatever its type. Unity skips fields whose type is neither
            // serializable nor a Unity object, so there the clone keeps the value its own field
            // initializer gave it. Here the clone gets the original's reference instead.
            return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(RemapElement(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(RemapElement(item, map));
                    }
                    return listCopy;
                // Anything else is shared as it is. A field holding a [Serializable] class points
                // to the same instance in the original and the clone, and so do such instances
                // inside an array or List. Unity gives the clone its own copy.
                default:
                    return value;
            }
        }

        private static object RemapElement(object item, Dictionary<Object, Object> map)
        {
            return item is Object obj && map.TryGetValue(obj, out Object mapped) ? mapped : item;
        }
    }
}
