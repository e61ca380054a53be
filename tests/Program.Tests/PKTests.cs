using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>The PK scenes, from the main menu's PK button.</summary>
    public class PKTests : StartScene
    {
        /// <summary>Behind the app's card check, the PK button; then the PK login's own card check refuses the
        /// shipped account, and the test goes on behind it by its own call, as the login does on success.</summary>
        PKLogin OpenPKLogin()
        {
            StartBehindTheCardCheck();
            Get<MainPanelCtrl>().onPkButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "PKLogin" && Get<PKLogin>() != null, 2));
            RunFrames(() => false, 0.2f);
            return Get<PKLogin>();
        }

        void EnterPKMain(PKLogin login)
        {
            typeof(PKLogin).GetMethod("BeginGame", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(login, null);
            Assert.True(RunFrames(() => Get<PKMainManager>() != null, 20));
            RunFrames(() => false, 0.5f);
        }

        [Fact]
        public void PKLoginChecksThePasswordAndTheCardThenLoadsTheHome()
        {
            var login = OpenPKLogin();
            var hint = login.Bar_Hint.GetComponent<Text>();
            login.userName.text = "student1";
            login.passWord.text = "wrong";
            Input.Press(KeyCode.Return);
            Assert.True(RunFrames(() => hint.text == "账号或密码错误", 20));

            login.passWord.text = "secret";
            login.Click();
            Assert.True(RunFrames(() => hint.text == "此账号没有登入权限", 20));

            EnterPKMain(login);
            var main = Get<PKMainManager>();
            Assert.Equal("Li Ming", main.Head_Main.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("120", main.Glod_text.text);
            Assert.Equal(new[] { "Missile Defense", "PK Car", "Trade War" },
                Object.FindObjectsOfType<PKSelectBtn>().Select(b => b.transform.GetChild(1).GetComponent<Text>().text).OrderBy(n => n));

            main.QuitPK();
            Assert.True(RunFrames(() => PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.MainMenu, 3));
        }

        [Fact]
        public void TheHomeShowsTheRanksAndRecordsKeptFromTheGamesResults()
        {
            var login = OpenPKLogin();
            // A game's end posts the player's and the team's results, as the game managers do.
            var report = new PKSelfReportData { words = new System.Collections.Generic.List<string>(), sentences = new System.Collections.Generic.List<string>() };
            var team = new PKTeamSaveData { member = new System.Collections.Generic.List<PKPlayerData> { new PKPlayerData { account = "student1", nickname = "Li Ming", score = 30 }, new PKPlayerData { account = "bob", nickname = "Bob", score = 20 } } };
            bool saved = false;
            login.StartCoroutine(PKRankData.SaveSelfRank("PK Car", 30, 1000, 60, 3, report, "1", ok => saved = ok));
            Assert.True(RunFrames(() => saved, 20));
            saved = false;
            login.StartCoroutine(PKRankData.SaveTeamRank("PK Car", "room1", team, "A", 50, 1000, 60, 5, report, "1", ok => saved = ok));
            Assert.True(RunFrames(() => saved, 20));
            var kept = JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "pk_team.json")));
            Assert.Equal(50, (int)kept[0]["totalScore"]);

            EnterPKMain(login);
            Object.FindObjectsOfType<PKSelectBtn>().Single(b => b.transform.GetChild(1).GetComponent<Text>().text == "PK Car").GetComponent<Toggle>().isOn = true;
            var hall = Get<PKHallManager>();
            Assert.Equal("PK Car", hall.Name_Game.text);
            Assert.True(hall.HisBar.gameObject.activeSelf);

            hall.Btn_Rank.onClick.Invoke();
            var rank = Get<PKMainManager>().Rank_Bar;
            var position = rank.Rank_Team.transform.GetChild(1).GetComponent<TextMeshProUGUI>();
            Assert.True(RunFrames(() => position.text == "1", 20));
            Assert.True(rank.Rank_Team.activeInHierarchy);
            var row = rank.Rank_Team.transform.GetChild(0).GetComponent<ScrollRect>().content.GetChild(0);
            Assert.Equal(new[] { "Li Ming", "Bob" }, row.GetChild(1).GetComponentsInChildren<HeadRoot>().Select(h => h.Name_str));

            // The history lists the own result (mold 1) and the team's (mold 2) with their places.
            var grades = Get<PKSelfGradeBar>();
            grades.gameObject.SetActive(true);
            Assert.True(RunFrames(() => grades.Obj_Par.childCount == 2, 20));
            Assert.Equal(new[] { "30", "50" }, Enumerable.Range(0, 2).Select(i => grades.Obj_Par.GetChild(i).GetChild(2).GetComponent<Text>().text));
            Get<PKMainManager>().QuitPK();
            Assert.True(RunFrames(() => PageManager.Get != null, 20));
        }
    }
}
