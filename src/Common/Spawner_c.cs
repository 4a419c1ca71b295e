/*
 * Pools GameObjects by prefab name. Start pre-creates inactive clones for each configured cache,
 * and Spawn reuses the last free clone or instantiates a new one. Destroy returns any object
 * carrying SpawnerMemory to its pool's free list instead of destroying it, and every clone made
 * here gets that component. The static methods fall back to plain Instantiate and Object.Destroy
 * while no instance exists, including before this instance's Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CommonScripts.Common {
    public class Spawner_c : MonoBehaviour {
        public static Spawner_c m_Spawner {
            get {
                return inst;
            }
        }

        [System.Serializable]
        public class ObjectCaches {
            public GameObject m_Prefab;
            public int cacheSize = 10;
        }

        private static Spawner_c inst;

        public ObjectCaches[] caches;

        /// <summary>
        /// A per-prefab pool: the free list shared with every clone's SpawnerMemory, plus a running
        /// count used only to number clone names.
        /// </summary>
        private class MemoryData {
            public List<GameObject> freeList = new List<GameObject>();
            public int total = 0;
            public void InitObj(GameObject obj) {
                ++total;
                // The suffix makes each clone name unique, for example "Bullet(Clone)_Spawner_1";
                // pools stay keyed by the prefab name, not the clone name.
                obj.name += "_Spawner_" + total.ToString();
                obj.AddComponent<SpawnerMemory>().Init(freeList);
            }
        }
        private Dictionary<string, MemoryData> _objs = new Dictionary<string, MemoryData>();

        private Transform _transform;

        void Start() {
            inst = this;

            _transform = transform;
            for (int i = 0; i < caches.Length; ++i) {
                int _cacheSize = caches[i].cacheSize;
                GameObject _prefab = caches[i].m_Prefab;
                MemoryData data = new MemoryData();
                // Dictionary.Add throws if two caches use prefabs with the same name, so names
                // must be unique across caches.
                _objs.Add(_prefab.name, data);
                for (int j = 0; j < _cacheSize; ++j) {
                    GameObject clone = Instantiate(_prefab);
                    clone.transform.parent = _transform;
                    clone.SetActive(false);
                    data.freeList.Add(clone);
                    data.InitObj(clone);
                }
            }
        }

        private void OnDestroy() {
            inst = null;
        }

        GameObject _Spawn(GameObject prefab, Vector3 position, Quaternion rotation) {
            if (prefab == null) {
                return null;
            }
            MemoryData data;
            if (_objs.TryGetValue(prefab.name, out data)) {
                if (data.freeList.Count > 0) {
                    // Taking the last element keeps the removal constant-time.
                    GameObject gameObj = data.freeList[data.freeList.Count - 1];
                    data.freeList.RemoveAt(data.freeList.Count - 1);
                    // A pooled clone destroyed elsewhere compares false here, so a fresh instance
                    // replaces it.
                    if (gameObj) {
                        gameObj.transform.SetParent(null);
                        gameObj.transform.position = position;
                        gameObj.transform.rotation = rotation;
                        gameObj.SetActive(true);
                        return gameObj;
                    } else {
                        return _New(prefab, position, rotation, data);
                    }
                } else {
                    return _New(prefab, position, rotation, data);
                }
            }
            // An unknown prefab gets an empty pool on its first spawn, so its objects can be
            // pooled when released.
            data = new MemoryData();
            _objs.Add(prefab.name, data);
            return _New(prefab, position, rotation, data);
        }

        GameObject _New(GameObject prefab, Vector3 position, Quaternion rotation, MemoryData data) {
            GameObject obj = Instantiate(prefab, position, rotation);
            data.InitObj(obj);
            return obj;
        }

        /// <summary>
        /// Without a pool instance this is plain Instantiate, so no SpawnerMemory is attached and
        /// Destroy later destroys the object for real.
        /// </summary>
        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation) {
            if (m_Spawner == null) {
                return Instantiate(prefab, position, rotation);
            }
            return m_Spawner._Spawn(prefab, position, rotation);
        }

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent, bool transLocalscale = true) {
            GameObject go = Spawn(prefab, position, rotation);
            go.transform.position = position;
            go.transform.rotation = rotation;
            // SetParent keeps the world transform by default and so alters localScale; restoring
            // the saved value keeps the prefab's own scale under the new parent.
            Vector3 localscale = go.transform.localScale;
            go.transform.SetParent(parent);
            if(transLocalscale) {
                go.transform.localScale = localscale;
            }

            return go;
        }
        
        public static void Destroy(GameObject objectToDestroy, float time) {
            if (m_Spawner) {
                // A zero or negative delay releases the object at once; a positive delay waits in
                // a coroutine running on the pool instance.
                if (time > 0f) {
                    m_Spawner.StartCoroutine(m_Spawner.WaitTimeDestroy(objectToDestroy, time)); 
                    return;
                }
                // Inside this class the call binds to the static Destroy(GameObject) overload, so
                // the object goes back to the pool.
                Destroy(objectToDestroy);
            }
            else {
                Object.Destroy(objectToDestroy, time);
            }
        }
        
        IEnumerator WaitTimeDestroy(GameObject objectToDestroy, float waitTime) {
            yield return new WaitForSeconds(waitTime);
            Destroy(objectToDestroy);
        }
        
        public static void Destroy(ref GameObject objectToDestroy) {
            if (objectToDestroy == null) {
                return;
            }

            if (!objectToDestroy) {
                objectToDestroy = null;
                return;
            }

            if (!m_Spawner) {
                Object.Destroy(objectToDestroy);
            } else {
                m_Spawner._Destroy(objectToDestroy);
            }

            // Clearing the caller's reference stops reuse of an object that may now sit in the
            // pool.
            objectToDestroy = null;
        }

        public static void Destroy(GameObject objectToDestroy) {
            if (objectToDestroy == null) {
                return;
            }

            if (!objectToDestroy) {
                return;
            }

            if (!m_Spawner) {
                Object.Destroy(objectToDestroy);
            } else {
                m_Spawner._Destroy(objectToDestroy);
            }
        }

        void _Destroy(GameObject objectToDestroy) {
            SpawnerMemory memory = objectToDestroy.GetComponent<SpawnerMemory>();
            if (memory != null) {
                objectToDestroy.SetActive(false);
                // Pooled objects go back under the pool transform, inactive and far below the
                // scene, before joining the free list.
                if (objectToDestroy.transform.parent != _transform) {
                    objectToDestroy.transform.SetParent(_transform);
                }
                objectToDestroy.transform.position = new Vector3(0, -20000, 0);
                memory.freeList.Add(objectToDestroy);
                // Clears the particles of every descendant's ParticleSystem, so a reused object
                // does not show particles from its last use.
                ClearPS(objectToDestroy.transform);
            } else {
                Object.Destroy(objectToDestroy);
            }
        }

        private void ClearPS(Transform objectToDestroy) {
            if (objectToDestroy == null) {
                return;
            }
            
            for (int i = 0; i < objectToDestroy.transform.childCount; ++i) {
                var child = objectToDestroy.transform.GetChild(i);
                if (child.GetComponent<ParticleSystem>()) {
                    child.GetComponent<ParticleSystem>().Clear();
                }
                
                ClearPS(child);
            }
        }
    }
}
