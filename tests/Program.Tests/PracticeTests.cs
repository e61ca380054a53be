using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Practice sessions and the word games, behind the login's card check. The unit page's tiles (issue 7) are not
    /// built yet: a session starts by the test's own calls of what a word tile does (the book package downloaded, the
    /// bundles loaded, Director.gameType set, Director.StartRun).
    /// </summary>
    public class PracticeTests : StartScene
    {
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
    }
}
