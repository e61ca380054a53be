/*
 * Drives speech recording and scoring through the app's voice module and engine managers, then
 * checks the grades left on the static Chivox fields, the requests in ServerLog and the JSON files
 * kept under the account's folder. The constructor resets the shared static speech state and
 * routes Debug output to Log. Before recording, a test calls Microphone to write a WAV and name it
 * in UNITY_MICROPHONE, then calls BehindTheSpeechChecks. Tests that record more than once call
 * BehindTheSpeechChecks again before each take. Dispose clears the microphone variable before the
 * base cleanup.
 */
using System;
using System.IO;
using System.Linq;
using AILayer;
using CP.ProChart;
using TMPro;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Speech scoring through the app as the player builds it: behind the card check, and behind the speech
    /// checks by the test's own calls (the speech cloud's authorization, which the cloud refuses, and the evaluation
    /// count, which the shipped account does not have).
    /// </summary>
    [Collection("Speech")]
    public class SpeechScoringTests : StartScene, IDisposable
    {
        /// <summary>
        /// The constructor sets Debug.Output to this writer, so the engine demo test can search the
        /// app's log lines for the unsupported record type message.
        /// </summary>
        protected readonly StringWriter Log = new LockedLog();

        /// <summary>The speech checks as a new process has them: no count, no warrant.</summary>
        public SpeechScoringTests()
        {
            UnityEngine.Debug.Output = Log;
            // The singleton's stored instance is a private static field, so it is nulled by
            // reflection; this keeps a count or warrant set by an earlier test from staying on it.
            typeof(Singleton<SingsoundEngineManager>).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            Chivox.Charalist.Clear();
            // Starting from zero lets the engine-switch test assert a total of 4 that counts only
            // its own scorings.
            Data.userAiEngineTimes = 0;
        }

        /// <summary>A WAV of the microphone setting: a 220 Hz tone (speech-like sound) of that loudness, or silence.</summary>
        protected string Microphone(string name, float amplitude, float seconds)
        {
            // The clip is mono at 16000 samples per second, so 12 seconds gives 192000 samples and
            // 3 seconds gives 48000.
            int n = (int)(16000 * seconds);
            var clip = AudioClip.Create(name, n, 1, 16000, false);
            var samples = new float[n];
            // One 220 Hz cycle spans about 72.7 samples; with amplitude 0 every sample is zero,
            // which is how the silent takes are made.
            for (int i = 0; i < n; i++) samples[i] = amplitude * Mathf.Sin(2 * Mathf.PI * 220 * i / 16000f);
            clip.SetData(samples, 0);
            // Each test has its own RunFolder, and a repeated name within a test overwrites the
            // earlier WAV.
            var path = Path.Combine(RunFolder, name + ".wav");
            File.WriteAllBytes(path, WavUtility.FromAudioClip(clip));
            // The variable is process-wide, so it stays set until the next Microphone call or
            // Dispose.
            Environment.SetEnvironmentVariable("UNITY_MICROPHONE", path);
            return path;
        }

        /// <summary>
        /// Goes on behind the speech checks by the test's own calls: one evaluation left (the count the server gives an
        /// account that has one) and a warrant that has not expired (the one the cloud's authorization gives).
        /// </summary>
        protected static void BehindTheSpeechChecks()
        {
            // A count of one covers a single evaluation, which is why the first test calls this
            // again before its sentence and its paragraph.
            Singleton<SingsoundEngineManager>.Instance.EngineCount = 1;
            Singleton<SingsoundEngineManager>.Instance.WarrantId = "warrant";
            // expire_at is a private instance field and has no public setter, so reflection is
            // used to write it.
            typeof(SingsoundEngineManager).GetField("expire_at", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(Singleton<SingsoundEngineManager>.Instance, "");
        }

        void IDisposable.Dispose()
        {
            // Clearing the variable first means the next test starts with no microphone file
            // named.
            Environment.SetEnvironmentVariable("UNITY_MICROPHONE", null);
            Dispose();
        }

        /// <summary>
        /// This is read again on each use, so it reflects the file at that moment; File.ReadAllText
        /// throws if the file was never written.
        /// </summary>
        string Uses => File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "speechuses.json"));

        [Fact]
        public void AWordASentenceAndAParagraphFromTheMicrophoneAreScoredByTheSpeechCloud()
        {
            StartBehindTheCardCheck();
            var voice = CoreEngine.Get.voiceModule;
            Microphone("speech", 0.5f, 12);

            // A word: the record button records 2 s, the pie timer stops it, the cloud scores it.
            BehindTheSpeechChecks();
            voice.LoadWord("apple");
            voice.recordButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            // The wait needs both conditions, so it passes only once scoring has finished and the
            // result's characters have arrived.
            Assert.True(RunFrames(() => !voice.IsCalculating && Chivox.Charalist.Count > 0, 10));
            Assert.Equal(100, Chivox.WordGrade);
            Assert.Equal(Tools.GetScoreLevel(100f, true), voice.wordScoreText.text);
            Assert.Equal(100, voice.wordBar.Data[0, 0]);
            var bars = voice.content.GetComponentsInChildren<BarChart>();
            // The content area shows one label per sound of the word, in this order, and one bar
            // chart for each.
            Assert.Equal(new[] { "æ", "p", "l", "e" }, voice.content.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text).ToArray());
            Assert.All(bars, b => Assert.Equal(100, b.Data[0, 1]));
            Assert.Equal(100, Data.FindStudentWord("apple").score);
            Assert.Contains("POST /en.word.score", ServerLog.ToString());

            // A sentence: its words scored one by one.
            BehindTheSpeechChecks();
            Chivox.SentText = "Good morning, Tom.";
            voice.onRecordButtonClicked(AiEngine.RecordType.SENTENCE, Chivox.SentText);
            Assert.True(RunFrames(() => !voice.IsCalculating && Chivox.Charalist.Any(c => c.chara == "morning"), 15));
            Assert.Equal(100, Chivox.WordGrade);
            // Only entries with a score of at least zero are compared, so entries carrying a
            // negative score are left out of the word list.
            Assert.Equal(new[] { "Good", "morning", "Tom" }, Chivox.Charalist.Where(c => c.score >= 0).Select(c => c.chara).ToArray());

            // A paragraph: each sentence's score.
            BehindTheSpeechChecks();
            Chivox.SentText = "I like apples. They are red.";
            voice.onRecordButtonClicked(AiEngine.RecordType.PARAGRAPH, Chivox.SentText, 3f);
            Assert.True(RunFrames(() => Chivox.SensScoreList.Count == 2, 15));
            // Keys are trimmed before comparing, so spacing kept around each sentence does not
            // matter.
            Assert.Equal(new[] { "I like apples.", "They are red." }, Chivox.SensScoreList.Keys.Select(k => k.Trim()).ToArray());
            Assert.All(Chivox.SensScoreList.Values, score => Assert.Equal(100, score));

            // Each use posted and kept: the cloud's three kinds.
            Assert.True(RunFrames(() => ServerLog.ToString().Split("/SetIflyCount").Length == 4, 5));
            Assert.Equal(3, Newtonsoft.Json.Linq.JArray.Parse(Uses).Count);
            Assert.Contains("en.pred.score", Uses);
        }

        /// <summary>
        /// This is null unless the confirm dialog is showing, so asserting it equals a message also
        /// proves the dialog is open.
        /// </summary>
        static string Dialog => CoreEngine.Get.confirmDialog != null && CoreEngine.Get.confirmDialog.activeSelf
            ? CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TextMeshProUGUI>().text : null;

        [Fact]
        public void SilenceFromTheMicrophoneScoresLowAndTheAppSaysTheMicrophoneIsSilent()
        {
            StartBehindTheCardCheck();
            var voice = CoreEngine.Get.voiceModule;
            Microphone("silence", 0f, 3);
            // Clearing the list after login means the Count > 0 wait below can pass only on this
            // recording's result.
            Chivox.Charalist.Clear();
            BehindTheSpeechChecks();
            voice.LoadWord("apple");
            voice.recordButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(RunFrames(() => !voice.IsCalculating && Chivox.Charalist.Count > 0, 10));
            Assert.Equal(0, Chivox.WordGrade);
            Assert.Equal(Tools.GetScoreLevel(0f, true), voice.wordScoreText.text);
            Assert.Equal("麦克风没有声音，清检查麦克风。", Dialog);
        }

        [Fact]
        public void AtTheQuitAStudentAccountReportsItsSessionsEngineEvaluationsButNoCardCount()
        {
            StartBehindTheCardCheck();
            var manager = Singleton<AiEngineManager>.Instance;
            CoreEngine.Get.voiceModule.LoadWord("apple");
            // The finally block restores the static engine switch and deletes the engines even
            // when an assertion fails; otherwise the state would leak into later tests, which
            // share the process.
            try
            {
                // A word scored through the Chivox engine (the engine switch), whose results CoreEngine counts.
                Constants.isAiEngine = true;
                manager.Init();
                Microphone("take", 0.5f, 3);
                // Minus one marks the result as not yet arrived, so the wait for a grade of at
                // least zero sees only this take.
                Chivox.WordGrade = -1;
                manager.StartRecordInWin("apple", AiEngine.RecordType.WORD, 2);
                // Two seconds of game time pass between the start and the stop, matching the 2
                // passed to StartRecordInWin.
                RunFrames(() => false, 2);
                manager.StopRecordInWin("apple", AiEngine.RecordType.WORD);
                Assert.True(RunFrames(() => Chivox.WordGrade >= 0, 5));
            }
            finally
            {
                Constants.isAiEngine = false;
                manager.DeleteAllEngin();
            }

            // The window's close button: the quit waits for the session's reports, UpdateAiEngineTimes among them.
            Application.Quit();
            // Quit alone does not end the run; the test waits until the app sets QuitRequested,
            // after its reports are sent.
            Assert.True(RunFrames(() => Application.QuitRequested, 10));
            Assert.Contains("POST /UpdateAiEngineTimes", ServerLog.ToString());
            // One evaluation was made in this test, and the counter started from zero in the
            // constructor.
            Assert.Equal(1, (int)Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "aienginetimes.json")))["times"]);
            // The card count (UpdateUserCardCount) goes with each call record, which only sales accounts keep.
            Assert.DoesNotContain("UpdateUserCardCount", ServerLog.ToString());
        }

        [Fact]
        public void WithoutAnEvaluationCountOrTheCloudsAuthorizationNothingIsScored()
        {
            StartBehindTheCardCheck();
            var voice = CoreEngine.Get.voiceModule;
            Microphone("speech", 0.5f, 3);
            voice.LoadWord("apple");

            // The shipped account has no count: the recording is refused.
            voice.recordButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            RunFrames(() => false, 3);
            Assert.Equal("账号的口语评测次数已用完", Dialog);
            voice.stopButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

            // With a count but no warrant, the cloud's authorization is asked for again, and refuses.
            Singleton<SingsoundEngineManager>.Instance.EngineCount = 1;
            // The number of pieces before the click is the baseline; a larger count afterwards
            // proves a new authorize request was sent.
            int asked = ServerLog.ToString().Split("/auth/authorize").Length;
            voice.recordButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(RunFrames(() => ServerLog.ToString().Split("/auth/authorize").Length > asked, 5));
            RunFrames(() => false, 3);
            Assert.Equal("", Singleton<SingsoundEngineManager>.Instance.WarrantId);
            Assert.DoesNotContain("/en.word.score", ServerLog.ToString());
            Assert.False(File.Exists(Path.Combine(DataFolder, "accounts", "student1", "speechuses.json")));
        }

        [Fact]
        public void TheEngineSwitchScoresTheMicrophoneThroughChivoxOrTheNativeEngine()
        {
            StartBehindTheCardCheck();
            var manager = Singleton<AiEngineManager>.Instance;
            CoreEngine.Get.voiceModule.LoadWord("apple");
            try
            {
                // The outer loop runs the Chivox engine first and then the native one; each gets a
                // loud take and a silent take, so there are 4 scorings.
                foreach (var chivox in new[] { true, false })
                {
                    Constants.isAiEngine = chivox;
                    manager.Init();
                    foreach (var (amplitude, grade) in new[] { (0.5f, 100), (0f, 0) })
                    {
                        Microphone("take", amplitude, 3);
                        Chivox.WordGrade = -1;
                        manager.StartRecordInWin("apple", AiEngine.RecordType.WORD, 2);
                        RunFrames(() => false, 2);
                        // Each engine is stopped through its own method, so the stop call must
                        // match the switch set for this pass.
                        if (chivox) manager.StopRecordInWin("apple", AiEngine.RecordType.WORD);
                        else manager.StopsSoundEngineRecordInWin("apple", AiEngine.RecordType.WORD);
                        // The message names the engine, so a timeout shows which pass failed.
                        Assert.True(RunFrames(() => Chivox.WordGrade >= 0, 5), chivox ? "Chivox" : "native");
                        Assert.Equal(grade, Chivox.WordGrade);
                        Assert.Equal(grade, Data.FindStudentWord("apple").score);
                    }
                }
                // Two engines times two takes gives 4, counted from the zero set in the
                // constructor.
                Assert.Equal(4, Data.userAiEngineTimes);
            }
            finally
            {
                Constants.isAiEngine = false;
                manager.DeleteAllEngin();
            }
        }

        [Fact]
        public void TheMicrophoneCheckRecordsFiveSecondsAndTheWaitCoverCancelsAfterSevenTaps()
        {
            StartBehindTheCardCheck();
            Microphone("speech", 0.5f, 12);
            var check = Make<MicphoneCheckCtrl>("MicphoneCheckCtrl");
            Player.SceneParts.Wire(check);
            check.Show("麦克风测试");
            Assert.Equal("麦克风测试", check.title.text);
            check.StartRecord();
            // After 1 second the check is still recording and the tone's loudness shows; after 4.5
            // more seconds, past five seconds in all, recording has stopped and the volume is back
            // at zero.
            RunFrames(() => false, 1);
            Assert.True(UnityEngine.Microphone.IsRecording(null));
            Assert.True(UseMicrophone.Instance.Volume > 0.4f);
            RunFrames(() => false, 4.5f);
            Assert.False(UnityEngine.Microphone.IsRecording(null));
            Assert.Equal(0, UseMicrophone.Instance.Volume);

            // A word recorded and stopped: the cover shows while it is scored; the seventh tap offers to cut it short.
            var voice = CoreEngine.Get.voiceModule;
            BehindTheSpeechChecks();
            voice.LoadWord("apple");
            voice.recordButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            RunFrames(() => false, 0.5f);
            voice.stopButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var cover = voice._waitCover.GetComponent<WaitCoverCtrl>();
            Assert.True(cover.gameObject.activeSelf);
            Assert.Equal("评测中...", cover.waitText.GetComponent<UnityEngine.UI.Text>().text);
            // Six taps leave the confirm dialog closed; the seventh opens it, and the cut button
            // then hides the cover.
            for (int i = 0; i < 6; i++) cover.onClicked();
            Assert.False(cover.confirmDialog.activeSelf);
            cover.onClicked();
            Assert.True(cover.confirmDialog.activeSelf);
            cover.onCutClicked();
            Assert.False(cover.gameObject.activeSelf);
        }

        [Fact]
        public void WithoutAMicrophoneTheRecordButtonSaysSo()
        {
            StartBehindTheCardCheck();
            // The variable names no WAV here, and the test expects the no-microphone dialog and a
            // record button that stays visible.
            Environment.SetEnvironmentVariable("UNITY_MICROPHONE", "none");
            var voice = CoreEngine.Get.voiceModule;
            BehindTheSpeechChecks();
            voice.LoadWord("apple");
            voice.recordButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal("未检测到麦克风，请连接麦克风", Dialog);
            Assert.True(voice.recordButton.activeSelf);
            Assert.False(UseMicrophone.Instance.IsAvailable());
        }

        [Fact]
        public void TheEngineDemoScoresItsThreeSentencesFromTheMicrophoneThroughTheNativeEngine()
        {
            StartBehindTheCardCheck();
            Microphone("speech", 0.5f, 12);
            // The console runs its add command once, with empty input and a discarded output, to
            // place the demo component in the scene.
            new Player.PlayerConsole(new StringReader(""), TextWriter.Null).Execute("add WitTest");
            var demo = Get<WitTest>();
            // Nulling the result makes the wait below pass only on the demo's own answer.
            Chivox.Result = null;
            demo.OnClick();
            // The engine's answer reaches CoreEngine (which has no reading of this demo's en.pred.exam and says so).
            Assert.True(RunFrames(() => Chivox.Result != null, 10));
            var result = LitJson.JsonMapper.ToObject(Chivox.Result)["result"];
            Assert.Equal(100, (int)result["overall"]);
            Assert.Equal(3, result["details"].Count);
            Assert.Equal("How are you?", result["details"][1]["text"].ToString());
            // A further short run gives the app time to write its log line before the log is
            // searched.
            RunFrames(() => false, 0.1f);
            Assert.Contains("Unsupported RecordType", Log.ToString());
        }
    }
}
