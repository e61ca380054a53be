using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Practice sessions and the word games, behind the login's card check. The unit page's tiles are not
    /// built yet: a session starts by the test's own calls of what a word tile does (the book package downloaded, the
    /// bundles loaded, Director.gameType set, Director.StartRun).
    /// </summary>
    public class PracticeTests : StartScene, System.IDisposable
    {
        /// <summary>A session leaves Director in a game; the next test starts from the login as a new run of the app does.</summary>
        public PracticeTests() => Director.inGame = false;

        void System.IDisposable.Dispose()
        {
            Director.inGame = false;
            Time.timeScale = 1;
            System.Environment.SetEnvironmentVariable("UNITY_MICROPHONE", null);
            Singleton<SingsoundEngineManager>.Instance.EngineCount = 0;
            Singleton<SingsoundEngineManager>.Instance.WarrantId = null;
            Dispose();
        }

        /// <summary>What the microphone records from now on: a tone (true) or silence, two seconds.</summary>
        protected void Microphone(bool voice)
        {
            var samples = new float[32000];
            if (voice) for (int i = 0; i < samples.Length; i++) samples[i] = 0.5f * Mathf.Sin(2 * Mathf.PI * 220 * i / 16000f);
            var clip = AudioClip.Create("voice", samples.Length, 1, 16000, false);
            clip.SetData(samples, 0);
            var file = Path.Combine(DataFolder, "..", "voice" + (voice ? "1" : "0") + ".wav");
            File.WriteAllBytes(file, WavUtility.FromAudioClip(clip));
            System.Environment.SetEnvironmentVariable("UNITY_MICROPHONE", file);
        }

        /// <summary>Records, stops and waits for the speech cloud's score.</summary>
        protected static void Record(System.Action record)
        {
            var voice = CoreEngine.Get.voiceModule;
            record();
            Assert.True(voice.stopButton.activeSelf);
            RunFrames(() => false, 0.5f);
            voice.stopButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(RunFrames(() => !voice.IsCalculating, 5));
        }

        /// <summary>Logs in behind the card check and starts a words session of unit 0 in the given mode.</summary>
        protected void StartSession(GameType type)
        {
            StartBehindTheCardCheck();
            var book = Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade;
            Data.LoadBookData(Data.courseObj.courseid, Data.courseObj.chosenversion, Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
            var package = Path.Combine(Data.filePath, book.ToLower() + ".ab");
            if (!File.Exists(package))
            {
                PageManager.Get.downloadImage.SetActive(true);
                Get<DownloadImage>().DownAb(book.ToLower());
                Assert.True(RunFrames(() => Get<DownloadImage>().endButton.activeSelf, 10));
            }
            AssetbundleManager.LoadWordBundle();
            AssetbundleManager.LoadBookBundle(book);
            Director.gameType = type;
            Data.currentUnit = 0;
            Data.InitTaskScoreData(0, type == GameType.Speaking ? UnitType.WORDSPEAKING : type == GameType.Listening ? UnitType.WORDLISTENING : UnitType.WORDREADING);
            Director.StartRun(Data.currentUnit, true);
        }

        /// <summary>What a former session of the account posted for a game (its score and time), through the server's route.</summary>
        internal static void FormerScore(string game, int score)
        {
            using var client = new System.Net.Http.HttpClient();
            var form = new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string>
            {
                ["account"] = "student1", ["gameName"] = game, ["gameLevel"] = "3", ["gameScore"] = score.ToString(), ["spendTime"] = "10",
            });
            client.PostAsync(System.Environment.GetEnvironmentVariable("PROGRAM_SERVER_URL") + "/SaveGameScoreURL", form).Result.EnsureSuccessStatusCode();
        }

        protected static T Playing<T>(T old = null) where T : GameModule
        {
            Assert.True(RunFrames(() => Director.game is T next && next != null && next != old, 5));
            return (T)Director.game;
        }

        protected static bool SceneIs(string name) => RunFrames(() => SceneManager.GetActiveScene().name == name && Object.FindObjectOfType<GameTopBarCtrl>() != null, 3);

        protected JArray Kept(string name) =>
            File.Exists(Path.Combine(DataFolder, "accounts", "student1", name)) ? JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", name))) : new JArray();

        /// <summary>The spelling game's letter tiles still to place, as shown.</summary>
        static System.Collections.Generic.List<Transform> Tiles(WordSpellGame game) =>
            game.prefab2.parent.Cast<Transform>().Where(t => t != game.prefab2 && t.Find("Image").gameObject.activeSelf).ToList();

        /// <summary>Clicks the letter tiles of the word in its order (right) or reversed (wrong).</summary>
        protected static void Spell(WordSpellGame game, bool right)
        {
            var word = Director.element.index;
            foreach (var letter in right ? word : new string(word.Reverse().ToArray()))
                Tiles(game).First(t => t.Find("Image/Text").GetComponent<TMPro.TextMeshProUGUI>().text == letter.ToString())
                    .Find("Image").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }

        [Fact]
        public void ASessionFromAWordTileToTheResultsAndBack()
        {
            StartSession(GameType.Listening);
            // No game has a score yet: the first allowed game of the list is played, WordCard (WordSpellGame, listening).
            Assert.True(SceneIs("WordCard"));
            var game = Object.FindObjectOfType<WordSpellGame>();
            var first = Director.element.index;
            Assert.Equal("单词听力", game.transform.parent.GetComponentInChildren<GameTopBarCtrl>().titleText.text);

            // A right answer: the banner, then the next word in the same game; the word's 60 goes up by 30 and pays 2 gold.
            Spell(game, true);
            Assert.True(game.bannerCorrect.position.x != 0 || RunFrames(() => game.bannerCorrect.position.x != 0, 1));
            Assert.True(RunFrames(() => Director.game is WordSpellGame next && next != null && next != game, 5));
            Assert.Equal(1, Director.wordNumDic[first]);
            Assert.Equal(90, Data.runTaskData.elementList.Find(e => e.index == first).listeningScore);
            Assert.Equal(122, Data.mastery.gold);

            // Quitting a words session ends it: the results.
            game = (WordSpellGame)Director.game;
            game.onQuitButtonClicked();
            var dialog = (GameObject)Field(game, "confirmDialog");
            Assert.Equal("确认退出吗？", dialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TMPro.TextMeshProUGUI>().text);
            dialog.transform.Find("ConfirmDialog/YesButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(RunFrames(() => Object.FindObjectOfType<BasicEnding>() is BasicEnding shown && shown.mainScoreText.text != "", 2));
            var ending = Object.FindObjectOfType<BasicEnding>();
            Assert.True(ending.listtenWordPane.activeSelf);
            var rows = ending.listtenWordPane.GetComponentsInChildren<BsaicWordItem>();
            Assert.Equal(3, rows.Length);
            Assert.Contains(rows, r => r.wordText.text.Contains(first) && r.score == 90);

            // What the results post is kept: the gold earned, the word's scores, the game's score, the book plan.
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("UpdateBookPlanURl") && ServerLog.ToString().Contains("SaveGameScoreURL"), 5));
            RunFrames(() => false, 0.5f);
            Assert.Contains(Kept("elements.json"), e => (string)e["index"] == first && (float)e["listeningScore"] == 90);
            Assert.Contains(Kept("gamescores.json"), g => (string)g["gameName"] == "WordCard");
            Assert.Equal(122, (int)JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "gold.json")))["gold_num"]);
            Assert.Contains(Kept("speaklistentimes.json"), v => (string)v["rate"] == "1/3");

            ending.onNextButtonClicked();
            // Back on the page the session came from, the unit page.
            Assert.True(RunFrames(() => PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.Unit, 2));
        }
    
        [Fact]
        public void TheGameFrameShowsTheBarTheBannersAndPauses()
        {
            // WordCard has been played before (50), the other listening games not: WordCard3_Listening is the lowest.
            FormerScore("WordCard", 50);
            StartSession(GameType.Listening);
            Assert.True(SceneIs("WordCard3_Listening"));
            var game = Playing<WordCard3_Listening>();
            var bar = Object.FindObjectOfType<GameTopBarCtrl>();
            Assert.Equal("单词听力", bar.titleText.text);
            Assert.Equal("120", bar.goldText.text);
            Assert.Equal(" 答题卡(<color=#4BC553>0</color>/3)", bar.cardText.text);

            bar.pauseButton.onClick.Invoke();
            Assert.Equal(0, Time.timeScale);
            Assert.True(bar.pauseMenu.activeSelf);
            bar.continueButton.onClick.Invoke();
            Assert.Equal(1, Time.timeScale);
            Assert.False(bar.pauseMenu.activeSelf);

            // A wrong card: the wrong sound and banner, the right card marked, then the next button.
            var word = Director.element.index;
            var wrong = game.cardImage.First(c => c.name != word);
            wrong.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal("AnswerWrong", ((AudioController)Field(game, "soundPlayer")).AudioSource.clip.name);
            Assert.True(RunFrames(() => game.bannerWrong.position.x == -960f, 1));
            Assert.True(game.cardImage.First(c => c.name == word).Find("CorrectImage").gameObject.activeSelf);
            Assert.True(RunFrames(() => game.nextButton.activeSelf, 3));
            Assert.Equal(120, Data.mastery.gold);
            game.onNextButtonClicked();
            Assert.Equal(30, Data.runTaskData.elementList.Find(e => e.index == word).listeningScore);

            // A right card: the right sound and banner, 2 gold, the next word.
            game = Playing(game);
            game.cardImage.First(c => c.name == Director.element.index).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal("AnswerCorrect", ((AudioController)Field(game, "soundPlayer")).AudioSource.clip.name);
            Assert.True(RunFrames(() => game.bannerCorrect.position.x == -960f, 1));
            game = Playing(game);
            Assert.Equal(122, Data.mastery.gold);
            Assert.Equal("122", Object.FindObjectOfType<GameTopBarCtrl>().goldText.text);
        }

        [Fact]
        public void AfterFifteenWordsTheWordPauseMenuAsks()
        {
            StartSession(GameType.Listening);
            var game = Playing<WordSpellGame>();
            // Fourteen words have been answered in this session; the fifteenth opens the menu instead of the next word.
            Director.gameAllWordIdx = 14;
            Spell(game, true);
            var bar = Object.FindObjectOfType<GameTopBarCtrl>();
            Assert.True(RunFrames(() => bar.wordPauseMenu.activeSelf, 5));
            Assert.Equal(15, Director.gameAllWordIdx);
            Assert.Same(game, Director.game);
            // Going on starts the count again and plays the next word.
            bar.wordPauseNoButton.onClick.Invoke();
            Playing(game);
            Assert.Equal(0, Director.gameAllWordIdx);
        }

        [Fact]
        public void EvaluateMovesAWordBy30Within0To100()
        {
            StartSession(GameType.Reading);
            var element = Director.element;
            Director.Evaluate(true);
            Assert.Equal(90, element.readingScore);
            Director.Evaluate(true);
            Assert.Equal(100, element.readingScore);
            foreach (var _ in Enumerable.Range(0, 4)) Director.Evaluate(false);
            Assert.Equal(0, element.readingScore);
            Assert.Equal(6, element.attemptReading);
        }

        [Fact]
        public void TheLowestScoredGameIsChosenAndTypingGamesAreSkippedWhenTypingIsOff()
        {
            // WordCard8_Reading has been played (50), WordCard9_Reading (a typing game) not: it is the lowest.
            FormerScore("WordCard8_Reading", 50);
            StartSession(GameType.Reading);
            Assert.True(SceneIs("WordCard9_Reading"));

            Director.keyboardEnter = false;
            try
            {
                Director.StartRun(Data.currentUnit, true);
                Assert.True(SceneIs("WordCard8_Reading"));
            }
            finally { Director.keyboardEnter = true; }
        }
    
        /// <summary>Loads a game's scene by name (the player's load), in the session that stands, and waits for it to play.</summary>
        static T Load<T>(string scene) where T : GameModule
        {
            var old = Director.game;
            SceneManager.LoadScene(scene);
            Assert.True(RunFrames(() => Director.game is T next && next != null && next != old, 5));
            return (T)Director.game;
        }

        static void Enter()
        {
            Input.Press(KeyCode.Return);
            RunFrames(() => false, 0.05f);
        }

        static float Score(string word) => Director.gameType == GameType.Reading
            ? Data.runTaskData.elementList.Find(e => e.index == word).readingScore : Data.runTaskData.elementList.Find(e => e.index == word).listeningScore;

        /// <summary>
        /// A wrong first answer (the word's score falls by 30 when the learner goes on), then a right one on the next word
        /// (up by 30). The answer is not shown before the wrong one.
        /// </summary>
        static void WrongThenRight<T>(string scene, System.Action<T, string> answer, System.Func<T, string> shownAnswer) where T : GameModule
        {
            var game = Load<T>(scene);
            var word = Director.element.index;
            var before = Score(word);
            Assert.DoesNotContain(word, shownAnswer(game));
            answer(game, "zzz");
            Assert.True(RunFrames(() => game.bannerWrong.position.x == -960f, 1));
            Assert.Contains(word, shownAnswer(game));
            answer(game, word);
            Assert.True(RunFrames(() => game.nextButton.activeSelf, 3));
            game.onNextButtonClicked();
            Assert.Equal(System.Math.Max(0, before - 30), Score(word));
            Assert.True(RunFrames(() => Director.game != game && Director.game != null, 5));

            game = Load<T>(scene);
            word = Director.element.index;
            before = Score(word);
            answer(game, word);
            Assert.True(RunFrames(() => game.bannerCorrect.position.x == -960f, 1));
            Assert.True(RunFrames(() => Director.game != game && Director.game != null, 5));
            Assert.Equal(System.Math.Min(100, before + 30), Score(word));
        }

        /// <summary>The expected letters that the spelling game's slots show.</summary>
        static string SlotsShown(WordSpellGame game) => string.Concat(game.prefab1.parent.Cast<Transform>()
            .Where(t => t != game.prefab1 && t.Find("Text").gameObject.activeSelf).Select(t => t.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text));

        [Fact]
        public void TheReadingGamesTakeTheTypedOrSpelledWord()
        {
            StartSession(GameType.Reading);
            // WordCard9 shows the word from the second miss: a wrong word is typed twice.
            WrongThenRight<WordCard9_Reading>("WordCard9_Reading", (game, text) => { for (int i = text == "zzz" ? 2 : 1; i > 0; i--) { game.inputField.text = text; Enter(); } },
                game => game.answerText.gameObject.activeInHierarchy ? game.answerText.text : "");
            WrongThenRight<TestReading>("TestReading", (game, text) => { game.wordinputField.text = text; Enter(); }, game => game.wordanswerText.text);
            WrongThenRight<WordSpellGame>("WordCard8_Reading", (game, text) => Spell(game, text != "zzz"), SlotsShown);
            Assert.Equal("单词阅读", Object.FindObjectOfType<GameTopBarCtrl>().titleText.text);
        }

        [Fact]
        public void TheListeningGamesTakeTheTypedOrSpelledWord()
        {
            StartSession(GameType.Listening);
            WrongThenRight<WordCardGame4>("WordCard4_Listening", (game, text) => { game.inputField.text = text; Enter(); }, game => game.answerText.text);
            WrongThenRight<WordSpellGame>("WordCard", (game, text) => Spell(game, text != "zzz"), SlotsShown);
        }
    
        [Fact]
        public void TheWordTestIsAnsweredSubmittedScoredAndKept()
        {
            StartSession(GameType.Reading);
            // What a unit's word-test tile calls (UnitItem, activity 3): the unit's words, the book, words to say, sentences.
            Data.isBefore = true;
            Data.InitTaskScoreData(0, UnitType.PRETEST);
            var book = Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade;
            Director.InitWordCheckerData(Data.GetWordCheckerList(), new System.Collections.Generic.List<string> { book }, Data.GetRandomWords(), Data.GetBookRandomSentencen(), true);
            Assert.True(RunFrames(() => Object.FindObjectOfType<WordCheckerQuestionCtrl>() is WordCheckerQuestionCtrl q && q.question != null && q.question.type >= 0, 3));
            var checker = Object.FindObjectOfType<WordCheckerCtrl>();
            var questions = (System.Collections.Generic.List<WordCheckerQuestionCtrl>)Field(checker, "questions");
            var infos = WordCheckerManager.checkerData.questionInfos;
            // In a session, the words alternate: meaning to word (type 1), then hear and type the word (type 2).
            // The unit's three words twice: three of each, the choices first; then its words to say (type 4).
            Assert.Equal(new[] { 1, 1, 1, 2, 2, 2, 4, 4, 4 }, infos.Select(q => q.type));
            Assert.Equal(3, Object.FindObjectOfType<BookGameCatalogueCtrl>().typeQuestionPrefab2.parent.Cast<Transform>().Count(t => t.gameObject.activeSelf));

            // Tab moves from the first question to the next.
            Assert.True(questions[0].transform.Find("selectImage").gameObject.activeSelf);
            Input.Press(KeyCode.Tab);
            RunFrames(() => false, 0.05f);
            Assert.True(questions[1].transform.Find("selectImage").gameObject.activeSelf);
            Assert.False(questions[0].transform.Find("selectImage").gameObject.activeSelf);

            // The first choice answered right, the second wrong, the first typed word right; the rest left blank.
            Transform Option(WordCheckerQuestionCtrl q, bool right) =>
                q.optionPrefab.parent.Cast<Transform>().First(o => o != q.optionPrefab && (o.name == q.question.right_Answer) == right);
            Option(questions[0], true).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Option(questions[1], false).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            questions[3].inputfiled.text = questions[3].question.right_Answer;
            questions[3].inputfiled.onEndEdit.Invoke(questions[3].inputfiled.text);

            // A word to say: the speech-evaluation count, which the shipped account lacks, refuses the recording.
            questions[6].onRecordButtonClicked();
            Assert.Equal("账号的口语评测次数已用完", CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TMPro.TextMeshProUGUI>().text);

            RunFrames(() => false, 1.1f);
            checker.OnSubmitButtonClicked();
            Assert.True(RunFrames(() => checker.updataPanel.Find("Image/sucess").gameObject.activeSelf, 3));
            Assert.Equal(200f / 9, WordCheckerManager.checkerData.score, 3);
            var kept = Kept("checkerdata.json").Single();
            Assert.Equal(book + "_0_前测", (string)kept["paper_bookid"]);
            Assert.Equal(200f / 9, (float)kept["score"], 3);
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("POST /SavePlanUrl"), 2));

            // The answers shown: the total and the time, the right choice marked green, the wrong one red.
            checker.OnShowAnswer();
            Assert.Matches(@"^总分：22    用时：0分钟 1秒$", checker.scorePanel.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(Option(questions[1], false).Find("index/Image/red").gameObject.activeSelf);
            Assert.True(Option(questions[1], true).Find("index/Image/green").gameObject.activeSelf);
            Assert.Equal("<color=#12D236>" + questions[3].question.right_Answer + "</color>", questions[3].inputfiled.text);
        }
    
        [Fact]
        public void TheResultsShowEachWordTheStarsAndTheModelAudioAndTheUnitFollows()
        {
            StartSession(GameType.Listening);
            // Two words answered right (60 -> 90), then the session is left: the results.
            var game = Playing<WordSpellGame>();
            Spell(game, true);
            game = Playing(game);
            Spell(game, true);
            game = Playing(game);
            game.onQuitButtonClicked();
            ((GameObject)Field(game, "confirmDialog")).transform.Find("ConfirmDialog/YesButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(RunFrames(() => Object.FindObjectOfType<BasicEnding>() is BasicEnding shown && shown.mainScoreText.text != "", 2));
            var ending = Object.FindObjectOfType<BasicEnding>();

            // None of the three words is mastered (100) yet: 0%; the average (90+90+60)/3 = 80 gives four stars.
            Assert.Equal("0%", ending.mainScoreText.text);
            Assert.Equal(4, ending.mainScore_StarsCtrl.starObjs.Count(s => s.activeSelf));
            var rows = ending.listtenWordPane.GetComponentsInChildren<BsaicWordItem>();
            Assert.Equal(2, rows.Count(r => r.wordText.text.StartsWith("<color=#33ff33>") && r.score == 90));
            Assert.Single(rows, r => r.wordText.text.StartsWith("<color=#ff6600>") && r.score == 60);

            // The model audio of a row plays the word.
            var row = rows.First();
            row.onModelPlayButtonClicked();
            Assert.Equal(row.wordText.text.Split('>')[1].Split('<')[0], AudioController.Instance.GetClip().name);

            // Back on the unit page, the unit's listening mastery is the session's: (90+90+60)/3.
            ending.onNextButtonClicked();
            Assert.True(RunFrames(() => PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.Unit, 2));
            Assert.Equal(80, Director.GetBookUnitWordScore(0, GameType.Listening));
            Assert.Equal(2, Data.bookWordData.units[0].words.Count(w => Data.FindElement(w, ElementType.Word).listeningScore == 90));
        }
    
        /// <summary>A click on a letter of the board, as the player's click gives it to the board's handler.</summary>
        static void ClickLetter(CrossWord.CDarg board, GameObject letter)
        {
            Input.mousePosition = letter.transform.position;
            board.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current)
            {
                position = Input.mousePosition,
                pointerCurrentRaycast = new UnityEngine.EventSystems.RaycastResult { gameObject = letter },
            });
        }

        [Fact]
        public void TheCrosswordIsPiecedTogetherThenEachWordsMeaningIsPicked()
        {
            StartSession(GameType.Reading);
            var game = Load<CrossWordGame>("CrossWordGame");
            Assert.True(game.Bars[0].activeSelf);
            game.Bars[0].transform.Find("StartButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var board = game.Canvas.GetComponent<CrossWord.CDarg>();
            Assert.True(RunFrames(() => board.enabled && !game.clearBlocker.activeSelf, 5));

            // Each word was cut in two: each cut letter is carried to the letter it was cut from and dropped there.
            var cuts = game._ObjLetter.Where(p => p.Key.name.Contains("R") || p.Key.name.Contains("D")).ToList();
            Assert.NotEmpty(cuts);
            foreach (var (letter, data) in cuts)
            {
                bool across = letter.name.Contains("R");
                var word = across ? data.WordH : data.WordS;
                var partner = game._LetterObj[word.Letters[word.Letters.IndexOf(data) - 1]];
                var step = (game.LetterLong + game.CardGap) * (across ? Vector3.right : Vector3.down);
                // Picked up, carried by the pointer to where it belongs (the board stands in the screen's pixels) and dropped.
                ClickLetter(board, letter);
                Input.mousePosition = partner.transform.parent.TransformPoint(partner.transform.localPosition + step);
                RunFrames(() => false, 0.05f);
                ClickLetter(board, letter);
                Assert.Same(partner.transform.parent, letter.transform.parent);
                Assert.Equal(partner.transform.localPosition + step, letter.transform.localPosition);
            }

            // All words pieced: a number for each, and its meaning to pick.
            Assert.True(RunFrames(() => game.NumBar.parent.gameObject.activeSelf, 3));
            var cards = game.WordBar.GetComponentsInChildren<CwordTran>();
            Assert.Equal(cuts.Count, cards.Length);
            game.NumBar.GetChild(0).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var first = cards.Single(c => c.num == 1);
            Assert.Equal(first.word.Id.ToLower(), game._SelectWord.GetComponentInChildren<UnityEngine.UI.Text>().text);

            // A wrong meaning first (its card's button clicked): the word scores 0 and its right meaning then pays nothing.
            var gold = Data.mastery.gold;
            cards.First(c => c.num != 1).Btn.onClick.Invoke();
            var element = Data.runTaskData.elementList.Find(e => e.index == first.word.Id.ToLower());
            Assert.Equal(0, element.readingScore);
            first.Btn.onClick.Invoke();
            Assert.Equal(gold, Data.mastery.gold);
            // The others right at the first try: 100 and 2 gold each.
            foreach (var card in cards.Where(c => c.num != 1))
            {
                game.NumBar.GetChild(card.num - 1).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                card.Btn.onClick.Invoke();
                Assert.Equal(100, Data.runTaskData.elementList.Find(e => e.index == card.word.Id.ToLower()).readingScore);
            }
            Assert.Equal(gold + 2 * (cards.Length - 1), Data.mastery.gold);
            Assert.True(game.OverBtn.gameObject.activeSelf);
        }
    
        [Fact]
        public void TheSpokenWordGamesShowTheWordAndTheSpeechCountCheckStaysInForce()
        {
            // No speaking game has a score: the first of the list, BasicWord3.
            StartSession(GameType.Speaking);
            Assert.True(SceneIs("BasicWord3"));
            var game = Playing<BasicWord3>();
            var word = Director.element.index;
            Assert.Equal("单词口语", Object.FindObjectOfType<GameTopBarCtrl>().titleText.text);
            Assert.Equal(word, game.upWordItem.text.text);
            var options = game.wordItem.transform.parent.GetComponentsInChildren<BasicWordItem>().ToList();
            // Four meanings: the unit's three words and one of the book's next unit (a unit of fewer than four borrows).
            Assert.Equal(4, options.Count);
            // A wrong meaning is marked; the right one opens the word to say.
            var wrong = options.First(o => o.word != word);
            wrong.onButtonClicked();
            Assert.Same(wrong.spriteList[1], wrong.bgImage.sprite);
            options.First(o => o.word == word).onButtonClicked();
            Assert.True(game.upWordItem.buttonPane.activeSelf);
            Assert.Equal(Data.FindMasterWord(word).c1.Replace(" ", "\u00A0"), game.chineseText.text);

            // Saying it: the microphone is there, but the shipped account has no speech-evaluation count.
            game.upWordItem.onRecordButtonClicked();
            Assert.Equal("账号的口语评测次数已用完", CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(CoreEngine.Get.confirmDialog.activeSelf);

            var basic = Load<BasicWord>("BasicWord");
            Assert.Equal(Director.element.index, basic.wordCard.cardText.text);
            basic.onRecordButtonClicked();
            Assert.Equal("账号的口语评测次数已用完", CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TMPro.TextMeshProUGUI>().text);
        }
    
        [Fact]
        public void TheSpokenWordGamesScoreTheMicrophoneBehindTheSpeechChecks()
        {
            // BasicWord3: the right meaning, then the word said (a tone for each of its sounds): a high score, 2 gold.
            var (game, word) = SayTheFirstWord();
            Assert.True(Chivox.WordGrade >= Constants.wordScoreHigh);
            Assert.True(game.nextButton.activeSelf);
            game.nextButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal(122, Data.mastery.gold);
            Assert.Equal(Chivox.WordGrade, Data.runTaskData.elementList.Find(e => e.index == word).speakingScore);
            Assert.Contains(Data.wordSpeakingList, w => w.word == word);
            var (first, firstScore) = (word, Chivox.WordGrade);

            // BasicWord: the word said in silence scores low and pays nothing.
            var basic = Load<BasicWord>("BasicWord");
            word = Director.element.index;
            Microphone(false);
            Record(basic.onRecordButtonClicked);
            Assert.True(Chivox.WordGrade < Constants.wordScoreMid);
            basic.nextButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal(122, Data.mastery.gold);
            Assert.Equal(Chivox.WordGrade, Data.runTaskData.elementList.Find(e => e.index == word).speakingScore);
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("en.word.score"), 1));

            // Leaving: the results list the spoken words with their score badges.
            var next = Playing<GameModule>(basic);
            next.onQuitButtonClicked();
            ((GameObject)Field(next, "confirmDialog")).transform.Find("ConfirmDialog/YesButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(RunFrames(() => Object.FindObjectOfType<BasicEnding>() is BasicEnding shown && shown.mainScoreText.text != "", 2));
            var rows = Object.FindObjectOfType<BasicEnding>().speakWordPane.GetComponentsInChildren<BsaicWordItem>();
            Assert.Equal(3, rows.Length);
            Assert.Equal(Tools.GetScoreLevel(Chivox.WordGrade, true), rows.Single(r => r.wordText.text == word).scoreImage.GetComponentInChildren<UnityEngine.UI.Text>().text);
            // Beside them, the words said in the session: word, score, times said and the score's bar; the other slots hidden.
            var slots = Object.FindObjectOfType<WordListCtrl>().WordDicItemList.Select(s => s.GetComponent<WordDictItem>()).ToArray();
            Assert.Equal(new[] { first, word }, slots.Where(s => s.gameObject.activeInHierarchy).Select(s => s.wordText.text));
            Assert.Equal(new[] { firstScore + "/", Chivox.WordGrade + "/" }, slots.Take(2).Select(s => s.scoreText.text));
            Assert.Equal(new[] { "1", "1" }, slots.Take(2).Select(s => s.timesSpokenText.text));
            Assert.Equal(Chivox.WordGrade, slots[1].wordBarChart.Data[0, 0]);
        }
    
        /// <summary>A speaking session's BasicWord3 behind the speech checks: the right meaning, then the word said (a tone for each of its sounds).</summary>
        (BasicWord3 game, string word) SayTheFirstWord()
        {
            StartSession(GameType.Speaking);
            var game = Playing<BasicWord3>();
            BehindTheSpeechCountAndAuthorization();
            var word = Director.element.index;
            game.wordItem.transform.parent.GetComponentsInChildren<BasicWordItem>().First(o => o.word == word).onButtonClicked();
            Microphone(true);
            Record(game.upWordItem.onRecordButtonClicked);
            return (game, word);
        }

        [Fact]
        public void ASaidWordsSoundsScoreOnTheIPAPagesButtonsAndTheMePagesSoundCount()
        {
            var word = SayTheFirstWord().word;
            Director.QuitGame();
            Assert.True(RunFrames(() => PageManager.Get != null && !Director.inGame, 3));

            // The IPA page: each sound of the word said shows its score (its mean in the word) on its button.
            var scores = Data.FindStudentWord(word).ipaList.Where(c => Constants.ipaChart.ContainsKey(c.chara))
                .GroupBy(c => c.chara).ToDictionary(g => g.Key, g => g.Sum(c => c.score) / g.Count());
            Assert.NotEmpty(scores);
            PageManager.Get.ChangePage(Constants.AppPage.Unit);
            Get<UnitPanel>().onIPAButtonCilcked(true);
            var symbols = Get<IpaScoreCtrl>().transform.Find("Group");
            foreach (var (code, score) in scores) Assert.Equal(score.ToString(), symbols.Find(code + "/Text").GetComponent<UnityEngine.UI.Text>().text);

            // The Me page counts them out of 4400.
            Get<TopPanleCtrl>().onButtonCLieked();
            Assert.True(RunFrames(() => Get<IpaPane>().gameObject.activeInHierarchy, 1));
            RunFrames(() => false, 0.1f);
            Assert.True(scores.Values.Sum() > 0);
            Assert.Equal("<color=#FFC513>" + scores.Values.Sum() + "</color>/4400", Get<IpaPane>().text.text);
        }
    
        /// <summary>
        /// A book's first unit as its unit page leaves it (here by the test's own calls): the course, the
        /// book and its units, the package in the books folder, the bundles loaded.
        /// </summary>
        void OpenUnit(string version, int grade)
        {
            Data.courseObj = new StudentData.CourseObj
            {
                courseid = "SCHOOL", chosenversion = version,
                versions = new System.Collections.Generic.List<StudentData.CourseObj.VersionObj> { new StudentData.CourseObj.VersionObj { versionid = version, chosengrade = grade } },
            };
            Data.LoadBookData("SCHOOL", version, grade);
            Data.currentUnit = 0;
            var package = ("SCHOOL_" + version + "_" + grade).ToLower() + ".ab";
            Directory.CreateDirectory(Data.filePath);
            File.Copy(Path.Combine(DataFolder, "DownloadURL", package), Path.Combine(Data.filePath, package), true);
            AssetbundleManager.LoadWordBundle();
            AssetbundleManager.LoadBookBundle("SCHOOL_" + version + "_" + grade);
        }

        static System.Collections.Generic.List<WordCheckerQuestionCtrl> Questions()
        {
            Assert.True(RunFrames(() => Object.FindObjectOfType<WordCheckerQuestionCtrl>() is WordCheckerQuestionCtrl q && q.question != null && q.question.type >= 0, 3));
            return (System.Collections.Generic.List<WordCheckerQuestionCtrl>)Field(Object.FindObjectOfType<WordCheckerCtrl>(), "questions");
        }

        [Fact]
        public void TheWordTestHearsAndSaysTheUnitsSentencesAndTheGrammarTestPostsTheCourseExam()
        {
            StartBehindTheCardCheck();
            BehindTheSpeechCountAndAuthorization();
            // PEP 5's first unit has a passage and a dialogue: its word test (the word-test tile's calls) has sentences
            // to hear and type (type 3) and sentences to say (type 5) besides its words.
            OpenUnit("PEP", 5);
            Data.isBefore = false;
            Data.InitTaskScoreData(0, UnitType.EVALUATION);
            Director.InitWordCheckerData(Data.GetWordCheckerList(), new System.Collections.Generic.List<string> { "SCHOOL_PEP_5" },
                Data.GetRandomWords(), Data.GetBookRandomSentencen(), true);
            var questions = Questions();
            var hear = questions.Where(q => q.question.type == 3).ToList();
            var say = questions.First(q => q.question.type == 5);
            // Five of the unit's sentences each way (they alternate between the two types).
            Assert.Equal(5, hear.Count);
            Assert.Equal(5, questions.Count(q => q.question.type == 5));
            // The sentence heard is its clip of the book package; typed right (punctuation aside) it scores, wrong not.
            hear[0].audioButton.onClick.Invoke();
            Assert.Equal(hear[0].question.content, AudioController.Instance.GetClip().name);
            hear[0].inputfiled.onEndEdit.Invoke(hear[0].question.right_Answer.TrimEnd('.', '!', '?'));
            hear[1].inputfiled.onEndEdit.Invoke("zzz");
            Assert.Equal(100, hear[0].question.score);
            Assert.Equal(0, hear[1].question.score);
            // A sentence said from the microphone is scored by the speech cloud.
            Microphone(true);
            Record(() => say.recordButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke());
            Assert.True(say.question.score >= Constants.wordScoreHigh);
            Assert.Equal("speaking", say.question.answer);
            var checker = Object.FindObjectOfType<WordCheckerCtrl>();
            checker.OnSubmitButtonClicked();
            Assert.True(RunFrames(() => checker.updataPanel.Find("Image/sucess").gameObject.activeSelf, 3));
            Assert.Equal((100 + say.question.score) / questions.Count, (float)Kept("checkerdata.json").Single()["score"], 3);
            Director.QuitGame();
            Assert.True(RunFrames(() => PageManager.Get != null, 3));

            // The GER grammar book's unit test (its tile: Data.isGERExam, then Director.InitGerExam): 20 choices (type 6);
            // the grammar course is behind its course card, which the test passes by its own calls.
            OpenUnit("GER", 3);
            Data.isGERExam = true;
            Data.isBefore = true;
            Data.InitExplainScoreData(true);
            Data.InitTaskScoreData(1, UnitType.PRETEST);
            Director.InitGerExam();
            questions = Questions();
            Assert.Equal(20, questions.Count);
            Assert.All(questions, q => Assert.Equal(6, q.question.type));
            Transform Option(WordCheckerQuestionCtrl q, bool right) =>
                q.optionPrefab.parent.Cast<Transform>().First(o => o != q.optionPrefab && (o.name == q.question.right_Answer) == right);
            Option(questions[0], true).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Option(questions[1], false).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            checker = Object.FindObjectOfType<WordCheckerCtrl>();
            checker.OnSubmitButtonClicked();
            Assert.True(RunFrames(() => checker.updataPanel.Find("Image/sucess").gameObject.activeSelf, 3));
            // Posted as the course exam (UpdateCourseExamScoreURL), not as a word test: the unit, 100 of 20 questions, each answer.
            var exam = Kept("courseexamscores.json").Single();
            Assert.Equal(("SCHOOL_GER_3", "GER3Unit1", 5f), ((string)exam["grade"], (string)exam["mold"], (float)exam["score"]));
            var answers = (JArray)exam["answers"]["answers"];
            Assert.Equal(20, answers.Count);
            Assert.Equal("1", (string)answers[0]["right"]);
            Assert.Equal("0", (string)answers[1]["right"]);
            Assert.Single(Kept("checkerdata.json"));
            Assert.True(RunFrames(() => ServerLog.ToString().Split("POST /SavePlanUrl").Length == 3, 2));
        }

        static WordBankData.WordBankObj Said(string word, int score, params (string sound, int score)[] sounds) => new WordBankData.WordBankObj
        {
            word = word, score = score,
            ipaList = sounds.Select(s => new WordBankData.WordBankObj.CharaObj { chara = s.sound, score = s.score }).ToList(),
        };

        [Fact]
        public void ALessonsScorePanelShowsItsStarsWeakSoundsAndBestScoreAndRestartsOrQuits()
        {
            StartBehindTheCardCheck();
            // The unit page's ABC button: the alphabet unit in the AIChat scene. The test gives what the
            // lesson's speaking leaves (the words said with their sounds' scores, the run's score) and ends it as the
            // lesson's last list does (the lesson itself is played in AIChatLessonTests, its weak sounds in WeakSoundTests).
            Data.InitTaskAIMSScoreData(0);
            Data.LoadAIMSBookData("SCHOOL", "ABC", 0);
            Director.OpenUnit(0);
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == Constants.SceneAiChat && AILayer.AIChat.Get != null, 3));
            RunFrames(() => false, 0.1f);
            Data.wordSpeakingList.Add(Said("apple", 95, ("ae", 95), ("p", 95)));
            Data.wordSpeakingList.Add(Said("bag", 40, ("b", 90), ("ae", 20), ("g", 40)));
            GameBase.hScore = 85;
            GameBase.speakCount = 2;
            AILayer.AIChat.Get.onWinGame2();

            var panel = Object.FindObjectOfType<GameScorePanelCtrl>();
            Assert.True(RunFrames(() => panel.finalTime.text == "单词结果报告", 1));
            // (95 + 40) / 2 = 67: one star; one of two words learned.
            Assert.Equal("67", panel.scoreText.text);
            Assert.True(panel.starCtrl.star1.activeSelf);
            Assert.False(panel.starCtrl.star2.activeSelf);
            Assert.Equal("单元单词量：1/2\n口语练习次数:2", panel.resultText.text);
            Assert.True(RunFrames(() => panel.historyScoreText.text == "85" && panel.thisScoreText.text == "85", 3));

            // Restart: the unit's lesson again; a lower score keeps the best (85) as the history high score.
            panel.GetComponent<GameScoreScene>().onRestartGameClicked();
            Assert.True(RunFrames(() => AILayer.AIChat.Get != null && Object.FindObjectOfType<GameScorePanelCtrl>() == null, 3));
            RunFrames(() => false, 0.1f);
            GameBase.hScore = 50;
            AILayer.AIChat.Get.onWinGame2();
            panel = Object.FindObjectOfType<GameScorePanelCtrl>();
            Assert.True(RunFrames(() => panel.historyScoreText.text == "85" && panel.thisScoreText.text == "50", 3));
            Assert.Equal("0", panel.scoreText.text);
            Assert.Contains("POST /SaveSpeakingWordScoreUrl", ServerLog.ToString());

            // Quit (and next level, which quits too): back to AppMain.
            panel.GetComponent<GameScoreScene>().onQuitGameClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "AppMain" && PageManager.Get != null, 3));
        }

        /// <summary>A listening session of a unit of the open book (the word tile's calls) in which each of its words is answered right; quit: the results.</summary>
        void PractiseEachWord(int unit)
        {
            Director.gameType = GameType.Listening;
            Data.currentUnit = unit;
            Data.InitTaskScoreData(0, UnitType.WORDLISTENING);
            Director.StartRun(unit, true);
            var words = Data.bookWordData.units[unit].words;
            var game = Playing<GameModule>();
            while (!words.All(w => Director.wordNumDic.ContainsKey(w)))
            {
                // The right answer of the game the session chose: the word spelled, its card picked or the word typed.
                if (game is WordSpellGame spelling) Spell(spelling, true);
                else if (game is WordCard3_Listening cards) cards.cardImage.First(c => c.name == Director.element.index).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                else if (game is WordCardGame4 typing) { typing.inputField.text = Director.element.index; Enter(); }
                else Assert.Fail("a game this helper does not answer: " + game);
                var bar = Object.FindObjectOfType<GameTopBarCtrl>();
                Assert.True(RunFrames(() => bar.wordPauseMenu.activeSelf || Director.game is GameModule next && next != null && next != game
                    || game is WordCard3_Listening shown && shown.nextButton.activeSelf, 5));
                if (bar.wordPauseMenu.activeSelf) bar.wordPauseNoButton.onClick.Invoke();
                if (game is WordCard3_Listening answered && Director.game == game && answered.nextButton.activeSelf) answered.onNextButtonClicked();
                game = Playing(game);
            }
            // Each word played once, the session goes on with the next game; quitting it ends the session.
            game.onQuitButtonClicked();
            ((GameObject)Field(game, "confirmDialog")).transform.Find("ConfirmDialog/YesButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(RunFrames(() => Object.FindObjectOfType<BasicEnding>() is BasicEnding shown && shown.mainScoreText.text != "", 2));
            Assert.True(RunFrames(() => Kept("elements.json").Count(e => words.Contains((string)e["index"])) == words.Count, 5));
            Object.FindObjectOfType<BasicEnding>().onNextButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "AppMain" && PageManager.Get != null, 3));
        }

        [Fact]
        public void TheReviewTaskOfThirtyPractisedWordsAsksWordToMeaningAndSavesTheTask()
        {
            // The teacher's plan holds the review (智能复习) on its first day.
            var planFile = Path.Combine(DataFolder, "plans", "student1.json");
            var plan = JObject.Parse(File.ReadAllText(planFile));
            ((JArray)plan["plan"][0]["list"]["plan"]).Add(JObject.Parse(
                "{\"id\": 20, \"tag\": \"智能复习\", \"book_name\": \"\", \"book_id\": \"\", \"grade\": \"3\", \"unit\": \"\", " +
                "\"mold\": \"智能复习\", \"mold2\": \"智能复习\", \"dialogue_index\": -1, \"uniqueID\": \"d1-review\", \"estimated_time\": 300}"));
            File.WriteAllText(planFile, plan.ToString());
            Data.isTaskExam = false;
            Data.taskConfig = -1;
            Data.taskCourseList = null;
            Director.isTaskTag = false;
            StartBehindTheCardCheck();

            // The account's practised words: the 30 words of PEP 3's Units 1 and 3, each answered right once in a
            // listening session of its unit (what the unit's listening tile starts), whose results post their scores.
            OpenUnit("PEP", 3);
            var words = new[] { 0, 2 }.SelectMany(unit => Data.bookWordData.units[unit].words).ToList();
            Assert.Equal(30, words.Count);
            PractiseEachWord(0);
            PractiseEachWord(2);
            Assert.True(RunFrames(() => Kept("elements.json").Count == 30, 5));
            // Listening raised by the right answers, reading 60, speaking unscored (-1): each total under 100.
            Assert.All(Kept("elements.json"), e => Assert.True((int)e["totalScore"] < 100));

            // The next run of the app: its login reads the practised words back from what the server kept (GetElementURl).
            Data.mastery = new MasteryData { elementlist = new System.Collections.Generic.List<ElementData>() };
            Director.IsLogin = false;
            StartBehindTheCardCheck();
            Assert.True(RunFrames(() => Data.mastery.elementlist.Count == 30, 3));

            // The task page makes the review of the 30 weakest (Data.InitReview) and keeps it (SaveTaskExamUrl).
            Get<MainPanelCtrl>().onTaskButtonClicked();
            var panel = Get<TaskPanel>();
            Assert.True(RunFrames(() => panel.dayItems != null && panel.dayItems.Count == 2, 5));
            var kept = Path.Combine(DataFolder, "accounts", "student1", "taskexam.json");
            Assert.True(RunFrames(() => Data.isTaskExam && File.Exists(kept), 5));
            var review = JObject.Parse(File.ReadAllText(kept));
            Assert.Equal(30, ((JArray)review["wordList"]).Count);
            var task = panel.dayItems[0].taskItems.Single(t => t.taskStructObj.uniqueID == "d1-review");
            task.onButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "WordChecker", 3));

            // The review's word test: 10 words to pick the meaning of (type 0), then 10 meanings to pick the word of, 5 to
            // hear and type, 5 to say.
            var questions = Questions();
            Assert.Equal(new[] { 0, 1, 2, 4 }, questions.Select(q => q.question.type).Distinct().ToArray());
            var meanings = questions.Where(q => q.question.type == 0).ToList();
            Assert.Equal(10, meanings.Count);
            Assert.Contains(meanings[0].question.content, words);
            Transform Option(WordCheckerQuestionCtrl q, bool right) =>
                q.optionPrefab.parent.Cast<Transform>().First(o => o != q.optionPrefab && (o.name == q.question.right_Answer) == right);
            Option(meanings[0], true).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Option(meanings[1], false).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal(100, meanings[0].question.score);
            Assert.Equal(0, meanings[1].question.score);
            var checker = Object.FindObjectOfType<WordCheckerCtrl>();
            checker.OnSubmitButtonClicked();
            Assert.True(RunFrames(() => checker.updataPanel.Find("Image/sucess").gameObject.activeSelf, 3));
            // The review posts no word test (SaveCheckerData), only the task's result: one right of its questions.
            Assert.Empty(Kept("checkerdata.json"));
            Assert.True(RunFrames(() => Kept("planresults.json").Any(r => (string)r["uniqueID"] == "d1-review"), 3));
            var result = Kept("planresults.json").Single(r => (string)r["uniqueID"] == "d1-review");
            Assert.Equal(("智能复习", 100f / questions.Count), ((string)result["module"], (float)result["score"]));
        }
    }
}


