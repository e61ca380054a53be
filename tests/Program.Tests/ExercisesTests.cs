using System;
using System.IO;
using System.Linq;
using Assets.TreeView.Script;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZenFulcrum.EmbeddedBrowser;

namespace Program.Tests
{
    /// <summary>
    /// The subject exercises: the exercises page with its knowledge tree and buttons, the exercise browser
    /// scene and the homework. They begin behind the login's card check (StartBehindTheCardCheck) and then give the
    /// account the subject cards by their own call, since the shipped account has none and the page lists only the
    /// subjects of cards in force.
    /// </summary>
    public class ExercisesTests : StartScene, IDisposable
    {
        public ExercisesTests() => Reset();

        /// <summary>As a new process: no course list, selection or routing flags left by a test (before and after).</summary>
        internal static void Reset()
        {
            Data.exercisesCourseList = null;
            foreach (var type in new[] { typeof(Singleton<ExercisesManager>), typeof(Singleton<OtherInfoManager>), typeof(Singleton<VideoManager>) })
                type.GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            ExaminationManager.Get = null;
            ExaminationManagerBase.Instance = null;
            Director.isSubject = Director.inGame = Director.inExamination = false;
            Data.isSubjectExamination = Data.isExaminationScore = Data.isSubjectExaminationScore = false;
        }

        public new void Dispose()
        {
            Reset();
            base.Dispose();
        }

        /// <summary>Logs in behind the card check, gives the English and maths cards, and opens the exercises page.</summary>
        ExercisesPanel OpenExercises()
        {
            StartBehindTheCardCheck();
            long end = DateTimeOffset.Now.AddDays(30).ToUnixTimeSeconds();
            Data.loginData.data.card = new[] { "Exam", "Math" }
                .Select(id => new LoginData.DataObj.CardObj { id = id, endtime = end.ToString(), timeleft = 30 * 86400 }).ToList();
            Data.InitCardDic();
            Get<MainPanelCtrl>().OnExercisesClicked();
            return Shown();
        }

        /// <summary>The exercises page once it is shown with its tree and the chosen unit's counts.</summary>
        static ExercisesPanel Shown()
        {
            var panel = Get<ExercisesPanel>();
            Assert.True(RunFrames(() => panel.isActiveAndEnabled && panel.TreeView.treeViewItems.Count > 0 && panel.testButton.activeSelf, 30));
            return panel;
        }

        static TreeViewItem Item(ExercisesPanel panel, string name) => panel.TreeView.treeViewItems.Values.Single(i => i.Data.Name == name);

        static string Label(GameObject button) => button.GetComponentInChildren<TextMeshProUGUI>(true).text;

        static string Dialog() => CoreEngine.Get.confirmDialog != null && CoreEngine.Get.confirmDialog.activeSelf
            ? CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TextMeshProUGUI>().text : null;

        JToken Kept(string name) => JToken.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", name)));

        bool Loaded(string scene) => RunFrames(() => SceneManager.GetActiveScene().name == scene, 30);

        /// <summary>The reports of the mistakes page (MyInfo) once the tag it opened on has loaded.</summary>
        internal static MyInfo Reports()
        {
            var info = Get<MyInfo>();
            Assert.True(RunFrames(() => info.isActiveAndEnabled && !info.loadingObj.activeSelf, 30));
            return info;
        }

