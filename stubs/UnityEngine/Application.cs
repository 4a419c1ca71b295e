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

    /// <summary> The screen size; settable here since there is no real screen. </summary>
    public static class Screen
    {
        public static int width { get; set; } = 1080;

        public static int height { get; set; } = 1920;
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

        /// <summary> Multiplies the game time each frame advances; 1 by default. </summary>
        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        /// <summary> The real clock since the process started. </summary>
        public static float realtimeSinceStartup
        {
            get { return (float)_clock.Elapsed.TotalSeconds; }
        }

        internal static double TimeExact { get; private set; }

        internal static void Advance(float step)
        {
            deltaTime = step * timeScale;
            TimeExact += deltaTime;
            frameCount++;
        }
    }
}