namespace Program.Tests
{
    /// <summary>
    /// A passage session left and resumed (the passage games of PEP 5's first unit), behind the card check.
    /// </summary>
    public class PracticePlanTests : PracticeSession
    {
        [Fact]
        public void ASessionLeftMidPassageIsSavedAndOffersToResume()
        {
            OpenBook();
            var game = Play<TestListening>("TestListening", GameType.Listening, UnitType.PASSAGELISTENING);
            // The first sentence answered, then the game left on the second.
            foreach (var field in game.setInputFields.onInputFields) field.text = field.name;
            game.onOkButtonClicked();
            Assert.True(RunFrames(() => Get<TestListening>() != game && Get<TestListening>()?.inputNum == 1, 5));
            game = Get<TestListening>();
            game.onQuitButtonClicked();
            ((GameObject)Field(game, "confirmDialog")).transform.Find("ConfirmDialog/YesButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "AppMain" && PageManager.Get != null, 5));

            // The plan is kept (the passage, the game, the sentence reached, its sentence scores) and read back on AppMain.
            var kept = Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "gameplans.json"))).Single();
            Assert.Equal(("PEP5U1P01", "TestListening", 1), ((string)kept["titleID"], (string)kept["gameName"], (int)kept["Idx"]));
            Assert.True(RunFrames(() => Data.gamePlanDataList != null && Data.gamePlanDataList.Any(p => p.titleID == "PEP5U1P01" && p.Idx == 1), 3));