        [Fact]
        public void TheExercisesPageListsTheSubjectsTreeAndButtons()
        {
            var panel = OpenExercises();
            Assert.Equal(new[] { "英语", "数学" }, panel.subjectDropdown.options.Select(o => o.text));
            Assert.Equal("英语", panel.subjectDropdown.captionText.text);
            Assert.Equal(new[] { "小学", "初中" }, panel.pharseDropdown.options.Select(o => o.text));
            Assert.Equal("三年级", panel.gradeDropdown.captionText.text);
            Assert.Equal(new[] { "Unit 1 Hello", "Unit 2 School" }, panel.TreeView.treeViewItems.Values.Where(i => i.gameObject.activeSelf).Select(i => i.Data.Name));
            // The first unit is chosen: its test count; English has its mid-term and final tests.
            Assert.Equal("2", Label(panel.testButton));
            Assert.All(panel.examButtons, b => Assert.True(b.activeSelf));

            // Open the unit, choose a node: it has a PPT and a video, and its own counts.
            Item(panel, "Unit 1 Hello").ClickItem();
            Item(panel, "Greetings").ClickItem();
            Assert.True(RunFrames(() => panel.pptButton.activeSelf && Label(panel.testButton) == "1", 30));
            Assert.True(panel.videoButton.activeSelf);

            // Another grade: its own book.
            panel.gradeDropdown.value = 1;
            Assert.True(RunFrames(() => panel.TreeView.treeViewItems.Values.Any(i => i.Data.Name == "Unit 1 My family"), 30));

            // Maths: no homework, its own book.
            panel.subjectDropdown.value = 1;
            Assert.True(RunFrames(() => panel.TreeView.treeViewItems.Values.Any(i => i.Data.Name == "第一单元 加与减"), 30));
            Assert.False(panel.homeworkButton.activeSelf);

            // The mistakes button opens the exercise mistakes page: MyInfo, in the subject mode, on its wrong-topic notebook.
            panel.onMistakesButtonCilcked();
            Assert.Equal(Constants.AppPage.ExercisesMistakes, PageManager.Get.CurrentPage);
            var info = Reports();
            Assert.True(Director.isSubject && info.wrongTopicTagButton.select.activeSelf);
            Assert.True(Get<MyWrongTopics>().isActiveAndEnabled);
        }

        [Fact]
        public void TheTreeSelectsOneNodeOrSeveralWithoutTheirDescendants()
        {
            var panel = OpenExercises();
            Item(panel, "Unit 1 Hello").ClickItem();
            // The two toggles of one group: several units, the one unit's toggle goes off.
            panel.manyTog.OnPointerClick(null);
            Assert.False(panel.oneTog.isOn);
            Assert.False(Singleton<ExercisesManager>.Instance.IsOne);
            var manager = Singleton<ExercisesManager>.Instance;
            // Several: a node, then its parent takes its place; a descendant of a chosen node is refused.
            Item(panel, "Greetings").ClickItem();
            Assert.Equal(new[] { 1011 }, manager.TreeViewItem_UnitDic.Keys);
            Item(panel, "Unit 2 School").ClickItem();
            Item(panel, "Unit 1 Hello").ClickItem();
            Assert.Equal(new[] { 102, 101 }, manager.TreeViewItem_UnitDic.Keys);
            Assert.Equal(new[] { 1011, 1012 }, manager.TreeViewItem_UnitDic[101]);
            Item(panel, "Colours").ClickItem();
            Assert.Equal("所选节点已包含此节点，无需添加", Dialog());
            // The counts are those of both units, and the browser's page is asked for both.
            Assert.True(RunFrames(() => Label(panel.testButton) == "3", 30));
            Assert.Contains("POST /GetExercisesMouduleUrl {account=student1, tree_id=102,101}", ServerLog.ToString());
            // A second click takes a node out again; one node again.
            Item(panel, "Unit 2 School").ClickItem();
            Assert.Equal(new[] { 101 }, manager.TreeViewItem_UnitDic.Keys);
            panel.oneTog.OnPointerClick(null);
            Assert.True(manager.IsOne && !panel.manyTog.isOn);
            Assert.Equal(101, manager.TreeViewItem_Unit);
        }

        [Fact]
        public void AFinishedUnitIsLearntAgainAndTheResetKept()
        {
            var panel = OpenExercises();
            Item(panel, "Unit 1 Hello").ClickItem();
            Item(panel, "Colours").ClickItem();
            Assert.True(RunFrames(() => Dialog() == "您已完成本单元的学习，是否重新学习", 30));
            CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/YesButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(RunFrames(() => Dialog() == "重置成功", 30));
            Assert.Equal("1012", (string)Kept("exercises/units.json")[0]["tree_id"]);
            CoreEngine.Get.confirmDialog.SetActive(false);

            // The unit's counts are now those of a new one (read again as the reset kept them): practice opens.
            Item(panel, "Greetings").ClickItem();
            Item(panel, "Colours").ClickItem();
            Assert.True(RunFrames(() => ServerLog.ToString().Split("/GetExercisesMouduleUrl {account=student1, tree_id=1012}").Length == 3, 30));
            RunFrames(() => false, 0.2f);
            Assert.Null(Dialog());
            panel.onExamButtonCilcked();
            Assert.True(Loaded("ExercisesScene"));
        }

