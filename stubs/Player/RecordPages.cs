// Part of the player, the stand-in for Unity's part of running the app: the records of the Me page's first tab
// (MePanel.panes[0], the tab the page opens on): the mastery panes (IpaPane, the sounds' score out of 4400; MePane, the
// weak words of listening, reading and speaking with their WordImage template); and the reports of MyInfo (the subject
// records, built under it by SubjectStatisticsPages): the learning record (MyLearnRecord with its tags and panes
// LearnRecord_Progress, LearnRecord_Knowledge, LearnRecord_TopicCount and LearnRecord_ScoreStatistics with
// ScoreStatistics_All and ScoreStatistics_OneDay) and the homework report's panes (MyHomework with
// HomeworkPane_Knowledge, HomeworkPane_ScoreStatistics and HomeworkPane_TopicCount over MyInfo's calendar) and the exam
// report's panes of the subject tests (the same two panes in subject mode, beside MyExamination's own), and the
// wrong-topic notebook (MyWrongTopics with its dropdowns and the browser stand-in). MyInfo's tag buttons open the
// reports as the scene's buttons do.
using System.Linq;
using CP.ProChart;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;
using static Player.SceneParts;

namespace Player
{
    public static class RecordPages
    {
        /// <summary>A row template: its columns (each a child named for what it shows, with its text), hidden unless shown.</summary>
        static Transform Row(Transform parent, bool active, params string[] columns)
        {
            var row = Go("prefab", Go("List", parent).transform, active).transform;
            foreach (var column in columns) Add<TextMeshProUGUI>("Text", Go(column, row).transform);
            return row;
        }

        /// <summary>A tag button of a report: its selection mark, its panel, and the click the scene gives it.</summary>
        static TagButton Tag(string name, Transform parent, MyBase panel, UnityEngine.Events.UnityAction<TagButton> clicked)
        {
            var tag = Add<TagButton>(name, parent);
            tag.gameObject.AddComponent<Image>();
            tag.select = Go("select", tag.transform, false);
            tag.panel = panel;
            tag.onClick.AddListener(() => clicked(tag));
            return tag;
        }

        /// <summary>A pane with no data of its own shows MyInfo's no-data view.</summary>
        static void NoData(MyBase pane, MyInfo info)
        {
            pane.noDataEvent = new UIEvent.SimpleEvent();
            pane.noDataEvent.AddListener(info.ShowNoData);
            pane.hasDataEvent = new UIEvent.SimpleEvent();
            pane.hasDataEvent.AddListener(info.CloseNoData);
        }

        /// <summary>
        /// The word detail page of the dialogue's score page (WordInfoCtrl, hidden): a click on a weak word's text
        /// (WordItemCtrl) opens it on that word, and the scene's speech panel (its VoiceModule) moves into its record
        /// area while it is shown.
        /// </summary>
        public static void WordInfo(ScorePageCtrl page, WordItemCtrl word)
        {
            var info = Add<WordInfoCtrl>("WordInfo", page.transform, false);
            var voice = page.transform.parent.GetComponentInChildren<AILayer.VoiceModule>(true);
            info.voiceModule = voice.transform;
            // The word's score shows in its badge (the code colours the text's parent image).
            voice.wordScoreText.transform.SetParent(Add<Image>("ScoreBadge", voice.transform).transform);
            // The word's sounds: a small bar chart each (iPAPanel's copies, a label and a bar) in the scroll view's content.
            var scroll = Add<ScrollRect>("IpaScroll", voice.transform);
            voice.content.transform.SetParent(Go("Viewport", scroll.transform).transform);
            voice.content.AddComponent<ContentSizeFitter>();
            Add<Text>("Text", voice.iPAPanel.transform);
            Add<BarChart>("BarChart", voice.iPAPanel.transform);
            Wire(info);
            word.wordInfoCtrl = info;
            word.wordText.gameObject.AddComponent<Button>().onClick.AddPersistentListener(word, nameof(WordItemCtrl.OnTextButtonClicked));
        }

        /// <summary>
        /// The weak sounds of a score panel (IpaCtrl, its four sound buttons made by the scene's builder): a click on a
        /// button opens the sound's page (IPAPanel, hidden: the sound's video, its name and explanation, the webcam
        /// mirror, its tutorial picture), as on the app's IPA video page.
        /// </summary>
        public static void WeakSounds(IpaCtrl ipa)
        {
            var buttons = new[] { ipa.ipaButton0, ipa.ipaButton1, ipa.ipaButton2, ipa.ipaButton3 };
            for (int i = 0; i < buttons.Length; i++)
            {
                int index = i;
                buttons[i].gameObject.AddComponent<Button>().onClick.AddListener(() => ipa.onIpaButtonClicked(index));
            }
            var page = Add<IPAPanel>("IPAPanel", ipa.transform.parent, false);
            page.tutorialPanel = Add<TutorialPanel>("TutorialPanel", page.transform);
            page.tutorialPanel.gameObject.AddComponent<Image>().sprite = Resources.Load<Sprite>("Games/App/TutorialShowns02");
            page.tutorialPanel.gameObject.AddComponent<Button>().onClick.AddListener(page.tutorialPanel.onButtonClicked);
            BooksPages.IPAVideoPage(page);
            ipa.IPAPanel = page.gameObject;
        }

