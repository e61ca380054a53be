// Part of the player, the stand-in for Unity's part of running the app: the AppMain pages of the subject exercises
// (ExercisesPanel with its knowledge tree, unit test pane and homework pane), with the children, templates and events
// their code looks up; and the ExercisesScene scene, whose ExercisesCtrl shows the exercise pages in its browser.
using System.Collections.Generic;
using Assets.TreeView.Script;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;
using static Player.SceneParts;

namespace Player
{
    public static class ExercisesPages
    {
        public static void BuildPages(PageManager pages)
        {
            BuildExercises(pages.exercisesPanel.GetComponent<ExercisesPanel>());
        }

        /// <summary>A dropdown shows its choice in its label.</summary>
        static void Caption(TMP_Dropdown dropdown)
        {
            dropdown.captionText = dropdown.transform.Find("Label").GetComponent<TextMeshProUGUI>();
            dropdown.gameObject.AddComponent<Image>();
        }

        static void BuildExercises(ExercisesPanel panel)
        {
            foreach (var dropdown in new[] { panel.subjectDropdown, panel.pharseDropdown, panel.editionDropdown, panel.gradeDropdown }) Caption(dropdown);
            // The test button shows the unit's test count.
            Add<TextMeshProUGUI>("Label", panel.testButton.transform);
            // The mid-term, final and chosen-units tests (onExamButton 0 chooses the units, 1 and 2 are the tests).
            Set(panel, "examButtons", null);
            Wire(panel, new Dictionary<string, int> { ["examButtons"] = 3 });
            // One unit or several: two toggles of one group.
            var units = panel.gameObject.AddComponent<ToggleGroup>();
            panel.oneTog.group = panel.manyTog.group = units;

            // The knowledge tree: one item a node, made from a template with its label.
            panel.TreeView = Add<TreeViewControl>("TreeView", panel.transform);
            panel.TreeView.Template = Go("Item", panel.TreeView.transform, false);
            Add<Text>("Text", panel.TreeView.Template.transform);

            // The units to test together: a toggle a unit, made from the template, and one for all of them.
            panel.unitPanel = Add<ExercisesUnitPanel>("unitPanel", panel.transform, false);
            Wire(panel.unitPanel);
            panel.unitPanel.toggle.gameObject.SetActive(false);

            panel.homeworkPane = BuildHomework(panel.transform);
        }

        /// <summary>
        /// The homework pane: a row template (name, time, date, teacher, score, clicked to start), the sort buttons
        /// named by their column (0 name .. 5 score, each with its arrow) and the pane shown when there is nothing.
        /// </summary>
        static HomeworkPane BuildHomework(Transform parent)
        {
            var pane = Add<HomeworkPane>("homeworkPane", parent, false);
            var list = Go("List", pane.transform);
            var row = Go("exercisesExamItem", list.transform);
            pane.exercisesExamItem = row.AddComponent<ExaminationRecordItem>();
            row.AddComponent<Button>();
            row.AddComponent<Image>();
            foreach (var column in new[] { "Name", "Time", "Date", "Author", "Score" }) Add<TextMeshProUGUI>(column, row.transform);
            var sort = Go("Sort", pane.transform);
            for (int i = 0; i < 6; i++)
            {
                var button = Add<Button>(i.ToString(), sort.transform);
                button.gameObject.AddComponent<Image>();
                Add<Image>("Image", button.transform, false);
                button.onClick.AddListener(() => pane.Sort(button.gameObject));
            }
            pane.sortObj = sort.transform.Find("0").gameObject;
            pane.noImage = Go("noImage", pane.transform, false);
            Add<TextMeshProUGUI>("Text", pane.noImage.transform);
            return pane;
        }
    }

    /// <summary>The exercise browser: the title, the clock, the address and the browser on its picture.</summary>
    public static class ExercisesScene
    {
        public const string Name = "ExercisesScene";

        public static void Build()
        {
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var scene = Go("ExercisesCtrl", canvas.transform, false);
            var ctrl = scene.AddComponent<ExercisesCtrl>();
            Wire(ctrl);
            var browser = Go("Browser", ctrl.browserImage.transform);
            browser.AddComponent<RawImage>();
            browser.AddComponent<Browser>();
            Add<CoreEngine>("CoreEngine", canvas.transform);
            scene.SetActive(true);
        }
    }
}
