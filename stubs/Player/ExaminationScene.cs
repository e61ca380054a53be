// Part of the player, the stand-in for Unity's part of running the app: builds the scene ExaminationScene (an
// examination paper: ExaminationCtrl with the topics it makes from the question prefabs, the catalogue, the buttons, the
// time, the upload state, the score panes, the image panel) from the project's classes, and registers the question
// prefabs ExaminationCtrl loads by typeid. Scenes are not written: this is the least the code needs.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class ExaminationScene
    {
        public const string Name = "ExaminationScene";

        /// <summary>
        /// A question prefab of a typeid: the topic view with its question item (the template a topic of several
        /// questions clones), the item built by the filling; the listen buttons and options their classes hold.
        /// </summary>
        static void Register<TTopic, TItem>(string typeid, Action<TItem> fill = null, bool listens = true, Action<TTopic> shape = null) where TTopic : ExaminationTopicBase where TItem : ExaminationChoiseProblemBase =>
            Resources.RegisterPrefab(Constants.ExaminationTypePrefabPath + typeid, () =>
            {
                var go = new GameObject(typeid, typeof(RectTransform));
                var topic = go.AddComponent<TTopic>();
                var item = Add<TItem>("Item", Go("Items", go.transform).transform);
                item.questionTextPro = ExamScene.InParent<TextMeshProUGUI>("questionTextPro", item.transform);
                item.titleImage = ExamScene.InParent<Image>("titleImage", item.transform);
                fill?.Invoke(item);
                Parts(item, item, listens);
                Wire(item);
                Buttons(item);
                Parts(topic, item, listens);
                Wire(topic);
                Buttons(topic);
                shape?.Invoke(topic);
                return go;
            });

        /// <summary>The parts of a view that are the project's own classes: its listen buttons, option lists and question item.</summary>
        static void Parts(Component view, ExaminationChoiseProblemBase item, bool listens)
        {
            for (var t = view.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(view) != null) continue;
                    if (f.FieldType == typeof(ExaminationListenButtonCtrl) && listens)
                    {
                        var listen = Add<ExaminationListenButtonCtrl>(f.Name, view.transform);
                        Wire(listen);
                        f.SetValue(view, listen);
                    }
                    else if (f.FieldType == typeof(ExaminationChoiseProblemBase)) f.SetValue(view, item);
                    else if (f.Name == "textOptionsObj") f.SetValue(view, ExamScene.TextOptions(view.transform));
                    else if (f.Name == "imageOptionObj") f.SetValue(view, ExamScene.ImageOptions(view.transform));
                }
        }

        /// <summary>The buttons a view holds as objects (record, stop, replay): a button each, under its pie timer.</summary>
        static void Buttons(Component view)
        {
            foreach (var f in view.GetType().GetFields())
                if (f.FieldType == typeof(GameObject) && f.Name.EndsWith("Button") && f.GetValue(view) is GameObject button && button.GetComponent<Button>() == null)
                {
                    button.AddComponent<Image>();
                    button.AddComponent<Button>();
                    button.transform.SetParent(Add<CP.ProChart.PieChart>(f.Name + "Pie", view.transform).transform, false);
                }
        }

        static void FillBlank(ExaminationSelectFillBlankFillBlankCtrl item) =>
            item.inputField = (InputField)Make(typeof(InputField), "inputField", Go("inputFieldParent", item.transform).transform);

        public static void RegisterPrefabs()
        {
            ExamScene.RegisterPrefabs();
            foreach (var typeid in new[] { "MC-SingleMC", "ListenQ-ComMC" }) Register<ExaminationSelectListenQComMCTopic, ExaminationSelectListenQComMCCtrl>(typeid);
            Register<ExaminationSelectListenQComMCTopic, ExaminationSelectFillBlankFillBlankCtrl>("FillBlank-FillBlank", FillBlank);
            foreach (var typeid in new[] { "TransQ-ChToEn", "TransQ-EnToCh" }) Register<ExaminationSelectListenQComMCTopic, ExaminationTransQCtrl>(typeid);
            foreach (var typeid in new[] { "ListenQ-TF", "TF-FillBlank" }) Register<ExaminationSelectListenQComMCTopic, ExaminationTFTFCtrl>(typeid);
            // The word written as heard: a translation's box, its audio played as the box is selected, and no question text
            // (its title is the word).
            Register<ExaminationSelectListenQComMCTopic, ExaminationTransQCtrl>("listenWrite", shape: topic =>
            {
                var item = topic.examinationChoiseProblemBase;
                UnityEngine.Object.DestroyImmediate(item.questionTextPro.transform.parent.gameObject);
                item.questionTextPro = null;
            });
            Register<ExaminationSelectListenQEssayMCTopic, ExaminationSelectListenQComMCCtrl>("ListenQ-EssayMC");
            Register<ExaminationSelectListenQEssayMCTopic, ExaminationSelectSpeakSingleMCCtrl>("Speak-SingleMC");
            Register<ExaminationReadCQSingleMCTopic, ExaminationSelectListenQComMCCtrl>("ReadCQ-SingleMC");
            Register<ExaminationReadCQSingleMCTopic, ExaminationClozeCtrl>("Cloze-SingleMC");
            foreach (var typeid in new[] { "ReadCQ-MB", "Cloze-MB", "ReadCQ-ReadingExpression" }) Register<ExaminationReadCQSingleMCTopic, ExaminationReadCQMBCtrl>(typeid);
            foreach (var typeid in new[] { "ReadCQ-OptionMB", "Cloze-OptionMB", "FillBlank-OptionMB", "MC-OptionMB" }) Register<ExaminationReadCQSingleMCTopic, ExaminationReadCQOptionMBCtrl>(typeid);
            Register<ExaminationReadCQSingleMCTopic, ExaminationReadCQTFCtrl>("ReadCQ-TF");
            foreach (var typeid in new[] { "ListenQ-OptionMB2T", "ListenQ-EssayMB", "ListenQ-OptionMB", "ListenQ-MB", "ListenQ-Sort", "FillBlank-OptionAndMB" })
                Register<ExaminationListenQOptionMBTopic, ExaminationListenQOptionMBCtrl>(typeid);
            foreach (var typeid in new[] { "Writing-ReadWrite", "Writing-SummaryWriting", "Writing-ReadingExpression", "Writing-PracticalWriting" })
                // The writing box's change calls its topic's callback (the prefab's event).
                Register<ExaminationWritingPracticalWritingTopic, ExaminationWritingPracticalWritingCtrl>(typeid,
                    shape: topic => topic.inputField.onValueChanged.AddPersistentListener(topic, nameof(topic.onInputFieldValueChanged)));
            foreach (var typeid in new[] { "CorrectWQ-EssayCorrection", "CorrectWQ-SentenceCorrection" }) Register<ExaminationCorrectWQTopic, ExaminationCorrectWQCtrl>(typeid,
                item => item.questionTextPro.gameObject.AddComponent<TMPro.Examples.TMP_TextSelector_B>());
            // The word choices have no audio: no listen button.
            foreach (var typeid in new[] { "Word-ChToEn", "Word-EnToCh" }) Register<ExaminationWordTopic, ExaminationSelectListenQComMCCtrl>(typeid, listens: false);
            Register<ExaminationWordTopic, ExaminationWordListenQCtrl>("Word-ListenQ");
            // The read-aloud topics: a passage, a word, a sentence, each recorded as such.
            foreach (var (typeid, record) in new[] { ("Speak-PassageReading", AILayer.AiEngine.RecordType.PARAGRAPH), ("speakWord", AILayer.AiEngine.RecordType.WORD), ("speakSentence", AILayer.AiEngine.RecordType.SENTENCE) })
                Register<ExaminationSpeakPassageReadingTopic, ExaminationChoiseProblemBase>(typeid, shape: topic => topic.recordType = record);
            Register<ExaminationSpeakTopicExpressionTopic, ExaminationChoiseProblemBase>("Speak-TopicExpression");
        }

        public static void Build()
        {
            RegisterPrefabs();
            var scene = Go("Scene", Root(), false);
            var at = scene.transform;
            Add<UnityEngine.EventSystems.EventSystem>("EventSystem", at);
            ExamScene.Speech(at);

            var exam = Add<ExaminationCtrl>("ExaminationCtrl", at);
            exam.timeText = ExamScene.InParent<TextMeshProUGUI>("timeText", at);
            exam.tipCtrl = Add<ExamPanelTipCtrl>("TipPanel", at);
            Wire(exam.tipCtrl);
            exam.uploadDataCtrl = Add<ExamUploadDataCtrl>("UploadData", at);
            Wire(exam.uploadDataCtrl);
            exam.answerPanelCtrl = Add<ExamAnswerPanelCtrl>("AnswerPanel", at);
            Wire(exam.answerPanelCtrl);
            exam.wordScoreCtrl = Add<ExaminationWordScoreCtrl>("WordScore", at, false);
            exam.wordScoreCtrl.wordText = Add<TextMeshProUGUI>("wordText", Go("Words", exam.wordScoreCtrl.transform).transform);
            Wire(exam.wordScoreCtrl);
            exam.basicBookScoreCtrl = Add<ExaminationBasicBookScoreCtrl>("BasicBookScore", at, false);
            Wire(exam.basicBookScoreCtrl);
            // The rows of the key-points score (a row per word or grammar point, and the totals): type, right, all, rate.
            foreach (var row in new[] { exam.basicBookScoreCtrl.wordObj, exam.basicBookScoreCtrl.wordObj2, exam.basicBookScoreCtrl.allTeXtObj1, exam.basicBookScoreCtrl.allTextObj2 })
                for (int i = 0; i < 4; i++) Add<TextMeshProUGUI>("Text" + i, row.transform);
            exam.imagePanel = Add<ExaminationImagePanel>("ImagePanel", at, false);
            Wire(exam.imagePanel);
            var scroll = Add<ScrollViewNevigation>("Scroll", at);
            scroll.viewport = Go("Viewport", scroll.transform).GetComponent<RectTransform>();
            scroll.content = Go("Content", scroll.viewport).GetComponent<RectTransform>();
            exam.problem = Go("Problem", scroll.content).transform;
            Wire(exam);

            ExamScene.Catalogue(at);
            var buttons = Add<ExamSceneButtonCtrl>("Buttons", at);
            Wire(buttons);
            foreach (var f in typeof(ExamSceneButtonCtrl).GetFields())
                if (f.GetValue(buttons) is GameObject button) { button.AddComponent<Image>(); button.AddComponent<Button>(); }
            Wire(Add<ExamInfoCtrl>("ExamInfo", at));
            var sound = Add<ExamSoundCtrl>("ExamSound", at);
            sound.scheduleImage = ExamScene.InParent<Image>("scheduleImage", sound.transform);
            Wire(sound);
            scene.SetActive(true);
        }
    }
}
