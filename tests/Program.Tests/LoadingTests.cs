/*
 * Starts the app and checks what loading and the main menu leave behind. Loading leaves the
 * downloaded database and books bundle in the persistent data folder, along with the word list and
 * version. The main menu shows the top bar's account texts, switches pages and refuses what has no
 * card. It also makes the round trip through the PK scene, and it saves before quitting across two
 * logins, carrying card time between them. Every test starts the app through the base class, most
 * of them past the card check.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    public class LoadingTests : StartScene
    {
        [Fact]
        public void LoadingDownloadsWhatIsNewerOpensTheDataBaseAndTheMainMenu()
        {
            StartBehindTheCardCheck();
            // Loading writes the database and the books bundle under
            // Application.persistentDataPath; the word list and the recorded version are read from
            // what it fetched.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "AI.db")));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "AI", "books.ab")));
            Assert.Contains("cat", Data.masterWordList);
            Assert.Equal("1", Data.FindVersion("AI").version);
            // A finished load leaves the progress slider at 1 and its label at 100%.
            Assert.Equal(1f, PageManager.Get.pPLoadingPanel.slider.value);
            Assert.Equal("100%", PageManager.Get.pPLoadingPanel.text.text);
        }

        [Fact]
        public void TheMainMenuShowsTheAccountAndOpensItsPages()
        {
            StartBehindTheCardCheck();
            var top = Get<TopPanleCtrl>();
            Assert.True(top.gameObject.activeInHierarchy);
            Assert.Equal("Li Ming", top.nameText.text);
            Assert.Equal("120", top.goldText.text);
            // The clock shows minutes, then two-digit seconds.
            Assert.Matches(@"^\d+:\d\d$", top.timeText.text);
            Assert.True(Director.IsLogin);

            var menu = Get<MainPanelCtrl>();
            // The exam needs a card this account lacks: the card check answers.
            menu.OnExamButtonClicked();
            Assert.Equal(Constants.AppPage.MainMenu, PageManager.Get.CurrentPage);
            Assert.Equal("此课程未开通，或课程卡已过期", CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TMPro.TextMeshProUGUI>().text);

            menu.onTaskButtonClicked();
            Assert.Equal(Constants.AppPage.Task, PageManager.Get.CurrentPage);
            Assert.True(PageManager.Get.taskPanel.activeSelf);
            Assert.False(PageManager.Get.mainPanel.activeSelf);
        }

        [Fact]
        public void ThePKButtonLoadsItsSceneAndComingBackRoutesToTheMainMenu()
        {
            StartBehindTheCardCheck();
            Get<MainPanelCtrl>().onPkButtonClicked();
            // The PK scene replaces AppMain, so no PageManager is found while it is active.
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "PKLogin", 1));
            Assert.Null(Get<PageManager>());

            // The PK scenes leave Director.isPK set and load AppMain to come back.
            SceneManager.LoadScene("AppMain");
            // Coming back through AppMain has to route to the main menu, clear the PK flag and
            // keep the login panel hidden.
            Assert.True(RunFrames(() => PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.MainMenu, 2));
            Assert.True(AppMain.Get.mainGroup.activeSelf);
            Assert.False(Director.isPK);
            Assert.False(Get<LoginPanel>().gameObject.activeSelf);
        }

        [Fact]
        public void QuittingWhileLoggedInSavesFirstThenQuits()
        {
            // An Exam card granted in the server data lets the login past the card check; 3725 s of its use are left.
            GrantCard("Exam", 30, 3725);
            // Two full sessions run in one test so that the second can see what the first saved.
            for (int login = 1; login <= 2; login++)
            {
                // The engine loop is reset before each session's start.
                EngineLoop.Reset();
                Start();
                LogInTheShippedAccount();
                Assert.True(RunFrames(() => PageManager.Get.CurrentPage == Constants.AppPage.MainMenu, 10));
                RunFrames(() => false, 1);
                // The time the first session used of the card is counted off at the next login.
                Assert.Equal(login == 1 ? 3725 : 3635, Data.loginData.data.Card("Exam").timeleft);
                // The session's running time is set to 90 seconds before the quit.
                Data.runTime = 90;
                Application.Quit();
                // The first quit is held back while data is saved, which the waiting dialog shows;
                // the real quit request follows within the wait.
                Assert.False(Application.QuitRequested);
                Assert.Equal("正在保存相关数据，请稍等...", CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TMPro.TextMeshProUGUI>().text);
                Assert.True(RunFrames(() => Application.QuitRequested, 5));
                Assert.False(Director.IsLogin);
                // The session's end is reported with the id the server gave its login.
                var ends = File.ReadAllLines(Path.Combine(DataFolder, "accounts", "student1", "out.txt"));
                // Each session's end line in out.txt carries the login id the server gave: 1, then
                // 2.
                Assert.Equal(login.ToString(), (string)Newtonsoft.Json.Linq.JObject.Parse(ends.Last())["id"]);
            }
            // The two sessions' 90 seconds add up to 180 in the kept card time.
            Assert.Equal(180, (int)Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "cardtime.json")))["Exam"]);
            var log = ServerLog.ToString();
            Assert.Contains("POST /UpdateUserCardTime", log);
            Assert.Contains("POST /SaveOutUrl", log);
        }
    }
}
