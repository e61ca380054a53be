/*
 * Each test starts the app through StartScene against the local file server and checks the first
 * pages: the Login page after the intro video, the three outcomes of the version check, the
 * login's refusals and lockout, and the account remembered for the next start. A test that starts
 * the app twice calls EngineLoop.Reset before the second Start. Answer rewrites a file in the
 * served data folder, so it changes what the server returns to the next start.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class StartTests : StartScene
    {
        /// <summary>
        /// The login request sends the password as Tools.UserMd5 of the typed text, so the sent
        /// line is checked against this value and not against the plain password.
        /// </summary>
        static string Md5(string s) => Tools.UserMd5(s);

        [Fact]
        public void TheFirstLaunchOpensTheLoginPage()
        {
            Start();
            Assert.Equal(Constants.AppPage.Login, PageManager.Get.CurrentPage);
            Assert.True(Get<LoginPanel>().gameObject.activeInHierarchy);
            Assert.False(AppMain.Get.mainGroup.activeSelf);
            Assert.NotNull(GameObject.Find("Savelog").GetComponent<QuitManager>());
        }

        [Fact]
        public void TheVersionCheckHidesShowsOrForcesTheUpdate()
        {
            Start();
            // The shipped version answer leaves the update panel hidden.
            Assert.False(Get<UpdateCtrl>().gameObject.activeSelf);
            EngineLoop.Reset();

            // Version 1.1.0 with miniVer 1.0.0 shows the panel and its update button, but the
            // Login page still opens after the video.
            Answer("GetVersionURL", "{\"code\":200,\"data\":{\"version\":{\"version\":\"1.1.0\",\"miniVer\":\"1.0.0\"}}}");
            Start();
            var update = Get<UpdateCtrl>();
            Assert.True(update.gameObject.activeSelf);
            Assert.True(update.updateButtonObj.activeSelf);
            Assert.Equal(Constants.AppPage.Login, PageManager.Get.CurrentPage);
            EngineLoop.Reset();

            // The forced update's page opens under the intro video (whose end would go on to the Login page).
            Answer("GetVersionURL", "{\"code\":200,\"data\":{\"version\":{\"version\":\"2.0.0\",\"miniVer\":\"1.5.0\"}}}");
            // Start here waits only for the version answer, because the video's end would move the
            // page on to Login.
            Start(untilTheVideoEnds: false);
            Assert.Equal(Constants.AppPage.Update, PageManager.Get.CurrentPage);
        }

        /// <summary>
        /// The input fields are private, so they are reached through Field, which searches the base
        /// types too.
        /// </summary>
        static void Type(string account, string password, bool agree)
        {
            var login = Object.FindObjectOfType<LoginPanel>();
            ((InputField)Field(login, "_accountInputText")).text = account;
            ((InputField)Field(login, "_passwordInputText")).text = password;
            login.agreementToggle.isOn = agree;
        }

        static string Info() => ((Text)Field(Object.FindObjectOfType<LoginPanel>(), "_infoText")).text;

        [Fact]
        public void LoginIsRefusedAsTheCodeSays()
        {
            Start();
            var login = Get<LoginPanel>();

            // With the agreement off, onLogin shows the hint pane instead of logging in.
            Type("student1", "secret", false);
            login.onLogin();
            Assert.True(login.hintPane.activeSelf);

            Type("", "secret", true);
            login.onLogin();
            Assert.Equal("账户名或密码不能为空", Info());

            // The shipped account has no valid card: the card check refuses it.
            Type("student1", "secret", true);
            login.onLogin();
            Assert.True(RunFrames(() => Info() == "此账号没有智学系统登入权限", 5));
            Assert.Equal(Constants.AppPage.Login, PageManager.Get.CurrentPage);
            // Single requires exactly one login post in the log, so the two earlier attempts must
            // have stopped before sending anything.
            var sent = ServerLog.ToString().Split('\n').Single(l => l.StartsWith("POST /LoginURL"));
            Assert.Contains("password=" + Md5("secret"), sent);
            Assert.Contains("account=student1", sent);
        }

        [Fact]
        public void AWrongPasswordShowsTheServersErrorAndTheThirdLocksTheLogin()
        {
            Start();
            var login = Get<LoginPanel>();
            var lockText = login.loadingImage.transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>();
            // Each wrong password shows the server's error, but only the third attempt shows
            // loadingImage as the lock.
            for (int i = 1; i <= 3; i++)
            {
                Type("student1", "wrong", true);
                login.onLogin();
                Assert.True(RunFrames(() => login.errorPopup.activeSelf, 5));
                Assert.Equal("账号或密码错误", Info());
                Assert.Equal(i == 3, login.loadingImage.activeSelf);
                // The popup is closed so that the next round's wait sees it open again.
                login.errorPopup.SetActive(false);
            }
            Assert.StartsWith("请稍后再试", lockText.text);
            // The lock ends by itself within the wait, and its text returns to the loading
            // wording.
            Assert.True(RunFrames(() => !login.loadingImage.activeSelf, 31));
            Assert.Equal("登录中", lockText.text);
        }

        [Fact]
        public void TheNextStartFillsTheRememberedAccount()
        {
            // A login with "remember" on, behind the card check (its own call goes on with the toggle's choice), keeps
            // the account and not the password.
            Start();
            var login = Get<LoginPanel>();
            // This toggle asks the login to remember the account.
            login.passwordToggle.isOn = true;
            LogInTheShippedAccount();
            Assert.True(RunFrames(() => login.errorPopup.activeSelf, 5));
            Data.InitCardDic();
            // The private LoginSuccess is invoked with true, the toggle's choice, where
            // StartBehindTheCardCheck passes false.
            typeof(LoginTools).GetMethod("LoginSuccess", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(Get<LoginTools>(), new object[] { true });
            Assert.True(RunFrames(() => PageManager.Get.CurrentPage == Constants.AppPage.MainMenu, 10));
            Assert.Equal("student1", PlayerPrefs.GetString(Constants.ppLoginAccount));
            // Only the account is kept in PlayerPrefs, never the password.
            Assert.False(PlayerPrefs.HasKey(Constants.ppLoginPassword));
            EngineLoop.Reset();

            Start();
            login = Get<LoginPanel>();
            // The second start reads the kept account back into the field and sets both toggles
            // on.
            Assert.Equal("student1", ((InputField)Field(login, "_accountInputText")).text);
            Assert.True(login.passwordToggle.isOn);
            Assert.True(login.agreementToggle.isOn);
        }
    }
}
