// Part of the player, the stand-in for Unity's part of running the app: the subject statistics of the exam report
// (MyInfo holding MyExamination, whose tags show ExaminationPane_Knowledge, the totals per unit, and
// ExaminationPane_Progress, the list of tests, both over the dates of MyCalendar, and MyHomework holding
// HomeworkPane_Progress, the homework done over the same dates). MyInfo is the content of the ExercisesMistakes page:
// it shows with the page, and its showEvent calls its OnShow (its OnEnable marks the subject mode).
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class SubjectStatisticsPages
    {
        /// <summary>A row template: its columns, each a child with its text.</summary>
        static Transform Row(Transform row, int columns)
        {
            for (int i = 0; i < columns; i++) Add<TextMeshProUGUI>("Text", Go("Column" + i, row).transform);
            row.gameObject.SetActive(false);
            return row;
        }

        static TagButton Tag(string name, Transform parent, MyBase panel)
        {
            var tag = Add<TagButton>(name, parent);
            tag.gameObject.AddComponent<Image>();
            tag.select = Go("select", tag.transform, false);
            tag.panel = panel;
            return tag;
        }

        public static void BuildPages(PageManager pages)
        {
            // One exam report for every page that has it (the record pages may have made it already).
            if (Object.FindObjectOfType<ExaminationPane_Progress>(true) != null) return;
            var info = Add<MyInfo>("MyInfo", pages.exercisesMistakesPanel.transform);
            Wire(info);
            info.showEvent = new UIEvent.SimpleEvent();
            info.showEvent.AddListener(info.OnShow);
            var exam = Add<MyExamination>("MyExamination", info.transform, false);
            Wire(exam);

            var calendar = Add<MyCalendar>("MyCalendar", info.transform);
            Wire(calendar);
            foreach (var day in new[] { calendar.zCalendar_day, calendar.zCalendar_days })
            {
                day.gameObject.SetActive(false);
                day.gameObject.AddComponent<ZCalendarDemo>().zCalendar = day;
            }
            calendar.zCalendar_days.isRangeTime = true;
            calendar.dayToggle.isOn = true;

            var knowledge = Add<ExaminationPane_Knowledge>("ExaminationPane_Knowledge", exam.transform, false);
            knowledge.calendar = calendar;
            knowledge.prefab = Row(Go("prefab", Go("List", Go("Scroll", knowledge.transform).transform).transform).transform, 4);
            Wire(knowledge);

            var progress = Add<ExaminationPane_Progress>("ExaminationPane_Progress", exam.transform, false);
            progress.calendar = calendar;
            var row = Go("prefab", Go("List", progress.transform).transform);
            progress.prefab = row.AddComponent<Button>();
            row.AddComponent<Image>();
            Row(row.transform, 4);
            Wire(progress);

            var examTags = new[] { Tag("knowledgeTag", exam.transform, knowledge), Tag("progressTag", exam.transform, progress) };
            foreach (var tag in examTags) tag.onClick.AddPersistentListener(exam, nameof(MyExamination.OnButtonClicked), tag);
            // Shown with no tag chosen yet: the list of tests (whose pane takes back the dates of a test reviewed).
            exam.showEvent = new UIEvent.SimpleEvent();
            exam.showEvent.AddListener(() => exam.OnButtonClicked(examTags[1]));

            // The homework report (MyHomework): the homework done in the calendar's dates, a row opens it for review.
            var homework = Add<MyHomework>("MyHomework", info.transform, false);
            Wire(homework);
            var done = Add<HomeworkPane_Progress>("HomeworkPane_Progress", homework.transform, false);
            done.calendar = calendar;
            var doneRow = Go("prefab", Go("List", done.transform).transform);
            done.prefab = doneRow.AddComponent<Button>();
            doneRow.AddComponent<Image>();
            Row(doneRow.transform, 1);
            Wire(done);
            var homeworkTag = Tag("homeworkProgressTag", homework.transform, done);
            homeworkTag.onClick.AddPersistentListener(homework, nameof(MyHomework.OnButtonClicked), homeworkTag);

            // MyInfo's own tags: the homework report and the subject tests' report.
            info.wrongHomeworkTagButton = Tag("wrongHomeworkTagButton", info.transform, homework);
            info.examTagButton = Tag("examTagButton", info.transform, exam);
            foreach (var tag in new[] { info.wrongHomeworkTagButton, info.examTagButton })
                tag.onClick.AddPersistentListener(info, nameof(MyInfo.OnTagButtonClicked), tag);
        }
    }
}
