// Stand-in for UnityEngine (the engine is not rebuilt here): Camera, Renderer, Material,
// ParticleSystem and Animation, holding their settings only: nothing is drawn or animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField]
        private float _fieldOfView = 60f;
        [SerializeField]
        private float _aspect = -1f;
        [SerializeField]
        private RenderTexture _targetTexture;

        /// <summary> The first active, enabled camera. </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                // Unlike Unity, whose main camera must carry the MainCamera tag, this stub takes
                // the first active, enabled camera whatever its tag.
                foreach (GameObject go in Scene.LiveObjects())
                {
                    foreach (Camera camera in go.GetComponents<Camera>())
                    {
                        if (!camera.isActiveAndEnabled)
                        {
                            continue;
                        }
                        first = first ?? camera;
                    }
                }
                return first;
            }
        }

        public float fieldOfView
        {
            get { return _fieldOfView; }
            set { _fieldOfView = value; }
        }

        /// <summary> Screen.width / Screen.height until set. </summary>
        public float aspect
        {
            get { return _aspect > 0f ? _aspect : (float)Screen.width / Screen.height; }
            set { _aspect = value; }
        }

        public RenderTexture targetTexture
        {
            get { return _targetTexture; }
            set { _targetTexture = value; }
        }

        /// <summary> No renderer: does nothing. </summary>
        public void Render()
        {
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        private Material _material;

        /// <summary> Seen by a camera as of the last frame (see Scene.RunVisibilityPhase). </summary>
        public bool isVisible { get; internal set; }

        /// <summary> Created on first use. </summary>
        public Material material
        {
            get { return _material ?? (_material = new Material()); }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();

        internal Material()
        {
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            _offsets[name] = value;
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            _scales[name] = value;
        }

        public Vector2 GetTextureOffset(string name)
        {
            return _offsets.TryGetValue(name, out Vector2 value) ? value : Vector2.zero;
        }

        public Vector2 GetTextureScale(string name)
        {
            return _scales.TryGetValue(name, out Vector2 value) ? value : new Vector2(1f, 1f);
        }
    }

    public sealed class ParticleSystem : Component
    {
        public void Clear()
        {
        }
    }

    public sealed class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }

        public bool Play()
        {
            // This stub always returns true, even with no clip, and isPlaying stays true until
            // Stop is called. Unity returns false when nothing can be played and clears isPlaying
            // when the clip ends.
            isPlaying = true;
            return true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
