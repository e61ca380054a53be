// Part of the player, the stand-in for Unity's part of running the app: the scenes of the grammar course, each a
// camera, a canvas and the game controller ("GameController", which the top bar wires to) holding the scene's class
// with the panels its code shows, in their plainest form:
//   Grammar           Grammar: the lesson's pages (video, choice, fill-in, correction, spoken with the CoreEngine's
//                     VoiceModule) and their buttons
//   Exercise_Grammar  Exercise_Grammar: the timed exercise and its score panel (ScorePanel_GrammarChoiseProblem)
//   Explain           Explain: a unit's explain lesson (videos and branching questions)
//   Exercise_Explain  Exercise_Explain: the unit's timed quiz and its score panel (ScorePanel_ChoiseProblem)
// The top bars (Prefabs/GameTopBar, Prefabs/GameTopBarTwo) are the prefabs these classes load.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using static Player.SceneParts;
using VoiceModule = AILayer.VoiceModule;

namespace Player
{
    public static class GrammarSceneParts
    {
        /// <summary>The top bars the game classes load; the gold text sits on a child, which they hide.</summary>
        public static void RegisterTopBars()
        {
            foreach (var name in new[] { "GameTopBar", "GameTopBarTwo" })
                Resources.RegisterPrefab(Constants.pathPrefabRes + name, () =>
                {
                    var go = new GameObject(name, typeof(RectTransform));
                    var bar = go.AddComponent<GameTopBarCtrl>();
                    bar.goldText = Add<TextMeshProUGUI>("GoldText", Go("Gold", go.transform).transform);
                    Wire(bar);
                    // The like and dislike icons show when the video's votes have come.
                    foreach (var icon in new[] { bar.praiseImage, bar.isPraiseImage, bar.trampleImage, bar.isTrampleImage }) icon.SetActive(false);
                    return go;
                });
        }

        /// <summary>
        /// The scene's camera and canvas, its CoreEngine (dialogs, speech results) and the controller of the given class
        /// on "GameController" under a root that is switched on by Show, when all is in place.
        /// </summary>
        public static T Controller<T>(out GameObject root) where T : Component
        {
            RegisterTopBars();
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            root = Go("Scene", canvas.transform, false);
            // The speech results come to the CoreEngine beside the game class, which it calls back.
            var controller = Add<CoreEngine>(Constants.objGameController, root.transform).gameObject;
            controller.AddComponent<AudioSource>();
            var game = controller.AddComponent<T>();
            // Unity's serializer gives the game's serialized element (a [Serializable] class) an instance of its own.
            if (game is GameModule module) module.element = new ElementData();
            return game;
        }

        /// <summary>An option's text as the panels find it: Row/Button (with its image)/Text.</summary>
        public static TextMeshProUGUI OptionText(string name, Transform parent)
        {
            var row = Go(name + "Row", parent);
            var button = Add<Button>(name, row.transform);
            button.gameObject.AddComponent<Image>();
            return Add<TextMeshProUGUI>("Text", button.transform);
        }

        /// <summary>
        /// A choice question's text (topicOne/topicTwo) and its options (Options_Explain): the layout of fewer than four
        /// options (One) has no D.
        /// </summary>
        public static (GameObject topic, Options_Explain options) Topic(string name, Transform parent)
        {
            var topic = Go("Topic" + name, parent);
            Add<TextMeshProUGUI>("Text", topic.transform);
            var options = Add<Options_Explain>("Options" + name, parent);
            options.A = OptionText("A", options.transform);
            options.B = OptionText("B", options.transform);
            options.C = OptionText("C", options.transform);
            if (name == "Two") options.D = OptionText("D", options.transform);
            return (topic, options);
        }

        /// <summary>The video player of a lesson, with its time text, seek slider (VideoSlider) and play/pause buttons.</summary>
        public static VideoTimeTest Video(Transform parent, Explain explain, Grammar grammar)
        {
            var go = Go("Video", parent);
            go.AddComponent<VideoPlayer>();
            go.AddComponent<RawImage>();
            go.AddComponent<AudioSource>();
            var video = go.AddComponent<VideoTimeTest>();
            video.explain = explain;
            video.grammar = grammar;
            Wire(video);
            video.videoTimeSlider.gameObject.AddComponent<VideoSlider>().audioTimeTest = video;
            return video;
        }

