// Part of the player, the stand-in for Unity's part of running the app: the AppMain page of the essay records
// (EssayPanel: a row template with the topic, date and score) and the EssayEvalute scene (EssayEvaluteCtrl: the topic,
// the countdown, the essay's input, the score pane and the review pane, each with its score items, and the download
// pane a new topic goes through).
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class EssayPages
    {
        public static void BuildPages(PageManager pages)
        {
            var essay = pages.essayPanel.GetComponent<EssayPanel>();
            // The row: its label shows the topic, then the date and the score.
            Add<TextMeshProUGUI>("Date", essay.essayItem.transform);
            Add<TextMeshProUGUI>("Score", essay.essayItem.transform);
            Add<TextMeshProUGUI>("Text", essay.noImage.transform);
        }
    }

    public static class EssayEvaluteScene
    {
        public const string Name = "EssayEvalute";

        /// <summary>A pane with the score's parts (ScorePane_EssayEvalute and its five items).</summary>
        static void ScorePane(GameObject pane)
        {
            pane.SetActive(false);
            var score = pane.AddComponent<ScorePane_EssayEvalute>();
            Wire(score);
            score.scoreItems = new ScoreItem_EssayEvalute[5];
            for (int i = 0; i < 5; i++)
            {
                score.scoreItems[i] = Add<ScoreItem_EssayEvalute>("scoreItem" + i, pane.transform);
                Wire(score.scoreItems[i]);
            }
        }

        public static void Build()
        {
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var scene = Go("EssayEvaluteCtrl", canvas.transform, false);
            var ctrl = scene.AddComponent<EssayEvaluteCtrl>();
            Wire(ctrl);
            ctrl.typeDropdown_essay.captionText = ctrl.typeDropdown_essay.transform.Find("Label").GetComponent<TextMeshProUGUI>();
            ScorePane(ctrl.scorePane);
            ScorePane(ctrl.answerPane);
            Add<CoreEngine>("CoreEngine", canvas.transform);
            var download = Add<Exam_DownLoadAssetsCtrl>("DownLoadImage", canvas.transform, false);
            Wire(download);
            scene.SetActive(true);
        }
    }
}
