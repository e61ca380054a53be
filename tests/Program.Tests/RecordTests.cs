using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Records on the Me page's first tab, behind the login's card check: the mastery panes; and the spoken
    /// words, listed in the session's results. Their data is kept by a practice session played before (started by the
    /// test's own calls of what a word tile does, as the practice tests do).
    /// </summary>
    public class RecordTests : StartScene, System.IDisposable
    {
        public RecordTests() => Director.inGame = false;

        void System.IDisposable.Dispose()
        {
            Director.inGame = false;
            Time.timeScale = 1;
            Dispose();
        }

        /// <summary>Logs in behind the card check and starts a words session of unit 0 in the given mode.</summary>
        void StartSession(GameType type)
        {
            StartBehindTheCardCheck();
            var book = Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade;
            Data.LoadBookData(Data.courseObj.courseid, Data.courseObj.chosenversion, Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
            if (!File.Exists(Path.Combine(Data.filePath, book.ToLower() + ".ab")))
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

        /// <summary>A click of the crossword board on a letter at the pointer, as the player's click gives it.</summary>
        static void Click(CrossWord.CDarg board, GameObject letter) =>
            board.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current)
            {
                position = Input.mousePosition, pointerCurrentRaycast = new UnityEngine.EventSystems.RaycastResult { gameObject = letter },
            });

        /// <summary>
        /// Plays the reading session's crossword: each cut letter carried to its place, then each word's meaning
        /// picked, the first word's wrong at first. Answers that word.
        /// </summary>
        static string PlayCrossword()
        {
            var old = Director.game;
            SceneManager.LoadScene("CrossWordGame");
            Assert.True(RunFrames(() => Director.game is CrossWordGame next && next != null && next != old, 5));
            var game = (CrossWordGame)Director.game;
            game.Bars[0].transform.Find("StartButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var board = game.Canvas.GetComponent<CrossWord.CDarg>();
            Assert.True(RunFrames(() => board.enabled && !game.clearBlocker.activeSelf, 5));
            foreach (var (letter, data) in game._ObjLetter.Where(p => p.Key.name.Contains("R") || p.Key.name.Contains("D")).ToList())
            {
                bool across = letter.name.Contains("R");
                var word = across ? data.WordH : data.WordS;
                var partner = game._LetterObj[word.Letters[word.Letters.IndexOf(data) - 1]];
                var step = (game.LetterLong + game.CardGap) * (across ? Vector3.right : Vector3.down);
                var move = partner.transform.parent.TransformPoint(partner.transform.localPosition + step) - letter.transform.position;
                Input.mousePosition = new Vector3(475 - move.x / 2, 375 - move.y / 2);
                Click(board, letter);
                Input.mousePosition += move;
                RunFrames(() => false, 0.05f);
                Click(board, letter);
            }
            Assert.True(RunFrames(() => game.NumBar.parent.gameObject.activeSelf, 3));
            var cards = game.WordBar.GetComponentsInChildren<CwordTran>();
            game.NumBar.GetChild(0).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var first = cards.Single(c => c.num == 1);
            cards.First(c => c.num != 1).BtnClick();
            first.BtnClick();
            foreach (var card in cards.Where(c => c.num != 1))
            {
                game.NumBar.GetChild(card.num - 1).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                card.BtnClick();
            }
            return first.word.Id.ToLower();
        }

        /// <summary>Ends the session from its game (quit, yes) and shows the results.</summary>
        static BasicEnding QuitToTheResults()
        {
            var game = (GameModule)Director.game;
            game.onQuitButtonClicked();
            var dialog = (GameObject)Field(game, "confirmDialog");
            dialog.transform.Find("ConfirmDialog/YesButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(RunFrames(() => Object.FindObjectOfType<BasicEnding>() != null, 2));
            RunFrames(() => false, 0.5f);
            return Object.FindObjectOfType<BasicEnding>();
        }

        /// <summary>Ends the session, shows the results and goes back to the app.</summary>
        static void EndSession()
        {
            QuitToTheResults().onNextButtonClicked();
            Assert.True(RunFrames(() => PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.Unit, 2));
        }

        [Fact]
        public void TheMePageShowsTheMasteryAndTheWeakWordsOfAPlayedSession()
        {
            StartSession(GameType.Reading);
            var missed = PlayCrossword();
            EndSession();
            // The session's scores are the account's mastery: the word missed at first is a weak word of reading.
            Assert.Equal(0, Data.mastery.elementlist.Single(e => e.index == missed).readingScore);
            Get<TopPanleCtrl>().onButtonCLieked();
            RunFrames(() => false, 1);
            Assert.Equal(Constants.AppPage.Me, PageManager.Get.CurrentPage);
            var pane = Get<MePane>();
            Assert.True(pane.gameObject.activeInHierarchy);
            var shown = pane.readContent.GetComponentsInChildren<WordImage>().Where(w => w != pane.wordImage).ToList();
            Assert.Equal(missed, Assert.Single(shown).wordText.text);
            Assert.Equal(Data.FindMasterWord(missed).IPA, shown[0].ipaText.text);
            // A click on the weak word opens its sounds and meaning.
            Assert.False(shown[0].ipaText.gameObject.activeSelf);
            shown[0].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(shown[0].ipaText.gameObject.activeSelf && shown[0].c1Text.gameObject.activeSelf);
            Assert.DoesNotContain(pane.listenContent.GetComponentsInChildren<WordImage>(), w => w != pane.wordImage);
            Assert.DoesNotContain(pane.speakContent.GetComponentsInChildren<WordImage>(), w => w != pane.wordImage);
            // The sounds' mastery out of 4400: no sound was spoken.
            var ipa = Get<IpaPane>();
            Assert.Equal("0%", ipa.scoreText.text);
            Assert.Equal("<color=#FFC513>0</color>/4400", ipa.text.text);
            Assert.Equal(0, ipa.scoreImage.fillAmount);

            // Shown again, the pane lists the weak words once.
            Get<MePanel>().OnChangeButtonClicked(1);
            Get<MePanel>().OnChangeButtonClicked(0);
            RunFrames(() => false, 0.1f);
            Assert.Single(pane.readContent.GetComponentsInChildren<WordImage>(), w => w != pane.wordImage);
        }

        [Fact]
        public void TheResultsListNoSpokenWordWhileTheSpeechCountRefusesTheRecording()
        {
            StartSession(GameType.Speaking);
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "BasicWord3" && Object.FindObjectOfType<GameTopBarCtrl>() != null, 3));
            RunFrames(() => false, 0.5f);
            var game = (BasicWord3)Director.game;
            var word = Director.element.index;
            game.wordItem.transform.parent.GetComponentsInChildren<BasicWordItem>().First(o => o.word == word).onButtonClicked();
            // Saying the word: the shipped account has no speech-evaluation count, so nothing is scored.
            game.upWordItem.onRecordButtonClicked();
            Assert.True(CoreEngine.Get.confirmDialog.activeSelf);
            CoreEngine.Get.confirmDialog.SetActive(false);
            var list = QuitToTheResults().GetComponentInChildren<WordListCtrl>();
            Assert.True(list.gameObject.activeInHierarchy);
            Assert.Equal(10, list.WordDicItemList.Count);
            Assert.DoesNotContain(list.WordDicItemList, slot => slot.gameObject.activeSelf);
            Assert.False(File.Exists(Path.Combine(DataFolder, "accounts", "student1", "speakingwords.json")));
        }

        /// <summary>What an earlier run of the account posted (a homework paper's score, a practice mistake), through the server's route.</summary>
        static void Posted(string path, System.Collections.Generic.Dictionary<string, string> fields)
        {
            using var client = new System.Net.Http.HttpClient();
            fields["account"] = "student1";
            client.PostAsync(System.Environment.GetEnvironmentVariable("PROGRAM_SERVER_URL") + "/" + path, new System.Net.Http.FormUrlEncodedContent(fields)).Result.EnsureSuccessStatusCode();
        }

        static ZTools.ZCalendarDayItem DayItem(ZTools.ZCalendar calendar, System.DateTime day) =>
            calendar.ZCalendarController.GetAllItem().SingleOrDefault(i => i.dateTime.Date == day.Date);

        [Fact]
        public void TheMonthlyCalendarMarksTheDaysOfTheKeptHomeworkAndMistakes()
        {
            StartBehindTheCardCheck();
            var today = System.DateTime.Today;
            var lastMonth = new System.DateTime(today.Year, today.Month, 1).AddMonths(-1).AddDays(2);
            Posted("SaveExercisesHomeworkExamUrl", new() { ["pid"] = "1", ["did"] = "1", ["score"] = "80", ["spendTime"] = "60" });
            Posted("SaveMistakesURL", new() { ["prcTs"] = new System.DateTimeOffset(lastMonth.AddHours(9)).ToUnixTimeMilliseconds().ToString(), ["type"] = "1", ["mold"] = "1" });

            // The subject records are on (MyInfo, on the exercises mistakes page, marks them so); the mistakes page's calendar opens.
            PageManager.Get.ChangePage(Constants.AppPage.ExercisesMistakes);
            PageManager.Get.ChangePage(Constants.AppPage.ExaminationMistakes);
            var page = Get<ExaminationMistakesPanel>();
            page.onTimeButtonClicked();
            var month = page.Calendar.GetComponent<MyCalendar>().zCalendar_day;
            Assert.True(RunFrames(() => DayItem(month, today)?.IsHaveHomeword == true, 5));
            Assert.False(DayItem(month, today).IsHaveWrong);
            Assert.False(DayItem(month, today).IsHaveExam);
            Assert.DoesNotContain(month.ZCalendarController.GetAllItem(), i => i.dateTime.Date != today && (i.IsHaveHomeword || i.IsHaveWrong || i.IsHaveExam));

            // The last month: the day of the mistake.
            month.LastMonth();
            Assert.True(RunFrames(() => DayItem(month, lastMonth)?.IsHaveWrong == true, 5));
            Assert.False(DayItem(month, lastMonth).IsHaveHomeword);
            Assert.Single(month.ZCalendarController.GetAllItem(), i => i.IsHaveWrong || i.IsHaveHomeword || i.IsHaveExam);
        }
    }
}

