// Part of the player, the stand-in for Unity's part of running the app: the AppMain pages of the books, courses and
// units (the book grid, the download popup, the bookshelf, the course books, the course, the units, the basic-book
// units, the cyclopedia and the IPA page): the objects, item templates and children their code finds, in their
// plainest form. A template stays hidden where the code instantiates it and shows the copy.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;
using Object = UnityEngine.Object;

namespace Player
{
    public static class BooksPages
    {
        public static void BuildPages(PageManager pages)
        {
            // The scene's GradeBooksPanel loads the textbook course when the main menu first comes up.
            Go("GradeBooksPanel", pages.mainPanel.transform).AddComponent<GradeBooksPanel>();

            var download = pages.downloadImage.GetComponentInChildren<DownloadImage>(true);
            download.gameObject.SetActive(false);
            pages.downloadImage.SetActive(true);

            BuildBooks(pages.booksPanel.GetComponent<BooksPanel>(), download);
            BuildUnits(pages.unitPanel.GetComponent<UnitPanel>());
            BuildShelf(pages.bookshlefPanel.GetComponent<BooksShelfPanel>());
            BuildCourseBooks(pages.courseBooksPanel.GetComponent<CourseBooksPanel>());
            BuildCourse(pages.coursePanel.GetComponent<CoursePanel>(), download);
            BuildCyclopedia(pages.cyclopediaPanel.GetComponent<CyclopediaPanel>());
            BuildBasicUnits(pages.basicUnitPanel.GetComponent<BasicUnitPanel>());
            BuildIPA(pages);

            // The app's sounds play through the AudioController on the CoreEngine object.
            var engine = pages.transform.parent.GetComponentInChildren<CoreEngine>(true);
            if (engine.GetComponent<AudioController>() == null) engine.gameObject.AddComponent<AudioController>();

            // The exam loader the unit and course papers start from, found by its path under the root canvas.
            var canvas = pages.transform.root;
            if (canvas.Find("DownLoadImage") == null) Wire(Add<Exam_DownLoadAssetsCtrl>("DownLoadImage", canvas, false));
        }

        static void BuildShelf(BooksShelfPanel shelf)
        {
            var item = Template("BookShelfItem", Go("Books", shelf.transform).transform).AddComponent<BookShelfItem>();
            Wire(item);
            item.newUpdateImage.SetActive(false);
            shelf.bookItem = item;
            shelf.versionObj.SetActive(false);
            Labelled(shelf.versionObj);
            Add<Button>("AddButton", shelf.versionObj.transform).gameObject.AddComponent<Image>();
            Add<Button>("MinusButton", shelf.versionObj.transform, false).gameObject.AddComponent<Image>();
            shelf.GradeTypeButtons = System.Enum.GetNames(typeof(Constants.GradeType)).Select(n => { var b = Go(n + "Button", shelf.transform); Labelled(b); return b; }).ToArray();
        }

        /// <summary>The courses of the course-book page, in the order the page lists them (WitRead first).</summary>
        public static readonly string[] Courses = { "WitRead", "FENG", "NCV", "MD3", "MEQ", "GER", "Grammar", "Cloze", "ReadCQ", "Essay" };

        static void BuildCourseBooks(CourseBooksPanel courseBooks)
        {
            // Each course button: its image, its text, its icon and the lock ("ClassImage", the third child).
            foreach (var name in Courses)
            {
                var course = Go(name, courseBooks.CoursesObj.transform);
                course.AddComponent<Image>();
                course.AddComponent<Button>();
                Add<TextMeshProUGUI>("Label", course.transform).text = name;
                Add<Image>("Icon", course.transform);
                Go("ClassImage", course.transform, false);
                course.GetComponent<Button>().onClick.AddListener(() => courseBooks.onCourseButtonClicked(course));
            }
            // The grammar levels: each button with its lock, the lock handed to the button's handler.
            courseBooks.GMclassObjList = new[] { "Primary", "Junior", "Grammar" }.Select(n => Go(n + "ClassImage", courseBooks.grammarImage.transform, false)).ToArray();
            var primary = Add<Button>("PrimaryButton", courseBooks.grammarImage.transform);
            primary.onClick.AddListener(() => courseBooks.onPrimaryButtonClicked(courseBooks.GMclassObjList[0]));
            var junior = Add<Button>("JuniorHighButton", courseBooks.grammarImage.transform);
            junior.onClick.AddListener(() => courseBooks.onJuniorHighButtonClicked(courseBooks.GMclassObjList[1]));
            courseBooks.dotweenList = Enumerable.Range(0, 2).Select(i => Go("Tween" + i, courseBooks.transform).transform).ToArray();
            foreach (var dropdown in new[] { courseBooks.gradeDropdown, courseBooks.gradeDropdown_essay, courseBooks.typeDropdown_essay })
                dropdown.captionText = dropdown.GetComponentInChildren<TextMeshProUGUI>(true);
            courseBooks.typeToggle.gameObject.SetActive(false);
            foreach (var hidden in new[] { courseBooks.grammarImage, courseBooks.clozeImage, courseBooks.readCQImage, courseBooks.essayImage }) hidden.SetActive(false);
        }

