// Stand-in for the ZenFulcrum Embedded Browser, a third-party Unity asset that no registry serves: written from its
// callers in src/. The browser loads the page at the URL it is told to (a GET, as a browser does, through the engine's
// web requests) and raises its events; it renders nothing.
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace ZenFulcrum.EmbeddedBrowser
{
    public class Browser : MonoBehaviour
    {
        public delegate void ConsoleMessageFunc(string message, string source);
        public event ConsoleMessageFunc onConsoleMessage;
        public event Action<string> onLoad;
        public string Url { get; private set; } = "";
        public float Zoom { get; set; }
        public bool IsLoaded { get; private set; }
        public bool IsLoadingRaw { get; private set; }

        UnityWebRequest page;

        /// <summary>Loads the page at the URL (nothing is drawn); it is loaded once its answer has come.</summary>
        public void LoadURL(string url, bool force)
        {
            Stop();
            Url = url;
            IsLoaded = false;
            IsLoadingRaw = true;
            page = UnityWebRequest.Get(url);
            page.SendWebRequest();
        }

        void Update()
        {
            if (page == null || !page.isDone) return;
            IsLoadingRaw = false;
            IsLoaded = page.result == UnityWebRequest.Result.Success;
            page.Dispose();
            page = null;
            if (IsLoaded) onLoad?.Invoke(Url);
        }

        public void Stop()
        {
            page = null;
            IsLoadingRaw = false;
        }
        public void Reload(bool force = false) => LoadURL(Url, force);
        /// <summary>For the host: a console line of the page, as the page's script would log it.</summary>
        public void RaiseConsoleMessage(string message, string source) => onConsoleMessage?.Invoke(message, source);
    }

    /// <summary>Passes UI pointer input to the browser; there is no pointer here.</summary>
    public class PointerUIGUI : MonoBehaviour { }
}