namespace Program.Tests
{
    /// <summary>
    /// The word detail page on the score page of a BBC dialogue (its run, started as its unit
    /// tile does), behind the login's card check and the speech checks by the test's own calls.
    /// </summary>
    public class WordDetailTests : PracticeSession, System.IDisposable
    {
        /// <summary>The word page leaves its record type behind (WORD, or SENTENCE once hidden): a new process has PARAGRAPH.</summary>
        void System.IDisposable.Dispose()
        {
            Dispose();
            DialogueGame.recordType = AILayer.AiEngine.RecordType.PARAGRAPH;
        }

        [Fact]
        public void AWeakWordOfTheDialoguesScorePageOpensItsDetailPageWhichScoresItSaidAgain()
        {
            StartBehindTheCardCheck();
            BehindTheSpeechCountAndAuthorization();
            Data.LoadCourse("BBC");
            Data.courseObj.Versions("BBC").chosengrade = 1;
            Data.LoadBookData("BBC", "BBC", 1);
            Data.currentUnit = 0;
            Directory.CreateDirectory(Data.filePath);
            using (var http = new System.Net.Http.HttpClient())
                File.WriteAllBytes(Path.Combine(Data.filePath, "bbc_bbc_1.ab"), http.GetByteArrayAsync(System.Environment.GetEnvironmentVariable("PROGRAM_SERVER_URL") + "/DownloadURL/bbc_bbc_1.ab").Result);
            Data.gameScoreDataList = new System.Collections.Generic.List<GameScoreDataStruct> { new GameScoreDataStruct { gameName = "Dialogue", gameLevel = Data.gameLevel, gameMaxTime = 60, spendTime = 1, gameScore = 0 } };
            AssetbundleManager.LoadBookBundle("BBC_BBC_1");
            Director.gameType = GameType.Speaking;
            Data.InitTaskScoreData(1, UnitType.DIALOGUESPEAKING, 1);
            Director.StartBBCRun("BBC1U1D0001");
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "Dialogue" && Get<DialogueGame>() != null, 5));
            RunFrames(() => false, 0.5f);
            var game = Get<DialogueGame>();

