// Part of the player, the stand-in for Unity's part of running the app: builds the scene "Missile Defense" (the spoken
// game: the game manager, its tools, the missile launchers of each team, the pools' templates, the score bar, the
// loading cover, the record bars and the players' bars) from the project's classes. Scenes are not written: this is
// the least the code needs; the sounds are silent placeholders.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class MissileDefenseScene
    {
        public const string Name = "Missile Defense";

        /// <summary>The loading cover: a template card a team (its head, its waiting mark, its name), the closing
        /// animation and the quit bar whose second child is the quit button.</summary>
        public static Loading LoadingCover(Transform parent)
        {
            var loading = Add<Loading>("Loading", parent);
            foreach (var team in new[] { "Team1", "Team2" })
            {
                var card = Go("Head", Go(team, loading.transform).transform);
                Set(loading, team, card.transform.parent);
                Add<RawImage>("Icon", card.transform);
                Go("Loading", card.transform);
                Add<TextMeshProUGUI>("Name", Go("Ready", card.transform).transform);
            }
            Wire(loading);
            Go("Text", loading.Quit.transform);
            Add<Button>("QuitButton", loading.Quit.transform);
            loading.Ani.SetActive(false);
            return loading;
        }

        /// <summary>A missile of a team: its word, the winner's bar with the head, the aiming marks.</summary>
        static GameObject Missile(string name, MDTeam team, Transform parent)
        {
            var missile = Add<MDmissile>(name, parent, false);
            missile.gameObject.AddComponent<Image>();
            missile.gameObject.AddComponent<Button>();
            missile.state = team;
            Wire(missile);
            missile.HeadIcon.transform.SetParent(missile.WinBar.transform, false);
            Add<RawImage>("Head", Go("Aim", missile.Player.transform).transform);
            missile.Select.SetActive(false);
            return missile.gameObject;
        }

        /// <summary>The players' bars of the spoken games: each with its marks, the result mark's right and wrong.</summary>
        public static Transform SpokenPlayers(Transform parent) => PKCarScene.Players<TWGamePlayersManager, PlayerInfo_TW>(parent, info =>
        {
            Go("Right", info.okSignObj.transform);
            Go("Wrong", info.okSignObj.transform);
            info.leaveSingObj.SetActive(false);
        });

        public static void Build()
        {
            var scene = Go("Scene", Root(), false);
            var at = scene.transform;
            PKCarScene.Sounds(at);
            Add<PKAiEngineManager>("PKAiEngineManager", at);
            // The speech engine of the scene, as the game scenes have it (GlobalSet, which holds the app's, is hidden
            // since the login).
            Go("SpeechEngine", at).AddComponent<SingsoundEngine>();

            // A missile leaves its launch point for the object two levels above the point, where it falls.
            var tools = Add<MDTools>("MDTools", at);
            tools._Bron = Add<MDBron>("Animation", at);
            foreach (var team in new[] { "Blue", "Red" })
            {
                var points = Go(team, tools._Bron.transform).transform;
                for (int i = 0; i < 3; i++) Go("Point" + i, points);
                Set(tools._Bron, team, points);
            }
            tools._pool = Add<MDmsPool>("MDmsPool", at);
            tools._pool.BObj_pb = Missile("BlueMissile", MDTeam.Blue, at);
            tools._pool.RObj_pb = Missile("RedMissile", MDTeam.Red, at);
            tools._pool.Boom_pb = Go("Boom", at, false);
            tools._pool.Boom_pb.AddComponent<MDBoom>();
            var popup = Add<MDScoreAni>("ScoreAni", at, false);
            Wire(popup);
            foreach (var text in new[] { popup.TWin, popup.TClose })
            {
                text.gameObject.AddComponent<CanvasRenderer>();
                text.gameObject.SetActive(false);
            }
            tools._pool.ScoreAni = popup.gameObject;
            tools._score = tools.ScoreBar = Add<MDScore>("ScoreBar", at);
            Wire(tools._score);
            tools.Stoper = Go("Stoper", at, false);

            var manager = Go("MDGameManager", at, false);
            manager.AddComponent<AudioSource>();
            var game = manager.AddComponent<MDGameManager>();
            game._tools = tools;
            game._audio = Add<MDAudio>("MDAudio", at, false);
            game._audio.gameObject.AddComponent<AudioSource>();
            game._audio.Right = AudioClip.Create("Right", 16000, 1, 16000, false);
            game._audio.gameObject.SetActive(true);
            game.LoadingBar = LoadingCover(at);
            game.playersUIManager = SpokenPlayers(at);
            Wire(game);
            foreach (var tape in new[] { game.BTape, game.RTape })
            {
                Add<Image>("Fill", tape.transform);
                tape.SetActive(false);
            }
            foreach (var bar in new[] { game.RecordHint, game.RecordStopBtn, game.QiutTipBar }) bar.SetActive(false);
            manager.SetActive(true);
            scene.SetActive(true);
        }
    }
}