        [Fact]
        public void TheExerciseBrowserOpensEachMoldsPageAndPostsThePPTTime()
        {
            var panel = OpenExercises();
            Item(panel, "Unit 1 Hello").ClickItem();
            Item(panel, "Greetings").ClickItem();
            Assert.True(RunFrames(() => panel.pptButton.activeSelf, 30));

            // Practice (mold 1): the exercise page of the node.
            panel.onExamButtonCilcked();
            Assert.True(Loaded("ExercisesScene"));
            var browser = Get<Browser>();
            Assert.True(RunFrames(() => browser.IsLoaded, 30));
            Assert.EndsWith("/GetExercisesExamUrl?account=student1&treeid=1011&mold=1", browser.Url);
            Assert.Equal("Greetings", Get<ExercisesCtrl>().titText.text);
            Get<ExercisesCtrl>().onQuitButtonClicked();
            Assert.True(Loaded("AppMain"));
            panel = Shown();
            Assert.True(RunFrames(() => panel.pptButton.activeSelf, 30));

            // The test (mold 2): the test page of the node.
            panel.onTestButtonCilcked();
            Assert.True(Loaded("ExercisesScene"));
            browser = Get<Browser>();
            Assert.True(RunFrames(() => browser.IsLoaded, 30));
            Assert.EndsWith("/GetExercisesExamUrl?account=student1&treeid=1011&mold=2", browser.Url);
            Get<ExercisesCtrl>().onQuitButtonClicked();
            Assert.True(Loaded("AppMain"));
            panel = Shown();
            Assert.True(RunFrames(() => panel.pptButton.activeSelf, 30));

            // The PPT (mold 3): its slides, timed; quitting posts the time, which is kept.
            panel.onPPTButtonCilcked();
            Assert.True(Loaded("ExercisesScene"));
            browser = Get<Browser>();
            Assert.True(RunFrames(() => browser.IsLoaded, 30));
            Assert.Contains("GET /exercises/ppt/1011.html -> 200", ServerLog.ToString());
            RunFrames(() => false, 2.5f);
            Get<ExercisesCtrl>().onQuitButtonClicked();
            Assert.True(Loaded("AppMain"));
            var time = Kept("exercises/ppttime.json")[0];
            Assert.Equal(1011, (int)time["nodeId"]);
            Assert.InRange((int)time["sec"], 2, 3);

            // Maths' test (mold 5): the maths page.
            panel = Shown();
            panel.subjectDropdown.value = 1;
            Assert.True(RunFrames(() => panel.TreeView.treeViewItems.Values.Any(i => i.Data.Name == "第一单元 加与减"), 30));
            panel.onExamButton(2);
            Assert.True(Loaded("ExercisesScene"));
            browser = Get<Browser>();
            Assert.True(RunFrames(() => browser.IsLoaded, 30));
            Assert.EndsWith("/GetExercisesMathExamUrl?account=student1&subjectId=2&bookVerId=201&gradeId=3&mold=2", browser.Url);
        }

        [Fact]
        public void TheVideoButtonPlaysTheNodesVideoToItsEndBackOnTheExercisesPage()
        {
            var panel = OpenExercises();
            Item(panel, "Unit 1 Hello").ClickItem();
            Item(panel, "Greetings").ClickItem();
            Assert.True(RunFrames(() => panel.videoButton.activeSelf, 30));
            panel.onVideoButtonCilcked();
            Assert.True(Loaded("VideoGame"));
            Assert.Equal("http://media.learning-assets.example/exercises/video/1011.mp4", Singleton<VideoManager>.Instance.url);
            // Served as a placeholder movie of 2 s, it plays to its end, which goes back to the exercises page.
            var video = Get<VideoGame>();
            Assert.True(RunFrames(() => video.player.isPlaying, 1));
            Assert.Equal(2, video.player.length);
            Assert.Contains("GET /exercises/video/1011.mp4 -> 200", ServerLog.ToString());
            Assert.True(RunFrames(() => PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.Exercises
                && Get<ExercisesPanel>().isActiveAndEnabled, 3));
        }

