/*
 * Relays Unity's visibility messages, sent when a renderer on this GameObject becomes visible or
 * invisible to any camera, to UnityEvents assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CommonScripts.Common
{
    public class VisibleEvent : MonoBehaviour
    {
        public UnityEvent OnBecameVisibleEvent;
        public UnityEvent OnBecameInvisibleEvent;

        void OnBecameVisible()
        {
            if (null != OnBecameVisibleEvent)
            {
                OnBecameVisibleEvent.Invoke();
            }
        }

        public void OnBecameInvisible()
        {
            if (null != OnBecameInvisibleEvent)
            {
                OnBecameInvisibleEvent.Invoke();
            }
        }
    }
}
