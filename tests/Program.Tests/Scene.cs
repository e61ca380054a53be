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

        /// <summary>
        /// Runs frames of 1/60 s of game time until the condition holds or the time is spent; each frame also lets a
        /// millisecond of real time pass, and waits (up to 10 s) for the web requests on the network to be answered,
        /// so that a loaded machine's slow answers do not cost game time.
        /// </summary>
        protected static bool RunFrames(Func<bool> until, float seconds = 60)
        {
            for (int i = 0; i < (int)(seconds * 60); i++)
            {
                if (until()) return true;
                EngineLoop.Frame(1f / 60f);
                System.Threading.Thread.Sleep(1);
                for (int w = 0; w < 2000 && UnityEngine.Networking.UnityWebRequest.InFlight > 0; w++) System.Threading.Thread.Sleep(5);
            }
            return until();
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            try { Directory.Delete(RunFolder, true); } catch (IOException) { }
        }
    }
}
