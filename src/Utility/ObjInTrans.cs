/*
 * A serializable inspector record that pairs a GameObject with a Transform and a name.
 */
using UnityEngine;
using System;
namespace CommonScripts.Utility
{
    [System.Serializable]
    public class ObjInTrans
    {
        public GameObject Obj;
        public Transform Trans;
        public string TransName;
    }
}
