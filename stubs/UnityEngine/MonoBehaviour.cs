// Stand-in for UnityEngine (the engine is not rebuilt here): MonoBehaviour, the base of the
// scripts: lifecycle state (driven by Scene and EngineHost), coroutines and Invoke by name.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary> Awake has run (it runs once in the object's life). </summary>
        internal bool Awoken { get; set; }

        /// <summary> OnEnable has run and OnDisable has not run since. </summary>
        internal bool EnabledState { get; set; }

        internal bool Started { get; set; }

        // ---- coroutines -----------------------------------------------------------------

        /// <summary> Runs the first step at once; null (with an error) when the object is inactive. </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null.");
                return null;
            }
            if (IsDestroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!", this);
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Scene.AddCoroutine(coroutine);
            coroutine.Step();
            return coroutine;
        }

        // ---- invoke ---------------------------------------------------------------------

        /// <summary> Calls the named method (private too) after time seconds of game time. </summary>
        public void Invoke(string methodName, float time)
        {
            InvokeRepeating(methodName, time, 0f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            MethodInfo method = Scene.FindMethod(GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.", this);
                return;
            }
            Scene.AddInvoke(this, methodName, method, time, repeatRate);
        }

        public void CancelInvoke(string methodName)
        {
            Scene.CancelInvokes(this, methodName);
        }
    }
}