            // Both roles the learner's, the first line read aloud, the second in silence: its words are weak.
            game.goButtonObj.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var voice = CoreEngine.Get.voiceModule;
            Speak(20);
            game.roleCtrl.OnAllSelectButtonClicked();
            Assert.True(RunFrames(() =>
            {
                if (voice.IsRecording && voice.recordTime > 0.5f) voice.stopButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                return game.element.listSpeakingScore[0] == 100;
            }, 15));
            Speak(0, 20);
            var page = game.interChangeModuleCtrl.scorePageCtrl;
            Assert.True(RunFrames(() =>
            {
                if (voice.IsRecording && voice.recordTime > 0.5f) voice.stopButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                return page.gameObject.activeSelf;
            }, 30));

            // The score page lists the weak words of the second line in their colour.
            var words = page.wordCtrl.GetComponentsInChildren<WordItemCtrl>().ToList();
            Assert.Equal(new[] { "<color=#ff0033>Good</color>", "<color=#ff0033>morning</color>", "<color=#ff0033>Anna</color>" }, words.Select(w => w.wordText.text));

            // A click on a word opens its page (the shipped master word list has no sounds or meanings for it); the speech
            // panel moves into it.
            words[1].wordText.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var info = Get<WordInfoCtrl>();
            Assert.True(info.gameObject.activeInHierarchy);
            Assert.Equal("morning", info.wordText.text);
            Assert.Equal(info.recordArea, voice.transform.parent);

