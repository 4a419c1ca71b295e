// Stand-in for UnityEngine (the engine is not rebuilt here): Application, Screen and Time.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary> EngineHost.DataPath. </summary>
        public static string dataPath
        {
            get { return EngineHost.DataPath; }
        }
    }

    /// <summary> The screen size: a phone held upright until EngineHost.SetScreen. </summary>
    public static class Screen
    {
        public static int width { get; internal set; } = 1080;

        public static int height { get; internal set; } = 1920;
    }

    public static class Time
    {
        private static readonly Stopwatch _clock = Stopwatch.StartNew();

        /// <summary> Game time at the start of this frame; advanced by EngineHost.Frame. </summary>
        public static float time
        {
            get { return (float)TimeExact; }
        }

        public static float deltaTime { get; private set; }

        public static int frameCount { get; private set; }

        /// <summary> The real clock since the process started. </summary>
        public static float realtimeSinceStartup
        {
            get { return (float)_clock.Elapsed.TotalSeconds; }
        }

        internal static double TimeExact { get; private set; }

        internal static void Advance(float step)
        {
            deltaTime = step;
            TimeExact += deltaTime;
            frameCount++;
        }
    }
}
