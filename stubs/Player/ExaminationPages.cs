// Part of the player, the stand-in for Unity's part of running the app: the AppMain page of the examination papers
// (ExaminationPanel: the assigned papers, the public groups, the scores, their sort headers) and the paper download
// the examination pages use (Canvas/DownLoadImage), and the mistakes list (MistakesPanel). Scenes are not written: this is the least the code needs.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class ExaminationPages
    {
        /// <summary>
        /// A paper's row: a button with its five texts (name, time, date, author, state). The template stays shown, as
        /// the code reads the texts of each copy before showing it.
        /// </summary>
        static ExaminationRecordItem Row(Transform parent)
        {
            var row = Add<ExaminationRecordItem>("Item", parent);
            row.gameObject.AddComponent<Image>();
            row.gameObject.AddComponent<Button>();
            for (int i = 0; i < 5; i++) Add<TextMeshProUGUI>("Text" + i, row.transform);
            return row;
        }

        /// <summary>The sort headers of a list: buttons named by their column, each with its arrow, clicked to sort by it.</summary>
        static GameObject Headers(Transform parent, int columns, ExaminationPanel panel, string sort)
        {
            var headers = Go("SortButtons", parent);
            for (int i = 0; i < columns; i++)
            {
                var header = Add<Button>(i.ToString(), headers.transform);
                header.onClick.AddPersistentListener(panel, sort, header.gameObject);
                Add<Image>("Image", header.transform);
            }
            return headers.transform.GetChild(0).gameObject;
        }

        static ZTools.ZCalendar Day(Transform parent, string name, bool range)
        {
            var days = Add<ZTools.ZCalendar>(name, parent);
            days.isRangeTime = range;
            days.gameObject.AddComponent<ZCalendarDemo>().zCalendar = days;
            return days;
        }

        public static void BuildPages(PageManager pages)
        {
            var canvas = pages.transform.root;
            // One pane for every page that finds it (the developer tools' builder may have made it already).
            if (canvas.Find("DownLoadImage") == null) Wire(Add<Exam_DownLoadAssetsCtrl>("DownLoadImage", canvas, false));

            var panel = pages.examinationPanel.GetComponent<ExaminationPanel>();
            panel.titButtons = Enumerable.Range(0, 3).Select(i =>
            {
                var tab = Add<Button>("TitButton" + i, panel.transform);
                Add<Mask>("Mask", tab.transform).showMaskGraphic = false;
                Add<TextMeshProUGUI>("Label", tab.transform);
                return tab;
            }).ToArray();
            panel.examItem = Row(panel.examScroll.transform);
            panel.examScoreItem = Row(panel.examScoreScroll.transform);
            Object.DestroyImmediate(panel.sortObj);
            panel.sortObj = Headers(panel.examScroll.transform, 6, panel, nameof(ExaminationPanel.Sort));
            Object.DestroyImmediate(panel.sortRecordObj);
            panel.sortRecordObj = Headers(panel.examScoreScroll.transform, 5, panel, nameof(ExaminationPanel.SortRecord));
            Add<TextMeshProUGUI>("Text", panel.noImage.transform);

            var group = Add<ExaminationItem>("Group", panel.pulicExamScroll.transform, false);
            group.examinationPane = Go("examinationPane", group.transform, false);
            group.examinationRecordItem = Row(group.examinationPane.transform);
            Go("NewUpdateImage", group.examinationRecordItem.transform, false);
            Wire(group);
            panel.pulicExamItem = group;

            // The examination mistakes: the tabs of its panes (exam, words, grammar), the exam pane's type tabs and topic rows.
            var book = pages.examinationMistakesPanel.GetComponent<ExaminationMistakesPanel>();
            book.buttons = Enumerable.Range(0, 4).Select(i =>
            {
                var tab = Go("Tab" + i, book.transform);
                Add<TextMeshProUGUI>("Label", tab.transform);
                Go("onImage", tab.transform, false);
                tab.AddComponent<Button>().onClick.AddPersistentListener(book, nameof(ExaminationMistakesPanel.onButtonClicked), tab);
                return tab;
            }).ToList();
            var exam = Add<ExaminationMistakesPanel_ExamPane>("ExamPane", book.transform, false);
            exam.titButton = Add<Button>("titButton", Go("TitButtons", exam.transform).transform);
            Add<TextMeshProUGUI>("Label", exam.titButton.transform);
            exam.topicItem = Add<ExaminationMistakesPanel_TopicItem>("topicItem", Go("Topics", exam.transform).transform);
            Wire(exam.topicItem);
            Wire(exam);
            exam.dropdown.captionText = Add<TextMeshProUGUI>("Caption", exam.dropdown.transform);
            book.examPane = exam;
            // The date filter: a calendar of one day and one of a range of days.
            var calendar = book.Calendar.AddComponent<MyCalendar>();
            calendar.zCalendar_day = Day(book.Calendar.transform, "zCalendar_day", false);
            calendar.zCalendar_days = Day(book.Calendar.transform, "zCalendar_days", true);
            Wire(calendar);
            exam.calendar = calendar;
            book.wordPane = Add<ExaminationMistakesPanel_WordPane>("WordPane", book.transform, false);
            // A word's row (number, word, meanings, count; its button opens the word's misses) and a miss's row (date, kind).
            book.wordPane.wordItem = Go("wordItem", Go("Words", book.wordPane.transform).transform);
            foreach (var n in new[] { "Number", "Word", "Sense", "Counts" }) Add<TextMeshProUGUI>(n, book.wordPane.wordItem.transform);
            Add<Button>("Button", book.wordPane.wordItem.transform);
            book.wordPane.wordListPane = Go("wordListPane", book.wordPane.transform);
            book.wordPane.wordErrorItem = Go("wordErrorItem", book.wordPane.wordListPane.transform);
            foreach (var n in new[] { "Date", "Mold" }) Add<TextMeshProUGUI>(n, book.wordPane.wordErrorItem.transform);
            Wire(book.wordPane);
            book.wordPane.dropdown.captionText = Add<TextMeshProUGUI>("Caption", book.wordPane.dropdown.transform);
            book.wordPane.calendar = calendar;
            book.gmPane = Add<ExaminationMistakesPanel_GmPane>("GmPane", book.transform, false);
            // The grammar pane: a tab per grammar point and the topic rows, as the exam pane's.
            book.gmPane.titButton = Add<Button>("titButton", Go("TitButtons", book.gmPane.transform).transform);
            Add<TextMeshProUGUI>("Label", book.gmPane.titButton.transform);
            book.gmPane.topicItem = Add<ExaminationMistakesPanel_TopicItem>("topicItem", Go("Topics", book.gmPane.transform).transform);
            Wire(book.gmPane.topicItem);
            Wire(book.gmPane);
            book.gmPane.dropdown.captionText = Add<TextMeshProUGUI>("Caption", book.gmPane.dropdown.transform);
            book.gmPane.calendar = calendar;

            // The mistakes list: a row template (shown, as the code reads the text of each copy before showing it).
            var mistakes = pages.mistakesPanel.GetComponent<MistakesPanel>();
            Add<TextMeshProUGUI>("Text", mistakes.wordItem.transform);
        }
    }
}
