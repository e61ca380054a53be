// Part of the player, the stand-in for Unity's part of running the app: builds the scene "PK Car" (the typing race: the
// race manager, the players' bars, the two cars the network makes, the start points and the game sounds) from the
// project's classes. Scenes are not written: this is the least the code needs; the sounds are silent placeholders.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class PKCarScene
    {
        public const string Name = "PK Car";

        /// <summary>The game sounds: silent clips of a second (missing art is a blank placeholder).</summary>
        public static GameSound Sounds(Transform parent)
        {
            var go = Go("GameSound", parent, false);
            go.AddComponent<AudioSource>();
            var sound = go.AddComponent<GameSound>();
            foreach (var clip in new[] { "waitClip", "winClip", "loseClip", "secondClip", "startClip" })
                Set(sound, clip, AudioClip.Create(clip, 16000, 1, 16000, false));
            go.SetActive(true);
            return sound;
        }

        /// <summary>A car the network makes for a player: its wheels under mechanics/wheels.</summary>
        static GameObject Car(string name)
        {
            var car = new GameObject(name);
            var wheels = Go("wheels", Go("mechanics", car.transform).transform);
            wheels.AddComponent<CarWheelRotate>();
            car.AddComponent<Photon.Pun.PhotonView>();
            car.SetActive(false);
            return car;
        }

        /// <summary>The players' bars: one template a team, each with its texts and marks.</summary>
        public static Transform Players<TManager, TInfo>(Transform parent, System.Action<TInfo> children = null) where TManager : PKGamePlayersManager where TInfo : PlayerInfo
        {
            var manager = Add<TManager>("PlayersUI", parent);
            manager.playerTFs = new System.Collections.Generic.List<Transform>();
            manager.playerPrefabs = new Transform[2];
            for (int group = 0; group < 2; group++)
            {
                var info = Add<TInfo>("Player", Go("Team" + group, manager.transform).transform, false);
                Wire(info);
                children?.Invoke(info);
                manager.playerPrefabs[group] = info.transform;
            }
            return manager.transform;
        }

        public static void Build()
        {
            var scene = Go("Scene", Root(), false);
            var at = scene.transform;
            Sounds(at);
            Add<PKAiEngineManager>("PKAiEngineManager", at);
            for (int i = 1; i <= 6; i++) Go("Point" + i, at);

            var race = Add<RacingGameManager>("RacingGameManager", at);
            race.carPrefab_0 = Car("MyCar0");
            race.carPrefab_1 = Car("MyCar1");
            race.playersUIManager = Players<NewRacing.RacingGamePlayersManager, PlayerInfo_Racing>(at, info =>
            {
                Go("Image", info.orderText.transform);
                Add<TextMeshProUGUI>("Text", info.contentObj.transform);
            });
            race.readTipText = Add<TextMeshProUGUI>("Text", Go("ReadTip", at).transform);
            for (int i = 0; i < 3; i++) Go("Green", Go("Red" + i, at).transform, false).transform.parent.gameObject.SetActive(true);
            race.readRedObjs = new System.Collections.Generic.List<GameObject>();
            for (int i = 0; i < 3; i++) race.readRedObjs.Add(at.Find("Red" + i).gameObject);
            race.wordText_PC = Add<TextMeshProUGUI>("Text", Go("WordBar", at, false).transform);
            race.wordText_Android = Add<TextMeshProUGUI>("Text", Go("WordBar_Android", at, false).transform);
            race.gameOverObj = Go("gameOverObj", at, false);
            Add<TextMeshProUGUI>("Text", race.gameOverObj.transform);
            race.quitPanelObj = Go("quitPanelObj", at, false);
            Add<TextMeshProUGUI>("TipText", race.quitPanelObj.transform);
            Add<Button>("CancelButton", race.quitPanelObj.transform);
            Add<Button>("QuitButton", race.quitPanelObj.transform);
            Wire(race);
            scene.SetActive(true);
        }
    }
}
