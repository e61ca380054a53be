using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>The dialogue games of unit 1 of SCHOOL_PEP_5 (the dialogue of Amy and Tom), begun behind the card check.</summary>
    public class DialogueTests : PracticeSession
    {
        [Fact]
        public void DialogueListeningAndWritingTypesEachLinesMissingWords()
        {
            OpenBook();
            var game = Play<DialogueListenWrite>("DialogueListenWrite", GameType.Listening, UnitType.DIALOGUELISTENING, dialogue: true);
            var bar = (GameTopBarCtrl)Field(game, "gameTopBar");
            Assert.Equal("1/4", bar.teText.text);
            Assert.Equal("PEP5U1DS01", AudioController.Instance.AudioSource.clip.name);
            Assert.Equal("Amy : ", game.sentenceItemList[0].sentenceText.text);
            int gold = Data.mastery.gold;

            foreach (var field in game.setInputFields.onInputFields) field.text = field.name;
            game.okButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal(100, game.element.listListeningScore[0]);
            Assert.Equal(gold + 5, Data.mastery.gold);
            Assert.Equal("Amy : Hello Tom, how are you?", game.sentenceItemList[0].sentenceText.text);

            // After the banner the next line is asked; a wrong word scores it 0 and the next button shows after a retry.
            Assert.True(RunFrames(() => game.inputNum == 1, 5));
            Assert.Equal("2/4", bar.teText.text);
            Assert.Equal("PEP5U1DS02", AudioController.Instance.AudioSource.clip.name);
            game.setInputFields.onInputFields[0].text = "nothing";
            game.onOkButtonClicked();
            Assert.Equal(0, game.element.listListeningScore[1]);
            Assert.Equal(gold + 5, Data.mastery.gold);
            Assert.Equal("Tom : I am fine, thank you.", game.sentenceItemList[1].sentenceText.text);
            foreach (var field in game.setInputFields.onInputFields) field.text = field.name;
            game.onOkButtonClicked();
            Assert.True(game.nextButton.activeSelf);
            Assert.Equal(0, game.element.listListeningScore[1]);
        }

        [Fact]
        public void DialogueDictationGivesThreeTriesALine()
        {
            OpenBook();
            Play<DialogueListenWrite>("DialogueListenWrite", GameType.Listening, UnitType.DIALOGUELISTENING, dialogue: true);
            // DIaWrite is in none of Director's lists: the player loads it by name in the dialogue's run.
            SceneManager.LoadScene("DIaWrite");
            Assert.True(RunFrames(() => Get<DIaWrite>() != null && Get<DIaWrite>().Te.text == "1/4", 3));
            var game = Get<DIaWrite>();
            Assert.Equal("Amy", game.HName.text);
            Assert.Equal("PEP5U1DS01", game.QueAudio.clip.name);

            // Right: only the letters count.
            game._Input.text = "hello Tom how are you";
            game.EndInput();
            Assert.Equal("1/4", game.Te.text);
            game._Input.text = "Hello Tom how are you";
            // The time evaluated is the answered line's: the time taken (less its clip) over its 17 letters.
            float taken = game.gameOKTime, clip = game.QueAudio.clip.length;
            var log = new StringWriter();
            Application.LogCallback keep = (text, stack, type) => log.WriteLine(text);
            Application.logMessageReceived += keep;
            game.EndInput();
            Application.logMessageReceived -= keep;
            Assert.Contains("[更新时间]" + (taken > clip ? (taken - clip) / 17 : taken / 17) + "  100", log.ToString());
            Assert.Equal(100, game.element.listListeningScore[0]);
            Assert.Equal("2/4", game.Te.text);
            Assert.Equal("Tom", game.HName.text);

            // Empty input is no try: the hint shows.
            game._Input.text = "";
            game.EndInput();
            Assert.True(game.Hint.activeSelf);

            // Wrong: the wrong words are marked and the line is shown; the third wrong try scores it 0 and moves on.
            game._Input.text = "I am good, thank you.";
            game.EndInput();
            Assert.Equal("I am <color=red>good,</color> thank you.", game._Input.text);
            Assert.Equal("I am fine, thank you.", game.RightAns.text);
            game._Input.text = "I am good";
            game.EndInput();
            Assert.Equal("2/4", game.Te.text);
            Assert.Equal(-1, game.element.listListeningScore[1]);
            game._Input.text = "I am good";
            game.EndInput();
            Assert.Equal(0, game.element.listListeningScore[1]);
            Assert.Equal("3/4", game.Te.text);
        }

        [Fact]
        public void DialogueReadingRebuildsAChunkOfLinesByTapping()
        {
            OpenBook();
            var game = Play<DialougeSort_Reading>("DialougeSort_Reading", GameType.Reading, UnitType.DIALOGUEREADING, dialogue: true);
            var bar = (GameTopBarCtrl)Field(game, "gameTopBar");
            Assert.Equal("1/1", bar.teText.text);
            var lines = (List<SentenceItem_Sort>)Field(game, "rightsentenceItemList");
            Assert.Equal(new[] { "Amy", "Tom", "Amy", "Tom" }, game.sentenceItemList.Select(i => i.nameText.text));
            SentenceItem_Sort Line(string text) => lines.First(l => l.sentence == text);
            void Tap(SentenceItem_Sort item) => item.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

            // Tapped lines fill the slots in order; a tapped slot gives its line back.
            Tap(Line("Hello Tom, how are you?"));
            Tap(Line("Let us go to school."));
            Assert.Equal("Let us go to school.", game.sentenceItemList[1].sentenceText.text);
            Assert.False(Line("Let us go to school.").isClick);
            Tap(game.sentenceItemList[1]);
            Assert.Equal(" ", game.sentenceItemList[1].sentenceText.text);
            Assert.True(Line("Let us go to school.").isClick);
            Tap(Line("I am fine, thank you."));
            // Two lines swapped: the chunk is wrong and all its lines score 0.
            Tap(Line("OK, let us go."));
            Tap(Line("Let us go to school."));
            int gold = Data.mastery.gold;
            game.onOkButtonClicked();
            Assert.Equal(new List<float> { 0, 0, 0, 0 }, game.element.listReadingScore);
            Assert.Equal(gold, Data.mastery.gold);

            // Played again, in the right order: every line scores 100 and 5 gold are given.
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "BasicEnding", 5));
            game = Play<DialougeSort_Reading>("DialougeSort_Reading", GameType.Reading, UnitType.DIALOGUEREADING, dialogue: true);
            lines = (List<SentenceItem_Sort>)Field(game, "rightsentenceItemList");
            foreach (var text in new[] { "Hello Tom, how are you?", "I am fine, thank you.", "Let us go to school.", "OK, let us go." }) Tap(Line(text));
            game.onOkButtonClicked();
            Assert.Equal(new List<float> { 100, 100, 100, 100 }, game.element.listReadingScore);
            Assert.Equal(gold + 5, Data.mastery.gold);
        }

        [Fact]
        public void DialogueSpeakingScoresTheLinesPickedAndReadAloud()
        {
            OpenBook();
            BehindTheSpeechCountAndAuthorization();
            var game = Play<DialogueGame>("Dialogue", GameType.Speaking, UnitType.DIALOGUESPEAKING, dialogue: true);
            var voice = CoreEngine.Get.voiceModule;
            var lines = game.dialogueCtrl.GetComponentsInChildren<DialogueContent>().ToList();
            Assert.Equal(4, lines.Count);
            Assert.Equal("Hello Tom, how are you?", lines[0].sentenceText.text);
            Assert.Equal("<color=#4A78FF>Amy</color>", lines[0].nameText.text);
            // The first line is picked and its model plays.
            Assert.Same(lines[0], game.DialogueContent);
            Assert.Equal("PEP5U1DS01", AudioController.Instance.AudioSource.clip.name);
            RunFrames(() => false, 1.5f);

            // Another line picked: its model plays; read aloud it scores 100 with green words and its stars.
            lines[1].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Same(lines[1], game.DialogueContent);
            Assert.Equal("PEP5U1DS02", AudioController.Instance.AudioSource.clip.name);
            RunFrames(() => false, 1.2f);
            Speak(20);
            Record(voice);
            Assert.Equal(100, game.element.listSpeakingScore[1]);
            Assert.Contains("<color=", lines[1].sentenceText.text);
            Assert.True(lines[1].scoreCtrl.gameObject.activeSelf);
            Assert.Equal(100, DialogueScoreCtrl.wordGrade[1]);
            voice.replayButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Same(lines[1].GetSelfAudioClip(), AudioController.Instance.AudioSource.clip);
            RunFrames(() => false, 2f);

            // A line read in silence scores 0.
            lines[2].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            RunFrames(() => false, 1f);
            Speak(0, 20);
            Record(voice);
            Assert.Equal(0, game.element.listSpeakingScore[2]);
            Assert.Equal(-1, game.element.listSpeakingScore[3]);

            // Pause stops time, continue starts it again; finish moves the run on.
            var control = Get<DialogueControl>();
            control.OnClickPauseBtn();
            Assert.True(control.pauseMenu.activeSelf);
            Assert.Equal(0, Time.timeScale);
            control.OnContinueBtn();
            Assert.Equal(1, Time.timeScale);
            Assert.False(control.pauseMenu.activeSelf);
            control.OnAchieveBtn();
            // The results: a row for each line, the line read aloud with its score.
            var rows = ResultRows(e => e.speakDialoguePane);
            Assert.Equal(4, rows.Length);
            Assert.Contains(rows, r => r.score == 100 && r.wordText.text.StartsWith("Tom : "));
        }

        [Fact]
        public void RoleSwapPlaysTheOthersLinesRecordsTheLearnersAndAveragesTheScores()
        {
            OpenBook();
            BehindTheSpeechCountAndAuthorization();
            // The learner's own lines show the portrait the login loads (the server's default for the shipped account).
            var game = Play<DialogueGame>("Dialogue", GameType.Speaking, UnitType.DIALOGUESPEAKING, dialogue: true);
            RunFrames(() => false, 1.5f);
            game.goButtonObj.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var roles = game.roleCtrl;
            Assert.True(roles.gameObject.activeSelf);
            Assert.False(game.practiceModuleObj.activeSelf);
            var items = roles.roleObjs.Select(o => o.GetComponent<SelectRole_RoleCtrl>()).ToList();
            Assert.Equal(new[] { "Amy", "Tom" }, items.Select(r => r.roleName.text));
            Assert.Equal("2/4", items[0].countText.text);
            // A role's preview lists its lines.
            items[0].transform.Find("ShowButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal(new[] { "Hello Tom, how are you?", "Let us go to school." }, roles.roleDialoguePanelCtrl.GetComponentsInChildren<SentenceItemCtrl>().Select(l => l.text.text));

            // Amy is the learner's: her lines are recorded (read aloud), Tom's play from the book package.
            Speak(20);
            items[0].transform.Find("SelectButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal("开始(已选中1/2)", roles.selectCountText.text);
            roles.OnOkButtonClicked();
            var module = game.interChangeModuleCtrl;
            Assert.True(module.gameObject.activeSelf);
            Assert.True(game.isInterChangeModule);
            Assert.True(RunFrames(() => game.element.listSpeakingScore[0] == 100, 15));
            Assert.True(RunFrames(() => game.element.listSpeakingScore[2] == 100, 30));
            Assert.Equal(-1, game.element.listSpeakingScore[1]);
            // After the last line, the roles come back, Amy's done.
            Assert.True(RunFrames(() => roles.gameObject.activeSelf, 15));
            Assert.Equal("<color=#F19320>已完成</color>", items[0].countText.text);

            // Tom's lines now, read in silence: the dialogue's score is the average of its lines, and the run moves on.
            Speak(0, 20);
            items[1].transform.Find("SelectButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            roles.OnOkButtonClicked();
            // The learner stops each recording with the stop button.
            var voice = CoreEngine.Get.voiceModule;
            Assert.True(RunFrames(() =>
            {
                if (voice.IsRecording && voice.recordTime > 0.5f) voice.stopButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                return SceneManager.GetActiveScene().name == "BasicEnding";
            }, 60));
            Assert.Equal(new List<float> { 100, 0, 100, 0 }, game.element.listSpeakingScore);
            Assert.Equal(50, game.element.speakingScore);
        }

        [Fact]
        public void ABbcDialogueEndsOnTheScorePageWhichPostsTheGoldAndScoresAndReportsEachLine()
        {
            StartBehindTheCardCheck();
            BehindTheSpeechCountAndAuthorization();
            // The BBC course's book, as the course page opens it (its package downloaded into the books folder).
            Data.LoadCourse("BBC");
            Data.courseObj.Versions("BBC").chosengrade = 1;
            Data.LoadBookData("BBC", "BBC", 1);
            Data.currentUnit = 0;
            Directory.CreateDirectory(Data.filePath);
            using (var http = new System.Net.Http.HttpClient())
                File.WriteAllBytes(Path.Combine(Data.filePath, "bbc_bbc_1.ab"), http.GetByteArrayAsync(System.Environment.GetEnvironmentVariable("PROGRAM_SERVER_URL") + "/DownloadURL/bbc_bbc_1.ab").Result);
            Data.gameScoreDataList = new List<GameScoreDataStruct> { new GameScoreDataStruct { gameName = "Dialogue", gameLevel = Data.gameLevel, gameMaxTime = 60, spendTime = 1, gameScore = 0 } };
            AssetbundleManager.LoadBookBundle("BBC_BBC_1");
            Director.gameType = GameType.Speaking;
            // The unit tile of a BBC dialogue.
            Data.InitTaskScoreData(1, UnitType.DIALOGUESPEAKING, 1);
            Director.StartBBCRun("BBC1U1D0001");
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "Dialogue" && Get<DialogueGame>() != null, 5));
            RunFrames(() => false, 0.5f);
            var game = Get<DialogueGame>();
            Assert.Equal("BBC1U1D0001", AudioController.Instance.AudioSource.clip.name);
            int gold = Data.mastery.gold;

            // Both roles the learner's: the first line read in silence, the second aloud.
            game.goButtonObj.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var voice = CoreEngine.Get.voiceModule;
            Speak(0, 20);
            game.roleCtrl.OnAllSelectButtonClicked();
            Assert.True(RunFrames(() =>
            {
                if (voice.IsRecording && voice.recordTime > 0.5f) voice.stopButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                return game.element.listSpeakingScore[0] == 0;
            }, 15));
            Speak(20);
            var page = game.interChangeModuleCtrl.scorePageCtrl;
            Assert.True(RunFrames(() =>
            {
                if (voice.IsRecording && voice.recordTime > 0.5f) voice.stopButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                return page.gameObject.activeSelf;
            }, 30));

            // The score page: the course, the averaged stars, the weak line listed; gold and scores posted.
            Assert.Equal("BBC英语", page.titleText.text);
            Assert.Equal("50分", page.dialogueScoreControl.gradeText.text);
            Assert.Equal(50, game.element.speakingScore);
            var weak = page.sentenceCtrl.GetComponentsInChildren<SentenceItemCtrl>().ToList();
            Assert.Single(weak);
            Assert.Contains("Ben</color>.", weak[0].text.text);
            Assert.Equal(gold + 4, Data.mastery.gold);
            Assert.True(RunFrames(() => new[] { "POST /UpdateBookPlanURl", "POST /UpdateElementURl", "POST /UpdateGoldUrl" }.All(ServerLog.ToString().Contains), 5));

            // The report lists each line's score with its recording to play.
            page.OnReportButtonClicked();
            var items = page.reportCtrl.GetComponentsInChildren<GradeReportItemCtrl>().ToList();
            Assert.Equal(2, items.Count);
            Assert.Contains("(0分）", items[0].sentenceText.text);
            Assert.Contains("(100分）", items[1].sentenceText.text);
            items[1].playButton.onClick.Invoke();
            Assert.True(items[1].stopBtnObj.activeSelf);
            Assert.Equal("1", AudioController.Instance.AudioSource.clip.name);

            // Replay: the Dialogue scene again.
            page.OnRePlayButtonClicked();
            Assert.True(RunFrames(() => Get<DialogueGame>() != null && Get<DialogueGame>() != game, 3));
        }

        [Fact]
        public void DialogueSpeakingLineByLineScoresEachLineAndEndsAfterTheLast()
        {
            OpenBook();
            BehindTheSpeechCountAndAuthorization();
            var game = Play<DialougeSpeaking>("DialougeSpeaking", GameType.Speaking, UnitType.DIALOGUESPEAKING, dialogue: true);
            var voice = CoreEngine.Get.voiceModule;
            var index = game.dialogueIndexCtrl;
            Assert.Equal("Hello Tom, how are you?", game.dialogueText.text);
            Assert.Equal("Amy", game.roleName.text);
            Assert.Equal("<color=#4BC553>1</color>/4", index.indexText.text);
            game.OnModuleButton();
            Assert.Equal("PEP5U1DS01", AudioController.Instance.AudioSource.clip.name);
            game.OnModuleButton();

            // Silence: 0, and next stays shut.
            Speak(0, 20);
            Record(voice);
            Assert.Equal(0, game.element.listSpeakingScore[0]);
            Assert.Equal("0分", game.scoreText.text);
            Assert.False(index.nextButton.interactable);
            // Read aloud: 100, next opens.
            Speak(20);
            Record(voice);
            Assert.Equal(100, game.element.listSpeakingScore[0]);
            Assert.True(index.nextButton.interactable);
            game.OnReplayButton();
            Assert.Equal(Chivox.GetAudioClip(), AudioController.Instance.AudioSource.clip);

            for (int line = 1; line < 4; line++)
            {
                index.nextButton.onClick.Invoke();
                Assert.Equal(line, index.GetLineIndex());
                Record(voice);
            }
            Assert.Equal("OK, let us go.", Regex.Replace(game.dialogueText.text, "<[^>]+>", ""));
            index.lastButton.onClick.Invoke();
            Assert.Equal(2, index.GetLineIndex());
            Assert.True(game.endBuggonObj.activeSelf);
            game.endBuggonObj.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal(100, game.element.speakingScore);
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "BasicEnding", 3));
        }

        [Fact]
        public void ClozeDragsALinesWordsIntoTheNumberedSlots()
        {
            OpenBook();
            Play<DialougeSort_Reading>("DialougeSort_Reading", GameType.Reading, UnitType.DIALOGUEREADING, dialogue: true);
            // ClozeRandom is in none of Director's lists: the player loads it by name in the dialogue's run.
            SceneManager.LoadScene("ClozeRandom");
            Assert.True(RunFrames(() => Get<ClozeRandom>() != null && Get<ClozeRandom>().sentenceCtrls?.Count == 5, 3));
            var game = Get<ClozeRandom>();
            RunFrames(() => false, 0.1f);
            var words = game.contentRightPanel.GetComponentsInChildren<DragUI>().ToList();
            Assert.Equal(new[] { "Are", "Hello", "How", "Tom", "You" }.OrderBy(w => w), words.Select(w => w.GetComponentInChildren<UnityEngine.UI.Text>().text).Select(w => char.ToUpper(w[0]) + w.Substring(1)).OrderBy(w => w));

            // Each word dragged onto its slot, but the first two swapped.
            void Drag(DragUI word, SentenceCtrl slot)
            {
                var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { pointerCurrentRaycast = new UnityEngine.EventSystems.RaycastResult { gameObject = slot.gameObject } };
                word.OnPointerDown(data);
                word.OnPointerUp(data);
            }
            var order = words.OrderBy(w => w.id).ToList();
            Drag(order[1], game.sentenceCtrls[0]);
            Drag(order[0], game.sentenceCtrls[1]);
            for (int k = 2; k < 5; k++) Drag(order[k], game.sentenceCtrls[k]);
            game.onOkButtonClicked();
            Assert.Equal(0, game.element.listReadingScore[0]);
            Assert.Equal("Amy : Hello Tom, how are you?", game.sentenceItemList[0].sentenceText.text);

            // Put right and checked again, the line shows its next button (hidden until then). The next line, each word
            // on its slot: right.
            Drag(order[0], game.sentenceCtrls[0]);
            Drag(order[1], game.sentenceCtrls[1]);
            Assert.False(game.nextButton.activeSelf);
            Assert.True(RunFrames(() => { if (game.nextButton.activeSelf) return true; game.onOkButtonClicked(); return false; }, 5));
            game.onNextButtonClicked();
            RunFrames(() => false, 0.1f);
            order = game.contentRightPanel.GetComponentsInChildren<DragUI>().OrderBy(w => w.id).ToList();
            for (int k = 0; k < order.Count; k++) Drag(order[k], game.sentenceCtrls[k]);
            game.onOkButtonClicked();
            Assert.Equal(100, game.element.listReadingScore[1]);
        }

        [Fact]
        public void DialogueListeningFillsTheLinesGapsWithWordButtons()
        {
            const string scene = "DialogueListen";
            OpenBook();
            Play<DialougeSort_Reading>("DialougeSort_Reading", GameType.Reading, UnitType.DIALOGUEREADING, dialogue: true);
            // Neither is in Director's lists: the player loads them by name in the dialogue's run.
            SceneManager.LoadScene(scene);
            Assert.True(RunFrames(() => Get<GameModule>() != null && Get<GameModule>().GetType().Name == scene && Field(Get<GameModule>(), "rightWordList") != null, 3));
            var game = Get<GameModule>();
            RunFrames(() => false, 0.1f);
            var right = (List<string>)Field(game, "rightWordList");
            var buttons = (List<UnityEngine.UI.Button>)Field(game, "wordButtonList");
            // Two of the book's other words are among the buttons.
            Assert.Equal(right.Count + 2, buttons.Count);
            Assert.Equal("PEP5U1DS01", AudioController.Instance.AudioSource.clip.name);
            int gold = Data.mastery.gold;
            foreach (var word in right) buttons.First(b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == word && !b.GetComponentInChildren<UnityEngine.UI.Mask>().showMaskGraphic).onClick.Invoke();
            game.onOkButtonClicked();
            Assert.Equal(100, game.element.listListeningScore[0]);
            Assert.Equal(gold + 5, Data.mastery.gold);

            // The next line: a word that is not the line's goes in; the line scores 0.
            var listen = (DialogueListen)game;
            Assert.True(RunFrames(() => listen.inputNum == 1, 5));
            right = (List<string>)Field(game, "rightWordList");
            buttons = (List<UnityEngine.UI.Button>)Field(game, "wordButtonList");
            foreach (var word in right) buttons.First(b => !right.Contains(b.name) && !b.GetComponentInChildren<UnityEngine.UI.Mask>().showMaskGraphic).onClick.Invoke();
            game.onOkButtonClicked();
            Assert.Equal(0, game.element.listListeningScore[1]);
            Assert.Equal(gold + 5, Data.mastery.gold);
        }

        [Fact]
        public void DialogueListeningSortRebuildsEachLineHeardFromItsWordsAndTwoMore()
        {
            OpenBook();
            Play<DialougeSort_Reading>("DialougeSort_Reading", GameType.Reading, UnitType.DIALOGUEREADING, dialogue: true);
            // DialogueListenSort is in none of Director's lists: the player loads it by name in the dialogue's run.
            SceneManager.LoadScene("DialogueListenSort");
            Assert.True(RunFrames(() => Get<DialogueListenSort>() != null && Field(Get<DialogueListenSort>(), "wordButtonList") != null, 3));
            var game = Get<DialogueListenSort>();
            RunFrames(() => false, 0.1f);
            var buttons = (List<UnityEngine.UI.Button>)Field(game, "wordButtonList");
            Assert.Equal(5 + 2, buttons.Count);
            Assert.Equal("PEP5U1DS01", AudioController.Instance.AudioSource.clip.name);
            int gold = Data.mastery.gold;
            UnityEngine.UI.Button Tile(string word) => buttons.First(b => b.name == word && !b.GetComponentInChildren<UnityEngine.UI.Mask>().showMaskGraphic);
            foreach (var word in "Hello Tom, how are you?".Split(' ')) Tile(word).onClick.Invoke();
            game.onOkButtonClicked();
            Assert.Equal(100, game.element.listListeningScore[0]);
            Assert.Equal(gold + 5, Data.mastery.gold);

            // The next line in a wrong order scores 0.
            Assert.True(RunFrames(() => game.inputNum == 1, 5));
            buttons = (List<UnityEngine.UI.Button>)Field(game, "wordButtonList");
            foreach (var word in "I am thank you. fine,".Split(' ')) Tile(word).onClick.Invoke();
            game.onOkButtonClicked();
            Assert.Equal(0, game.element.listListeningScore[1]);
            Assert.Equal(gold + 5, Data.mastery.gold);
        }

        [Fact]
        public void PrimaryDialogueReadingRebuildsEachLineFromItsWordTiles()
        {
            // For the primary grades (this account's), DialogueReading is among the reading games: once DialougeSort_Reading
            // has a score, the company's list (the login's) names DialogueReading, unplayed, as the game of lowest score.
            PracticeTests.FormerScore("DialougeSort_Reading", 50);
            OpenBook();
            var game = Play<DialogueReading>("DialogueReading", GameType.Reading, UnitType.DIALOGUEREADING, dialogue: true, loginsList: true);
            RunFrames(() => false, 0.2f);
            Assert.False(game.nextButton.activeSelf);
            var tiles = game.parent.GetComponentsInChildren<WordItem_ReadingGame>(true).Concat(game.verticalPanel.wordItemList).Distinct().Where(t => t.gameObject.activeSelf).ToList();
            Assert.Equal(5, tiles.Count);
            int gold = Data.mastery.gold;
            void Tap(string w) => tiles.First(t => t.word == w && !t.wordItemObj.isTop).button.onClick.Invoke();
            // The line's words in order: the last tap checks it.
            foreach (var w in "Hello Tom, how are you?".Split(' ')) Tap(w);
            Assert.Equal(100, game.element.listReadingScore[0]);
            Assert.Equal(gold + 5, Data.mastery.gold);

            Assert.True(RunFrames(() => game.wordList.Count == 5 && game.wordList[0] == "I", 5));
            RunFrames(() => false, 0.2f);
            tiles = game.verticalPanel.wordItemList.Where(t => t != null && t.gameObject.activeSelf).ToList();
            foreach (var w in "I am thank you. fine,".Split(' ')) Tap(w);
            Assert.Equal(0, game.element.listReadingScore[1]);
            Assert.Equal(gold + 5, Data.mastery.gold);
        }
    }
}
