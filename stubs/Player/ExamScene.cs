// Part of the player, the stand-in for Unity's part of running the app: builds the scene ExamScene (a mock exam: the
// exam control, the catalogue, the buttons, the time and progress, the sound and record countdown, the upload state,
// the answer panel) from the project's classes, and registers the question prefabs ExamNormalCtrl loads by question
// type. Scenes are not written: this is the least the code needs.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class ExamScene
    {
        public const string Name = "ExamScene";

        /// <summary>A component on a child that stands in a parent of its own (its code shows and hides the parent).</summary>
        public static T InParent<T>(string name, Transform parent) where T : Component => Add<T>(name, Go(name + "Parent", parent).transform);

        /// <summary>What every question view of ExamProblemBase uses: the listen button, the passage and its image, the notes.</summary>
        public static T ProblemView<T>(Transform parent) where T : ExamProblemBase
        {
            var problem = Add<T>("Problem", parent);
            problem.listenButtonCtrl = Add<ExamListenButtonCtrl>("ListenButton", problem.transform);
            Wire(problem.listenButtonCtrl);
            problem.paragraphText = InParent<TextMeshProUGUI>("paragraphText", problem.transform);
            problem.paragraphImagePrefab = InParent<Image>("paragraphImagePrefab", problem.transform).gameObject;
            problem.choiseProblemContentRect = Go("Choises", problem.transform).GetComponent<RectTransform>();
            return problem;
        }

        /// <summary>The question item every ExamChoiseProblemBase view uses: its number, question, image and notes.</summary>
        public static T ItemView<T>(ExamProblemBase problem, Action<T> fill = null) where T : ExamChoiseProblemBase
        {
            var item = Add<T>("ChoiseProblem", problem.choiseProblemContentRect, false);
            item.titleImage = InParent<Image>("titleImage", item.transform);
            item.problemCtrl = problem;
            fill?.Invoke(item);
            Wire(item);
            problem.choiseProblemPrefab = item.gameObject;
            return item;
        }

        /// <summary>A question prefab: the type view holding its problem view, built by the given filling.</summary>
        public static void Register<TType, TProblem>(string path, Action<TProblem> fill) where TType : ExamTitleTypeBase where TProblem : ExamProblemBase =>
            Resources.RegisterPrefab(path, () =>
            {
                var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(RectTransform));
                var view = go.AddComponent<TType>();
                view.contentRect = Go("Content", go.transform).GetComponent<RectTransform>();
                view.problemCtrl = ProblemView<TProblem>(view.contentRect);
                fill((TProblem)view.problemCtrl);
                Wire(view.problemCtrl);
                Wire(view);
                return go;
            });

        /// <summary>The options of a choice question: toggles of one group, each with its letter and text.</summary>
        public static GameObject TextOptions(Transform parent)
        {
            var options = Add<ExamSelectOptionsCtrl>("textOptionsObj", parent);
            var group = options.gameObject.AddComponent<ToggleGroup>();
            var option = Add<ExamSelectTextOptionCtrl>("Option", options.transform, false);
            option.gameObject.AddComponent<Image>();
            option.gameObject.AddComponent<Toggle>().group = group;
            Wire(option);
            options.optionPrefab = option.transform;
            return options.gameObject;
        }

        public static GameObject ImageOptions(Transform parent)
        {
            var options = Add<ExamSelectOptionsCtrl>("imageOptionObj", parent, false);
            var group = options.gameObject.AddComponent<ToggleGroup>();
            var option = Add<ExamSelectImageOptionCtrl>("Option", options.transform, false);
            option.gameObject.AddComponent<Image>();
            option.gameObject.AddComponent<Toggle>().group = group;
            Wire(option);
            options.optionPrefab = option.transform;
            return options.gameObject;
        }

        static void Select(ExamProblemBase problem)
        {
            ItemView<ExamSelectChoiseProblemCtrl>(problem, item =>
            {
                item.textOptionsObj = TextOptions(item.transform);
                item.imageOptionObj = ImageOptions(item.transform);
            });
        }

        static void Completion(ExamParagraphCompletiongTypeProblemCtrl problem)
        {
            problem.sentenceOptionPrefab = InParent<Text>("sentenceOptionPrefab", problem.transform).transform;
            problem.wordOptionPrefab = InParent<Text>("wordOptionPrefab", problem.transform).transform;
            var image = Go("imageOptionPrefab", Go("imageOptionPrefabParent", problem.transform).transform);
            Add<Text>("Text", image.transform);
            Add<Image>("Image", image.transform);
            problem.imageOptionPrefab = image.transform;
            var item = ItemView<ExamInputOptionCtrl>(problem);
            item.gameObject.AddComponent<Image>();
            item.inputField.gameObject.AddComponent<Image>();
        }

        static void Judge(ExamProblemBase problem) => ItemView<ExamJudgeOptionCtrl>(problem);

        static void Cloze(ExamProblemBase problem)
        {
            ItemView<ExamClozeTestTypeChoiseProblemCtrl>(problem, item =>
            {
                var toggle = Add<Toggle>("Toggle", Go("Toggles", item.transform).transform, false);
                Add<Text>("Label", toggle.transform);
                item.togglePrefab = toggle.transform;
            });
        }

        /// <summary>A spoken question: the problem's record area (the voice module is moved there) and its item with the score texts and play button.</summary>
        static void Spoken<TItem>(ExamSpokenProblemBase problem) where TItem : ExamSpokenChoiseProblemBase
        {
            problem.recordButtonArea = Go("recordButtonArea", problem.transform).transform;
            ItemView<TItem>(problem, item =>
            {
                item.playButton = Add<Button>("playButton", item.transform);
                item.playButton.gameObject.AddComponent<Image>();
                Go("Image", item.playButton.transform);
            });
        }

        /// <summary>
        /// Unity's Resources class has no way to register prefabs, and Resources.Load only reads
        /// assets saved under a Resources folder of the project. Here each path maps to a delegate
        /// that builds the prefab's objects in code, and several paths share one type view, one
        /// problem view and one filling.
        /// </summary>
        public static void RegisterPrefabs()
        {
            Register<ExamSelectTypeCtrl, ExamSelectTypeProblemCtrl>(Constants.ExamSelectTypePrefabPath, Select);
            Register<ExamSelectTypeCtrl, ExamSelectTypeProblemCtrl>(Constants.ExamParagraphSelectTypePath, Select);
            Register<ExamParagraphCompletionTypeCtrl, ExamParagraphCompletiongTypeProblemCtrl>(Constants.ExamParagraphCompletionPrefabPath, Completion);
            Register<ExamParagraphCompletionTypeCtrl, ExamParagraphCompletiongTypeProblemCtrl>(Constants.ExamSentenceCompletionTypePrefabPath, Completion);
            Register<ExamParagraphCompletionTypeCtrl, ExamParagraphCompletiongTypeProblemCtrl>(Constants.ExamShortAnswerTypePrefabPath, Completion);
            Register<ExamParagraphCompletionTypeCtrl, ExamParagraphCompletiongTypeProblemCtrl>(Constants.ExamParagraphShortAnswerTypePath, Completion);
            Register<ExamJudgeTypeCtrl, ExamJudgeTypeProblemCtrl>(Constants.ExamJudgeTypePrefabPath, Judge);
            Register<ExamJudgeTypeCtrl, ExamJudgeTypeProblemCtrl>(Constants.ExamParagraphJudgeTypePath, Judge);
            Register<ExamClozeTestTypeCtrl, ExamClozeTestProblemCtrl>(Constants.ExamClozeTestTypePrefabPath, Cloze);
            Register<ExamSpokenWordCtrl, ExamSpokenSentenceProblemCtrl>(Constants.ExamSpokenWordTypePath, Spoken<ExamSpokenSentenceChoiseProblemCtrl>);
            Register<ExamSpokenSentence, ExamSpokenSentenceProblemCtrl>(Constants.ExamSpokenSentenceTypePath, Spoken<ExamSpokenSentenceChoiseProblemCtrl>);
            Register<ExamSpokenParagraphCtrl, ExamSpokenParagraphProblemCtrl>(Constants.ExamSpokenParagraphTypePath, Spoken<ExamSpokenParagraphChoiseProblemCtrl>);
            Register<ExamSpokenShortAnswerCtrl, ExamSpokenShortAnswerProblemCtrl>(Constants.ExamSpokenShortAnswerTypePath, Spoken<ExamSpokenShortAnswerChoiseProblemCtrl>);
            Resources.RegisterPrefab(Constants.pathPrefabRes + "WaitCover", () =>
            {
                var go = new GameObject("WaitCover", typeof(RectTransform));
                Wire(go.AddComponent<WaitCoverCtrl>());
                return go;
            });
        }

        /// <summary>The catalogue: topic rows, each with its problem headings and the cells of its questions.</summary>
        public static CatalogueCtrl Catalogue(Transform parent)
        {
            var catalogue = Add<CatalogueCtrl>("Catalogue", Go("CataloguePanel", parent).transform);
            var list = Go("GameObject", catalogue.transform);
            var topic = Add<CatalogueTopicCtrl>("Topic", list.transform);
            var heading = Go("problemTextPrefab", topic.transform);
            Add<TextMeshProUGUI>("ProblemText", heading.transform);
            topic.problemTextPrefab = heading;
            var problem = Add<CatalogueProblemCtrl>("problemPrefab", topic.transform);
            var cell = Add<CatalogueChoiseProblemCtrl>("choiseProblemPrefab", problem.transform);
            cell.gameObject.AddComponent<Image>();
            cell.gameObject.AddComponent<Button>();
            cell.texts.Add(Add<TextMeshProUGUI>("Text", cell.transform));
            Wire(cell);
            problem.choiseProblemPrefab = cell.gameObject;
            topic.problemPrefab = problem.gameObject;
            Wire(topic);
            catalogue.topicPrefab = topic.gameObject;
            Wire(catalogue);
            return catalogue;
        }

        /// <summary>
        /// The objects of a scene's speech: the game controller's audio, CoreEngine with its voice module (AppMain's, in a
        /// record panel the spoken questions move to their record area) and speech engine.
        /// </summary>
        public static void Speech(Transform at)
        {
            var controller = Go(Constants.objGameController, at);
            controller.AddComponent<AudioSource>();
            controller.AddComponent<AudioController>();
            var core = Add<CoreEngine>("CoreEngine", at);
            core.gameObject.AddComponent<SingsoundEngine>();
            core.voiceModule = SpeechPages.VoiceModule(Go("RecordPanel", at).transform);
        }

        public static void Build()
        {
            RegisterPrefabs();
            var scene = Go("Scene", Root(), false);
            var at = scene.transform;
            Add<UnityEngine.EventSystems.EventSystem>("EventSystem", at);
            Speech(at);

            var exam = Add<ExamNormalCtrl>("ExamNormalCtrl", at);
            exam.timeText = InParent<TextMeshProUGUI>("timeText", at);
            exam.tipCtrl = Add<ExamPanelTipCtrl>("TipPanel", at);
            Wire(exam.tipCtrl);
            exam.uploadDataCtrl = Add<ExamUploadDataCtrl>("UploadData", at);
            Wire(exam.uploadDataCtrl);
            exam.answerPanelCtrl = Add<ExamAnswerPanelCtrl>("AnswerPanel", at);
            var row = Go("Answer", at, false);
            foreach (var n in new[] { "answerText", "analysisText", "explainText", "commentText" }) Add<Text>(n, row.transform);
            row.transform.SetParent(exam.answerPanelCtrl.transform, false);
            exam.answerPanelCtrl.prefab = row.transform;
            Wire(exam.answerPanelCtrl);
            Wire(exam);

            Catalogue(at);
            var buttons = Add<ExamSceneButtonCtrl>("Buttons", at);
            Wire(buttons);
            foreach (var f in typeof(ExamSceneButtonCtrl).GetFields())
                if (f.GetValue(buttons) is GameObject button) { button.AddComponent<Image>(); button.AddComponent<Button>(); }
            Wire(Add<ExamInfoCtrl>("ExamInfo", at));
            var sound = Add<ExamSoundCtrl>("ExamSound", at);
            sound.scheduleImage = InParent<Image>("scheduleImage", sound.transform);
            Wire(sound);
            scene.SetActive(true);
        }
    }
}
