// Stand-in for UnityEngine (the engine is not rebuilt here): Component (a part of a GameObject)
// and Behaviour (a component that can be enabled and disabled).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject?.transform; }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        internal override string NameCore
        {
            get { return _gameObject != null ? _gameObject.name : ""; }
            set
            {
                if (_gameObject != null)
                {
                    _gameObject.name = value;
                }
            }
        }

        internal void Attach(GameObject owner)
        {
            _gameObject = owner;
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return _gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return _gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        /// <summary> Copies the state of a built-in component that is not in serialized fields. </summary>
        internal virtual void CopyBuiltInState(Component original)
        {
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                Scene.RefreshComponent(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && !IsDestroyed && gameObject != null && gameObject.activeInHierarchy; }
        }

        /// <summary> Sets enabled without running OnEnable/OnDisable (used by Instantiate). </summary>
        internal void SetEnabledSilently(bool value)
        {
            _enabled = value;
        }
    }
}
