// Part of the player, the stand-in for Unity's part of running the app: builds the scene PKMain (the PK home: head,
// gold, the game catalogue, the history and the self and team ranks) from the project's classes. Scenes are not
// written: this is the least the code needs, with the children the code finds by index.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class PKMainScene
    {
        public const string Name = "PKMain";

        /// <summary>A head: child 0 holds the portrait (RawImage), child 1 the name.</summary>
        public static HeadRoot Head(string name, Transform parent)
        {
            var head = Add<HeadRoot>(name, parent);
            Add<RawImage>("Icon", head.transform);
            Add<TextMeshProUGUI>("Name", head.transform);
            return head;
        }

        /// <summary>A rank list: child 0 a scroll view of 10 rows (number, then a head or a team of heads), child 1 the
        /// own position, child 2 the own head or team.</summary>
        static GameObject RankList(string name, Transform parent, bool team)
        {
            var list = Go(name, parent, false);
            var scroll = Add<ScrollRect>("Scroll", list.transform);
            scroll.content = Go("Content", scroll.transform).GetComponent<RectTransform>();
            for (int i = 0; i < 10; i++)
            {
                var row = Go("Row" + i, scroll.content);
                Add<TextMeshProUGUI>("Number", Go("NumberBar", row.transform).transform);
                if (team) Head("Head", Go("Team", row.transform).transform);
                else Head("Head", row.transform);
            }
            Add<TextMeshProUGUI>("Position", list.transform);
            if (team) Head("Head", Go("Team", list.transform).transform);
            else Head("Head", list.transform);
            return list;
        }

        /// <summary>A history row: rank, game, score and ranking texts, then the head (or the team's heads).</summary>
        static GameObject HistoryRow(string name, Transform parent, bool team)
        {
            var row = Go(name, parent);
            foreach (var text in new[] { "Number", "Game", "Score", "Ranking" }) Add<Text>(text, row.transform);
            if (team) Head("Head", Go("Team", row.transform).transform);
            else Head("Head", row.transform);
            return row;
        }

        public static void Build()
        {
            var scene = Go("Scene", Root(), false);
            var at = scene.transform;

            var main = Add<PKMainManager>("PKMainManager", at);
            main.Head_Main = Head("Head_Main", main.transform);
            main.Glod_text = Add<Text>("Glod_text", main.transform);
            main.Rank_Bar = Add<RankBar>("RankBar", at, false);
            main.Rank_Bar.Rank_Self = RankList("Rank_Self", main.Rank_Bar.transform, false);
            main.Rank_Bar.Rank_Team = RankList("Rank_Team", main.Rank_Bar.transform, true);

            var hall = Add<PKHallManager>("PKHallManager", at);
            var games = Go("Games", hall.transform);
            hall.Pre_Game = Go("Pre_Game", games.transform);
            // One game is picked at a time: the games' toggles are in a group.
            hall.Pre_Game.AddComponent<Toggle>().group = games.AddComponent<ToggleGroup>();
            Go("Icon", hall.Pre_Game.transform);
            Add<Text>("Name", hall.Pre_Game.transform);
            hall.Pre_Game.AddComponent<PKSelectBtn>();
            Wire(hall);
            var history = Go("History", hall.HisBar);
            var icon = Go("IconBar", history.transform);
            Add<Image>("Icon", Go("IconFrame", icon.transform).transform);
            Add<Button>("Rank", Go("RankBar", icon.transform).transform);

            var grades = Add<PKSelfGradeBar>("PKSelfGradeBar", at, false);
            // The row templates (prefabs) are not shown; the rows made from them are.
            var rows = Go("Rows", grades.transform, false);
            grades.Obj_self = HistoryRow("Obj_self", rows.transform, false);
            grades.Obj_Team = HistoryRow("Obj_Team", rows.transform, true);
            grades.Obj_Par = Go("Obj_Par", grades.transform).transform;

            var self = Add<PKSelfDataBar>("PKSelfDataBar", at);
            self._head = Head("_head", self.transform);
            Wire(self);

            var hint = Add<PKHint>("PKHint", at);
            Add<TextMeshProUGUI>("Text", Go("TextBar", hint.transform).transform);
            var buttons = Go("Buttons", hint.transform);
            Add<Button>("Ok", buttons.transform);
            Add<Button>("Cancel", buttons.transform);
            // The scene wires the begin button to the hint's handler, which opens the hall.
            hall.Btn_Begin.onClick.AddListener(hint.OnPKButtonCliekd);
            scene.SetActive(true);
        }
    }
}
