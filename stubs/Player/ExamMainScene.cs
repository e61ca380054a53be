// Part of the player, the stand-in for Unity's part of running the app: builds the scene ExamMain (the mock-exam
// home: the pre-download of the papers, the real-paper panel with its paper choice, the simulation panel, the record
// report and the paper download) from the project's classes. Scenes are not written: this is the least the code needs.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class ExamMainScene
    {
        public const string Name = "ExamMain";

        /// <summary>A Dropdown with the caption text its code reads.</summary>
        public static void Captions(params Dropdown[] dropdowns)
        {
            foreach (var d in dropdowns) d.captionText = Add<Text>("Label", d.transform);
        }

        /// <summary>Gives each named button (or object) the child "Image" its code shows and hides.</summary>
        public static void Images(params Component[] holders)
        {
            foreach (var h in holders) Add<Image>("Image", h.transform);
        }

        /// <summary>The record list: sortable column buttons and the hidden row template with its cells.</summary>
        public static ExamRecordCtrl RecordList(Transform parent)
        {
            var list = Add<ExamRecordCtrl>("ExamRecord", parent);
            list.scrollRect = Add<ScrollRect>("ScrollView", list.transform);
            var content = Go("Content", list.scrollRect.transform);
            var row = Go("Item", content.transform, false);
            row.AddComponent<Image>();
            row.AddComponent<Toggle>();
            var item = row.AddComponent<ExamRecordItemCtrl>();
            // Each text stands in a cell beside the "Image" mark its code sets.
            foreach (var f in new[] { "examIDText", "typeText", "firstBeginTimeText", "firstUseTimeText", "firstScoreText", "nowBeginTimeText", "nowUseTimeText", "nowScoreText" })
            {
                var cell = Go(f + "Cell", row.transform);
                Add<Image>("Image", cell.transform);
                Set(item, f, f == "examIDText" ? Add<Text>(f, cell.transform) : (object)Add<TextMeshProUGUI>(f, cell.transform));
            }
            item.tipTransform = Go("Tip", content.transform, false).transform;
            list.itemPrefab = row.transform;
            Wire(list);
            Images(list.idButton, list.typeButton, list.firstBeginTimeButton, list.firstUseTimeButton, list.firstScoreButton,
                list.nowBeginTimeButton, list.nowUseTimeButton, list.nowScoreButton);
            return list;
        }

        /// <summary>A bar of a question type: its fill and the mark hidden when it is full, and the type's name.</summary>
        static GameObject Bar(string name, Transform parent, string text = null)
        {
            var bar = Go(name, parent);
            Add<Image>("ScheduleImage", bar.transform);
            Add<Image>("Image", bar.transform);
            if (text != null) Add<Text>("Text", bar.transform).text = text;
            return bar;
        }

        /// <summary>The practice degree: a bar per question type and, per type, the bars of its kinds.</summary>
        static void PracticeDegree(Transform parent)
        {
            var degree = Add<PracticeDegreeCtrl>("PracticeDegree", parent);
            foreach (var f in new[] { "listeningType", "selectType", "completionType", "translateType", "clozeTestType", "readingType", "correctionType", "spokenType" })
                Set(degree, f, Bar(f, degree.transform).transform);
            // The kinds of each type, as the papers name them ("听力-选择").
            var kinds = new[] { new[] { "选择", "判断" }, new[] { "单项选择" }, new[] { "短文填空" }, new[] { "翻译" }, new[] { "完形填空" },
                new[] { "回答问题" }, new[] { "改错" }, new[] { "朗读单词", "朗读句子", "朗读短文", "回答问题" } };
            degree.types = new GameObject[kinds.Length];
            for (int i = 0; i < kinds.Length; i++)
            {
                var type = Add<TypeCtrl>("Type" + i, degree.transform, false);
                type.practiceDegree = degree;
                type.types = kinds[i].Select(k => Bar(k, type.transform, k)).ToArray();
                degree.types[i] = type.gameObject;
            }
        }

        public static void Build()
        {
            var scene = Go("Scene", Root(), false);
            // GradeRecordPanelCtrl finds the top bar at Canvas/BG/TopPanel.
            scene.name = "BG";
            var at = scene.transform;
            Add<CoreEngine>("CoreEngine", at);
            Add<ExamMainCtrl>("ExamMainCtrl", at);
            var tip = Add<TipPanelInstance>("TipPanelInstance", at);
            Wire(tip);

            var download = Add<Exam_DownLoadAssetsCtrl>("DownLoadPanel", at, false);
            Wire(download);

            var exam = Add<ExampanelCtrl>("ExamPanel", at, false);
            var simulation = Go("SimulationPanel", at, false);
            var records = Add<GradeRecordPanelCtrl>("GradeRecordPanel", at, false);

            var top = Add<TopPanleCtrl>("TopPanel", at);
            top.examPanelObj = exam.gameObject;
            top.simulationPanelObj = simulation;
            Wire(top);
            top.examButtonRect.gameObject.AddComponent<Image>();
            top.simulationButtonRect.gameObject.AddComponent<Image>();

            var loading = Add<LoadingPanel>("LoadingPanel", at);
            loading.examObj = exam.gameObject;
            Wire(loading);

            exam.selectPaperCtrl = Add<ExamPanelSelectPaperCtrl>("SelectPaper", exam.transform);
            Wire(exam.selectPaperCtrl);
            Captions(exam.selectPaperCtrl.examTypeDropdown, exam.selectPaperCtrl.examYearDropdown, exam.selectPaperCtrl.examAreaDropdown);
            exam.tipCtrl = Add<ExamPanelTipCtrl>("TipPanel", at, false);
            Wire(exam.tipCtrl);
            PracticeDegree(exam.transform);
            exam.gradeRecordPanelObj = records.gameObject;
            exam.exam_DownLoadAssetsCtrl = download;
            Wire(exam);

            var auto = simulation.AddComponent<SimulationAutoPanelCtrl>();
            auto.selectorCtrl = Add<SimulationPanelSelectorCtrl>("Selector", simulation.transform);
            Wire(auto.selectorCtrl);
            Captions(auto.selectorCtrl.examTypeDropdown, auto.selectorCtrl.examYearDropdown, auto.selectorCtrl.examAreaDropdown);
            auto.tipCtrl = exam.tipCtrl;
            auto.recordCtrl = RecordList(simulation.transform);
            auto.gradeRecordPanelObj = records.gameObject;
            auto.simulationPanelObj = simulation;
            auto.exam_DownLoadAssetsCtrl = download;
            Wire(auto);
            Images(auto.startButton);

            records.recordCtrl = RecordList(records.transform);
            records.examPanelObj = exam.gameObject;
            Wire(records);
            Images(records.lookButton);
            scene.SetActive(true);
        }
    }
}
