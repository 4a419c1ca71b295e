using System.Collections;
using UnityEngine;

namespace CommonScripts.Common
{
    /// <summary>
    /// Runs coroutines for static code on one object that is kept across scene loads.
    /// </summary>
    public class CoroutineManager : MonoBehaviour
    {
        private static CoroutineManager _instance;

        public static Coroutine StartNew(IEnumerator routine)
        {
            if (!_instance)
            {
                _instance = new GameObject("CoroutineManager", typeof(CoroutineManager)).GetComponent<CoroutineManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance.StartCoroutine(routine);
        }
    }
}