            // Said again, aloud: the word is scored as a word and its new score shown.
            Speak(20);
            Record(voice);
            Assert.Equal("A", voice.wordScoreText.text);
            Assert.True(voice.wordScoreText.transform.parent.gameObject.activeInHierarchy);
            Assert.Equal(5, voice.content.transform.childCount);
            // Kept in the account's local word bank (the page posts no score to the server).
            var kept = JObject.Parse(File.ReadAllText(Data.GetStudentDataPath() + Constants.fileStudentWordBankData + ".json"))["wordbank"]
                .Single(w => (string)w["word"] == "morning");
            Assert.Equal(100, (int)kept["score"]);
            Assert.Equal(1, (int)kept["saidtimes"]);
            Assert.DoesNotContain("SaveSpeakingWordScoreUrl", ServerLog.ToString());
        }
    }
}

namespace Program.Tests
{
    /// <summary>
    /// The weak sounds on the score panel at the end of the AI chat lesson (the AIChat scene,
    /// opened from the Unit page's ABC button), behind the card check and, before each recording, the speech checks,
    /// by the test's own calls.
    /// </summary>
    [Collection("Speech")]
    public class WeakSoundTests : StartScene, System.IDisposable
    {
        public WeakSoundTests()
        {
            typeof(Singleton<SingsoundEngineManager>).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            Chivox.Charalist.Clear();
        }

        void System.IDisposable.Dispose()
        {
            System.Environment.SetEnvironmentVariable("UNITY_MICROPHONE", null);
            Dispose();
        }

