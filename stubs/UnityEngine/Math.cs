// Stand-in for UnityEngine (the engine is not rebuilt here): Mathf, Random and Rect.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Tan(float f) => (float)Math.Tan(f);

        /// <summary> Rounds halves to even, as the engine does. </summary>
        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    }

    /// <summary> One shared generator for the whole process. </summary>
    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        /// <summary> A float in [minInclusive, maxInclusive]. </summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            lock (_random)
            {
                return minInclusive + (float)_random.NextDouble() * (maxInclusive - minInclusive);
            }
        }

        /// <summary> An int in [minInclusive, maxExclusive); minInclusive when the range is empty. </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            lock (_random)
            {
                return _random.Next(minInclusive, maxExclusive);
            }
        }

        /// <summary> A random point inside the circle of radius 1. </summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                lock (_random)
                {
                    double angle = _random.NextDouble() * 2.0 * Math.PI;
                    double radius = Math.Sqrt(_random.NextDouble());
                    return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
                }
            }
        }
    }

    [Serializable]
    public struct Rect
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public float x
        {
            get { return _x; }
        }

        public float y
        {
            get { return _y; }
        }

        public float width
        {
            get { return _width; }
        }

        public float height
        {
            get { return _height; }
        }

        public float xMin => _x;

        public float yMin => _y;
    }
}
