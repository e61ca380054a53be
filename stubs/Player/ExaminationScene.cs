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

        /// <summary>A question prefab of a typeid: the topic view with its question item, the item built by the filling.</summary>
        static void Register<TTopic, TItem>(string typeid, Action<TItem> fill) where TTopic : ExaminationTopicBase where TItem : ExaminationChoiseProblemBase =>
            Resources.RegisterPrefab(Constants.ExaminationTypePrefabPath + typeid, () =>
            {
                var go = new GameObject(typeid, typeof(RectTransform));
                var topic = go.AddComponent<TTopic>();
                var item = Add<TItem>("Item", go.transform);
                item.questionTextPro = ExamScene.InParent<TextMeshProUGUI>("questionTextPro", item.transform);
                item.titleImage = ExamScene.InParent<Image>("titleImage", item.transform);
                fill(item);
                Wire(item);
                SceneParts.Set(topic, "examinationChoiseProblemBase", item);
                Wire(topic);
                return go;
            });

        static void Choice(ExaminationSelectListenQComMCCtrl item)
        {
            item.textOptionsObj = ExamScene.TextOptions(item.transform);
            item.imageOptionObj = ExamScene.ImageOptions(item.transform);
            item.examinationListenButtonCtrl = Add<ExaminationListenButtonCtrl>("ListenButton", item.transform);
            Wire(item.examinationListenButtonCtrl);
        }

        static void FillBlank(ExaminationSelectFillBlankFillBlankCtrl item) =>
            item.inputField = (InputField)Make(typeof(InputField), "inputField", Go("inputFieldParent", item.transform).transform);

        public static void RegisterPrefabs()
        {
            ExamScene.RegisterPrefabs();
            Register<ExaminationSelectListenQComMCTopic, ExaminationSelectListenQComMCCtrl>("MC-SingleMC", Choice);
            Register<ExaminationSelectListenQComMCTopic, ExaminationSelectListenQComMCCtrl>("ListenQ-ComMC", Choice);
            Register<ExaminationSelectListenQComMCTopic, ExaminationSelectFillBlankFillBlankCtrl>("FillBlank-FillBlank", FillBlank);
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
            Wire(exam.wordScoreCtrl);
            exam.basicBookScoreCtrl = Add<ExaminationBasicBookScoreCtrl>("BasicBookScore", at, false);
            Wire(exam.basicBookScoreCtrl);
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
