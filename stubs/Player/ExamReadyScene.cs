// Part of the player, the stand-in for Unity's part of running the app: builds the scene ExamReady (the device check
// before a mock exam: portrait, name and account, a test recording and its playback, the test sound) from the
// project's classes. Scenes are not written: this is the least the code needs.
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class ExamReadyScene
    {
        public const string Name = "ExamReady";

        public static void Build()
        {
            var scene = Go("Scene", Root(), false);
            var at = scene.transform;
            // The speech engine that Chivox records and scores through stands beside CoreEngine.
            var core = Add<CoreEngine>("CoreEngine", at);
            core.gameObject.AddComponent<SingsoundEngine>();
            Add<AudioController>("AudioController", at);
            Add<UseMicrophone>("UseMicrophone", at);

            var check = Add<ExamReadyDebugCtrl>("ExamReadyDebug", at);
            // The test sound is art the project lacks: a blank second.
            check.debugClip = AudioClip.Create("debugClip", 16000, 1, 16000, false);
            Wire(check);
            scene.SetActive(true);
        }
    }
}
