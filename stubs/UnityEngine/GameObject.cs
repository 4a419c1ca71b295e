// Stand-in for UnityEngine (the engine is not rebuilt here): GameObject, a named node of the scene
// holding a Transform (always a RectTransform here) and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();
        private readonly Transform _transform;
        private bool _activeSelf;

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type type in components ?? Type.EmptyTypes)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool activeSelf)
        {
            this.name = name;
            _activeSelf = activeSelf;
            _transform = new RectTransform();
            _transform.Attach(this);
            _components.Add(_transform);
            Scene.Register(this);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = _transform.parent;
                return _activeSelf && !IsDestroyed && !Dying && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary> Marked by DontDestroyOnLoad (roots only). </summary>
        internal bool KeepOnLoad { get; set; }

        internal List<Component> Components
        {
            get { return _components; }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || IsDestroyed || Dying)
            {
                return;
            }
            _activeSelf = value;
            Scene.RefreshHierarchy(this);
        }

        // ---- components -----------------------------------------------------------------

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + componentType + "' is not a component type that can be added.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: a GameObject already has a Transform.");
                return null;
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            Scene.CreateSerializedEvents(component);
            AttachComponent(component);
            Scene.RefreshComponent(component);
            return component;
        }

        /// <summary> Adds a created component without running its lifecycle (used by Instantiate). </summary>
        internal void AttachComponent(Component component)
        {
            component.Attach(this);
            _components.Add(component);
            Scene.RegisterComponent(component);
        }

        internal void DetachComponent(Component component)
        {
            _components.RemoveAll(c => ReferenceEquals(c, component));
        }

        /// <summary>
        /// T is unconstrained: a type that is neither a component nor an interface just yields
        /// default here, whereas Unity throws an ArgumentException for it.
        /// </summary>
        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component c in _components)
            {
                if (c is T found)
                {
                    result.Add(found);
                }
            }
            return result.ToArray();
        }

        /// <summary> Depth first, self included; only active objects. </summary>
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            var result = new List<T>();
            CollectInChildren(this, result);
            return result.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, List<T> result)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go._components)
            {
                if (c is T found)
                {
                    result.Add(found);
                }
            }
            for (int i = 0; i < go._transform.childCount; i++)
            {
                CollectInChildren(go._transform.GetChild(i).gameObject, result);
            }
        }
    }
}
