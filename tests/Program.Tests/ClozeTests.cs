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
    /// The cloze and reading records and their statistics, behind the login's card check
    /// (StartBehindTheCardCheck). The account's attempts are made as a user makes them: the course books page starts a
    /// cloze paper (the server gives the one taken least), the exam scene's submit posts its score
    /// (SaveClozeTitleScoreUrl, kept by the server in cloze/Cloze.json), and back on the course books page the records
    /// button opens the records.
    /// </summary>
    public class ClozeTests : StartScene, IDisposable
    {
        public ClozeTests() => Reset();

        static void Reset()
        {
            Data.courseExam = Data.CourseExam.Cloze;
            Director.inGame = Director.inColoz = Director.inColozForm = false;
            ExaminationManager.Get = null;
            // The exam scene's modes, which a paper left open keeps (the scene's back resets them).
            ExaminationManagerBase.Instance = null;
        }

        public new void Dispose()
        {
            Reset();
            base.Dispose();
        }

        JArray Kept() => JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "cloze", "Cloze.json")));

        /// <summary>
        /// Takes the next cloze paper from the course books page (grade 八年级): the options chosen, a question each, after
        /// the seconds given; the submit's post is kept, and back on the course books page.
        /// </summary>
        void TakeCloze(float seconds, params string[] options)
        {
            var courseBooks = Get<CourseBooksPanel>();
            int before = File.Exists(Path.Combine(DataFolder, "accounts", "student1", "cloze", "Cloze.json")) ? Kept().Count : 0;
            courseBooks.CoursesObj.transform.Find("Cloze").GetComponent<Button>().onClick.Invoke();
            courseBooks.gradeDropdown.value = 2;
            courseBooks.onClozeExamButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "ExaminationScene" && UnityEngine.Object.FindObjectOfType<ExaminationReadCQSingleMCTopic>() != null, 30));
            var questions = UnityEngine.Object.FindObjectOfType<ExaminationReadCQSingleMCTopic>().GetComponentsInChildren<ExaminationClozeCtrl>();
            for (int i = 0; i < options.Length; i++)
                questions[i].GetComponentsInChildren<Toggle>().First(t => t.name == options[i]).isOn = true;
            RunFrames(() => false, seconds);
            var exam = ExaminationCtrl.Instance;
            exam.OnSubmitButtonClicked();
            Assert.True(RunFrames(() => File.Exists(Path.Combine(DataFolder, "accounts", "student1", "cloze", "Cloze.json")) && Kept().Count == before + 1, 30));
            Assert.True(RunFrames(() => exam.uploadDataCtrl.uploadSuccessObj.activeSelf, 30));
            exam.OnBackButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "AppMain" && PageManager.Get.CurrentPage == Constants.AppPage.CourseBook, 30));
            RunFrames(() => false, 0.2f);
        }

        /// <summary>Three attempts: A Day at the Zoo half right (5 s), My New School all right (1 s), A Day at the Zoo all right (3 s).</summary>
        ClozePanel OpenRecords()
        {
            StartBehindTheCardCheck();
            Get<MainPanelCtrl>().OnCourseButtonClicked();
            RunFrames(() => false, 0.2f);
            TakeCloze(5, "A", "A");
            TakeCloze(1, "A", "A");
            TakeCloze(3, "A", "B");
            Assert.Equal(new[] { (7001, 50, "A_A"), (7002, 100, "A_A"), (7001, 100, "A_B") },
                Kept().Select(a => ((int)a["topicID"], (int)a["score"], (string)a["answers"])));
            // The course books page's records button.
            Get<CourseBooksPanel>().onClozeButtonClicked();
            var panel = Get<ClozePanel>();
            Assert.True(RunFrames(() => panel.GetComponentsInChildren<ClozeRexordItem>().Length == 3, 30));
            return panel;
        }

        static string Today => DateTime.Now.ToString("yyyy-MM-dd");

        static string[][] Rows(ClozePanel panel) => panel.GetComponentsInChildren<ClozeRexordItem>()
            .Select(r => r.GetComponentsInChildren<TextMeshProUGUI>().Take(4).Select(t => t.text).ToArray()).ToArray();

        static void SortBy(ClozePanel panel, int column) => panel.scoreScroll.transform.Find("Sort/" + column).GetComponent<Button>().onClick.Invoke();

        bool Loaded(string scene) => RunFrames(() => SceneManager.GetActiveScene().name == scene, 30);

        [Fact]
        public void TheRecordsListTheAttemptsAndRetakeOrReviewOne()
        {
            var panel = OpenRecords();
            Assert.Equal("完形填空", panel.titText.text);
            // By name, descending at first.
            var first = Rows(panel)[0];
            Assert.Equal(new[] { "My New School", "00分01秒", "100%" }, new[] { first[0], first[2], first[3] });
            Assert.StartsWith(Today + " ", first[1]);
            Assert.Equal(new[] { "A Day at the Zoo", "A Day at the Zoo" }, Rows(panel).Skip(1).Select(r => r[0]));

            // Review the first attempt: its paper with the answers given, read-only.
            var attempt = panel.GetComponentsInChildren<ClozeRexordItem>().Single(r => r.Record.id == 1);
            attempt.recordButton.onClick.Invoke();
            Assert.True(Loaded("ExaminationScene"));
            Assert.True(Director.inColozForm && ExaminationManagerBase.Instance.isClozeTest && ExaminationManagerBase.Instance.isLookAnswer);
            var questions = ExaminationManager.Get.GetExamNormalData().tp[0].topic[0].complex.questions;
            Assert.Equal(new[] { "A", "A" }, questions.Select(q => q.userAnswers[0]));
            Assert.Equal(new[] { true, false }, questions.Select(q => q.isRight));
            Assert.Equal("00:05", ExaminationManager.Get.GetExamNormalData().self_time);
        }

        [Fact]
        public void ARecordsPaperIsTakenAgain()
        {
            var panel = OpenRecords();
            panel.GetComponentsInChildren<ClozeRexordItem>().Single(r => r.Record.id == 2).examButton.onClick.Invoke();
            Assert.True(Loaded("ExaminationScene"));
            Assert.Contains("POST /GetClozeRecordExamUrl {account=student1, titleid=7002} -> 200", ServerLog.ToString());
            Assert.True(ExaminationManagerBase.Instance.isClozeTest);
            Assert.False(ExaminationManagerBase.Instance.isLookAnswer);
            Assert.All(ExaminationManager.Get.GetExamNormalData().tp[0].topic[0].complex.questions, q => Assert.Empty(q.userAnswers));
        }

        [Fact]
        public void TheRecordsSortByEachColumnAndTurnOnASecondClick()
        {
            var panel = OpenRecords();
            SortBy(panel, 3);
            Assert.Equal(new[] { "100%", "100%", "50%" }, Rows(panel).Select(r => r[3]));
            SortBy(panel, 3);
            Assert.Equal("50%", Rows(panel)[0][3]);
            SortBy(panel, 2);
            Assert.Equal(new[] { "00分01秒", "00分03秒", "00分05秒" }, Rows(panel).Select(r => r[2]));
            SortBy(panel, 1);
            Assert.All(Rows(panel), r => Assert.StartsWith(Today + " ", r[1]));
            var arrow = panel.scoreScroll.transform.Find("Sort/1/Image");
            Assert.True(arrow.gameObject.activeSelf);
            Assert.False(panel.scoreScroll.transform.Find("Sort/2/Image").gameObject.activeSelf);
        }

        [Fact]
        public void TheStatisticsCountTheAttemptsByMonthAndDayWithTheirChart()
        {
            var panel = OpenRecords();
            panel.onTitButtonClicked(1);
            var data = panel.dataPane.GetComponent<ClozeDataPane>();
            Assert.True(RunFrames(() => data.countText.text == "3", 30));
            Assert.Equal("83.3%", data.rateText.text);
            var month = data.GetComponentsInChildren<ClozeMonthItem>().Single();
            Assert.Equal((DateTime.Now.ToString("yyyy-MM"), "83.3%", "3"), (month.dateText.text, month.rateText.text, month.countText.text));
            // The month opens on its days.
            month.onButton.onClick.Invoke();
            Assert.Equal(new[] { Today + " 3 83.3%" },
                month.transform.Find("Days").GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).Chunk(3).Select(c => string.Join(" ", c)));
            Assert.True(month.closeImage.activeSelf);
            // The chart: a bar a month, with the count and the rate.
            data.onTitButtonClicked(1);
            Assert.True(data.chartImage.activeSelf);
            Assert.Equal(new[] { DateTime.Now.ToString("yyyy-MM") }, data.chart.XAxisData);
            Assert.Equal(new double[] { 3 }, data.chart.SeriesData[0]);
            Assert.Equal(new double[] { 83.3 }, data.chart.SeriesData[1].Select(v => Math.Round(v, 1)));
        }
    }
}
