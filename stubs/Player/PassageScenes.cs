// Part of the player, the stand-in for Unity's part of running the app: builds the scenes of the passage games
// from the project's classes, with the children and templates their code looks for, and the frame that
// every game scene of a practice session shares: the Canvas, the GameController object that holds the game's class and
// its AudioController, and the prefabs GameModule loads (GameTopBar, ConfirmGroup).
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AILayer;
using static Player.SceneParts;

namespace Player
{
    /// <summary>The frame of a game scene of a practice session (what GameModule.Start looks for).</summary>
    public static class PassageGameFrame
    {
        /// <summary>The prefabs that GameModule loads from Resources: those of every game scene (GameScenes).</summary>
        public static void RegisterPrefabs() => GameScenes.RegisterPrefabs();

        /// <summary>
        /// Makes the scene's camera, Canvas and the GameController object holding the game's class (with its serialized
        /// UI fields given) and its AudioController; the game's object stays inactive until the builder calls Wake.
        /// </summary>
        public static T Frame<T>(Dictionary<string, int> sizes = null) where T : Component
        {
            RegisterPrefabs();
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var controller = Go(Constants.objGameController, canvas.transform, false);
            controller.AddComponent<AudioController>();
            var game = controller.AddComponent<T>();
            return game;
        }

        public static void Wake(Component game) => game.gameObject.SetActive(true);

        /// <summary>
        /// The speech path of a spoken game: the CoreEngine on the game's object (it calls back the GameModule beside
        /// it), its VoiceModule with the record, model and replay buttons each under its pie timer, the WaitCover
        /// prefab, and the SingsoundEngine that records and sends to the speech cloud.
        /// </summary>
        public static VoiceModule Speech(Component game)
        {
            Resources.RegisterPrefab(Constants.pathPrefabRes + "WaitCover", () => new GameObject("WaitCover", typeof(RectTransform)));
            var voice = Add<VoiceModule>("VoiceModule", game.transform);
            foreach (var (pie, button, stop) in new[] { ("RecordPie", "recordButton", "stopButton"), ("ModelPie", "modelButton", "modelStopButton"), ("ReplayPie", "replayButton", "replayStopButton") })
            {
                var chart = Add<CP.ProChart.PieChart>(pie, voice.transform);
                Set(voice, button, Add<Button>(button, chart.transform).gameObject);
                Set(voice, stop, Add<Button>(stop, chart.transform, false).gameObject);
            }
            Wire(voice);
            voice.iPAPanel.SetActive(false);
            game.gameObject.AddComponent<CoreEngine>().voiceModule = voice;
            Add<SingsoundEngine>("SingsoundEngine", game.transform.parent);
            return voice;
        }

        /// <summary>An inactive template of a UI type, cloned by the code.</summary>
        public static T Template<T>(string name, Transform parent) where T : Component
        {
            var c = (T)Make(typeof(T), name, parent);
            c.gameObject.SetActive(false);
            return c;
        }

        /// <summary>A SentenceItem template: number image and text, the sentence's text.</summary>
        public static SentenceItem SentenceItem(Transform parent)
        {
            var item = Add<SentenceItem>("SentenceItem", Go("SentenceList", parent).transform, false);
            item.numImage = Go("NumImage", item.transform);
            item.numText = Add<Text>("NumText", item.transform);
            item.sentenceText = Add<Text>("SentenceText", item.transform);
            item.image = item.gameObject.AddComponent<Image>();
            item.rectTransforms = new RectTransform[0];
            return item;
        }

        /// <summary>The SetInputFields of a sentence: the templates of a row, a text, a field and a word group.</summary>
        public static SetInputFields InputFields(Transform parent)
        {
            var fields = Add<SetInputFields>("SetInputFields", parent);
            var templates = Go("Templates", parent, false).transform;
            fields.inputs = Go("Inputs", templates).transform;
            fields.text = Add<Text>("Text", templates);
            fields.tra = Go("Tra", templates).transform;
            fields.inputField = (InputField)Make(typeof(InputField), "InputField", templates);
            fields.rectInputFields = fields.GetComponent<RectTransform>();
            return fields;
        }
    }