        public static void BuildPages(PageManager pages)
        {
            if (Object.FindObjectOfType<MyInfo>(true) == null) SubjectStatisticsPages.BuildPages(pages);
            var info = Object.FindObjectOfType<MyInfo>(true);
            info.learnRecordButton = Tag("learnRecordButton", info.transform, BuildLearnRecord(info), info.OnTagButtonClicked);
            info.wrongTopicTagButton = Tag("wrongTopicTagButton", info.transform, BuildWrongTopics(info), info.OnTagButtonClicked);
            BuildExamination(info);
            BuildHomework(info);
        }

        /// <summary>
        /// The wrong-topic notebook: the dropdowns of subject, book, grade, unit and the knowledge point template (in
        /// its content list), MyInfo's calendar, and the browser (on its image) that shows the page of the topics.
        /// </summary>
        static MyWrongTopics BuildWrongTopics(MyInfo info)
        {
            var wrong = Add<MyWrongTopics>("MyWrongTopics", info.transform, false);
            wrong.calendar = info.GetComponentInChildren<MyCalendar>(true);
            wrong.content = Go("content", wrong.transform).transform;
            foreach (var name in new[] { "subjectDp", "versionDp", "gradeDp", "unitDp", "knowledgeDp" })
            {
                var dropdown = (TMP_Dropdown)Make(typeof(TMP_Dropdown), name, wrong.content);
                dropdown.captionText = dropdown.transform.Find("Label").GetComponent<TextMeshProUGUI>();
                Set(wrong, name, dropdown);
            }
            wrong.browserImage = (RectTransform)Go("browserImage", wrong.transform).transform;
            var browser = Go("Browser", wrong.browserImage);
            browser.AddComponent<RawImage>();
            browser.AddComponent<Browser>();
            Wire(wrong);
            return wrong;
        }

        /// <summary>
        /// The exam report's panes of the subject tests beside SubjectStatisticsPages' (MyExamination): the knowledge
        /// points (each name with its hover tip) and the question types, over MyInfo's calendar, each with its tag.
        /// </summary>
        static void BuildExamination(MyInfo info)
        {
            var exam = info.GetComponentInChildren<MyExamination>(true);
            var calendar = info.GetComponentInChildren<MyCalendar>(true);

            var points = Add<HomeworkPane_TopicCount>("HomeworkPane_TopicCount", exam.transform, false);
            (points.calendar, points.isSubject) = (calendar, true);
            Wire(points);
            points.prefab = Row(points.transform, false, "Knowledge", "Right", "Total", "Rate");
            Add<TextMeshProUGUI>("Text", points.winObj.transform);
            var tip = points.prefab.GetChild(0).gameObject.AddComponent<TopicCountEvent_ExaminationPane>();
            (tip.winObj, tip.obj, tip.canvas) = (points.winObj, points.obj, points.canvas);

            var types = Add<HomeworkPane_ScoreStatistics>("HomeworkPane_ScoreStatistics", exam.transform, false);
            (types.calendar, types.isSubject) = (calendar, true);
            Wire(types);
            types.prefab = Row(types.transform, false, "Type", "Right", "Total", "Rate");

            foreach (var pane in new MyBase[] { points, types }) NoData(pane, info);
            Tag("topicCountTag", exam.transform, points, exam.OnButtonClicked);
            Tag("topicScoreTag", exam.transform, types, exam.OnButtonClicked);
        }

        /// <summary>
        /// The homework report's panes beside the list of papers done (SubjectStatisticsPages' MyHomework): the tags of
        /// its panes over the dates of MyInfo's calendar (question types, scores by paper, knowledge points).
        /// </summary>
        static void BuildHomework(MyInfo info)
        {
            var homework = info.GetComponentInChildren<MyHomework>(true);
            var calendar = info.GetComponentInChildren<MyCalendar>(true);

            var types = Add<HomeworkPane_Knowledge>("HomeworkPane_Knowledge", homework.transform, false);
            types.calendar = calendar;
            Wire(types);
            types.prefab = Row(types.transform, false, "Type", "Right", "Total", "Rate");

            var scores = Add<HomeworkPane_ScoreStatistics>("HomeworkPane_ScoreStatistics", homework.transform, false);
            scores.calendar = calendar;
            Wire(scores);
            scores.prefab = Row(scores.transform, false, "Paper", "Right", "Total", "Rate");

            var points = Add<HomeworkPane_TopicCount>("HomeworkPane_TopicCount", homework.transform, false);
            points.calendar = calendar;
            Wire(points);
            points.prefab = Row(points.transform, false, "Knowledge", "Right", "Total", "Rate");

            foreach (var pane in new MyBase[] { types, scores, points }) NoData(pane, info);
            var first = Tag("typeTag", homework.transform, types, homework.OnButtonClicked);
            Tag("scoreTag", homework.transform, scores, homework.OnButtonClicked);
            Tag("knowledgeTag", homework.transform, points, homework.OnButtonClicked);
            homework.showEvent = new UIEvent.SimpleEvent();
            homework.showEvent.AddListener(() => homework.OnButtonClicked(first));
        }

