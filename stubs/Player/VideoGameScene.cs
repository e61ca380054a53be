// Part of the player, the stand-in for Unity's part of running the app: the VideoGame scene (the course and unit
// videos), which holds the VideoGame class with its video player, under the scene's canvas.
using UnityEngine;
using UnityEngine.Video;
using static Player.SceneParts;

namespace Player
{
    public static class VideoGameScene
    {
        public const string Name = "VideoGame";

        public static void Build()
        {
            AppMainScene.RegisterPrefabs();
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var game = Go("VideoGame", canvas.transform, false).AddComponent<VideoGame>();
            game.player = game.gameObject.AddComponent<VideoPlayer>();
            Wire(game);
            game.gameObject.SetActive(true);
        }
    }
}