        /// <summary>The microphone's WAV: a 220 Hz tone of that loudness, or silence at 0.</summary>
        void Microphone(float amplitude)
        {
            int n = 16000 * 12;
            var clip = AudioClip.Create("mic", n, 1, 16000, false);
            var samples = new float[n];
            for (int i = 0; i < n; i++) samples[i] = amplitude * Mathf.Sin(2 * Mathf.PI * 220 * i / 16000f);
            clip.SetData(samples, 0);
            var path = Path.Combine(RunFolder, "mic" + amplitude + ".wav");
            File.WriteAllBytes(path, WavUtility.FromAudioClip(clip));
            System.Environment.SetEnvironmentVariable("UNITY_MICROPHONE", path);
        }

        /// <summary>Records from the record button behind the speech checks, and saves the result with the go button.</summary>
        static bool Record(AILayer.AIChat chat)
        {
            var voice = chat.voiceModuleFull;
            if (!RunFrames(() => voice.gameObject.activeSelf, 5)) return false;
            Singleton<SingsoundEngineManager>.Instance.EngineCount = 1;
            Singleton<SingsoundEngineManager>.Instance.WarrantId = "warrant";
            typeof(SingsoundEngineManager).GetField("expire_at", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(Singleton<SingsoundEngineManager>.Instance, "");
            voice.recordButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            if (!RunFrames(() => voice.goButton.activeSelf, 10)) return false;
            voice.goButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            return RunFrames(() => !voice.gameObject.activeSelf, 1);
        }

        [Fact]
        public void TheChatLessonsScorePanelShowsTheSoundsSaidBadlyAsWeakAndASoundsButtonOpensItsPage()
        {
            StartBehindTheCardCheck();
            PageManager.Get.ChangePage(Constants.AppPage.Books, true, false);
            var books = Get<BooksPanel>();
            Assert.True(RunFrames(() => books.gameObjects != null && books.gameObjects.Count > 0, 2));
            books.gameObjects[0].onButtonCilcked();
            Get<UnitPanel>().onALPHABETLIButtonCilcked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == Constants.SceneAiChat && Get<AILayer.AIChat>() != null, 3));
            var chat = Get<AILayer.AIChat>();

            // The unit's word (apple) said in silence, then the minimal pair (bad), the sound's sentence and the lesson's
            // sentence aloud.
            Microphone(0);
            Assert.True(Record(chat));
            Microphone(0.5f);
            for (int i = 0; i < 3; i++) Assert.True(Record(chat));
            Assert.True(RunFrames(() => chat.fourSelector.options.All(o => !string.IsNullOrEmpty(o.label)), 3));
            chat.fourSelector.RunOption(0);
            var panel = Get<GameScorePanelCtrl>();
            Assert.True(RunFrames(() => panel.gameObject.activeSelf, 5));
            RunFrames(() => false, 0.5f);

            // The lesson's score (the words' average, 50) gives no star.
            Assert.Equal("50", panel.scoreText.text);
            Assert.False(panel.starCtrl.star1.activeSelf);
            // The weak sounds, weakest first: the silent word's (apple) sounds of the chart, and ae, said well in bad.
            var ipa = panel.ipaCtrl;
            var buttons = new[] { ipa.ipaButton0, ipa.ipaButton1, ipa.ipaButton2, ipa.ipaButton3 };
            Assert.Equal(new[] { "eh", "l", "ae" }, buttons.Where(b => b.gameObject.activeSelf).Select(b => b.sprite.name));
            Assert.False(ipa.ipaButton3.gameObject.activeSelf);
            // They come from the lesson's spoken words, which the server kept.
            Assert.True(RunFrames(() => File.Exists(Path.Combine(DataFolder, "accounts", "student1", "speakingwords.json")), 3));
            Assert.Contains("\"apple\"", File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "speakingwords.json")));

            // A sound's button opens its page.
            ipa.ipaButton1.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var page = ipa.IPAPanel.GetComponent<IPAPanel>();
            Assert.True(page.gameObject.activeInHierarchy);
            Assert.Equal("[" + Constants.ipaChart["l"] + "]", page.ipaTitle.text);
        }
    }
}