        /// <summary>The learning record: the subject dropdown and the tags of its four panes.</summary>
        static MyLearnRecord BuildLearnRecord(MyInfo info)
        {
            var record = Add<MyLearnRecord>("MyLearnRecord", info.transform, false);
            Wire(record);
            record.subjectDp.captionText = record.subjectDp.transform.Find("Label").GetComponent<TextMeshProUGUI>();

            var progress = Add<LearnRecord_Progress>("LearnRecord_Progress", record.transform, false);
            Wire(progress);
            progress.prefab = Row(progress.transform, false, "Date", "Grade", "Book", "Knowledge", "Grammar", "Time");
            foreach (var column in new[] { 3, 4 }) progress.prefab.GetChild(column).gameObject.AddComponent<PorgressEvent>();
            foreach (var text in new[] { "AllText", "TrueText", "FalseText" }) Add<TextMeshProUGUI>(text, progress.winObj.transform);
            progress.knowledge = Add<PorgressEvent>("knowledge", progress.transform);
            progress.knowledge.isKnowlege = true;
            progress.grammar = Add<PorgressEvent>("grammar", progress.transform);
            foreach (var summary in new[] { progress.knowledge, progress.grammar }) (summary.winObj, summary.canvas) = (progress.winObj, progress.canvas);

            var knowledge = Add<LearnRecord_Knowledge>("LearnRecord_Knowledge", record.transform, false);
            Wire(knowledge);
            knowledge.isKnowlege = true;
            knowledge.prefab = Row(knowledge.transform, false, "Index", "Grade", "Book", "Name", "Total", "Rate");

            var count = Add<LearnRecord_TopicCount>("LearnRecord_TopicCount", record.transform, false);
            Wire(count);

            var statistics = Add<LearnRecord_ScoreStatistics>("LearnRecord_ScoreStatistics", record.transform, false);
            Wire(statistics);
            var all = Add<ScoreStatistics_All>("ScoreStatistics_All", statistics.transform, false);
            Wire(all);
            // The days' rows and the day's are copies of their templates filled before they are shown: the templates
            // are shown.
            all.prefab = Row(all.transform, true, "Date", "Accuracy", "Total", "Right");
            all.prefab.gameObject.AddComponent<Button>();
            all.noDataEvent = new UIEvent.SimpleEvent();
            all.noDataEvent.AddListener(info.ShowNoData);
            all.hasDataEvent = new UIEvent.SimpleEvent();
            all.hasDataEvent.AddListener(info.CloseNoData);
            var day = Add<ScoreStatistics_OneDay>("ScoreStatistics_OneDay", statistics.transform, false);
            Wire(day);
            day.prefab = Row(day.transform, true, "Diff", "Accuracy", "Total", "Right");
            (statistics.scoreStatistics_All, statistics.scoreStatistics_OneDay) = (all, day);

            foreach (var pane in new MyBase[] { progress, knowledge, count, statistics }) NoData(pane, info);
            var first = Tag("progressTag", record.transform, progress, record.OnButtonClicked);
            Tag("knowledgeTag", record.transform, knowledge, record.OnButtonClicked);
            Tag("topicCountTag", record.transform, count, record.OnButtonClicked);
            Tag("scoreStatisticsTag", record.transform, statistics, record.OnButtonClicked);
            // Shown with no tag chosen yet: the first tag's pane.
            record.showEvent = new UIEvent.SimpleEvent();
            record.showEvent.AddListener(() => record.OnButtonClicked(first));
            return record;
        }

        /// <summary>The records of the Me page's first tab (called by the Me page's builder once it made its tabs).</summary>
        public static void BuildMeRecords(Transform tab)
        {

            var ipa = Add<IpaPane>("IpaPane", tab, false);
            Wire(ipa);
            ipa.gameObject.SetActive(true);

            var weak = Go("MePane", tab, false);
            var mePane = weak.AddComponent<MePane>();
            Wire(mePane);
            mePane.wordImage = WordImage(weak.transform);
            weak.SetActive(true);
        }

        /// <summary>A weak word's template (hidden; MePane shows its copies): word, sounds, meaning and its button.</summary>
        static WordImage WordImage(Transform parent)
        {
            var word = Add<WordImage>("wordImage", parent, false);
            word.wordText = Add<TextMeshProUGUI>("wordText", word.transform);
            word.ipaText = Add<TextMeshProUGUI>("ipaText", word.transform);
            word.c1Text = Add<TextMeshProUGUI>("c1Text", word.transform);
            word.buttonImage = word.gameObject.AddComponent<Image>();
            word.gameObject.AddComponent<Button>().onClick.AddPersistentListener(word, nameof(word.onButtonClicked));
            return word;
        }
    }
}
