using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>The task page (学习计划): the plan toggle, the day-by-day plan, running a task, the new AI plan.</summary>
    public class StudyPlanTests : StartScene, System.IDisposable
    {
        /// <summary>A task leaves its flags set for the app's next scene; the next test starts the app anew.</summary>
        void System.IDisposable.Dispose()
        {
            Director.isTask = false;
            Data.taskConfig = -1;
            Data.cardObj = null;
            Dispose();
        }

        /// <summary>Opens the task page from the main menu, behind the login's card check, as a new start of the app.</summary>
        TaskManager OpenTaskPage()
        {
            Data.taskConfig = -1;
            Data.taskCourseList = null;
            Data.cardObj = null;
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

        /// <summary>Goes back to the task page, which fetches and builds the plan anew.</summary>
        List<TaskItem> BackToTheTaskPage(TaskPanel panel)
        {
            var before = panel.dayItems[0];
            PageManager.Get.ChangePage(Constants.AppPage.Task);
            Assert.True(RunFrames(() => panel.dayItems.Count == 2 && panel.dayItems[0] != before, 5));
            RunFrames(() => false, 1);
            return panel.dayItems[0].taskItems;
        }

        string Dialog() => CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TextMeshProUGUI>().text;

        [Fact]
        public void ATaskDownloadsItsBookFirstThenStartsItsGameAndItsResultShowsItDone()
        {
            OpenTaskPage();
            var panel = Get<TaskPanel>();
            Assert.True(RunFrames(() => panel.dayItems != null && panel.dayItems.Count == 2, 5));
            // Behind the card check: the test opens the textbook card, which the shipped account lacks.
            Data.CardDic[Constants.CardList[1]] = true;
            var words = panel.dayItems[0].taskItems[3];
            Assert.True(words.DownloadButton.gameObject.activeSelf);
            words.onButtonClicked();
            Assert.Equal("当前课本未下载，请前往点击下载按钮下载", Dialog());

            words.DownloadButton.onClick.Invoke();
            Assert.True(RunFrames(() => words.hintText.text == "已下载", 5));
            Assert.True(File.Exists(Path.Combine(Data.filePath, "school_pep_3.ab")));
            Assert.Equal("1", Data.FindVersion("school_pep_3").version);
            Assert.False(panel.dayItems[1].taskItems[0].DownloadButton.gameObject.activeSelf);

            words.onButtonClicked();
            Assert.True(RunFrames(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "AppMain", 5));
            Assert.Equal("WordChecker", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.True(Director.isTask);
            Assert.Equal("d1-wordtest", Data.taskScoreObj.uniqueID);

            // The word test (the WordChecker scene's own job) ends as WordCheckerCtrl.EndGame does: it saves the
            // task's result and goes back to AppMain.
            Data.taskScoreObj.score = 80;
            Data.taskScoreObj.spend_time = 120;
            bool saved = false;
            Make<UnityEngine.UI.Image>("WordCheckerCtrl").StartCoroutine(Then(WebTools.SaveTaskData(), () => saved = true));
            Assert.True(RunFrames(() => saved, 5));
            Assert.Contains("\"uniqueID\": \"d1-wordtest\"", Kept("planresults.json"));
            // Back from a task, AppMain opens the task page again.
            Director.QuitGame();
            Assert.True(RunFrames(() => PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.Task, 5));
            panel = Get<TaskPanel>();
            Assert.True(RunFrames(() => panel.dayItems != null && panel.dayItems.Count == 2 && panel.dayItems[0].taskItems.Count == 7, 5));
            Assert.Equal("80", panel.dayItems[0].taskItems[3].scoreText.text);
            Assert.Equal("2.0min", panel.dayItems[0].taskItems[3].timeText.text);
            Assert.Equal("14%", panel.dayItems[0].planText.text);
            Assert.False(Director.isTask);
        }

        [Fact]
        public void EachTaskTypeNeedsItsCardAndOpensWhatItsCodeNamesBehindIt()
        {
            OpenTaskPage();
            var panel = Get<TaskPanel>();
            Assert.True(RunFrames(() => panel.dayItems != null && panel.dayItems.Count == 2, 5));
            var tasks = panel.dayItems[0].taskItems;
            const string refusal = "此课程未开通，或课程卡已过期";
            // The shipped account has no card: every type but the review and the word coach is refused.
            foreach (var task in tasks)
            {
                CoreEngine.Get.confirmDialog?.SetActive(false);
                task.onButtonClicked();
                Assert.Equal(refusal, Dialog());
            }

            // Behind the card check, each card opens its own types (the test's own calls open them).
            Data.CardDic[Constants.CardList[1]] = true;
            CoreEngine.Get.confirmDialog?.SetActive(false);
            tasks[0].onButtonClicked();
            Assert.Equal("当前课本未下载，请前往点击下载按钮下载", Dialog());
            tasks[4].onButtonClicked();
            Assert.Equal(refusal, Dialog());

            Data.CardDic[Constants.CardList[0]] = true;
            tasks[5].onButtonClicked();
            Assert.True(RunFrames(() => PageManager.Get.CurrentPage == Constants.AppPage.WitRead, 2));
            Assert.Equal(0, Field(Get<WitRMainBar>(), "Csenum"));
            tasks = BackToTheTaskPage(panel);

            // The IPA tasks open only with the card that grants every module.
            Data.cardObj = new LoginData.DataObj.CardObj();
            tasks[6].onButtonClicked();
            Assert.True(RunFrames(() => PageManager.Get.CurrentPage == Constants.AppPage.IPA, 2));
            Data.cardObj = null;
            tasks = BackToTheTaskPage(panel);

            Data.CardDic[Constants.CardList[5]] = true;
            // The exam's paper is asked of the server through the paper loader; the account has none of that id.
            CoreEngine.Get.confirmDialog?.SetActive(false);
            tasks[4].onButtonClicked();
            Assert.True(RunFrames(() => CoreEngine.Get.confirmDialog.activeSelf, 5));
            Assert.Equal("试卷不存在", Dialog());
            Assert.Contains("moniyi-2020-sannianji-written", ServerLog.ToString());
            Assert.False(Director.isTask);
        }

        [Fact]
        public void TheAIPlanOpensTheWordCoachListsItsTasksByUnitAndNextWaitsForTheUnitsToBeDone()
        {
            var manager = OpenTaskPage();
            manager.button.onClick.Invoke();
            var pane = Get<NewTaskPane>();
            var items = new System.Func<NewTaskItem[]>(() => pane.GetComponentsInChildren<NewTaskItem>());
            Assert.True(RunFrames(() => items().Length == 5, 5));
            // The coach is opened for the account with its password's md5 first, and kept.
            Assert.Contains("POST /SetCheckCourse {account=student1, password=5ebe2294ecd0e0f08eab7690d2a6ee69}", ServerLog.ToString());
            Assert.True(File.Exists(Path.Combine(DataFolder, "accounts", "student1", "wordcoach.json")));
            Assert.Equal(new[] { "入门测试", "单词听力", "单词阅读", "单词口语", "单元闯关" }, items().Select(i => i.taskStructObj.moduleName));
            Assert.Equal(NewTaskUnitType.wordListening, items()[1].unitType);
            Assert.Equal("单词听力", items()[1].tagText.text);
            Assert.Equal("三年级Unit 1", items()[1].nameText.text);
            Assert.Equal("2.0min", items()[1].timeText.text);
            var units = pane.unitItem.transform.parent.Cast<Transform>().Where(t => t.name.StartsWith("unitItem(")).ToArray();
            Assert.Equal("人教版三年级Unit 1学习    学习进度0%", units[0].GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.Equal(4, units[0].GetChild(1).childCount);
            Assert.True(pane.nextButton.activeSelf);

            // Next, while the units' tasks are not done, answers so.
            pane.onNextButton();
            Assert.True(RunFrames(() => CoreEngine.Get.confirmDialog != null && CoreEngine.Get.confirmDialog.activeSelf, 5));
            Assert.Equal("当前单元任务未全部完成", Dialog());

            // The next visit finds the coach open and asks for the tasks at once.
            PageManager.Get.ChangePage(Constants.AppPage.MainMenu);
            RunFrames(() => false, 0.5f);
            Get<MainPanelCtrl>().onTaskButtonClicked();
            Assert.True(RunFrames(() => ServerLog.ToString().Split('\n').Count(l => l.StartsWith("POST /GetNewTask ")) >= 2, 5));
            Assert.Single(ServerLog.ToString().Split('\n'), l => l.StartsWith("POST /SetCheckCourse"));
        }

        [Fact]
        public void WhenAllUnitsAreDoneNextOffersTheCoursesAndTheChosenUnitsStartTestIsKeptAndListed()
        {
            var manager = OpenTaskPage();
            manager.button.onClick.Invoke();
            var pane = Get<NewTaskPane>();
            Assert.True(RunFrames(() => pane.GetComponentsInChildren<NewTaskItem>().Length == 5, 5));
            // Each task ends as the games' score panels end it: its score posted by SetNewTaskScore.
            PostTaskScores(pane.GetComponentsInChildren<NewTaskItem>().Select(i => i.taskStructObj.taskId).ToArray());

            // All units done: next answers 201 and the course list (NewTaskResetUrl) opens the course pane.
            pane.onNextButton();
            var course = Get<TaskCoursePane>();
            Assert.True(RunFrames(() => course.gameObject.activeInHierarchy, 5));
            Assert.Contains("POST /NewTaskResetUrl", ServerLog.ToString());
            Assert.Equal(new[] { "空", "人教版" }, course.courseDrop.options.Select(o => o.text));
            course.onButtonClicked();
            Assert.Equal("请选择课本", course.Bar_Hint.GetComponent<TextMeshProUGUI>().text);
            // The chosen unit's start test (SetPlanCourseUrl) opens in the examination scene.
            TakeTheStartTestOf(course, 1);
            Assert.Contains("POST /SetPlanCourseUrl {account=student1, courseId=SCHOOL_PEP_3, gradeId=3, unitName=Unit 1}", ServerLog.ToString());
            var exam = Get<ExaminationCtrl>();
            var options = new System.Func<ExamSelectTextOptionCtrl[]>(() => Object.FindObjectsOfType<ExamSelectTextOptionCtrl>());
            Assert.True(RunFrames(() => options().Length == 6, 5));
            options()[0].GetComponent<UnityEngine.UI.Toggle>().isOn = true;   // the first question's right answer, A
            exam.OnSubmitButtonClicked();
            Assert.True(RunFrames(() => File.Exists(Path.Combine(DataFolder, "accounts", "student1", "plancourse.json")) && Kept("plancourse.json").Contains("score"), 5));
            Assert.True(Kept("plancourse.json").Contains("\"score\":50"), Kept("plancourse.json"));

            // Back on the task page the plan is the chosen course from Unit 1 on, its start test done with the kept score.
            exam.OnBackButtonClicked();
            Assert.True(RunFrames(() => PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.Task, 30));
            pane = Get<NewTaskPane>();
            Assert.True(RunFrames(() => pane.GetComponentsInChildren<NewTaskItem>().Length == 5, 30));
            var items = pane.GetComponentsInChildren<NewTaskItem>();
            Assert.Equal("nt-start-pep3-u1", items[0].taskStructObj.taskId);
            Assert.Equal("50", items[0].scoreText.text);
            Assert.Equal(new[] { "90", "90", "90", "90" }, items.Skip(1).Select(i => i.scoreText.text));
        }

        /// <summary>
        /// Unit 2's start test writes each word as heard (listenWrite): the word is not shown, its box plays the word's
        /// audio from the word bundle when the player selects it, and the word typed is scored against it and kept.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AStartTestsWordWrittenAsHeardIsScoredAndKept(bool right)
        {
            OpenTaskPage().button.onClick.Invoke();
            var pane = Get<NewTaskPane>();
            Assert.True(RunFrames(() => pane.GetComponentsInChildren<NewTaskItem>().Length == 5, 5));
            PostTaskScores(pane.GetComponentsInChildren<NewTaskItem>().Select(i => i.taskStructObj.taskId).ToArray());
            pane.onNextButton();
            var course = Get<TaskCoursePane>();
            Assert.True(RunFrames(() => course.gameObject.activeInHierarchy, 5));
            TakeTheStartTestOf(course, 2);
            Assert.True(RunFrames(() => ExaminationManager.Get.problemObjList.Count == 4, 10));
            Assert.Contains("unitName=Unit 2", ServerLog.ToString());

            var player = new Player.PlayerConsole(new StringReader(""), TextWriter.Null);
            var words = ExaminationManager.Get.problemObjList.Select(o => o.GetComponent<ExaminationTopicBase>()).Where(t => t.topic.typeid == "listenWrite").ToArray();
            for (int i = 0; i < words.Length; i++)
            {
                var topic = words[i];
                var word = topic.topic.single.answers[0];
                Assert.DoesNotContain(topic.GetComponentsInChildren<TMP_Text>(), t => t.gameObject.activeInHierarchy && t.text.Contains(word));
                var input = topic.GetComponentInChildren<UnityEngine.UI.InputField>();
                Assert.True(RunFrames(() => !AudioController.Instance.isPlaying, 5));
                player.Execute("click " + string.Join("/", input.GetComponentsInParent<Transform>().Reverse().Select(t => t.name)) + "#" + i);
                Assert.True(AudioController.Instance.isPlaying);
                Assert.Equal(word, AudioController.Instance.AudioSource.clip.name);
                input.text = right ? word : "wrong";
                input.onEndEdit.Invoke(input.text);
            }
            Get<ExaminationCtrl>().OnSubmitButtonClicked();
            // Two of the four questions (the words) right: 50; both wrong: 0.
            Assert.True(RunFrames(() => File.Exists(Path.Combine(DataFolder, "accounts", "student1", "plancourse.json")) && Kept("plancourse.json").Contains("score"), 5));
            var kept = Newtonsoft.Json.Linq.JObject.Parse(Kept("plancourse.json"));
            Assert.Equal(right ? 50 : 0, (int)kept["score"]);
            Assert.Contains(right ? "\"cat\"" : "\"wrong\"", (string)kept["answers"]);
        }

        [Fact]
        public void AUnitExercisesTaskOpensItsPaperByTaskIdItsKeptScoreShowsItDoneAndTheStartTestAfterTheUnitIsKeptAsSuch()
        {
            var manager = OpenTaskPage();
            manager.button.onClick.Invoke();
            var items = new System.Func<NewTaskItem[]>(() => Get<NewTaskPane>().GetComponentsInChildren<NewTaskItem>());
            Assert.True(RunFrames(() => items().Length == 5, 5));
            var exercises = items()[4];
            Assert.Equal(NewTaskUnitType.unitExercises, exercises.unitType);
            Assert.Equal("单词教练 单元闯关", exercises.tagText.text);
            // A word coach task: no card decides it (ClassOK), so it opens without one.
            exercises.onButtonClicked();
            Assert.True(RunFrames(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ExaminationScene", 10));
            Assert.Contains("POST /GetNewTaskUnitExam {account=student1, taskId=nt-u1-exercises} -> 200", ServerLog.ToString());
            // The paper's score is kept as the task's (SetNewTaskUnitExam), with the answers.
            var exam = SubmitTheFirstRightAsUnitExam("nt-u1-exercises");
            Assert.Equal("三年级Unit 1 单元闯关", exam.titleText.text);

            // Back on the task page the task shows its score and the unit its progress.
            exam.OnBackButtonClicked();
            Assert.True(RunFrames(() => PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.Task && items().Length == 5 && items()[4].scoreText.text == "50", 5));
            var unit = Get<NewTaskPane>().unitItem.transform.parent.Cast<Transform>().First(t => t.name.StartsWith("unitItem("));
            Assert.Equal("人教版三年级Unit 1学习    学习进度25%", unit.GetComponentInChildren<TextMeshProUGUI>().text);
            // The page stays (the intro video, which ends into the login page, plays only at the app's start).
            Assert.False(RunFrames(() => PageManager.Get.CurrentPage != Constants.AppPage.Task, 6));

            // The unit's other tasks end as the games' score panels end them; then, in the same run, next, the course
            // pane and the chosen unit's start test, answered wrong (B).
            PostTaskScores("nt-u1-listening", "nt-u1-reading", "nt-u1-speaking");
            Get<NewTaskPane>().onNextButton();
            var course = Get<TaskCoursePane>();
            Assert.True(RunFrames(() => course.gameObject.activeInHierarchy, 5));
            TakeTheStartTestOf(course, 1);
            var options = new System.Func<ExamSelectTextOptionCtrl[]>(() => Object.FindObjectsOfType<ExamSelectTextOptionCtrl>());
            Assert.True(RunFrames(() => options().Length == 6, 5));
            options()[1].GetComponent<UnityEngine.UI.Toggle>().isOn = true;
            Get<ExaminationCtrl>().OnSubmitButtonClicked();
            // The start test is kept as such (SetPlanCourseScoreUrl); the unit exam keeps its score and answer.
            Assert.True(RunFrames(() => Kept("plancourse.json").Contains("\"score\":0"), 5));
            Assert.Single(ServerLog.ToString().Split('\n'), l => l.StartsWith("POST /SetNewTaskUnitExam"));
            Assert.Equal("A", (string)Newtonsoft.Json.Linq.JObject.Parse(Kept("taskscores.json"))["nt-u1-exercises"]["result"]["data"][0]["answers"][0][0]);
        }

        /// <summary>The tasks end as the games' score panels end them: their scores posted by SetNewTaskScore.</summary>
        void PostTaskScores(params string[] taskIds)
        {
            int posted = 0;
            foreach (var taskId in taskIds)
                Make<UnityEngine.UI.Image>("Ending").StartCoroutine(WebTools.SendData(Constants.SetNewTaskScore, new Dictionary<string, string>
                    { { "account", "student1" }, { "score", "90" }, { "duration", "60" }, { "taskId", taskId } }, _ => posted++));
            Assert.True(RunFrames(() => posted == taskIds.Length, 5));
        }

        /// <summary>The course pane's choice of PEP 3's unit (its place in the unit list) confirmed: its start test opens.</summary>
        void TakeTheStartTestOf(TaskCoursePane course, int unit)
        {
            course.courseDrop.value = 1;
            course.gradeDrop.value = 1;
            course.unitDrop.value = unit;
            course.onButtonClicked();
            CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/YesButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(RunFrames(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ExaminationScene", 10));
        }

        /// <summary>
        /// The examination scene's paper of two questions, the first answered right (A) and submitted: kept as the task's
        /// unit exam (SetNewTaskUnitExam) with score 50 and the answer.
        /// </summary>
        ExaminationCtrl SubmitTheFirstRightAsUnitExam(string taskId)
        {
            var exam = Get<ExaminationCtrl>();
            var options = new System.Func<ExamSelectTextOptionCtrl[]>(() => Object.FindObjectsOfType<ExamSelectTextOptionCtrl>());
            Assert.True(RunFrames(() => options().Length == 6, 5));
            options()[0].GetComponent<UnityEngine.UI.Toggle>().isOn = true;
            exam.OnSubmitButtonClicked();
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("POST /SetNewTaskUnitExam"), 5));
            Assert.Contains("taskId=" + taskId + ", score=50", ServerLog.ToString());
            var kept = Newtonsoft.Json.Linq.JObject.Parse(Kept("taskscores.json"))[taskId];
            Assert.Equal(50, (int)kept["score"]);
            Assert.Equal("A", (string)kept["result"]["data"][0]["answers"][0][0]);
            return exam;
        }

        static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, System.Action action)
        {
            yield return routine;
            action();
        }
    }
}
