// Stand-in for UnityEngine (the engine is not rebuilt here): Transform (position, rotation and
// scale in a parent/child tree) and RectTransform (the UI layout fields, kept as plain values).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField]
        private Vector3 _localPosition = Vector3.zero;
        [SerializeField]
        private Quaternion _localRotation = Quaternion.identity;
        [SerializeField]
        private Vector3 _localScale = Vector3.one;

        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();

        protected Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPointCore(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPointCore(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 right
        {
            // Read-only in this stub, as are up and right. Unity's Transform also has setters for
            // these directions, which turn the rotation to match.
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return _parent == null ? this : _parent.root; }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException in this stub,
            // whereas Unity throws a UnityException for a child out of bounds.
            return _children[index];
        }

        /// <summary> A direct child by name; a path "a/b" goes down one level per part. </summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current._children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(_children).GetEnumerator();
        }

        /// <summary> Turns a world-space vector into local space (rotation and scale, no translation). </summary>
        public Vector3 InverseTransformVector(Vector3 vector)
        {
            Vector3 v = _parent == null ? vector : _parent.InverseTransformVector(vector);
            v = Quaternion.Inverse(_localRotation) * v;
            return DivideScale(v, _localScale);
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary> The child goes last among the new parent's children. </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent || IsDestroyed)
            {
                return;
            }
            for (Transform p = parent; p != null; p = p._parent)
            {
                if (p == this)
                {
                    Debug.LogError("SetParent: a transform cannot become a child of itself or of its own child.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = LossyScale;
            _parent?._children.RemoveAll(t => ReferenceEquals(t, this));
            _parent = parent;
            _parent?._children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                _localScale = _parent == null ? worldScale : DivideScale(worldScale, _parent.LossyScale);
            }
            Scene.RefreshHierarchy(gameObject);
        }

        /// <summary>
        /// Unity exposes this as the public lossyScale. Here it is internal and named LossyScale,
        /// so only code in the same assembly can read it.
        /// </summary>
        internal Vector3 LossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.LossyScale, _localScale); }
        }

        /// <summary> Unhooks from the parent without any lifecycle (used when destroying). </summary>
        internal void DetachFromParent()
        {
            _parent?._children.RemoveAll(t => ReferenceEquals(t, this));
            _parent = null;
        }

        internal Vector3 TransformPointCore(Vector3 point)
        {
            Vector3 inParent = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
            return _parent == null ? inParent : _parent.TransformPointCore(inParent);
        }

        internal Vector3 InverseTransformPointCore(Vector3 point)
        {
            Vector3 inParent = _parent == null ? point : _parent.InverseTransformPointCore(point);
            return DivideScale(Quaternion.Inverse(_localRotation) * (inParent - _localPosition), _localScale);
        }

        private static Vector3 DivideScale(Vector3 v, Vector3 scale)
        {
            return new Vector3(
                scale.x == 0f ? 0f : v.x / scale.x,
                scale.y == 0f ? 0f : v.y / scale.y,
                scale.z == 0f ? 0f : v.z / scale.z);
        }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField]
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField]
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField]
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        [SerializeField]
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { _anchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { _anchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            set { _pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        /// <summary> Local rectangle: sizeDelta plus the parent's size times the anchor spread, around the pivot. </summary>
        public Rect rect
        {
            get
            {
                Vector2 parentSize = Vector2.zero;
                if (parent is RectTransform parentRect)
                {
                    Rect r = parentRect.rect;
                    parentSize = new Vector2(r.width, r.height);
                }
                float w = _sizeDelta.x + (_anchorMax.x - _anchorMin.x) * parentSize.x;
                float h = _sizeDelta.y + (_anchorMax.y - _anchorMin.y) * parentSize.y;
                return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
            }
        }
    }
}
