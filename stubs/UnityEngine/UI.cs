// Stand-in for UnityEngine.UI (the engine is not rebuilt here): the UI components as state holders
// (text, sprite, texture, options, isOn ...) with their events; nothing is laid out or drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        [SerializeField]
        private string _text = "";

        public string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }
    }

    public class Image : MonoBehaviour
    {
        [SerializeField]
        private Sprite _sprite;

        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }
    }

    public class RawImage : MonoBehaviour
    {
        [SerializeField]
        private Texture _texture;

        public Texture texture
        {
            get { return _texture; }
            set { _texture = value; }
        }
    }

    public class Button : MonoBehaviour
    {
        [SerializeField]
        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
        }

        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public class Toggle : MonoBehaviour
    {
        [SerializeField]
        private bool _isOn;
        [SerializeField]
        private ToggleEvent _onValueChanged = new ToggleEvent();

        /// <summary> Setting a different value raises onValueChanged. </summary>
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                {
                    return;
                }
                _isOn = value;
                _onValueChanged.Invoke(value);
            }
        }

        public ToggleEvent onValueChanged
        {
            get { return _onValueChanged; }
        }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }
    }

    public class InputField : MonoBehaviour
    {
        [SerializeField]
        private string _text = "";

        public string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }
    }

    public class Dropdown : MonoBehaviour
    {
        [SerializeField]
        private Text _captionText;
        [SerializeField]
        private List<OptionData> _options = new List<OptionData>();
        [SerializeField]
        private int _value;

        /// <summary> The Text showing the chosen option; set it when building the dropdown. </summary>
        public Text captionText
        {
            get { return _captionText; }
            set
            {
                _captionText = value;
                RefreshShownValue();
            }
        }

        public List<OptionData> options
        {
            get { return _options; }
        }

        /// <summary> Clamped to the options; a change refreshes captionText. </summary>
        public int value
        {
            get { return _value; }
            set
            {
                if (value == _value || _options.Count == 0)
                {
                    return;
                }
                _value = Mathf.Clamp(value, 0, _options.Count - 1);
                RefreshShownValue();
            }
        }

        public void RefreshShownValue()
        {
            if (_captionText == null)
            {
                return;
            }
            OptionData data = _options.Count > 0 ? _options[Mathf.Clamp(_value, 0, _options.Count - 1)] : null;
            _captionText.text = data?.text ?? "";
        }

        internal override void CopyBuiltInState(Component original)
        {
            _options = _options.ConvertAll(o => o == null ? null : new OptionData(o.text));
        }

        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string _text;

            public OptionData(string text)
            {
                _text = text;
            }

            public string text
            {
                get { return _text; }
            }
        }
    }

    /// <summary> A mesh effect; the host calls ModifyMesh itself (nothing draws here). </summary>
    public abstract class BaseMeshEffect : MonoBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    /// <summary> Vertices plus triangle indices. </summary>
    public class VertexHelper
    {
        private readonly List<UIVertex> _vertices = new List<UIVertex>();
        private readonly List<int> _indices = new List<int>();

        public void Clear()
        {
            _vertices.Clear();
            _indices.Clear();
        }

        /// <summary> Replaces the stream's content with one vertex per triangle corner. </summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int index in _indices)
            {
                stream.Add(_vertices[index]);
            }
        }

        /// <summary> Adds the vertices, every three making a triangle. </summary>
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            int start = _vertices.Count;
            _vertices.AddRange(verts);
            for (int i = 0; i < verts.Count; i++)
            {
                _indices.Add(start + i);
            }
        }
    }
}
