using System;
using System.Collections;
using UnityEngine;
using CommonScripts.Structure;

namespace CommonScripts.Common
{

    /// <summary>   
    /// Coroutine Safe Delegate that Swith Other Thread to main thread and invoke method    
    /// </summary>    
    public class CoroutineDelegate : MonoBehaviour
    {       
        /// <summary>
        /// Actions queued from any thread wait here until the main-thread coroutine drains them.
        /// </summary>
        private SafeQueue<Action> queue = new SafeQueue<Action>();

        //输入 new UnityEngine.GameObject("CoroutineDelegate", typeof(CoroutineDelegate));    
        private static CoroutineDelegate Singleton;  

        /// <summary>
        /// The first instance to wake becomes Singleton. Until then, Coroutine and
        /// SwitchToMainThread drop their work without notice.
        /// </summary>
        public static void Initialize()
        {
            UnityEngine.Object.DontDestroyOnLoad(new UnityEngine.GameObject("CoroutineDelegate", typeof(CoroutineDelegate)));
        }

        void Awake()
        {
            // Later instances only log and stay inert. They neither become Singleton nor drain
            // their queue.
            if (Singleton)
            {
                Debug.Log("Already has CoroutineDelegate Instance!");
                return;
            }
            Singleton = this;
            StartCoroutine(OtherThreadToMainThread());
        }

        /// <summary>
        /// Swith Other Thread to main thread
        /// </summary>
        /// <returns></returns>
        IEnumerator OtherThreadToMainThread()
        {
            while (true)
            {
                // Drains everything queued, then waits 0.1 s, so queued work runs up to about 100
                // ms late. An action that throws is logged, and the ones after it still run.
                while (!queue.IsEmpty())
                {
                    try
                    {
                        queue.Dequeue()();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }

                yield return new WaitForSeconds(0.1f);
            }

        }

        /// <summary> 
        /// run a break func instead of update 
        /// </summary>
        /// <param name="breakIt"></param>
        /// <param name="exec"></param>
        /// <returns></returns>
        IEnumerator Loop(BreakIt breakIt, Execute exec)
        {
            var run = true;
            while (run)
            {
                // The condition is polled every 0.05 s. exec runs once, the first time it returns
                // true.
                if (breakIt())
                {
                    exec();
                    run = false;
                }

                yield return new WaitForSeconds(0.05f);
            }
        }

        /// <summary>
        /// Coroutine Delegate
        /// </summary>
        /// <param name="breakIt"></param>
        /// <param name="exec"></param>
        public static void Coroutine(BreakIt breakIt, Execute exec)
        {
            if (null != Singleton)
            {
                Singleton.StartCoroutine(Singleton.Loop(breakIt, exec));
            }
        }

        /// <summary>
        /// Swith to main Thread
        /// </summary>
        /// <param name="act"></param>
        public static void SwitchToMainThread(Action act)
        {
            if (null != Singleton)
            {
                Singleton.queue.Enqueue(act);
            }
        }

        /// <summary>
        /// Invoke Other Thread
        /// </summary>
        /// <param name="action"></param>
        public static void ToU3D(System.Action<MonoBehaviour> action)
        {
            // Passes Singleton as it is, which is null before any instance has woken.
            action(Singleton);
        }
    }
}
