using System.IO;
using System.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>The examination paper of every kind of question, and the other ways a paper is submitted (behind the card checks).</summary>
    public partial class ExamTests
    {
        static void TypeIn(UnityEngine.UI.InputField input, string text)
        {
            input.text = text;
            input.onEndEdit.Invoke(text);
        }

            /// <summary>Answers the shown paper's first choice with its option and submits it: the post is made and the review follows.</summary>
        static ExaminationCtrl AnswerFirstAndSubmit(string option)
        {
            Assert.True(Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ExaminationScene" && ExaminationCtrl.Instance != null));
            RunFrames(() => false, 0.1f);
            ChooseIn(Topics()[0], option);
            var exam = ExaminationCtrl.Instance;
            exam.OnSubmitButtonClicked();
            return exam;
        }

        /// <summary>The basic book's first unit, from the books page (its package is not needed for the papers).</summary>
        UnitPanel OpenBasicBookUnit()
        {
            StartBehindTheCardCheck();
            PageManager.Get.ChangePage(Constants.AppPage.Books, true, false);
            var books = Get<BooksPanel>();
            Assert.True(RunFrames(() => books.gameObjects != null && books.gameObjects.Count > 0, 2));
            books.gameObjects[0].onButtonCilcked();
            return Get<UnitPanel>();
        }

        [Fact]
        public void ABasicBookUnitTestPostsItsShareRightAsPartThreeThenReview()
        {
            OpenBasicBookUnit().examButton.onExamButtonClicked();
            var exam = AnswerFirstAndSubmit("A");
            Assert.True(Until(() => exam.uploadDataCtrl.uploadSuccessObj.activeSelf));
            Assert.Equal(50, (int)Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Account("basicbookscores.json")))["1_31_Unit 1"]["part3Score"]);
            exam.uploadDataCtrl.lookAnswerButton.onClick.Invoke();
            Assert.True(ExaminationManagerBase.Instance.isLookAnswer);
        }

        [Fact]
        public void TheKeyPointsOfABasicBookUnitPostTheirShareRightAsPartTwoWithTheTableOfWordsAndGrammar()
        {
            OpenBasicBookUnit().emphasisButton.onEmphasisButtonClicked();
            Assert.True(Until(() => ServerLog.ToString().Contains("words=apple_book_cat")));
            var exam = AnswerFirstAndSubmit("A");
            // One of the three words and the one grammar question asked: a right word gives 25%.
            Assert.True(exam.basicBookScoreCtrl.gameObject.activeSelf);
            Assert.Equal("25%", exam.basicBookScoreCtrl.numText.text);
            Assert.True(Until(() => ServerLog.ToString().Contains("part=2, score=25")));
            Assert.Equal(25, (int)Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Account("basicbookscores.json")))["1_31_Unit 1"]["part2Score"]);
            var rows = exam.basicBookScoreCtrl.wordObj2.transform.parent.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text).ToList();
            Assert.Contains("be动词", rows);
            exam.basicBookScoreCtrl.lookScoreButton.onClick.Invoke();
            Assert.True(ExaminationManagerBase.Instance.isLookAnswer);
        }
    }
}
