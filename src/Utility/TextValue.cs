/*
 * Writes strings or integers into a UI Text. If none is assigned in the inspector, Awake looks for
 * one on the same object. Each setter does nothing if no Text exists.
 */
using UnityEngine;
namespace CommonScripts.Utility
{
    public class TextValue : MonoBehaviour
    {
        public UnityEngine.UI.Text Text;
        // Use this for initialization
        void Awake()
        {
            if (!Text)
            {
                Text = GetComponent<UnityEngine.UI.Text>();
            }
        }

        public void Value(string text)
        {
            if (Text)
            {
                Text.text = text;
            }
        }

        public void IntValue(int value)
        {
            if (Text)
            {
                Text.text = value.ToString();
            }
        }
        public void SetEmpty()
        {
            if (Text)
            {
                // This sets an empty string rather than disabling the Text.
                Text.text = "";
            }
        }
    }
}
