/*
 * Holds a reference to the pool free list that an object returns to; Init shares the caller's list
 * rather than copying it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CommonScripts.Common {
    public class SpawnerMemory : MonoBehaviour {
        private List<GameObject> _freeList;

        public List<GameObject> freeList {
            get { return _freeList;}
        }
        public void Init(List<GameObject> freeList) {
            _freeList = freeList;
        }
    }
}
