// Stand-in for UnityEngine (the engine is not rebuilt here): Component (a part of a GameObject)
// and Behaviour (a component that can be enabled and disabled).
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

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>();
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
