/*
 * Draws a number with one sprite per character. The first character goes on this component's own
 * Image, and each later character goes on a sibling TextureNumber created on demand under the same
 * parent and placed to the right of the previous one. Siblings are kept in _list and reused, and
 * every call hides them all first. In edit mode, OnValidate redraws Number whenever the inspector
 * changes it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Globalization;

namespace CommonScripts.Utility
{
    [ExecuteInEditMode]
    public class TextureNumber : MonoBehaviour
    {
        public float Number;
        /// <summary>
        /// Holds the siblings in character order, so entry k shows character k+1. Each sibling's
        /// own list stays empty.
        /// </summary>
        private List<TextureNumber> _list = new List<TextureNumber>();

        public Image NumberImage;
        public float Space;
        /// <summary>
        /// Indexed by character: digits 0 to 9 use slots 0 to 9, and '.', '/', '+' and '-' use
        /// slots 10 to 13.
        /// </summary>
        public Sprite[] Numbers;

        public void ShowNumber(int number)
        {
            this.ShowNumber(number.ToString());
        }
        public void ShowNumber(float number)
        {
            // Invariant culture keeps the decimal point a '.', which has its own sprite slot,
            // whatever the device locale.
            string str = number.ToString(CultureInfo.InvariantCulture);
            this.ShowNumber(str);
        }
        void OnValidate()
        {
            if (Numbers != null && Numbers.Length > 0)
            {
                ShowNumber(Number);
            }
        }
        public  void ShowNumber(long number)
        {
            this.ShowNumber(number.ToString());
        }
        public void ShowNumber(string number)
        {
            // Hiding everything first means a shorter number leaves no stale digits; the siblings
            // needed now are re-enabled below. The own Image is never hidden, and an empty string
            // leaves its sprite as it was.
            HideAllNumbers();
            for (int i = 0; i < number.Length; i++)
            {
                if (i == 0)
                {
                    if (NumberImage)
                    {
                        NumberImage.sprite = GetSprite(number[i]);
                    }
                    else
                    {
                        Debug.LogWarning("NumberImage is Null." + this.gameObject.name);
                    }
                }
                else
                {
                    // Requests come in the order 0, 1, 2, so a missing sibling is always the next
                    // one to create.
                    TextureNumber texture = GetNextTextureNumber(i - 1);
                    if (texture && texture.NumberImage)
                    {
                        texture.NumberImage.sprite = GetSprite(number[i]);
                        texture.gameObject.SetActive(true);
                    }
                    else
                    {
                        Debug.LogWarning("GetNextTextureNumber is Null." + this.gameObject.name + ":" + i);
                    }
                }
            }
        }

        private Sprite GetSprite(char c)
        {
            if (Numbers == null || Numbers.Length == 0)
            {
                return null;
            }

            // When a symbol's slot is missing, the symbol falls through to int.TryParse, which
            // fails for it, so the method returns null.
            if (c.Equals('.'))
            {
                if (Numbers.Length > 10)
                {
                    return Numbers[10];
                }
            }

            if (c.Equals('/'))
            {
                if (Numbers.Length > 11)
                {
                    return Numbers[11];
                }
            }

            if (c.Equals('+'))
            {
                if (Numbers.Length > 12)
                {
                    return Numbers[12];
                }
            }

            if (c.Equals('-'))
            {
                if (Numbers.Length > 13)
                {
                    return Numbers[13];
                }
            }

            int index = 0;
            if (int.TryParse(c.ToString(), out index))
            {
                if (Numbers.Length > index)
                {
                    return Numbers[index];
                }
            }

            return null;

        }

        private TextureNumber NewTextureNumber()
        {
            // Without a parent the sibling has nowhere to live, so none is made and ShowNumber
            // logs a warning for that character.
            if (!this.transform.parent) return null;
            GameObject obj = new GameObject("TextureNumber")
            {
                transform = {
                    parent = transform.parent,
                    localRotation = this.transform.localRotation,
                    localScale = this.transform.localScale
                }
            };
            var img = obj.AddComponent<Image>();
            var t = obj.AddComponent<TextureNumber>();
            t.NumberImage = img;
            var newRectTransfrom = obj.GetComponent<RectTransform>();
            var rectTransfrom = this.GetComponent<RectTransform>();
            newRectTransfrom.anchorMin = rectTransfrom.anchorMin;
            newRectTransfrom.anchorMax = rectTransfrom.anchorMax;
            newRectTransfrom.pivot = rectTransfrom.pivot;
            newRectTransfrom.sizeDelta = rectTransfrom.sizeDelta;
            return t;
        }
        private TextureNumber GetNextTextureNumber(int index)
        {
            if (index < _list.Count)
            {
                return _list[index];
            }
            else
            {
                TextureNumber number = NewTextureNumber();
                if (!number) return null;
                _list.Add(number);
                index = _list.Count - 1;

                float distance = Space;

                TextureNumber lastNumer = this;
                if (_list.Count > 1)
                {
                    lastNumer = _list[_list.Count - 2];
                }
                RectTransform rectTransform = number.GetComponent<RectTransform>();
                RectTransform lastRectTransform = lastNumer.GetComponent<RectTransform>();
                // With Space near zero, the step is the new sibling's own width, which equals this
                // one's because anchors and size were copied. A width of 40 puts the siblings at x
                // 40, 80 and 120 relative to this one.
                if (Space < 0.0001f)
                {
                    distance = rectTransform.rect.width;//最后一个元素的大小
                }
                // Positions are set only at creation, so a later change to Space moves only
                // siblings created after it.
                rectTransform.localPosition = lastRectTransform.localPosition + new Vector3(distance, 0.0f, 0.0f);
                return number;
            }
        }

        [ContextMenu("ResetNumber")]
        private void ResetNumber()
        {
            for (int i = _list.Count - 1; i >= 0; i--)
            {
                if (_list[i])
                {
                    // DestroyImmediate is used because this also runs in the editor, where Destroy
                    // is not allowed outside play mode.
                    DestroyImmediate(_list[i].gameObject);
                }
            }
            _list.Clear();
        }

        private void HideAllNumbers()
        {
            foreach (var textureNumber in _list)
            {
                // A sibling deleted by hand reads as null here. In that case every sibling is
                // destroyed and the list cleared, and the return leaves the loop before the
                // emptied list is read again.
                if (!textureNumber || !textureNumber.gameObject)
                {
                    ResetNumber();
                    return;
                }
                else
                {
                    textureNumber.gameObject.SetActive(false);
                }
                
            }
        }
    }
}
