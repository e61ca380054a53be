/*
 * Tests of the books grid, bookshelf, unit page, cyclopedia, download popups and IPA pages. Three
 * helpers build on each other. OpenBooks reaches the books page; OpenUnits also downloads
 * school_pep_3 and opens that first book; OpenCyclopedia goes on from a chosen unit. Packages are
 * served from DataFolder/DownloadURL and saved under Data.filePath, so the tests can remove, alter
 * or compare either side. Server calls are read back from ServerLog, and data the server keeps
 * from files under accounts/student1. Statics set for one test, such as Director.isTask or the
 * UNITY_WEBCAM variable, are reset in finally blocks.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The books, courses and units pages. Each test begins behind the login's card check (StartBehindTheCardCheck);
    /// the main menu's book button checks the same card, which the shipped account lacks, so the tests open the books
    /// page by their own call, as a player session does with `call PageManager.ChangePage Books True False`.
    /// </summary>
    public class BooksTests : StartScene
    {
        /// <summary>
        /// The grid is filled over frames, so the helper waits until books.gameObjects holds at
        /// least one item before returning it.
        /// </summary>
        BooksPanel OpenBooks()
        {
            StartBehindTheCardCheck();
            PageManager.Get.ChangePage(Constants.AppPage.Books, true, false);
            var books = Get<BooksPanel>();
            Assert.True(RunFrames(() => books.gameObjects != null && books.gameObjects.Count > 0, 2));
            return books;
        }

        /// <summary>
        /// Unlike a null-checking read, this reads the dialog unguarded. Tests use it only after
        /// the dialog is known to be shown.
        /// </summary>
        static string Dialog => CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TextMeshProUGUI>().text;

        /// <summary>
        /// The client's copy of a package: the book's name plus ".ab" in Data.filePath.
        /// </summary>
        static string Package(string name) => Path.Combine(Data.filePath, name + ".ab");

        /// <summary>Ticks a version's toggle and confirms the batch download or delete.</summary>
        void Batch(BooksPanel books, string version)
        {
            // The version's toggle is found by the version's name under the panel. The Yes button
            // acts in whichever mode, download or delete, was chosen before; the wait ends when
            // the popup shows its end button.
            books.transform.Find(version + "/Toggle").GetComponent<Toggle>().isOn = true;
            books.onYesButtonClicked();
            var download = books.downloadImage;
            Assert.True(RunFrames(() => download.endButton.activeSelf, 5));
        }

        [Fact]
        public void TheGradeTabsListTheShelfBooksAndABookOpensItsUnits()
        {
            var books = OpenBooks();
            // The PEP version's books, grades 3 and 5, appear one after the other.
            Assert.True(RunFrames(() => books.gameObjects.Count == 2, 2));
            // Book items are named by their package and listed in grade order.
            Assert.Equal(new[] { "school_pep_3", "school_pep_5" }, books.gameObjects.Select(b => b.name));
            var item = books.gameObjects[0];
            Assert.Equal("人教版三年级上册", item.nameText.text);
            // The shade is on while the book's package is not downloaded; the batch download test
            // shows it going off afterward.
            Assert.True(item.shadeImage.gameObject.activeSelf);

            // Grade index 1 lists the junior-high version, whose one book is school_rj_7.
            books.onGradeTypeButtonClicked(1);
            Assert.True(RunFrames(() => books.gameObjects.Count == 1 && books.gameObjects[0] != null && books.gameObjects[0].name == "school_rj_7", 2));
            Assert.Equal("人教新目标七年级上册", books.gameObjects[0].nameText.text);
            Assert.Equal("人教新目标", books.transform.Find("人教新目标").GetComponentInChildren<TextMeshProUGUI>().text);

            books.gameObjects[0].onButtonCilcked();
            Assert.Equal(Constants.AppPage.Unit, PageManager.Get.CurrentPage);
            Assert.Equal("人教新目标七年级上册", Get<UnitPanel>().titText.text);
            // Opening a book records its version code in Data.courseObj.
            Assert.Equal("RJ", Data.courseObj.chosenversion);
        }

        BooksShelfPanel OpenShelf(BooksPanel books)
        {
            books.OnBookshelfButtonClicked();
            Assert.Equal(Constants.AppPage.Bookshelf, PageManager.Get.CurrentPage);
            return Get<BooksShelfPanel>();
        }

        [Fact]
        public void TheBookshelfKeepsItsBooksWhenLeftAndTheNextLoadingReadsThemBack()
        {
            var shelf = OpenShelf(OpenBooks());
            // The PEP version's books (grades 3 and 5), all on the shelf.
            var items = shelf.gameObjects;
            Assert.Equal(new[] { "人教版三年级上册", "人教版五年级上册" }, items.Select(i => i.nameText.text));
            Assert.All(items, item => Assert.False(item.shadeImage.gameObject.activeSelf));

            // The version's minus button takes its books off the shelf. Each item is shaded and
            // the add button takes the minus button's place.
            shelf.transform.Find("人教版/MinusButton").GetComponent<Button>().onClick.Invoke();
            Assert.All(items, item => Assert.True(item.shadeImage.gameObject.activeSelf));
            Assert.True(shelf.transform.Find("人教版/AddButton").gameObject.activeSelf);
            shelf.onBackButtonCliked();
            Assert.True(RunFrames(() => PageManager.Get.CurrentPage == Constants.AppPage.Books, 3));
            Assert.Contains("POST /SetBookShelfUrl", ServerLog.ToString());
            // Only the junior-high version remains, stored with gradeType "1" as a JSON array.
            Assert.Equal("[{\"gradeType\":\"1\",\"name\":\"人教新目标\"}]", File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "bookshelf.json")));
            var books = Get<BooksPanel>();
            // The PEP version is no longer on the shelf, so the primary grid becomes empty.
            Assert.True(RunFrames(() => books.gameObjects.Count == 0, 1));

            // The next loading answers the kept shelf.
            Data.bookShelfList = null;
            PageManager.Get.ChangePage(Constants.AppPage.Loading, false, false);
            Assert.True(RunFrames(() => Data.bookShelfList != null && PageManager.Get.CurrentPage == Constants.AppPage.MainMenu, 10));
            var kept = Assert.Single(Data.bookShelfList);
            // The fetched shelf matches the stored file: one entry with gradeType "1" and the
            // junior-high version.
            Assert.Equal(("1", "人教新目标"), (kept.gradeType, kept.name));
        }

        [Fact]
        public void TheBookshelfIsSavedOnlyWhenLeftAfterAChange()
        {
            var books = OpenBooks();
            var shelf = OpenShelf(books);
            // Minus then add on the junior-high version leaves the shelf as it was.
            shelf.onGradeTypeButtonClicked(1);
            shelf.transform.Find("人教新目标/MinusButton").GetComponent<Button>().onClick.Invoke();
            shelf.transform.Find("人教新目标/AddButton").GetComponent<Button>().onClick.Invoke();
            RunFrames(() => false, 0.5f);
            // Changes are posted only when leaving, so nothing is sent yet; the half second leaves
            // room for a post that must not come.
            Assert.DoesNotContain("SetBookShelfUrl", ServerLog.ToString());
            // Both versions are on the shelf again.
            Assert.Equal(2, Data.bookShelfList.Count);

            // Leaving without a change posts nothing.
            shelf = OpenShelf(books);
            shelf.onBackButtonCliked();
            RunFrames(() => false, 0.5f);
            Assert.DoesNotContain("SetBookShelfUrl", ServerLog.ToString());
        }

        UnitPanel OpenUnits()
        {
            var books = OpenBooks();
            // The first book's package is downloaded through the popup before the book is opened,
            // and the helper waits for the popup's end button.
            books.downloadImage.DownAb("school_pep_3");
            Assert.True(RunFrames(() => books.downloadImage.endButton.activeSelf, 5));
            books.gameObjects[0].onButtonCilcked();
            return Get<UnitPanel>();
        }

        /// <summary>
        /// The labels of the visible tiles, in list order; hidden tiles are the ones the current
        /// filter leaves out.
        /// </summary>
        static string[] Tiles(UnitPanel units) =>
            units.unitItemList.Where(i => i.gameObject.activeSelf).Select(i => i.typeText.text).ToArray();

        [Fact]
        public void TheUnitPageListsTheUnitsAndTheirTilesFiltersThemAndATileStartsItsGame()
        {
            var units = OpenUnits();
            Assert.Equal("人教版三年级上册", units.titText.text);
            Assert.Equal("Unit 1", units.onUnitText.text);
            Assert.Equal(new[] { "Unit 1", "Unit 2 Colours", "Unit 3 Review" }, units.unitButtonList.Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text));
            Assert.Equal("掌握度：0%", units.scoreText.text);
            Assert.True(units.unitsPane.activeSelf);

            // Filter 3 shows the word tiles.
            units.InitGameTypeButtonClick(3);
            Assert.Equal(new[] { "WORD SPEAKING", "WORD LISTENING", "WORD READING" }, Tiles(units));
            // The first unit has words only: no dialogue or passage tiles.
            units.InitGameTypeButtonClick(4);
            Assert.Empty(Tiles(units));

            // The second unit has a dialogue and a passage.
            units.unitButtonList[1].onClick.Invoke();
            Assert.Equal("Unit 2 Colours", units.onUnitText.text);
            Assert.Equal(new[] { "DIALOGUE SPEAKING", "DIALOGUE LISTENING", "DIALOGUE READING", "PASSAGE SPEAKING", "PASSAGE LISTENING", "PASSAGE READING" }, Tiles(units));

            // The dialogue reading tile (a click on it) starts the reading game Director picks for a primary book's dialogue.
            units.unitItemList.Single(i => i.unitType == UnitType.DIALOGUEREADING).GetComponent<Button>().onClick.Invoke();
            Assert.True(RunFrames(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "AppMain", 3));
            // Director picks one of two reading scenes, and either is accepted.
            Assert.Contains(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, new[] { "DialougeSort_Reading", "DialogueReading" });
            // The game loads its assets from the open book's bundle.
            Assert.Equal("school_pep_3", AssetbundleManager.BookName);

            // Quitting the game comes back to the unit page.
            Director.QuitGame();
            Assert.True(RunFrames(() => PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.Unit, 3));
            Assert.False(Director.inGame);
            // The unit page reopens on the unit that was played.
            Assert.True(RunFrames(() => Get<UnitPanel>().onUnitText.text == "Unit 2 Colours", 2));

            // The ABC button opens the alphabet unit (the AIMS book of Resources) in the AI chat scene.
            Get<UnitPanel>().onALPHABETLIButtonCilcked();
            Assert.True(RunFrames(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == Constants.SceneAiChat, 3));
            // The alphabet book is loaded into Data.bookWordData_AIMS before the scene runs.
            Assert.Equal("Aa Bb Cc", Data.bookWordData_AIMS.units[0].unitname);
            Director.QuitGame();
            Assert.True(RunFrames(() => PageManager.Get != null && !Director.inGame, 3));
        }

        [Fact]
        public void AWordTilesMasteryFollowsTheScoresItsSessionKept()
        {
            var units = OpenUnits();
            units.InitGameTypeButtonClick(3);
            units.unitItemList.Single(i => i.gameObject.activeSelf && i.unitType == UnitType.WORDREADING).onButtonClicked();
            // Each of the three words read right twice (60 -> 90 -> 100), in the reading games Director picks.
            GameModule game = null;
            // Six rounds: three words, each answered right twice.
            for (int n = 0; n < 6; n++)
            {
                // Each round waits for a new game instance, so the same game is not answered
                // twice.
                Assert.True(RunFrames(() => Director.game != null && Director.game != game, 5));
                game = Director.game;
                // The element's index holds the word's text, which serves as the answer.
                var word = Director.element.index;
                // In the spelling game, each letter of the word is clicked in order. The first
                // visible tile showing that letter is chosen, skipping prefab2, which is the
                // template the tiles are cloned from.
                if (game is WordSpellGame spell)
                    foreach (var letter in word)
                        spell.prefab2.parent.Cast<Transform>().First(t => t != spell.prefab2 && t.Find("Image").gameObject.activeSelf && t.Find("Image/Text").GetComponent<TextMeshProUGUI>().text == letter.ToString())
                            .Find("Image").GetComponent<Button>().onClick.Invoke();
                else { ((WordCard9_Reading)game).inputField.text = word; Input.Press(KeyCode.Return); }
            }
            // With every word mastered the session ends on its own: the results.
            Assert.True(RunFrames(() => Object.FindObjectOfType<BasicEnding>() is BasicEnding shown && shown.mainScoreText.text != "", 3));
            // The results page's next button leads back to the unit page.
            Object.FindObjectOfType<BasicEnding>().onNextButtonClicked();

            // Back on the unit page, the reading tile counts the words mastered in the element scores the server kept.
            Assert.True(RunFrames(() => PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.Unit, 3));
            // FirstOrDefault with ?. gives null while the tile is not built yet, so RunFrames
            // keeps polling. The same value is passed as the assert's message so a failure shows
            // what was read.
            string Rate() => Get<UnitPanel>().unitItemList.FirstOrDefault(i => i.gameObject.activeSelf && i.unitType == UnitType.WORDREADING)?.transform.Find("rateText").GetComponent<TextMeshProUGUI>().text;
            Assert.True(RunFrames(() => Rate() == "掌握量：3/3", 3), Rate());
        }

        [Fact]
        public void TheBatchDownloadWritesThePackageAndItsVersionAndTheDeleteRemovesIt()
        {
            var books = OpenBooks();
            // The down button puts the popup in download mode before Batch ticks the version and
            // confirms.
            books.onDownButtonClicked();
            Batch(books, "人教版");
            Assert.Equal("已下载", books.downloadImage.hintText.text);
            Assert.Equal("100%", books.downloadImage.planText.text);
            Assert.True(File.Exists(Package("school_pep_3")));
            // The version is recorded in memory and in VersionData.json, as the version the server
            // gave.
            Assert.Equal("1", Data.FindVersion("school_pep_3").version);
            Assert.Contains("\"school_pep_3\"", File.ReadAllText(Path.Combine(Data.filePath, "VersionData.json")));
            // The package is fetched with a GET from the DownloadURL folder.
            Assert.Contains("GET /DownloadURL/school_pep_3.ab", ServerLog.ToString());

            // The popup's end button: back on the grid the book is no longer shaded and shows its progress.
            books.downloadImage.endButton.GetComponent<Button>().onClick.Invoke();
            // (The PEP version's two books, grades 3 and 5, both downloaded by the batch.)
            Assert.True(RunFrames(() => books.gameObjects.Count == 2 && books.gameObjects.All(b => b != null && b.planText.text == "0%"), 2));
            Assert.Equal(new[] { "school_pep_3", "school_pep_5" }, books.gameObjects.Select(b => b.name));
            Assert.All(books.gameObjects, b => Assert.False(b.shadeImage.gameObject.activeSelf));

            // The delete button switches the popup to delete mode; the same Batch then removes the
            // version's packages.
            books.onDeleteButtonClicked();
            Batch(books, "人教版");
            Assert.Equal("已删除", books.downloadImage.hintText.text);
            Assert.False(File.Exists(Package("school_pep_3")));
        }

        [Fact]
        public void APackageMissingOnTheServerAnswersTheErrorAndLeavesNoFile()
        {
            var books = OpenBooks();
            // Removing the served copy makes the server fail the request.
            File.Delete(Path.Combine(DataFolder, "DownloadURL", "school_pep_3.ab"));
            books.onDownButtonClicked();
            books.transform.Find("人教版/Toggle").GetComponent<Toggle>().isOn = true;
            books.onYesButtonClicked();
            Assert.True(RunFrames(() => CoreEngine.Get.confirmDialog != null && CoreEngine.Get.confirmDialog.activeSelf, 5));
            Assert.Equal("下载出错，请重试", Dialog);
            Assert.False(books.downloadImage.gameObject.activeSelf);
            // The failed download leaves no file in the client's package folder.
            Assert.False(File.Exists(Package("school_pep_3")));
        }

        [Fact]
        public void ADownloadStartsAgainOverAPartlyDownloadedPackage()
        {
            var books = OpenBooks();
            // The folder may not exist before any download; CreateDirectory does nothing if it
            // does.
            Directory.CreateDirectory(Data.filePath);
            File.WriteAllBytes(Package("school_pep_3"), new byte[] { 1, 2, 3 });
            books.downloadImage.DownAb("school_pep_3");
            Assert.True(RunFrames(() => books.downloadImage.endButton.activeSelf, 5));
            // The saved package equals the served bytes. The three stale bytes were overwritten,
            // not kept in front of the new data.
            Assert.Equal(File.ReadAllBytes(Path.Combine(DataFolder, "DownloadURL", "school_pep_3.ab")), File.ReadAllBytes(Package("school_pep_3")));
        }
    
        CyclopediaPanel OpenCyclopedia(int unit = 0)
        {
            var units = OpenUnits();
            // The unit is chosen first, so the cyclopedia opens on it.
            units.unitButtonList[unit].onClick.Invoke();
            units.onBookButtonCilcked();
            Assert.Equal(Constants.AppPage.Cyclopedia, PageManager.Get.CurrentPage);
            return Get<CyclopediaPanel>();
        }

        /// <summary>
        /// The shell's AudioSource plays the cyclopedia's word and sentence clips.
        /// </summary>
        static AudioSource Sound => CoreEngine.Get.GetComponent<AudioSource>();

        [Fact]
        public void TheCyclopediaShowsAUnitsWordsDialoguesAndPassagesAndPlaysThem()
        {
            var cyclopedia = OpenCyclopedia(1);
            Assert.Equal("Unit 2 Colours", cyclopedia.onUnitText.text);
            // The second unit's counts: two words, one dialogue and one passage.
            Assert.Equal(("2", "1", "1"), (cyclopedia.wordText.text, cyclopedia.diaText.text, cyclopedia.parText.text));

            cyclopedia.onUnitButtonClicked(0);
            var words = Get<CycWordPanel>();
            Assert.True(RunFrames(() => words.gameObject.activeInHierarchy, 2));
            var cards = words.GetComponentsInChildren<CycWordItem>();
            Assert.Equal(new[] { "red", "blue" }, cards.Select(c => c.wordText.text));
            // A non-breaking space separates the part of speech from the meaning.
            Assert.Equal("adj.\u00A0红色的", cards[0].chineseText.text);
            Assert.NotNull(cards[0].wordImage.sprite);
            // A card flips to its meaning and back; a tap plays the word.
            words.onChineseButtonClicked();
            // bol is false while a card shows its meaning. The flip takes frames, so the state is
            // polled.
            Assert.True(RunFrames(() => cards.All(c => !c.bol), 3));
            words.onPictureButtonClicked();
            Assert.True(RunFrames(() => cards.All(c => c.bol), 3));
            // The card's handler is called directly, with no pointer data.
            cards[1].OnPointerClick(null);
            Assert.Equal("blue", Sound.clip.name);
            Assert.True(Sound.isPlaying);

            cyclopedia.onQuitButtonClicked();
            cyclopedia.onUnitButtonClicked(1);
            var dialogue = Get<CycDialoguePanel>();
            Assert.True(RunFrames(() => dialogue.gameObject.activeInHierarchy, 2));
            var lines = dialogue.GetComponentsInChildren<CycSentenceItme>();
            Assert.Equal(new[] { "I see red.", "I see blue." }, lines.Select(l => l.sentenceText.text));
            Assert.Equal(new[] { "Mike", "Sarah" }, lines.Select(l => l.nameText.text));
            lines[1].onButtonClicked();
            // A dialogue line plays its own clip, named apart from the line's text.
            Assert.Equal("pep3d202", Sound.clip.name);

            cyclopedia.onQuitButtonClicked();
            cyclopedia.onUnitButtonClicked(2);
            var passage = Get<CycParagraphPanel>();
            Assert.True(RunFrames(() => passage.gameObject.activeInHierarchy, 2));
            // The passage text is built after the panel shows, so a short wait comes before
            // reading it.
            RunFrames(() => false, 0.1f);
            // Each sentence is wrapped in a TextMeshPro link whose id is its index from 0. A click
            // on link "1" plays the second sentence's clip.
            Assert.Equal("<link=\"0\">I like red. </link><link=\"1\">I like blue. </link>", passage.text.text);
            passage.onTextClicked("1", "I like blue.", Vector3.zero);
            Assert.Equal("pep3p202", Sound.clip.name);
        }

        [Theory]
        [InlineData(301, 100)]
        [InlineData(20, 50)]
        public void LeavingTheCyclopediaDuringATaskPostsTheTaskScoreByItsTime(int seconds, int score)
        {
            var cyclopedia = OpenCyclopedia();
            // The task page starts a task so: the task flag and the task's score record.
            Director.isTask = true;
            // prc_date is the start stamp. Setting it to now minus the given seconds makes the
            // task seem to have run that long, for example 301 s giving a score of 100 and 20 s
            // giving 50.
            Data.newTaskScoreObj = new NewTaskScoreObj { taskId = "7", prc_date = int.Parse(Tools.GetTimeStamp(true)) - seconds };
            try
            {
                cyclopedia.onQuitButtonClicked();
                Assert.True(RunFrames(() => ServerLog.ToString().Contains("POST /SetNewTaskScore"), 3));
                // During a task, back leads to the task page.
                Assert.True(RunFrames(() => PageManager.Get.CurrentPage == Constants.AppPage.Task, 2));
                var kept = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "taskscores.json")));
                Assert.Equal(score, (int)kept["7"]["score"]);
                // The kept duration may run a little over the given seconds because frames pass
                // before the post.
                Assert.InRange((int)kept["7"]["duration"], seconds - 1, seconds + 5);
            }
            finally { Director.isTask = false; }
        }
    
        [Fact]
        public void ABasicBookUnitShowsTheAccuracyOfItsKeptExamScoresAndItsButtonsStartThePapers()
        {
            var books = OpenBooks();
            // The first book is marked new.
            Assert.True(books.gameObjects[0].newImage.activeSelf);
            books.gameObjects[0].onButtonCilcked();
            var units = Get<UnitPanel>();
            // A basic book lists no pretest or evaluation tiles.
            Assert.True(units.isBasicBook);
            Assert.DoesNotContain(units.unitItemList, i => i.unitType == UnitType.PRETEST || i.unitType == UnitType.EVALUATION);
            // Opening the unit asks the server for its kept scores, with the account, version,
            // grade and unit.
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("POST /GetBasicBookUnitScoreUrl {account=student1, vid=1, gid=31, unit=Unit 1}"), 3));
            RunFrames(() => false, 0.2f);
            // With no scores kept, the exam button's rate is hidden.
            Assert.False(units.examButton.rateImage.transform.parent.gameObject.activeSelf);

            // The unit test's paper saves its score so (part 3 the unit test, 2 the key points).
            Data.InitTaskScoreData(0, UnitType.UNITTESTING);
            // The coroutine reports through the callback, and the test waits on that flag.
            bool saved = false;
            units.StartCoroutine(WebTools.SaveBasicBookExamScore(3, 80, 120, new ExaminationScoreDetail(), () => saved = true));
            Assert.True(RunFrames(() => saved, 3));

            PageManager.Get.ChangePage(Constants.AppPage.Books);
            books.gameObjects[0].onButtonCilcked();
            // Reopening the book reads the score back: 80 is shown as an accuracy of 80%. The
            // key-points button has no score and shows empty text.
            Assert.True(RunFrames(() => units.examButton.rateText.text == "正确率：80%", 3));
            Assert.Equal("", units.emphasisButton.rateText.text);

            var basic = Get<BasicUnitPanel>();
            PageManager.Get.ChangePage(Constants.AppPage.BasicUnit);
            // The basic unit page shows the same kept score.
            Assert.True(RunFrames(() => basic.examScoreText.text == "正确率：80%", 3));
            Assert.Equal("Unit 1", basic.onUnitText.text);
            Assert.Equal("", basic.emphasisScoreText.text);

            // The button starts the unit test through the paper loader (its paper and the key points' are ExamTests').
            basic.onExamButtonClicked();
            // The exam button asks the server for the unit's paper.
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("POST /GetBasicBookExamUrl {vid=1, gid=31, unit=Unit 1}"), 3));
        }
    
        [Fact]
        public void AnIPASymbolPlaysItsSoundOrOpensItsVideoBesideTheWebcamMirror()
        {
            string shot = Path.Combine(RunFolder, "face.png");
            Directory.CreateDirectory(RunFolder);
            // A 4x3 PNG stands in for the camera image. UNITY_WEBCAM points the webcam at it, and
            // finally clears the variable.
            File.WriteAllBytes(shot, new Texture2D(4, 3).EncodeToPNG());
            System.Environment.SetEnvironmentVariable("UNITY_WEBCAM", shot);
            try
            {
                var units = OpenUnits();
                units.onIPAButtonCilcked(true);
                Assert.Equal(Constants.AppPage.IPA, PageManager.Get.CurrentPage);
                var symbols = Get<IPAExamPanel>();
                Assert.Equal("国际音标示范", symbols.titText.text);
                // A symbol's button, named by its code.
                void Click(string code) => symbols.transform.Find("IpaScoreCtrl/Group/" + code).GetComponent<Button>().onClick.Invoke();

                // With the sound toggle on, a symbol plays its sound.
                symbols.audioToggle.isOn = true;
                Click("ih");
                // A symbol's sound goes through AudioController's source, not the shell's.
                Assert.Equal("ih", AudioController.Instance.AudioSource.clip.name);
                Assert.True(AudioController.Instance.AudioSource.isPlaying);

                // Else it opens its video, with its symbol and how it is said, and the webcam beside it.
                symbols.audioToggle.isOn = false;
                Click("iy");
                var video = Get<IPAPanel>();
                Assert.True(video.gameObject.activeInHierarchy);
                Assert.Equal("[iː]", video.ipaTitle.text);
                Assert.Equal("长元音，舌尖抵下齿，嘴角向两边拉开。", video.explainText.text);
                // The symbol's clip of Resources (a blank 1 s placeholder) plays for its length.
                Assert.Equal(("iy", 1.0), (video.ipaVideo.player.clip.name, video.ipaVideo.player.clip.length));
                RunFrames(() => false, 0.1f);
                video.playButton.onClick.Invoke();
                Assert.True(video.ipaVideo.player.isPlaying);
                // The clip stops on its own within 2 s of starting.
                Assert.True(RunFrames(() => !video.ipaVideo.player.isPlaying, 2));
                video.SwitchToWebcam();
                var mirror = (WebCamTexture)video.cameraRaw.GetComponent<RawImage>().texture;
                Assert.True(mirror.isPlaying);
                // The mirror has the size of the PNG, which shows that the image came from the
                // file.
                Assert.Equal((4, 3), (mirror.width, mirror.height));
                video.OnQuitbuttoncCilck();
                // Leaving the video page stops the webcam.
                Assert.False(mirror.isPlaying);

                // Past the 44 symbols (the clusters) there is nothing yet.
                Click("tr");
                Assert.Equal("内容暂未上架", Dialog);

                // From the unit's IPA button (no video), a symbol opens its unit.
                CoreEngine.Get.confirmDialog.SetActive(false);
                PageManager.Get.ChangePage(Constants.AppPage.Unit);
                units.onIPAButtonCilcked(false);
                // Opened with false, the page carries a different title and its symbols open
                // units.
                Assert.Equal("发音全球通", symbols.titText.text);
                Click("eh");
                Assert.True(RunFrames(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == Constants.SceneAiChat, 3));
                // The symbol sets the unit index, and the AIMS book's unit with that index names
                // the symbol's scene.
                Assert.Equal(2, Director.currentIPAUnit);
                Assert.Equal("IPA_eh", Data.bookWordData_AIMS.units[2].scenename);
                Director.QuitGame();
                Assert.True(RunFrames(() => PageManager.Get != null && !Director.inGame, 3));
            }
            finally { System.Environment.SetEnvironmentVariable("UNITY_WEBCAM", null); }
        }
    
        [Fact]
        public void TheDownloadPagesTabsListTheBandsBooksToDownloadAndDelete()
        {
            var books = OpenBooks();
            // The books page's button opens the download page.
            books.button.GetComponent<Button>().onClick.Invoke();
            var panel = Get<DownloadPanel>();
            Assert.True(panel.gameObject.activeInHierarchy);
            panel.buttons[1].onClick.Invoke();
            Assert.Equal(Constants.GradeType.JuniorHigh, Data.gradeType);
            // Items on this page are named by the package in upper case.
            var item = panel.content.Find("SCHOOL_RJ_7");
            Assert.Equal("人教新目标七年级上册", item.GetComponentInChildren<TextMeshProUGUI>().text);

            // While the server lacks the package (404), a download saves nothing and records no version: the popup
            // closes and the book keeps its download button.
            var served = Path.Combine(DataFolder, "DownloadURL", "school_rj_7.ab");
            // The served copy is moved aside for the failed download and moved back before the
            // retry.
            File.Move(served, served + ".away");
            var version = Data.FindVersion("school_rj_7").version;
            item.Find("DownloadButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(RunFrames(() => !panel.downImage.activeSelf, 5));
            Assert.False(File.Exists(Package("school_rj_7")));
            // The version recorded before the attempt is unchanged.
            Assert.Equal(version, Data.FindVersion("school_rj_7").version);
            File.Move(served + ".away", served);

            item.Find("DownloadButton").GetComponent<Button>().onClick.Invoke();
            // Progress reaching 100% marks the end of the download.
            Assert.True(RunFrames(() => panel.text.text == "100%", 5));
            Assert.True(File.Exists(Package("school_rj_7")));
            Assert.Equal("1", Data.FindVersion("school_rj_7").version);

            // The download page's button rebuilds the list, so the item is looked up again before
            // its delete button is used.
            panel.onDownloadButtonClicked();
            RunFrames(() => false, 0.1f);
            item = panel.content.Find("SCHOOL_RJ_7");
            Assert.True(item.Find("DeleteButton").gameObject.activeSelf);
            item.Find("DeleteButton").GetComponent<Button>().onClick.Invoke();
            Assert.False(File.Exists(Package("school_rj_7")));

            panel.onBackButtonClicked();
            // The back button hides the download page.
            Assert.False(panel.gameObject.activeSelf);
        }
    }
}
