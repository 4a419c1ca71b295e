// Stand-in for UnityEngine (the engine is not rebuilt here): Object, the base of every engine
// object: name, the "destroyed equals null" test, Destroy, Instantiate, DontDestroyOnLoad.
namespace UnityEngine
{
    public class Object
    {
        private static int _nextInstanceId;

        private readonly int _instanceId = System.Threading.Interlocked.Increment(ref _nextInstanceId);
        private string _name = "";

        /// <summary> Set once the object is really destroyed; it then compares equal to null. </summary>
        internal bool IsDestroyed { get; set; }

        /// <summary> Being destroyed: its OnDisable/OnDestroy are running; nothing may wake it again. </summary>
        internal bool Dying { get; set; }

        public string name
        {
            get { return NameCore; }
            set { NameCore = value; }
        }

        internal virtual string NameCore
        {
            get { return _name; }
            set { _name = value ?? ""; }
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNullOrDestroyed(exists);
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNullOrDestroyed(x);
            bool yNull = IsNullOrDestroyed(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        private static bool IsNullOrDestroyed(Object o)
        {
            return ReferenceEquals(o, null) || o.IsDestroyed;
        }

        /// <summary> Copy used by Instantiate for objects that are neither GameObjects nor components. </summary>
        internal virtual Object CloneCore()
        {
            return (Object)MemberwiseClone();
        }

        // ---- destroy --------------------------------------------------------------------

        /// <summary> Destroys at the end of the current frame, or after t seconds of game time. </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNullOrDestroyed(obj))
            {
                return;
            }
            Scene.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNullOrDestroyed(obj))
            {
                return;
            }
            Scene.DestroyNow(obj);
        }

        /// <summary> Keeps a root object alive across EngineHost.UnloadScene; on a child it warns and keeps nothing. </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNullOrDestroyed(go))
            {
                return;
            }
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.KeepOnLoad = true;
        }

        // ---- instantiate ----------------------------------------------------------------

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Scene.Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Scene.Instantiate(original, new Pose(position, rotation));
        }

        internal readonly struct Pose
        {
            public Pose(Vector3 position, Quaternion rotation)
            {
                Position = position;
                Rotation = rotation;
            }

            public Vector3 Position { get; }

            public Quaternion Rotation { get; }
        }
    }
}
