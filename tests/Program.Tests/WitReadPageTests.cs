using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>Smart reading (WitRead): browsing the sections, the stages of an article, its questions and read-aloud.</summary>
    public class WitReadPageTests : StartScene, System.IDisposable
    {
        /// <summary>A task leaves its flags set for the app's next scene; the next test starts the app anew.</summary>
        void System.IDisposable.Dispose()
        {
            Director.isTask = false;
            Data.taskConfig = -1;
            Data.cardObj = null;
            Dispose();
        }

        /// <summary>
        /// Opens WitRead from the plan's WitRead task, behind the login's card check and with the first WitRead card,
        /// which the test's own call opens (the shipped account has none).
        /// </summary>
        WitRMainBar OpenWitRead()
        {
            Data.taskConfig = -1;
            Data.taskCourseList = null;
            Data.cardObj = null;
            Director.isTaskTag = false;
            StartBehindTheCardCheck();
            Data.CardDic[Constants.CardList[0]] = true;
            Get<MainPanelCtrl>().onTaskButtonClicked();
            var panel = Get<TaskPanel>();
            Assert.True(RunFrames(() => panel.dayItems != null && panel.dayItems.Count == 2, 5));
            panel.dayItems[0].taskItems[5].onButtonClicked();
            var bar = Get<WitRMainBar>();
            Assert.True(RunFrames(() => PageManager.Get.CurrentPage == Constants.AppPage.WitRead && Cards(bar, 0).Length == 3, 5));
            RunFrames(() => false, 1.5f);
            return bar;
        }

        static Transform[] Cards(WitRMainBar bar, int list) =>
            bar.transform.GetChild(3).GetChild(list).GetComponent<ScrollRect>().content.Cast<Transform>().ToArray();

        /// <summary>What the player's `call` does: runs a handler the scene wires to a control.</summary>
        static void Call(object target, string method) =>
            target.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Invoke(target, null);

        static string Title(Transform card) => card.GetChild(0).GetChild(2).GetChild(1).GetComponent<Text>().text;

        /// <summary>A click of the player: the press selects the object, then its click handlers run.</summary>
        static void Click(Component target)
        {
            var data = new PointerEventData(EventSystem.current);
            foreach (var h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (var h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
        }

        [Fact]
        public void TheSectionsListTheirCardsNewestFirstAndSearchSortAndOpenACard()
        {
            // The account's evaluation of article 702 was kept before: its card shows its grade.
            Data.loginData = new LoginData { data = new LoginData.DataObj { account = "student1" } };
            var host = Make<Image>("Host");
            bool saved = false;
            host.StartCoroutine(Then(WitRLoadData.Instance().SetScoreP(new ABReader.MyUI.DataSave { number = "702", score = "85", before = "2", grade = "A" }), () => saved = true));
            Assert.True(RunFrames(() => saved, 5));

            var bar = OpenWitRead();
            var sections = Enumerable.Range(0, 3).Select(i => bar.transform.GetChild(i)).ToArray();
            Assert.True(bar.transform.GetChild(3).GetChild(0).gameObject.activeSelf);
            Assert.Equal(new[] { "My Cat", "Spring Is Here", "A Rainy Day" }, Cards(bar, 0).Select(Title));
            Assert.Equal("2023-11-21", Cards(bar, 0)[0].GetChild(1).GetComponent<Text>().text);
            var grade = Cards(bar, 0)[0].GetChild(0).GetChild(1);
            Assert.True(grade.gameObject.activeSelf);
            Assert.Equal("A", grade.GetChild(1).GetComponent<Text>().text);
            Assert.False(Cards(bar, 0)[1].GetChild(0).GetChild(1).gameObject.activeSelf);

            // The sections of the second and third WitRead cards are locked.
            Assert.False(sections[0].Find("Lock").gameObject.activeSelf);
            Assert.True(sections[1].Find("Lock").gameObject.activeSelf);
            Click(sections[1].GetComponentInChildren<Button>());
            Assert.Same(sections[0], Field(bar, "_UseCse"));

            var search = (InputField)Field(bar, "_input");
            search.text = "cat";
            Click(bar.transform.GetChild(4).GetComponentInChildren<Button>());
            var found = bar.transform.GetChild(3).GetChild(3);
            Assert.True(found.gameObject.activeSelf);
            Assert.Equal(new[] { "My Cat" }, found.GetComponent<ScrollRect>().content.Cast<Transform>().Select(Title));
            search.text = "";
            Assert.False(found.gameObject.activeSelf);
            Assert.Equal(3, Cards(bar, 0).Length);

            var sort = bar.transform.GetChild(5);
            Click(sort.GetComponent<Button>());
            Click(sort.GetChild(0).Find("DateP").GetComponent<Button>());
            Assert.False(sort.GetChild(0).gameObject.activeSelf);
            Assert.Equal(new[] { "A Rainy Day", "Spring Is Here", "My Cat" }, Cards(bar, 0).Select(Title));
            Click(sort.GetComponent<Button>());
            Click(sort.GetChild(0).Find("GradeP").GetComponent<Button>());
            Assert.Equal("My Cat", Title(Cards(bar, 0)[0]));

            Click(Cards(bar, 0).First(c => Title(c) == "Spring Is Here"));
            var link = Get<WitReadLinkBar>().transform.GetChild(0);
            Assert.True(RunFrames(() => link.gameObject.activeSelf, 5));
            Assert.False(bar.gameObject.activeSelf);
            Assert.Equal("智阅读一级", link.GetChild(0).GetChild(0).GetComponent<Text>().text);
            Assert.Equal("Spring Is Here", link.GetChild(0).GetChild(1).GetComponent<Text>().text);
            Assert.Contains("POST /WitRead/GetWitRLink {account=student1, number=701}", ServerLog.ToString());
        }

        [Fact]
        public void ThePrepStageTimesItsQuestionsScoresThemAndTheStagesShowTheKeptResult()
        {
            var bar = OpenWitRead();
            Click(Cards(bar, 0).First(c => Title(c) == "Spring Is Here"));
            var link = Get<WitReadLinkBar>().transform.GetChild(0);
            Assert.True(RunFrames(() => link.gameObject.activeSelf, 5));
            // Before the pre-test only it is open; it has one try.
            Click(link.Find("Prep"));
            var hint = link.GetChild(6);
            Assert.Equal("课前测试只有一次机会,确定开始测试吗？", hint.GetComponentInChildren<Text>().text);
            Click(hint.GetChild(0).GetChild(1).GetComponent<Button>());

            var learn = Get<WitRLearnBar>().transform.GetChild(0);
            var exam = Get<WitRExamBar>();
            var question = exam.transform.GetChild(0).GetChild(3).GetComponent<Text>();
            Assert.True(RunFrames(() => learn.gameObject.activeSelf && question.gameObject.activeSelf, 5));
            Assert.Equal("智阅读一级|Spring Is Here|Prep", learn.GetChild(0).GetChild(2).GetComponent<Text>().text);
            Assert.Contains("Spring is here.", learn.GetChild(1).GetComponent<ScrollRect>().content.GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("What colour are the trees?", question.text);
            var options = exam.transform.GetChild(0).GetChild(6);
            Assert.Equal(new[] { "Blue.", "Green.", "Red.", "Yellow." }, options.Cast<Transform>().Select(o => o.name).OrderBy(n => n));

            // The timer runs down from 180 s.
            var time = learn.GetChild(6).GetChild(0).GetComponent<Image>();
            RunFrames(() => false, 18);
            Assert.InRange(time.fillAmount, 0.85f, 0.95f);

            options.Find("Green.").GetComponent<Toggle>().isOn = true;
            Call(exam, "NextQue");
            Assert.Equal("What does the writer like to do?", question.text);
            options.Find("Swim.").GetComponent<Toggle>().isOn = true;
            Call(exam, "NextQue");
            var score = learn.GetChild(3);
            Assert.True(score.gameObject.activeSelf);
            Assert.Equal("D", score.GetChild(0).GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>().text);
            Assert.True(RunFrames(() => File.Exists(Path.Combine(DataFolder, "accounts", "student1", "witread.json")), 5));
            var kept = File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "witread.json"));
            Assert.Contains("\"score\": 50", kept);

            // Back at the stages: the pre-test shows its right answers, the next stage is open.
            Get<WitRLearnBar>().Quit();
            Assert.True(RunFrames(() => link.gameObject.activeSelf, 5));
            Assert.Equal("1/2", link.Find("Prep").GetChild(3).GetComponentInChildren<Text>().text);
            Click(link.Find("Prep"));
            Assert.Equal("课前测试只有一次机会,你没有次数了！", hint.GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void AWordIsTranslatedFromTheMasterWordListOnceAndAnUnknownWordIsNot()
        {
            Data.loginData = new LoginData { data = new LoginData.DataObj { account = "student1" } };
            var reader = WitRLoadData.Instance();
            reader._WtrWord.Clear();
            var host = Make<Image>("Host");
            foreach (var word in new[] { "cat", "cat", "kite" })
            {
                bool done = false;
                host.StartCoroutine(reader.LoadWord("CSE1-0701", word, () => done = true));
                Assert.True(RunFrames(() => done, 20));
            }
            Assert.Equal("n. 猫", reader._WtrWord["cat"].sense);
            Assert.Equal("kæt", reader._WtrWord["cat"].dj);
            Assert.False(reader._WtrWord.ContainsKey("kite"));
            Assert.Single(ServerLog.ToString().Split('\n'), l => l.StartsWith("POST /ai/ailive/word/translation {word=cat}"));
        }

        static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, System.Action action)
        {
            yield return routine;
            action();
        }
    }
}
