using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>Each typeid of the paper of every kind of question (103) answered right and wrong through its topic's own controls.</summary>
    public partial class ExamTests
    {
        /// <summary>Types the given answer, or a wrong one, into each input of a topic (one a question, in order).</summary>
        static void TypeInEach(ExaminationTopicBase topic, bool right)
        {
            var inputs = topic.GetComponentsInChildren<UnityEngine.UI.InputField>();
            var questions = topic.topic.type == 0 ? new List<List<string>> { topic.topic.single.answers } : topic.topic.complex.questions.Select(q => q.answers).ToList();
            Assert.Equal(questions.Count, inputs.Length);
            for (int i = 0; i < inputs.Length; i++) TypeIn(inputs[i], right ? questions[i][0] : "wrong");
        }

        /// <summary>Ticks the true or false of each question of a topic: the key's, or the other.</summary>
        static void TickEach(ExaminationTopicBase topic, bool right)
        {
            var items = topic.GetComponentsInChildren<ExaminationTFTFCtrl>().Cast<UnityEngine.MonoBehaviour>().Concat(topic.GetComponentsInChildren<ExaminationReadCQTFCtrl>()).ToArray();
            var keys = topic.topic.type == 0 ? new List<string> { topic.topic.single.answers[0] } : topic.topic.complex.questions.Select(q => q.answers[0]).ToList();
            Assert.Equal(keys.Count, items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                var toggle = (keys[i] == "T") == right ? "trueToggle" : "falseToggle";
                ((UnityEngine.UI.Toggle)items[i].GetType().GetField(toggle).GetValue(items[i])).isOn = true;
            }
        }

        /// <summary>Chooses the key's option of the topic's question, or the other.</summary>
        static void ChooseRightOrWrong(ExaminationTopicBase topic, bool right)
        {
            var key = topic.topic.complex.questions[0].answers[0];
            ChooseIn(topic, right ? key : key == "A" ? "B" : "A");
        }

        /// <summary>
        /// Corrects the word of the key's change in a correction topic: the player's click on the word (the pointer enters
        /// the item first, as its clicks are taken only then), the modify button, the key's word (or a wrong one) typed and OK.
        /// </summary>
        static void Correct(ExaminationTopicBase topic, bool right)
        {
            var item = topic.GetComponentInChildren<ExaminationCorrectWQCtrl>();
            var change = item.rightAnswers.FindIndex(a => a.status == "modify");
            string PathOf(UnityEngine.Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
            new Player.PlayerConsole(new StringReader(""), TextWriter.Null).Execute("click " + PathOf(item.questionTextPro.transform) + " " + item.rightAnswers[change].word);
            Assert.True(item.buttonImage.activeSelf);
            item.onButtonClicked(0);
            item.inputField.text = right ? item.rightAnswers[change].modify : "wrong";
            item.onOkButtonClicked();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EachTypeidOfThePaperScoresItsRightAnswerAndNotItsWrongOne(bool right)
        {
            var exam = OpenPaper(OpenExaminationPanel(), "103");
            var paper = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, "examination", "papers", "103.json")));
            var topics = Topics();
            // A view of each typeid, made from its prefab.
            Assert.Equal(paper["tp"][0]["topic"].Select(t => (string)t["typeid"]), topics.Select(t => t.topic.typeid));
            ExaminationTopicBase Topic(string typeid) => topics.Single(t => t.topic.typeid == typeid);
            // How each typeid is answered: typed in, ticked true/false, or an option chosen.
            var answer = new Dictionary<string, Action<ExaminationTopicBase, bool>>
            {
                ["TransQ-ChToEn"] = TypeInEach, ["TransQ-EnToCh"] = TypeInEach,
                ["ListenQ-TF"] = TickEach, ["TF-FillBlank"] = TickEach, ["ReadCQ-TF"] = TickEach,
                ["ListenQ-EssayMC"] = ChooseRightOrWrong, ["ReadCQ-SingleMC"] = ChooseRightOrWrong, ["Cloze-SingleMC"] = ChooseRightOrWrong,
                ["Word-ChToEn"] = ChooseRightOrWrong, ["Word-EnToCh"] = ChooseRightOrWrong,
                ["ReadCQ-MB"] = TypeInEach, ["Cloze-MB"] = TypeInEach, ["ReadCQ-ReadingExpression"] = TypeInEach,
                ["ReadCQ-OptionMB"] = TypeInEach, ["Cloze-OptionMB"] = TypeInEach, ["FillBlank-OptionMB"] = TypeInEach, ["MC-OptionMB"] = TypeInEach,
                ["ListenQ-OptionMB2T"] = TypeInEach, ["ListenQ-EssayMB"] = TypeInEach, ["ListenQ-OptionMB"] = TypeInEach, ["ListenQ-MB"] = TypeInEach,
                ["ListenQ-Sort"] = TypeInEach, ["FillBlank-OptionAndMB"] = TypeInEach, ["Word-ListenQ"] = TypeInEach,
            };
            // The writings: the text is kept as the answer, for the teacher to mark (none scores by itself).
            var writings = new[] { "Writing-ReadWrite", "Writing-SummaryWriting", "Writing-ReadingExpression", "Writing-PracticalWriting" };
            foreach (var typeid in writings)
                TypeIn(((ExaminationWritingPracticalWritingTopic)Topic(typeid)).inputField, right ? Topic(typeid).topic.single.answers[0] : "wrong");
            // The corrections: the essay's counts each word corrected as its key has it; the sentence's is kept for the teacher.
            Correct(Topic("CorrectWQ-EssayCorrection"), right);
            Correct(Topic("CorrectWQ-SentenceCorrection"), right);
            Assert.True(Topic("CorrectWQ-SentenceCorrection").topic.complex.questions[0].isDo);
            var failures = new List<string>();
            foreach (var (typeid, how) in answer)
                try { how(Topic(typeid), right); } catch (Exception e) { failures.Add(typeid + ": " + e.Message); }
            Assert.Empty(failures);

            exam.OnSubmitButtonClicked();
            Assert.True(Until(() => File.Exists(Account("examination/records.json"))));
            var kept = Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Account("examination/records.json")));
            var details = kept[0]["details"]["data"].ToDictionary(d => (string)d["tid"]);
            // Each question answered right counts in its topic (tNum) and in the score; a wrong one in neither.
            int Questions(ExaminationTopicBase t) => t.topic.type == 0 ? 1 : t.topic.complex.questions.Count;
            var counted = answer.Keys.ToDictionary(typeid => typeid, typeid => (int)details[Topic(typeid).topic.titleid]["tNum"]);
            Assert.Empty(counted.Where(c => c.Value != (right ? Questions(Topic(c.Key)) : 0)).Select(c => c.Key + " " + c.Value));
            foreach (var typeid in writings)
            {
                Assert.Equal(0, (int)details[Topic(typeid).topic.titleid]["tNum"]);
                Assert.Equal(Tools.RemoveSpace(right ? Topic(typeid).topic.single.answers[0] : "wrong"), (string)details[Topic(typeid).topic.titleid]["answers1"][0]);
            }
            Assert.Equal(right ? 1 : 0, (int)details[Topic("CorrectWQ-EssayCorrection").topic.titleid]["tNum"]);
            Assert.Equal(right ? "is" : "wrong", (string)details[Topic("CorrectWQ-EssayCorrection").topic.titleid]["answers3"][1]["myword"]);
            Assert.Equal(0, (int)details[Topic("CorrectWQ-SentenceCorrection").topic.titleid]["tNum"]);
            // A true/false question's answer is kept as the letter ticked.
            Assert.Equal(right ? "T" : "F", (string)details[Topic("ReadCQ-TF").topic.titleid]["answers2"][0]["answers"][0]);
            Assert.Contains("writing=1", ServerLog.ToString());
            Assert.Equal(right ? answer.Keys.Sum(typeid => Questions(Topic(typeid))) + 1 : 0, (float)kept[0]["score"]);
        }

        /// <summary>
        /// The spoken typeids behind the speech checks (the test's own call): read aloud (a passage, a word, a sentence, an
        /// expression) a grade above 0 is right and counts its share of the topic's point, silence is graded 0 and wrong; a
        /// choice by voice ticks the option whose length the voiced time fits: 12 s of voice the key's longer "I like
        /// apples.", half a second the shorter "I like pears.".
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EachSpokenTypeidOfThePaperIsGradedRightOrWrongBehindTheSpeechChecks(bool right)
        {
            var exam = OpenPaper(OpenExaminationPanel(), "103");
            BehindTheSpeechChecksOfTheServer();
            var topics = Topics();
            ExaminationTopicBase Topic(string typeid) => topics.Single(t => t.topic.typeid == typeid);
            var readAloud = new[] { "Speak-PassageReading", "speakWord", "speakSentence", "Speak-TopicExpression" };
            Microphone(right ? 0.5f : 0, 12);
            foreach (var typeid in readAloud)
            {
                var topic = Topic(typeid);
                var buttons = (UnityEngine.GameObject)topic.GetType().GetField("recordButton").GetValue(topic);
                buttons.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                RunFrames(() => false, 3);
                ((UnityEngine.GameObject)topic.GetType().GetField("stopButton").GetValue(topic)).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                Assert.True(Until(() => topic.topic.single.isDo), typeid);
                Assert.Equal(right, topic.topic.single.isRight);
            }
            Microphone(0.5f, right ? 12 : 0.5f);
            var choice = Topic("Speak-SingleMC");
            choice.GetComponentInChildren<ExaminationSelectSpeakSingleMCCtrl>().recordButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var question = choice.topic.complex.questions[0];
            Assert.True(Until(() => question.isDo));
            Assert.Equal(right ? "A" : "B", question.userAnswers[0]);
            Assert.Equal(right, question.isRight);

            var grades = readAloud.Sum(typeid => float.Parse(Topic(typeid).topic.single.userAnswers[0]));
            exam.OnSubmitButtonClicked();
            Assert.True(Until(() => File.Exists(Account("examination/records.json"))));
            var kept = Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Account("examination/records.json")));
            var details = kept[0]["details"]["data"].ToDictionary(d => (string)d["tid"]);
            Assert.Equal(readAloud.Append("Speak-SingleMC").Select(_ => right ? 1 : 0), readAloud.Append("Speak-SingleMC").Select(typeid => (int)details[Topic(typeid).topic.titleid]["tNum"]));
            // A spoken topic scores its grade's share of the topic's point.
            Assert.Equal(right ? grades / 100 + 1 : 0, (float)kept[0]["score"], 2);
            // The expression was scored as an open answer on its key words and model answers, shown in the review.
            Assert.Contains("en.pqan.score", ServerLog.ToString());
            Assert.True(Until(() => exam.uploadDataCtrl.uploadSuccessObj.activeSelf));
            exam.uploadDataCtrl.lookAnswerButton.onClick.Invoke();
            RunFrames(() => false, 0.2f);
            var expression = (ExaminationSpeakTopicExpressionTopic)Topics().Single(t => t.topic.typeid == "Speak-TopicExpression");
            Assert.Equal("I like apples.\n\nApples are sweet.\n\n", expression.examinationChoiseProblemBase.analyzesText.text);
        }
    }
}
