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

        [Fact]
        public void EveryKindOfQuestionOfAPaperIsShownAndItsAnswersAreScoredRightOrWrong()
        {
            var exam = OpenPaper(OpenExaminationPanel(), "103");
            var paper = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, "examination", "papers", "103.json")));
            var typeids = paper["tp"][0]["topic"].Select(t => (string)t["typeid"]).ToArray();
            var topics = Topics();
            // A view of each typeid, made from its prefab.
            Assert.Equal(typeids, topics.Select(t => t.topic.typeid));
            ExaminationTopicBase Topic(string typeid) => topics.Single(t => t.topic.typeid == typeid);

            // Right: a translation, a reading answer, a listening true/false, a cloze word, an option word, a reading and a
            // word choice; wrong: a reading true/false and a cloze choice.
            TypeIn(Topic("TransQ-ChToEn").GetComponentInChildren<UnityEngine.UI.InputField>(), "I am a student.");
            TypeIn(Topic("ReadCQ-MB").GetComponentInChildren<UnityEngine.UI.InputField>(), "Beijing");
            Topic("ListenQ-TF").GetComponentInChildren<ExaminationTFTFCtrl>().trueToggle.isOn = true;
            TypeIn(Topic("Cloze-MB").GetComponentInChildren<UnityEngine.UI.InputField>(), "is");
            TypeIn(Topic("MC-OptionMB").GetComponentInChildren<UnityEngine.UI.InputField>(), "am");
            ChooseIn(Topic("ReadCQ-SingleMC"), "B");
            ChooseIn(Topic("Word-EnToCh"), "A");
            Topic("ReadCQ-TF").GetComponentsInChildren<ExaminationReadCQTFCtrl>()[0].falseToggle.isOn = true;
            ChooseIn(Topic("Cloze-SingleMC"), "B");

            exam.OnSubmitButtonClicked();
            Assert.True(Until(() => File.Exists(Account("examination/records.json"))));
            var kept = Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Account("examination/records.json")));
            Assert.Equal("103", (string)kept[0]["pid"]);
            Assert.Equal(7f, (float)kept[0]["score"]);
            var details = kept[0]["details"]["data"].ToDictionary(d => (string)d["tid"]);
            Assert.Equal("F", (string)details[(string)Topic("ReadCQ-TF").topic.titleid]["answers2"][0]["answers"][0]);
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
            [Fact]
        public void ASpokenPassageIsRecordedBehindTheSpeechChecksAndItsGradeCountsInTheScore()
        {
            var exam = OpenPaper(OpenExaminationPanel(), "103");
            Microphone(0.5f, 12);
            BehindTheSpeechChecksOfTheServer();
            var topic = (ExaminationSpeakPassageReadingTopic)Topics().First(t => t.topic.typeid == "Speak-PassageReading");
            topic.recordButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            RunFrames(() => false, 4);
            topic.stopButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(Until(() => topic.topic.single.isDo));
            Assert.True(topic.topic.single.isRight);
            float grade = float.Parse(topic.topic.single.userAnswers[0]);
            exam.OnSubmitButtonClicked();
            Assert.True(Until(() => File.Exists(Account("examination/records.json"))));
            var kept = Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Account("examination/records.json")));
            // A spoken topic scores its grade's share of the topic's points.
            Assert.Equal(grade / 100, (float)kept[0]["score"], 2);
        }
            [Fact]
        public void AChoiceAnsweredByVoiceTicksTheOptionReadBehindTheSpeechChecks()
        {
            OpenPaper(OpenExaminationPanel(), "103");
            Microphone(0.5f, 12);
            BehindTheSpeechChecksOfTheServer();
            var topic = Topics().First(t => t.topic.typeid == "Speak-SingleMC");
            var item = topic.GetComponentInChildren<ExaminationSelectSpeakSingleMCCtrl>();
            item.recordButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var question = topic.topic.complex.questions[0];
            Assert.True(Until(() => question.isDo));
            // The option the recording reads best is ticked as the answer.
            Assert.Contains(question.userAnswers[0], new[] { "A", "B" });
            Assert.Contains("POST /en.pcha.score", ServerLog.ToString());
        }
    }
}
