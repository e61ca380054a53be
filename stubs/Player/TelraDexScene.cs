// Part of the player, the stand-in for Unity's part of running the app: builds the scene TelraDexScene (the TelraDex
// word-coach web app in the embedded browser) from the project's classes: TelraDexCtrl with its Windows and Android
// browser images (each a RawImage holding the Browser), its texts and its quit button. Scenes are not written: this is
// the least the code needs.
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;
using static Player.SceneParts;

namespace Player
{
    public static class TelraDexScene
    {
        public const string Name = "TelraDexScene";

        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var scene = Go("Scene", canvas.transform, false);
            var telraDex = Add<TelraDexCtrl>("TelraDexCtrl", scene.transform);
            foreach (var name in new[] { "browserImage_WIN", "browserImage_ANDROID" })
            {
                var image = Go(name, telraDex.transform);
                Add<RawImage>("RawImage", image.transform).gameObject.AddComponent<Browser>();
                Set(telraDex, name, image);
            }
            Set(telraDex, "browserImage", telraDex.browserImage_WIN);
            Wire(telraDex);
            Add<Button>("QuitButton", telraDex.transform).onClick.AddListener(telraDex.onQuitButtonClicked);
            scene.SetActive(true);
        }
    }
}
