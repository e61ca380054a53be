/*
 * Drives the examination papers and mistakes pages and ExaminationScene as a student would, from
 * behind the card checks. The helpers chain into each test: OpenExaminationPanel reaches the
 * examination page with its three assigned rows, and OpenPaper opens one of them into the scene.
 * Rows, Texts, Topics and ChooseIn read and answer the views. A typical test answers a paper,
 * submits it and waits for the upload to succeed, then goes back to the page. From there it
 * inspects the lists, the mistakes page or the read-only review. The checks read the requests in
 * ServerLog and the JSON files kept under the account.
 */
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
            // The exam page is opened first, because the examination page is reached only through
            // its button.
            PageManager.Get.ChangePage(Constants.AppPage.Exam);
            Get<ExamPanel>().onExaminationButtonClicked();
            // The button handler switches the page at once, so no wait is needed here.
            Assert.Equal(Constants.AppPage.Examination, PageManager.Get.CurrentPage);
            var panel = Get<ExaminationPanel>();
            // The rows are filled after the page opens, so this waits for the three assigned
            // papers; the tests below rely on that count.
            Assert.True(Until(() => Rows(panel.examScroll).Length == 3));
            return panel;
        }

        /// <summary>The rows of a list (the copies of its template, which stays first).</summary>
        static ExaminationRecordItem[] Rows(GameObject list) =>
            list.GetComponentsInChildren<ExaminationRecordItem>().Where(r => r.name.EndsWith("(Clone)")).ToArray();

        /// <summary>
        /// A row's texts in child order; for an assigned paper, index 4 is the status shown with
        /// its colour tag.
        /// </summary>
        static string[] Texts(ExaminationRecordItem row) => row.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToArray();

        [Fact]
        public void TheExaminationPapersListTheAssignedPublicAndScoredPapersSortAndOpenOne()
        {
            var panel = OpenExaminationPanel();
            // The row is picked by paper id, because the list order changes with sorting.
            var first = Rows(panel.examScroll).Single(r => r.GetPaperData().paperID == "101");
            Assert.Equal(new[] { "第一单元测试", "10分钟", "2026-12-01", "王老师", "<#FF3A3A>未完成</color>" }, Texts(first));
            // Sorted by name; the same header sorts the other way, another header by its column.
            string Order() => string.Join(",", Rows(panel.examScroll).Select(r => Texts(r)[3]));
            // Order joins column 3 of every row as a fingerprint of the current row order.
            var byName = Order();
            // The header button is found by its child name and clicked with a null pointer event.
            void SortBy(string column) => panel.sortObj.transform.parent.Find(column).GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
            SortBy("0");
            // The list starts sorted by header 0, so a single click on it yields exactly the
            // reversed order.
            Assert.Equal(string.Join(",", byName.Split(',').Reverse()), Order());
            SortBy("4");
            var byAuthor = Order();
            SortBy("4");
            // A second click on the same header must change the order it gave the first time.
            Assert.NotEqual(byAuthor, Order());
            // The header's Image child shows which column the list is sorted by.
            Assert.True(panel.sortObj.transform.parent.Find("4/Image").gameObject.activeSelf);

            // The public groups: a group opens to its papers.
            panel.onTitButtonClicked(1);
            // Tab 1 switches the page to the public papers and sets this flag.
            Assert.True(Data.isExaminationPulic);
            Assert.True(Until(() => panel.pulicExamScroll.GetComponentsInChildren<ExaminationItem>().Length == 1));
            var group = panel.pulicExamScroll.GetComponentsInChildren<ExaminationItem>().Single();
            Assert.Equal("期末复习", group.nameText.text);
            // The group's papers load only once it is opened, hence the wait below.
            group.onActiveButtonClicked();
            Assert.True(Until(() => Rows(group.examinationPane).Length == 1));
            Assert.Equal("阅读小测", Texts(Rows(group.examinationPane)[0])[0]);

            // No score yet.
            panel.onTitButtonClicked(2);
            // With no paper scored yet, the score tab shows the empty image instead of rows.
            Assert.True(Until(() => panel.noImage.activeSelf));
            Assert.Equal("暂无数据", panel.noImage.GetComponentInChildren<TextMeshProUGUI>().text);

            // A paper opens: its audio is fetched first, then the scene.
            panel.onTitButtonClicked(0);
            // Returning to tab 0 rebuilds the list, so the three rows are waited for again.
            Assert.True(Until(() => Rows(panel.examScroll).Length == 3));
            Rows(panel.examScroll).First(r => r.GetPaperData().paperID == "101").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "ExaminationScene"));
            Assert.True(Director.inExamination);
            Assert.Equal("第一单元测试", ExaminationManager.Get.GetExamNormalData().tpName);
            // The audio is kept under persistentDataPath in ExamListening, in a folder named after
            // the paper id.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "ExamListening", "101", "0_1.wav")));
        }
    
        /// <summary>From the examination page, the assigned paper of that id, up to its scene.</summary>
        protected static ExaminationCtrl OpenPaper(ExaminationPanel panel, string paperID)
        {
            // The click starts the audio download and the scene load, so the wait covers both.
            Rows(panel.examScroll).First(r => r.GetPaperData().paperID == paperID).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "ExaminationScene" && ExaminationCtrl.Instance != null));
            // The scene needs some frames after ExaminationCtrl appears before its topic views
            // exist.
            RunFrames(() => false, 0.1f);
            return ExaminationCtrl.Instance;
        }

        /// <summary>The topic views of the paper, in order.</summary>
        static ExaminationTopicBase[] Topics() => ExaminationManager.Get.problemObjList.Select(o => o.GetComponent<ExaminationTopicBase>()).ToArray();

        /// <summary>
        /// Picks the first active toggle whose GameObject is named after the option.
        /// </summary>
        static void ChooseIn(ExaminationTopicBase topic, string option) =>
            topic.GetComponentsInChildren<UnityEngine.UI.Toggle>().First(t => t.name == option).isOn = true;

        [Fact]
        public void AnExaminationPaperTakesEachKindOfAnswerIsScoredPostedAndKeptThenReviewed()
        {
            var exam = OpenPaper(OpenExaminationPanel(), "101");
            var topics = Topics();
            // Paper 101 holds one topic of each kind: a single choice, a listening choice and a
            // fill-in blank.
            Assert.Equal(new[] { "MC-SingleMC", "ListenQ-ComMC", "FillBlank-FillBlank" }, topics.Select(t => t.topic.typeid));
            Assert.Equal("MC-SingleMC", topics[0].titText.text);
            ChooseIn(topics[0], "A");
            ChooseIn(topics[1], "B");
            var input = topics[2].GetComponentInChildren<UnityEngine.UI.InputField>();
            input.text = "blue";
            // The text is set and then handed over through onEndEdit, as a finished edit would.
            input.onEndEdit.Invoke("blue");

            exam.OnSubmitButtonClicked();
            // records.json is written after the submit, so this waits for the file.
            Assert.True(Until(() => File.Exists(Account("examination/records.json"))));
            var kept = Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Account("examination/records.json")));
            // B on the listening topic is wrong, as the review below marks it red, so the 2 comes
            // from the other two answers.
            Assert.Equal(2f, (float)kept[0]["score"]);
            Assert.Equal("101", (string)kept[0]["pid"]);
            // details.data[1] is the second topic; its answers1 keeps the B chosen there.
            Assert.Equal("B", (string)kept[0]["details"]["data"][1]["answers1"][0]);

            // Review: read-only, the wrong choice marked, the right one shown.
            Assert.True(ExaminationManagerBase.Instance.isLookAnswer);
            // The review button is used only once the upload has succeeded.
            Assert.True(Until(() => exam.uploadDataCtrl.uploadSuccessObj.activeSelf));
            exam.uploadDataCtrl.lookAnswerButton.onClick.Invoke();
            // The review rebuilds the topic views, so they are read again after the frames run.
            RunFrames(() => false, 0.2f);
            topics = Topics();
            var options = topics[1].GetComponentsInChildren<ExamSelectTextOptionCtrl>();
            Assert.True(options.First(o => o.name == "B").redObj.activeSelf);
            Assert.True(options.First(o => o.name == "A").greenObj.activeSelf);
            // In review every toggle and input is made non-interactable.
            Assert.All(topics[1].GetComponentsInChildren<UnityEngine.UI.Toggle>(), t => Assert.False(t.interactable));
            Assert.False(topics[2].GetComponentInChildren<UnityEngine.UI.InputField>().interactable);
        }
    
        [Fact]
        public void TheMistakesListShowsTheKeptMistakesLatestFirst()
        {
            StartBehindTheCardCheck();
            // What the games post of a mistake (no page of the exams posts one).
            using (var client = new System.Net.Http.HttpClient())
                foreach (var (title, ts) in new[] { ("apple", "1797000000"), ("pear", "1797000100") })
                    client.PostAsync(Constants.SaveMistakesURL, new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string>
                    { ["account"] = "student1", ["courseID"] = "c1_1_3", ["unitID"] = "1", ["titleID"] = title, ["type"] = "0", ["mold"] = "2", ["score"] = "40", ["prcTs"] = ts })).Wait();
            // No button of the app opens this page: the test's own call does.
            PageManager.Get.ChangePage(Constants.AppPage.Mistakes);
            var page = Get<MistakesPanel>();
            // mistakesDatas is filled after the page opens, so this waits for both.
            Assert.True(Until(() => page.mistakesDatas != null && page.mistakesDatas.Count == 2));
            // The first text under the list is skipped, leaving one text per listed mistake.
            var rows = page.wordItem.transform.parent.GetComponentsInChildren<TextMeshProUGUI>().Skip(1).Select(t => t.text);
            // Latest first: pear's later timestamp puts it above apple.
            Assert.Equal(new[] { "pear", "apple" }, rows);
            // The kept file numbers the mistakes in the order they were posted.
            Assert.Equal(new[] { 1, 2 }, Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Account("mistakes.json"))).Select(m => (int)m["serialNumber"]));
        }
    
        [Fact]
        public void AScoredPaperIsListedWithItsScoreAndOpensInReviewWithTheKeptAnswers()
        {
            var panel = OpenExaminationPanel();
            var exam = OpenPaper(panel, "101");
            // B is wrong on the first topic and the rest stay unanswered, so the score kept is 0.
            ChooseIn(Topics()[0], "B");
            exam.OnSubmitButtonClicked();
            Assert.True(Until(() => exam.uploadDataCtrl.uploadSuccessObj.activeSelf));

            // Back on the page: the paper is done, and its score is listed.
            exam.OnBackButtonClicked();
            // The pattern match waits until the panel exists and is active again after the scene
            // is left.
            Assert.True(Until(() => Get<ExaminationPanel>() is ExaminationPanel p && p.gameObject.activeInHierarchy));
            // The panel is fetched again because the page is shown anew.
            panel = Get<ExaminationPanel>();
            Assert.True(Until(() => Rows(panel.examScroll).Length == 3));
            // The status column now shows the paper as done.
            Assert.Equal("<#12CE37>已完成</color>", Texts(Rows(panel.examScroll).Single(r => r.GetPaperData().paperID == "101"))[4]);
            panel.onTitButtonClicked(2);
            // The score tab lists the one submitted paper.
            Assert.True(Until(() => Rows(panel.examScoreScroll).Length == 1));
            var row = Rows(panel.examScoreScroll)[0];
            Assert.Equal("第一单元测试", Texts(row)[0]);
            // Column 3 of a scored row is its score.
            Assert.Equal("0", Texts(row)[3]);

            // Opening a scored paper goes straight to review, with the kept answer B marked red
            // and the right A green.
            row.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "ExaminationScene" && ExaminationCtrl.Instance != null));
            RunFrames(() => false, 0.2f);
            Assert.True(ExaminationManagerBase.Instance.isLookAnswer);
            var options = Topics()[0].GetComponentsInChildren<ExamSelectTextOptionCtrl>();
            Assert.True(options.First(o => o.name == "B").redObj.activeSelf);
            Assert.True(options.First(o => o.name == "A").greenObj.activeSelf);
        }
    
        [Fact]
        public void TheExaminationMistakesListTheWrongTopicsWithTheirHistoryAndRedoThem()
        {
            var exam = OpenPaper(OpenExaminationPanel(), "101");
            // Worked case: B on the single choice is wrong, A on the listening choice is right,
            // and the blank stays empty, so the wrong topics are a single choice and a fill-in
            // blank.
            ChooseIn(Topics()[0], "B");
            ChooseIn(Topics()[1], "A");
            exam.OnSubmitButtonClicked();
            Assert.True(Until(() => exam.uploadDataCtrl.uploadSuccessObj.activeSelf));
            exam.OnBackButtonClicked();
            Assert.True(Until(() => Get<ExaminationPanel>() is ExaminationPanel p && p.gameObject.activeInHierarchy));

            // The main menu's mistakes button opens the page.
            PageManager.Get.ChangePage(Constants.AppPage.ExaminationMistakes);
            var pane = Get<ExaminationMistakesPanel>().examPane;
            // The wrong topics by type; the first type's shown.
            Assert.True(Until(() => pane.GetComponentsInChildren<ExaminationMistakesPanel_TopicItem>().Length == 1));
            var tabs = pane.titButton.transform.parent.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToArray();
            // One tab per wrong type, each with its count.
            Assert.Equal(new[] { "单项选择(1)", "填空(1)" }, tabs);
            var item = pane.GetComponentsInChildren<ExaminationMistakesPanel_TopicItem>().Single();
            Assert.Equal("I ___ a student.", item.titText.text.Trim());
            // The history starts with the wrong answer B in red.
            Assert.StartsWith("     答题记录：\n     <color=red>× B", item.recordText.text);

            // A count gives its estimated time; OK makes the paper of those mistakes and opens it.
            Get<ExaminationMistakesPanel>().onExamButtonClicked();
            Assert.True(Until(() => pane.timeText.text.StartsWith("预计时间")));
            // The two wrong topics give two big and two small questions, estimated at 2.0 minutes.
            Assert.Equal("预计时间：2.0分钟\n2个大题共包含 2个小题 ", pane.timeText.text);
            Get<ExaminationMistakesPanel>().onOkButtonCikcked();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "ExaminationScene" && ExaminationCtrl.Instance != null));
            Assert.True(Director.inExaminationMistakes);
            RunFrames(() => false, 0.1f);
            // The redo paper holds just the wrong topics, in the paper's order.
            Assert.Equal(new[] { "MC-SingleMC", "FillBlank-FillBlank" }, Topics().Select(t => t.topic.typeid));
        }
    
        [Fact]
        public void TheMistakesFilterByDateKeepsOnlyTheMistakesOfTheDaysChosen()
        {
            var exam = OpenPaper(OpenExaminationPanel(), "101");
            // Submitting with nothing chosen still leaves mistakes to list.
            exam.OnSubmitButtonClicked();
            Assert.True(Until(() => exam.uploadDataCtrl.uploadSuccessObj.activeSelf));
            exam.OnBackButtonClicked();
            Assert.True(Until(() => Get<ExaminationPanel>() is ExaminationPanel p && p.gameObject.activeInHierarchy));
            PageManager.Get.ChangePage(Constants.AppPage.ExaminationMistakes);
            var page = Get<ExaminationMistakesPanel>();
            // Two items are listed with no date set, and the date text is a dash.
            Assert.True(Until(() => page.examPane.GetComponentsInChildren<ExaminationMistakesPanel_TopicItem>().Length == 2));
            Assert.Equal("-", page.examPane.dateText.text);

            // Another day than today: no mistakes then.
            page.onTimeButtonClicked();
            Assert.True(page.Calendar.activeSelf);
            // The calendar's day items are built over a few frames before they are searched.
            RunFrames(() => false, 0.1f);
            // The first day shown on the calendar that is not today, clicked.
            var day = page.Calendar.GetComponentsInChildren<ZTools.ZCalendarDayItem>().First(d => d.dateTime.Date != System.DateTime.Today);
            // The day is clicked with a null pointer event.
            day.GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
            // Going back closes the calendar, shows the pane and reloads the mistakes of the
            // chosen day.
            page.onBackButtonClicked();
            Assert.True(page.examPane.gameObject.activeSelf);
            // The pane shows the chosen day in short date form.
            Assert.Equal(day.dateTime.ToShortDateString(), page.examPane.dateText.text);
            // An empty result raises the confirm dialog instead of listing rows.
            Assert.True(Until(() => CoreEngine.Get.confirmDialog != null && CoreEngine.Get.confirmDialog.activeSelf));
            Assert.Equal("没有错题记录", CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TextMeshProUGUI>().text);
            // The request carries b_ts, the chosen day converted by Tools.ConvertDateTimeInt.
            Assert.Contains("b_ts=" + Tools.ConvertDateTimeInt(day.dateTime), ServerLog.ToString());
            Assert.Empty(page.examPane.GetComponentsInChildren<ExaminationMistakesPanel_TopicItem>());

            // Cleared: all of them again.
            page.onClearTimeButtonClicked();
            // Clearing the date drops the filter and reloads, so both items return.
            Assert.True(Until(() => page.examPane.GetComponentsInChildren<ExaminationMistakesPanel_TopicItem>().Length == 2));
        }
    }
}
