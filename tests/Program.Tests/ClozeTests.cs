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
    /// The cloze and reading records and their statistics (issue 15), behind the login's card check
    /// (StartBehindTheCardCheck). The account's attempts are those the exam scene posted (SaveClozeTitleScoreUrl, kept
    /// by the server in cloze/Cloze.json), given as the account's history before the app starts.
    /// </summary>
    public class ClozeTests : StartScene, IDisposable
    {
        public ClozeTests() => Reset();

        static void Reset()
        {
            Data.courseExam = Data.CourseExam.Cloze;
            Director.inGame = Director.inColozForm = false;
            ExaminationManager.Get = null;
        }

        public new void Dispose()
        {
            Reset();
            base.Dispose();
        }

        static long Ts(int year, int month, int day, int hour) => new DateTimeOffset(new DateTime(year, month, day, hour, 0, 0, DateTimeKind.Local)).ToUnixTimeSeconds();

        /// <summary>Three attempts: two in November (one each day), one in December.</summary>
        void Attempts()
        {
            var folder = Path.Combine(DataFolder, "accounts", "student1", "cloze");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Cloze.json"), new JArray
            {
                new JObject { ["id"] = "1", ["topicID"] = 7001, ["score"] = 50, ["spendTime"] = 125, ["answers"] = "A_A_", ["mold"] = 1, ["ts"] = Ts(2026, 11, 3, 9) },
                new JObject { ["id"] = "2", ["topicID"] = 7002, ["score"] = 100, ["spendTime"] = 61, ["answers"] = "A_A_", ["mold"] = 1, ["ts"] = Ts(2026, 11, 20, 9) },
                new JObject { ["id"] = "3", ["topicID"] = 7001, ["score"] = 100, ["spendTime"] = 90, ["answers"] = "A_B_", ["mold"] = 1, ["ts"] = Ts(2026, 12, 1, 9) },
            }.ToString());
        }

        ClozePanel OpenRecords()
        {
            Attempts();
            StartBehindTheCardCheck();
            // As the course books page does for cloze: the records page.
            PageManager.Get.ChangePage(Constants.AppPage.Cloze, false, false);
            var panel = Get<ClozePanel>();
            Assert.True(RunFrames(() => panel.GetComponentsInChildren<ClozeRexordItem>().Length == 3, 30));
            return panel;
        }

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
            Assert.Equal(new[] { "My New School", "2026-11-20 09:00", "01分01秒", "100%" }, Rows(panel)[0]);
            Assert.Equal(new[] { "A Day at the Zoo", "A Day at the Zoo" }, Rows(panel).Skip(1).Select(r => r[0]));

            // Review the first attempt: its paper with the answers given, read-only.
            var first = panel.GetComponentsInChildren<ClozeRexordItem>().Single(r => r.Record.id == 1);
            first.recordButton.onClick.Invoke();
            Assert.True(Loaded("ExaminationScene"));
            Assert.True(Director.inColozForm && ExaminationManagerBase.Instance.isClozeTest && ExaminationManagerBase.Instance.isLookAnswer);
            var questions = ExaminationManager.Get.GetExamNormalData().tp[0].topic[0].complex.questions;
            Assert.Equal(new[] { "A", "A" }, questions.Select(q => q.userAnswers[0]));
            Assert.Equal(new[] { true, false }, questions.Select(q => q.isRight));
            Assert.Equal("02:05", ExaminationManager.Get.GetExamNormalData().self_time);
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
            Assert.Equal(new[] { "01分01秒", "01分30秒", "02分05秒" }, Rows(panel).Select(r => r[2]));
            SortBy(panel, 1);
            Assert.Equal(new[] { "2026-11-03 09:00", "2026-11-20 09:00", "2026-12-01 09:00" }, Rows(panel).Select(r => r[1]));
            SortBy(panel, 1);
            Assert.Equal("2026-12-01 09:00", Rows(panel)[0][1]);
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
            var months = data.GetComponentsInChildren<ClozeMonthItem>();
            Assert.Equal(new[] { ("2026-12", "100%", "1"), ("2026-11", "75%", "2") }, months.Select(m => (m.dateText.text, m.rateText.text, m.countText.text)));
            // A month opens on its days.
            months[1].onButton.onClick.Invoke();
            Assert.Equal(new[] { "2026-11-20 1 100%", "2026-11-03 1 50%" },
                months[1].transform.Find("Days").GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).Chunk(3).Select(c => string.Join(" ", c)));
            Assert.True(months[1].closeImage.activeSelf);
            // The chart: a bar a month, in order, with the count and the rate.
            data.onTitButtonClicked(1);
            Assert.True(data.chartImage.activeSelf);
            Assert.Equal(new[] { "2026-11", "2026-12" }, data.chart.XAxisData);
            Assert.Equal(new double[] { 2, 1 }, data.chart.SeriesData[0]);
            Assert.Equal(new double[] { 75, 100 }, data.chart.SeriesData[1]);
        }
    }
}