        [Fact]
        public void TheMidTermTestAndTheChosenUnitsTestLoadTheirPapers()
        {
            var panel = OpenExercises();
            // The mid-term test: the first half of the units.
            panel.onExamButton(1);
            Assert.True(Loaded("ExaminationScene"));
            Assert.True(Data.isSubjectExamination && Director.inExamination);
            var paper = ExaminationManager.Get.GetExamNormalData();
            Assert.Equal("subject-301-3-1", paper.paperID);
            Assert.Equal(2, paper.tp[0].topic.Count);
            Assert.Equal("英语人教版三年级期中测试", ExaminationManager.Get.examinationPaperData.tpName);
        }

        [Fact]
        public void AChosenUnitsTestHoldsTheUnitsTicked()
        {
            var panel = OpenExercises();
            panel.onExamButton(0);
            var units = panel.unitPanel;
            Assert.True(units.gameObject.activeSelf);
            var toggles = units.GetComponentsInChildren<Toggle>().Where(t => t != units.allToggle).ToList();
            Assert.Equal(new[] { "Unit 1 Hello", "Unit 2 School" }, toggles.Select(t => t.GetComponentInChildren<TextMeshProUGUI>().text));
            toggles[1].isOn = true;
            units.onExamButtonClicked();
            Assert.True(Loaded("ExaminationScene"));
            Assert.Contains("units=102", ServerLog.ToString());
            Assert.Equal("subject-301-3-0-102", ExaminationManager.Get.GetExamNormalData().paperID);
            Assert.Single(ExaminationManager.Get.GetExamNormalData().tp[0].topic);
        }

        [Fact]
        public void HomeworkIsListedSortedStartedItsScoreKeptAndReviewed()
        {
            var panel = OpenExercises();
            Assert.True(RunFrames(() => panel.homeworkButton.activeSelf, 30));
            panel.onHomeworkButtonClicked();
            var pane = panel.homeworkPane;
            // The row template hides on the pane's first frame.
            Assert.True(RunFrames(() => !pane.exercisesExamItem.gameObject.activeSelf, 1));
            string[] Names() => pane.GetComponentsInChildren<ExaminationRecordItem>().Select(r => r.GetComponentInChildren<TextMeshProUGUI>().text).ToArray();
            // By name, first descending, then (the same column again) ascending; then by score, still ascending.
            Assert.Equal(new[] { "Unit 2 课后作业", "Unit 1 课后作业" }, Names());
            var sort = pane.transform.Find("Sort");
            sort.Find("0").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(new[] { "Unit 1 课后作业", "Unit 2 课后作业" }, Names());
            sort.Find("5").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(new[] { "Unit 2 课后作业", "Unit 1 课后作业" }, Names());
            var row = pane.GetComponentsInChildren<ExaminationRecordItem>()[1];
            Assert.Equal(new[] { "Unit 1 课后作业", "10分钟", "2026-12-01", "王老师", "20" }, row.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));

            // Start one: its paper, then the exam scene in subject mode.
            row.GetComponent<Button>().onClick.Invoke();
            Assert.True(Loaded("ExaminationScene"));
            Assert.Contains("POST /GetExercisesHomeworkExamUrl {paperID=hw-2026-01} -> 200", ServerLog.ToString());
            Assert.True(Director.isSubject && Director.inExamination);
            Assert.Equal("hw-2026-01", ExaminationManager.Get.GetExamNormalData().paperID);
            Assert.Equal(2, ExaminationManager.Get.GetExamNormalData().tp[0].topic.Count);