        /// <summary>The four answer buttons of an exercise (each on a row of its own), and their images.</summary>
        public static Button[] AnswerButtons(Transform parent)
        {
            return new[] { "A", "B", "C", "D" }.Select(n => (Button)Make(typeof(Button), n, Go(n + "Row", parent).transform)).ToArray();
        }

        /// <summary>A template input field (hidden) for the blanks, with what the panels read from it.</summary>
        public static TMP_InputField Blank(Transform parent, GameModule game)
        {
            var field = (TMP_InputField)Make(typeof(TMP_InputField), "InputField", parent);
            field.gameObject.AddComponent<Image>();
            field.gameObject.AddComponent<UIUtility>().gameModule = game;
            return field;
        }

        /// <summary>A text under a parent of its own, for the panels that rebuild the parent's layout.</summary>
        public static TextMeshProUGUI Framed(string name, Transform parent) => Add<TextMeshProUGUI>(name, Go(name + "Frame", parent).transform);
    }

    public static class GrammarScene
    {
        public const string Name = "Grammar";

        public static void Build()
        {
            var grammar = GrammarSceneParts.Controller<Grammar>(out var root);
            var at = root.transform;
            grammar.videoTimeTest = GrammarSceneParts.Video(at, null, grammar);

            var topic = Add<TopicPanel_Grammar>("TopicPanel", at, false);
            (topic.topicOne, topic.optionsOne) = GrammarSceneParts.Topic("One", topic.transform);
            (topic.topicTwo, topic.optionsTwo) = GrammarSceneParts.Topic("Two", topic.transform);
            grammar.topicPanel = topic;

            var filling = Add<FillingPanel_Grammar>("FillingPanel", at, false);
            filling.titltText = GrammarSceneParts.Framed("TitltText", filling.transform);
            filling.inputField = GrammarSceneParts.Blank(Go("Inputs", filling.transform).transform, grammar);
            filling.inputField.gameObject.SetActive(false);
            Wire(filling);
            grammar.fillingPanel = filling;

            var alter = Add<AlterPanel_Grammar>("AlterPanel", at, false);
            alter.titltText = Add<TextMeshProUGUI>("TitltText", alter.transform);
            alter.titltText.gameObject.AddComponent<TMPro.Examples.TMP_TextSelector_B>();
            Wire(alter);
            grammar.alterPanel = alter;

            var sf = Add<SFPanel_Grammar>("SFPanel", at, false);
            // The record and stop buttons under their pie timer; the SingsoundEngine records and sends to the speech cloud.
            var pie = Add<CP.ProChart.PieChart>("RecordPie", sf.transform);
            sf.recordButton = Add<Button>("recordButton", pie.transform).gameObject;
            sf.stopButton = Add<Button>("stopButton", pie.transform, false).gameObject;
            Add<SingsoundEngine>("SingsoundEngine", at);
            Wire(sf);
            grammar.sfPanel = sf;
            Resources.RegisterPrefab(Constants.pathPrefabRes + "WaitCover", () => new GameObject("WaitCover", typeof(RectTransform)));
            var voice = grammar.GetComponent<CoreEngine>().voiceModule = Add<VoiceModule>("VoiceModule", sf.transform);
            // The record button records the page's sentence; the stop button ends the recording before its time is up.
            sf.recordButton.GetComponent<Button>().onClick.AddListener(sf.onRecordButtonClicked);
            sf.stopButton.GetComponent<Button>().onClick.AddListener(voice.onStopButtonClicked);

            grammar.analysisPanel = Go("AnalysisPanel", at, false);
            Add<TextMeshProUGUI>("Text", grammar.analysisPanel.transform);
            Wire(grammar);
            root.SetActive(true);
        }
    }

    public static class ExerciseGrammarScene
    {
        public const string Name = "Exercise_Grammar";

