// Stand-in for UnityEngine (the engine is not rebuilt here): AnimationCurve and Keyframe. Evaluate
// is cubic Hermite between keys using their tangents, clamped outside the keys' time range.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        private float _time;
        private float _value;
        private float _inTangent;
        private float _outTangent;

        /// <summary> Both tangents 0. </summary>
        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            _time = time;
            _value = value;
            _inTangent = inTangent;
            _outTangent = outTangent;
        }

        /// <summary>
        /// These properties are read-only here. In Unity, time, value and both tangents can also be
        /// set.
        /// </summary>
        public float time
        {
            get { return _time; }
        }

        public float value
        {
            get { return _value; }
        }

        public float inTangent
        {
            get { return _inTangent; }
        }

        public float outTangent
        {
            get { return _outTangent; }
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary> A copy of the keys, sorted by time. </summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])_keys.Clone(); }
            set { _keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
        }

        public int length
        {
            get { return _keys.Length; }
        }

        public Keyframe this[int index]
        {
            get { return _keys[index]; }
        }

        public float Evaluate(float time)
        {
            if (_keys.Length == 0)
            {
                return 0f;
            }
            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }
            Keyframe last = _keys[_keys.Length - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            int i = 0;
            while (time >= _keys[i + 1].time)
            {
                i++;
            }
            Keyframe k0 = _keys[i];
            Keyframe k1 = _keys[i + 1];
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float dt = k1.time - k0.time;
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
