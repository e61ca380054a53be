/*
 * Drives the PK mini-games from the main menu through login, home, hall, match room, each game and
 * the result. Remote players and rooms are added to Photon by the test, and their property changes
 * play the other clients' part. OpenPKLogin passes the app's card check, and EnterPKMain calls the
 * login's private BeginGame. OpenHall connects and picks a game type, while FillTheForm and
 * StartGameWithBob create a room and start it with one remote player. Results are checked in the
 * account's kept JSON files. The speech games use a generated WAV as the microphone and set the
 * speech checks by reflection, undone in finally blocks.
 */
using HotUpdateScript.Scripts.HotUpdateScript.PK;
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
            // The app's card check is passed as in the other start tests, then the PK button is
            // pressed.
            StartBehindTheCardCheck();
            Get<MainPanelCtrl>().onPkButtonClicked();
            // Waits for both the scene and its PKLogin to exist, then lets it settle briefly
            // before returning it.
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "PKLogin" && Get<PKLogin>() != null, 2));
            RunFrames(() => false, 0.2f);
            return Get<PKLogin>();
        }

        void EnterPKMain(PKLogin login)
        {
            // BeginGame is private, so it is found by reflection as a non-public instance method
            // and called with no arguments, the call a successful login makes.
            typeof(PKLogin).GetMethod("BeginGame", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(login, null);
            // Waits for the PK home's manager, then half a second more so the home can fill.
            Assert.True(RunFrames(() => Get<PKMainManager>() != null, 20));
            RunFrames(() => false, 0.5f);
        }

        [Fact]
        public void PKLoginChecksThePasswordAndTheCardThenLoadsTheHome()
        {
            var login = OpenPKLogin();
            var hint = login.Bar_Hint.GetComponent<Text>();
            // The user name field takes focus on open, and Tab moves the focus to the password.
            Assert.True(login.userName.isFocused);
            Input.Press(KeyCode.Tab);
            Assert.True(RunFrames(() => login.passWord.isFocused && !login.userName.isFocused, 1));
            login.userName.text = "student1";
            login.passWord.text = "wrong";
            // Return submits like the login button, and the wrong password brings the password
            // error hint.
            Input.Press(KeyCode.Return);
            Assert.True(RunFrames(() => hint.text == "账号或密码错误", 20));

            login.passWord.text = "secret";
            login.Click();
            // The right password passes, but the card check then refuses the account with its own
            // hint.
            Assert.True(RunFrames(() => hint.text == "此账号没有登入权限", 20));

            EnterPKMain(login);
            var main = Get<PKMainManager>();
            // The home shows the account's name from the head object's second child, and its gold.
            Assert.Equal("Li Ming", main.Head_Main.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("120", main.Glod_text.text);
            // The three game buttons are compared after their labels are sorted, since
            // FindObjectsOfType returns them in no set order.
            Assert.Equal(new[] { "Missile Defense", "PK Car", "Trade War" },
                Object.FindObjectsOfType<PKSelectBtn>().Select(b => b.transform.GetChild(1).GetComponent<Text>().text).OrderBy(n => n));

            // Quitting PK goes back to the app's main menu.
            main.QuitPK();
            Assert.True(RunFrames(() => PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.MainMenu, 3));
        }

        /// <summary>A sales account's login status, asked as the PK login does past the card and count checks (here
        /// by the test's own call: the shipped sales account has no card and no count).</summary>
        void AskLoginStatus(PKLogin login)
        {
            // LoginCtrl is a private coroutine method that takes an allowed-and-hint callback; the
            // enumerator it returns is started on the login so that it runs with the frames.
            var ask = (System.Collections.IEnumerator)typeof(PKLogin).GetMethod("LoginCtrl", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(login, new object[] { (System.Action<bool, string>)((allowed, hint) =>
                {
                    // When allowed, the callback enters the home as the login does; otherwise it
                    // shows the hint.
                    if (allowed) typeof(PKLogin).GetMethod("BeginGame", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(login, null);
                    else login.SetHint(hint);
                }) });
            login.StartCoroutine(ask);
        }

        [Fact]
        public void ASalesAccountPassesThePKLoginByTheLoginStatusOfItsSession()
        {
            var login = OpenPKLogin();
            var hint = login.Bar_Hint.GetComponent<Text>();
            // Asked for the app's logged-in student account, the status is refused with the
            // not-allowed hint.
            AskLoginStatus(login);
            Assert.True(RunFrames(() => hint.text == "该账号不允许登录", 20));

            login.userName.text = "sales1";
            login.passWord.text = "secret";
            // The sales account logs in, and its type becomes sales, but the card check refuses
            // it.
            login.Click();
            Assert.True(RunFrames(() => hint.text == "此账号没有登入权限", 20));
            Assert.Equal("sales", Data.loginData.data.type);

            // Asked again, now for the sales account, the status allows it and the home opens with
            // its name.
            AskLoginStatus(login);
            Assert.True(RunFrames(() => Get<PKMainManager>() != null, 20));
            RunFrames(() => false, 0.5f);
            Assert.Equal("Wang Fang", Get<PKMainManager>().Head_Main.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text);
            // Two status requests reached the server, one for each ask; the log lines are counted
            // by their prefix.
            Assert.Equal(2, ServerLog.ToString().Split('\n').Count(l => l.StartsWith("POST /GetLoginStatus {timestamp=")));
        }

        [Fact]
        public void TheHomeShowsTheRanksAndRecordsKeptFromTheGamesResults()
        {
            var login = OpenPKLogin();
            // A game's end posts the player's and the team's results, as the game managers do.
            var report = new PKSelfReportData { words = new System.Collections.Generic.List<string>(), sentences = new System.Collections.Generic.List<string>() };
            var team = new PKTeamSaveData { member = new System.Collections.Generic.List<PKPlayerData> { new PKPlayerData { account = "student1", nickname = "Li Ming", score = 30 }, new PKPlayerData { account = "bob", nickname = "Bob", score = 20 } } };
            bool saved = false;
            // Each save runs as a coroutine and calls back with success; the flag is cleared
            // between them so that the second wait sees only the team save.
            login.StartCoroutine(PKRankData.SaveSelfRank("PK Car", 30, 1000, 60, 3, report, "1", ok => saved = ok));
            Assert.True(RunFrames(() => saved, 20));
            saved = false;
            // The team save is for room1 and team A, with two members scoring 30 and 20 and a
            // total of 50.
            login.StartCoroutine(PKRankData.SaveTeamRank("PK Car", "room1", team, "A", 50, 1000, 60, 5, report, "1", ok => saved = ok));
            Assert.True(RunFrames(() => saved, 20));
            var kept = JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "pk_team.json")));
            Assert.Equal(50, (int)kept[0]["totalScore"]);

            EnterPKMain(login);
            // Turning on the PK Car button's Toggle opens its hall page, with the game's name and
            // the history bar.
            Object.FindObjectsOfType<PKSelectBtn>().Single(b => b.transform.GetChild(1).GetComponent<Text>().text == "PK Car").GetComponent<Toggle>().isOn = true;
            var hall = Get<PKHallManager>();
            Assert.Equal("PK Car", hall.Name_Game.text);
            Assert.True(hall.HisBar.gameObject.activeSelf);

            hall.Btn_Rank.onClick.Invoke();
            var rank = Get<PKMainManager>().Rank_Bar;
            var position = rank.Rank_Team.transform.GetChild(1).GetComponent<TextMeshProUGUI>();
            // The team rank tab fills from the server, with the kept team in first place.
            Assert.True(RunFrames(() => position.text == "1", 20));
            Assert.True(rank.Rank_Team.activeInHierarchy);
            var row = rank.Rank_Team.transform.GetChild(0).GetComponent<ScrollRect>().content.GetChild(0);
            // The first rank row lists both members' heads in the order they were saved.
            Assert.Equal(new[] { "Li Ming", "Bob" }, row.GetChild(1).GetComponentsInChildren<HeadRoot>().Select(h => h.Name_str));

            // The history lists the own result (mold 1) and the team's (mold 2) with their places.
            var grades = Get<PKSelfGradeBar>();
            // Activating the grade bar makes it load the history.
            grades.gameObject.SetActive(true);
            Assert.True(RunFrames(() => grades.Obj_Par.childCount == 2, 20));
            Assert.True(grades.Obj_Par.GetChild(0).gameObject.activeInHierarchy);
            // Row 0 is the own result with 30 and row 1 the team's with 50, each read from the
            // row's third child.
            Assert.Equal(new[] { "30", "50" }, Enumerable.Range(0, 2).Select(i => grades.Obj_Par.GetChild(i).GetChild(2).GetComponent<Text>().text));
            Get<PKMainManager>().QuitPK();
            Assert.True(RunFrames(() => PageManager.Get != null, 20));
        }
    

        /// <summary>From the PK home to the hall, connected and in the school's lobby, with a game type picked.</summary>
        PKGameHallCtrl OpenHall(string gameType)
        {
            EnterPKMain(OpenPKLogin());
            // The begin button opens the hall controller, and its lobby text confirms the school
            // lobby was joined before a game type is picked.
            Get<PKHallManager>().Btn_Begin.onClick.Invoke();
            Assert.True(RunFrames(() => Get<PKGameHallCtrl>() != null, 5));
            var hall = Get<PKGameHallCtrl>();
            Assert.True(RunFrames(() => hall.lobbyText.text == "所在大厅：school1", 5));
            // The game item is found by its object name, which equals the game type;
            // OnEnterGameLobby then enters that game's lobby.
            hall.pKHall_GameItems.Single(i => i.name == gameType).OnButtonClicked();
            hall.OnEnterGameLobby();
            RunFrames(() => false, 0.2f);
            return hall;
        }

        static ExitGames.Client.Photon.Hashtable Properties(params object[] pairs)
        {
            var table = new ExitGames.Client.Photon.Hashtable();
            // Keys and values alternate, so Properties(a, 1, b, 2) gives {a: 1, b: 2}; an odd
            // count throws IndexOutOfRangeException on the last key, and a repeated key keeps its
            // last value.
            for (int i = 0; i < pairs.Length; i += 2) table[pairs[i]] = pairs[i + 1];
            return table;
        }

        /// <summary>A player of another machine, with the properties its hall sets.</summary>
        static ExitGames.Client.Photon.Hashtable Remote(string name, GameManager.PlayerStatus status, int group) => Properties(
            Constants.PLAYER_ACCOUNT, name.ToLower(), Constants.PLAYER_USERNAME, name, Constants.PLAYER_AVATAR, "",
            Constants.PLAYER_STATUS, (int)status, Constants.PLAYER_GROUP, group, Constants.PLAYER_SCORE, 0, Constants.PLAYER_IS_CHANGEGROUP, false);

        [Fact]
        public void ARoomIsCreatedWithTheChosenUnitsWordsAndStartsWhenEveryoneIsReady()
        {
            var hall = OpenHall("PK Car");
            var form = hall.createRoomCtrl;
            // The form is activated and left a moment to set up before it is filled.
            form.gameObject.SetActive(true);
            RunFrames(() => false, 0.1f);
            form.roomNameInputField.text = "r1";
            // The end-edit handler is fired by hand, as a user finishing the field would fire it.
            form.roomNameInputField.onEndEdit.Invoke("r1");
            form.roomPlayerCountInputField.text = "2";
            form.roomPlayerCountInputField.onEndEdit.Invoke("2");
            // Without a book chosen, the create button is not interactable, and the click that
            // follows joins no room.
            Assert.False(form.createBtn.interactable);
            form.createBtn.OnPointerClick(null);
            // Opening the book list with argument 1 gives exactly one book item.
            form.OnBookLimitButtonClicked(1);
            var book = Object.FindObjectsOfType<PKBookItem>().Single();
            Assert.Equal("PEP 三年级上册", book.nameText.text);
            book.GetComponent<Button>().onClick.Invoke();
            // The chosen book has two units; only unit 1 is picked, then the units panel is
            // closed.
            Assert.Equal("单元：2", form.unitsPanelCtrl.unitCountText.text);
            Object.FindObjectsOfType<PKUnitItem>().Single(u => u.GetUnitID() == "1").GetComponent<Button>().onClick.Invoke();
            form.unitsPanelCtrl.gameObject.SetActive(false);
            Assert.Equal("已选择课本：1", form.selectBookCountText.text);
            // One chosen book makes the form complete, but no room exists until create is clicked.
            Assert.True(form.createBtn.interactable);
            Assert.False(Photon.Pun.PhotonNetwork.InRoom);

            form.createBtn.OnPointerClick(null);
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "PK_Match" && Get<PKMatchCtrl>() != null, 5));
            var room = Photon.Pun.PhotonNetwork.CurrentRoom;
            Assert.Equal(2, room.MaxPlayers);
            // The question pool holds unit 1's words only.
            Assert.Equal(new[] { "apple", "book" }, room.CustomProperties[Constants.GAME_CONSTANTS].ToString().Split('|').OrderBy(w => w));
            RunFrames(() => false, 0.5f);
            // The creator is marked ready in the match room.
            Assert.Equal((int)GameManager.PlayerStatus.READY, Photon.Pun.PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_STATUS]);

            var match = Get<PKMatchCtrl>();
            // The remote player joins not ready and with no group (-1).
            var bob = Photon.Pun.PhotonNetwork.AddRemotePlayer("Bob", Remote("Bob", GameManager.PlayerStatus.NOREADY, -1));
            RunFrames(() => false, 0.2f);
            // Start is refused while a player is not ready, so the scene stays PK_Match.
            match.OnStartButton();
            RunFrames(() => false, 0.2f);
            Assert.Equal("PK_Match", SceneManager.GetActiveScene().name);

            bob.SetCustomProperties(Properties(Constants.PLAYER_STATUS, (int)GameManager.PlayerStatus.READY));
            RunFrames(() => false, 0.2f);
            // Once the remote player is ready, its label shows the ready mark, and start loads the
            // game scene and puts the local player into the loading status.
            Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text == "Bob(已准备)");
            match.OnStartButton();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "PK Car", 5));
            Assert.Equal((int)GameManager.PlayerStatus.LOADING, Photon.Pun.PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_STATUS]);
        }

        /// <summary>A PK Car room that Bob's hall made (its master), Bob ready in team 0, listed in the lobby.</summary>
        static void AddBobsRoom() => Photon.Pun.PhotonNetwork.AddRemoteRoom("race_bob1", new Photon.Realtime.RoomOptions
        {
            MaxPlayers = 2,
            CustomRoomProperties = Properties(PKGameHallCtrl.TYPE_KEY, "PK Car", PKGameHallCtrl.ROOM_STATUS, (int)GameManager.RoomStatus.CREATE_OK,
                "USERNAME", "Bob", PKGameHallCtrl.ROOM_ID, "bob1", Constants.GAME_BOOKS, "PEP-3-1", Constants.GAME_ISSTART, false,
                Constants.GAME_ISEND, false, Constants.GAME_CONSTANTS, "apple|cat"),
        }, Photon.Pun.PhotonNetwork.CurrentLobby, "Bob", Remote("Bob", GameManager.PlayerStatus.READY, 0));

        [Fact]
        public void AListedRoomOfAnotherPlayerIsJoinedAndItsTeamsChange()
        {
            var hall = OpenHall("PK Car");
            // A room made by another client is added to the current lobby, and the hall lists it
            // as a button named Room(Clone).
            AddBobsRoom();
            Assert.True(RunFrames(() => Object.FindObjectsOfType<Button>().Any(b => b.name == "Room(Clone)"), 5));
            var row = Object.FindObjectsOfType<Button>().Single(b => b.name == "Room(Clone)").transform;
            // The row shows race, the part of the room name before the underscore, together with 1
            // of 2 players and the waiting state of a CREATE_OK room.
            Assert.Equal("race", row.Find("Data/roomName").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("1/2", row.Find("Data/PresonNum").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("等待中", row.Find("Data/StateText").GetComponent<TextMeshProUGUI>().text);

            // Clicking the row joins the room, while its remote owner stays the master.
            row.GetComponent<Button>().onClick.Invoke();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "PK_Match" && Get<PKMatchCtrl>() != null, 5));
            RunFrames(() => false, 0.5f);
            Assert.False(Photon.Pun.PhotonNetwork.IsMasterClient);
            // The joining player is put in group 1, the team other than the owner's group 0, and
            // gets no start button.
            Assert.Equal(1, Photon.Pun.PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_GROUP]);
            Assert.False(Get<PKMatchCtrl>().startButtonTf.gameObject.activeSelf);

            // One a team: the change of team is refused while the other team is full, then the player leaves.
            Get<PKMatchCtrl>().OnChangeGroup();
            Assert.Equal(1, Photon.Pun.PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_GROUP]);
            // Leaving returns to the hall scene.
            Get<PKMatchCtrl>().OnQuitButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "PKHall", 5));
        }
    

        /// <summary>The hall's form: room r1 for two, the first book's unit 1.</summary>
        static PKGameCreatRoomCtrl FillTheForm(PKGameCreatRoomCtrl form)
        {
            form.gameObject.SetActive(true);
            RunFrames(() => false, 0.1f);
            form.roomNameInputField.text = "r1";
            // The player count goes through its end-edit handler, while the room name is set only
            // as text.
            form.roomPlayerCountInputField.onEndEdit.Invoke("2");
            form.OnBookLimitButtonClicked(1);
            Object.FindObjectsOfType<PKBookItem>().Single().GetComponent<Button>().onClick.Invoke();
            Object.FindObjectsOfType<PKUnitItem>().Single(u => u.GetUnitID() == "1").GetComponent<Button>().onClick.Invoke();
            form.unitsPanelCtrl.gameObject.SetActive(false);
            return form;
        }

        [Fact]
        public void ATradeWarRoomOfUnitsWithoutTheChosenContentIsRefusedWithTheHallsMessage()
        {
            var hall = OpenHall("Trade War");
            var form = FillTheForm(hall.createRoomCtrl);
            // Passages and dialogues only: the first unit has neither.
            form.wordToggle.OnPointerClick(null);
            form.createBtn.OnPointerClick(null);
            // The hall's dialog reports the missing content, and no room is joined.
            Assert.True(hall.dialogBox.gameObject.activeInHierarchy);
            Assert.Equal("提示", hall.dialogBox.title.text);
            Assert.Equal("当前选择的课本中没有【文章】和【对话】，请重新选择", hall.dialogBox.text.text);
            Assert.False(Photon.Pun.PhotonNetwork.InRoom);
            // Its 确定 button closes it.
            hall.dialogBox.transform.Find("确定").GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
            Assert.False(hall.dialogBox.gameObject.activeSelf);
        }

        /// <summary>A room of the game made from the hall's form (the first book, unit 1), Bob in the other team and
        /// ready, started by the host: the game's scene loads and Bob's client enters it too.</summary>
        void StartGameWithBob(string gameType)
        {
            FillTheForm(OpenHall(gameType).createRoomCtrl).createBtn.OnPointerClick(null);
            Assert.True(RunFrames(() => Get<PKMatchCtrl>() != null, 5));
            RunFrames(() => false, 0.5f);
            // The remote player joins not ready and without a group, then takes group 0 and
            // readies, so the local player in the other group can start the game.
            var bob = Photon.Pun.PhotonNetwork.AddRemotePlayer("Bob", Remote("Bob", GameManager.PlayerStatus.NOREADY, -1));
            RunFrames(() => false, 0.2f);
            bob.SetCustomProperties(Properties(Constants.PLAYER_GROUP, 0, Constants.PLAYER_STATUS, (int)GameManager.PlayerStatus.READY));
            RunFrames(() => false, 0.2f);
            Get<PKMatchCtrl>().OnStartButton();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == gameType, 5));
            RunFrames(() => false, 0.2f);
            // Status 4 marks the remote player entered in the game scene, which the game waits for
            // before starting.
            bob.SetCustomProperties(Properties(Constants.PLAYER_STATUS, 4));
        }

        /// <summary>
        /// Finds the remote player by nickname; Single throws unless exactly one such player is in
        /// the room.
        /// </summary>
        static Photon.Realtime.Player Bob => Photon.Pun.PhotonNetwork.PlayerList.Single(p => p.NickName == "Bob");

        [Fact]
        public void PKCarTakesTypedSpellingsAndTheTeamReaching30EndsItWithTheWrongWordsReported()
        {
            StartGameWithBob("PK Car");
            var race = Get<RacingGameManager>();
            // The race starts on its own once both players have entered; IsStart is static on the
            // manager.
            Assert.True(RunFrames(() => RacingGameManager.IsStart, 10));
            var local = Photon.Pun.PhotonNetwork.LocalPlayer;
            // Each player's current word is a custom property on its Photon player.
            Assert.True(RunFrames(() => local.CustomProperties["CURRENT_WORD"] != null, 1));
            string word = local.CustomProperties["CURRENT_WORD"].ToString();
            // The prompt begins with the c1 text of the word's master word entry.
            Assert.StartsWith(Data.FindMasterWord(word).c1, race.wordText_PC.text);

            // The own bar judges the answer against the word it answered (the next word is sent after it).
            var bar = Object.FindObjectsOfType<PlayerInfo_Racing>().Single(i => i.name == "student1");
            // Typing the word and pressing Return counts it right: score 1, the right mark, and
            // the word in green.
            race.inputFiled.text = word;
            Input.Press(KeyCode.Return);
            Assert.True(RunFrames(() => (int)local.CustomProperties[Constants.PLAYER_SCORE] == 1, 2));
            Assert.True(bar.rightObj.activeSelf && !bar.wrongObj.activeSelf);
            Assert.Equal("<color=green>" + word + "</color>", bar.messageText.text);
            // The next word is read after the answer, since a new one is sent with each answer.
            string next = local.CustomProperties["CURRENT_WORD"].ToString();
            // A wrong spelling takes the score from 1 back to 0 and shows the wrong mark, and the
            // blue counter reads 0.
            race.inputFiled.text = next + "x";
            race.OnEnterButtonClicked();
            Assert.True(RunFrames(() => (int)local.CustomProperties[Constants.PLAYER_SCORE] == 0, 2));
            Assert.True(bar.wrongObj.activeSelf && !bar.rightObj.activeSelf);
            Assert.Equal("0", race.blueAnswerCountText.text);

            // Bob's team reaches 30: every client counts the results, the team's rank is saved, then the result.
            Bob.SetCustomProperties(Properties(Constants.PLAYER_SCORE, 30));
            // The red counter reaching 30 ends the game, and the game-over scene loads.
            Assert.True(RunFrames(() => race.redAnswerCountText.text == "30", 2));
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "GameOver", 10));
            var kept = JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "pk_team.json")));
            // The local team's kept result is -1, the side with fewer points; its reports text
            // holds the misspelt word, and its team name is 1.
            Assert.Equal(-1, (int)kept[0]["results"]);
            Assert.Contains(next, (string)kept[0]["reports"]);
            Assert.Equal("1", (string)kept[0]["team_name"]);
            // The player's own result goes first, then the team's.
            var own = JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "pk_self.json")));
            // The own kept result has score 0 and the same misspelt word.
            Assert.Equal(0, (int)own[0]["score"]);
            Assert.Contains(next, (string)own[0]["reports"]);
        }

        [Fact]
        public void PKCarInARoomWhoseMasterIsRemoteIsStartedAndEndedByTheMastersRoomProperties()
        {
            OpenHall("PK Car");
            AddBobsRoom();
            Assert.True(RunFrames(() => Object.FindObjectsOfType<Button>().Any(b => b.name == "Room(Clone)"), 5));
            Object.FindObjectsOfType<Button>().Single(b => b.name == "Room(Clone)").onClick.Invoke();
            Assert.True(RunFrames(() => Get<PKMatchCtrl>() != null, 5));
            // The joining player marks itself ready through the match controller's handler.
            Get<PKMatchCtrl>().OnReadyButtonClicked((int)GameManager.PlayerStatus.READY);
            // Bob's client (the master) starts the game; every client loads it and marks itself entered.
            Photon.Pun.PhotonNetwork.CurrentRoom.SetCustomProperties(Properties(PKGameHallCtrl.ROOM_STATUS, (int)GameManager.RoomStatus.START_GAME,
                PKGameHallCtrl.ROOM_STARTTIME, 1797245000, Constants.GAME_ISSTART, true));
            // Setting START_GAME together with the start flag loads the game scene on this client,
            // as a change from the remote master would.
            Assert.True(RunFrames(() => Get<RacingGameManager>() != null, 5));
            Bob.SetCustomProperties(Properties(Constants.PLAYER_STATUS, 4));
            // Once the remote player has entered too, the manager sets Start_Game.
            Assert.True(RunFrames(() => Get<RacingGameManager>().Start_Game, 2));
            // Only the master's room status 3 starts the race here.
            RunFrames(() => false, 0.5f);
            // The word bar stays hidden while the room status has not reached 3.
            Assert.False(Get<RacingGameManager>().wordText_PC.transform.parent.gameObject.activeSelf);
            Photon.Pun.PhotonNetwork.CurrentRoom.SetCustomProperties(Properties(PKGameHallCtrl.ROOM_STATUS, 3));
            Assert.True(RunFrames(() => RacingGameManager.IsStart, 10));
            // The racing bars are named by account; Remote lowercases the remote player's.
            Assert.Equal(new[] { "bob", "student1" }, Object.FindObjectsOfType<PlayerInfo_Racing>().Select(i => i.name).OrderBy(n => n));

            // Bob's team reaches 30, and his client writes the end time that both ranks are saved with.
            Bob.SetCustomProperties(Properties(Constants.PLAYER_SCORE, 30));
            // The end time is 100 seconds after the start time in the room: 1797245100 −
            // 1797245000 = 100.
            Photon.Pun.PhotonNetwork.CurrentRoom.SetCustomProperties(Properties(Constants.GAME_ISEND, true, PKGameHallCtrl.ROOM_ENDTIME, 1797245100));
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "GameOver", 10));
            var kept = JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "pk_team.json")));
            // The team rank is saved with the room id bob1 taken from ROOM_ID, 100 seconds spent
            // and a result of -1.
            Assert.Equal("bob1", (string)kept[0]["idRooms"]);
            Assert.Equal(100, (int)kept[0]["timeSpent"]);
            Assert.Equal(-1, (int)kept[0]["results"]);
        }

        [Fact]
        public void TheResultSumsTheTeamsScoresFromThePlayersAndGoesBackToTheHall()
        {
            OpenHall("Missile Defense");
            // A room for three is created straight through Photon, without the hall form.
            Photon.Pun.PhotonNetwork.CreateRoom("r2", new Photon.Realtime.RoomOptions { MaxPlayers = 3 });
            Assert.True(RunFrames(() => Get<PKMatchCtrl>() != null, 5));
            RunFrames(() => false, 0.5f);
            var local = Photon.Pun.PhotonNetwork.LocalPlayer;
            // The local player takes group 1 and 40 points, while the two remote players take
            // group 0 with 30 and 20.
            local.SetCustomProperties(Remote("Li Ming", GameManager.PlayerStatus.ENTER, 1));
            local.SetCustomProperties(Properties(Constants.PLAYER_SCORE, 40));
            var bob = Photon.Pun.PhotonNetwork.AddRemotePlayer("Bob", Remote("Bob", GameManager.PlayerStatus.ENTER, 0));
            bob.SetCustomProperties(Properties(Constants.PLAYER_SCORE, 30));
            Photon.Pun.PhotonNetwork.AddRemotePlayer("Amy", Remote("Amy", GameManager.PlayerStatus.ENTER, 0)).SetCustomProperties(Properties(Constants.PLAYER_SCORE, 20));
            // The result scene is loaded through Photon's LoadLevel.
            Photon.Pun.PhotonNetwork.LoadLevel("GameOver");
            Assert.True(RunFrames(() => Get<PKGameResultCtrl>() != null, 5));
            RunFrames(() => false, 0.2f);

            var result = Get<PKGameResultCtrl>();
            // Red sums group 0: 30 + 20 = 50, and blue is the local player's 40.
            Assert.Equal(50, result.redScore);
            Assert.Equal(40, result.blueScore);
            var pane = result.resultCtrl_Other;
            Assert.True(pane.gameObject.activeSelf);
            Assert.Equal("50分", pane.redGroupScoreText.text);
            Assert.True(pane.redwinObj.activeSelf && pane.blueloseObj.activeSelf);
            // The local team lost, so the lose clip is the one playing.
            Assert.Equal(GameSound.Instance.loseClip, GameSound.Instance.GetAudioSource().clip);
            // The red members are listed in the order they joined.
            Assert.Equal(new[] { "Bob", "Amy" }, pane.redPlayerPrefab.parent.GetComponentsInChildren<PKGameResultItemCtrl>().Select(r => r.nameText.text));

            // Quitting from the result goes back to the hall.
            result.QuitGame();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "PKHall", 5));
        }
    

        [Fact]
        public void ANewerPKClientShowsTheUpdateBarAndUpdatingStartsTheUpdaterAndQuits()
        {
            // The version endpoint answers with a newer version and a minimum version; the update
            // bar's texts come from its link and nowDate fields.
            Answer("ai/aisys/game/ver", "{\"code\":200,\"data\":{\"version\":{\"version\":\"1.2.0\",\"miniVer\":\"1.0.0\",\"link\":\"新的单词卡丁车\",\"nowDate\":\"2026-12-20\",\"nextUpdateDate\":-1}}}");
            OpenPKLogin();
            var update = Get<PKUpdate>();
            // The PK login shows the update bar, with both the update and the close buttons.
            Assert.True(RunFrames(() => update.UpdateBar.activeSelf, 5));
            Assert.True(update.Btn_Update.activeSelf && update.Btn_Close.activeSelf);
            Assert.Equal("新的单词卡丁车", update.UpEssay.text);
            Assert.Equal("2026-12-20", update.UpTime.text);

            var log = Path.Combine(System.AppContext.BaseDirectory, "updater.log");
            // Any old log is deleted so that the check below sees only this run's log.
            File.Delete(log);
            var folder = System.Environment.CurrentDirectory;
            try
            {
                // UpdateGame runs with the working directory at the test's base directory, and the
                // finally restores the previous directory even if it throws.
                System.Environment.CurrentDirectory = System.AppContext.BaseDirectory;
                update.UpdateGame();
            }
            finally { System.Environment.CurrentDirectory = folder; }
            // Updating asks the app to quit.
            Assert.True(Application.QuitRequested);
            // The updater's log appears outside the engine loop, so the test polls in real time,
            // for up to 100 × 50 ms = 5 s.
            for (int i = 0; i < 100 && !File.Exists(log); i++) System.Threading.Thread.Sleep(50);
            Assert.True(File.Exists(log));
        }
    
        /// <summary>A WAV for the microphone setting: a 220 Hz tone (speech-like sound) of that loudness.</summary>
        void Microphone(float amplitude, float seconds)
        {
            // At 16,000 samples a second, four seconds give 64,000 samples.
            int n = (int)(16000 * seconds);
            // One channel at 16 kHz, not streamed.
            var clip = AudioClip.Create("speech", n, 1, 16000, false);
            var samples = new float[n];
            // A sine at 220 Hz scaled by the amplitude, so 0.5 peaks at half of full scale.
            for (int i = 0; i < n; i++) samples[i] = amplitude * Mathf.Sin(2 * Mathf.PI * 220 * i / 16000f);
            clip.SetData(samples, 0);
            var path = Path.Combine(DataFolder, "speech.wav");
            File.WriteAllBytes(path, WavUtility.FromAudioClip(clip));
            // The WAV's path goes into UNITY_MICROPHONE; the tests that clear it record silence.
            System.Environment.SetEnvironmentVariable("UNITY_MICROPHONE", path);
        }

        /// <summary>
        /// Goes on behind the speech checks by the test's own calls: evaluations left (the count the server gives an
        /// account that has them) and a warrant that has not expired (the one the cloud's authorization gives).
        /// </summary>
        static void BehindTheSpeechChecks()
        {
            // Ten evaluations left and a warrant id; the private expire_at field can only be set
            // through reflection.
            Singleton<SingsoundEngineManager>.Instance.EngineCount = 10;
            Singleton<SingsoundEngineManager>.Instance.WarrantId = "warrant";
            typeof(SingsoundEngineManager).GetField("expire_at", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(Singleton<SingsoundEngineManager>.Instance, "");
        }

        /// <summary>The speech checks as a new process has them (the test's process goes on to other tests), and no
        /// microphone setting.</summary>
        static void SpeechChecksBack()
        {
            // Puts back a zero count, no warrant and a null expire_at, and clears the microphone
            // setting.
            Singleton<SingsoundEngineManager>.Instance.EngineCount = 0;
            Singleton<SingsoundEngineManager>.Instance.WarrantId = null;
            typeof(SingsoundEngineManager).GetField("expire_at", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(Singleton<SingsoundEngineManager>.Instance, null);
            System.Environment.SetEnvironmentVariable("UNITY_MICROPHONE", null);
        }

        /// <summary>Game time in steps of a quarter second (or the step given), for the games that run for minutes; each step
        /// waits for the requests on the network.</summary>
        static bool RunMinutes(System.Func<bool> until, float seconds, float step = 0.25f)
        {
            // The number of steps is seconds / step, truncated: 320 s at 0.25 s gives 1280 steps.
            for (int i = 0; i < (int)(seconds / step); i++)
            {
                // The condition is checked before each step, and once more after the last.
                if (until()) return true;
                // Advances the engine by one step of game time.
                EngineLoop.Frame(step);
                System.Threading.Thread.Sleep(1);
                // The network answers as the game goes on, however long the machine takes.
                for (int w = 0; w < 2000 && UnityEngine.Networking.UnityWebRequest.InFlight > 0; w++) System.Threading.Thread.Sleep(5);
            }
            return until();
        }

        [Fact]
        public void MissileDefenseScoresASpokenMissileWordAndSavesTheTeamRankAfterTheTime()
        {
            try
            {
                StartGameWithBob("Missile Defense");
                var game = Get<MDGameManager>();
                // The five-minute clock shows 4:59 once the game is running.
                Assert.True(RunFrames(() => game.TimeBar.text == "4:59", 10));
                // One missile is active, aimed at blue, the local team, and carries a word of unit
                // 1.
                var missile = Object.FindObjectsOfType<MDmissile>().Single(m => m.gameObject.activeInHierarchy);
                Assert.Equal(MDTeam.Blue, missile.state);
                Assert.Contains(missile.Que.text, new[] { "apple", "book" });

                // The team's player clicks the missile and says its word, behind the speech checks.
                Microphone(0.5f, 4);
                BehindTheSpeechChecks();
                // Clicking the missile opens the recording tape and sets Recording to true on the
                // local player.
                missile.GetComponent<Button>().onClick.Invoke();
                Assert.True(game.BTape.activeSelf);
                Assert.True(RunFrames(() => "true".Equals(Photon.Pun.PhotonNetwork.LocalPlayer.CustomProperties["Recording"]), 1));
                // The spoken word passes, which the missile's win bar shows; RecordScore starts
                // with 0| and the blue score becomes 1.
                Assert.True(RunFrames(() => missile.WinBar.activeSelf, 10));
                Assert.StartsWith("0|", Photon.Pun.PhotonNetwork.LocalPlayer.CustomProperties["RecordScore"].ToString());
                Assert.Equal("1", MDTools.Get._score.BScore.text);

                // After the five minutes the team's rank is saved, then the result.
                Assert.True(RunMinutes(() => SceneManager.GetActiveScene().name == "GameOver", 320));
                var kept = JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "pk_team.json")));
                Assert.Equal("蓝队", (string)kept[0]["team_name"]);
                Assert.Equal("Missile Defense", (string)kept[0]["gameID"]);
            }
            finally { SpeechChecksBack(); }
        }

        [Fact]
        public void AMissileWordUnderThePassMarkScoresNothingAndAMissileThatFallsThroughCostsItsTeam()
        {
            try
            {
                StartGameWithBob("Missile Defense");
                var game = Get<MDGameManager>();
                Assert.True(RunFrames(() => game.TimeBar.text == "4:59", 10));
                var missile = Object.FindObjectsOfType<MDmissile>().Single(m => m.gameObject.activeInHierarchy);

                // A silent recording, behind the speech checks: under the pass mark (60 + 2 x level 1), no point.
                BehindTheSpeechChecks();
                missile.GetComponent<Button>().onClick.Invoke();
                var local = Photon.Pun.PhotonNetwork.LocalPlayer;
                // A RecordScore starting with 1| marks this result, which leaves the blue score at
                // 0 and no win bar.
                Assert.True(RunFrames(() => local.CustomProperties["RecordScore"]?.ToString().StartsWith("1|") == true, 10));
                Assert.Equal("0", MDTools.Get._score.BScore.text);
                Assert.False(missile.WinBar.activeSelf);

                // Bob's client: his first missile said right gives his team its level; his second falls through and
                // costs the team 3 (not under 0), taken from the members' points.
                Bob.SetCustomProperties(Properties("Bron", "book"));
                // The remote player's Bron property spawns its missile, which carries book.
                RunFrames(() => false, 0.2f);
                // Win marks missile 2_1 as said right, and Add names the red team, which gains 1;
                // the remote player's own points rise to 1 as well.
                Bob.SetCustomProperties(Properties("Win", "2_1", "Add", (int)MDTeam.Red));
                Assert.True(RunFrames(() => MDTools.Get._score.RScore.text == "1", 2));
                Assert.Equal(1, MDTools.Get.GetAtt(Bob.UserId).score);
                // His second comes from the pool (the first, put back), and his pick shows his marker on it.
                var first = MDTools.Get.GetMs("2_1");
                // The won missile is deactivated, back into the pool.
                Assert.True(RunFrames(() => !first.gameObject.activeSelf, 2));
                Bob.SetCustomProperties(Properties("Bron", "apple"));
                RunFrames(() => false, 0.2f);
                // The next Bron reuses that same object, now under id 2_2.
                Assert.Same(first, MDTools.Get.GetMs("2_2"));
                Bob.SetCustomProperties(Properties("Select", "2_2"));
                // Selecting it shows the remote player's marker on the missile's player object.
                Assert.True(RunFrames(() => first.Player.transform.GetChild(0).gameObject.activeSelf, 1));
                // Up to 130 s of game time for the missile to fall: red's 1 − 3 stops at 0, and
                // the remote player's points drop to 0 as well.
                Assert.True(RunMinutes(() => MDTools.Get._score.RScore.text == "0", 130));
                Assert.Equal(0, MDTools.Get.GetAtt(Bob.UserId).score);
            }
            finally { SpeechChecksBack(); }
        }

        /// <summary>Bob's client in a Trade War round: it says it is ready once the local player has, with what it sets
        /// beside; the host goes on to the next step as everyone is.</summary>
        void BobReady(params object[] pairs)
        {
            // Waits up to 30 s of game time in 0.05 s steps (600 steps) for the local player to be
            // ready.
            Assert.True(RunMinutes(() => TWData.SelfAtt.Ready, 30, 0.05f));
            // The given pairs and Ready set to 1 go out in one property change.
            Bob.SetCustomProperties(Properties(pairs.Concat(new object[] { "Ready", "1" }).ToArray()));
            // The local Ready clearing shows that the host moved on to the next step.
            Assert.True(RunMinutes(() => !TWData.SelfAtt.Ready, 2, 0.05f));
        }

        [Fact]
        public void TradeWarTakesTheOtherTeamsLastAreaBySpeakingAndThatEndsTheGame()
        {
            try
            {
                StartGameWithBob("Trade War");
                var game = Get<TWGame>();
                var tool = TWTool.Get;
                // Each player's starting area is assigned after the scene loads.
                Assert.True(RunFrames(() => TWData.SelfAtt?.InitArea != null && game.AllAtt[Bob.UserId].InitArea != null, 10));
                var own = TWData.SelfAtt.InitArea;
                var bobs = game.AllAtt[Bob.UserId].InitArea;
                // The local team is blue and the remote player's is red, each starting with one
                // area and a score of 1.
                Assert.Equal(TeamType.blue, own.type);
                Assert.Equal(TeamType.red, bobs.type);
                Assert.True(RunFrames(() => game.BScore.text == "1" && game.RScore.text == "1", 10));
                // Ten seconds of tone cover each round's recording.
                Microphone(0.5f, 10);

                // Bob's area is held at 100, less 2 a round after its first: the third round's 100 takes it.
                for (int round = 1; round <= 3; round++)
                {
                    // The round's choice: the areas can be clicked for 5 seconds.
                    Assert.True(RunFrames(() => game.TimeText.text == "5" && !tool.NoClick.activeSelf && game.RoundText.text == "回合：" + round + "/20", 20));
                    // The speech checks are set again in every round.
                    BehindTheSpeechChecks();
                    // The own area is clicked first, then the target, the remote player's starting
                    // area.
                    own.GetComponent<Button>().onClick.Invoke();
                    bobs.GetComponent<Button>().onClick.Invoke();
                    // The loot bar's area name, after its first five characters, is the target's
                    // id.
                    Assert.Equal(bobs.ID + "", game.LootBar.Area_name.text.Substring(5));
                    // The remote player bids on its own area and then scores 0 for it, while the
                    // local score is 100.
                    BobReady("LootArea", bobs.ID + "|" + bobs.ID);
                    BobReady("GetArea", 0);
                    Assert.Equal(100, TWData.SelfAtt.lootScore);
                    // No ready follows the third round, because the capture ends the game.
                    if (round < 3) BobReady();
                }
                Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "GameOver", 20));
                // The captured area turns blue, red is left with 0, and the kept result is a blue
                // win with a total of 2.
                Assert.Equal(TeamType.blue, bobs.type);
                Assert.Equal(0, TWData.GetRScore);
                var kept = JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "pk_team.json")));
                Assert.Equal("蓝队", (string)kept[0]["team_name"]);
                Assert.Equal(2, (int)kept[0]["totalScore"]);
                Assert.Equal(1, (int)kept[0]["results"]);
            }
            finally { SpeechChecksBack(); }
        }

        [Fact]
        public void TradeWarGivesAnAreaToItsHighestBidFrom70AndEndsAfterTwentyRounds()
        {
            try
            {
                StartGameWithBob("Trade War");
                var game = Get<TWGame>();
                var tool = TWTool.Get;
                Assert.True(RunFrames(() => TWData.SelfAtt?.InitArea != null && game.AllAtt[Bob.UserId].InitArea != null, 10));
                var own = TWData.SelfAtt.InitArea;
                var bobs = game.AllAtt[Bob.UserId].InitArea;
                // The first two neutral areas among the own starting area's neighbours, looked up
                // through the tool by id.
                var free = own.Round.Select(tool.GetArea).Where(a => a.type == TeamType.netural).Take(2).ToArray();
                // A round is open for choices when the timer shows 5, the no-click cover is hidden
                // and the round text names that round of 20.
                System.Func<int, bool> choosing = round => game.TimeText.text == "5" && !tool.NoClick.activeSelf && game.RoundText.text == "回合：" + round + "/20";

                // Round 1: both bid for a free area; the own recording is silent (under 70), Bob's 80 takes it.
                Assert.True(RunMinutes(() => choosing(1), 20, 0.05f));
                // With no microphone setting, the own recording is silent.
                System.Environment.SetEnvironmentVariable("UNITY_MICROPHONE", null);
                BehindTheSpeechChecks();
                own.GetComponent<Button>().onClick.Invoke();
                free[0].GetComponent<Button>().onClick.Invoke();
                BobReady("LootArea", bobs.ID + "|" + free[0].ID);
                // Two bids stand on the area.
                Assert.Equal("2", game.LootBar.lootNum.text);
                BobReady("GetArea", 80);
                // The silent recording scores under 70, so the remote player's 80 takes the area,
                // which keeps 80 as its score.
                Assert.True(TWData.SelfAtt.lootScore < 70);
                BobReady();
                Assert.Equal(TeamType.red, free[0].type);
                Assert.Equal(80, free[0].GetScore());

                // Round 2: both bid for the other; the own word said (100) beats Bob's 90.
                Assert.True(RunMinutes(() => choosing(2), 20, 0.05f));
                // With the tone back, the own word scores 100 and beats 90.
                Microphone(0.5f, 10);
                BehindTheSpeechChecks();
                own.GetComponent<Button>().onClick.Invoke();
                free[1].GetComponent<Button>().onClick.Invoke();
                BobReady("LootArea", bobs.ID + "|" + free[1].ID);
                BobReady("GetArea", 90);
                BobReady();
                Assert.Equal(TeamType.blue, free[1].type);
                // Each team now holds two areas.
                Assert.Equal("2", game.BScore.text);
                Assert.Equal("2", game.RScore.text);

                // Rounds 3 to 20: the time picks the own weakest area, and each team holds its areas by speaking (an
                // area not taken again loses 2 a round and is lost under 70); after the twentieth round it ends.
                for (int round = 3; round <= 20; round++)
                {
                    // In these rounds only the remote player bids, always on its own area and at
                    // 100.
                    Assert.True(RunMinutes(() => choosing(round), 20, 0.05f));
                    BehindTheSpeechChecks();
                    BobReady("LootArea", bobs.ID + "|" + bobs.ID);
                    BobReady("GetArea", 100);
                    // No ready follows round 20; the game moves on to the result.
                    if (round < 20) BobReady();
                }
                Assert.True(RunMinutes(() => SceneManager.GetActiveScene().name == "GameOver", 20, 0.05f));
                var kept = JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "pk_team.json")));
                // The kept total is the blue score, and the result is 1, -1 or 0 as blue is above,
                // below or level with red.
                Assert.Equal(TWData.GetBScore, (int)kept[0]["totalScore"]);
                Assert.Equal(TWData.GetBScore > TWData.GetRScore ? 1 : TWData.GetBScore < TWData.GetRScore ? -1 : 0, (int)kept[0]["results"]);
            }
            finally { SpeechChecksBack(); }
        }
}
}
