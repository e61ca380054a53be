/*
 * Drives the mock-exam part of the app through its real scenes, as xUnit tests on a logged-in
 * account whose server data sits under DataFolder. Most tests begin with OpenExamMain, which logs
 * in behind the card check and waits for the pre-download to fill the paper choice; StartExam and
 * TakeAndSubmit carry on from that open panel, and Items, Choose, Type and Current read and answer
 * the question view that ExamNormalManager shows. The exam scenes leave static flags and manager
 * singletons set, so Clear runs before and after each test. Tests that record must call Microphone
 * and then BehindTheSpeechChecks before pressing record.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The mock exams (ExamMain, ExamReady, ExamScene). Each test logs in behind the login's card check; the main
    /// menu's exam button needs a course card the shipped account lacks, so the tests go on to the exam page by their
    /// own call, as a player session does with `call PageManager.ChangePage Exam False False`.
    /// </summary>
    public partial class ExamTests : StartScene, System.IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs Clear before every test and no
        /// test starts with statics another one left set.
        /// </summary>
        public ExamTests() => Clear();

        /// <summary>A fresh process has no exam state: the statics an exam scene leaves set are cleared.</summary>
        static void Clear()
        {
            Director.inGame = Director.inExam = Director.inExamination = Director.inExaminationMistakes = Director.inBasicBook = false;
            Director.inColoz = Director.isTask = Director.isSubject = false;
            ExamManagerBase.Instance = null;
            ExamNormalManager.Get = null;
            ExaminationManagerBase.Instance = null;
            ExaminationManager.Get = null;
            // A count of zero is the refused state: a test that never calls BehindTheSpeechChecks
            // meets the "count used up" dialog, as
            // WithoutAnEvaluationCountTheTestRecordingIsRefused expects.
            Singleton<SingsoundEngineManager>.Instance.EngineCount = 0;
            // A scene that changed the time scale would otherwise leave the next test's frames
            // slowed or stopped.
            Time.timeScale = 1;
            ExaminationMistakesPanel_Pane.isTime = false;
            ExplainManager.moldId = 0;
            WordCheckerManager.isLookAnswer = false;
        }

        /// <summary>Behind the card checks: the exam page, its mock-exam button, and the pre-download to the exam panel.</summary>
        protected ExampanelCtrl OpenExamMain()
        {
            // Logs in first; the exam page's button leads to ExamMain, where the panel only shows
            // once the pre-download has finished.
            StartBehindTheCardCheck();
            PageManager.Get.ChangePage(Constants.AppPage.Exam);
            Get<ExamPanel>().onExamButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "ExamMain", 2));
            var panel = Get<ExampanelCtrl>();
            // The area dropdown is filled by the pre-download, so an empty option list means the
            // panel is not ready to be used yet.
            Assert.True(Until(() => panel.gameObject.activeSelf && panel.selectPaperCtrl.examAreaDropdown.options.Count > 0));
            return panel;
        }

        /// <summary>
        /// Goes on behind the speech checks, which the shipped account does not pass (it has no evaluation count and
        /// the speech cloud refuses its authorization): a count and an unexpired authorization of the test's own.
        /// </summary>
        protected static void BehindTheSpeechChecks(int count = 20)
        {
            var engine = Singleton<SingsoundEngineManager>.Instance;
            // Sets a count, a warrant id and an end time in the future, which together let a
            // recording go past the checks; the server data's own count is set by
            // BehindTheSpeechChecksOfTheServer in the other part of this class.
            engine.EngineCount = count;
            engine.WarrantId = "warrant-of-the-test";
            // endTime is a private instance field, so it is set through reflection; if it is
            // renamed, GetField returns null and SetValue throws a NullReferenceException.
            typeof(SingsoundEngineManager).GetField("endTime", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(engine, System.DateTime.Now.AddHours(3));
        }

        /// <summary>The microphone records this sound: a tone of the given loudness.</summary>
        protected string Microphone(float amplitude, float seconds = 5)
        {
            // Samples at 16 kHz, mono: the default 5 s gives 80000 samples, and the 8 s of the
            // spoken test gives 128000.
            int n = (int)(16000 * seconds);
            var clip = AudioClip.Create("voice", n, 1, 16000, false);
            var samples = new float[n];
            // A 220 Hz sine whose peak equals the amplitude; with 0.5 the peak is 0.5, which is
            // why the replay check expects a sample above 0.4.
            for (int i = 0; i < n; i++) samples[i] = amplitude * Mathf.Sin(2 * Mathf.PI * 220 * i / 16000f);
            clip.SetData(samples, 0);
            var path = Path.Combine(RunFolder, "voice.wav");
            Directory.CreateDirectory(RunFolder);
            File.WriteAllBytes(path, WavUtility.FromAudioClip(clip));
            // The WAV path goes in the UNITY_MICROPHONE variable, the same variable the
            // no-microphone test sets to "none"; Dispose clears it so the next test does not
            // record this tone.
            System.Environment.SetEnvironmentVariable("UNITY_MICROPHONE", path);
            return path;
        }

        /// <summary>
        /// Explicit implementation: the plain Dispose() call at the end is not found under this
        /// name, so it reaches the inherited public Dispose and does not call itself.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            System.Environment.SetEnvironmentVariable("UNITY_MICROPHONE", null);
            Clear();
            Dispose();
        }

        /// <summary>
        /// Runs frames until the condition holds, for what waits on the server: up to half a minute of the machine's
        /// time, however slowly frames run on a loaded machine.
        /// </summary>
        protected static bool Until(System.Func<bool> condition)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // Checks the condition in slices of 0.5 through RunFrames until 30 seconds have passed
            // on the Stopwatch, so a machine with slow frames still gets the full wall-clock wait;
            // after that it checks once more and returns that result.
            while (clock.Elapsed.TotalSeconds < 30)
                if (RunFrames(condition, 0.5f)) return true;
            return condition();
        }

        /// <summary>
        /// Joins the option texts with commas, e.g. "笔试,听力,口语", so a dropdown's whole list is
        /// compared in one string.
        /// </summary>
        static string Options(UnityEngine.UI.Dropdown d) => string.Join(",", d.options.Select(o => o.text));

        /// <summary>
        /// The account's server-side data folder, where the fake server keeps records and practice
        /// papers.
        /// </summary>
        protected string Account(string name) => Path.Combine(DataFolder, "accounts", "student1", name);

        [Fact]
        public void ChoosingAMockExamPaperByTypeYearAndAreaRemembersItAndStartsIt()
        {
            var panel = OpenExamMain();
            var select = panel.selectPaperCtrl;
            // Type, year and area come from the server's paper list: index 0 of type is written,
            // and area index 1 is Shanghai.
            Assert.Equal("笔试,听力,口语", Options(select.examTypeDropdown));
            Assert.Equal("2021", Options(select.examYearDropdown));
            Assert.Equal("北京,上海", Options(select.examAreaDropdown));
            Assert.Contains("上海\n    相似度: 85%", select.similarityText.text);
            Assert.True(panel.exerciseButton.gameObject.activeSelf);

            select.examAreaDropdown.value = 1;
            // Area 1 with the default written type gives the Shanghai written paper.
            Assert.Equal("moni-2021-shanghai-written", select.GetPaperData().paper_id);
            panel.OnExamButtonClicked();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "ExamScene"));
            // The exam button asks for the paper with pattern=1; practice papers use pattern=0, as
            // the pre-download log line shows.
            Assert.Contains("POST /GetNormalPaperURL {account=student1, paper_id=moni-2021-shanghai-written, pattern=1}", ServerLog.ToString());
            Assert.Equal("moni-2021-shanghai-written", ExamNormalManager.Get.GetExamNormalData().paper_id);

            // The choice is remembered: the panel opens on it next time.
            SceneManager.LoadScene("ExamMain");
            // Reloading ExamMain gives new objects: the pattern match also covers a frame where
            // Get still returns null.
            Assert.True(Until(() => Get<ExampanelCtrl>() is ExampanelCtrl p && p.gameObject.activeSelf && p.selectPaperCtrl.examAreaDropdown.options.Count > 0));
            Assert.Equal("上海", Get<ExampanelCtrl>().selectPaperCtrl.examAreaDropdown.captionText.text);

            Get<ExampanelCtrl>().OnScoreReportButtonClicked();
            // The score report opens with modelCode 1 and hides the exam panel in its place.
            Assert.Equal(1, GradeRecordPanelCtrl.modelCode);
            Assert.True(Get<GradeRecordPanelCtrl>().gameObject.activeSelf);
            Assert.False(Get<ExampanelCtrl>().gameObject.activeSelf);
        }

        [Fact]
        public void APracticePaperLeftUnfinishedIsOfferedForResumingNextTime()
        {
            var panel = OpenExamMain();
            panel.selectPaperCtrl.examAreaDropdown.value = 1;
            panel.OnExerciseButtonClicked();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "ExamScene"));
            // Starting a practice paper already stores it on the server under the paper type and
            // number.
            Assert.True(File.Exists(Account("exam/exercise/written_1.json")));

            // The pre-download brings the unfinished paper back; practising again offers it.
            SceneManager.LoadScene("ExamMain");
            Assert.True(Until(() => Get<ExampanelCtrl>() is ExampanelCtrl p && p.gameObject.activeSelf && p.selectPaperCtrl.examAreaDropdown.options.Count > 0));
            panel = Get<ExampanelCtrl>();
            panel.OnExerciseButtonClicked();
            Assert.True(panel.tipCtrl.gameObject.activeSelf);
            // The tip names both the unfinished paper and the newly chosen one; here both are the
            // Shanghai written paper.
            Assert.Equal("未完成试卷：2021年上海笔试模拟卷\n新的试卷：2021年上海笔试模拟卷", panel.tipCtrl.contentText2.text);
            panel.tipCtrl.continueButton.onClick.Invoke();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "ExamReady", 2));
            // Continuing opens the device check in practice mode instead of going straight to the
            // exam.
            Assert.True(ExamManagerBase.Instance.isExerciseModel);
        }
    
        [Fact]
        public void TheDeviceCheckShowsTheAccountRecordsFromTheMicrophoneAndPlaysItBack()
        {
            var panel = OpenExamMain();
            // Type 1 is the listening paper, which has audio and so opens the device check first.
            panel.selectPaperCtrl.examTypeDropdown.value = 1;
            Assert.Equal("2020年北京听力模拟卷", panel.selectPaperCtrl.GetPaperData().paper_name);
            panel.OnExamButtonClicked();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "ExamReady"));
            // The paper's audio is kept beside the paper for the exam.
            Assert.True(File.Exists(Path.Combine(Application.streamingAssetsPath, "Listening", "moni-2020-beijing-listen", "0_0_0.wav")));
            RunFrames(() => false, 0.1f);
            // One download of it, which ends here (a second one had raced it to ExamScene).
            Assert.Single(ServerLog.ToString().Split('\n'), l => l.StartsWith("GET /media/exam/apple.wav"));
            Assert.Equal("ExamReady", SceneManager.GetActiveScene().name);
            var check = Get<ExamReadyDebugCtrl>();
            Assert.Equal("2020年北京听力模拟卷", check.titleText.text);
            Assert.Equal("Li Ming", check.nameText.text);
            Assert.Equal("ID: student1", check.accountText.text);
            // With a microphone present, the device check opens without a dialog.
            Assert.False(CoreEngine.Get.confirmDialog != null && CoreEngine.Get.confirmDialog.activeSelf);

            // The tone and the speech checks must be in place before record is pressed; without
            // them recording is refused.
            Microphone(0.5f);
            BehindTheSpeechChecks();
            check.OnRecordButtonClicked();
            Assert.True(check.recordingPanel.activeSelf);
            Assert.False(check.recordButton.interactable);
            // The play button appears once the recording has ended.
            Assert.True(RunFrames(() => check.playButton.gameObject.activeSelf, 6));
            check.onReplayButtonClicked();
            var played = SingsoundEngine.Get.GetComponent<AudioSource>();
            Assert.True(played.isPlaying);
            // Reads the first 16000 samples, one second of the played clip; the tone's peak of 0.5
            // shows the recorded sound, not silence, is what plays.
            var samples = new float[16000];
            played.clip.GetData(samples, 0);
            Assert.True(samples.Max() > 0.4f);

            check.OnOkButtonClicked();
            // OK on the device check goes on to the exam itself.
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "ExamScene", 1));
        }

        [Fact]
        public void WithoutAnEvaluationCountTheTestRecordingIsRefused()
        {
            // No BehindTheSpeechChecks here: the count stays at the zero Clear set.
            OpenExamMain();
            // Loads the device check scene directly, without choosing a paper, since only the
            // count is being checked.
            SceneManager.LoadScene("ExamReady");
            Assert.True(RunFrames(() => Get<ExamReadyDebugCtrl>() != null, 1));
            RunFrames(() => false, 0.1f);
            Get<ExamReadyDebugCtrl>().OnRecordButtonClicked();
            Assert.Equal("账号的口语评测次数已用完", CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.False(Get<ExamReadyDebugCtrl>().playButton.gameObject.activeSelf);
        }
    
        /// <summary>From the exam panel to the exam of the chosen paper, through the device check where it has audio.</summary>
        protected static ExamNormalCtrl StartExam(ExampanelCtrl panel)
        {
            panel.OnExamButtonClicked();
            // Waits for whichever scene follows ExamMain; the device check comes before some
            // papers and not before others.
            Assert.True(Until(() => SceneManager.GetActiveScene().name != "ExamMain"));
            if (SceneManager.GetActiveScene().name == "ExamReady")
            {
                // Lets the device check finish setting up before its OK is pressed.
                RunFrames(() => false, 0.1f);
                Get<ExamReadyDebugCtrl>().OnOkButtonClicked();
            }
            // The exam controller's static instance is set once the scene has started, so it is
            // awaited along with the scene name.
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "ExamScene" && ExamNormalCtrl.Instance != null, 2));
            return ExamNormalCtrl.Instance;
        }

        /// <summary>The shown items of the current question's view.</summary>
        protected static T[] Items<T>() where T : Component =>
            ExamNormalManager.Get.curProbmeObj.GetComponentsInChildren<T>(true).Where(c => c.gameObject.activeInHierarchy).ToArray();

        /// <summary>Ticks an option (by its letter) of the shown item at an index.</summary>
        protected static void Choose(int item, string option) =>
            Items<ExamChoiseProblemBase>()[item].GetComponentsInChildren<UnityEngine.UI.Toggle>(true).First(t => t.name == option && t.gameObject.activeInHierarchy).isOn = true;

        protected static void Type(int item, string text)
        {
            var input = Items<ExamInputOptionCtrl>()[item].inputField;
            // Assigning text does not raise onEndEdit, so it is invoked by hand; the answer is
            // stored from that event.
            input.text = text;
            input.onEndEdit.Invoke(text);
        }

        /// <summary>
        /// Topic, question and item indices joined with underscores, e.g. "1_0_0" for the first
        /// item of the second topic.
        /// </summary>
        static string Current => ExamNormalManager.Get.GetTopicIndex() + "_" + ExamNormalManager.Get.GetProblemIndex() + "_" + ExamNormalManager.Get.GetChoiseProblemIndex();

        [Fact]
        public void AMockExamRunsItsTimesTakesEachKindOfAnswerAndIsScoredAndKeptThenReviewed()
        {
            var exam = StartExam(OpenExamMain());
            var sound = ExamSoundCtrl.Instance;
            // A listening item: reading time, its audio, answer time, then the next item by itself.
            Assert.Equal("阅读题目", sound.tipText.text);
            // Answering during reading time: the item still runs its audio and answer time, then
            // moves on by itself.
            Choose(0, "A");
            Assert.True(RunFrames(() => sound.tipText.text == "语音播放", 6));
            Assert.True(RunFrames(() => sound.tipText.text == "答题时间", 2));
            Assert.True(RunFrames(() => Current == "0_0_1", 6));
            Choose(0, "A");
            // The second listening item ends its timers and the exam passes to topic 1, the
            // true-or-false items.
            Assert.True(RunFrames(() => Current == "1_0_0", 12));
            var judge = Items<ExamJudgeOptionCtrl>();
            judge[0].trueToggle.isOn = true;
            judge[1].trueToggle.isOn = true;
            // Both judge items are set to true; topic 2, the written part, follows once their time
            // is up.
            Assert.True(RunFrames(() => Current == "2_0_0", 25));

            // The written part has no audio: the student moves on.
            Choose(0, "B");
            Choose(1, "A");
            exam.OnNextButtonClicked();
            Type(0, "a");
            // One of the right answer's '$' parts ("is$'s").
            Type(1, "is");
            exam.OnNextButtonClicked();
            Choose(0, "A");
            Choose(1, "A");
            exam.OnNextButtonClicked();
            Type(0, "Blue");

            exam.OnSubmitButtonClicked();
            Assert.True(Until(() => exam.uploadDataCtrl.uploadSuccessObj.activeSelf));
            var kept = Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Account("exam/records.json")));
            // The kept record's score; the assertion message prints the whole record if it
            // differs.
            Assert.True(8 == (float)kept[0]["score"], kept.ToString());
            Assert.Equal("moni-2021-beijing-written", (string)kept[0]["paper_id"]);

            // Review: the answers are shown read-only, each marked right or wrong.
            exam.uploadDataCtrl.lookAnswerButton.onClick.Invoke();
            RunFrames(() => false, 0.2f);
            Assert.True(ExamManagerBase.Instance.isLookAnswer);
            // Review starts again at the first item.
            Assert.Equal("0_0_0", Current);
            var option = Items<ExamSelectTextOptionCtrl>().First(o => o.name == "A");
            Assert.True(option.GetComponent<UnityEngine.UI.Toggle>().isOn);
            // Answers in review keep their choice but cannot be changed.
            Assert.False(option.GetComponent<UnityEngine.UI.Toggle>().interactable);
            var cells = CatalogueCtrl.Instance.GetComponentsInChildren<CatalogueChoiseProblemCtrl>().Where(c => c.gameObject.activeInHierarchy).ToArray();
            Assert.True(cells[0].correctImageObj.activeSelf);
            // The catalogue's first cell is marked right and the second wrong for the two
            // listening choices.
            Assert.True(cells[1].wrongImageObj.activeSelf);
        }
    
        /// <summary>The simulation panel of ExamMain, shown by the top bar's simulation button, with its records.</summary>
        protected static SimulationAutoPanelCtrl OpenSimulation()
        {
            // The top bar's simulation button swaps the exam panel for the simulation panel; its
            // area dropdown is filled from the server.
            Get<TopPanleCtrl>().onSimulationClicked();
            var auto = Get<SimulationAutoPanelCtrl>();
            Assert.True(Until(() => auto.selectorCtrl.examAreaDropdown.options.Count > 0));
            return auto;
        }

        [Fact]
        public void ASimulationPaperIsGeneratedStartedAndStartedAgainFromItsRecord()
        {
            OpenExamMain();
            var auto = OpenSimulation();
            Assert.False(Get<ExampanelCtrl>().gameObject.activeSelf);
            // Start stays disabled until a paper has been generated.
            Assert.False(auto.startButton.interactable);
            auto.CreateExamPaper();
            Assert.True(Until(() => auto.startButton.interactable));
            Assert.Equal("2021年北京笔试模拟卷", auto.recordCtrl.GetSelectedItem().GetRecordData().paper_name);
            // The generated paper is stored in the account's simulation records.
            Assert.Contains("moni-2021-beijing-sim1-written", File.ReadAllText(Account("exam/simulation.json")));
            auto.OnStartExamButtonClicked();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "ExamReady"));
            Assert.Equal("moni-2021-beijing-sim1-written", ExamNormalManager.Get.GetExamNormalData().paper_id);

            // The generated paper is in the record list, not yet taken; starting it from there fetches it again.
            SceneManager.LoadScene("ExamMain");
            Assert.True(Until(() => Get<ExampanelCtrl>() is ExampanelCtrl p && p.gameObject.activeSelf));
            auto = OpenSimulation();
            // The record list loads from the server, so its one row is awaited.
            Assert.True(Until(() => auto.recordCtrl.records.Count == 1));
            var record = auto.recordCtrl.records[0];
            Assert.Equal("2021年北京笔试模拟卷（模拟1）", record.examIDText.text);
            // A generated paper that was never taken shows "未开始" as its first start time.
            Assert.Equal("未开始", record.firstBeginTimeText.text);
            record.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
            auto.OnStartExamButtonClicked();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "ExamReady"));
            // Starting from a record fetches the paper again through the history request.
            Assert.Contains("POST /GetHistorySimulationPaperURL {account=student1, paper_id=moni-2021-beijing-sim1-written}", ServerLog.ToString());
        }
    
        /// <summary>On the open exam panel: takes the paper of a type and area with the given answers, submits it and goes back.</summary>
        protected static void TakeAndSubmit(int type, int area, System.Action<ExamNormalCtrl> answer)
        {
            // Needs the exam panel open; it returns only when the panel is back with its options
            // loaded, so calls can follow one another.
            var panel = Get<ExampanelCtrl>();
            panel.selectPaperCtrl.examTypeDropdown.value = type;
            panel.selectPaperCtrl.examAreaDropdown.value = area;
            var exam = StartExam(panel);
            answer(exam);
            exam.OnSubmitButtonClicked();
            Assert.True(Until(() => exam.uploadDataCtrl.uploadSuccessObj.activeSelf));
            exam.OnBackButtonClicked();
            Assert.True(Until(() => Get<ExampanelCtrl>() is ExampanelCtrl p && p.gameObject.activeSelf && p.selectPaperCtrl.examAreaDropdown.options.Count > 0));
        }

        [Fact]
        public void TheRecordReportComparesTheFirstAndLatestAttemptsSortsAndOpensATestedPaperInReview()
        {
            OpenExamMain();
            // Two Shanghai written attempts with different answers, then a listening attempt left
            // unanswered.
            TakeAndSubmit(0, 1, exam => { Choose(0, "A"); Choose(1, "A"); });
            TakeAndSubmit(0, 1, exam => { Choose(0, "A"); Choose(1, "C"); });
            TakeAndSubmit(1, 0, exam => { });
            // The paper choice shows the latest score beside its area.
            Get<ExampanelCtrl>().selectPaperCtrl.examTypeDropdown.value = 0;
            // The area option shows the latest score for that paper: 2, the score of the second
            // attempt.
            Assert.Equal("上海    <color=green>2分</color>", Get<ExampanelCtrl>().selectPaperCtrl.examAreaDropdown.options[1].text);

            Get<ExampanelCtrl>().OnScoreReportButtonClicked();
            var report = Get<GradeRecordPanelCtrl>();
            Assert.True(Until(() => report.recordCtrl.records.Count == 2));
            var rows = report.recordCtrl.records;
            var shanghai = rows.First(r => r.GetRecordData().paper_id == "moni-2021-shanghai-written");
            Assert.Equal("2021年上海笔试模拟卷", shanghai.examIDText.text);
            // The first attempt scored 1 of 2 and is shown in red; the latest scored 2 of 2 and is
            // shown in green.
            Assert.Equal("<color=red>1</color>/2", shanghai.firstScoreText.text);
            Assert.Equal("<color=green>2</color>/2", shanghai.nowScoreText.text);
            Assert.Equal("listen", rows.First(r => r != shanghai).typeText.text);

            // Each column sorts, one way and then the other.
            // (The list opens sorted by paper, which leaves the next sort descending.)
            report.recordCtrl.Sort(1);
            Assert.Equal(new[] { "written", "listen" }, report.recordCtrl.records.Select(r => r.typeText.text));
            report.recordCtrl.Sort(1);
            Assert.Equal(new[] { "listen", "written" }, report.recordCtrl.records.Select(r => r.typeText.text));
            report.recordCtrl.Sort(4);
            Assert.Equal(new[] { "written", "listen" }, report.recordCtrl.records.Select(r => r.typeText.text));
            // The sorted column's button shows its arrow image.
            Assert.True(report.recordCtrl.firstScoreButton.transform.Find("Image").gameObject.activeSelf);

            // Look stays disabled until a row is ticked.
            Assert.False(report.lookButton.interactable);
            shanghai.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
            Assert.True(report.lookButton.interactable);
            report.OnLookButtonClicked();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "ExamScene" && ExamNormalCtrl.Instance != null));
            Assert.True(ExamManagerBase.Instance.isLookAnswer);
            Assert.Equal("总分: 2", CatalogueCtrl.Instance.scoreText.text);
            var chosen = Items<ExamSelectTextOptionCtrl>().Where(o => o.GetComponent<UnityEngine.UI.Toggle>().isOn).Select(o => o.name);
            // Review shows the answers of the latest attempt, A and C, none of them changeable.
            Assert.Equal(new[] { "A", "C" }, chosen);
            Assert.All(Items<UnityEngine.UI.Toggle>(), t => Assert.False(t.interactable));
        }
    
        /// <summary>
        /// The progress bar's share is the fill amount of its ScheduleImage child, from 0 to 1.
        /// </summary>
        static float Fill(Transform bar) => bar.Find("ScheduleImage").GetComponent<UnityEngine.UI.Image>().fillAmount;

        [Fact]
        public void ThePracticeDegreeShowsTheScoreRateOfEachQuestionTypeFromTheKeptAnswers()
        {
            OpenExamMain();
            var degree = Get<PracticeDegreeCtrl>();
            // An openNum of 0 is taken as the panel having finished loading.
            Assert.True(Until(() => degree.openNum == 0));
            Assert.Equal(0, Fill(degree.selectType));
            // A,A on the Shanghai paper scores 1 of 2, so the choice rate comes to 0.5; the
            // listening A counts as all right.
            TakeAndSubmit(0, 1, exam => { Choose(0, "A"); Choose(1, "A"); });
            TakeAndSubmit(1, 0, exam => Choose(0, "A"));

            degree = Get<PracticeDegreeCtrl>();
            Assert.True(Until(() => Fill(degree.listeningType) > 0));
            Assert.Equal(1f, Fill(degree.listeningType));
            Assert.False(degree.listeningType.Find("Image").gameObject.activeSelf);
            // Compared to three decimal places, since the fill is a float.
            Assert.Equal(0.5f, Fill(degree.selectType), 3);
            Assert.Equal(0, Fill(degree.spokenType));
            // The listening kinds open first: its choices all right, no judging yet.
            var kinds = degree.types[0].GetComponent<TypeCtrl>().types;
            Assert.Equal(1f, Fill(kinds[0].transform));
            Assert.Equal(0, Fill(kinds[1].transform));
            // Switches to the second question-type group, hiding the listening group.
            degree.onTypeButtonClicked(1);
            Assert.False(degree.types[0].activeSelf);
            Assert.Equal(0.5f, Fill(degree.types[1].GetComponent<TypeCtrl>().types[0].transform), 3);
        }
    
        [Fact]
        public void ThePreDownloadSavesTheSimilarityListAndTheUnfinishedPracticePapersThenShowsTheExamPanel()
        {
            var panel = OpenExamMain();
            var loading = Get<LoadingPanel>();
            Assert.False(loading.gameObject.activeSelf);
            Assert.Equal(1f, loading.slider.value);
            Assert.Equal("100%", loading.text.text);
            Assert.True(File.Exists(Path.Combine(Constants.ExamPaperSimilarityDataJsonPath, "similarity.json")));
            // The pre-download asks the server six times whether a practice paper exists.
            Assert.Equal(6, ServerLog.ToString().Split('\n').Count(l => l.StartsWith("POST /GetIsExistsExercisePaperURL")));
            var papers = Path.Combine(Application.streamingAssetsPath, "student1", "Paper", "ExerciseData");
            // Before any practice there is no local folder of practice papers.
            Assert.False(Directory.Exists(papers));

            // A practice paper begun is kept by the server and saved here by the next pre-download.
            panel.OnExerciseButtonClicked();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "ExamReady"));
            SceneManager.LoadScene("ExamMain");
            Assert.True(Until(() => Get<ExampanelCtrl>() is ExampanelCtrl p && p.gameObject.activeSelf));
            // After one practice paper is begun, the next pre-download saves exactly that paper
            // locally.
            Assert.Equal(new[] { "written_1.json" }, Directory.GetFiles(papers).Select(Path.GetFileName));
            Assert.Contains("POST /GetIsExistsExercisePaperURL {account=student1, paper_type=spoken, pattern=0}", ServerLog.ToString());
        }
    
        [Fact]
        public void LeavingAPracticePaperKeepsItsAnswersAndResumingRestoresThem()
        {
            var panel = OpenExamMain();
            panel.selectPaperCtrl.examAreaDropdown.value = 1;
            panel.OnExerciseButtonClicked();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "ExamScene" && ExamNormalCtrl.Instance != null));
            var exam = ExamNormalCtrl.Instance;
            Choose(0, "A");
            exam.OnBackButtonClicked();
            // Leaving a practice paper saves it and shows a message starting with "保存成功".
            Assert.True(Until(() => exam.tipCtrl.contentText.text.StartsWith("保存成功")));
            var kept = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Account("exam/exercise/written_1.json")));
            // The tick is kept as the first entry of the first item's user_answer.
            Assert.Equal("A", (string)kept["topics"][0]["title_list"][0]["problem_list"][0]["user_answer"][0]);
            Assert.True(File.Exists(Path.Combine(Application.streamingAssetsPath, "student1", "Paper", "ExerciseData", "written_1.json")));
            exam.tipCtrl.okButton.onClick.Invoke();
            Assert.True(Until(() => Get<ExampanelCtrl>() is ExampanelCtrl p && p.gameObject.activeSelf && p.selectPaperCtrl.examAreaDropdown.options.Count > 0));

            Get<ExampanelCtrl>().OnExerciseButtonClicked();
            // Continue resumes the unfinished paper through the device check.
            Get<ExampanelCtrl>().tipCtrl.continueButton.onClick.Invoke();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "ExamReady"));
            RunFrames(() => false, 0.1f);
            Get<ExamReadyDebugCtrl>().OnOkButtonClicked();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "ExamScene" && ExamNormalCtrl.Instance != null));
            // Lets the restored answers reach the view before the ticks are read.
            RunFrames(() => false, 0.1f);
            var chosen = Items<ExamSelectTextOptionCtrl>().Where(o => o.GetComponent<UnityEngine.UI.Toggle>().isOn).Select(o => o.name);
            Assert.Equal(new[] { "A" }, chosen);
        }
    }
}
