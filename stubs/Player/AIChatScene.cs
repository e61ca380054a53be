// Part of the player, the stand-in for Unity's part of running the app: the scene "AIChat" (Constants.SceneAiChat),
// which Director.OpenUnit loads for an AIMS or IPA unit. It holds AILayer.AIChat (a GameBase) on the GameController
// with its chat list, check button and the AIMS top bar (GameTopBarCtrl_AIMS, found by path under "GameTopBar"), and
// the lesson's score panel that GameBase.onWinGame shows at the lesson's end: GameScorePanelCtrl (stars, pie, weak
// sounds, this and the history high score) with GameScoreScene beside it (its restart, next level and quit buttons).
// The lesson itself is Adventure Creator's action lists (Resources ActionLists/...), which this project does not have.
using CP.ProChart;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class AIChatScene
    {
        public const string Name = Constants.SceneAiChat;

        public static void Build()
        {
            GameScenes.RegisterPrefabs();
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();

            var controller = Go(Constants.objGameController, canvas.transform, false);
            controller.AddComponent<AudioSource>();
            controller.AddComponent<AudioController>();
            var chat = controller.AddComponent<AILayer.AIChat>();
            chat.checkButton = Add<Button>("CheckButton", canvas.transform).gameObject;
            chat.chatPanelRect = Go("ChatPanel", canvas.transform).GetComponent<RectTransform>();
            chat.mLoopListView = Add<LoopListView2>("ChatList", chat.chatPanelRect);

            // The AIMS top bar, a root of the scene: its controls found by path from it while shown; the pause and error
            // menus hidden after.
            var bar = Go(Constants.objGameTopBar, null, false);
            Add<Text>("TitleText", bar.transform);
            Add<Button>("PauseButton", bar.transform);
            var pause = Go("PauseMenu", bar.transform);
            foreach (var name in new[] { "ContinueButton", "RestartButton", "QuitButton", "ErrorButton" }) Add<Button>(name, pause.transform);
            var error = Go("ErrorMenu", bar.transform);
            bar.AddComponent<GameTopBarCtrl_AIMS>();

            ScorePanel(canvas.transform);
            controller.SetActive(true);
            bar.SetActive(true);
            pause.SetActive(false);
            error.SetActive(false);
        }

        /// <summary>
        /// The score panel, hidden until the lesson ends: GameScorePanelCtrl's parts (its three panes, the texts, the
        /// stars, the pie, the four weak-sound buttons with their texts, the count-up sound) shared with GameScoreScene,
        /// whose word pane is the unit's pane and whose buttons restart the unit, go to the next level and quit.
        /// </summary>
        static void ScorePanel(Transform canvas)
        {
            var panel = Go("GameScorePanel", canvas, false);
            var score = panel.AddComponent<GameScorePanelCtrl>();
            var scene = panel.AddComponent<GameScoreScene>();
            score.starCtrl = Add<StarCtrl>("StarCtrl", panel.transform);
            score.ipaCtrl = Add<IpaCtrl>("IpaCtrl", panel.transform);
            Wire(score);
            Wire(score.starCtrl);
            Wire(score.ipaCtrl);
            foreach (var button in new[] { score.ipaCtrl.ipaButton0, score.ipaCtrl.ipaButton1, score.ipaCtrl.ipaButton2, score.ipaCtrl.ipaButton3 })
                Add<Text>("Text", button.transform);
            score.audioSource = panel.AddComponent<AudioSource>();
            scene.finalTime = score.finalTime;
            scene.starCtrl = score.starCtrl;
            scene.scorePie = score.scorePie;
            scene.scoreText = score.scoreText;
            scene.ipaCtrl = score.ipaCtrl;
            scene.wordResult = score.unitScorePanel.gameObject;
            // Its own line in the word pane: the unit's word count.
            scene.resultText = Add<Text>("UnitWordsText", score.unitScorePanel);
            scene.paragraphResult = score.paragraphScorePanel.gameObject;
            Add<Button>("RestartButton", panel.transform).onClick.AddListener(scene.onRestartGameClicked);
            Add<Button>("NextLevelButton", panel.transform).onClick.AddListener(scene.onNextLevelClicked);
            Add<Button>("QuitButton", panel.transform).onClick.AddListener(scene.onQuitGameClicked);
        }
    }
}
