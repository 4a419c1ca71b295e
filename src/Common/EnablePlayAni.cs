/*
 * Plays the GameObject's legacy Animation each time it is enabled and stops it when disabled;
 * without an Animation component it only logs.
 */
using UnityEngine;

namespace CommonScripts.Common
{
    public class EnablePlayAni : MonoBehaviour
    {
        Animation Ani;
        void Awake()
        {
            Ani = GetComponent<Animation>();
        }

        void OnEnable()
        {
            Debug.Log("EnablePlayAni OnEnable!");
            if (Ani)
            {
                Debug.Log("EnablePlayAni OnEnable Ani.Play()!");
                Ani.Play();
            }
        }

        void OnDisable()
        {
            if (Ani)
            {
                Ani.Stop();
            }
        }
    }
}
