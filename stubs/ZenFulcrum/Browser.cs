// Stand-in for the ZenFulcrum Embedded Browser, a third-party Unity asset that no registry serves: written from its
// callers in src/. The browser keeps the URL it is told to load and raises its events; it renders nothing.
using System;
using UnityEngine;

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

        /// <summary>Takes the URL as the page shown; nothing is fetched or drawn.</summary>
        public void LoadURL(string url, bool force)
        {
            Url = url;
            IsLoadingRaw = false;
            IsLoaded = true;
            onLoad?.Invoke(url);
        }
        public void Stop() => IsLoadingRaw = false;
        public void Reload(bool force = false) => LoadURL(Url, force);
        /// <summary>For the host: a console line of the page, as the page's script would log it.</summary>
        public void RaiseConsoleMessage(string message, string source) => onConsoleMessage?.Invoke(message, source);
    }

    /// <summary>Passes UI pointer input to the browser; there is no pointer here.</summary>
    public class PointerUIGUI : MonoBehaviour { }
}
