using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonScripts.Utility;
using CommonScripts.Common.Delegate;

namespace CommonScripts.Common
{
    /// <summary>
    /// set content row
    /// </summary>
    public class ContentListHelper : MonoBehaviour
    {
        /// <summary>
        /// A shared flag that a running fill checks before each item. Setting it true stops that
        /// fill.
        /// </summary>
        public class CloneEnumeratorStopState
        {
            public bool StopState = false;
        }

        /// <summary>
        /// Keyed by instance.name + template name, so pairs that concatenate to the same string
        /// share one entry, e.g. "AB"+"C" and "A"+"BC".
        /// </summary>
        private static Dictionary<string, CloneEnumeratorStopState> _cloneingList = new Dictionary<string, CloneEnumeratorStopState>();

        private static ContentListHelper _contentListClear;

        /// <summary>
        /// Inactive instances pooled per template, filled by Remove and ClearAll and drained by
        /// TryInstantiate.
        /// </summary>
        private static readonly Dictionary<GameObject, List<GameObject>> Cache = new Dictionary<GameObject, List<GameObject>>();

        /// <summary>
        /// Runs once at startup to create the parent object that holds pooled instances.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        public static void Init()
        {
            _contentListClear = new GameObject("ContentListClear", typeof(ContentListHelper)).GetComponent<ContentListHelper>();

            DontDestroyOnLoad(_contentListClear);
        }

        private void Awake()
        {
            DontDestroyOnLoad(this);

            // Every 10 seconds, starting 10 seconds after Awake, the pool is emptied and its
            // parked objects are destroyed. An unused pooled instance therefore lives at most
            // about 10 seconds.
            InvokeRepeating("ClearDestroyObj", 10f, 10f);
        }

        private void ClearDestroyObj()
        {
            // The cache is cleared before destroying the children so TryInstantiate never hands
            // out a destroyed object.
            Cache.Clear();
            TransformUtility.DestroyChild(transform);
        }

        void OnDestroy()
        {
            ClearDestroyObj();
        }

        /// <summary>
        /// set content row
        /// </summary>
        /// <typeparam name="T">Script you need to call its function(should be on the container)</typeparam>
        /// <typeparam name="V">your call back func, T the instance, V what you pass into it, IDX, index</typeparam>
        /// <typeparam name="IDX"></typeparam>
        /// <param name="callback">your call back func, T the instance, V what you pass into it, IDX, index</param>
        /// <param name="callBackArg">what you pass into callback, nullable </param>
        /// <param name="cloneObject">the clone template</param>
        /// <param name="parent">container parent</param>
        /// <param name="length">how many</param>
        public static void CloneEnumerator<T, V, IDX>(Callback<T, V, IDX> callback, V callBackArg, MonoBehaviour instance,
            GameObject cloneObject, Transform parent, int length,bool stopOld = true)
        {
            // Flags the running fill for this key to stop. The entry is then replaced with a fresh
            // state, so the old coroutine keeps its stopped reference while the new one starts
            // unstopped. With stopOld false, the old fill keeps running alongside the new one.
            if (stopOld && _cloneingList.ContainsKey(instance.name+cloneObject.name))
            {
                _cloneingList[instance.name + cloneObject.name].StopState = true;
            }

            if (!_cloneingList.ContainsKey(instance.name + cloneObject.name))
            {
                _cloneingList.Add(instance.name + cloneObject.name, new CloneEnumeratorStopState());
            }
            else {
                _cloneingList[instance.name + cloneObject.name] = new CloneEnumeratorStopState();
            }
            
            // In play mode items appear one per frame. Coroutines do not run in edit mode, so
            // there the enumerator is drained synchronously and every item is created at once.
            if (Application.isPlaying)
            {
                CoroutineManager.StartNew(CloneComponent(callback, callBackArg, cloneObject, parent, length, instance, _cloneingList[instance.name + cloneObject.name]));
            }
            else
            {
                IEnumerator clone = CloneComponent(callback, callBackArg, cloneObject, parent, length, instance, _cloneingList[instance.name + cloneObject.name]);
                while (clone.MoveNext())
                {
                }
            }

        }

