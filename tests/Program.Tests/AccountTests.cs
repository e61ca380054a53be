/*
 * Drives the AppMain scene through its account flows end to end: each test starts the app through
 * the base class, calls panel handlers directly as clicks would, and uses RunFrames to step the
 * engine until a UI condition holds or its limit runs out. Outcomes are then checked in three
 * places: the visible UI, the files the server keeps under DataFolder for student1, and the
 * server's request log. The tests share process-wide state (PlayerPrefs, environment variables,
 * Data statics, Debug.Output), and every change to environment variables or Debug.Output is undone
 * in a finally block so later tests start unaffected.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The account and app-shell jobs of the AppMain scene: intro video, update notice, login, agreement, privacy and
    /// account deletion, student profile, phone, Me page, portrait, settings.
    /// </summary>
    public class AccountTests : StartScene
    {
        /// <summary>
        /// Fills the login form by writing the panel's private input fields through the Field
        /// helper, and ticks the agreement toggle so every login here runs with the agreement
        /// accepted.
        /// </summary>
        static void Type(string account, string password)
        {
            // Looked up in the scene on each call, so it always sees the login panel of the
            // current run, even after a restart or log-out.
            var login = UnityEngine.Object.FindObjectOfType<LoginPanel>();
            ((InputField)Field(login, "_accountInputText")).text = account;
            ((InputField)Field(login, "_passwordInputText")).text = password;
            login.agreementToggle.isOn = true;
        }

        /// <summary>
        /// The login panel shows the server's answer in this private text; LogIn returns it after
        /// the error popup opens.
        /// </summary>
        static string Info() => ((Text)Field(UnityEngine.Object.FindObjectOfType<LoginPanel>(), "_infoText")).text;

        /// <summary>Logs in and waits for the server's answer, shown on the login page.</summary>
        string LogIn(string account, string password)
        {
            // Hiding the popup first matters: if a previous answer left it open, the wait below
            // would succeed at once and return that stale text.
            var login = Get<LoginPanel>();
            login.errorPopup.SetActive(false);
            Type(account, password);
            login.onLogin();
            // The popup opening is the sign that the server has answered; the test fails if that
            // does not happen within the limit of 30.
            Assert.True(RunFrames(() => login.errorPopup.activeSelf, 30));
            return Info();
        }

        /// <summary>
        /// These calls change the C library's environment, where native code reads it; they are
        /// used for the folder-dialog setting in the settings test.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
        [System.Runtime.InteropServices.DllImport("libc")] static extern int unsetenv(string name);

        /// <summary>
        /// Returns null unless the shared confirm dialog exists and is showing, so a RunFrames wait
        /// on a given text stays false until the dialog actually opens.
        /// </summary>
        static string Dialog() => CoreEngine.Get.confirmDialog != null && CoreEngine.Get.confirmDialog.activeSelf
            ? CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TextMeshProUGUI>().text : null;

        /// <summary>
        /// Invoking onClick runs the same listeners a real click on Yes would.
        /// </summary>
        static void DialogYes() => CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/YesButton").GetComponent<Button>().onClick.Invoke();

        /// <summary>
        /// Read from disk on every call, so each assertion sees the server's latest write to the
        /// account record.
        /// </summary>
        JObject Account() => JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "account.json")));

        /// <summary>
        /// The name may include a subfolder, as in "feedback/desc.txt".
        /// </summary>
        string Kept(string name) => File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", name));

        /// <summary>What the server answers a form posted to one of its paths.</summary>
        static JObject Post(string path, Dictionary<string, string> form)
        {
            // Talks to the server directly, bypassing the app, so its state can be checked apart
            // from what the UI shows.
            using var client = new HttpClient();
            // The base address comes from PROGRAM_SERVER_URL, and the path is appended after a
            // slash.
            var answer = client.PostAsync(Environment.GetEnvironmentVariable("PROGRAM_SERVER_URL") + "/" + path, new FormUrlEncodedContent(form)).Result;
            return JObject.Parse(answer.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Logs in again after a log-out, behind the card check as the test's start does.</summary>
        void LogInAgainBehindTheCardCheck()
        {
            // A plain login stops at the card check with this answer; the steps that follow take
            // the same route the test's start takes past it.
            Assert.Equal("此账号没有智学系统登入权限", LogIn("student1", "secret"));
            // Fills the card table before LoginSuccess, which is private and reached through
            // reflection with false as its only argument.
            Data.InitCardDic();
            typeof(LoginTools).GetMethod("LoginSuccess", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(Get<LoginTools>(), new object[] { false });
            Assert.True(RunFrames(() => PageManager.Get.CurrentPage == Constants.AppPage.MainMenu, 30));
            // The condition never holds, so this simply runs to its limit of 1, giving handlers
            // that react to the main menu opening time to run.
            RunFrames(() => false, 1);
        }

        [Fact]
        public void TheIntroVideoPlaysItsClipThenTheLoginPageOpens()
        {
            // Loads the scene directly rather than through Start, so the intro video can be
            // checked from its first frame.
            SceneManager.LoadNow(Player.AppMainScene.Name);
            var video = Get<VideoPanel>();
            Assert.True(video.gameObject.activeSelf);
            Assert.True(video.isPlaying);
            // The clip must end and the video panel hide itself within the limit of 6; after that
            // the page manager must be on Login.
            Assert.True(RunFrames(() => !video.gameObject.activeSelf, 6));
            Assert.Equal(Constants.AppPage.Login, PageManager.Get.CurrentPage);
            Assert.True(RunFrames(() => Get<LoginPanel>().gameObject.activeSelf, 1));
        }

        [Fact]
        public void TheUpdateNoticeStartsTheUpdaterAndQuitsOrIsIgnored()
        {
            // The working folder is saved because UpdateButton runs from the test output folder,
            // where the test expects updater.log; the log is deleted first so that finding it
            // proves this run launched the updater.
            var folder = Environment.CurrentDirectory;
            var log = Path.Combine(AppContext.BaseDirectory, "updater.log");
            File.Delete(log);
            // The app reports V.1.0.0 in settings; this answer's minimum version, 1.5.0, is above
            // that, while the later answer's minimum, 1.0.0, is not, and in that case the test
            // ignores the notice.
            Answer("GetVersionURL", "{\"code\":200,\"data\":{\"version\":{\"version\":\"2.0.0\",\"miniVer\":\"1.5.0\"}}}");
            // Start does not wait for the intro video here, so the update page can be checked as
            // soon as it opens.
            Start(untilTheVideoEnds: false);
            var update = Get<UpdateCtrl>();
            Assert.Equal(Constants.AppPage.Update, PageManager.Get.CurrentPage);
            Assert.Equal("检测到新版本是否前往更新？", update.text.text);
            try
            {
                Environment.CurrentDirectory = AppContext.BaseDirectory;
                update.UpdateButton();
            }
            finally { Environment.CurrentDirectory = folder; }
            // The updater's log is written by a separate process, so its appearance is polled with
            // SpinWait instead of being checked once.
            Assert.True(Application.QuitRequested);
            Assert.True(SpinWait(() => File.Exists(log)));
            // Resets the engine loop before the second start in the same test.
            EngineLoop.Reset();

            Answer("GetVersionURL", "{\"code\":200,\"data\":{\"version\":{\"version\":\"1.1.0\",\"miniVer\":\"1.0.0\"}}}");
            Start();
            update = Get<UpdateCtrl>();
            Assert.True(update.updateButtonObj.activeSelf);
            update.IgnorButton();
            Assert.False(update.gameObject.activeSelf);
            Assert.Equal(Constants.AppPage.Login, PageManager.Get.CurrentPage);
            Assert.Equal("此账号没有智学系统登入权限", LogIn("student1", "secret"));
        }

        /// <summary>
        /// Polls up to 100 times, 50 ms apart (about 5 s), then checks once more, so a condition
        /// that becomes true during the last sleep still counts.
        /// </summary>
        static bool SpinWait(Func<bool> until)
        {
            for (int i = 0; i < 100 && !until(); i++) System.Threading.Thread.Sleep(50);
            return until();
        }

        [Fact]
        public void LoginAnswersTheServersCheckOfAccountPasswordAndSafekey()
        {
            Start();
            var login = Get<LoginPanel>();
            // An unknown account gives the wrong-password answer; this counts as the first of the
            // three errors that lead to the lock.
            Assert.Equal("账号或密码错误", LogIn("nobody", "secret"));
            // The app's secret setting differs from the server's: the safekey fails.
            Environment.SetEnvironmentVariable("SERVER_TKSECRETID", "tk-secret-id");
            Environment.SetEnvironmentVariable("PROGRAM_TKSECRETID", "another-secret");
            try { Assert.Equal("安全认证没通过", LogIn("student1", "secret")); }
            finally
            {
                Environment.SetEnvironmentVariable("SERVER_TKSECRETID", null);
                Environment.SetEnvironmentVariable("PROGRAM_TKSECRETID", null);
            }
            // After two errors no lock has started, so the loading image is still hidden.
            Assert.False(login.loadingImage.activeSelf);
            // The third error locks the login for 30 s; then the right password reaches the card check.
            Assert.Equal("账号或密码错误", LogIn("student1", "wrong"));
            Assert.True(login.loadingImage.activeSelf);
            // A limit of 31 leaves room for the 30 s lock to run out before the right password is
            // tried.
            Assert.True(RunFrames(() => !login.loadingImage.activeSelf, 31));
            Assert.Equal("此账号没有智学系统登入权限", LogIn("student1", "secret"));
            // Four posts reach the server, one for each LogIn call in order, so sent[0] must be
            // the unknown account's.
            var sent = ServerLog.ToString().Split('\n').Where(l => l.StartsWith("POST /LoginURL")).ToList();
            Assert.Equal(4, sent.Count);
            Assert.Contains("account=nobody", sent[0]);

            // The app's log is captured by swapping Debug.Output, and the test expects the
            // forgot-password handler to log an OpenURL line for the reset page.
            var logged = new StringWriter();
            var output = UnityEngine.Debug.Output;
            UnityEngine.Debug.Output = logged;
            try { Get<LoginPanel>().onPassWordButtonClicked(); }
            finally { UnityEngine.Debug.Output = output; }
            Assert.Contains("OpenURL: https://ai.edu-portal.example/ai/reset_pwd.php", logged.ToString());
        }

        [Fact]
        public void TheAgreementAndPermissionPanesOfTheLoginPage()
        {
            Start();
            var login = Get<LoginPanel>();
            // true shows the user agreement text and false shows the privacy text; both share the
            // same pane.
            login.onTextButtonClicked(true);
            Assert.True(login.agreementPane.activeSelf);
            Assert.True(login.userText.activeSelf);
            Assert.False(login.privacyText.activeSelf);
            login.onTextButtonClicked(false);
            Assert.True(login.privacyText.activeSelf);
            Assert.False(login.userText.activeSelf);

            // The flag passed to the Yes button is written straight into the agreement toggle.
            login.onYesButtonClicked(true);
            Assert.True(login.agreementToggle.isOn);
            login.onYesButtonClicked(false);
            Assert.False(login.agreementToggle.isOn);

            // The permission pane is opened by hand; its button must both close it and accept the
            // agreement.
            login.permissionPane.SetActive(true);
            login.onPermissionButtonClicked();
            Assert.False(login.permissionPane.activeSelf);
            Assert.True(login.agreementToggle.isOn);
        }

        [Fact]
        public void DeletingTheAccountOnThePrivacyPageLogsOutAndTheAccountCanNoLongerLogIn()
        {
            // Saved credentials are placed in PlayerPrefs so the test can check that deleting the
            // account removes them.
            PlayerPrefs.SetString(Constants.ppLoginAccount, "student1");
            PlayerPrefs.SetString(Constants.ppLoginPassword, "secret");
            StartBehindTheCardCheck();
            // The top panel button opens the Me page, and the Me page's privacy button opens the
            // privacy page.
            Get<TopPanleCtrl>().onButtonCLieked();
            Get<MePanel>().onPrivacyButtonClicked();
            var privacy = Get<PrivacyPanel>();
            Assert.Equal(Constants.AppPage.Privacy, PageManager.Get.CurrentPage);
            // Every privacy switch starts out showing the on text.
            Assert.All(privacy.buttonTexts, t => Assert.Equal("已开启", t.text));

            // Pane 0 holds the log-out and account-deletion control.
            privacy.onButtonClicked(0);
            Assert.True(privacy.panes[0].activeSelf);
            privacy.onLogoutButtonCliked();
            Assert.True(RunFrames(() => PageManager.Get.CurrentPage == Constants.AppPage.Login, 30));
            Assert.True(Get<LoginPanel>().gameObject.activeSelf);
            Assert.False(PlayerPrefs.HasKey(Constants.ppLoginAccount));
            Assert.False(PlayerPrefs.HasKey(Constants.ppLoginPassword));
            // The server's folder for the account is gone, so a later login gets the same
            // wrong-credentials answer as the unknown account above.
            Assert.False(Directory.Exists(Path.Combine(DataFolder, "accounts", "student1")));
            Assert.Equal("账号或密码错误", LogIn("student1", "secret"));
        }

        [Fact]
        public void TheStudentProfileIsPostedKeptAndThenComplete()
        {
            // The account has no profile yet, so the sign-up panel opens after the card check.
            StartBehindTheCardCheck();
            var signUp = Get<SignUpPanelCtrl>();
            Assert.True(RunFrames(() => signUp.gameObject.activeSelf, 30));
            // The first entry of each list is the empty placeholder.
            Assert.Equal(new[] { "空", "北京市", "上海市" }, signUp.dropList1.options.Select(o => o.text));

            signUp.accountName.text = "李明";
            signUp.age.text = "9";
            // With no grade chosen, the form stops at a hint before anything is posted.
            signUp.onYesButtonClicked();
            Assert.True(signUp.Bar_Hint.activeSelf);
            Assert.Equal("请选择年级", signUp.Bar_Hint.GetComponent<TextMeshProUGUI>().text);

            signUp.gradeDrop.value = 3;
            signUp.phone.text = "13800000000";
            signUp.weChat.text = "liming";
            signUp.dropList1.value = 1;
            signUp.dropList2.value = 1;
            signUp.dropList3.value = 1;
            // Choosing the first city through the first three lists fills the fourth list with
            // that city's streets.
            Assert.Equal(new[] { "空", "东华门街道", "景山街道" }, signUp.dropList4.options.Select(o => o.text));
            signUp.dropList4.value = 2;
            signUp.onYesButtonClicked();
            Assert.True(RunFrames(() => !signUp.gameObject.activeSelf, 30));

            // The kept values are the ones the server stored from the post, and the grade and
            // address codes are compared exactly as stored.
            var kept = JObject.Parse(Kept("profile.json"));
            Assert.Equal("李明", (string)kept["username"]);
            Assert.Equal("103", (string)kept["grade"]);
            Assert.Equal("110101002", (string)kept["addr"]);
            Assert.Equal("liming", (string)kept["wx"]);
            // Asks the server directly whether the profile now counts as complete, with status 1.
            var check = Post("GetCheckUserUrl", new Dictionary<string, string> { ["account"] = "student1", ["software"] = "AI" });
            Assert.Equal(1, (int)check["data"]["status"]);
        }

        [Fact]
        public void ThePhoneChangesWithTheCodeTheServerIssued()
        {
            StartBehindTheCardCheck();
            Get<TopPanleCtrl>().onButtonCLieked();
            Get<MePanel>().OnChangeButtonClicked(1);
            var pane = Get<PhonePane_MePanel>();
            Assert.True(pane.gameObject.activeInHierarchy);
            pane.phone.text = "13900000000";
            pane.OnGetCodeButtonClicked();
            Assert.True(RunFrames(() => pane.codeText.text.StartsWith("发送验证码("), 30));
            // The server writes each code it issues into sms/<phone> under DataFolder, and the
            // test reads the code from there.
            var code = File.ReadAllText(Path.Combine(DataFolder, "sms", "13900000000"));

            // Picks a code that is certain to differ from the issued one.
            pane.code.text = code == "123456" ? "654321" : "123456";
            pane.Click();
            Assert.True(RunFrames(() => pane.Bar_Hint.GetComponent<TextMeshProUGUI>().text == "验证码错误", 30));
            Assert.True(pane.Bar_Hint.activeSelf);
            // After a wrong code the account record still has no phone.
            Assert.Null(Account()["phone"]);

            pane.code.text = code;
            pane.Click();
            Assert.True(RunFrames(() => Dialog() == "修改成功", 30));
            Assert.Equal("13900000000", (string)Account()["phone"]);
            // Closing the success dialog also closes the phone pane.
            DialogYes();
            Assert.False(pane.gameObject.activeSelf);
        }

        [Fact]
        public void TheCodeButtonWaits120SecondsBeforeTheNextCode()
        {
            StartBehindTheCardCheck();
            Get<TopPanleCtrl>().onButtonCLieked();
            Get<MePanel>().OnChangeButtonClicked(1);
            var pane = Get<PhonePane_MePanel>();
            // A number that is too short is rejected locally with a hint, and no code is
            // requested.
            pane.phone.text = "139000";
            pane.OnGetCodeButtonClicked();
            Assert.Equal("请输入正确的手机号", pane.Bar_Hint.GetComponent<TextMeshProUGUI>().text);

            pane.phone.text = "13900000000";
            pane.OnGetCodeButtonClicked();
            // The countdown starts at 120 s, so after its first tick it shows 119.
            Assert.True(RunFrames(() => pane.codeText.text == "发送验证码(119s)", 30));
            // A click during the countdown must not request another code.
            pane.OnGetCodeButtonClicked();
            // 118 × 60 frames of 1/60 s is 118 s, which leaves the countdown about one second from
            // its end, so it must still be showing.
            for (int i = 0; i < 118 * 60; i++) EngineLoop.Frame(1f / 60f);
            Assert.StartsWith("发送验证码(", pane.codeText.text);
            Assert.True(RunFrames(() => pane.codeText.text == "发送验证码", 3));
            // Only one code request reaches the server: the short number and the click during the
            // countdown sent none.
            Assert.Single(ServerLog.ToString().Split('\n'), l => l.StartsWith("POST /GetCodeURL"));
        }

        [Fact]
        public void TheMePageShowsTheAccountKeepsTheLevelAndLogsOut()
        {
            PlayerPrefs.SetString(Constants.ppLoginAccount, "student1");
            StartBehindTheCardCheck();
            // The shipped account has no card: the test gives it one that ends in 3 days, with its time left.
            var end = DateTimeOffset.Now.AddDays(3).ToUnixTimeSeconds();
            // timeleft 3725 s is 1 h 02 min 05 s, which is the software time the Me page is
            // expected to show.
            Data.loginData.data.card = new List<LoginData.DataObj.CardObj> { new LoginData.DataObj.CardObj { id = "Exam", endtime = end.ToString(), timeleft = 3725 } };
            // runTime 125 s is shown as 00:02:05 once the short wait below has let the clock text
            // update.
            Data.runTime = 125;
            Get<TopPanleCtrl>().onButtonCLieked();
            var me = Get<MePanel>();
            Assert.Equal(Constants.AppPage.Me, PageManager.Get.CurrentPage);
            Assert.Equal("Li Ming", me.nameText.text);
            Assert.Equal("student1", me.idText.text);
            Assert.Equal("120", me.goldText.text);
            // Only one card entry may be active among the children named cardObj under the
            // template's parent.
            var card = me.cardObj.transform.parent.Cast<Transform>().Single(t => t.gameObject.activeSelf && t.name.StartsWith("cardObj"));
            Assert.Equal("考试卡", card.Find("NameText").GetComponent<TextMeshProUGUI>().text);
            // The end time is turned into a local date, so it matches the yyyy-MM-dd form of the
            // card text.
            var date = DateTimeOffset.FromUnixTimeSeconds(end).LocalDateTime;
            Assert.Equal("截止时间：" + date.ToString("yyyy-MM-dd"), card.Find("TimeText").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("软件剩余时间：1小时02分钟05秒\n口语剩余次数：0", me.vipTimeEndText.text);
            RunFrames(() => false, 0.1f);
            Assert.Equal("00:02:05", me.timeText.text);

            // The caption shows the current level, 3; option index 5 is level 6, which is what the
            // confirm dialog asks about.
            Assert.Equal("3", me.dropdown.captionText.text);
            me.dropdown.value = 5;
            Assert.Equal("确认要更改为6吗？", Dialog());
            DialogYes();
            Assert.True(RunFrames(() => Data.gameLevel == 6, 30));
            // The chosen level is also kept on the server, in level.json.
            Assert.Equal(6, (int)JObject.Parse(Kept("level.json"))["gameLevel"]);

            me.onQuitButtonClicked();
            Assert.Equal(Constants.AppPage.Login, PageManager.Get.CurrentPage);
            Assert.False(PlayerPrefs.HasKey(Constants.ppLoginAccount));
            // Clearing the level locally means that seeing 6 after the new login proves it was
            // loaded from the server.
            Data.gameLevel = 0;
            LogInAgainBehindTheCardCheck();
            Assert.True(RunFrames(() => Data.gameLevel == 6, 30));
        }

        [Fact]
        public void ThePortraitIsTakenUploadedKeptAndShownAsTheAvatar()
        {
            // Cleared first so the checks below reflect only this login's fetch.
            WebTools.UserPortrait = null;
            StartBehindTheCardCheck();
            // Before any upload, the login names the server's default portrait (a blank placeholder): the head shows it.
            Assert.Equal("http://avatar.server/avatar/default.png", Data.loginData.data.avatar);
            // The default portrait loads as a texture 1 pixel wide, and the top panel's head shows
            // that same object.
            Assert.Equal(1, WebTools.UserPortrait.width);
            Assert.Same(WebTools.UserPortrait, Get<TopPanleCtrl>().headImage.texture);
            Get<TopPanleCtrl>().onButtonCLieked();
            Get<MePanel>().OnChangePortraitButtonClicked();
            var portrait = Get<HeadportraitPanelCtrl>();
            Assert.True(portrait.gameObject.activeSelf);
            portrait.DoOpenCamera();
            // The OK button appears once the camera picture is ready.
            Assert.True(RunFrames(() => portrait.okButtonObj.activeSelf, 2));
            portrait.OkButtonClicked();
            Assert.True(RunFrames(() => portrait.tipText.text == "<color=green>已完成拍照</color>", 30));
            var kept = File.ReadAllBytes(Path.Combine(DataFolder, "accounts", "student1", "avatar.png"));
            // The bytes kept on the server equal the PNG encoding of the portrait now in use, so
            // the uploaded image is the one shown.
            Assert.Equal(kept, ((Texture2D)WebTools.UserPortrait).EncodeToPNG());

            portrait.OnWaitButtonClicked();
            Assert.Same(WebTools.UserPortrait, Get<TopPanleCtrl>().headImage.texture);
            Assert.False(portrait.gameObject.activeSelf);

            // A new login fetches the avatar the server now names for the account.
            WebTools.UserPortrait = null;
            Get<MePanel>().onQuitButtonClicked();
            LogInAgainBehindTheCardCheck();
            Assert.Equal(kept, ((Texture2D)WebTools.UserPortrait).EncodeToPNG());
            Assert.Same(WebTools.UserPortrait, Get<TopPanleCtrl>().headImage.texture);
            Get<TopPanleCtrl>().onButtonCLieked();
            Assert.Same(WebTools.UserPortrait, Get<MePanel>().rawImage.texture);
        }

        [Fact]
        public void TheSettingsUploadFeedbackSetTheSavePathAndKeepTheKeyboardMode()
        {
            StartBehindTheCardCheck();
            // 61 s is shown as 00:01:01.
            Data.runTime = 61;
            AppMain.Get.onSetButtonClicked();
            var setting = Get<SettingPanel>();
            Assert.Equal(Constants.AppPage.SETTING, PageManager.Get.CurrentPage);
            RunFrames(() => false, 0.1f);
            Assert.Equal("当前版本：V.1.0.0", setting.text.text);
            Assert.Equal("120", setting.goldText.text);
            Assert.Equal("00:01:01", setting.timeText.text);
            // The first tab is shown, the other three hidden.
            Assert.Equal(new[] { true, false, false, false }, setting.images.Select(i => i.activeSelf));

            // Tab 1 is the feedback tab.
            setting.onButtonClicked(1);
            setting.inputField.text = "按钮没反应";
            setting.onUpdateButtonClicked();
            Assert.True(RunFrames(() => setting.textMesh.text == "上传成功", 30));
            Assert.Equal("按钮没反应", Kept("feedback/desc.txt"));
            // The log as it was when it was sent (the app goes on writing to it).
            var sentLog = Kept("feedback/Unitylog.txt");
            Assert.NotEmpty(sentLog);
            Assert.StartsWith(sentLog, File.ReadAllText(UtilityCore_Tools.SaveLog.LogPath));

            var folder = Path.Combine(RunFolder, "saved");
            // The folder dialog (the native stand-in) answers the folder of its setting.
            setenv("STANDIN_FOLDER_PATH", folder, 1);
            try
            {
                // Tab 3 holds the save-path and keyboard-mode settings.
                setting.onButtonClicked(3);
                setting.onOpenFileButtonClicked();
            }
            finally { unsetenv("STANDIN_FOLDER_PATH"); }
            Assert.Equal(folder, setting.fileText.text);
            // Keyboard mode starts on; its button toggles it, and the file Yes button applies both
            // the folder and the mode.
            Assert.True(Director.keyboardEnter);
            setting.onKeyboardButtonClicked();
            setting.onFileYesButtonClicked();
            // The save path is the chosen folder with "/AI" appended.
            Assert.Equal(folder + "/AI", Data.filePath);
            Assert.False(Director.keyboardEnter);
            // The mode is saved to the server in the background, so the test waits for model.json
            // to appear.
            Assert.True(RunFrames(() => File.Exists(Path.Combine(DataFolder, "accounts", "student1", "model.json")), 30));
            Assert.Equal(0, (int)JObject.Parse(Kept("model.json"))["keyboardEnter"]);
            // The server's GetModel answer must agree with the stored file.
            var model = Post("GetModel", new Dictionary<string, string> { ["account"] = "student1" });
            Assert.Equal(0, (int)model["data"]["keyboardEnter"]);
        }
    }
}