        static void BuildCourse(CoursePanel course, DownloadImage download)
        {
            course.downloadImage = download;
            // The book buttons and the download toggles of a course, each a template (shown, as the code reads its copies'
            // texts before showing them) in a list of its own.
            course.bookButton.transform.SetParent(Go("BookButtons", course.transform).transform, false);
            Labelled(course.bookButton);
            course.bookButton.AddComponent<Button>();
            course.bookDownButton.transform.SetParent(Go("BookDownButtons", course.transform).transform, false);
            Add<TextMeshProUGUI>("Label", course.bookDownButton.transform);
            var toggle = Add<Toggle>("Toggle", course.bookDownButton.transform);
            Add<Image>("Background", toggle.transform);
            Add<Image>("Image", toggle.transform);
            foreach (var button in new[] { course.okButton, course.downButton, course.deletlButton, course.updateButton, course.yesButton, course.noButton }) Labelled(button);
            course.dotweenList = Enumerable.Range(0, 8).Select(i => i == 0 || i == 7 ? Add<TextMeshProUGUI>("TweenText" + i, course.transform).transform : Go("Tween" + i, course.transform).transform).ToArray();
        }

        static void BuildBasicUnits(BasicUnitPanel basic)
        {
            basic.extendUnitItem = Tile<UnitItem>("extendUnitItem", Go("Items", basic.extendImage.transform).transform, null);
            basic.extendUnitItem.gameObject.SetActive(false);
            basic.unitButton.transform.SetParent(basic.unitScrollViewl.transform, false);
            basic.extendImage.SetActive(false);
        }

        static void BuildIPA(PageManager pages)
        {
            // The IPA page lists the symbols (IPAExamPanel): a button per sound, named by its code, with the text that
            // IpaScoreCtrl (over the group of buttons) writes the sound's score on. The 44 sounds of the IPA units come in
            // the chart's order, the clusters after them (the list answers those as not yet available).
            var list = pages.ipaPanel.GetComponent<IPAExamPanel>();
            var group = Go("Group", Add<IpaScoreCtrl>("IpaScoreCtrl", list.transform).transform);
            var codes = Constants.ipaChart.Keys.Except(Constants.addIPAList).Concat(Constants.addIPAList).ToList();
            for (int i = 0; i < codes.Count; i++)
            {
                int num = i;
                var button = Add<Button>(codes[i], group.transform);
                button.gameObject.AddComponent<Image>();
                Add<Text>("Text", button.transform);
                button.onClick.AddListener(() => list.onIPAButtonCilcked(num));
            }
            // A symbol's video and the webcam mirror are on the IPA video page (IPAPanel), which the list opens.
            IPAVideoPage(pages.ipaVideoPanel.GetComponent<IPAPanel>());
        }

        /// <summary>An IPA video page (IPAPanel): the symbol's video and the webcam mirror under its (hidden) parent.</summary>
        internal static void IPAVideoPage(IPAPanel page)
        {
            var video = Go("ipaVideo", page.transform);
            video.AddComponent<RawImage>();
            page.ipaVideo = video.AddComponent<UnitVideo>();
            page.ipaVideo.player = video.AddComponent<UnityEngine.Video.VideoPlayer>();
            Wire(page.ipaVideo);
            page.cameraRawParent ??= Go("cameraRawParent", page.transform);
            page.cameraRawParent.SetActive(false);
            var camera = Go("cameraRaw", page.cameraRawParent.transform);
            camera.AddComponent<RawImage>();
            page.cameraRaw = camera.AddComponent<CameraCtrl>();
            Wire(page);
            page.rotateButton.SetActive(false);
            page.CameraSlider.SetActive(false);
            page.cameraRaw.cameraRawParent = page.cameraRawParent;
            page.cameraRaw.rotateButton = page.rotateButton;
            page.cameraRaw.CameraSlider = page.CameraSlider;
            Wire(page.cameraRaw);
        }

