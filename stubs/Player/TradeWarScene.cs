// Part of the player, the stand-in for Unity's part of running the app: builds the scene "Trade War" (the spoken map
// game: the game, its tool with the map's areas, flags, masks and bid marks, the loot bar, the round's result bar, the
// plane, the cameras, the sounds, the loading cover and the players' bars) from the project's classes. Scenes are not
// written: this is the least the code needs; the map's pictures and the sounds are blank placeholders.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class TradeWarScene
    {
        public const string Name = "Trade War";

        /// <summary>The number of the map's areas: the ids of the data file TradeWarData, the children's indices.</summary>
        const int Areas = 49;

        /// <summary>A bid mark a player of the room can place on an area.</summary>
        const int Marks = 6;

        static AudioSource Sound(string name, Transform parent) => Go(name, parent).AddComponent<AudioSource>();

        static AudioClip Clip(string name) => AudioClip.Create(name, 16000, 1, 16000, false);

        public static void Build()
        {
            var scene = Go("Scene", Root(), false);
            var at = scene.transform;
            PKCarScene.Sounds(at);
            Add<PKAiEngineManager>("PKAiEngineManager", at);
            // The speech engine of the scene, as the game scenes have it (GlobalSet, which holds the app's, is hidden
            // since the login).
            Go("SpeechEngine", at).AddComponent<SingsoundEngine>();

            var audio = Add<TWAudio>("TWAudio", at);
            audio.AudioBG = Sound("AudioBG", audio.transform);
            audio._Answer = Sound("Answer", audio.transform);
            audio._effect = Sound("Effect", audio.transform);
            audio.AudioEffect = Sound("AudioEffect", audio.transform);
            audio.TimeOver = Clip("TimeOver");
            audio.Bg1 = Clip("Bg1");
            audio.Bg2 = Clip("Bg2");

            var map = Go("Map", at).transform;
            var tool = Add<TWTool>("TWTool", at);
            tool.Box_Mask = Go("Box_Mask", map, false).transform;
            tool.Box_Area = Go("Box_Area", map, false).transform;
            tool.Box_Flag = Go("Box_Flag", map, false).transform;
            tool.LootNum = Go("LootNum", map).transform;
            for (int id = 0; id < Areas; id++)
            {
                Go(id.ToString(), tool.Box_Mask);
                var area = Add<TWArea>(id.ToString(), tool.Box_Area);
                area.gameObject.AddComponent<Image>();
                area.gameObject.AddComponent<Button>();
                var flag = Add<TWFlage>(id.ToString(), tool.Box_Flag);
                Add<TextMeshProUGUI>("Score", Add<Image>("Flag", flag.transform).transform);
                var golds = Go("Glods", flag.transform).transform;
                for (int i = 0; i < 3; i++) Go("Glod" + i, golds, false);
                var marks = Go(id.ToString(), tool.LootNum).transform;
                for (int i = 0; i < Marks; i++) Add<Image>("Mark" + i, marks, false);
            }
            tool._Plane = Add<TWAirPlane>("AirPlane", at);
            tool._Plane.gameObject.AddComponent<Image>();
            tool._Plane.gameObject.AddComponent<AudioSource>();
            Wire(tool._Plane);
            tool._Over = Add<TWOverBar>("OverBar", at, false);
            Wire(tool._Over);
            foreach (var bar in new[] { tool._Over.BlueBar, tool._Over.RedBar, tool._Over.Image_Win, tool._Over.Image_Close }) bar.SetActive(false);
            tool._wait = Add<TWWait>("Wait", Go("WaitBar", at, false).transform);
            Wire(tool._wait);
            Wire(tool);
            tool.NoClick.SetActive(false);

            var manager = Go("TWGame", at, false);
            manager.AddComponent<AudioSource>();
            var game = manager.AddComponent<TWGame>();
            game._Tool = tool;
            game.Map = map;
            var cameras = Add<TWCamera>("TWCamera", at, false);
            Wire(cameras);
            game._cam = cameras;
            game.LootBar = Add<TWLootBar>("LootBar", at, false);
            Wire(game.LootBar);
            game.LootBar.StartBar.SetActive(false);
            // The record button answers early: the game's StartRecord stops a recording under way.
            game.LootBar.RecordBtn.onClick.AddListener(game.StartRecord);
            game.LoadingBar = MissileDefenseScene.LoadingCover(at);
            game.playersUIManager = MissileDefenseScene.SpokenPlayers(at);
            Wire(game);
            Add<TextMeshProUGUI>("Text", game.BoutBar.transform);
            foreach (var bar in new[] { game.BoutBar, game.BoutCam, game.RecordHint, game.QiutTipBar }) bar.SetActive(false);
            manager.SetActive(true);
            scene.SetActive(true);
        }
    }
}