        private static IEnumerator CloneComponent<T, V, IDX>(Callback<T, V, IDX> callBack, V callBackArg,
            GameObject cloneBody, Transform parent, int length , MonoBehaviour instance, CloneEnumeratorStopState StopState)
        {
            for (int i = 0; i < length; i++)
            {
                // Checked before each item, so a stop takes effect between frames. Items already
                // created stay in place.
                if (StopState == null || StopState.StopState)
                {
                    break;
                }

                GameObject temp = TryInstantiate(cloneBody);

                // Parented keeping world position, then local position and scale are reset to sit
                // at the parent origin.
                temp.transform.SetParent(parent.transform);
                temp.transform.localPosition = Vector3.zero;
                temp.transform.localScale = Vector3.one;

                temp.SetActive(true);
                if (callBack != null)
                {
                    // T must be a component on the template root, otherwise null is passed for a
                    // reference T. The index is a boxed int, so IDX must be int or object. For
                    // example, IDX = long throws InvalidCastException.
                    callBack((T)(object) temp.GetComponent(typeof(T)), callBackArg, (IDX)(object)i);
                }

                yield return null;

            }

            yield break;
        }

        /// <summary>
        /// Reuses the oldest pooled instance. A reused object is still inactive and parked under
        /// the pool parent until the caller moves and activates it.
        /// </summary>
        private static GameObject TryInstantiate(GameObject cloneBody)
        {
            List<GameObject> list = null;
            if (Cache.TryGetValue(cloneBody, out list) && list.Count > 0)
            {
                var body = list[0];
                list.RemoveAt(0);
                return body;
            }

            return Instantiate(cloneBody);
        }

        /// <summary>
        /// Remove specific child and Cache it
        /// </summary>
        /// <param name="remove">The child GameObject To Remove</param>
        /// <param name="cloneBody">The Cache Marker</param>
        public static void Remove(GameObject remove, GameObject cloneBody)
        {
            // Deactivates the child and parks it under the pool parent. Without cloneBody it is
            // only parked, and the next sweep destroys it.
            remove.SetActive(false);
            remove.transform.SetParent(_contentListClear.transform);
            if (cloneBody)
            {
                List<GameObject> list = null;
                if (!Cache.TryGetValue(cloneBody, out list))
                {
                    list = new List<GameObject>();
                    Cache.Add(cloneBody, list);
                }
                Cache[cloneBody].Add(remove);
            }
        }

        /// <summary>
        /// Remove all child
        /// </summary>
        /// <param name="node"></param>
        public static void ClearAll(Transform node, GameObject cloneBody, MonoBehaviour instance)
        {
            // Stops and forgets the fill for this key first, so it adds no more children after the
            // node is emptied. Without a template there is no key, and the children are only parked.
            if (cloneBody && _cloneingList.ContainsKey( instance.name + cloneBody.name))
            {
                _cloneingList[instance.name + cloneBody.name].StopState = true;
                _cloneingList.Remove(instance.name + cloneBody.name);
            }

            // Always takes child 0 because reparenting removes it from node. The break ends the
            // loop if the pool parent is gone, since the child count would never drop.
            while (node.childCount > 0)
            {
                Transform temp = node.GetChild(0);
                if (temp && _contentListClear)
                {
                    temp.gameObject.SetActive(false);
                    temp.SetParent(_contentListClear.transform);
                    if (cloneBody)
                    {
                        List<GameObject> list = null;
                        if (!Cache.TryGetValue(cloneBody, out list))
                        {
                            list = new List<GameObject>();
                            Cache.Add(cloneBody, list);
                        }
                        Cache[cloneBody].Add(temp.gameObject);
                    }
                }
                else
                {
                    break;
                }
            }
        }
    }
}
