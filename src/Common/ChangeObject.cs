/*
 * Cycles through TargetObjects, hiding the current object and showing the next one on each Change
 * call. The index is advanced before use, so the first call shows element 1, and element 0 returns
 * only after wrapping; with one element the index stays 0.
 */
using UnityEngine;

namespace CommonScripts.Common
{
    public class ChangeObject : MonoBehaviour
    {
        public GameObject _curObject;
        int _index = 0;
        public GameObject[] TargetObjects;
        public void Change()
        {
            if (TargetObjects == null || TargetObjects.Length == 0)
            {
                return;
            }

            _index++;
            if (_index >= TargetObjects.Length)
            {
                _index = 0;
            }

            if (_curObject)
            {
                _curObject.SetActive(false);
            }

            _curObject = TargetObjects[_index];

            if (_curObject)
            {
                _curObject.SetActive(true);
            }
        }
    }
}
