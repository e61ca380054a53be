// Part of the player, the stand-in for Unity's part of running the app: builds the scene PK_Match (the match room:
// the fists, the two teams' player slots, ready, change team and start) from the project's classes. Scenes are not
// written: this is the least the code needs, with the children the code finds by path.
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class PKMatchScene
    {
        public const string Name = "PK_Match";

        /// <summary>A team's panel: its player slot (name text, icon, host mark) and its change-team mark.</summary>
        static Transform Slot(int group, Transform parent)
        {
            var team = Go("Team" + group, parent);
            var slot = Add<PlayerInfo>("Player", team.transform);
            Add<Text>("Name", Go("Text", slot.transform).transform);
            var icon = Go("Icon", slot.transform);
            Go("MasterClientImage", icon.transform);
            Add<RawImage>("Icon", Go("Icon Background", Go("Icon Background", icon.transform).transform).transform);
            Go("changeGroup", team.transform);
            return slot.transform;
        }

        public static void Build()
        {
            var scene = Go("Scene", Root(), false);
            var at = scene.transform;

            var match = Add<PKMatchCtrl>("PKMatchCtrl", at);
            match.teamMatchCtrl = Add<PKMatch_TeamMatchCtrl>("TeamMatch", at);
            match.teamMatchCtrl.playerPrefabs = new[] { Slot(0, match.teamMatchCtrl.transform), Slot(1, match.teamMatchCtrl.transform) };
            match.startButtonTf = Add<Button>("startButton", at).transform;
            Go("noStartButton", match.startButtonTf);
            var ready = Add<Button>("readyButton", at);
            match.readyButtonTf = ready.transform;
            // The scene wires the ready button to the ready handler, with the ready status.
            ready.onClick.AddListener(() => match.OnReadyButtonClicked((int)GameManager.PlayerStatus.READY));
            match.blueFistRect = Go("blueFist", at).GetComponent<RectTransform>();
            match.redFistRect = Go("redFist", at).GetComponent<RectTransform>();
            Wire(match);
            match.imageObj.SetActive(false);
            match.HintBar.SetActive(false);
            scene.SetActive(true);
        }
    }
}
