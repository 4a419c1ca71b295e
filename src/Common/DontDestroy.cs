/*
 * Keeps its GameObject across scene loads, and DestroyObject removes it on request with a log
 * line.
 */
using UnityEngine;

namespace CommonScripts.Common
{
    public class DontDestroy : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        public void DestroyObject()
        {
            Debug.Log("Come to DontDestroy DestroyObject " + name);
            Destroy(gameObject);
        }
    }
}
