using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The mock exams (ExamMain, ExamReady, ExamScene). Each test logs in behind the login's card check; the main
    /// menu's exam button needs a course card the shipped account lacks, so the tests go on to the exam page by their
    /// own call, as a player session does with `call PageManager.ChangePage Exam False False`.
    /// </summary>
    public class ExamTests : StartScene
    {
        /// <summary>A fresh process has no exam state: the statics an exam scene leaves set are cleared.</summary>
        public ExamTests()
        {
            Director.inGame = Director.inExam = Director.inExamination = Director.inExaminationMistakes = Director.inBasicBook = false;
            Director.inColoz = Director.isTask = Director.isSubject = false;
            ExamManagerBase.Instance = null;
            ExamNormalManager.Get = null;
            ExaminationManagerBase.Instance = null;
            ExaminationManager.Get = null;
        }

        /// <summary>Behind the card checks: the exam page, its mock-exam button, and the pre-download to the exam panel.</summary>
        protected ExampanelCtrl OpenExamMain()
        {
            StartBehindTheCardCheck();
            PageManager.Get.ChangePage(Constants.AppPage.Exam);
            Get<ExamPanel>().onExamButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "ExamMain", 2));
            var panel = Get<ExampanelCtrl>();
            Assert.True(RunFrames(() => panel.gameObject.activeSelf && panel.selectPaperCtrl.examAreaDropdown.options.Count > 0, 10));
            return panel;
        }

        static string Options(UnityEngine.UI.Dropdown d) => string.Join(",", d.options.Select(o => o.text));

        protected string Account(string name) => Path.Combine(DataFolder, "accounts", "student1", name);

        [Fact]
        public void ChoosingAMockExamPaperByTypeYearAndAreaRemembersItAndStartsIt()
        {
            var panel = OpenExamMain();
            var select = panel.selectPaperCtrl;
            Assert.Equal("笔试,听力", Options(select.examTypeDropdown));
            Assert.Equal("2021", Options(select.examYearDropdown));
            Assert.Equal("北京,上海", Options(select.examAreaDropdown));
            Assert.Contains("上海\n    相似度: 85%", select.similarityText.text);
            Assert.True(panel.exerciseButton.gameObject.activeSelf);

            select.examAreaDropdown.value = 1;
            Assert.Equal("moni-2021-shanghai-written", select.GetPaperData().paper_id);
            panel.OnExamButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "ExamScene", 5));
            Assert.Contains("POST /GetNormalPaperURL {account=student1, paper_id=moni-2021-shanghai-written, pattern=1}", ServerLog.ToString());
            Assert.Equal("moni-2021-shanghai-written", ExamNormalManager.Get.GetExamNormalData().paper_id);

            // The choice is remembered: the panel opens on it next time.
            SceneManager.LoadScene("ExamMain");
            Assert.True(RunFrames(() => Get<ExampanelCtrl>() is ExampanelCtrl p && p.gameObject.activeSelf && p.selectPaperCtrl.examAreaDropdown.options.Count > 0, 10));
            Assert.Equal("上海", Get<ExampanelCtrl>().selectPaperCtrl.examAreaDropdown.captionText.text);

            Get<ExampanelCtrl>().OnScoreReportButtonClicked();
            Assert.Equal(1, GradeRecordPanelCtrl.modelCode);
            Assert.True(Get<GradeRecordPanelCtrl>().gameObject.activeSelf);
            Assert.False(Get<ExampanelCtrl>().gameObject.activeSelf);
        }

        [Fact]
        public void APracticePaperLeftUnfinishedIsOfferedForResumingNextTime()
        {
            var panel = OpenExamMain();
            panel.selectPaperCtrl.examAreaDropdown.value = 1;
            panel.OnExerciseButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "ExamScene", 5));
            Assert.True(File.Exists(Account("exam/exercise/written_1.json")));

            // The pre-download brings the unfinished paper back; practising again offers it.
            SceneManager.LoadScene("ExamMain");
            Assert.True(RunFrames(() => Get<ExampanelCtrl>() is ExampanelCtrl p && p.gameObject.activeSelf && p.selectPaperCtrl.examAreaDropdown.options.Count > 0, 10));
            panel = Get<ExampanelCtrl>();
            panel.OnExerciseButtonClicked();
            Assert.True(panel.tipCtrl.gameObject.activeSelf);
            Assert.Equal("未完成试卷：2021年上海笔试模拟卷\n新的试卷：2021年上海笔试模拟卷", panel.tipCtrl.contentText2.text);
            panel.tipCtrl.continueButton.onClick.Invoke();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "ExamReady", 2));
            Assert.True(ExamManagerBase.Instance.isExerciseModel);
        }
    }
}
