/*
 * Drives the word and grammar panes of the examination mistakes page and checks them against what
 * the server and account files hold. Each test first seeds the server over HTTP with the posts a
 * practice game or a grammar exercise would make. It then switches pages and invokes button
 * handlers directly, polling with Until while lists fill. The word test follows the misses from
 * the list through a redo paper in ExaminationScene, then checks the posts made on submit and what
 * mistakewords.json keeps. The grammar test follows a wrong question by its point into the
 * Exercise_Grammar scene.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>The word and grammar panes of the examination mistakes page (behind the card check).</summary>
    public partial class ExamTests
    {
        /// <summary>What the practice games post of the words still missed after a session.</summary>
        void MissWords(string words, int mold)
        {
            // Wait blocks until the post is done, so the server already holds the misses when the
            // page is opened afterwards.
            using var client = new System.Net.Http.HttpClient();
            client.PostAsync(Constants.wb_addURL, new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string>
            { ["account"] = "student1", ["word"] = words, ["mold"] = mold.ToString() })).Wait();
        }

        [Fact]
        public void TheMissedWordsAreListedWithTheirMissesAndARedoClearsTheWordsAnsweredRight()
        {
            StartBehindTheCardCheck();
            // Two posts give a worked count: apple is missed in both (molds 2 and 3), so it counts
            // 2; book is missed only in this one, so it counts 1.
            MissWords("apple_book", 2);
            MissWords("apple", 3);
            PageManager.Get.ChangePage(Constants.AppPage.ExaminationMistakes);
            var page = Get<ExaminationMistakesPanel>();
            // The second tab button; the pane it shows is then read as wordPane.
            page.buttons[1].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var pane = page.wordPane;
            // Most missed first: the number, the word, its meaning, the count; a row opens the word's misses.
            Assert.True(Until(() => pane.wordItem.transform.parent.GetComponentsInChildren<TextMeshProUGUI>().Length == 8));
            // Eight texts are two rows of four, the count 2 ranking apple above book.
            var rows = pane.wordItem.transform.parent.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToArray();
            Assert.Equal(new[] { "1", "apple", "n. 苹果", "2", "2", "book", "n. 书", "1" }, rows);
            // The first row's button opens apple's misses, whose Mold texts are the molds of its
            // two posts.
            pane.wordItem.transform.parent.GetComponentsInChildren<UnityEngine.UI.Button>()[0].onClick.Invoke();
            Assert.Equal(new[] { "2", "3" }, pane.wordErrorItem.transform.parent.GetComponentsInChildren<TextMeshProUGUI>().Where(t => t.name == "Mold").Select(t => t.text));

            // The count and its estimated time, then the redo paper of those words.
            page.onExamButtonClicked();
            // Two words with one question each give two questions.
            Assert.True(Until(() => pane.timeText.text.Contains("2个单词共包含 2个小题")));
            page.onOkButtonCikcked();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "ExaminationScene" && ExaminationCtrl.Instance != null));
            // The condition never holds, so frames simply run for the given span, letting the
            // paper's topics be built before Topics() reads them.
            RunFrames(() => false, 0.1f);
            Assert.True(ExaminationManagerBase.Instance.isWordMistake);
            // apple answered right (a choice or the word written, as the paper asks), book left.
            var topic = Topics().Single();
            // The question is found by its remarks, and its view by the same index among the
            // topic's choice views.
            var question = topic.topic.complex.questions.First(q => q.remarks == "apple");
            var item = topic.GetComponentsInChildren<ExaminationChoiseProblemBase>()[topic.topic.complex.questions.IndexOf(question)];
            // A Word-ListenQ topic takes the word typed in; any other takes the toggle named after
            // the first answer, inactive toggles included.
            if (topic.topic.typeid == "Word-ListenQ") TypeIn(item.GetComponentInChildren<UnityEngine.UI.InputField>(), "apple");
            else item.GetComponentsInChildren<UnityEngine.UI.Toggle>(true).First(t => t.name == question.answers[0]).isOn = true;

            var exam = ExaminationCtrl.Instance;
            exam.OnSubmitButtonClicked();
            Assert.True(exam.wordScoreCtrl.gameObject.activeSelf);
            // One of the two words is answered right.
            Assert.StartsWith("1", exam.wordScoreCtrl.numText.text);
            // The word still missed is posted again with mold 4, and the one answered right is
            // deleted.
            Assert.True(Until(() => ServerLog.ToString().Contains("POST /wb_addURL {account=student1, word=book, mold=4}")));
            Assert.True(Until(() => ServerLog.ToString().Contains("POST /wb_delURL {account=student1, word=apple}")));
            var kept = Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Account("mistakewords.json")));
            Assert.Equal("book", (string)kept.Single()["word"]);
            // book keeps both records: mold 2 from the seeded post and mold 4 from this redo.
            Assert.Equal(new[] { 2, 4 }, kept[0]["records"].Select(r => (int)r["mold"]));
        }
            [Fact]
        public void TheGrammarQuestionsLastAnsweredWrongAreListedByPointAndRedoneInTheGrammarExercise()
        {
            StartBehindTheCardCheck();
            // What a primary grammar exercise posts: PG1 answered wrong, PG2 right.
            using (var client = new System.Net.Http.HttpClient())
                client.PostAsync(Constants.SaveGrammarExamUrl, new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string>
                {
                    ["account"] = "student1", ["beginDate"] = System.DateTimeOffset.Now.ToUnixTimeSeconds().ToString(), ["points"] = "一般现在时的构成",
                    ["spendTime"] = "30", ["score"] = "50", ["mold"] = "1",
                    ["details"] = "{\"details\":[{\"tid\":\"PG1\",\"answers\":\"plays\",\"mold\":\"MC\",\"right\":0},{\"tid\":\"PG2\",\"answers\":\"reads\",\"mold\":\"MB\",\"right\":1}]}",
                })).Wait();
            PageManager.Get.ChangePage(Constants.AppPage.ExaminationMistakes);
            var page = Get<ExaminationMistakesPanel>();
            // The third tab button, whose pane is read as gmPane.
            page.buttons[2].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var pane = page.gmPane;
            // A tab per point with its count; the point's questions with their answers, ✓ or ×.
            Assert.True(Until(() => pane.topicItem.transform.parent.GetComponentsInChildren<ExaminationMistakesPanel_TopicItem>().Length == 1));
            // The point's tab carries its count of wrong questions.
            Assert.Equal("一般现在时的构成(1)", pane.titButton.transform.parent.GetComponentsInChildren<TextMeshProUGUI>().Single().text);
            var row = pane.topicItem.transform.parent.GetComponentsInChildren<ExaminationMistakesPanel_TopicItem>().Single();
            Assert.Equal("They ___ football on Sundays.", row.titText.text);
            Assert.Contains("<color=red>× plays", row.recordText.text);

            page.onExamButtonClicked();
            // One question gives thirty seconds.
            Assert.Equal("预计时间：30秒\n共包含 1个题 ", pane.timeText.text);
            page.onOkButtonCikcked();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "Exercise_Grammar"));
            // Only the wrong question is handed to the grammar exercise.
            Assert.Equal(new[] { "PG1" }, ExplainManager.grammar_ChoiseProblemDataList.Select(q => q.ID));
            Assert.True(Director.inExaminationMistakes);
        }
    }
}
