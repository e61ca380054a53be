using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>The task page (学习计划): the plan toggle, the day-by-day plan, running a task, the new AI plan.</summary>
    public class StudyPlanTests : StartScene
    {
        /// <summary>Opens the task page from the main menu, behind the login's card check, as a new start of the app.</summary>
        TaskManager OpenTaskPage()
        {
            Data.taskConfig = -1;
            Data.taskCourseList = null;
            Director.isTaskTag = false;
            StartBehindTheCardCheck();
            Get<MainPanelCtrl>().onTaskButtonClicked();
            var manager = Get<TaskManager>();
            Assert.True(RunFrames(() => manager.button.gameObject.activeSelf, 5));
            return manager;
        }

        string Kept(string name) => File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", name));

        static string Text(Component c) => c.GetComponentInChildren<TextMeshProUGUI>(true).text;

        [Fact]
        public void TheToggleSwitchesToTheAIPlanAndTheChoiceIsReadBackOnTheNextStart()
        {
            var manager = OpenTaskPage();
            Assert.True(manager.taskPane.activeSelf);
            Assert.False(manager.newTaskPane.activeSelf);
            Assert.Equal("开启AI学习计划", Text(manager.button));

            manager.button.onClick.Invoke();
            Assert.True(manager.newTaskPane.activeSelf);
            Assert.False(manager.taskPane.activeSelf);
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("POST /SetPlanConfigUrl"), 5));
            Assert.Contains("planType=1", ServerLog.ToString());
            Assert.Contains("\"planType\": 1", Kept("planconfig.json"));

            // The next start of the app asks the server again.
            PageManager.Get.ChangePage(Constants.AppPage.MainMenu);
            RunFrames(() => false, 0.5f);
            Data.taskConfig = -1;
            Get<MainPanelCtrl>().onTaskButtonClicked();
            Assert.True(RunFrames(() => ServerLog.ToString().Split('\n').Count(l => l.StartsWith("POST /GetPlanConfigUrl")) == 2 && manager.newTaskPane.activeSelf, 5));
            Assert.False(manager.taskPane.activeSelf);
            Assert.Equal("开启校内学习计划", Text(manager.button));
        }

        [Fact]
        public void ThePlanShowsEachDayWithItsPercentageAndItsTasksInUnitAndTagView()
        {
            var manager = OpenTaskPage();
            var panel = Get<TaskPanel>();
            Assert.True(RunFrames(() => panel.dayItems != null && panel.dayItems.Count == 2, 5));
            var day1 = panel.dayItems[0];
            Assert.Equal("任务 1", day1.numText.text);
            Assert.Equal("0%", day1.planText.text);
            Assert.Equal(7, day1.taskItems.Count);
            Assert.Equal(new[] { "单词听力", "对话口语", "文章阅读", "课后测验" }, day1.taskItems.Take(4).Select(t => t.tagText.text));
            Assert.Equal("3年级Unit 1\n 对话口", day1.taskItems[1].nameText.text);

            panel.onChangeButtonClicked();
            Assert.True(Director.isTaskTag);
            Assert.True(day1.taskTagPane.gameObject.activeSelf);
            Assert.False(day1.taskPane.activeSelf);
            var tags = day1.taskTagPane.GetComponentsInChildren<TagItem>().Select(t => t.nameText.text).ToArray();
            Assert.Equal(new[] { "单词 0/1", "口语 0/1", "教材 0/1", "试题 0/1", "补充 0/1" }, tags);
        }

        [Fact]
        public void TheTagFilterShowsTheTagsOfItsGroupAndTheUnitViewComesBack()
        {
            OpenTaskPage();
            var panel = Get<TaskPanel>();
            Assert.True(RunFrames(() => panel.dayItems != null && panel.dayItems.Count == 2, 5));
            var day1 = panel.dayItems[0];
            panel.onChangeButtonClicked();
            string[] Shown() => day1.taskTagPane.GetComponentsInChildren<TagItem>().Select(t => t.nameStr).ToArray();
            day1.onTagButton(2);
            Assert.Equal(new[] { "试题" }, Shown());
            day1.onTagButton(3);
            Assert.Equal(new[] { "补充" }, Shown());
            day1.onTagButton(1);
            Assert.Equal(new[] { "单词", "口语", "教材" }, Shown());
            day1.onTagButton(0);
            Assert.Equal(5, Shown().Length);

            panel.onChangeButtonClicked();
            Assert.False(Director.isTaskTag);
            Assert.True(day1.taskPane.activeSelf);
            Assert.Equal(7, day1.taskPane.GetComponentsInChildren<TaskItem>().Length);
        }

        [Fact]
        public void TheDayPercentageCountsTheTasksWhoseResultsTheServerKept()
        {
            Data.loginData = new LoginData { data = new LoginData.DataObj { account = "student1" } };
            var host = Make<UnityEngine.UI.Image>("Host");
            foreach (var id in new[] { "d1-words", "d1-exam" })
            {
                Data.taskScoreObj = new TaskScoreObj { module = "教材掌握", uniqueID = id, id = -1, score = 90, spend_time = 60, unit = "", mold = "", rate = "", book_id = "", book_name = "", grade = "" };
                bool saved = false;
                host.StartCoroutine(Then(WebTools.SaveTaskData(), () => saved = true));
                Assert.True(RunFrames(() => saved, 5));
            }
            OpenTaskPage();
            var panel = Get<TaskPanel>();
            Assert.True(RunFrames(() => panel.dayItems != null && panel.dayItems.Count == 2, 5));
            // 2 of the first day's 7 tasks: 28.57% shows as 28%.
            Assert.Equal("28%", panel.dayItems[0].planText.text);
            Assert.Equal("90", panel.dayItems[0].taskItems[0].scoreText.text);
            Assert.Equal("1.0min", panel.dayItems[0].taskItems[0].timeText.text);
            Assert.Equal("0%", panel.dayItems[1].planText.text);
        }

        [Fact]
        public void WithoutAPlanThePageSaysSo()
        {
            File.Delete(Path.Combine(DataFolder, "plans", "student1.json"));
            OpenTaskPage();
            var panel = Get<TaskPanel>();
            Assert.True(RunFrames(() => panel.timeText.text == "未查询到学习计划", 5));
            Assert.Empty(panel.dayItems);
        }

        static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, System.Action action)
        {
            yield return routine;
            action();
        }
    }
}
