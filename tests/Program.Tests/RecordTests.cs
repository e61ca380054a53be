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
    /// Records (issue 16) on the Me page's first tab, behind the login's card check: the mastery panes and the spoken
    /// words. Their data is kept by a practice session played before (started by the test's own calls of what a word
    /// tile does, as the practice tests do).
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

        /// <summary>Ends the session from its game (quit, yes), shows the results and goes back to the app.</summary>
        static void EndSession()
        {
            var game = (GameModule)Director.game;
            game.onQuitButtonClicked();
            var dialog = (GameObject)Field(game, "confirmDialog");
            dialog.transform.Find("ConfirmDialog/YesButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(RunFrames(() => Object.FindObjectOfType<BasicEnding>() != null, 2));
            RunFrames(() => false, 0.5f);
            Object.FindObjectOfType<BasicEnding>().onNextButtonClicked();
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
        public void NoSpokenWordIsListedWhileTheSpeechCountRefusesTheRecording()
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
            EndSession();

            Get<TopPanleCtrl>().onButtonCLieked();
            RunFrames(() => false, 0.5f);
            var list = Get<WordListCtrl>();
            Assert.True(list.gameObject.activeInHierarchy);
            Assert.Equal(10, list.WordDicItemList.Count);
            Assert.DoesNotContain(list.WordDicItemList, slot => slot.gameObject.activeSelf);
            Assert.EndsWith("口语剩余次数：0", Get<MePanel>().vipTimeEndText.text);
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

            // The subject records are on (MyInfo, opened by the scene's button, marks them so); the mistakes page's calendar opens.
            Get<MyInfo>().gameObject.SetActive(true);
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
