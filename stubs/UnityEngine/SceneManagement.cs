// Stand-in for the Unity engine (UnityEngine.SceneManagement): Unity is the host and is not rebuilt here.
// Loading a scene ends the objects of the scene but those kept by DontDestroyOnLoad, asks the host to build the new
// scene's objects (what a scene holds is the host's), and raises sceneLoaded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public string path => "Assets/Scenes/" + name + ".unity";
        public override bool Equals(object o) => o is Scene s && s.name == name;
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public static bool operator ==(Scene a, Scene b) => a.name == b.name;
        public static bool operator !=(Scene a, Scene b) => a.name != b.name;
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "", buildIndex = -1 };
        static (string name, LoadSceneMode mode, AsyncOperation op)? pending;

        /// <summary>For the host: builds the objects of the scene that a name or build index names.</summary>
        public static Action<string> SceneBuilder { get; set; }
        /// <summary>For the host: the scenes of the build, by index.</summary>
        public static List<string> BuildScenes { get; } = new List<string>();

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex));
        public static void LoadScene(string sceneName, LoadSceneMode mode) => pending = (sceneName, mode, new AsyncOperation());
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex));
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending = (sceneName, mode, op);
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { var op = new AsyncOperation(); op.Finish(); return op; }
        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene.name);
        static string NameOf(int index) => index >= 0 && index < BuildScenes.Count ? BuildScenes[index] : index.ToString();

        /// <summary>Loads the scene now (the host's first scene, or a test's).</summary>
        public static void LoadNow(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            pending = (sceneName, mode, new AsyncOperation());
            RunPendingLoad();
        }

        internal static void RunPendingLoad()
        {
            if (pending == null) return;
            var (name, mode, op) = pending.Value;
            if (!op.allowSceneActivation) return;
            pending = null;
            var old = active;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in GameObject.all.Where(g => !g.destroyed && g.transform.parent == null && !g.dontDestroyOnLoad).ToList()) g.DestroyTree();
                if (old.name != "") sceneUnloaded?.Invoke(old);
                active = new Scene { name = name, buildIndex = BuildScenes.IndexOf(name) };
            }
            SceneBuilder?.Invoke(name);
            op.Finish();
            var loaded = new Scene { name = name, buildIndex = BuildScenes.IndexOf(name) };
            Raise(sceneLoaded, h => h(loaded, mode));
            if (mode == LoadSceneMode.Single) Raise(activeSceneChanged, h => h(old, active));
        }

        /// <summary>Calls each handler; as in Unity, one that throws is logged and the others still run.</summary>
        static void Raise<T>(T handlers, Action<T> call) where T : Delegate
        {
            if (handlers == null) return;
            foreach (T h in handlers.GetInvocationList())
                try { call(h); } catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Forgets the loaded scene, a pending load and the handlers: a fresh start for the next run in this process.</summary>
        public static void Reset()
        {
            pending = null;
            active = new Scene { name = "", buildIndex = -1 };
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }
    }
}