    /// <summary>TestListening: hear each sentence and fill its blanks.</summary>
    public static class TestListeningScene
    {
        public const string Name = "TestListening";

        public static void Build()
        {
            var game = PassageGameFrame.Frame<TestListening>();
            Wire(game);
            game.setInputFields = PassageGameFrame.InputFields(game.transform);
            game.sentenceItem = PassageGameFrame.SentenceItem(game.transform);
            game.hintObj.SetActive(false);
            game.okButton.AddComponent<Button>().onClick.AddListener(game.onOkButtonClicked);
            game.nextButton.AddComponent<Button>().onClick.AddListener(game.onNextButtonClicked);
            PassageGameFrame.Wake(game);
        }
    }
}

namespace Player
{
    /// <summary>ParagraphListening: after each group's playback, order its shuffled sentences.</summary>
    public static class ParagraphListeningScene
    {
        public const string Name = "ParagraphListening";

        public static void Build()
        {
            var game = PassageGameFrame.Frame<ParagraphListening>();
            var operation = Add<ParagraphListening_OperationCtrl>("OperationCtrl", game.transform);
            operation.indexCtrl = Add<ParagraphListeningIndexCtrl>("IndexCtrl", operation.transform);
            Wire(operation.indexCtrl);
            operation.sentenceListCtrl = Add<ParagraphListening_SentenceListCtrl>("SentenceListCtrl", operation.transform);
            var mark = Add<Image>("Sentence", operation.sentenceListCtrl.transform, false);
            Add<Text>("Text", mark.transform);
            operation.sentenceListCtrl.sentencePrefab = mark.transform;
            var item = Add<ParagraphListening_OperationItemCtrl>("SentenceItem", Go("Sentences", operation.transform).transform, false);
            Wire(item);
            operation.prefabTf = item.transform;
            Wire(operation);
            Add<Button>("SubmitButton", operation.submitButtonObj.transform, false).onClick.AddListener(operation.OnSubmitButtonClicked);
            operation.clearBlocker.SetActive(false);
            game.operationCtrl = operation;
            Wire(game);
            game.inButtonObj.SetActive(false);
            PassageGameFrame.Wake(game);
        }
    }
}

namespace Player
{
    /// <summary>ParagraphReadSort: the word buttons go into the passage's gaps; the gaps are TMP links.</summary>
    public static class ParagraphReadSortScene
    {
        public const string Name = "ParagraphReadSort";

        public static void Build() => Build(false);

        /// <summary>The game's objects; with surplus, two of the book's other words are among the buttons.</summary>
        public static void Build(bool surplus)
        {
            var game = PassageGameFrame.Frame<ParagraphReadSort>();
            game.isSurplus = surplus;
            game.m_TextMeshPro = Add<TextMeshProUGUI>("Paragraph", game.transform);
            game.m_TextMeshPro.gameObject.AddComponent<TMPro.Examples.TMP_TextSelector_B>();
            // The template stays active: the code reads its clone's label (GetComponentInChildren) before showing it.
            game.wordButton = (Button)Make(typeof(Button), "WordButton", Go("WordButtons", game.transform).transform);
            Add<Mask>("Mask", game.wordButton.transform).showMaskGraphic = false;
            Wire(game);
            game.okButton.AddComponent<Button>().onClick.AddListener(game.onOkButtonClicked);
            game.nextButton.AddComponent<Button>().onClick.AddListener(game.onNextButtonClicked);
            PassageGameFrame.Wake(game);
        }
    }

    /// <summary>The scene ParagraphReadSort1 holds ParagraphReadSort with surplus words (isSurplus).</summary>
    public static class ParagraphReadSort1Scene
    {
        public const string Name = "ParagraphReadSort1";

