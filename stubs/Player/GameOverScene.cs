// Part of the player, the stand-in for Unity's part of running the app: builds the scene GameOver (the PK result: the
// teams' scores, win and lose marks, a row a player, the result sound) from the project's classes. Scenes are not
// written: this is the least the code needs.
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class GameOverScene
    {
        public const string Name = "GameOver";

        /// <summary>A result pane: its win and lose marks, the team totals and a row template a team.</summary>
        static ResultCtrl_Base Result(string name, Transform parent)
        {
            var result = Add<ResultCtrl_Base>(name, parent);
            foreach (var team in new[] { "redPlayerPrefab", "bluePlayerPrefab" })
            {
                var row = Add<PKGameResultItemCtrl>(team, Go(team + "s", result.transform).transform);
                Wire(row);
                Set(result, team, row.transform);
            }
            Wire(result);
            return result;
        }

        public static void Build()
        {
            var scene = Go("Scene", Root(), false);
            var at = scene.transform;
            PKCarScene.Sounds(at);
            var ctrl = Add<PKGameResultCtrl>("PKGameResultCtrl", at);
            ctrl.resultCtrl_Racing = Result("resultCtrl_Racing", at);
            ctrl.resultCtrl_Other = Result("resultCtrl_Other", at);
            scene.SetActive(true);
        }
    }
}
