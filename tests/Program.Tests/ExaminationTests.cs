using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The examination papers (the AppMain pages of the papers and of the mistakes, and ExaminationScene), behind the
    /// login's card check and the exam card check, as ExamTests.
    /// </summary>
    public partial class ExamTests
    {
        /// <summary>Behind the card checks: the exam page, then its examination button.</summary>
        protected ExaminationPanel OpenExaminationPanel()
        {
            StartBehindTheCardCheck();
            PageManager.Get.ChangePage(Constants.AppPage.Exam);
            Get<ExamPanel>().onExaminationButtonClicked();
            Assert.Equal(Constants.AppPage.Examination, PageManager.Get.CurrentPage);
            var panel = Get<ExaminationPanel>();
            Assert.True(RunFrames(() => Rows(panel.examScroll).Length == 2, 5));
            return panel;
        }

        /// <summary>The rows of a list (the copies of its template, which stays first).</summary>
        static ExaminationRecordItem[] Rows(GameObject list) =>
            list.GetComponentsInChildren<ExaminationRecordItem>().Where(r => r.name.EndsWith("(Clone)")).ToArray();

        static string[] Texts(ExaminationRecordItem row) => row.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToArray();

        [Fact]
        public void TheExaminationPapersListTheAssignedPublicAndScoredPapersSortAndOpenOne()
        {
            var panel = OpenExaminationPanel();
            var first = Rows(panel.examScroll).Single(r => r.GetPaperData().paperID == "exam-101");
            Assert.Equal(new[] { "第一单元测试", "10分钟", "2026-12-01", "王老师", "<#FF3A3A>未完成</color>" }, Texts(first));
            // Sorted by name; the same header sorts the other way, another header by its column.
            string Order() => string.Join(",", Rows(panel.examScroll).Select(r => Texts(r)[3]));
            var byName = Order();
            panel.Sort(panel.sortObj);
            Assert.Equal(string.Join(",", byName.Split(',').Reverse()), Order());
            panel.Sort(panel.sortObj.transform.parent.Find("4").gameObject);
            var byAuthor = Order();
            panel.Sort(panel.sortObj.transform.parent.Find("4").gameObject);
            Assert.NotEqual(byAuthor, Order());
            Assert.True(panel.sortObj.transform.parent.Find("4/Image").gameObject.activeSelf);

            // The public groups: a group opens to its papers.
            panel.onTitButtonClicked(1);
            Assert.True(Data.isExaminationPulic);
            Assert.True(RunFrames(() => panel.pulicExamScroll.GetComponentsInChildren<ExaminationItem>().Length == 1, 5));
            var group = panel.pulicExamScroll.GetComponentsInChildren<ExaminationItem>().Single();
            Assert.Equal("期末复习", group.nameText.text);
            group.onActiveButtonClicked();
            Assert.True(RunFrames(() => Rows(group.examinationPane).Length == 1, 5));
            Assert.Equal("阅读小测", Texts(Rows(group.examinationPane)[0])[0]);

            // No score yet.
            panel.onTitButtonClicked(2);
            Assert.True(RunFrames(() => panel.noImage.activeSelf, 5));
            Assert.Equal("暂无数据", panel.noImage.GetComponentInChildren<TextMeshProUGUI>().text);

            // A paper opens: its audio is fetched first, then the scene.
            panel.onTitButtonClicked(0);
            Assert.True(RunFrames(() => Rows(panel.examScroll).Length == 2, 5));
            Rows(panel.examScroll).First(r => r.GetPaperData().paperID == "exam-101").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "ExaminationScene", 5));
            Assert.True(Director.inExamination);
            Assert.Equal("第一单元测试", ExaminationManager.Get.GetExamNormalData().tpName);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "ExamListening", "101", "0_1.wav")));
        }
    }
}