            // Answer the first question right and the second wrong; the scene's submit posts the score in subject mode
            // (SaveExercisesHomeworkExamUrl): it is kept, and the list reads the paper back as done.
            Assert.True(RunFrames(() => ExaminationManager.Get.problemObjList.Count == 2, 30));
            Choose(0, "A");
            Choose(1, "B");
            var exam = ExaminationCtrl.Instance;
            exam.OnSubmitButtonClicked();
            Assert.True(RunFrames(() => File.Exists(Path.Combine(DataFolder, "accounts", "student1", "exercises", "homework.json")), 30));
            var kept = Kept("exercises/homework.json")[0];
            Assert.Equal(("hw-2026-01", 10f, "A", "B"), ((string)kept["pid"], (float)kept["score"], (string)kept["details"]["data"][0]["answers1"][0], (string)kept["details"]["data"][1]["answers1"][0]));
            Assert.True(RunFrames(() => exam.uploadDataCtrl.uploadSuccessObj.activeSelf, 30));
            exam.OnBackButtonClicked();
            Assert.True(Loaded("AppMain"));
            panel = Shown();
            var papers = (System.Collections.Generic.List<ExaminationPaperData>)Field(panel.homeworkPane, "examinationList");
            Assert.True(RunFrames(() => papers != null && panel.homeworkPane.GetExaminationListCount() == 2 && ServerLog.ToString().Split("POST /GetExercisesHomeworkListUrl").Length == 3, 30));
            papers = (System.Collections.Generic.List<ExaminationPaperData>)Field(panel.homeworkPane, "examinationList");
            Assert.Equal("1", papers.Single(p => p.paperID == "hw-2026-01").status);

            // The homework report (the exam report's homework tag, over today): the paper done opens for review, its
            // questions with the answers given.
            panel.onMistakesButtonCilcked();
            var info = Reports();
            info.wrongHomeworkTagButton.onClick.Invoke();
            var homework = Get<MyHomework>();
            homework.GetComponentsInChildren<TagButton>().Single(t => t.name == "homeworkProgressTag").onClick.Invoke();
            var done = Get<HomeworkPane_Progress>();
            Assert.True(RunFrames(() => done.GetComponentsInChildren<Button>().Length == 1, 30));
            var doneRow = done.GetComponentsInChildren<Button>().Single();
            Assert.Equal("Unit 1 课后作业", doneRow.GetComponentInChildren<TextMeshProUGUI>().text);
            doneRow.onClick.Invoke();
            Assert.True(Loaded("ExaminationScene"));
            Assert.Contains("POST /GetExercisesHomeworkPaperExamUrl {account=student1, id=1} -> 200", ServerLog.ToString());
            Assert.True(Data.isExaminationScore && ExaminationManagerBase.Instance.isLookAnswer);
            var topics = ExaminationManager.Get.GetExamNormalData().tp[0].topic;
            Assert.Equal(new[] { "A", "B" }, topics.Select(t => t.single.userAnswers[0]));
            Assert.Equal(new[] { true, false }, topics.Select(t => t.single.isRight));
        }

        /// <summary>Chooses an option of a question of the exam scene's paper.</summary>
        static void Choose(int topic, string option) =>
            ExaminationManager.Get.problemObjList[topic].GetComponentsInChildren<Toggle>().First(t => t.name == option).isOn = true;