        /// <summary>A number button of the dialogue and passage lists: its image and its (legacy) text.</summary>
        static Button NumButton(Component panel)
        {
            var button = Add<Button>("numButton", panel.transform);
            button.gameObject.AddComponent<Image>();
            Add<Text>("Text", button.transform);
            return button;
        }

        static void BuildCyclopedia(CyclopediaPanel cyclopedia)
        {
            // The unit's three counts, each on a button with its picture.
            foreach (var (text, name) in new[] { (cyclopedia.wordText, "WordButton"), (cyclopedia.diaText, "DialogueButton"), (cyclopedia.parText, "ParagraphButton") })
            {
                var button = Add<Button>(name, cyclopedia.unitPanel.transform);
                Add<Image>("Image", button.transform);
                text.transform.SetParent(button.transform, false);
            }
            cyclopedia.unitButton.transform.SetParent(cyclopedia.unitScrollViewl.transform, false);
            foreach (var panel in new[] { cyclopedia.unitPanel, cyclopedia.wordPanel, cyclopedia.dialoguePanel, cyclopedia.paragraphPanel }) panel.SetActive(false);

            var words = cyclopedia.wordPanel.AddComponent<CycWordPanel>();
            Wire(words);
            words.onImage = null;
            words.wordPane.SetActive(false);
            Add<TextMeshProUGUI>("Title", words.wordPane.transform);
            Go("Items", words.wordPane.transform);
            var word = Go("CycWordItem", words.transform, false).AddComponent<CycWordItem>();
            Wire(word);
            word.wordImage.transform.SetParent(word.A.transform, false);
            word.chineseText.transform.SetParent(word.B.transform, false);
            words.wordItem = word;

            var dialogues = cyclopedia.dialoguePanel.AddComponent<CycDialoguePanel>();
            dialogues.numButton = NumButton(dialogues);
            Wire(dialogues);
            var sentence = Go("CycSentenceItme", Go("Sentences", dialogues.transform).transform, false).AddComponent<CycSentenceItme>();
            var bubble = Go("Bubble", Go("Line", sentence.transform).transform);
            sentence.sentenceText = Add<TextMeshProUGUI>("sentenceText", bubble.transform);
            Wire(sentence);
            sentence.gameObject.AddComponent<Button>().onClick.AddListener(sentence.onButtonClicked);
            dialogues.sentenceItem = sentence;

            var paragraphs = cyclopedia.paragraphPanel.AddComponent<CycParagraphPanel>();
            paragraphs.numButton = NumButton(paragraphs);
            Wire(paragraphs);
            paragraphs.titleText.gameObject.AddComponent<TMPro.Examples.TMP_TextSelector_B>();
            paragraphs.text.gameObject.AddComponent<TMPro.Examples.TMP_TextSelector_B>();
        }

