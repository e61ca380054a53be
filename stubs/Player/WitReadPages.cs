// Part of the player, the stand-in for Unity's part of running the app: the objects of the smart reading page
// (AppPage.WitRead) that its code finds by child index: WitRMainBar (the three sections, their card lists, the search
// list, search, sort and quit), the article card prefab (Prefabs/Card) and WitReadLinkBar (the four stages and the
// hint). Objects whose names the code reads are named as it reads them; the rest are named after what they hold.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class WitReadPages
    {
        public static void BuildPages(PageManager pages)
        {
            // The scene's event system, which a pressed button becomes the selected object of.
            if (Object.FindObjectOfType<EventSystem>(true) == null) Add<EventSystem>("EventSystem", pages.transform.parent);

            Resources.RegisterPrefab("Prefabs/Card", Card);
            var bar = pages.witRead.GetComponentInChildren<WitRMainBar>(true);
            // The fields the generic wiring gave children for: the loading cover stays, beside the bar.
            bar._LoadingBar.SetParent(pages.witRead.transform, false);
            bar._MainBar.SetParent(pages.witRead.transform, false);
            bar._MainBar.gameObject.SetActive(false);
            MainBar(bar.transform);

            var link = Add<WitReadLinkBar>("WitReadLinkBar", pages.witRead.transform);
            LinkBar(Go("LinkBar", link.transform).transform);

            Resources.RegisterPrefab("Prefabs/GGd", () =>
            {
                var mark = new GameObject("GGd", typeof(RectTransform));
                Add<Image>("Image", mark.transform);
                Text("Text", mark.transform);
                return mark;
            });
            // The icons the stages swap (stars, record, play and pause): blank sprites named after them.
            foreach (var icon in new[] { "StarY", "StarG", "RecordPlay", "RecordStop", "SelfRecordPlay", "SelfRecordPause", "Play", "Pause" })
                Resources.Register("Icon/" + icon, () =>
                {
                    var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                    sprite.name = icon;
                    return sprite;
                });
            var learn = Add<WitRLearnBar>("WitRLearnBar", pages.witRead.transform);
            // Shown from the start, under the main bar, as Awake finds its lists among the shown objects.
            LearnBar(Go("LearnBar", learn.transform).transform);
            learn.transform.SetSiblingIndex(0);
        }

        /// <summary>
        /// A stage: 0 the top bar (pause, quit, title, timer), 1 the article, 2 the questions (WitRExamBar), 3 the
        /// score, 4 the answer sheet, 5 the pause panel, 6 the time bar, 7 the hint.
        /// </summary>
        static void LearnBar(Transform bar)
        {
            var top = Go("Bg", bar);
            Button("Pause", top.transform);
            Button("Quit", top.transform);
            Text("Title", top.transform);
            Go("Time", top.transform);
            var essay = List("Essay", bar, false);
            essay.content.gameObject.AddComponent<TMPro.TextMeshProUGUI>();

            var questions = Go("Que", bar);
            var exam = Go("Exam", questions.transform, false);
            Go("Head", exam.transform);
            AudioButton("QueAudio", exam.transform).gameObject.SetActive(false);
            Add<Image>("QueImage", exam.transform, false);
            Text("QueText", exam.transform).gameObject.SetActive(false);
            var examBar = questions.AddComponent<WitRExamBar>();
            foreach (var kind in new[] { "AnsAudio", "AnsImage", "AnsText" })
            {
                var options = Go(kind, exam.transform, false);
                var group = options.AddComponent<ToggleGroup>();
                for (int i = 0; i < 4; i++)
                {
                    var toggle = Add<Toggle>("Option" + i, options.transform, false);
                    toggle.group = group;
                    // A picture option: 0 its frame with the picture; an audio option: 1 its play button, 2 its letter.
                    if (kind == "AnsImage") Add<Image>("Image", Go("Frame", toggle.transform).transform);
                    toggle.graphic = Add<Image>("Checkmark", toggle.transform);
                    if (kind == "AnsAudio") AudioButton("Audio", toggle.transform);
                    Text("Text", toggle.transform);
                    toggle.onValueChanged.AddListener(_ => examBar.SelectAnswer(toggle.transform));
                }
            }
            var buttons = Go("Buttons", exam.transform);
            var learnButtons = Go("Learn", buttons.transform);
            AudioButton("Icon", learnButtons.transform);   // the paragraph's audio
            Button("Translation", learnButtons.transform);
            Button("Comment", learnButtons.transform);
            Go("Space", buttons.transform);
            Button("Last", buttons.transform);
            Button("Next", buttons.transform);
            var video = Go("Video", exam.transform, false);
            var player = Add<UnityEngine.Video.VideoPlayer>("Player", video.transform);
            player.gameObject.AddComponent<RawImage>();
            var controls = Go("Controls", video.transform);
            Button("Play", controls.transform);
            Add<Slider>("Slider", controls.transform);
            Text("Time", controls.transform);
            var videoBar = video.AddComponent<WitRVideoBar>();
            videoBar.EssayBar = essay.GetComponent<RectTransform>();
            Wire(videoBar);
            Read(Go("Read", questions.transform).transform);   // shown until WitRSpeakLink wakes, which hides it
            var sentences = Go("SecTran", questions.transform);
            var sentenceList = List("Scroll", sentences.transform, true);
            Text("Sentence", sentenceList.content);
            Text("Meaning", sentenceList.content);
            Button("Close", sentences.transform);
            var words = Go("WordTran", questions.transform);
            var scroll = List("Scroll", words.transform, true);
            Text("Word", scroll.content);
            var sounds = Go("Sounds", scroll.content);
            foreach (var name in new[] { "UK", "US" })
            {
                var sound = Button(name, sounds.transform);
                Text("Text", sound.transform);
                sound.gameObject.AddComponent<AudioSource>();
                sound.onClick.AddListener(() => sound.GetComponent<AudioSource>().Play());
            }
            Text("Sense", scroll.content);
            Button("Close", words.transform);
            Button("Close", Go("Comment", questions.transform).transform);

            var score = Go("Score", bar);
            var panel = Go("Panel", score.transform);
            var grade = Go("Grade", panel.transform);
            var badge = Go("Badge", grade.transform);
            Add<Image>("Image", badge.transform);
            Text("Text", badge.transform);
            Text("Text", Go("Comment", panel.transform).transform);
            Go("List", Go("Topics", panel.transform, false).transform);
            Go("Space", panel.transform);
            var scoreButtons = Go("Buttons", panel.transform);
            Button("Rest", Add<Image>("Rest", scoreButtons.transform).transform);
            Text("Text", Button("Next", scoreButtons.transform).transform);

            var sheet = Go("Sheet", bar);
            Button("Close", Go("Top", sheet.transform).transform);
            List("List", sheet.transform, true);
            var pause = Go("Pause", bar, false);
            var pauseButtons = Go("Buttons", pause.transform);
            Button("Continue", pauseButtons.transform);
            Button("Quit", pauseButtons.transform);
            Add<Image>("Fill", Go("Schedule", bar, false).transform);
            var hint = Go("Hint", bar, false);
            var hintContent = Go("Content", hint.transform);
            Text("Text", hintContent.transform);
            Button("Yes", hintContent.transform);
            Button("No", hintContent.transform);
            // The read-aloud stage's script, on the stage's bar (its children: 1 the article, 2/1 the read-aloud bar).
            bar.gameObject.AddComponent<WitRSpeakLink>();
        }

        /// <summary>A play button for an audio (BtnAudioPlay: the filled image, its button and the AudioSource).</summary>
        static Image AudioButton(string name, Transform parent)
        {
            var image = Add<Image>(name, parent);
            Button("Play", image.transform);
            image.gameObject.AddComponent<AudioSource>();
            image.gameObject.AddComponent<BtnAudioPlay>();
            return image;
        }

        /// <summary>
        /// The read-aloud bar (WitRSpeakLink), with the AudioSource it records into: 0 the test (1 the record button's
        /// ring and icon, 2 the 128 bars of the waveform, 3 the paragraph's audio: play, slider, time), 1 the score (0
        /// the own recording's ring and play, 1 five stars, 3 again, 4 next, 5 the cover while scoring).
        /// </summary>
        static void Read(Transform read)
        {
            read.gameObject.AddComponent<AudioSource>();
            var test = Go("Test", read);
            Text("Title", test.transform);
            var record = Add<Image>("Record", test.transform);
            Button("Icon", record.transform);
            var wave = Go("Wave", test.transform);
            for (int i = 0; i < 128; i++) Go("Bar" + i, wave.transform);
            var original = Go("Original", test.transform);
            Button("Play", original.transform);
            Add<Slider>("Slider", original.transform);
            Text("Time", original.transform);
            original.AddComponent<AudioSource>();
            var score = Go("Score", read);
            var own = Add<Image>("Own", score.transform);
            Button("Icon", own.transform);
            var stars = Go("Stars", score.transform);
            for (int i = 0; i < 5; i++) Add<Image>("Star" + i, stars.transform);
            Text("Title", score.transform);
            Button("Again", score.transform);
            Text("Text", Button("Next", score.transform).transform);
            Text("Text", Go("Scoring", score.transform).transform).text = "评测中...";
        }

        static T Add<T>(string name, Transform parent, bool active = true) where T : Component => SceneParts.Add<T>(name, parent, active);

        static Button Button(string name, Transform parent, bool active = true)
        {
            var button = (Button)Make(typeof(Button), name, parent);
            button.gameObject.SetActive(active);
            return button;
        }

        static Text Text(string name, Transform parent) => Add<Text>(name, parent);

        static ScrollRect List(string name, Transform parent, bool active)
        {
            var list = Add<ScrollRect>(name, parent, active);
            list.content = Go("Content", list.transform).GetComponent<RectTransform>();
            return list;
        }

        /// <summary>Children 0-2 the sections, 3 the card lists (3: search), 4 search, 5 sort, 6 quit.</summary>
        static void MainBar(Transform bar)
        {
            foreach (var name in new[] { "智阅读一级", "智阅读二级", "智阅读三级" })
            {
                var section = Add<Image>(name, bar);
                Button("Button", section.transform);
                Go("Lock", section.transform, false);
            }
            var lists = Go("Lists", bar);
            for (int i = 0; i < 3; i++) List("List" + i, lists.transform, true);
            var search = List("SearchList", lists.transform, false);
            Go("Scrollbar", search.transform);
            Go("Title", search.transform);
            Go("Empty", search.transform);

            var input = Add<InputField>("Search", bar);
            Button("SearchButton", input.transform);
            input.textComponent = Text("Text", input.transform);
            Text("Placeholder", input.transform);
            Button("EmptyBtn", input.transform, false);
            Button("SearchQuit", input.transform, false);
            var main = bar.GetComponent<WitRMainBar>();
            input.onValueChanged.AddListener(_ => main.AddLinInput());

            var sort = Add<Button>("Sort", bar);
            sort.gameObject.AddComponent<Image>();
            var menu = Go("SortMenu", sort.transform, false);
            foreach (var name in new[] { "GradeN", "GradeP", "DateN", "DateP" })
                Text("Text", Button(name, menu.transform).transform);
            Button("Quit", bar);
        }

        /// <summary>An article's card: 0 picture (1 grade badge, 2 title, meaning and description), 1 date.</summary>
        static GameObject Card()
        {
            var card = new GameObject("Card", typeof(RectTransform));
            card.AddComponent<Image>();
            card.AddComponent<Button>();
            var picture = Add<Image>("Picture", card.transform);
            Go("Cover", picture.transform);
            var grade = Go("Grade", picture.transform);
            Add<Image>("Image", grade.transform);
            Text("Text", grade.transform);
            var info = Go("Info", picture.transform);
            Go("TitleIcon", info.transform);
            Text("Title", info.transform);
            Go("MeanIcon", info.transform);
            Text("Mean", info.transform);
            Go("DescIcon", info.transform);
            var desc = Go("Desc", info.transform);
            Go("Icon", desc.transform);
            Text("Text", desc.transform);
            Text("Date", card.transform);
            return card;
        }

        /// <summary>Child 0 the head (section, title), 1-4 the stages (3: the grade badge), 5 quit, 6 the hint.</summary>
        static void LinkBar(Transform bar)
        {
            var head = Go("Head", bar);
            Text("Section", head.transform);
            Text("Title", head.transform);
            foreach (var name in new[] { "Prep", "Speak", "Learn", "Evaluation" })
            {
                var stage = Button(name, bar);
                Text("Name", stage.transform);
                Go("Icon", stage.transform);
                Text("Badge", Go("Grade", stage.transform).transform);
            }
            Button("Quit", bar);
            var hint = Go("Hint", bar, false);
            var content = Go("Content", hint.transform);
            Text("Text", content.transform);
            Button("Yes", content.transform);
            Button("No", content.transform);
        }
    }
}
