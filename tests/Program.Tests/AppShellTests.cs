/*
 * Tests of the AppMain shell that drive the scene through the StartScene helpers. Each test starts
 * the scene with Start, or with StartBehindTheCardCheck when it needs a signed-in session. It then
 * moves game time with Skip or RunFrames, presses keys with Input.Press, or calls a button's
 * onClick directly. The checks read the confirm dialog's text, Application.QuitRequested,
 * PlayerPrefs, ServerLog and the files the app keeps under the student1 account in DataFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>The app's shell in the AppMain scene: idle exit, fullscreen, Esc twice, background reports, the grade band.</summary>
    public class AppShellTests : StartScene, IDisposable
    {
        // GlobalSet's idle timer lives in static fields, as it does across the scenes of one run: each test here
        // starts and leaves it stopped, so that the long runs of game time here do not reach into another test.
        public AppShellTests() => GlobalSet.IsPauseTimer(true);

        /// <summary>
        /// The explicit implementation pauses the timer again, then calls Dispose by name. By C#
        /// lookup, that name cannot reach this explicit member, so the call goes to another Dispose
        /// and does not recurse.
        /// </summary>
        void IDisposable.Dispose()
        {
            GlobalSet.IsPauseTimer(true);
            Dispose();
        }

        /// <summary>
        /// Returns null when no dialog exists or it is hidden. That lets Assert.Null mean "no
        /// dialog shown" and lets RunFrames poll with Dialog() != null.
        /// </summary>
        static string Dialog() => CoreEngine.Get.confirmDialog != null && CoreEngine.Get.confirmDialog.activeSelf
            ? CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TextMeshProUGUI>().text : null;

        /// <summary>Game time passing at once: frames of 1/60 s.</summary>
        static void Skip(float seconds)
        {
            // The frame count truncates, so a fraction below 1/60 s is dropped. For example, 290 s
            // runs 17400 frames and 5.5 s runs 330 frames.
            for (int i = 0; i < (int)(seconds * 60); i++) EngineLoop.Frame(1f / 60f);
        }

        /// <summary>
        /// Reads a file that the app stores for the student1 account under DataFolder.
        /// </summary>
        string Kept(string name) => File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", name));

        [Fact]
        public void AfterMaxTimeWithoutInputTheCountdownQuitsTheApp()
        {
            StartBehindTheCardCheck();
            var global = Get<GlobalSet>();
            Assert.True(global.gameObject.activeInHierarchy);
            // Idle time reached at 290 s: MaxTime is 300, so the skip stops 10 s short of it.
            Assert.Equal(300, global.MaxTime);
            Skip(290);
            Assert.Null(Dialog());
            // The dialog must appear within the next 11 s, around the 300 s mark, and its
            // countdown starts at 10.
            Assert.True(RunFrames(() => Dialog() != null, 11));
            Assert.Equal("长时间未操作，将在 <color=red>10</color> 秒后退出", Dialog());
            // The shown number falls with game time: 5.5 s later it reads 5.
            Skip(5.5f);
            Assert.Equal("长时间未操作，将在 <color=red>5</color> 秒后退出", Dialog());
            Assert.False(Application.QuitRequested);
            // The quit saves the session first (CoreEngine), then the app quits.
            Assert.True(RunFrames(() => Application.QuitRequested, 30));
            // The quit path ends the login and posts the save-out before Application.Quit is
            // requested.
            Assert.False(Director.IsLogin);
            Assert.Contains("POST /SaveOutUrl", ServerLog.ToString());
        }

        [Fact]
        public void InputResetsTheIdleTimer()
        {
            StartBehindTheCardCheck();
            Skip(200);
            // The press comes at 200 s. From then on the idle time counts from the press, not from
            // the start.
            Input.Press(KeyCode.Space);
            Skip(200);
            // At 400 s in all, only 200 s have passed since the press, so there is no dialog yet.
            Assert.Null(Dialog());
            Skip(101);
            // At 301 s after the press the timeout has been reached and the dialog shows.
            Assert.StartsWith("长时间未操作", Dialog());
            // Going on from the dialog starts the timer again.
            CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/NoButton").GetComponent<Button>().onClick.Invoke();
            Skip(20);
            Assert.False(Application.QuitRequested);
            // Unity overloads == so that a destroyed object compares equal to null, though it is
            // not a C# null. That is why the check uses == rather than Assert.Null.
            Assert.True(CoreEngine.Get.confirmDialog == null);
        }

        [Fact]
        public void TheFullscreenIconsSwitchTheScreenAndKeepTheChoice()
        {
            StartBehindTheCardCheck();
            var icons = Get<GlobalSet>().transform.Find("GlobalIcons");
            Assert.True(Screen.fullScreen);
            // While fullscreen, the FullScreen icon is hidden and _FullScreen is the one to click.
            Assert.False(icons.Find("FullScreen").gameObject.activeSelf);
            icons.Find("_FullScreen").GetComponent<Button>().onClick.Invoke();
            Assert.False(Screen.fullScreen);
            // The choice is kept in PlayerPrefs as the strings "True" and "False", so it survives
            // the session.
            Assert.Equal("False", PlayerPrefs.GetString("fullscreen"));
            Assert.True(icons.Find("FullScreen").gameObject.activeSelf);
            icons.Find("FullScreen").GetComponent<Button>().onClick.Invoke();
            Assert.True(Screen.fullScreen);
            Assert.Equal("True", PlayerPrefs.GetString("fullscreen"));
        }

        [Fact]
        public void EscTwiceShowsTheExitMessageThenQuits()
        {
            // Plain Start, without the card check: Esc is handled from the scene's start.
            Start();
            Input.Press(KeyCode.Escape);
            // A short run gives the message prefab a frame to be instantiated under Canvas.
            RunFrames(() => false, 0.1f);
            Assert.NotNull(GameObject.Find("Canvas/ExitMessage(Clone)"));
            // The message goes after a second: the next Esc starts over.
            RunFrames(() => false, 1.1f);
            Assert.Null(GameObject.Find("Canvas/ExitMessage(Clone)"));
            // Two presses within the message's second quit the app; one press alone does not.
            Input.Press(KeyCode.Escape);
            RunFrames(() => false, 0.1f);
            Assert.False(Application.QuitRequested);
            Input.Press(KeyCode.Escape);
            RunFrames(() => false, 0.1f);
            Assert.True(Application.QuitRequested);
        }

        [Fact]
        public void TheSessionEndIsReportedAfter600Seconds()
        {
            StartBehindTheCardCheck();
            Assert.NotNull(GameObject.Find("Savelog").GetComponent<SaveOut>());
            // Keys pressed now and then keep the idle exit away.
            for (int i = 0; i < 3; i++)
            {
                // A press every 196 s keeps idle time under the 300 s MaxTime. After three rounds,
                // 588 s have passed.
                Input.Press(KeyCode.Space);
                Skip(196);
            }
            // At 588 s the 600 s report has not been sent.
            Assert.DoesNotContain("POST /SaveOutUrl", ServerLog.ToString());
            Input.Press(KeyCode.Space);
            // One more press and 15 s bring the run to 603 s, past 600.
            Skip(15);
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("POST /SaveOutUrl"), 30));
            Assert.True(RunFrames(() => File.Exists(Path.Combine(DataFolder, "accounts", "student1", "out.txt")), 30));
            // Trim drops the file's trailing whitespace before the JSON is parsed.
            Assert.Equal("1", (string)JObject.Parse(Kept("out.txt").Trim())["id"]);
        }

        [Fact]
        public void StudyTimeIsPostedAndKept()
        {
            StartBehindTheCardCheck();
            // Only the course, unit and spend time (the second, third and fourth arguments) are
            // checked below.
            GlobalSetTools.Get.SetTime(2, "PEP_1_3", 4, 95);
            Assert.True(RunFrames(() => File.Exists(Path.Combine(DataFolder, "accounts", "student1", "booktime.txt")) && Kept("booktime.txt").Contains("PEP_1_3"), 30));
            // booktime.txt holds one JSON record per line. The last line naming the course is
            // taken, so older records do not matter.
            var kept = JObject.Parse(Kept("booktime.txt").Trim().Split('\n').Last(l => l.Contains("PEP_1_3")));
            Assert.Equal("PEP_1_3", (string)kept["courseId"]);
            Assert.Equal("4", (string)kept["unit"]);
            Assert.Equal("95", (string)kept["spendTime"]);
        }

        [Fact]
        public void TheTopBarWarnsOfCardsEndingWithin7DaysOnceADay()
        {
            // Cards granted in the server data, with an hour of use left: the Exam card ends in 3 days, the Essay card in 10.
            GrantCard("Exam", 3, 3725);
            GrantCard("Essay", 10, 3725);
            // The cards exist in the server data before the login reads them.
            Start();
            LogInTheShippedAccount();
            // Only the Exam card, at 3 days, falls within the 7-day window; the Essay card, at 10
            // days, is not warned of.
            Assert.True(RunFrames(() => Dialog() != null, 10));
            Assert.Equal("考试卡即将过期", Dialog());
            // The warning time is stored under ppHintTime; later checks compare against this
            // value.
            Assert.True(PlayerPrefs.HasKey(Constants.ppHintTime));
            CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/YesButton").GetComponent<Button>().onClick.Invoke();
            Assert.Null(Dialog());

            // The next login of the same day warns no more.
            Get<MePanel>().onQuitButtonClicked();
            LogInTheShippedAccount();
            Assert.True(RunFrames(() => PageManager.Get.CurrentPage == Constants.AppPage.MainMenu, 10));
            // Two more seconds leave time for a warning that must not come.
            RunFrames(() => false, 2);
            Assert.Null(Dialog());
            // A warning given yesterday does not hold today's back.
            PlayerPrefs.SetString(Constants.ppHintTime, (DateTimeOffset.Now.ToUnixTimeSeconds() - 86400).ToString());
            Get<TopPanleCtrl>().GetCardTime();
            Assert.Equal("考试卡即将过期", Dialog());
        }

        [Fact]
        public void AGradeButtonSetsTheGradeTypeAndOpensTheBooksPage()
        {
            StartBehindTheCardCheck();
            var grades = Get<GradeBooksPanel>();
            Assert.True(grades.gameObject.activeInHierarchy);
            // Button index 1 maps to JuniorHigh and also changes the page to Books.
            grades.onbuttonClicked(1);
            Assert.Equal(Constants.GradeType.JuniorHigh, Data.gradeType);
            Assert.Equal(Constants.AppPage.Books, PageManager.Get.CurrentPage);
            Assert.True(PageManager.Get.booksPanel.activeSelf);
            Assert.False(PageManager.Get.mainPanel.activeSelf);
        }

        [Fact]
        public void ATutorialShowsTheFirstTimeItsPageOpensThenIsRemembered()
        {
            StartBehindTheCardCheck();
            // The IPA page lists the symbols (as the unit's IPA video button opens it); a symbol opens its video page,
            // which shows the tutorial.
            Director.isIpaVideo = true;
            // The IPA page opened with isIpaVideo set leads a symbol to its video page.
            PageManager.Get.ChangePage(Constants.AppPage.IPA);
            Get<IPAExamPanel>().onIPAButtonCilcked(0);
            var tutorial = Get<TutorialPanel>();
            Assert.True(tutorial.gameObject.activeInHierarchy);
            var image = tutorial.GetComponent<Image>();
            // The first tutorial sprite is TutorialShowns02, and a click on the panel moves to
            // TutorialShowns03.
            Assert.Equal("TutorialShowns02", image.sprite.name);

            tutorial.GetComponent<Button>().onClick.Invoke();
            Assert.Equal("TutorialShowns03", image.sprite.name);
            Assert.True(tutorial.gameObject.activeSelf);
            tutorial.GetComponent<Button>().onClick.Invoke();
            // The second click closes it and writes both sprites' flags to the student data file.
            Assert.False(tutorial.gameObject.activeSelf);
            var saved = JObject.Parse(File.ReadAllText(Data.GetStudentDataPath() + Constants.fileStudentData + ".json"));
            // Each saved entry for the two sprites must have tutorialShown set to 1.
            Assert.All(saved["tutorialShowns"].Where(t => (string)t["name"] == "TutorialShowns02" || (string)t["name"] == "TutorialShowns03"),
                t => Assert.Equal(1, (int)t["tutorialShown"]));

            Get<IPAPanel>().OnQuitbuttoncCilck();
            PageManager.Get.ChangePage(Constants.AppPage.MainMenu);
            // Going to the main menu and back to IPA reopens the page, this time with the flags
            // already set.
            PageManager.Get.ChangePage(Constants.AppPage.IPA);
            Get<IPAExamPanel>().onIPAButtonCilcked(0);
            Assert.True(PageManager.Get.ipaVideoPanel.activeSelf);
            // The video page opens with no tutorial over it.
            Assert.False(tutorial.gameObject.activeSelf);
        }
    }
}
