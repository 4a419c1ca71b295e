// Stand-in for UnityEngine (the engine is not rebuilt here): EngineHost is NOT part of the real
// engine. It is how a host program (the app shell, the tests) plays the engine's part: load,
// run frames, post work to the main thread, unload the scene, and choose where files go.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly string[] _systemPrefixes =
        {
            "System", "Microsoft", "netstandard", "Newtonsoft", "SkiaSharp", "xunit", "testhost",
        };

        private static readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();
        private static readonly object _loadLock = new object();
        private static bool _loaded;
        private static bool _inFrame;
        private static string _dataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "data");

        /// <summary> The game time one frame advances (seconds). </summary>
        public static float FrameStep { get; } = 0.02f;

        /// <summary> The JSON file that keeps PlayerPrefs; read again whenever this changes. </summary>
        public static string PlayerPrefsPath { get; set; } =
            Path.Combine(Path.GetTempPath(), "unity-standin", "playerprefs.json");

        /// <summary> Application.dataPath; the folder is created when it is asked for. </summary>
        public static string DataPath
        {
            get
            {
                Directory.CreateDirectory(_dataPath);
                return _dataPath;
            }
            set { _dataPath = value; }
        }

        /// <summary>
        /// Runs the [RuntimeInitializeOnLoadMethod] methods once per process, and registers the
        /// code-page encodings (gb2312 ...). Call it after building the first scene.
        /// </summary>
        public static void Load()
        {
            lock (_loadLock)
            {
                if (_loaded)
                {
                    return;
                }
                _loaded = true;
            }
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            LoadReferencedAssemblies();
            var methods = new List<MethodInfo>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(IsUserAssembly))
            {
                foreach (Type type in GetTypes(assembly))
                {
                    if (type.ContainsGenericParameters)
                    {
                        continue;
                    }
                    const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    foreach (MethodInfo method in type.GetMethods(flags))
                    {
                        var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attribute != null && method.GetParameters().Length == 0)
                        {
                            methods.Add(method);
                        }
                    }
                }
            }
            foreach (MethodInfo method in methods)
            {
                try
                {
                    method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// One frame: advance time, run posted actions, Start, Update, due coroutines, due
        /// Invokes, renderers becoming visible or invisible, then the pending Destroys.
        /// </summary>
        public static void Frame()
        {
            if (_inFrame)
            {
                throw new InvalidOperationException("EngineHost.Frame was called from inside a frame.");
            }
            _inFrame = true;
            try
            {
                Time.Advance(FrameStep);
                RunPosted();
                Scene.RunStartPhase();
                Scene.RunUpdatePhase();
                Scene.RunCoroutinePhase();
                Scene.RunInvokePhase();
                Scene.RunVisibilityPhase();
                Scene.RunDestroyPhase();
            }
            finally
            {
                _inFrame = false;
            }
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary> Runs frames until that much game time has passed. </summary>
        public static void RunFor(float seconds)
        {
            double end = Time.TimeExact + seconds;
            while (Time.TimeExact < end - Scene.TimeEpsilon)
            {
                Frame();
            }
        }

        /// <summary>
        /// Runs frames until the condition holds or realSeconds of real time have passed; sleeps
        /// 1 ms between frames while nothing is posted, so work on other threads can arrive.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, float realSeconds = 10f)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds >= realSeconds)
                {
                    return condition();
                }
                Frame();
                if (_posted.IsEmpty)
                {
                    Thread.Sleep(1);
                }
            }
            return true;
        }

        /// <summary> Thread-safe: runs the action on the main thread at the start of the next Frame. </summary>
        public static void Post(Action action)
        {
            if (action != null)
            {
                _posted.Enqueue(action);
            }
        }

        /// <summary> The size Screen reports, in pixels. </summary>
        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary> Destroys at once every root object not marked DontDestroyOnLoad. </summary>
        public static void UnloadScene()
        {
            Scene.UnloadScene();
        }

        /// <summary> Every live GameObject, active or not, in creation order. </summary>
        public static IEnumerable<GameObject> AllObjects()
        {
            return Scene.LiveObjects().Where(go => !go.IsDestroyed);
        }

        private static void RunPosted()
        {
            int count = _posted.Count;
            for (int i = 0; i < count && _posted.TryDequeue(out Action action); i++)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static bool IsUserAssembly(Assembly assembly)
        {
            if (assembly.IsDynamic)
            {
                return false;
            }
            string name = assembly.GetName().Name ?? "";
            return !_systemPrefixes.Any(p => name.StartsWith(p, StringComparison.Ordinal));
        }

        private static bool IsUserAssemblyName(AssemblyName name)
        {
            return !_systemPrefixes.Any(p => (name.Name ?? "").StartsWith(p, StringComparison.Ordinal));
        }

        /// <summary> Loads the user assemblies that loaded ones refer to, so their methods are found too. </summary>
        private static void LoadReferencedAssemblies()
        {
            var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            var pending = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(IsUserAssembly));
            while (pending.Count > 0)
            {
                foreach (AssemblyName reference in pending.Dequeue().GetReferencedAssemblies())
                {
                    if (!IsUserAssemblyName(reference) || !seen.Add(reference.Name))
                    {
                        continue;
                    }
                    try
                    {
                        pending.Enqueue(Assembly.Load(reference));
                    }
                    catch (Exception)
                    {
                        // A reference that cannot be loaded has no methods to run.
                    }
                }
            }
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
