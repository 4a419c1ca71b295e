using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary> Loads the engine once, gives each test fresh files and unloads its scene after it. </summary>
    public abstract class EngineScene : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "common-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineScene()
        {
            Directory.CreateDirectory(_folder);
            EngineHost.PlayerPrefsPath = Path.Combine(_folder, "prefs.json");
            EngineHost.DataPath = Path.Combine(_folder, "data");
            EngineHost.Load();
        }

        public void Dispose()
        {
            EngineHost.UnloadScene();
            Directory.Delete(_folder, true);
        }

        /// <summary> An inactive root: components added under it wake only when it is activated. </summary>
        protected static GameObject InactiveRoot()
        {
            var root = new GameObject("Root");
            root.SetActive(false);
            return root;
        }

        /// <summary> The lines the action writes to the log. </summary>
        protected static string[] Logged(Action action)
        {
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        }

        protected static GameObject Child(string name, GameObject parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
