/*
 * Drives the course-book, course and unit pages and the video scene through their own handlers,
 * behind the login's card check, and checks the page shown, the panels' texts, the files kept
 * under DataFolder and the requests in ServerLog. Each test opens the course-book page with
 * OpenCourseBooks and picks a course with Choose. It then either confirms the course into the
 * course and unit pages or starts a paper, which loads ExaminationScene and comes back to AppMain.
 * RunFrames waits on a condition up to a limit; with a condition of false it just lets that time
 * pass. Two tests rely on DataFolder fixtures, and one deletes a section file to make the server
 * answer 404.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The course-book page, the course page and the course and unit videos, behind the login's card check
    /// (StartBehindTheCardCheck); the main menu's course button checks no card.
    /// </summary>
    public class CourseTests : StartScene
    {
        /// <summary>
        /// Reads the shared confirm dialog's details label, so it only means something after a
        /// handler has shown the dialog; a hierarchy other than this path makes Find return null
        /// and the read throw.
        /// </summary>
        static string Dialog => CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TextMeshProUGUI>().text;

        /// <summary>
        /// Logs in past the card check and opens the course-book page from the main menu, then
        /// idles 0.2 s before the panel is handed to the test.
        /// </summary>
        CourseBooksPanel OpenCourseBooks()
        {
            StartBehindTheCardCheck();
            Get<MainPanelCtrl>().OnCourseButtonClicked();
            Assert.Equal(Constants.AppPage.CourseBook, PageManager.Get.CurrentPage);
            RunFrames(() => false, 0.2f);
            return Get<CourseBooksPanel>();
        }

        /// <summary>
        /// Presses the course button whose child object has this name; a name not under CoursesObj
        /// makes Find return null and the call throw.
        /// </summary>
        static void Choose(CourseBooksPanel courseBooks, string course) =>
            courseBooks.CoursesObj.transform.Find(course).GetComponent<Button>().onClick.Invoke();

        [Fact]
        public void EachCourseButtonOpensItsPageAndTheLockedOnesAnswerTheCardCheck()
        {
            var courseBooks = OpenCourseBooks();
            // Choosing sets the title, but confirming shows the dialog instead of a page, and the
            // grammar image stays hidden.
            Choose(courseBooks, "Grammar");
            Assert.Equal("纳米级语法", courseBooks.titText.text);
            courseBooks.onOkButtonClicked();
            Assert.Equal("此课程未开通，或课程卡已过期", Dialog);
            Assert.False(courseBooks.grammarImage.activeSelf);

            // The cloze choice shows its image and a three-entry grade list, and its records
            // button switches straight to the Cloze page.
            Choose(courseBooks, "Cloze");
            Assert.True(courseBooks.clozeImage.activeSelf);
            Assert.Equal(new[] { "无", "七年级", "八年级" }, courseBooks.gradeDropdown.options.Select(o => o.text));
            courseBooks.onClozeButtonClicked();
            Assert.Equal(Constants.AppPage.Cloze, PageManager.Get.CurrentPage);

            // The page is switched back by ChangePage, not by a back button; confirming NCV opens
            // the Course page and records the version in Data.courseObj.
            PageManager.Get.ChangePage(Constants.AppPage.CourseBook);
            Choose(courseBooks, "NCV");
            courseBooks.onOkButtonClicked();
            Assert.Equal(Constants.AppPage.Course, PageManager.Get.CurrentPage);
            Assert.Equal("新概念英语", Get<CoursePanel>().titText.text);
            Assert.Equal("NCV", Data.courseObj.chosenversion);
        }

        [Fact]
        public void TheChosenReadingGradeAndTypesAreKeptAndReadBackAtTheNextLogin()
        {
            var courseBooks = OpenCourseBooks();
            Choose(courseBooks, "ReadCQ");
            Assert.Equal(Data.CourseExam.ReadCQ, Data.courseExam);
            // Index 2 is the third grade entry, which the kept file below must hold as gradeId 8.
            courseBooks.gradeDropdown.value = 2;
            // Only the first question type stays ticked.
            courseBooks.typeToggle.transform.parent.GetComponentsInChildren<Toggle>().Where(t => t.name == "typeToggle(Clone)").Last().isOn = false;
            courseBooks.onClozeExamButtonClicked();
            // The grade post and the arrival of the chosen grade are awaited separately, three
            // frames each, before the kept file is read.
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("POST /SaveReadCQGardeUrl"), 3));
            Assert.True(RunFrames(() => Data.OnClozeGradeData != null, 3));
            // titleType is 1 because the last type toggle was cleared, so only the first stays
            // ticked.
            Assert.Equal("{\"gradeId\":\"8\",\"titleType\":\"1\"}", File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "readcqgrade.json")));
            // The paper starts (the exam scene); its back returns to the course books page.
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "ExaminationScene" && Object.FindObjectOfType<ExaminationCtrl>() != null, 30));
            Object.FindObjectOfType<ExaminationCtrl>().OnBackButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "AppMain" && PageManager.Get.CurrentPage == Constants.AppPage.CourseBook, 30));

            // The next login's reads answer the kept choice.
            Director.IsLogin = false;
            // With IsLogin cleared, turning the top panel off and on runs its enable-time reads
            // again as a login would; the grade marked select 1 and the reading type must then
            // come back from the kept file.
            var top = Get<TopPanleCtrl>().gameObject;
            top.SetActive(false);
            top.SetActive(true);
            Assert.True(RunFrames(() => Data.ClozeGradeDataList.Any(g => g.select == 1), 3));
            Assert.Equal("八年级", Data.ClozeGradeDataList.Single(g => g.select == 1).grade);
            Assert.Equal("1", Data.readingTypeStr);
            Assert.Equal("八年级", Data.OnClozeGradeData.grade);
        }

        [Fact]
        public void TheSectionsOfACourseOpenItsPapersAndVideosAndAVideoGoesBack()
        {
            var courseBooks = OpenCourseBooks();
            Choose(courseBooks, "FENG");
            courseBooks.onOkButtonClicked();
            var course = Get<CoursePanel>();
            // The section title arrives from the server, so it is awaited; the post with cid 14 is
            // the request that fills it.
            Assert.True(RunFrames(() => course.buttonText.text == "名师课堂 第一讲", 3));
            Assert.Contains("POST /GetCourseSectionURL {cid=14}", ServerLog.ToString());

            course.onOkButtonClicked();
            var units = Get<UnitPanel>();
            Assert.Equal("名师课堂 第一讲", units.titText.text);
            Assert.Equal("一般现在时", units.onUnitText.text);
            // The unit items also arrive later: two of them, the first marked as a video, the
            // second as a paper.
            Assert.True(RunFrames(() => units.highUnitItem.transform.parent.GetComponentsInChildren<CourseUnitItem>().Length == 2, 3));
            var items = units.highUnitItem.transform.parent.GetComponentsInChildren<CourseUnitItem>();
            Assert.Equal(new[] { "一般现在时讲解", "一般现在时练习" }, items.Select(i => i.nameText.text));
            Assert.True(items[0].videoImage.activeSelf);
            Assert.True(items[1].examImage.activeSelf);
            // A paper is loaded by the exam loader, by its id, into the examination scene, whose back returns to the unit page.
            items[1].GetComponent<Button>().onClick.Invoke();
            // The examination scene loads paper 9001 by id; the asserted data shows its name and
            // two tp entries.
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "ExaminationScene" && ExaminationCtrl.Instance != null, 10));
            Assert.Contains("POST /GetExaminationDataURL {paperID=9001}", ServerLog.ToString());
            Assert.Equal(("9001", "一般现在时练习", 2), (ExaminationManager.Get.GetExamNormalData().paperID, ExaminationManager.Get.GetExamNormalData().tpName, ExaminationManager.Get.GetExamNormalData().tp.Count));
            ExaminationCtrl.Instance.OnBackButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "AppMain" && PageManager.Get.CurrentPage == Constants.AppPage.Unit, 10));
            // The unit panel is looked up again after the return, and the wait checks that both
            // section buttons and both items were rebuilt.
            units = Get<UnitPanel>();
            Assert.True(RunFrames(() => units.unitButtonList?.Count == 2 && units.highUnitItem.transform.parent.GetComponentsInChildren<CourseUnitItem>().Length == 2, 3));
            // The second section lists its own.
            units.unitButtonList[1].onClick.Invoke();
            // The section label changes at once, while its single item has to be awaited.
            Assert.Equal("一般过去时", units.onUnitText.text);
            Assert.True(RunFrames(() => units.highUnitItem.transform.parent.GetComponentsInChildren<CourseUnitItem>().Select(i => i.nameText.text).SequenceEqual(new[] { "一般过去时讲解" }), 3));
            items = units.highUnitItem.transform.parent.GetComponentsInChildren<CourseUnitItem>();

            // Its video, served as a placeholder movie of 2 s, plays to its end, which goes back to the unit page.
            items[0].GetComponent<Button>().onClick.Invoke();
            // Two seconds covers the scene load, and the short idle lets the scene settle before
            // the player is inspected.
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "VideoGame", 2));
            RunFrames(() => false, 0.1f);
            var video = Get<VideoGame>();
            Assert.Equal("https://media.learning-assets.example/Video/FENGVideo/102.mp4", video.player.url);
            Assert.True(RunFrames(() => video.player.isPlaying, 1));
            Assert.Equal(2, video.player.length);
            Assert.Contains("GET /Video/FENGVideo/102.mp4 -> 200", ServerLog.ToString());
            // The three-second wait exceeds the served movie's two seconds, so reaching the Unit
            // page here comes from playback ending, with no quit pressed.
            Assert.True(RunFrames(() => PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.Unit, 3));
        }

        [Fact]
        public void ASectionWhosePapersTheServerLacksIsAskedForAgainASecondLater()
        {
            // The server lacks the first section's papers and videos (a 404).
            File.Delete(Path.Combine(DataFolder, "CourseDesc", "101.json"));
            // With the file gone, each request for section 101 is answered 404.
            var courseBooks = OpenCourseBooks();
            Choose(courseBooks, "FENG");
            courseBooks.onOkButtonClicked();
            var course = Get<CoursePanel>();
            Assert.True(RunFrames(() => course.buttonText.text == "名师课堂 第一讲", 3));
            course.onOkButtonClicked();
            // Over 2.5 s the page asks again about once a second, so the post for sid 101 should
            // appear two to four times; the range absorbs frame timing, and the item list stays
            // empty.
            RunFrames(() => false, 2.5f);
            Assert.InRange(ServerLog.ToString().Split('\n').Count(l => l.StartsWith("POST /GetCourseDescURL {sid=101}")), 2, 4);
            Assert.Empty(Get<UnitPanel>().highUnitItem.transform.parent.GetComponentsInChildren<CourseUnitItem>());
        }

        [Fact]
        public void AVideoCourseUnitPlaysItsUnitsVideoFromTheServersVideoFolder()
        {
            var courseBooks = OpenCourseBooks();
            Choose(courseBooks, "NCV");
            courseBooks.onOkButtonClicked();
            Get<CoursePanel>().onOkButtonClicked();
            var units = Get<UnitPanel>();
            // Only active tiles are taken, so the two unit names are compared against what is
            // shown.
            var tiles = units.unitItemList.Where(i => i.gameObject.activeSelf).ToArray();
            Assert.Equal(new[] { "Unit 1", "Unit 2" }, tiles.Select(t => t.nameText.text));

            tiles[0].onButtonClicked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "VideoGame", 2));
            // The video url is Constants.Video plus the course folder, the unit number and the
            // file name with its space escaped as %20; the player must then receive the same url.
            Assert.Equal(Constants.Video + "NCVVideo/1/Lesson%201.mp4", Singleton<VideoManager>.Instance.url);
            RunFrames(() => false, 0.1f);
            var video = Get<VideoGame>();
            Assert.Equal(Singleton<VideoManager>.Instance.url, video.player.url);
            video.onQuitButtonClicked();
            Assert.True(RunFrames(() => PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.Unit, 3));
        }
    
        [Fact]
        public void ACoursesPackagesAreDownloadedAndDeletedFromTheCoursePageAndItsVideoUnitsPlay()
        {
            var courseBooks = OpenCourseBooks();
            Choose(courseBooks, "MD3");
            courseBooks.onOkButtonClicked();
            var course = Get<CoursePanel>();
            Assert.Equal("视频课程 第一册", course.buttonText.text);
            // The package path is built from the course and the book number; it must exist after
            // the download and be gone after the delete.
            var package = Path.Combine(Data.filePath, "school_md3_2.ab");

            // Download mode, book 2's toggle, then confirm; completion is the popup's end button
            // showing, after which the version record for school_md3_2 reads 1.
            course.onDownButtonClicked();
            course.bookDownButton.transform.parent.Find("2/Toggle").GetComponent<Toggle>().isOn = true;
            course.onYesButtonClicked();
            Assert.True(RunFrames(() => course.downloadImage.endButton.activeSelf, 5));
            Assert.True(File.Exists(package));
            Assert.Equal("1", Data.FindVersion("school_md3_2").version);
            // The popup's end button closes it over the course page.
            course.downloadImage.endButton.GetComponent<Button>().onClick.Invoke();
            Assert.False(course.downloadImage.gameObject.activeSelf);
            RunFrames(() => false, 0.1f);

            // The second book opens its unit page: its units, its words' tile, which opens the cyclopedia, and its video,
            // which plays in the VideoGame scene.
            course.bookButton.transform.parent.Find("2").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("视频课程 第二册", course.buttonText.text);
            course.onOkButtonClicked();
            Assert.Equal(Constants.AppPage.Unit, PageManager.Get.CurrentPage);
            var units = Get<UnitPanel>();
            Assert.Equal(new[] { "Unit 1" }, units.unitButtonList.Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text));
            // The words tile opens the cyclopedia on the second book's word text, and its quit
            // returns to the Unit page.
            units.unitItemList.Single(i => i.nameText.text == "单词").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(Constants.AppPage.Cyclopedia, PageManager.Get.CurrentPage);
            Assert.Equal("2", Get<CyclopediaPanel>().wordText.text);
            Get<CyclopediaPanel>().onQuitButtonClicked();
            Assert.Equal(Constants.AppPage.Unit, PageManager.Get.CurrentPage);
            // The video tile is picked by its powerbadgesNum of 7 rather than by its name, which
            // is asserted afterwards.
            var video = units.unitItemList.Single(i => i.powerbadgesNum == 7);
            Assert.Equal("视频1", video.nameText.text);
            video.GetComponent<Button>().onClick.Invoke();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "VideoGame", 2));
            Assert.Equal(Constants.Video + "MD3Video/2/Video%202-1.mp4", Singleton<VideoManager>.Instance.url);
            RunFrames(() => false, 0.1f);
            Get<VideoGame>().onQuitButtonClicked();
            Assert.True(RunFrames(() => PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.Unit, 3));

            // The course page is reached by ChangePage and fetched again; deletion repeats the
            // toggle-and-confirm steps and is done when the hint shows the asserted text and the
            // package file is gone.
            PageManager.Get.ChangePage(Constants.AppPage.Course);
            course = Get<CoursePanel>();
            RunFrames(() => false, 0.1f);
            course.onDeleteButtonClicked();
            course.bookDownButton.transform.parent.Find("2/Toggle").GetComponent<Toggle>().isOn = true;
            course.onYesButtonClicked();
            Assert.True(RunFrames(() => course.downloadImage.endButton.activeSelf && course.downloadImage.hintText.text == "已删除", 5));
            Assert.False(File.Exists(package));
        }
    }
}
