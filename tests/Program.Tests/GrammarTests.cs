using System;
using System.IO;
using System.Linq;
using Assets.TreeView.Script;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>The grammar course: its page and map, the grammar lesson, the exercise, the explain lesson and quiz.</summary>
    public class GrammarTests : StartScene, IDisposable
    {
        /// <summary>
        /// The flags the grammar scenes leave for the way back, the open unit and the speech checks passed, which the
        /// next test must not see.
        /// </summary>
        void IDisposable.Dispose()
        {
            Director.inGrammar = false;
            Director.inGame = false;
            Director.inExaminationMistakes = false;
            Director.isTask = false;
            Data.cardObj = null;
            Data.courseObj = null;
            Data.bookWordData = null;
            Data.currentUnit = -1;
            Environment.SetEnvironmentVariable("UNITY_MICROPHONE", null);
            // The speech checks as a new process finds them: no count, no authorization.
            Singleton<SingsoundEngineManager>.Instance.EngineCount = 0;
            Singleton<SingsoundEngineManager>.Instance.WarrantId = null;
            typeof(SingsoundEngineManager).GetField("expire_at", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(Singleton<SingsoundEngineManager>.Instance, null);
            Dispose();
        }

        string Dialog => CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TextMeshProUGUI>().text;

        void Yes() => CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/YesButton").GetComponent<Button>().onClick.Invoke();

        string Kept(string name) => File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", name));

        static T Shown<T>(string name) where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>(true).Single(c => c.gameObject.name == name && c.gameObject.activeInHierarchy);

        /// <summary>Behind the card check, the main menu's grammar button opens the grammar page of the primary band.</summary>
        GrammarPanel OpenGrammarPage()
        {
            StartBehindTheCardCheck();
            AppMain.Get.onGrammarButtonClicked();
            var page = Get<GrammarPanel>();
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("POST /GetGrammarExamIDUrl") && page.grammarExamData != null, 5));
            RunFrames(() => false, 0.1f);
            return page;
        }

        /// <summary>From the grammar page, a point's package is downloaded and the point opens its lesson.</summary>
        Grammar OpenLesson(GrammarPanel page, string point)
        {
            var item = UnityEngine.Object.FindObjectsOfType<Sub2Item>(true).First(i => i.tagName == point && i.gameObject.activeSelf);
            item.onButtonClicked();
            if (CoreEngine.Get.confirmDialog != null && CoreEngine.Get.confirmDialog.activeSelf)
            {
                Yes();
                var package = item.grammarName.Substring(0, Data.gradeType == Constants.GradeType.Primary ? 5 : 4).ToLower() + ".ab";
                Assert.True(RunFrames(() => ServerLog.ToString().Contains("GET /DownloadURL/" + package + " -> 200"), 5));
                RunFrames(() => false, 0.5f);
                item.onButtonClicked();
            }
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "Grammar", 2));
            RunFrames(() => false, 0.2f);
            return Get<Grammar>();
        }

        [Fact]
        public void TheGrammarPageFollowsTheGradeBandItsListsMapAndScores()
        {
            // Kept scores of both bands; the junior band (chosen by the books page's tab) reads its own (mold 2).
            Directory.CreateDirectory(Path.Combine(DataFolder, "accounts", "student1"));
            File.WriteAllText(Path.Combine(DataFolder, "accounts", "student1", "grammar_exams.json"),
                "[{\"points\":\"PGM01-01-01\",\"score\":\"85\",\"mold\":\"1\"},{\"points\":\"GM01-01-01\",\"score\":\"95\",\"mold\":\"2\"}]");
            StartBehindTheCardCheck();
            Data.gradeType = Constants.GradeType.JuniorHigh;
            AppMain.Get.onGrammarButtonClicked();
            var page = Get<GrammarPanel>();
            Assert.True(RunFrames(() => page.grammarExamData != null, 5));
            RunFrames(() => false, 0.1f);
            Assert.Contains("POST /GetGrammarExamIDUrl {account=student1, mold=2}", ServerLog.ToString());
            Assert.Equal(new[] { "时态" }, page.treeView.treeViewItems.Values.Where(i => i.gameObject.activeSelf).Select(i => i.Data.Name));
            Assert.True(page.mapImage.gameObject.activeSelf);
            Assert.False(page.primaryMapImage.gameObject.activeSelf);
            Assert.Equal("A", page.mapImage.transform.Find("01-01-01").GetComponent<MapButton>().scoreText.text);
            Assert.Equal("A", page.mapImage.transform.Find("01").GetComponent<MapButton>().scoreText.text);
            var point = UnityEngine.Object.FindObjectsOfType<Sub2Item>(true).Single(i => i.gameObject.activeSelf && i.transform.parent == page.mapListPane);
            Assert.Equal(("GM01-01-01", "A"), (point.grammarName, point.scoreText.text));

            // The band switched (as the books page's tab does) to primary and back: each map is scored when shown.
            foreach (var (band, map, score) in new[] { (Constants.GradeType.Primary, page.primaryMapImage, "B"), (Constants.GradeType.JuniorHigh, page.mapImage, "A") })
            {
                page.onBaceButtonClicked();
                Data.gradeType = band;
                page.grammarExamData = null;
                AppMain.Get.onGrammarButtonClicked();
                Assert.True(RunFrames(() => page.grammarExamData != null, 5));
                RunFrames(() => false, 0.1f);
                Assert.True(map.gameObject.activeSelf);
                Assert.Equal(score, map.transform.Find("01-01-01").GetComponent<MapButton>().scoreText.text);
            }
        }

        [Fact]
        public void TheLessonPlaysItsVideoAndGradesEachPageThenGoesToTheExercise()
        {
            var grammar = OpenLesson(OpenGrammarPage(), "一般现在时的构成");
            var bar = (GameTopBarCtrl)Field(grammar, "gameTopBar");
            Assert.Equal("一般现在时的构成", bar.titleText.text);

            // Page 1, the video: like it; seek to the middle; at its end its watch time is posted and page 2 comes.
            Assert.True(grammar.videoTimeTest.isPlaying);
            Assert.True(RunFrames(() => bar.praiseImage.activeSelf, 2));
            Assert.False(bar.isPraiseImage.activeSelf);
            bar.praiseImage.GetComponent<Button>().onClick.Invoke();
            Assert.True(RunFrames(() => bar.isPraiseImage.activeSelf, 2));
            Assert.Contains("\"PGM01-01-01_Wang\": \"up\"", Kept("grammar_video_votes.json"));
            var slider = grammar.videoTimeTest.videoTimeSlider;
            slider.value = 0.5f;
            slider.GetComponent<VideoSlider>().OnPointerDown(null);
            Assert.False(grammar.videoTimeTest.isPlaying);
            Assert.Equal(5, grammar.videoTimeTest.GetComponent<UnityEngine.Video.VideoPlayer>().time, 2);
            slider.GetComponent<VideoSlider>().OnPointerUp(null);
            Assert.True(grammar.videoTimeTest.isPlaying);
            Assert.True(RunFrames(() => grammar.explainItem.page == "2", 6));
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("POST /SaveGrammarVideoTimeUrl"), 2));
            Assert.Contains("\"vid\": \"PGM01-01-01_1\"", Kept("grammar_video_times.json"));

            // Page 2, a choice: a wrong option shows the analysis and next buttons; the right one goes on.
            var topic = grammar.topicPanel;
            Assert.True(topic.gameObject.activeSelf);
            string Letter(string option) => "ABCD"[grammar.explainChoose.options.FindIndex(o => o.option == option)].ToString();
            topic.onOptionClicked(Letter("go"));
            Assert.True(grammar.analysisButton.activeSelf && grammar.nextGrammarButton.activeSelf);
            grammar.onAnalysisButtonButtonCilcked();
            Assert.Equal("主语是第三人称单数，动词加 -s。", grammar.analysisPanel.GetComponentInChildren<TextMeshProUGUI>().text);
            grammar.onAnalysisQuitButtonButtonCilcked();
            topic.onOptionClicked(Letter("goes"));
            Assert.Equal("3", grammar.explainItem.page);

            // Page 3, a blank: a wrong word is marked, the right one goes on.
            Assert.True(grammar.fillingPanel.gameObject.activeSelf && grammar.okButton.activeSelf);
            RunFrames(() => false, 0.1f);
            var blank = grammar.fillingPanel.GetComponentsInChildren<TMP_InputField>().Single();
            blank.text = "like";
            grammar.onExplainOkButtonCilcked();
            Assert.Equal("3", grammar.explainItem.page);
            Assert.True(grammar.nextGrammarButton.activeSelf);
            blank.text = "likes";
            grammar.onExplainOkButtonCilcked();
            Assert.Equal("4", grammar.explainItem.page);

            // Page 4, a correction: the sentence unchanged is wrong; "go" replaced by "goes" is right.
            var alter = grammar.alterPanel;
            Assert.True(alter.gameObject.activeSelf);
            grammar.onExplainOkButtonCilcked();
            Assert.Equal("4", grammar.explainItem.page);
            grammar.onTextClicked("1", "go", Vector3.zero);
            Assert.True(alter.buttonImage.activeSelf);
            alter.onButtonClicked(0);
            alter.inputField.text = "goes";
            alter.onOkButtonClicked();
            Assert.Contains("<link=\"1\">goes</link>", alter.titltText.text);
            grammar.onExplainOkButtonCilcked();
            Assert.Equal("5", grammar.explainItem.page);

            // Page 5, spoken. Its record button meets the speech-evaluation count, which this account lacks: that check
            // stays in force. Behind the speech checks, the microphone's take is scored by the speech cloud: a silent take
            // asks for another; a spoken one above the page's bar (60) ends the lesson, which takes the point's questions
            // to the exercise.
            var sf = grammar.sfPanel;
            Assert.True(sf.gameObject.activeSelf);
            Assert.Equal("Read it aloud:", sf.topicText.text);
            RunFrames(() => false, 0.1f);
            sf.recordButton.GetComponent<Button>().onClick.Invoke();
            Assert.Equal("账号的口语评测次数已用完", Dialog);
            Yes();
            sf.stopButton.GetComponent<Button>().onClick.Invoke();
            BehindTheSpeechCountAndAuthorization();
            Microphone(0);
            RunFrames(() => false, 0.1f);
            sf.recordButton.GetComponent<Button>().onClick.Invoke();
            Assert.True(RunFrames(() => sf.titText.text == "Try again", 5));
            Microphone(2);
            RunFrames(() => false, 0.1f);
            sf.recordButton.GetComponent<Button>().onClick.Invoke();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "Exercise_Grammar", 8));
            Assert.Contains("POST /GetGrammarChoiseProblemUrl {gmPointsName=一般现在时的构成, grade=0}", ServerLog.ToString());
            Assert.Equal(new[] { "PG1", "PG2" }, ExplainManager.grammar_ChoiseProblemDataList.Select(q => q.ID));
        }

        /// <summary>What the microphone hears from now on: speech (a tone) for that many seconds, then silence.</summary>
        void Microphone(float seconds)
        {
            var clip = AudioClip.Create("voice", (int)(16000 * seconds), 1, 16000, false);
            clip.SetData(Enumerable.Range(0, (int)(16000 * seconds)).Select(i => 0.5f * Mathf.Sin(2 * Mathf.PI * 220 * i / 16000f)).ToArray(), 0);
            var file = Path.Combine(RunFolder, "voice" + Guid.NewGuid().ToString("N") + ".wav");
            File.WriteAllBytes(file, WavUtility.FromAudioClip(clip));
            Environment.SetEnvironmentVariable("UNITY_MICROPHONE", file);
        }

        [Fact]
        public void TheJuniorLessonsSpokenChoiceIsScoredFromTheMicrophoneAndGoesOnByTheSentenceSaid()
        {
            // The junior band's grammar page (the books page's junior tab chooses the band); its point's package is
            // downloaded and its lesson opens on its video.
            StartBehindTheCardCheck();
            Data.gradeType = Constants.GradeType.JuniorHigh;
            AppMain.Get.onGrammarButtonClicked();
            var page = Get<GrammarPanel>();
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("POST /GetGrammarExamIDUrl {account=student1, mold=2}"), 5));
            RunFrames(() => false, 0.2f);
            var grammar = OpenLesson(page, "现在完成时的构成");
            Assert.Equal("GM01-01-01_1", grammar.videoTimeTest.GetComponent<UnityEngine.Video.VideoPlayer>().clip.name);
            Assert.True(RunFrames(() => grammar.explainItem.page == "2", 8));

            // The spoken choice: its record button meets the speech-evaluation count, which this account lacks.
            var sf = grammar.sfPanel;
            Assert.Equal("Say the sentence in the present perfect:", sf.topicText.text);
            RunFrames(() => false, 0.1f);
            sf.recordButton.GetComponent<Button>().onClick.Invoke();
            Assert.Equal("账号的口语评测次数已用完", Dialog);
            Yes();
            sf.stopButton.GetComponent<Button>().onClick.Invoke();
            Assert.True(RunFrames(() => sf.recordButton.activeSelf, 2));

            // Behind the speech checks, the microphone's take is scored by the speech cloud, which takes the sentence
            // said for the one of the page's sentences its length fits: a second of speech is "I finish it.", whose
            // page is the video again.
            BehindTheSpeechCountAndAuthorization();
            Microphone(1);
            sf.recordButton.GetComponent<Button>().onClick.Invoke();
            Assert.True(sf.stopButton.activeSelf);
            Assert.True(RunFrames(() => grammar.explainItem.page == "1", 8));
            Assert.Equal("I finish it.", Chivox.SentRec);
            Assert.True(RunFrames(() => grammar.explainItem.page == "2", 8));

            // Three seconds of speech are "I have already finished my homework.": the lesson ends, and the point's
            // junior questions go to the exercise.
            Microphone(3);
            RunFrames(() => false, 0.1f);
            sf.recordButton.GetComponent<Button>().onClick.Invoke();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "Exercise_Grammar", 8));
            Assert.Equal("I have already finished my homework.", Chivox.SentRec);
            Assert.Contains("POST /GetGrammarChoiseProblemUrl {gmPointsName=现在完成时的构成, grade=1}", ServerLog.ToString());
            Assert.Equal(new[] { "GM1", "GM2" }, ExplainManager.grammar_ChoiseProblemDataList.Select(q => q.ID));
        }

        [Fact]
        public void TheGrammarPageShowsTheTreeTheMapAndTheScoresAndAPointOpensItsLessonAfterItsDownload()
        {
            // A score the server kept from an earlier exercise of one point.
            Directory.CreateDirectory(Path.Combine(DataFolder, "accounts", "student1"));
            File.WriteAllText(Path.Combine(DataFolder, "accounts", "student1", "grammar_exams.json"),
                "[{\"points\":\"PGM01-01-01\",\"score\":\"85\",\"mold\":\"1\"}]");
            var page = OpenGrammarPage();

            // The tree shows its parts; the list holds the points; the map's badges show the kept score and its roll-ups.
            var roots = page.treeView.treeViewItems.Values.Where(i => i.gameObject.activeSelf).Select(i => i.Data.Name).ToList();
            Assert.Equal(new[] { "动词时态", "名词" }, roots);
            var items = UnityEngine.Object.FindObjectsOfType<Sub2Item>(true).Where(i => i.transform.parent == page.mapListPane && i.gameObject.activeSelf).ToList();
            Assert.Equal(4, items.Count);
            var scored = items.Single(i => i.grammarName == "PGM01-01-01");
            Assert.Equal("B", scored.scoreText.text);
            // The list is sorted by score: points without one first.
            Assert.Equal(items.Max(i => i.transform.GetSiblingIndex()), scored.transform.GetSiblingIndex());
            var map = page.primaryMapImage.transform;
            Assert.True(page.primaryMapImage.gameObject.activeSelf);
            Assert.Equal("B", map.Find("01-01-01").GetComponent<MapButton>().scoreText.text);
            Assert.Equal("?", map.Find("01-01").GetComponent<MapButton>().scoreText.text);

            // Search: the tree gives way to the points that hold the text.
            page.inputField.text = "复数";
            Assert.False(page.treeView.gameObject.activeSelf);
            Assert.Equal(new[] { "名词复数" }, items.Where(i => i.gameObject.activeSelf).Select(i => i.tagName));
            page.inputField.text = "";
            Assert.True(page.treeView.gameObject.activeSelf);

            // Zoom and reset.
            var mapPanel = Get<MapPanel>();
            mapPanel.onMagnifyButtonClicked();
            Assert.Equal(1.2f, map.localScale.x, 3);
            page.primaryMapImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(40, 20);
            mapPanel.onResetButtonClicked();
            Assert.Equal(Vector2.zero, page.primaryMapImage.GetComponent<RectTransform>().anchoredPosition);

            // A part of the map opens its overlay with its topics and points.
            map.Find("01").GetComponent<MapButton>().OnPointerClick(null);
            Assert.True(page.allMapPanel.gameObject.activeSelf);
            Assert.Equal("动词时态", page.allMapPanel.nameText.text);

            // The point's package is not here yet: the download is offered, and after it the point opens its lesson.
            var point = items.Single(i => i.tagName == "一般现在时的构成");
            point.onButtonClicked();
            Assert.Equal("请先下载教程内容", Dialog);
            Yes();
            var package = Path.Combine(Application.persistentDataPath, "AI", "pgm01.ab");
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("GET /DownloadURL/pgm01.ab -> 200") && new FileInfo(package).Exists && new FileInfo(package).Length > 0, 5));
            RunFrames(() => false, 0.5f);
            Assert.Equal("1", Data.FindVersion("pgm01").version);
            point.onButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "Grammar", 2));
            Assert.Equal("一般现在时的构成", ExplainManager.grammarTag);
            Assert.Equal("PGM01-01-01", ExplainManager.grammarName);
        }
        [Fact]
        public void ATranslationPageTakesEachBlankAndAReadAloudPageColoursTheWordsBeforeGoingOn()
        {
            var grammar = OpenLesson(OpenGrammarPage(), "一般现在时的用法");
            // A translation: the Chinese line above the English one, a blank per answer.
            Assert.Equal("他每天都读书。\nHe ___ books every ___.", grammar.fillingPanel.titltText.text);
            RunFrames(() => false, 0.1f);
            var blanks = grammar.fillingPanel.GetComponentsInChildren<TMP_InputField>();
            Assert.Equal(2, blanks.Length);
            blanks[0].text = "reads";
            grammar.onExplainOkButtonCilcked();
            Assert.Equal("1", grammar.explainItem.page);
            blanks[1].text = "day";
            grammar.onExplainOkButtonCilcked();

            // Read aloud: the score colours the words and the next button goes on by the score (above 60: the end).
            Assert.Equal("2", grammar.explainItem.page);
            RunFrames(() => false, 0.1f);
            BehindTheSpeechCountAndAuthorization();
            Microphone(2);
            grammar.sfPanel.recordButton.GetComponent<Button>().onClick.Invoke();
            Assert.True(RunFrames(() => grammar.sfPanel.nextButton.activeSelf, 8));
            Assert.Contains("<color", grammar.sfPanel.topicText.text);
            grammar.sfPanel.onNextButton();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "Exercise_Grammar", 3));
            Assert.Equal(new[] { "PG3" }, ExplainManager.grammar_ChoiseProblemDataList.Select(q => q.ID));
        }

        [Fact]
        public void TheExerciseTimesEachQuestionThenPostsItsScoreWhichTheGrammarPageShows()
        {
            // The lesson's exercise button: the point's questions (a choice and a blank) come from the server.
            OpenLesson(OpenGrammarPage(), "一般现在时的构成").onGrammatButtonClcked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "Exercise_Grammar", 3));
            RunFrames(() => false, 0.1f);
            var exercise = Get<Exercise_Grammar>();
            Assert.Equal("<color=#3BC621>1</color>/2", exercise.numText.text);
            Assert.Equal("They ___ football on Sundays.", exercise.exercisePanel.topicText.text);

            // The choice, answered right; the blank, answered wrong with Enter.
            var buttons = new[] { exercise.exercisePanel.A, exercise.exercisePanel.B, exercise.exercisePanel.C };
            buttons.Single(b => b.GetComponentInChildren<TextMeshProUGUI>().text == "play").onClick.Invoke();
            Assert.Equal("<color=#3BC621>2</color>/2", exercise.numText.text);
            Assert.True(exercise.fillingPanel.gameObject.activeSelf);
            RunFrames(() => false, 0.1f);
            exercise.fillingPanel.GetComponentsInChildren<TMP_InputField>().Single().text = "read";
            Input.Press(KeyCode.Return);
            Assert.True(RunFrames(() => exercise.scorePanel.gameObject.activeSelf, 1));

            // The score panel lists both questions, scores 50 and posts it as the point's exam and the task.
            var score = exercise.scorePanel;
            Assert.Equal("F", score.scoreText.text);
            var choiceRow = Shown<ScoreItem_Exercise>("ScoreItem(Clone)");
            Assert.Equal("<color=#28D648>1.They ___ football on Sundays.</color>", choiceRow.topText.text);
            var blankRow = Shown<ScoreItem_FiLLing>("ScoreItemFilling(Clone)");
            Assert.Equal("<color=#28D648>正确答案：reads</color>", blankRow.rightText.text);
            // The blank's "read", a part of "reads", is marked wrong.
            var blank = blankRow.A.transform.parent.Cast<Transform>().Single(t => t.gameObject.activeSelf && t.gameObject != blankRow.A);
            Assert.Equal(new Color(254 / 255f, 66 / 255f, 26 / 255f), blank.Find("BGImage").GetComponent<Image>().color);
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("POST /SaveGrammarExamUrl") && ServerLog.ToString().Contains("POST /SavePlanUrl"), 2));
            Assert.Contains("\"points\": \"PGM01-01-01\"", Kept("grammar_exams.json"));
            Assert.Contains("\"score\": \"50\"", Kept("grammar_exams.json"));

            // Back on the grammar page, the point's badge shows the kept score.
            score.onQuitButton();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "AppMain" && Get<GrammarPanel>() != null && Get<GrammarPanel>().gameObject.activeSelf, 3));
            var page = Get<GrammarPanel>();
            Assert.True(RunFrames(() => page.grammarExamData != null && page.grammarExamData.Count == 1, 3));
            RunFrames(() => false, 0.2f);
            Assert.Equal("F", UnityEngine.Object.FindObjectsOfType<Sub2Item>(true).Single(i => i.grammarName == "PGM01-01-01" && i.gameObject.activeSelf).scoreText.text);
        }
        /// <summary>
        /// Behind the card check, the course books page's grammar course (GER): its primary book's package downloaded from
        /// the course page, then its first unit's tiles on the unit page (the pre-test, the explain lesson, the quiz and
        /// the post-test).
        /// </summary>
        UnitItem[] OpenGrammarCourseUnit()
        {
            StartBehindTheCardCheck();
            Get<MainPanelCtrl>().OnCourseButtonClicked();
            RunFrames(() => false, 0.2f);
            var courseBooks = Get<CourseBooksPanel>();
            courseBooks.CoursesObj.transform.Find("GER").GetComponent<Button>().onClick.Invoke();
            courseBooks.onOkButtonClicked();
            var course = Get<CoursePanel>();
            Assert.Equal("小学", course.bookButton.transform.parent.Find("3").GetComponentInChildren<TextMeshProUGUI>().text);
            course.onOkButtonClicked();
            Assert.Equal("请先下载教程内容", Dialog);
            Yes();
            Assert.True(RunFrames(() => File.Exists(Path.Combine(Data.filePath, "school_ger_3.ab")) && course.downloadImage.endButton.activeSelf, 5));
            Get<BooksPanel>().onOKButtonCilcked();
            course.onOkButtonClicked();
            Assert.Equal(Constants.AppPage.Unit, PageManager.Get.CurrentPage);
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("POST /GetCourseScoreURL {account=student1, grade=SCHOOL_GER_3, mold=GER3Unit1}"), 2));
            RunFrames(() => false, 0.1f);
            var tiles = Get<UnitPanel>().unitItemList.Where(i => i.gameObject.activeSelf).ToArray();
            Assert.Equal(new[] { "课前测验", "互动视频", "题目练习", "课后测验" }, tiles.Select(t => t.nameText.text));
            return tiles;
        }

        [Fact]
        public void TheExplainLessonOfItsUnitTileBranchesGoesBackResumesAfterAQuitAndPostsTheScores()
        {
            var tiles = OpenGrammarCourseUnit();
            tiles[1].onButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "Explain", 2));
            RunFrames(() => false, 0.1f);
            var explain = Get<Explain>();
            Assert.Equal("Unit1_1", explain.videoTimeTest.GetComponent<UnityEngine.Video.VideoPlayer>().clip.name);

            // The first video ends on the question, whose options lead to other pages.
            Assert.True(RunFrames(() => explain.explainItem.page == "2", 6));
            Assert.True(explain.topicPanel.gameObject.activeSelf);
            Assert.Equal("This is ___ apple.", explain.topicPanel.topicOne.GetComponentInChildren<TextMeshProUGUI>().text);
            string Letter(string option) => "AB"[explain.explainChoose.options.FindIndex(o => o.option == option)].ToString();

            // Back: the last video again, then the question; "a" leads back to the video too.
            explain.onBackButtonClicked();
            Assert.Equal("1", explain.explainItem.page);
            Assert.False(explain.topicPanel.gameObject.activeSelf);
            Assert.True(RunFrames(() => explain.explainItem.page == "2", 6));
            explain.topicPanel.onOptionClicked(Letter("a"));
            Assert.Equal("1", explain.explainItem.page);
            Assert.True(RunFrames(() => explain.explainItem.page == "2", 6));

            // Quit on the question: the task and the course score (the page left, not ended) are posted, then the unit
            // page; its tile asks whether to go on, and goes on at the question.
            ((GameTopBarCtrl)Field(explain, "gameTopBar")).quitButton.onClick.Invoke();
            ((GameObject)Field(explain, "confirmDialog")).transform.Find("ConfirmDialog/YesButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "AppMain" && PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.Unit, 5));
            var log = ServerLog.ToString();
            Assert.True(log.IndexOf("POST /SavePlanUrl") < log.IndexOf("POST /UpdateVideoScoreURL"));
            Assert.Contains("mold=互动视频", log);
            Assert.Contains("score=0, schedule=2, rate=2, is_end=0", log);
            RunFrames(() => false, 0.5f);
            var units = Get<UnitPanel>();
            Tile(1).onButtonClicked();
            Assert.True(RunFrames(() => units.hintObj.activeSelf, 2));
            units.hintObj.transform.Find("YesButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "Explain", 2));
            RunFrames(() => false, 0.1f);
            explain = Get<Explain>();
            Assert.Equal("2", explain.explainItem.page);

            // "an" leads to the last video, whose end posts the course score (100, ended) and goes back.
            explain.topicPanel.onOptionClicked(Letter("an"));
            Assert.Equal("3", explain.explainItem.page);
            Assert.Equal("Unit1_2", explain.videoTimeTest.GetComponent<UnityEngine.Video.VideoPlayer>().clip.name);
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "AppMain", 8));
            var kept = Newtonsoft.Json.Linq.JArray.Parse(Kept("course_video_scores.json")).Last();
            Assert.Equal(("SCHOOL_GER_3", "GER3Unit1", "100", "1", "3"), ((string)kept["grade"], (string)kept["mold"], (string)kept["score"], (string)kept["is_end"], (string)kept["schedule"]));
            // The unit page's tile shows the score the server answers from what it kept.
            Assert.True(RunFrames(() => Tile(1)?.scoreText.text == "100", 3));
        }

        /// <summary>
        /// A course task added to the first day of the teacher's plan in this test's server data; the task page opens
        /// and the task answers the card check, which the shipped account does not pass.
        /// </summary>
        TaskItem PlanTaskRefusedWithoutItsCard(int id, string book, string grade, string unit, string mold, string uniqueID)
        {
            var planFile = Path.Combine(DataFolder, "plans", "student1.json");
            var plan = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(planFile));
            ((Newtonsoft.Json.Linq.JArray)plan["plan"][0]["list"]["plan"]).Add(new Newtonsoft.Json.Linq.JObject
            {
                ["id"] = id, ["tag"] = "课程", ["book_name"] = "语法", ["book_id"] = book, ["grade"] = grade, ["unit"] = unit,
                ["mold"] = mold, ["mold2"] = mold, ["dialogue_index"] = -1, ["uniqueID"] = uniqueID, ["estimated_time"] = 300,
            });
            File.WriteAllText(planFile, plan.ToString());
            Data.taskConfig = -1;
            Data.taskCourseList = null;
            Data.cardObj = null;
            Director.isTaskTag = false;
            StartBehindTheCardCheck();
            Get<MainPanelCtrl>().onTaskButtonClicked();
            var panel = Get<TaskPanel>();
            Assert.True(RunFrames(() => panel.dayItems != null && panel.dayItems.Count == 2, 5));
            RunFrames(() => false, 0.5f);
            var task = panel.dayItems[0].taskItems.Single(t => t.taskStructObj.uniqueID == uniqueID);
            task.onButtonClicked();
            Assert.Equal("此课程未开通，或课程卡已过期", Dialog);
            Yes();
            return task;
        }

        /// <summary>The score the task page shows for a task, once the page is back with the plan's tasks.</summary>
        string ShownScore(string uniqueID)
        {
            Assert.True(RunFrames(() => PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.Task, 5));
            var panel = Get<TaskPanel>();
            Assert.True(RunFrames(() => panel.dayItems != null && panel.dayItems.Count == 2 && panel.dayItems[0].taskItems.Count == 8, 5));
            RunFrames(() => false, 0.5f);
            return panel.dayItems[0].taskItems.Single(t => t.taskStructObj.uniqueID == uniqueID).scoreText.text;
        }

        [Fact]
        public void APlanTaskOfTheGrammarCourseStartsTheExplainLessonBehindItsCardAndShowsItsResult()
        {
            // The teacher's plan for the account holds, on its first day, the grammar course unit's explain lesson.
            var task = PlanTaskRefusedWithoutItsCard(18, "SCHOOL_GER_3", "3", "GER3Unit1", "互动视频", "d1-explain");

            // Behind the card check (the test opens the primary course card the shipped account lacks): the book's
            // package is downloaded, then the task opens the explain lesson at its first page.
            Data.CardDic[Constants.CardList[3]] = true;
            task.DownloadButton.onClick.Invoke();
            Assert.True(RunFrames(() => task.hintText.text == "已下载", 5));
            task.onButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "Explain", 3));
            RunFrames(() => false, 0.1f);
            var explain = Get<Explain>();
            Assert.Equal("1", explain.explainItem.page);
            Assert.True(RunFrames(() => explain.explainItem.page == "2", 6));
            explain.topicPanel.onOptionClicked("AB"[explain.explainChoose.options.FindIndex(o => o.option == "an")].ToString());
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "AppMain", 8));

            // The task's result is kept by its id and the task page shows it done.
            Assert.Contains("\"uniqueID\": \"d1-explain\"", Kept("planresults.json"));
            Assert.Equal("100", ShownScore("d1-explain"));
        }

        [Fact]
        public void APlanTaskOfTheJuniorGrammarCourseStartsItsQuizBehindItsCardAndPostsTheScore()
        {
            // The teacher's plan for the account holds, on its first day, the junior grammar book's unit quiz.
            var task = PlanTaskRefusedWithoutItsCard(19, "SCHOOL_GER_7", "7", "GER7Unit1", "题目练习", "d1-quiz");
            Assert.Equal("题目练习\nGER7Unit1", task.nameText.text);

            // Behind the card check (the test opens the junior course card the shipped account lacks): the book's
            // package is downloaded, then the task opens the unit's quiz of 20 questions (grade 7: the book's band).
            Data.CardDic[Constants.CardList[4]] = true;
            task.DownloadButton.onClick.Invoke();
            Assert.True(RunFrames(() => task.hintText.text == "已下载", 5));
            task.onButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "Exercise_Explain", 3));
            RunFrames(() => false, 0.1f);
            var quiz = Get<Exercise_Explain>();
            Assert.Equal(20, quiz.choiseProblemObjList.Count);
            Assert.StartsWith("I have lived here for ", quiz.choiseProblemObjList[0].question);
            Answer(quiz, "A");
            for (int i = 1; i < 21; i++) Answer(quiz, "B");

            // The score panel posts the task's result by its id and the unit's course score; the task page shows it.
            Assert.True(quiz.scorePanel.gameObject.activeSelf);
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("POST /UpdateTopicScoreURL"), 2));
            Assert.Contains("\"uniqueID\": \"d1-quiz\"", Kept("planresults.json"));
            var kept = Newtonsoft.Json.Linq.JArray.Parse(Kept("course_topic_scores.json")).Single();
            Assert.Equal(("SCHOOL_GER_7", "GER7Unit1", "95"), ((string)kept["grade"], (string)kept["mold"], (string)kept["score"]));
            quiz.scorePanel.onQuitButton();
            Assert.Equal("95", ShownScore("d1-quiz"));
        }

        /// <summary>A tile of the unit page as shown (none while the page is not).</summary>
        static UnitItem Tile(int index) =>
            Get<UnitPanel>() == null ? null : Get<UnitPanel>().unitItemList.Where(i => i.gameObject.activeSelf).ElementAtOrDefault(index);

        /// <summary>The unit's quiz tile (题目练习): the quiz of 20 questions.</summary>
        Exercise_Explain OpenQuiz()
        {
            OpenGrammarCourseUnit()[2].onButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "Exercise_Explain", 2));
            RunFrames(() => false, 0.1f);
            return Get<Exercise_Explain>();
        }

        static void Answer(Exercise_Explain quiz, string letter) =>
            ((Button)typeof(ExercisePanel_Explain).GetField(letter).GetValue(quiz.exercisePanel)).onClick.Invoke();

        [Fact]
        public void TheExplainQuizPutsAWrongAnswerBackAndPostsTheScoreAtItsEnd()
        {
            var quiz = OpenQuiz();
            Assert.Equal(20, quiz.choiseProblemObjList.Count);
            Assert.Equal("<color=#3BC621>1</color>/20", quiz.numText.text);

            // A wrong answer: the question comes again two places later; the rest are answered right ("B").
            var first = quiz.choiseProblemObjList[0];
            Answer(quiz, "A");
            Assert.Equal(21, quiz.choiseProblemObjList.Count);
            Assert.Same(first, quiz.choiseProblemObjList[2]);
            for (int i = 1; i < 21; i++) Answer(quiz, "B");

            // The score panel lists each question once (the first answer counts) and posts the task and the score.
            Assert.True(quiz.scorePanel.gameObject.activeSelf);
            Assert.Equal(20, quiz.scorePanel.exercise_ChoiseProblemObjList.Count);
            Assert.Equal(19, quiz.scorePanel.rightNum);
            Assert.Equal("A", quiz.scorePanel.scoreText.text);
            // The last question's clock stopped with its answer: past its twenty seconds the panel keeps one row a question.
            for (int i = 0; i < 21 * 60; i++) EngineLoop.Frame(1f / 60f);
            Assert.Equal(20, quiz.scorePanel.scoreItem.transform.parent.GetComponentsInChildren<ScoreItem_ChoiseProblem>().Length);
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("POST /UpdateTopicScoreURL"), 2));
            Assert.Contains("POST /SavePlanUrl", ServerLog.ToString());
            var kept = Newtonsoft.Json.Linq.JArray.Parse(Kept("course_topic_scores.json")).Single();
            Assert.Equal(("GER3Unit1", "95", "1", "100"), ((string)kept["mold"], (string)kept["score"], (string)kept["is_end"], (string)kept["rate"]));

            // Back on the unit page, the quiz's tile shows the kept score.
            quiz.scorePanel.onQuitButton();
            Assert.True(RunFrames(() => Tile(2)?.scoreText.text == "95", 5));
        }
        /// <summary>A node of the grammar tree clicked (it opens, and a part takes its points' questions to the exercise).</summary>
        Exercise_Grammar PracticeFromTheTree(GrammarPanel page, string node)
        {
            page.treeView.treeViewItems.Values.Single(i => i.Data.Name == node).ClickItem();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "Exercise_Grammar", 3));
            RunFrames(() => false, 0.1f);
            return Get<Exercise_Grammar>();
        }

        [Fact]
        public void TheExerciseGivesEachQuestionThirtySecondsItsBarTurningOrangeThenRedThenTakesTheAnswerAsItIs()
        {
            var exercise = PracticeFromTheTree(OpenGrammarPage(), "动词时态");
            Assert.Contains("POST /GetGrammarChoiseProblemUrl {gmPointsName=一般现在时的构成_一般现在时的用法_现在进行时, grade=0}", ServerLog.ToString());
            Assert.Equal("<color=#3BC621>1</color>/4", exercise.numText.text);
            var blue = new Color(0.1019608f, 0.5490196f, 0.9960784f);
            RunFrames(() => false, 10);
            Assert.Equal(blue, exercise.timeImage1.color);
            Assert.Equal(2f / 3, exercise.timeImage1.fillAmount, 1);
            RunFrames(() => false, 10);
            Assert.Equal(new Color(1f, 0.5764706f, 0.1490196f), exercise.timeImage1.color);
            RunFrames(() => false, 5);
            Assert.Equal(new Color(1f, 0.1490196f, 0.1490196f), exercise.timeImage2.color);
            // At 0 the question is taken unanswered and the next one gets its full 30 s.
            Assert.True(RunFrames(() => exercise.numText.text == "<color=#3BC621>2</color>/4", 5.5f));
            Assert.Equal("", exercise.choiseProblemObjList[0].firstAnswer);
            RunFrames(() => false, 0.05f);
            Assert.Equal(blue, exercise.timeImage1.color);
            Assert.True(exercise.fillingPanel.gameObject.activeSelf);
            // The blank, typed in but not sent, is sent as it is when its time is up.
            exercise.fillingPanel.GetComponentsInChildren<TMP_InputField>().Single().text = "reads";
            Assert.True(RunFrames(() => exercise.numText.text == "<color=#3BC621>3</color>/4", 31));
            Assert.Equal(100f, exercise.choiseProblemObjList[1].score);
            Assert.Equal("reads", exercise.choiseProblemObjList[1].selfAnswer);
            // The correction, then a choice again in its own panel.
            Assert.True(exercise.alterPanel.gameObject.activeSelf);
            Assert.True(RunFrames(() => exercise.numText.text == "<color=#3BC621>4</color>/4", 31));
            Assert.False(exercise.alterPanel.gameObject.activeSelf);
            Assert.True(exercise.exercisePanel.gameObject.activeSelf);
            Assert.Equal("Look! The boys ___ now.", exercise.exercisePanel.topicText.text);
        }

        [Fact]
        public void TheQuizGivesEachQuestionTwentySecondsAndAtZeroTakesItWrongAndPutsItBackOrAtTheEnd()
        {
            var quiz = OpenQuiz();
            var first = quiz.choiseProblemObjList[0];
            RunFrames(() => false, 13);
            Assert.Equal((Color)new Color32(255, 147, 38, 255), quiz.timeImage1.color);
            RunFrames(() => false, 3);
            Assert.Equal((Color)new Color32(255, 38, 38, 255), quiz.timeImage1.color);
            // At 0 the question is taken as unanswered: wrong, so it comes again two places later.
            Assert.True(RunFrames(() => quiz.choiseProblemObjList.Count == 21, 4.5f));
            Assert.Same(first, quiz.choiseProblemObjList[2]);
            RunFrames(() => false, 0.05f);
            Assert.Equal((Color)new Color32(26, 140, 254, 255), quiz.timeImage1.color);
            // Near the end there are fewer than two places left: a wrong answer goes to the end.
            for (int i = 1; i < 20; i++) Answer(quiz, "B");
            var last = quiz.choiseProblemObjList[20];
            Answer(quiz, "C");
            Assert.Equal(22, quiz.choiseProblemObjList.Count);
            Assert.Same(last, quiz.choiseProblemObjList[21]);
            Answer(quiz, "B");
            Assert.True(quiz.scorePanel.gameObject.activeSelf);
            Assert.Equal(19, quiz.scorePanel.rightNum);
        }

        [Fact]
        public void TheScorePanelPostsToTheExamOrToTheMistakesAndNothingForPracticeFromTheTree()
        {
            var page = OpenGrammarPage();
            // Practice of a tree part (all its points): the score is shown, not posted.
            var exercise = PracticeFromTheTree(page, "名词");
            Answer(exercise, "boxes");
            Assert.True(exercise.scorePanel.gameObject.activeSelf);
            Assert.Equal("A", exercise.scorePanel.scoreText.text);
            RunFrames(() => false, 1);
            Assert.DoesNotContain("POST /SaveGrammarExamUrl", ServerLog.ToString());
            Assert.DoesNotContain("POST /Set_Gm_Errors_ScoreUrl", ServerLog.ToString());

            // A review of grammar mistakes (the mistakes page redoes them through Director.InitGeammarExam): the score
            // goes to the mistakes, not to the exam.
            Director.inExaminationMistakes = true;
            ExplainManager.beginDate = DateTime.Now;
            bool got = false;
            CoreEngine.Get.StartCoroutine(WebTools.GetGrammarChoiseProblem("名词复数", 0, b => got = b));
            Assert.True(RunFrames(() => got, 2));
            Director.InitGeammarExam("名词复数");
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "Exercise_Grammar" && Get<Exercise_Grammar>() != exercise, 3));
            RunFrames(() => false, 0.1f);
            exercise = Get<Exercise_Grammar>();
            Answer(exercise, "boxs");
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("POST /Set_Gm_Errors_ScoreUrl"), 2));
            Assert.DoesNotContain("POST /SaveGrammarExamUrl", ServerLog.ToString());
            var kept = Newtonsoft.Json.Linq.JArray.Parse(Kept("grammar_mistakes_scores.json")).Single();
            Assert.Equal("0", (string)kept["score"]);
            Assert.Contains("\"tid\": \"PG5\"", (string)kept["details"]);
        }

        static void Answer(Exercise_Grammar exercise, string option) =>
            new[] { exercise.exercisePanel.A, exercise.exercisePanel.B, exercise.exercisePanel.C, exercise.exercisePanel.D }
                .Single(b => b.gameObject.activeInHierarchy && b.GetComponentInChildren<TextMeshProUGUI>().text == option).onClick.Invoke();
    }
}
