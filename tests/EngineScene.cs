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

        protected static GameObject Child(string name, GameObject parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
