/*
 * Sets or clears an InputField's text, using the InputField on this GameObject when none is
 * assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CommonScripts.Utility{

	public class InputFieldValue : MonoBehaviour {
		public InputField Text;

		void Awake () {
			if (!Text) {
				Text = GetComponent<InputField> ();
			}
		}

		public void Value (string text) {
			if (Text) {
				Text.text = text;
			}
		}

		public void SetEmpty () {
			if (Text) {
				Text.text = "";
			}
		}
	}
}