        [Fact]
        public void TheSubjectStatisticsListTheKeptTestsAndTheirUnitsAndATestOpensForReview()
        {
            // The English mid-term test taken in the exam scene (one right, one wrong): its submit posts the test
            // (SaveSubjectExaminationScoreUrl), kept by the server in subject/exams.json.
            OpenExercises().onExamButton(1);
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "ExaminationScene" && ExaminationCtrl.Instance != null && ExaminationManager.Get.problemObjList.Count == 2, 30));
            Choose(0, "A");
            Choose(1, "B");
            RunFrames(() => false, 1.5f);
            var scene = ExaminationCtrl.Instance;
            scene.OnSubmitButtonClicked();
            Assert.True(RunFrames(() => File.Exists(Path.Combine(DataFolder, "accounts", "student1", "subject", "exams.json")), 30));
            var test = (JObject)Kept("subject/exams.json").Single();
            Assert.Equal((3, 301, 3, 1, 10f), ((int)test["subjectId"], (int)test["bookVerId"], (int)test["gradeId"], (int)test["mold"], (float)test["score"]));
            Assert.True(RunFrames(() => scene.uploadDataCtrl.uploadSuccessObj.activeSelf, 30));
            scene.OnBackButtonClicked();
            Assert.True(Loaded("AppMain"));
            // The exam report (the mistakes page's exam tag), on the last week.
            Shown().onMistakesButtonCilcked();
            var info = Reports();
            var calendar = info.GetComponentInChildren<MyCalendar>(true);   // the exam report's own (the mistakes page has one too)
            calendar.Set(false, DateTime.Today.AddDays(-7), DateTime.Today);
            info.examTagButton.onClick.Invoke();
            var exam = Get<MyExamination>();
            Assert.Equal(new[] { "英语", "数学" }, exam.subjectDp.options.Select(o => o.text));

            var tags = exam.GetComponentsInChildren<TagButton>();
            // The report opens on the tests' list, of maths first (the subject chosen last), then of English.
            var progress = Get<ExaminationPane_Progress>();
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("subjectId=2} -> 200"), 30));
            Assert.Empty(progress.GetComponentsInChildren<Button>());
            exam.subjectDp.value = 0;
            Assert.True(RunFrames(() => progress.GetComponentsInChildren<Button>().Length == 1, 30));
            var row = progress.GetComponentsInChildren<Button>().Single();
            var columns = row.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToArray();
            Assert.Equal(new[] { "英语人教版三年级期中测试", DateTime.Today.ToString("yyyy-MM-dd"), "50%" }, new[] { columns[0], columns[1], columns[3] });
            Assert.Matches("^00:0[1-3]$", columns[2]);
            // Dates that end yesterday hold no test.
            calendar.Set(false, DateTime.Today.AddDays(-7), DateTime.Today.AddDays(-1));
            exam.OnButtonClicked(tags.Single(t => t.name == "progressTag"));
            Assert.True(RunFrames(() => ServerLog.ToString().Split("GetSubjectExaminationScoreUrl").Length == 4, 30));
            RunFrames(() => false, 0.2f);
            Assert.Empty(progress.GetComponentsInChildren<Button>());
            calendar.Set(false, DateTime.Today.AddDays(-7), DateTime.Today);

            exam.OnButtonClicked(tags.Single(t => t.name == "knowledgeTag"));
            var knowledge = Get<ExaminationPane_Knowledge>();
            Assert.True(RunFrames(() => knowledge.prefab.parent.childCount == 2, 30));
            Assert.Equal(new[] { "人教版三年级", "Unit 1 Hello", "2", "1" },
                knowledge.prefab.parent.GetChild(1).GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
            Assert.False(progress.gameObject.activeSelf);

            // A test opens for review: its questions with the answers given.
            exam.OnButtonClicked(tags.Single(t => t.name == "progressTag"));
            Assert.True(RunFrames(() => progress.GetComponentsInChildren<Button>().Length == 1 && ServerLog.ToString().Split("GetSubjectExaminationScoreUrl").Length == 5, 30));
            row = progress.GetComponentsInChildren<Button>().Single();
            row.onClick.Invoke();
            Assert.True(Loaded("ExaminationScene"));
            Assert.Contains("POST /GetSubjectExaminationScoreDataUrl {rid=1} -> 200", ServerLog.ToString());
            Assert.True(ExaminationManagerBase.Instance.isLookAnswer && Data.isSubjectExaminationScore);
            var topics = ExaminationManager.Get.GetExamNormalData().tp[0].topic;
            Assert.Equal(new[] { "A", "B" }, topics.Select(t => t.single.userAnswers[0]));
            Assert.Equal(new[] { true, false }, topics.Select(t => t.single.isRight));
            Assert.Equal("英语人教版三年级期中测试", ExaminationManager.Get.GetExamNormalData().tpName);

            // Back from the review: the mistakes page again, on the exam report's list of tests.
            ExaminationCtrl.Instance.OnBackButtonClicked();
            Assert.True(Loaded("AppMain"));
            info = Reports();
            Assert.Equal(Constants.AppPage.ExercisesMistakes, PageManager.Get.CurrentPage);
            Assert.True(info.examTagButton.select.activeSelf && Get<ExaminationPane_Progress>().isActiveAndEnabled);
            Assert.False(Data.isSubjectExaminationScore);
        }
}
}
