using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The reports of MyInfo: the learning record, the homework and exam reports and the wrong-topic
    /// notebook. They begin behind the login's card check and give the account the subject cards by their own call
    /// (the shipped account has none), as the subject exercises' tests do; the data they show is kept by a homework
    /// paper played and submitted in the exam scene before.
    /// </summary>
    public class LearnRecordTests : StartScene, IDisposable
    {
        public LearnRecordTests() => ExercisesTests.Reset();

        public new void Dispose()
        {
            ExercisesTests.Reset();
            base.Dispose();
        }

        static string Today => DateTime.Today.ToString("yyyy-MM-dd");

        /// <summary>Behind the card check, with the English and maths cards, the exercises page.</summary>
        ExercisesPanel OpenExercises()
        {
            StartBehindTheCardCheck();
            long end = DateTimeOffset.Now.AddDays(30).ToUnixTimeSeconds();
            Data.loginData.data.card = new[] { "Exam", "Math" }
                .Select(id => new LoginData.DataObj.CardObj { id = id, endtime = end.ToString(), timeleft = 30 * 86400 }).ToList();
            Data.InitCardDic();
            Get<MainPanelCtrl>().OnExercisesClicked();
            var panel = Get<ExercisesPanel>();
            Assert.True(RunFrames(() => panel.isActiveAndEnabled && panel.homeworkButton.activeSelf, 30));
            return panel;
        }

        /// <summary>
        /// The homework paper "Unit 1 课后作业" played in the exam scene: its first question (Greetings) answered A, right,
        /// its second (Colours) B, wrong (or the answer given); submitted (the score is kept), then back to the app.
        /// </summary>
        void PlayHomework(string second = "B", bool again = false)
        {
            var panel = again ? Get<ExercisesPanel>() : OpenExercises();
            if (again)
            {
                PageManager.Get.ChangePage(Constants.AppPage.Exercises, true, false);
                Assert.True(RunFrames(() => panel.isActiveAndEnabled && panel.homeworkButton.activeSelf, 30));
            }
            panel.onHomeworkButtonClicked();
            var pane = panel.homeworkPane;
            Assert.True(RunFrames(() => !pane.exercisesExamItem.gameObject.activeSelf, 1));
            pane.GetComponentsInChildren<ExaminationRecordItem>().First(r => r.GetComponentInChildren<TextMeshProUGUI>().text == "Unit 1 课后作业")
                .GetComponent<Button>().onClick.Invoke();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "ExaminationScene" && ExaminationCtrl.Instance != null, 30));
            RunFrames(() => false, 0.1f);
            var topics = ExaminationManager.Get.problemObjList.Select(o => o.GetComponent<ExaminationTopicBase>()).ToArray();
            topics[0].GetComponentsInChildren<Toggle>().First(t => t.name == "A").isOn = true;
            topics[1].GetComponentsInChildren<Toggle>().First(t => t.name == second).isOn = true;
            var exam = ExaminationCtrl.Instance;
            exam.OnSubmitButtonClicked();
            Assert.True(RunFrames(() => exam.uploadDataCtrl.uploadSuccessObj.activeSelf, 30));
            Assert.Equal(new[] { "A", second }, Kept("exercises/homework.json").Last()["details"]["data"].Select(d => (string)d["answers1"][0]));
            exam.OnBackButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "AppMain" && PageManager.Get != null, 30));
            RunFrames(() => false, 0.5f);
        }

        /// <summary>The exercises page's mistakes button: its page, MyInfo, once the tag it opened on has loaded.</summary>
        static MyInfo OpenReports()
        {
            Get<ExercisesPanel>().onMistakesButtonCilcked();
            return ExercisesTests.Reports();
        }

        JToken Kept(string name) => JToken.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", name)));

        /// <summary>The texts of each copy of a row template.</summary>
        static string[][] Rows(Transform template) => template.parent.Cast<Transform>().Where(r => r != template && r.gameObject.activeSelf)
            .Select(r => r.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToArray()).ToArray();

        [Fact]
        public void TheLearningRecordShowsTheProgressWeakPointsCountsAndDaysOfAPlayedHomework()
        {
            PlayHomework();
            // MyInfo opens (the exercises page's mistakes button), then its learning record's tag: the progress pane first.
            var info = OpenReports();
            info.learnRecordButton.onClick.Invoke();
            var record = Get<MyLearnRecord>();
            Assert.Equal("英语", record.subjectDp.options[record.subjectDp.value].text);
            var progress = Get<LearnRecord_Progress>();
            Assert.True(RunFrames(() => Rows(progress.prefab).Length == 1, 30));
            Assert.Contains("POST /GetLearnProgressUrl {account=student1, id=3} -> 200", ServerLog.ToString());
            var row = Rows(progress.prefab)[0];
            Assert.Equal(new[] { Today, "小学", "人教版 三年级", "1", "/" }, row.Take(5));
            Assert.Matches(@"00 : 00 : \d\d", row[5]);

            // The weak points: Colours, answered wrong; a click practises its mistakes in the exercise browser.
            record.transform.Find("knowledgeTag").GetComponent<Button>().onClick.Invoke();
            var knowledge = Get<LearnRecord_Knowledge>();
            Assert.True(RunFrames(() => Rows(knowledge.prefab).Length == 1, 30));
            Assert.Equal(new[] { "1", "小学", "人教版 三年级", "Colours", "1", "0%" }, Rows(knowledge.prefab)[0]);
            Assert.False(progress.gameObject.activeSelf);

            // The count of each day in the bar chart.
            record.transform.Find("topicCountTag").GetComponent<Button>().onClick.Invoke();
            var chart = Get<LearnRecord_TopicCount>().chart;
            Assert.True(RunFrames(() => chart.XAxisData.Count == 1, 30));
            Assert.Equal(Today, chart.XAxisData[0]);

            // The score statistics: today's first, then the days, one of which opens its day.
            record.transform.Find("scoreStatisticsTag").GetComponent<Button>().onClick.Invoke();
            var day = Get<ScoreStatistics_OneDay>();
            Assert.True(RunFrames(() => day.totalText.text == "2", 30));
            Assert.Equal(("1", "50%"), (day.correct_numText.text, day.accuracyText.text));
            var statistics = Get<LearnRecord_ScoreStatistics>();
            statistics.OnMoreBtnEvent();
            var all = Get<ScoreStatistics_All>();
            Assert.True(RunFrames(() => Rows(all.prefab).Length == 1, 30));
            Assert.Equal(new[] { Today, "50%", "2", "1" }, Rows(all.prefab)[0]);
            all.prefab.parent.Cast<Transform>().Single(r => r != all.prefab).GetComponent<Button>().onClick.Invoke();
            Assert.True(day.gameObject.activeSelf && !all.gameObject.activeSelf);
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("GetTodaytopicsUrl {account=student1, ts="), 30));
            Assert.True(RunFrames(() => day.totalText.text == "2", 30));

            record.transform.Find("knowledgeTag").GetComponent<Button>().onClick.Invoke();
            knowledge.prefab.parent.Cast<Transform>().Single(r => r != knowledge.prefab).Find("Name").GetComponent<Button>().onClick.Invoke();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "ExercisesScene", 30));
            Assert.True(Singleton<ExercisesManager>.Instance.IsMistakes);
            var browser = Get<ZenFulcrum.EmbeddedBrowser.Browser>();
            Assert.True(RunFrames(() => browser.IsLoaded, 30));
            Assert.EndsWith("/GetExercisesExamUrl?account=student1&treeid=1012&mold=2", browser.Url);
        }

        [Fact]
        public void TheHomeworkReportShowsTheTypesScoresAndPointsOfAPlayedHomework()
        {
            PlayHomework();
            var info = OpenReports();
            // The last week on the report's calendar, then its tag: the question types first.
            info.GetComponentInChildren<MyCalendar>(true).Set(false, DateTime.Today.AddDays(-7), DateTime.Today);
            info.wrongHomeworkTagButton.onClick.Invoke();
            var homework = Get<MyHomework>();
            var types = Get<HomeworkPane_Knowledge>();
            Assert.True(RunFrames(() => Rows(types.prefab).Length == 1, 30));
            Assert.Equal(new[] { "单项选择", "1", "2", "50%" }, Rows(types.prefab)[0]);
            Assert.Equal(("1", "2", "50%"), (types.correctText.text, types.totalText.text, types.rateText.text));
            Assert.Contains("GetExercisesHomeworkTypeUrl {account=student1, b_ts=", ServerLog.ToString());

            homework.transform.Find("scoreTag").GetComponent<Button>().onClick.Invoke();
            var scores = homework.GetComponentInChildren<HomeworkPane_ScoreStatistics>(true);
            Assert.True(RunFrames(() => Rows(scores.prefab).Length == 1, 30));
            Assert.Equal(new[] { "Unit 1 课后作业", "1", "2", "50%" }, Rows(scores.prefab)[0]);
            Assert.False(types.gameObject.activeSelf);

            homework.transform.Find("knowledgeTag").GetComponent<Button>().onClick.Invoke();
            var points = homework.GetComponentInChildren<HomeworkPane_TopicCount>(true);
            Assert.True(RunFrames(() => Rows(points.prefab).Length == 2, 30));
            Assert.Equal(new[] { new[] { "Greetings", "1", "1", "100%" }, new[] { "Colours", "0", "1", "0%" } }, Rows(points.prefab));
        }

        [Fact]
        public void TheExamReportShowsTheKnowledgePointsAndQuestionTypesOfAPlayedSubjectTest()
        {
            // The English mid-term test played in the exam scene: Greetings answered A, right; Colours B, wrong.
            var panel = OpenExercises();
            panel.onExamButton(1);
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "ExaminationScene" && ExaminationCtrl.Instance != null, 30));
            RunFrames(() => false, 0.1f);
            var topics = ExaminationManager.Get.problemObjList.Select(o => o.GetComponent<ExaminationTopicBase>()).ToArray();
            topics[0].GetComponentsInChildren<Toggle>().First(t => t.name == "A").isOn = true;
            topics[1].GetComponentsInChildren<Toggle>().First(t => t.name == "B").isOn = true;
            var exam = ExaminationCtrl.Instance;
            exam.OnSubmitButtonClicked();
            Assert.True(RunFrames(() => exam.uploadDataCtrl.uploadSuccessObj.activeSelf, 30));
            Assert.Equal(new[] { "1", "2" }, Kept("subject/exams.json")[0]["testResult"]["data"].Select(d => (string)d["tid"]));
            exam.OnBackButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "AppMain" && PageManager.Get != null, 30));
            RunFrames(() => false, 0.5f);

            // The exam report (MyInfo's exam tag) on the last week: English, its knowledge points, then its question types.
            var info = OpenReports();
            info.GetComponentInChildren<MyCalendar>(true).Set(false, DateTime.Today.AddDays(-7), DateTime.Today);
            info.examTagButton.onClick.Invoke();
            var report = Get<MyExamination>();
            report.subjectDp.value = 0;
            Assert.Equal("英语", report.subjectDp.options[0].text);
            report.transform.Find("topicCountTag").GetComponent<Button>().onClick.Invoke();
            var points = report.GetComponentInChildren<HomeworkPane_TopicCount>(true);
            Assert.True(RunFrames(() => Rows(points.prefab).Length == 2, 30));
            Assert.Contains("POST /GetSubjectExaminationKnowledgeUrl {account=student1, subjectId=3, b_ts=", ServerLog.ToString());
            Assert.Equal(new[] { new[] { "Greetings", "1", "1", "100%" }, new[] { "Colours", "0", "1", "0%" } }, Rows(points.prefab));
            Assert.Equal(("1", "2", "50%"), (points.correctText.text, points.totalText.text, points.rateText.text));
            // A point's hover tip shows its name. Rows rebuilt under the pointer (the tag again) get no exit, so the tip
            // stays open, and the pointer entering a new row's point shows that one's name.
            TopicCountEvent_ExaminationPane Tip(int row) => points.prefab.parent.Cast<Transform>()
                .Where(r => r != points.prefab && r.gameObject.activeSelf).ElementAt(row).GetChild(0).GetComponent<TopicCountEvent_ExaminationPane>();
            var tip = Tip(1);
            tip.OnPointerEnter(null);
            Assert.Equal("Colours", points.winObj.GetComponentInChildren<TextMeshProUGUI>().text);
            report.transform.Find("topicCountTag").GetComponent<Button>().onClick.Invoke();
            Assert.True(RunFrames(() => tip == null && Rows(points.prefab).Length == 2, 30));
            Assert.True(points.winObj.activeSelf);
            Tip(0).OnPointerEnter(null);
            Assert.Equal("Greetings", points.winObj.GetComponentInChildren<TextMeshProUGUI>().text);

            report.transform.Find("topicScoreTag").GetComponent<Button>().onClick.Invoke();
            var types = report.GetComponentInChildren<HomeworkPane_ScoreStatistics>(true);
            Assert.True(RunFrames(() => Rows(types.prefab).Length == 1, 30));
            Assert.Equal(new[] { "MC-SingleMC", "1", "2", "50%" }, Rows(types.prefab)[0]);
            Assert.False(points.gameObject.activeSelf);

            // Maths has no test.
            report.subjectDp.value = 1;
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("subjectId=2, b_ts="), 30));
            Assert.True(RunFrames(() => Rows(types.prefab).Length == 0 && types.totalText.text == "0", 30));
        }

        [Fact]
        public void TheWrongTopicNotebookListsTheSubjectBooksAndPointsOfAPlayedHomeworkAndShowsTheirPage()
        {
            PlayHomework();
            // MyInfo opens on its wrong-topic notebook, over the last week.
            Get<MyInfo>().GetComponentInChildren<MyCalendar>(true).Set(false, DateTime.Today.AddDays(-7), DateTime.Today);
            OpenReports();
            var wrong = Get<MyWrongTopics>();
            Assert.True(RunFrames(() => wrong.subjectDp.options.Count == 1 && wrong.versionDp.gameObject.activeSelf, 30));
            Assert.Equal("英语", wrong.subjectDp.options[0].text);
            Assert.Equal(new[] { "全部", "小学 人教版" }, wrong.versionDp.options.Select(o => o.text));
            var browser = wrong.browserImage.GetComponentInChildren<ZenFulcrum.EmbeddedBrowser.Browser>();
            Assert.Contains("/GetWrongHtmlUrl?account=student1&subject_id=3&b_ts=", browser.Url);

            // Down to the unit: its knowledge points; the page of one.
            wrong.versionDp.value = 1;
            Assert.Equal(new[] { "全部", "三年级" }, wrong.gradeDp.options.Select(o => o.text));
            wrong.gradeDp.value = 1;
            Assert.Equal(new[] { "全部", "Unit 1 Hello" }, wrong.unitDp.options.Select(o => o.text));
            Assert.Contains("treeid=1012&", browser.Url);
            wrong.unitDp.value = 1;
            var points = wrong.content.GetComponentsInChildren<TMP_Dropdown>().Single(d => d.name == "6");
            Assert.Equal(new[] { "全部", "Colours" }, points.options.Select(o => o.text));
            points.value = 1;
            Assert.True(RunFrames(() => browser.IsLoaded, 30));
            Assert.Contains("treeid=1012&", browser.Url);
            using var client = new System.Net.Http.HttpClient();
            var page = client.GetStringAsync(browser.Url).Result;
            Assert.Contains("Colours", page);
            Assert.Contains("你的答案：B", page);
            Assert.Contains("正确答案：A", page);
            Assert.DoesNotContain("Good ____, Miss Wang.", page);
        }

        [Fact]
        public void APointIsMasteredWhenEveryAnswerWasRightWeakUnderSixtyPercentAndTheReportsKeepToTheirDates()
        {
            // The homework twice: Colours wrong, then right (1 of 2, 50%); Greetings right twice.
            PlayHomework();
            PlayHomework("A", again: true);
            var info = OpenReports();
            info.learnRecordButton.onClick.Invoke();
            var progress = Get<LearnRecord_Progress>();
            Assert.True(RunFrames(() => Rows(progress.prefab).Length == 1, 30));
            Assert.Equal("1", Rows(progress.prefab)[0][3]);
            var record = Get<MyLearnRecord>();
            record.transform.Find("knowledgeTag").GetComponent<Button>().onClick.Invoke();
            var knowledge = Get<LearnRecord_Knowledge>();
            Assert.True(RunFrames(() => Rows(knowledge.prefab).Length == 1, 30));
            Assert.Equal(new[] { "Colours", "2", "50%" }, Rows(knowledge.prefab)[0].Skip(3));
            // Both papers on the one day.
            record.transform.Find("scoreStatisticsTag").GetComponent<Button>().onClick.Invoke();
            var day = Get<ScoreStatistics_OneDay>();
            Assert.True(RunFrames(() => day.totalText.text == "4", 30));
            Assert.Equal(("3", "75%"), (day.correct_numText.text, day.accuracyText.text));

            // The homework report of the week before today has none of them; today's has both.
            var calendar = info.GetComponentInChildren<MyCalendar>(true);
            calendar.Set(false, DateTime.Today.AddDays(-7), DateTime.Today.AddDays(-1));
            info.wrongHomeworkTagButton.onClick.Invoke();
            var types = Get<MyHomework>().GetComponentInChildren<HomeworkPane_Knowledge>(true);
            Assert.True(RunFrames(() => types.totalText.text == "0", 30));
            Assert.Empty(Rows(types.prefab));
            calendar.Set(true, DateTime.Today, DateTime.Today);
            types.Show();
            Assert.True(RunFrames(() => types.totalText.text == "4", 30));
            Assert.Equal(new[] { "单项选择", "3", "4", "75%" }, Rows(types.prefab)[0]);
        }
    }
}
