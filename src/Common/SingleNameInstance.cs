/*
 * Keeps one live object per GameObject name: an object whose name is already in the shared list
 * destroys itself in Awake, and OnDestroy frees the name again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CommonScripts.Common {
    public class SingleNameInstance : MonoBehaviour {
        private static readonly List<string> Instanced = new List<string>();
        private string _cachedName;

        private void Awake() {
            if (Instanced.Contains(name)) {
                // The duplicate's _cachedName stays null, so its OnDestroy leaves the first
                // object's entry in place.
                Destroy(gameObject);
                return;
            }

            _cachedName = name;
            Instanced.Add(_cachedName);
        }

        private void OnDestroy() {
            Instanced.Remove(_cachedName);
        }
    }
}
