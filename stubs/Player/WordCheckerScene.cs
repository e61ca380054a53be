// Part of the player, the stand-in for Unity's part of running the app: the scene "WordChecker", the word test. It
// holds WordCheckerCtrl (the questions' sections and templates, one WordCheckerQuestionCtrl each, the submit and final
// buttons, the score, upload and pause panels), BookGameCatalogueCtrl (the catalogue: a section per question type with
// its button template), and the CoreEngine with its VoiceModule, the speech engine and the AudioController that the
// test's code finds.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class WordCheckerScene
    {
        public const string Name = "WordChecker";

        /// <summary>An option template of a choice question: its letter and marks under "index/Image", its text, its tick.</summary>
        static Transform Option(Transform parent)
        {
            var option = Add<Button>("optionPrefab", parent).transform;
            option.gameObject.AddComponent<Image>();
            var mark = Go("Image", Go("index", option).transform).transform;
            Add<Text>("Text", mark);
            Go("green", mark, false);
            Go("red", mark, false);
            Add<Text>("question", option);
            Go("Image", option, false);
            return option;
        }

        /// <summary>A question template: the question's parts (Wire), its options' template and its selection mark.</summary>
        static Transform Question(string name, Transform parent)
        {
            var question = Add<WordCheckerQuestionCtrl>(name, parent);
            question.optionPrefab = Option(Go("Options", question.transform).transform);
            Wire(question);
            Go("selectImage", question.transform, false);
            question.audioButton.gameObject.AddComponent<Image>();
            var scroll = Add<ScrollRect>("Scroll", question.scorePanel.transform);
            question.content.transform.SetParent(Go("Viewport", scroll.transform).transform, false);
            question.content.AddComponent<ContentSizeFitter>();
            question.scorePanel.SetActive(false);
            Add<TextMeshProUGUI>("Text", question.scoreImage.transform);
            question.iPAPanel.SetActive(false);
            // The record, stop and replay buttons of a question to say (the voice module takes them over while it
            // records): the stop and replay buttons stand on their timer pies.
            foreach (var button in new[] { question.stopButton, question.replayButton })
                button.transform.SetParent(Add<CP.ProChart.PieChart>(button.name + "Pie", question.transform).transform, false);
            question.recordButton.AddComponent<Button>().onClick.AddPersistentListener(question, nameof(question.onRecordButtonClicked));
            question.stopButton.AddComponent<Button>().onClick.AddPersistentListener(question, nameof(question.onStopButtonClicked));
            question.replayButton.AddComponent<Button>().onClick.AddPersistentListener(question, nameof(question.OnReplayButtonClicked));
            question.stopButton.SetActive(false);
            return question.transform;
        }

        public static void Build()
        {
            GameScenes.RegisterPrefabs();
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var scene = Go("Scene", canvas.transform, false);
            var core = Add<CoreEngine>("CoreEngine", scene.transform);
            // The recorder and the sounds: the object the voice module finds by the game controller's name.
            var sound = Go(Constants.objGameController, scene.transform);
            sound.AddComponent<AudioSource>();
            sound.AddComponent<AudioController>();

            // The catalogue: each type's button template stands in a row of a section of the catalogue's list.
            var catalogue = Add<BookGameCatalogueCtrl>("BookGameCatalogue", scene.transform);
            var list = Go("List", catalogue.transform);
            for (int i = 1; i <= 8; i++)
            {
                var row = Go("Row", Go("Type" + i, list.transform).transform);
                var button = Add<Image>("typeQuestionPrefab" + i, row.transform).transform;
                var mark = Go("Image", button);
                Add<TextMeshProUGUI>("index", mark.transform);
                foreach (var state in new[] { "green", "red", "select" }) Go(state, mark.transform, false);
                Set(catalogue, "typeQuestionPrefab" + i, button);
            }

            var checker = Add<WordCheckerCtrl>("WordChecker", scene.transform);
            var questions = Go("Questions", checker.transform);
            foreach (var title in new[] { "wordToChiTitleTF", "wordToEngTitleTF", "audioToWordTitleTF", "audioToSentenceText",
                "speakingWordText", "speakingSentenceText", "explainText" })
                Set(checker, title, Go(title, questions.transform).transform);
            foreach (var template in new[] { "selectQuestionRrefab", "writeWordQuestionPrefab", "SentenceQuestion", "speakingQuestion", "explainQuestion" })
                Set(checker, template, Question(template, questions.transform));
            Wire(checker);
            Add<TextMeshProUGUI>("Text", checker.scorePanel);
            checker.scorePanel.gameObject.SetActive(false);
            checker.finalButton.SetActive(false);
            var upload = Go("Image", checker.updataPanel);
            foreach (var state in new[] { "ing", "sucess", "fail" }) Go(state, upload.transform, false);
            checker.updataPanel.gameObject.SetActive(false);
            Add<Text>("Text", checker.pausePanel);
            checker.pausePanel.gameObject.SetActive(false);
            scene.SetActive(true);
            SpeakingParts.Build(core);
        }
    }
}
