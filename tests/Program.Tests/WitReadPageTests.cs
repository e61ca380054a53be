/*
 * Drives the WitRead pages through the running app: from the task page's WitRead task to the
 * section cards, then an article's stages, questions and read-aloud. Each test checks what the
 * screens show, what lands in the account's witread.json and what the server log recorded.
 * OpenWitRead and StartPrep are the shared entry points, while Click, Call and Choose stand in for
 * the player's input. The many GetChild paths follow the scenes' fixed child order, so reordering
 * children there breaks the lookups. The task flags are reset in Dispose so the next test does not
 * inherit them.
 */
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
            // These are the same values OpenWitRead sets before its start; the base Dispose then
            // tears the app down.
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
            // Starts from the same cleared task state that Dispose leaves, whatever ran before.
            Data.taskConfig = -1;
            Data.taskCourseList = null;
            Data.cardObj = null;
            Director.isTaskTag = false;
            StartBehindTheCardCheck();
            // Grants the first card in CardList directly. Only the first WitRead section is then
            // unlocked, which the sections test relies on.
            Data.CardDic[Constants.CardList[0]] = true;
            Get<MainPanelCtrl>().onTaskButtonClicked();
            var panel = Get<TaskPanel>();
            // The plan must hold two days; the sixth task item of the first day is the WitRead
            // task.
            Assert.True(RunFrames(() => panel.dayItems != null && panel.dayItems.Count == 2, 5));
            panel.dayItems[0].taskItems[5].onButtonClicked();
            var bar = Get<WitRMainBar>();
            // Waits until the WitRead page is current and the first section's list holds its three
            // cards, then 1.5 s more before handing the bar back.
            Assert.True(RunFrames(() => PageManager.Get.CurrentPage == Constants.AppPage.WitRead && Cards(bar, 0).Length == 3, 5));
            RunFrames(() => false, 1.5f);
            return bar;
        }

        /// <summary>
        /// The bar's fourth child holds one scroll list per section, with the search results at
        /// index 3. The cards are the list content's children in display order.
        /// </summary>
        static Transform[] Cards(WitRMainBar bar, int list) =>
            bar.transform.GetChild(3).GetChild(list).GetComponent<ScrollRect>().content.Cast<Transform>().ToArray();

        /// <summary>What the player's `call` does: runs a handler the scene wires to a control.</summary>
        static void Call(object target, string method) =>
            target.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Invoke(target, null);

        /// <summary>
        /// A card's title text sits at this fixed depth under its first child.
        /// </summary>
        static string Title(Transform card) => card.GetChild(0).GetChild(2).GetChild(1).GetComponent<Text>().text;

        /// <summary>A click of the player: the press selects the object, then its click handlers run.</summary>
        static void Click(Component target)
        {
            var data = new PointerEventData(EventSystem.current);
            // GetComponents looks only on the target's own object, so callers must pass the object
            // that carries the handlers.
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
            // The grade is saved before the app starts, through a coroutine on a throwaway host,
            // with Then raising the flag. The card list is therefore built with grade A already
            // kept for article 702.
            host.StartCoroutine(Then(WitRLoadData.Instance().SetScoreP(new ABReader.MyUI.DataSave { number = "702", score = "85", before = "2", grade = "A" }), () => saved = true));
            Assert.True(RunFrames(() => saved, 5));

            var bar = OpenWitRead();
            var sections = Enumerable.Range(0, 3).Select(i => bar.transform.GetChild(i)).ToArray();
            Assert.True(bar.transform.GetChild(3).GetChild(0).gameObject.activeSelf);
            // Cards are listed newest first. Only the top card, the one with a kept grade, shows
            // its grade badge; the second has none.
            Assert.Equal(new[] { "My Cat", "Spring Is Here", "A Rainy Day" }, Cards(bar, 0).Select(Title));
            Assert.Equal("2023-11-21", Cards(bar, 0)[0].GetChild(1).GetComponent<Text>().text);
            var grade = Cards(bar, 0)[0].GetChild(0).GetChild(1);
            Assert.True(grade.gameObject.activeSelf);
            Assert.Equal("A", grade.GetChild(1).GetComponent<Text>().text);
            Assert.False(Cards(bar, 0)[1].GetChild(0).GetChild(1).gameObject.activeSelf);

            // The sections of the second and third WitRead cards are locked.
            Assert.False(sections[0].Find("Lock").gameObject.activeSelf);
            Assert.True(sections[1].Find("Lock").gameObject.activeSelf);
            // Clicking a locked section's button leaves the first section selected in _UseCse.
            Click(sections[1].GetComponentInChildren<Button>());
            Assert.Same(sections[0], Field(bar, "_UseCse"));
            // Only the opened section's list is shown: a locked section's cards cannot be opened.
            Assert.Contains("The School Trip", Cards(bar, 1).Select(Title));
            // The locked section's list still holds its cards but stays inactive in the hierarchy.
            Assert.False(bar.transform.GetChild(3).GetChild(1).gameObject.activeInHierarchy);

            var search = (InputField)Field(bar, "_input");
            search.text = "cat";
            // The search button gathers matches into the results list; clearing the text hides
            // that list, and the first list still holds all three cards.
            Click(bar.transform.GetChild(4).GetComponentInChildren<Button>());
            var found = bar.transform.GetChild(3).GetChild(3);
            Assert.True(found.gameObject.activeSelf);
            Assert.Equal(new[] { "My Cat" }, found.GetComponent<ScrollRect>().content.Cast<Transform>().Select(Title));
            search.text = "";
            Assert.False(found.gameObject.activeSelf);
            Assert.Equal(3, Cards(bar, 0).Length);

            var sort = bar.transform.GetChild(5);
            // Picking DateP from the sort menu closes the menu and turns the list oldest first;
            // GradeP then puts the graded card on top.
            Click(sort.GetComponent<Button>());
            Click(sort.GetChild(0).Find("DateP").GetComponent<Button>());
            Assert.False(sort.GetChild(0).gameObject.activeSelf);
            Assert.Equal(new[] { "A Rainy Day", "Spring Is Here", "My Cat" }, Cards(bar, 0).Select(Title));
            Click(sort.GetComponent<Button>());
            Click(sort.GetChild(0).Find("GradeP").GetComponent<Button>());
            Assert.Equal("My Cat", Title(Cards(bar, 0)[0]));

            // Opening a card hides the bar and shows the link bar with the level name and title.
            // It also posts the article's number, 701 here, to the link endpoint.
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
            // The confirm button is the second child of the hint's first child.
            Click(hint.GetChild(0).GetChild(1).GetComponent<Button>());

            var learn = Get<WitRLearnBar>().transform.GetChild(0);
            var exam = Get<WitRExamBar>();
            var question = exam.transform.GetChild(0).GetChild(3).GetComponent<Text>();
            Assert.True(RunFrames(() => learn.gameObject.activeSelf && question.gameObject.activeSelf, 5));
            // The header joins level, title and stage with '|'.
            Assert.Equal("智阅读一级|Spring Is Here|Prep", learn.GetChild(0).GetChild(2).GetComponent<Text>().text);
            Assert.Contains("Spring is here.", learn.GetChild(1).GetComponent<ScrollRect>().content.GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("What colour are the trees?", question.text);
            var options = exam.transform.GetChild(0).GetChild(6);
            Assert.Equal(new[] { "Blue.", "Green.", "Red.", "Yellow." }, options.Cast<Transform>().Select(o => o.name).OrderBy(n => n));

            // The timer runs down from 180 s.
            var time = learn.GetChild(6).GetChild(0).GetComponent<Image>();
            // After 18 of 180 seconds, the fill should be about 1 − 18/180 = 0.9; the range allows
            // for frame timing.
            RunFrames(() => false, 18);
            Assert.InRange(time.fillAmount, 0.85f, 0.95f);

            // Setting a toggle's isOn selects an option; NextQue moves on, and four calls walk all
            // four questions.
            options.Find("Green.").GetComponent<Toggle>().isOn = true;
            Call(exam, "NextQue");
            Assert.Equal("What does the writer like to do?", question.text);
            options.Find("Swim.").GetComponent<Toggle>().isOn = true;
            Call(exam, "NextQue");
            Call(exam, "NextQue");   // the picture and audio questions, left unanswered
            Call(exam, "NextQue");
            var score = learn.GetChild(3);
            Assert.True(score.gameObject.activeSelf);
            // Only "Green." is right, so one of four gives grade F and a kept score of 25, that is
            // 1/4 × 100.
            Assert.Equal("F", score.GetChild(0).GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>().text);
            // The result file under the account's folder may appear a few frames after the score
            // panel.
            Assert.True(RunFrames(() => File.Exists(Path.Combine(DataFolder, "accounts", "student1", "witread.json")), 5));
            var kept = File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "witread.json"));
            Assert.Contains("\"score\": 25", kept);

            // Back at the stages: the pre-test shows its right answers, the next stage is open.
            Get<WitRLearnBar>().Quit();
            Assert.True(RunFrames(() => link.gameObject.activeSelf, 5));
            // The Prep stage now shows right answers over total; a second try gets the no-tries
            // message instead of the confirmation.
            Assert.Equal("1/4", link.Find("Prep").GetChild(3).GetComponentInChildren<Text>().text);
            Click(link.Find("Prep"));
            Assert.Equal("课前测试只有一次机会,你没有次数了！", hint.GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void AWordIsTranslatedFromTheMasterWordListOnceAndAnUnknownWordIsNot()
        {
            Data.loginData = new LoginData { data = new LoginData.DataObj { account = "student1" } };
            var reader = WitRLoadData.Instance();
            // The singleton keeps its word cache across calls, so it is emptied first.
            reader._WtrWord.Clear();
            var host = Make<Image>("Host");
            // "cat" is asked twice, yet exactly one translation request for it may be logged, so
            // the second answer must come from _WtrWord. "kite" gets no entry at all.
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

        /// <summary>
        /// Media options are named by their full address under this prefix; the picture test strips
        /// it to compare file names.
        /// </summary>
        const string Media = "https://media.learning-assets.example/media/witread/";

        /// <summary>
        /// Both are looked up again on every use rather than held.
        /// </summary>
        Transform Learn => Get<WitRLearnBar>().transform.GetChild(0);
        Transform Read => Learn.GetChild(2).GetChild(1);

        /// <summary>
        /// Picks the first toggle in the scene whose object name is the answer text or media
        /// address.
        /// </summary>
        static void Choose(string answer) => Object.FindObjectsOfType<Toggle>().First(t => t.name == answer).isOn = true;

        /// <summary>The score panel's next button: on to the next stage.</summary>
        void NextStage() => Learn.GetChild(3).GetChild(0).GetChild(4).GetChild(1).GetComponent<Button>().onClick.Invoke();

        /// <summary>Opens the article "Spring Is Here" and starts its pre-test from its hint.</summary>
        Transform StartPrep()
        {
            var bar = OpenWitRead();
            Click(Cards(bar, 0).First(c => Title(c) == "Spring Is Here"));
            var link = Get<WitReadLinkBar>().transform.GetChild(0);
            Assert.True(RunFrames(() => link.gameObject.activeSelf, 5));
            Click(link.Find("Prep"));
            // Confirms the one-try hint and waits until the first question is showing.
            Click(link.GetChild(6).GetChild(0).GetChild(1).GetComponent<Button>());
            Assert.True(RunFrames(() => Learn.gameObject.activeSelf && Get<WitRExamBar>().transform.GetChild(0).GetChild(3).gameObject.activeSelf, 5));
            return link;
        }

        /// <summary>Records each paragraph of the read-aloud stage (until the recording's time runs out) and goes on.</summary>
        void ReadAloud(System.Action<int> afterEach = null)
        {
            // The article has two paragraphs. Each is recorded in turn, and the caller's check
            // runs before the next button is pressed.
            for (int paragraph = 1; paragraph <= 2; paragraph++)
            {
                // The paragraph's audio plays first (its play button waits meanwhile).
                Assert.True(RunFrames(() => Read.gameObject.activeSelf && Read.GetChild(0).gameObject.activeSelf && !Read.GetChild(0).GetChild(3).GetChild(0).GetComponent<Button>().interactable, 5));
                Read.GetChild(0).GetChild(1).GetChild(0).GetComponent<Button>().onClick.Invoke();
                // The recording stops at its own time limit, hence up to 30 s for the result
                // panel.
                Assert.True(RunFrames(() => Read.GetChild(1).gameObject.activeSelf, 30));
                afterEach?.Invoke(paragraph);
                Read.GetChild(1).GetChild(4).GetComponent<Button>().onClick.Invoke();
            }
            Assert.True(RunFrames(() => Learn.GetChild(3).gameObject.activeSelf, 5));
        }

        /// <summary>
        /// The kept file is keyed by article number, then stage number, as the read-aloud test
        /// parses.
        /// </summary>
        string Kept() => File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "witread.json"));

        [Fact]
        public void TheSpeakAndLearnStagesRunAfterThePreTestATappedWordIsTranslatedAndTheScoresAreShownAgain()
        {
            var link = StartPrep();
            // Two right answers; the three further NextQue calls skip the picture and audio
            // questions and end the pre-test.
            Choose("Green.");
            Call(Get<WitRExamBar>(), "NextQue");
            Choose("Fly a kite.");
            for (int i = 0; i < 3; i++) Call(Get<WitRExamBar>(), "NextQue");
            NextStage();

            // Speak: each paragraph in turn; without the speech count (the shipped account has none) the recording is
            // refused and the stage ends unscored.
            Assert.True(RunFrames(() => Read.gameObject.activeSelf, 5));
            Assert.Equal("智阅读一级|Spring Is Here|Speak", Learn.GetChild(0).GetChild(2).GetComponent<Text>().text);
            Assert.Equal("Spring is here. The trees are green. ", Learn.GetChild(1).GetComponent<ScrollRect>().content.GetComponent<TMPro.TextMeshProUGUI>().text);
            ReadAloud();
            // The refusal shows in the core engine's confirm dialog, and stage "2" is still
            // written to the kept results.
            Assert.Equal("账号的口语评测次数已用完", CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(RunFrames(() => Kept().Contains("\"2\""), 5));

            // Learn: the article with a link per word; a tapped word shows its meaning from the master word list.
            NextStage();
            var essay = Learn.GetChild(1).GetComponent<ScrollRect>().content.GetComponent<TMPro.TextMeshProUGUI>();
            // The article is rebuilt with one link per word; the wait is on the first link tag
            // appearing.
            Assert.True(RunFrames(() => essay.text.Contains("<link="), 5));
            Assert.EndsWith("|Learn", Learn.GetChild(0).GetChild(2).GetComponent<Text>().text);
            Assert.Contains("<link=dog>dog.", essay.text);
            // The click lands at the centre of the word's first character, found by its index in
            // the parsed text and offset from the text object's position. The learn bar resolves
            // the link at that point.
            int at = essay.GetParsedText().IndexOf("dog");
            var c = essay.textInfo.characterInfo[at];
            Get<WitRLearnBar>().OnPointerClick(new PointerEventData(EventSystem.current) { position = essay.transform.position + (c.bottomLeft + c.topRight) / 2 });
            var words = Learn.GetChild(2).GetChild(3);
            Assert.True(RunFrames(() => words.gameObject.activeSelf, 5));
            var word = words.GetComponentInChildren<ScrollRect>().content;
            Assert.Equal("dog", word.GetChild(0).GetComponent<Text>().text);
            Assert.Equal("n. 狗", word.GetChild(2).GetComponent<Text>().text);

            // Its questions after each paragraph's video: the first answer is final, wrong ones turn red.
            var exam = Get<WitRExamBar>();
            Call(exam, "NextQue");
            // "Red." is wrong and turns red; being the first choice, it stands for that question.
            Choose("Red.");
            Assert.Equal(Color.red, Object.FindObjectsOfType<Toggle>().First(t => t.name == "Red.").graphic.color);
            // null passes a question unanswered; the other three answers are chosen after moving
            // on to their questions.
            foreach (var answer in new[] { null, "Fly a kite.", Media + "kite.png", Media + "kite.wav" })
            {
                Call(exam, "NextQue");
                if (answer != null) Choose(answer);
            }
            // The final NextQue ends the stage and writes stage "3".
            Call(exam, "NextQue");
            Assert.True(RunFrames(() => Kept().Contains("\"3\""), 5));

            // The stages show the kept results again.
            Get<WitRLearnBar>().Quit();
            // The wait is on the Learn stage's result badge, which appears once the kept results
            // are shown again.
            Assert.True(RunFrames(() => link.gameObject.activeSelf && link.Find("Learn").GetChild(3).gameObject.activeSelf, 5));
            Assert.Equal("F", link.Find("Speak").GetChild(3).GetComponentInChildren<Text>().text);
            Assert.Equal("A", link.Find("Learn").GetChild(3).GetComponentInChildren<Text>().text);
            // The Learn score is also posted with the account and article number; the match stops
            // after the score, 83.
            Assert.Contains("POST /WitRead/SetWitRScoreL {account=student1, number=701, score=83", ServerLog.ToString());
        }

        [Fact]
        public void PictureAndAudioOptionsLoadTheirMediaAndTheLearnModeShowsTheParagraphsAudioTranslationAndVideo()
        {
            var link = StartPrep();
            var exam = Get<WitRExamBar>().transform.GetChild(0);
            Choose("Green.");
            Call(Get<WitRExamBar>(), "NextQue");
            // The second question is passed unanswered to reach the picture question.
            Call(Get<WitRExamBar>(), "NextQue");
            // A question with picture options: each option shows its picture.
            Assert.Equal("Which one is a kite?", exam.GetChild(3).GetComponent<Text>().text);
            var pictures = exam.GetChild(5);
            // Pictures load asynchronously, so the wait is on the fourth option's sprite.
            Assert.True(RunFrames(() => pictures.GetChild(3).GetChild(0).GetChild(0).GetComponent<Image>().sprite != null, 5));
            Assert.Equal(new[] { "ball.png", "cake.png", "kite.png", "tree.png" }, pictures.Cast<Transform>().Select(o => o.name.Substring(Media.Length)).OrderBy(n => n));
            Choose(Media + "kite.png");
            Call(Get<WitRExamBar>(), "NextQue");
            // A question heard, with audio options: the question and each option hold their clip.
            var sounds = exam.GetChild(4);
            // The question's own clip and each option's clip load asynchronously as well.
            Assert.True(RunFrames(() => exam.GetChild(1).GetComponent<AudioSource>().clip != null && sounds.GetChild(3).GetComponentInChildren<AudioSource>().clip != null, 5));
            Assert.Equal("A.", sounds.GetChild(0).GetChild(2).GetComponent<Text>().text);
            Choose(Media + "kite.wav");
            Call(Get<WitRExamBar>(), "NextQue");
            // The score at the end: three of four right.
            Assert.Equal("B", Learn.GetChild(3).GetChild(0).GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>().text);
            Assert.True(RunFrames(() => File.Exists(Path.Combine(DataFolder, "accounts", "student1", "witread.json")), 5));
            Assert.Contains("\"right_num\": 3", Kept());

            NextStage();
            ReadAloud();
            NextStage();
            // Learn: the paragraph's video first, its audio on the play button and its translation.
            var video = exam.GetChild(8);
            Assert.True(RunFrames(() => video.gameObject.activeSelf, 5));
            Assert.Equal(Media + "701_p1.mp4", video.GetChild(0).GetComponent<UnityEngine.Video.VideoPlayer>().url);
            var audio = exam.GetChild(7).GetChild(0).GetChild(0).GetComponent<AudioSource>();
            Assert.True(RunFrames(() => audio.clip != null, 5));
            // The paragraph audio must load to about 2 s, checked to one decimal place.
            Assert.Equal(2f, audio.clip.length, 1);
            // The button beside the audio opens the translation panel with the paragraph and its
            // Chinese line.
            exam.GetChild(7).GetChild(0).GetChild(1).GetComponent<Button>().onClick.Invoke();
            var translation = Learn.GetChild(2).GetChild(2);
            Assert.True(translation.gameObject.activeSelf);
            var lines = translation.GetComponentInChildren<ScrollRect>().content;
            Assert.Equal("Spring is here. The trees are green. ", lines.GetChild(0).GetComponent<Text>().text);
            Assert.Equal("春天来了。树绿了。", lines.GetChild(1).GetComponent<Text>().text);
            // After the video, NextQue returns to the article's first question.
            Call(Get<WitRExamBar>(), "NextQue");
            Assert.Equal("What colour are the trees?", exam.GetChild(3).GetComponent<Text>().text);
        }

        /// <summary>What the microphone hears from now on: a voice (a tone) for the given seconds.</summary>
        void Voice(float seconds)
        {
            // The same 220 Hz half-amplitude tone as the speech tests; 12 s gives 192000 samples.
            var samples = new float[(int)(16000 * seconds)];
            for (int i = 0; i < samples.Length; i++) samples[i] = 0.5f * Mathf.Sin(2 * Mathf.PI * 220 * i / 16000f);
            var clip = AudioClip.Create("voice", samples.Length, 1, 16000, false);
            clip.SetData(samples, 0);
            var file = Path.Combine(RunFolder, "voice.wav");
            File.WriteAllBytes(file, WavUtility.FromAudioClip(clip));
            // The microphone reads from this file through UNITY_MICROPHONE; the read-aloud test
            // clears it in finally so later tests do not inherit it.
            System.Environment.SetEnvironmentVariable("UNITY_MICROPHONE", file);
        }

        [Fact]
        public void EachParagraphReadAloudIsScoredWithItsStarsAndColouredWordsAndTheStageScoreIsKept()
        {
            StartPrep();
            Choose("Green.");
            // One right answer, then the remaining NextQue calls end the pre-test.
            for (int i = 0; i < 4; i++) Call(Get<WitRExamBar>(), "NextQue");
            NextStage();
            // Unlike the speak-stage test, this grants the speech count and authorization, so
            // recordings reach scoring.
            BehindTheSpeechCountAndAuthorization();
            Voice(12);
            var essay = Learn.GetChild(1).GetComponent<ScrollRect>().content.GetComponent<TMPro.TextMeshProUGUI>();
            var stars = new List<int>();
            try
            {
                ReadAloud(paragraph =>
                {
                    // The speech cloud's answer: the cover goes, the stars follow the paragraph's score, its words are coloured.
                    Assert.True(RunFrames(() => !Read.GetChild(1).GetChild(5).gameObject.activeSelf, 10));
                    // Counts the stars whose sprite is StarY; a full-score paragraph shows all
                    // five.
                    stars.Add(Read.GetChild(1).GetChild(1).Cast<Transform>().Count(star => star.GetComponent<Image>().sprite.name == "StarY"));
                    Assert.Contains("<color=#33ff33>", essay.text);
                    Assert.Contains(paragraph == 1 ? "trees" : "kite", essay.text);
                });
            }
            finally { System.Environment.SetEnvironmentVariable("UNITY_MICROPHONE", null); }
            // Every word heard: each sentence of the paragraph scores high, and so does the paragraph (their average).
            Assert.All(stars, n => Assert.Equal(5, n));
            // Each paragraph is scored by the speech cloud's paragraph path.
            Assert.Equal(2, ServerLog.ToString().Split('\n').Count(l => l.StartsWith("POST /en.pred.score")));
            // Stage "2" is kept with the score 100 that both fully heard paragraphs earned.
            Assert.True(RunFrames(() => Kept().Contains("\"2\""), 5));
            var speak = Newtonsoft.Json.Linq.JObject.Parse(Kept())["701"]["2"];
            Assert.Equal(100, (int)speak["score"]);
        }

        /// <summary>
        /// Runs the inner routine to its end, then calls the action, so a test can wait on a
        /// coroutine through a flag.
        /// </summary>
        static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, System.Action action)
        {
            yield return routine;
            action();
        }
    }
}
