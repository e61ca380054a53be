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
    /// The essays: the record list, writing and scoring an essay, the countdown, a new topic, review, and a
    /// photo read by OCR. They begin behind the login's card check (StartBehindTheCardCheck) and behind the essay
    /// engine's count, which the shipped account does not have: the tests give it by their own call.
    /// </summary>
    public class EssayTests : StartScene, IDisposable
    {
        public EssayTests() => Reset();

        static void Reset()
        {
            Director.inGame = Director.inColoz = Director.inEssayForm = false;
            EssayEvaluteManager.Get = null;
            typeof(Singleton<SingsoundEssayEvaluteManager>).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            Environment.SetEnvironmentVariable("STANDIN_DIALOG_PATH", null);
        }

        public new void Dispose()
        {
            Reset();
            base.Dispose();
        }

        static string Dialog() => CoreEngine.Get.confirmDialog != null && CoreEngine.Get.confirmDialog.activeSelf
            ? CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TextMeshProUGUI>().text : null;

        bool Loaded(string scene) => RunFrames(() => SceneManager.GetActiveScene().name == scene, 30);

        JArray KeptEssays() => JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "essays.json")));

        /// <summary>
        /// Behind the card check, with an Essay card and essay scorings (the count) granted in the server data, which the
        /// loading reads, a topic's essay scene opened.
        /// </summary>
        EssayEvaluteCtrl WriteAnEssay(int count = 2)
        {
            GrantCard("Essay", 30, 3600);
            var file = Path.Combine(DataFolder, "accounts", "student1", "account.json");
            var account = JObject.Parse(File.ReadAllText(file));
            account["speechcount"] = count;
            File.WriteAllText(file, account.ToString());
            StartBehindTheCardCheck();
            Assert.Equal(count, Singleton<SingsoundEssayEvaluteManager>.Instance.EngineCount);
            // As the course books page's OK does for an essay: the topic of the account's essays.
            var download = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
            download.InitSlider();
            download.gameObject.SetActive(true);
            download.LoadEssayTitleExam();
            Assert.True(Loaded("EssayEvalute"));
            var ctrl = Get<EssayEvaluteCtrl>();
            Assert.True(RunFrames(() => ctrl.titleInput.text.Length > 0, 5));
            return ctrl;
        }

        static ScorePane_EssayEvalute Pane(GameObject pane) => pane.GetComponent<ScorePane_EssayEvalute>();

        [Fact]
        public void AnEssayIsScoredKeptListedAndReviewed()
        {
            var ctrl = WriteAnEssay();
            Assert.StartsWith("My Favourite Season\n\nWrite about your favourite season", ctrl.titleInput.text);
            Assert.Equal("剩余时间", ctrl.timeTitleText.text);
            ctrl.inputField.text = "My favourite season is summer. It is hot and sunny. I go swimming with my friends every day. " +
                "We eat ice cream in the park. I like summer because there is no school!";
            RunFrames(() => false, 3);
            ctrl.OnSubmitButtonClicked();
            Assert.True(RunFrames(() => ctrl.scorePane.activeSelf, 30));
            var pane = Pane(ctrl.scorePane);
            var kept = KeptEssays().Single();
            Assert.Equal(kept["score"].ToString(), pane.totalText.text);
            Assert.Equal(501, (int)kept["titleid"]);
            Assert.InRange((int)kept["spendTime"], 3, 4);
            // "ice" and "cream" are not in the master word list: spelling costs a part, which the comment names.
            Assert.Equal("请检查拼写：ice, cream", pane.commentText.text);
            Assert.Equal(new[] { "语法", "词汇", "内容", "篇章", "切题" }, pane.scoreItems.Select(i => i.typeText.text));
            Assert.Equal(new[] { "100", "90", "80", "100", "100" }, pane.scoreItems.Select(i => i.scoreText.text));
            Assert.Equal("用时", ctrl.timeTitleText.text);
            Assert.True(ctrl.okBtn.activeSelf);
            // The marking used is posted and kept; the count left is the server's: one of the two granted.
            Assert.True(RunFrames(() => File.Exists(Path.Combine(DataFolder, "accounts", "student1", "speechuses.json")), 10));
            Assert.True(RunFrames(() => Singleton<SingsoundEssayEvaluteManager>.Instance.EngineCount == 1, 10));

            // Back: the essay page lists it; a row opens it for review, with its score.
            ctrl.OnBackButtonClicked();
            Assert.True(Loaded("AppMain"));
            // The app comes back to the course books page (where the essay was chosen); the essay page from there.
            Assert.True(RunFrames(() => PageManager.Get.CurrentPage == Constants.AppPage.CourseBook && Get<PageManager>().courseBooksPanel.activeSelf, 30));
            PageManager.Get.ChangePage(Constants.AppPage.Essay, false, false);
            var essays = Get<EssayPanel>();
            Assert.True(RunFrames(() => !essays.loadImage.activeSelf, 30));
            var row = essays.GetComponentsInChildren<Button>().Single(b => b != essays.essayItem);
            Assert.Equal(new[] { "My Favourite Season", (string)kept["date"], "<color=#0C7F95><size=56>" + kept["score"] + "</size></color>分" },
                row.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
            row.onClick.Invoke();
            Assert.True(Loaded("EssayEvalute"));
            ctrl = Get<EssayEvaluteCtrl>();
            Assert.True(RunFrames(() => ctrl.answerPane.activeSelf, 5));
            Assert.False(ctrl.essayPane.activeSelf);
            Assert.Equal(kept["score"].ToString(), Pane(ctrl.answerPane).totalText.text);
            Assert.StartsWith("My Favourite Season", ctrl.essayText_anwser.text);
            Assert.StartsWith("My favourite season is summer.", Pane(ctrl.answerPane).detailsText.text);
        }

        [Fact]
        public void TheCountdownSubmitsTheEssayAtZero()
        {
            var ctrl = WriteAnEssay();
            ctrl.inputField.text = "Summer is hot.";
            RunFrames(() => false, 1);
            Assert.Equal("09:58", ctrl.timeText.text);
            // The topic's 600 s pass (in frames of half a second): the essay is submitted by itself, with the whole time.
            for (int i = 0; i < 1200 && !ctrl.clearBlocker.activeSelf; i++) EngineLoop.Frame(0.5f);
            Assert.True(RunFrames(() => ctrl.scorePane.activeSelf, 30));
            var kept = KeptEssays().Single();
            Assert.Equal(600, (int)kept["spendTime"]);
            Assert.Equal("Summer is hot.", (string)kept["text"]);
        }

        [Fact]
        public void ANewTopicNeedsAnEssayScoringLeft()
        {
            var ctrl = WriteAnEssay(count: 1);
            ctrl.OnButtonClicked();
            Assert.True(RunFrames(() => Get<EssayEvaluteCtrl>() != ctrl && Get<EssayEvaluteCtrl>().titleInput.text.StartsWith("My Weekend"), 30));
            Assert.Contains("POST /GetEssayRecordTitleUrl {account=student1, titleid=501} -> 200", ServerLog.ToString());
            // None left: the new topic is refused.
            Singleton<SingsoundEssayEvaluteManager>.Instance.EngineCount = 0;
            Get<EssayEvaluteCtrl>().OnButtonClicked();
            Assert.Equal("您的作文评测次数已用完", Dialog());
        }

        [Fact]
        public void APhotoOfTheEssayIsReadIntoTheTextByOCR()
        {
            var ctrl = WriteAnEssay();
            Environment.SetEnvironmentVariable("STANDIN_DIALOG_PATH", Path.Combine(DataFolder, "ocr", "essay1.png"));
            ctrl.SelectImage();
            Assert.True(RunFrames(() => ctrl.inputField.text.Length > 0, 30));
            Assert.Equal("I like summer very much.\nIt is hot and sunny, and I go swiming with my friends every day.\n", ctrl.inputField.text);
            // Over a text already written, the photo asks first.
            ctrl.SelectImage();
            Assert.Equal("识别图片会清空当前输入的内容，是否继续？", Dialog());
            ctrl.OnSubmitButtonClicked();
            Assert.True(RunFrames(() => ctrl.scorePane.activeSelf, 30));
            Assert.Equal("请检查拼写：swiming 字数不足 30 词。", Pane(ctrl.scorePane).commentText.text);
        }
    }
}
