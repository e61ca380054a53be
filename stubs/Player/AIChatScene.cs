// Part of the player, the stand-in for Unity's part of running the app: the scene "AIChat" (Constants.SceneAiChat),
// the AI chat lesson that Director.OpenUnit loads. It holds the object GameController with AILayer.AIChat (the
// lesson, run by its Adventure Creator action list), CoreEngine (the speech results, which it hands back to AIChat)
// and the AudioSource and AudioController that the voice module plays and records through; the chat list (a
// SuperScrollView list with its three bubble prefabs, AIChatItem), the four-way selector (a Conversation of four
// options), the check button, VoiceModuleFull (the record/score panel the lesson shows and hides), the speech
// engine, the top bar (GameTopBar, GameTopBarCtrl_AIMS, found by its paths) and the score panel the end shows
// (GameScorePanelCtrl, with GameScoreScene beside it: its restart, next level and quit buttons). The action lists
// are the JSON files of Resources under an ActionLists folder, registered under their paths (the editor's assets,
// AC.ActionListAsset.FromJson).
using System.IO;
using System.Linq;
using AC;
using AILayer;
using CP.ProChart;
using SuperScrollView;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class AIChatScene
    {
        public const string Name = Constants.SceneAiChat;

        /// <summary>Each action list of Resources (a .json file in a folder ActionLists or below one) under its path.</summary>
        static void RegisterActionLists()
        {
            var folder = Resources.Folder;
            if (!Directory.Exists(folder)) return;
            foreach (var file in Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories))
            {
                var path = Path.GetRelativePath(folder, file).Replace('\\', '/');
                if (!path.Split('/').Contains("ActionLists")) continue;
                path = path.Substring(0, path.Length - ".json".Length);
                ActionListAsset asset = null;
                Resources.Register(path, () => asset ??= ActionListAsset.FromJson(Path.GetFileName(path), File.ReadAllText(file)));
            }
        }

        public static void Build()
        {
            GameScenes.RegisterPrefabs();
            SpeechPages.RegisterPrefabs();
            RegisterActionLists();
            var canvas = Root();

            var controller = Go(Constants.objGameController, canvas, false);
            controller.AddComponent<AudioSource>();
            controller.AddComponent<AudioController>();
            var chat = controller.AddComponent<AIChat>();
            var core = controller.AddComponent<CoreEngine>();

            // The chat list: the bubbles of the learner (right), the coach and other speakers (left) and the narrator (middle).
            chat.chatPanelRect = Go("ChatPanel", canvas).GetComponent<RectTransform>();
            chat.mLoopListView = Add<LoopListView2>("ChatList", chat.chatPanelRect);
            foreach (var name in new[] { "ChatBubbleLeft", "ChatBubbleRight", "ChatBubbleMiddle" })
            {
                var item = Add<AIChatItem>(name, chat.mLoopListView.transform, false);
                item.gameObject.AddComponent<LoopListViewItem2>();
                var video = Go("mMsgVideo", item.transform);
                video.AddComponent<RawImage>();
                item.mMsgVideo = video.AddComponent<UnitVideo>();
                item.mMsgVideo.player = video.AddComponent<UnityEngine.Video.VideoPlayer>();
                Wire(item.mMsgVideo);
                Wire(item);
            }

            // The four-way selector: the options the word quiz labels and the learner chooses from.
            chat.fourSelector = Add<Conversation>("FourSelector", canvas);
            for (int i = 0; i < 4; i++) chat.fourSelector.options.Add(new ButtonDialog(i));
            var check = Add<Button>("CheckButton", canvas);
            check.onClick.AddListener(chat.onCheckButtonClicked);
            chat.checkButton = check.gameObject;

            // The record/score panel, shown by the lesson's steps; its go button saves the result.
            var voice = SpeechPages.VoiceModule<VoiceModuleFull>(canvas, false);
            voice.goButton = Add<Button>("goButton", voice.transform).gameObject;
            voice.goButton.GetComponent<Button>().onClick.AddListener(voice.onGoButtonClicked);
            voice.sentenceScoreGroup = Go("sentenceScoreGroup", voice.transform);
            Wire(voice);
            // The wait cover is the prefab the voice module makes under the Canvas.
            Object.Destroy(voice._waitCover);
            voice._waitCover = null;
            voice.audioController = controller.GetComponent<AudioController>();
            chat.voiceModuleFull = voice;
            core.voiceModule = voice;
            Add<SingsoundEngine>("SingsoundEngine", canvas);

            // The score panel that the end of the lesson shows (inactive until then).
            var score = Add<GameScorePanelCtrl>("GameScorePanel", canvas, false);
            score.ipaCtrl = Add<IpaCtrl>("IpaCtrl", score.transform);
            for (int i = 0; i < 4; i++)
            {
                var button = Add<Image>("ipaButton" + i, score.ipaCtrl.transform);
                Add<Text>("Text", button.transform);
                Set(score.ipaCtrl, "ipaButton" + i, button);
            }
            RecordPages.WeakSounds(score.ipaCtrl);
            Wire(score.ipaCtrl);
            score.starCtrl = Add<StarCtrl>("StarCtrl", score.transform);
            Wire(score.starCtrl);
            Wire(score);
            score.audioSource ??= score.gameObject.AddComponent<AudioSource>();
            // GameScoreScene beside it, on the same parts: the unit's word pane with its own line (the unit's word count)
            // and the buttons that restart the unit, go to the next level and quit.
            var scene = score.gameObject.AddComponent<GameScoreScene>();
            scene.finalTime = score.finalTime;
            scene.starCtrl = score.starCtrl;
            scene.scorePie = score.scorePie;
            scene.scoreText = score.scoreText;
            scene.ipaCtrl = score.ipaCtrl;
            scene.wordResult = score.unitScorePanel.gameObject;
            scene.resultText = Add<Text>("UnitWordsText", score.unitScorePanel);
            scene.paragraphResult = score.paragraphScorePanel.gameObject;
            Add<Button>("RestartButton", score.transform).onClick.AddListener(scene.onRestartGameClicked);
            Add<Button>("NextLevelButton", score.transform).onClick.AddListener(scene.onNextLevelClicked);
            Add<Button>("QuitButton", score.transform).onClick.AddListener(scene.onQuitGameClicked);

            controller.SetActive(true);

            // The top bar, a root object whose parts GameTopBarCtrl_AIMS finds by their paths.
            var bar = new GameObject("GameTopBar", typeof(RectTransform));
            bar.SetActive(false);
            Add<Text>("TitleText", bar.transform);
            Add<Button>("PauseButton", bar.transform);
            var pauseMenu = Go("PauseMenu", bar.transform);
            foreach (var name in new[] { "ContinueButton", "RestartButton", "QuitButton", "ErrorButton" }) Add<Button>(name, pauseMenu.transform);
            var errorMenu = Go("ErrorMenu", bar.transform);
            bar.AddComponent<GameTopBarCtrl_AIMS>();
            bar.SetActive(true);
            pauseMenu.SetActive(false);
            errorMenu.SetActive(false);
        }
    }
}
