// Part of the player, the stand-in for Unity's part of running the app: builds the scene PPTGame, the
// slides of the current MEQ item: PPTGame with its thumbnail button template, the large image, the title and the
// quit button.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class PPTGameScene
    {
        public const string Name = "PPTGame";

        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var game = Add<PPTGame>("PPTGame", canvas.transform, false);
            game.button = (Button)Make(typeof(Button), "SlideButton", Go("Slides", game.transform).transform);
            Wire(game);
            Add<Button>("QuitButton", game.transform).onClick.AddListener(game.onQuitButtonClicked);
            game.gameObject.SetActive(true);
        }
    }
}