        public static void Build()
        {
            var exercise = GrammarSceneParts.Controller<Exercise_Grammar>(out var root);
            var at = root.transform;

            var choice = Add<ExercisePanel_Grammar>("ExercisePanel", at, false);
            var buttons = GrammarSceneParts.AnswerButtons(choice.transform);
            (choice.A, choice.B, choice.C, choice.D) = (buttons[0], buttons[1], buttons[2], buttons[3]);
            choice.butonList = buttons.Select(b => b.GetComponent<Image>()).ToArray();
            Wire(choice);
            exercise.exercisePanel = choice;

            var filling = Add<FillingPanel_GrammarExercise>("FillingPanel", at, false);
            var item = Go("InputItem", Go("Inputs", filling.transform).transform, false);
            filling.inputField = GrammarSceneParts.Blank(item.transform, exercise);
            Wire(filling);
            exercise.fillingPanel = filling;

            var alter = Add<AlterPanel_GrammarExercise>("AlterPanel", at, false);
            alter.titltText = Add<TextMeshProUGUI>("TitltText", alter.transform);
            alter.titltText.gameObject.AddComponent<TMPro.Examples.TMP_TextSelector_B>();
            alter.inputField = (TMP_InputField)Make(typeof(TMP_InputField), "InputField", Go("InputBox", alter.transform).transform);
            Wire(alter);
            exercise.alterPanel = alter;

            var score = Add<ScorePanel_GrammarChoiseProblem>("ScorePanel", at, false);
            var content = Go("Content", score.transform).transform;
            var choiceItem = Add<ScoreItem_Exercise>("ScoreItem", content, false);
            choiceItem.topText = GrammarSceneParts.Framed("TopText", choiceItem.transform);
            choiceItem.A = GrammarSceneParts.OptionText("A", choiceItem.transform);
            choiceItem.B = GrammarSceneParts.OptionText("B", choiceItem.transform);
            choiceItem.C = GrammarSceneParts.OptionText("C", choiceItem.transform);
            choiceItem.D = GrammarSceneParts.OptionText("D", choiceItem.transform);
            Wire(choiceItem);
            choiceItem.analysisImage.SetActive(false);
            score.scoreItem = choiceItem;
            var fillItem = Add<ScoreItem_FiLLing>("ScoreItemFilling", content, false);
            fillItem.A = Go("Answer", Go("Answers", fillItem.transform).transform, false);
            Add<TextMeshProUGUI>("Text", fillItem.A.transform);
            Add<Image>("BGImage", fillItem.A.transform);
            Wire(fillItem);
            fillItem.rightText.gameObject.SetActive(false);
            fillItem.analysisImage.SetActive(false);
            score.scoreItem_fill = fillItem;
            Wire(score);
            exercise.scorePanel = score;

            Wire(exercise);
            root.SetActive(true);
        }
    }

    public static class ExplainScene
    {
        public const string Name = "Explain";

        public static void Build()
        {
            var explain = GrammarSceneParts.Controller<Explain>(out var root);
            var at = root.transform;
            explain.videoTimeTest = GrammarSceneParts.Video(at, explain, null);
            var topic = Add<TopicPanel_Explain>("TopicPanel", at, false);
            (topic.topicOne, topic.optionsOne) = GrammarSceneParts.Topic("One", topic.transform);
            (topic.topicTwo, topic.optionsTwo) = GrammarSceneParts.Topic("Two", topic.transform);
            explain.topicPanel = topic;
            root.SetActive(true);
        }
    }

    public static class ExerciseExplainScene
    {
        public const string Name = "Exercise_Explain";

        public static void Build()
        {
            var exercise = GrammarSceneParts.Controller<Exercise_Explain>(out var root);
            var at = root.transform;

            var choice = Add<ExercisePanel_Explain>("ExercisePanel", at);
            var buttons = GrammarSceneParts.AnswerButtons(choice.transform);
            (choice.A, choice.B, choice.C, choice.D) = (buttons[0], buttons[1], buttons[2], buttons[3]);
            choice.butonList = buttons.Select(b => b.GetComponent<Image>()).ToArray();
            Wire(choice);
            exercise.exercisePanel = choice;

            var score = Add<ScorePanel_ChoiseProblem>("ScorePanel", at, false);
            var item = Add<ScoreItem_ChoiseProblem>("ScoreItem", Go("Content", score.transform).transform, false);
            item.topText = GrammarSceneParts.Framed("TopText", item.transform);
            item.A = GrammarSceneParts.OptionText("A", item.transform);
            item.B = GrammarSceneParts.OptionText("B", item.transform);
            item.C = GrammarSceneParts.OptionText("C", item.transform);
            item.D = GrammarSceneParts.OptionText("D", item.transform);
            Wire(item);
            score.scoreItem = item;
            Wire(score);
            exercise.scorePanel = score;

            Wire(exercise);
            root.SetActive(true);
        }
    }
}