        public static void Build() => ParagraphReadSortScene.Build(true);
    }
}

namespace Player
{
    /// <summary>
    /// The scene EssayMisspell holds PWGameManager (paragraph dictation) with its PWTool: the show button fades the
    /// sentence out (PWTool.QueShow), then the learner types it and OK scores it.
    /// </summary>
    public static class EssayMisspellScene
    {
        public const string Name = "EssayMisspell";

        public static void Build()
        {
            var game = PassageGameFrame.Frame<PWGameManager>();
            var tool = Add<PWTool>("PWTool", game.transform, false);
            Wire(tool);
            tool.Que.gameObject.SetActive(false);
            tool.Stopper.SetActive(false);
            game.inputField = tool.Input;
            Add<Button>("ShowButton", tool.transform).onClick.AddListener(tool.QueShow);
            Add<Button>("OkButton", tool.transform).onClick.AddListener(game.OkBtnClick);
            Wire(game);
            tool.gameObject.SetActive(true);
            PassageGameFrame.Wake(game);
        }
    }
}

namespace Player
{
    /// <summary>ParagraphSpeaking: read each group of the passage aloud; its score, stars and coloured words.</summary>
    public static class ParagraphSpeakingScene
    {
        public const string Name = "ParagraphSpeaking";

        public static void Build()
        {
            var game = PassageGameFrame.Frame<ParagraphSpeaking>();
            var index = Add<ParagraphSpeakingIndexCtrl>("IndexCtrl", game.transform);
            Wire(index);
            index.lastButton.onClick.AddListener(game.LastParagraph);
            index.nextButton.onClick.AddListener(game.NextParagraph);
            game.paragraphIndexCtrl = index;
            game.paragraphScoreCtrl = Stars.ScoreCtrl(game.transform);
            Wire(game);
            game.endBuggonObj.AddComponent<Button>().onClick.AddListener(game.EndGame);
            var voice = PassageGameFrame.Speech(game);
            voice.recordButton.GetComponent<Button>().onClick.AddListener(game.OnRecordButtonClicked);
            voice.stopButton.GetComponent<Button>().onClick.AddListener(voice.onStopButtonClicked);
            voice.modelButton.GetComponent<Button>().onClick.AddListener(game.OnModelButtonClicked);
            voice.modelStopButton.GetComponent<Button>().onClick.AddListener(game.OnModelButtonClicked);
            voice.replayButton.GetComponent<Button>().onClick.AddListener(game.OnReplayButtonClicked);
            PassageGameFrame.Wake(game);
        }
    }

    /// <summary>The scene BasicSent holds ParagraphSpeaking (the passage's speaking game of the TKP courses).</summary>
    public static class BasicSentScene
    {
        public const string Name = "BasicSent";

        public static void Build() => ParagraphSpeakingScene.Build();
    }

    /// <summary>The score panels with stars that the speaking games share.</summary>
    public static class Stars
    {
        public static SpeakingScore_StarsCtrl Row(string name, Transform parent)
        {
            var row = Add<SpeakingScore_StarsCtrl>(name, parent);
            for (int i = 0; i < 5; i++) row.starObjs.Add(Go("Star" + i, row.transform));
            return row;
        }

        public static ParagraphScoreCtrl ScoreCtrl(Transform parent)
        {
            var score = Add<ParagraphScoreCtrl>("ParagraphScoreCtrl", parent, false);
            score.scoreImage = Add<Image>("ScoreImage", score.transform);
            Add<Text>("ScoreLevel", score.scoreImage.transform);
            score.fluencyStarsCtrl = Row("FluencyStars", score.transform);
            score.accuracyStarsCtrl = Row("AccuracyStars", score.transform);
            score.integrityStarsCtrl = Row("IntegrityStars", score.transform);
            return score;
        }
    }
}