        /// <summary>Serialized string fields read "" where nothing is set, as Unity's serialization gives them.</summary>
        static void Strings(Component c)
        {
            foreach (var f in c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                if (f.FieldType == typeof(string) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && f.GetValue(c) == null) f.SetValue(c, "");
        }

        /// <summary>A unit tile as UnitItem and BasicUnitItem read it: the score under a badge, the rate under a bar.</summary>
        static T Tile<T>(string name, Transform parent, UnitPanel panel) where T : Component
        {
            var go = Go(name, parent);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            var badge = Go("ScoreBadge", go.transform);
            var back = Add<Image>("ScoreBack", badge.transform);
            Set(go.AddComponent<T>(), "scoreText", Add<TextMeshProUGUI>("scoreText", back.transform));
            var tile = go.GetComponent<T>();
            // A unit tile's click starts what the tile holds (the template's call, which its copies keep).
            if (tile is UnitItem item) go.GetComponent<Button>().onClick.AddPersistentListener(item, nameof(UnitItem.onButtonClicked));
            Set(tile, "scoreImage", Add<Image>("scoreImage", Go("ScoreMark", go.transform, false).transform));
            Set(tile, "rateImage", Add<Image>("rateImage", Go("Rate", go.transform, false).transform));
            Set(tile, "unitPanel", panel);
            Wire(tile);
            Strings(tile);
            Set(tile, "numText", null);
            Object.DestroyImmediate(go.transform.Find("numText").gameObject);
            return tile;
        }

        static void BuildUnits(UnitPanel units)
        {
            var items = Go("UnitItems", units.unitItemsScrollViewl.transform).transform;
            units.unitItem = Tile<UnitItem>("UnitItem", items, units);
            units.unitItem.gameObject.SetActive(false);
            var extra = Go("ExtraItems", units.unitItemsScrollViewl.transform).transform;
            foreach (var item in new[] { units.ipaItem, units.alphabetItem, units.nullItem }) item.transform.SetParent(extra, false);
            units.extendUnitItem = Tile<UnitItem>("extendUnitItem", units.extendImage.transform, units);
            units.extendUnitItem.gameObject.SetActive(false);
            units.emphasisButton = Tile<BasicUnitItem>("emphasisButton", items, units);
            units.examButton = Tile<BasicUnitItem>("examButton", items, units);
            var courseItem = Add<CourseUnitItem>("CourseUnitItem", Go("CourseUnitItems", units.unitItemsScrollViewl.transform).transform, false);
            Add<Image>("ScoreBack", Go("ScoreBadge", courseItem.transform).transform);
            courseItem.scoreText = Add<TextMeshProUGUI>("scoreText", courseItem.transform.Find("ScoreBadge/ScoreBack"));
            courseItem.gameObject.AddComponent<Button>().onClick.AddPersistentListener(courseItem, nameof(CourseUnitItem.onButtonClicked));
            Wire(courseItem);
            units.highUnitItem = courseItem;
            units.ncvContent.AddComponent<GridLayoutGroup>();
            units.unitsPane.SetActive(false);
            units.unitItemsScrollViewl.SetActive(false);
        }

        /// <summary>A hidden template with the given components, under the parent.</summary>
        static GameObject Template(string name, Transform parent)
        {
            var go = Go(name, parent, false);
            return go;
        }

        /// <summary>A button or object with a label and an image, as the code reads them from its children.</summary>
        static void Labelled(GameObject go)
        {
            if (go.GetComponentInChildren<TextMeshProUGUI>(true) == null) Add<TextMeshProUGUI>("Label", go.transform);
            if (go.GetComponent<Image>() == null) go.AddComponent<Image>();
        }

        static void BuildBooks(BooksPanel books, DownloadImage download)
        {
            books.downloadImage = download;
            // The popup's end button, shown when the downloads or deletes are done, closes it over the books or course page.
            download.endButton.AddComponent<Button>().onClick.AddListener(books.onOKButtonCilcked);
            var item = Template("BookItem", books.transform).AddComponent<BookItem>();
            Wire(item);
            foreach (var hidden in new Component[] { item.updateButton, item.downButton, item.deleteButton }) hidden.gameObject.SetActive(false);
            foreach (var hidden in new[] { item.scoreImage, item.newImage, item.newUpdateImage }) hidden.SetActive(false);
            books.bookItem = item;
            foreach (var button in new[] { books.gradeTypeObj, books.downButton, books.deletlButton, books.yesButton, books.noButton }) Labelled(button);
            books.versionObj.SetActive(false);
            Labelled(books.versionObj);
            books.versionObj.AddComponent<Button>();
            Go("NewUpdateImage", books.versionObj.transform, false);
            Add<Toggle>("Toggle", books.versionObj.transform, false).gameObject.AddComponent<Image>();
            books.GradeTypeButtons = System.Enum.GetNames(typeof(Constants.GradeType)).Select(n => { var b = Go(n + "Button", books.transform); Labelled(b); return b; }).ToArray();
            books.dotweenList = Enumerable.Range(0, 8).Select(i => Go("Tween" + i, books.transform).transform).ToArray();

            // The download page over the books page, opened by the page's download button; its tabs are the grade types.
            var panel = Go("DownloadPanel", books.transform, false).AddComponent<DownloadPanel>();
            books.button.AddComponent<Button>().onClick.AddListener(() => panel.gameObject.SetActive(true));
            Wire(panel);
            panel.buttons = new[] { "Primary", "JuniorHigh", "SeniorHigh", "Choiceness", "Course" }.Select(n => { var b = Add<Button>(n + "Tab", panel.transform); Labelled(b.gameObject); return b; }).ToArray();
            for (int i = 0; i < panel.buttons.Length; i++) { int tab = i; panel.buttons[i].onClick.AddListener(() => panel.onButtonClicked(tab)); }
            Labelled(panel.bookItem);
            Add<Image>("Button", panel.bookItem.transform);
            Add<Button>("DeleteButton", panel.bookItem.transform, false).gameObject.AddComponent<Image>();
            Add<Button>("DownloadButton", panel.bookItem.transform, false).gameObject.AddComponent<Image>();
            panel.versionObj.SetActive(false);
            Labelled(panel.versionObj);
            panel.versionObj.AddComponent<Button>();
        }
    }
}
