// Stand-in for the Lean Localization plug-in: the component keeps the language it is set to.
using UnityEngine;

namespace Lean.Localization
{
    public class LeanLocalization : MonoBehaviour
    {
        public string CurrentLanguage { get; private set; }

        public void SetCurrentLanguage(string newLanguage)
        {
            CurrentLanguage = newLanguage;
            Debug.Log("LeanLocalization: language is " + newLanguage);
        }
    }
}
