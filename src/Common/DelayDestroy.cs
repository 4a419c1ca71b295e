/*
 * Destroys its GameObject through Spawner_c _delayTime seconds after each enable. SetDelay
 * replaces the pending timer and turns this automatic start off, so later enables schedule
 * nothing.
 */
using UnityEngine;

namespace CommonScripts.Common
{
    public class DelayDestroy : MonoBehaviour
    {
        [SerializeField]
        private float _delayTime = 1f;

        private bool _auto = true;

        private void OnEnable()
        {
            if (!_auto) return;

            Invoke("AutoDestroy", _delayTime);
        }

        public void SetDelay(float d)
        {
            CancelInvoke("AutoDestroy");
            _auto = false;
            _delayTime = d;
            Invoke("AutoDestroy", _delayTime);
        }

        private void AutoDestroy()
        {
            Spawner_c.Destroy(gameObject);
        }
    }
}
