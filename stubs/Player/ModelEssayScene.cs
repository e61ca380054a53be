// Part of the player, the stand-in for Unity's part of running the app: builds the scene ModelEssay on the
// frame of PassageGameFrame: ModelEssay with its sort pane (the shuffled sentences, tapped into the passage, whose
// sentences are links that give them back), its base panel (read each sentence aloud, with the pie timers, the stars
// and the scores), and in it the shot pane (ModelEssay_ShotPane with ScreenShotCtrl: the passage in order, saved as a picture).
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class ModelEssayScene
    {
        public const string Name = "ModelEssay";

        public static void Build()
        {
            var game = PassageGameFrame.Frame<ModelEssay>();
            game.GetComponentInParent<Canvas>().gameObject.AddComponent<CanvasScaler>();
            var voice = PassageGameFrame.Speech(game);

            var sort = Add<ModelEssay_SortPane>("SortPane", game.transform);
            sort.modelEssay = game;
            var item = Add<SentenceItem_ModelEssaySort>("SentenceItem", Go("Sentences", sort.transform).transform, false);
            item.sentenceText = Add<TextMeshProUGUI>("SentenceText", item.transform);
            item.gameObject.AddComponent<Button>().onClick.AddPersistentListener(item, nameof(SentenceItem_ModelEssaySort.onButtonClicked));
            sort.sentenceItem = item;
            Wire(sort);
            sort.titleText.gameObject.AddComponent<TMPro.Examples.TMP_TextSelector_B>();
            sort.paragraphText.gameObject.AddComponent<TMPro.Examples.TMP_TextSelector_B>();
            game.sortPane = sort;

            var panel = Add<ModelEssay_BasePanel>("BasePanel", game.transform, false);
            var recordPie = Add<CP.ProChart.PieChart>("RecordPie", panel.transform);
            panel.recordButton = Add<Button>("RecordButton", recordPie.transform).gameObject;
            panel.stopButton = Add<Button>("StopButton", recordPie.transform, false).gameObject;
            panel.modelButton = Add<Button>("ModelButton", Add<CP.ProChart.PieChart>("ModelPie", panel.transform).transform).gameObject;
            panel.replayButton = Add<Button>("ReplayButton", Add<CP.ProChart.PieChart>("ReplayPie", panel.transform).transform).gameObject;
            panel.wordBars = Go("WordBars", panel.transform);
            foreach (var n in new[] { "Accuracy", "Integrity", "Fluency" }) Stars.Row(n, panel.wordBars.transform);
            panel.scorePie = Add<Image>("ScorePie", panel.transform);
            Add<TextMeshProUGUI>("ScoreText", panel.scorePie.transform);
            panel.skimTraniner = Add<SkimTraninerEngCtrl>("SkimTraniner", panel.transform);
            Wire(panel.skimTraniner);
            panel.sentText = panel.skimTraniner.essayText_TMP.transform;
            Wire(panel);
            Add<Mask>("Mask", panel.nextButton.transform).showMaskGraphic = false;
            panel.nextButton.AddComponent<Button>().onClick.AddListener(panel.onNextButtonClicked);
            panel.recordButton.GetComponent<Button>().onClick.AddListener(panel.onRecordButtonClicked);
            panel.stopButton.GetComponent<Button>().onClick.AddListener(panel.onStopButtonClicked);
            panel.modelButton.GetComponent<Button>().onClick.AddListener(panel.onModelButtonClicked);
            panel.replayButton.GetComponent<Button>().onClick.AddListener(panel.onReplayButtonClicked);
            game.basePanel = panel;

            // The passage in order, with its print button, stands in the reading panel: it shows once the passage is sorted.
            var shot = Add<ScreenShotCtrl>("ShotPane", panel.transform);
            shot.gameObject.AddComponent<ModelEssay_ShotPane>();
            shot.screenShotArea = Go("ScreenShotArea", shot.transform).GetComponent<RectTransform>();
            shot.screenShotArea.sizeDelta = new Vector2(400, 300);
            shot.tipTransform = Go("Tip", shot.transform).transform;
            Add<TextMeshProUGUI>("Text", shot.tipTransform);
            Wire(shot);
            shot.titleText.transform.SetParent(shot.screenShotArea, false);
            shot.paragraphText.transform.SetParent(shot.screenShotArea, false);
            shot.printfButton.onClick.AddListener(shot.DoScreenshot);
            game.titleText = shot.titleText;
            game.paragraphText = shot.paragraphText;

            Wire(game);
            PassageGameFrame.Wake(game);
        }
    }
}
