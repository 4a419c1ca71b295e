/*
 * Invokes the UnityEvents set in the inspector whenever this component or its GameObject becomes
 * enabled or disabled.
 */
using UnityEngine;

namespace CommonScripts.Utility{

	public class EnableAction : MonoBehaviour {
		public UnityEngine.Events.UnityEvent OnEnableEvent;
		public UnityEngine.Events.UnityEvent OnDisableEvent;

		void OnEnable () {
			if (OnEnableEvent != null) {
				OnEnableEvent.Invoke ();
			}
		}

		void OnDisable () {
			if (OnDisableEvent != null) {
				OnDisableEvent.Invoke ();
			}
		}
	}

}