            // The passage tile again: the session offers to go on; yes resumes at the second sentence with the first's score.
            Director.gameType = GameType.Listening;
            Data.InitTaskScoreData(0, UnitType.PASSAGELISTENING, 1);
            Director.StartRun(Data.currentUnit, false, true, false, false, "");
            var dialog = CoreEngine.Get.confirmDialog;
            Assert.Equal("是否继续上次练习", dialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TMPro.TextMeshProUGUI>().text);
            dialog.transform.Find("ConfirmDialog/YesButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "TestListening" && Get<TestListening>()?.element != null, 5));
            game = Get<TestListening>();
            Assert.Equal(1, Director.paragraphIdx);
            Assert.Equal(100, game.element.listListeningScore[0]);
            Assert.Equal("I get up at six o'clock.", game.sentenceItemList[0].sentenceText.text);

            // The passage played to its end: the results delete the plan.
            while (RunFrames(() => Get<TestListening>()?.setInputFields?.onInputFields?.Count > 0 || SceneManager.GetActiveScene().name == "BasicEnding", 5)
                && SceneManager.GetActiveScene().name == "TestListening")
            {
                game = Get<TestListening>();
                foreach (var field in game.setInputFields.onInputFields) field.text = field.name;
                game.onOkButtonClicked();
                Assert.True(RunFrames(() => Get<TestListening>() != game || SceneManager.GetActiveScene().name == "BasicEnding", 5));
            }
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("POST /DelGamePlanURL"), 3));
            RunFrames(() => false, 0.3f);
            Assert.Empty(Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "gameplans.json"))));
        }

        /// <summary>The player's drag: pressed on the item, carried over the target, dropped and released there.</summary>
        static void PlayerDrag(GameObject item, GameObject target)
        {
            UnityEngine.EventSystems.PointerEventData At(GameObject over) => new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current)
            {
                position = over.transform.position, pointerCurrentRaycast = new UnityEngine.EventSystems.RaycastResult { gameObject = over },
            };
            foreach (var h in item.GetComponents<UnityEngine.EventSystems.IPointerDownHandler>()) h.OnPointerDown(At(item));
            Input.mousePosition = target.transform.position;
            foreach (var h in item.GetComponents<UnityEngine.EventSystems.IDragHandler>()) h.OnDrag(At(target));
            foreach (var h in target.GetComponents<UnityEngine.EventSystems.IDropHandler>()) h.OnDrop(At(target));
            foreach (var h in item.GetComponents<UnityEngine.EventSystems.IPointerUpHandler>()) h.OnPointerUp(At(target));
        }

        [Fact]
        public void AWordDraggedOntoASlotIsPlacedAndOneDraggedOntoAPlacedWordSwapsWithIt()
        {
            OpenBook();
            Play<DialougeSort_Reading>("DialougeSort_Reading", GameType.Reading, UnitType.DIALOGUEREADING, dialogue: true);
            SceneManager.LoadScene("ClozeRandom");
            Assert.True(RunFrames(() => Get<ClozeRandom>()?.sentenceCtrls?.Count == 5, 3));
            RunFrames(() => false, 0.1f);
            var game = Get<ClozeRandom>();
            var words = game.contentRightPanel.GetComponentsInChildren<DragUI>().ToList();
            var home = words[1].transform.parent;
            // Onto an empty slot's box: the word goes into the box, and the slot is right or wrong by the word's id.
            PlayerDrag(words[0].gameObject, game.sentenceCtrls[0].gameObject);
            Assert.Same(game.sentenceCtrls[0].transform, words[0].transform.parent);
            Assert.Equal(game.sentenceCtrls[0].sentenceid == words[0].id, game.sentenceCtrls[0].isCorrect);
            // Onto the placed word: they swap, the placed one going back to the box the other came from.
            PlayerDrag(words[1].gameObject, words[0].gameObject);
            Assert.Same(game.sentenceCtrls[0].transform, words[1].transform.parent);
            Assert.Same(home, words[0].transform.parent);
            Assert.Equal(Vector3.one, words[1].transform.localScale);
        }

    }
}
