using System;
using System.IO;
using UnityEngine;

// One engine per process: the tests share the stand-in's static state, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>A fresh engine for each test: no objects, an empty run folder of its own.</summary>
    public abstract class Scene : IDisposable
    {
        protected readonly string RunFolder = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));

        protected Scene()
        {
            EngineLoop.Reset();
            Application.RootFolder = RunFolder;
        }

        /// <summary>A new object with the given component, under an optional parent, awake and enabled.</summary>
        protected static T Make<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        protected static bool RunFrames(Func<bool> until, float seconds = 60) => EngineLoop.RunUntil(until, (int)(seconds * 60));

        public void Dispose()
        {
            EngineLoop.Reset();
            try { Directory.Delete(RunFolder, true); } catch (IOException) { }
        }
    }
}
