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
            Add<AudioSource>("QueAudio", exam.transform, false);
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
                    toggle.graphic = Add<Image>("Checkmark", toggle.transform);
                    if (kind == "AnsAudio") Add<AudioSource>("Audio", toggle.transform);
                    else if (kind == "AnsImage") Add<Image>("Image", Go("Frame", toggle.transform).transform);
                    Text("Text", toggle.transform);
                    toggle.onValueChanged.AddListener(_ => examBar.SelectAnswer(toggle.transform));
                }
            }
            var buttons = Go("Buttons", exam.transform);
            var learnButtons = Go("Learn", buttons.transform);
            Go("Icon", learnButtons.transform);
            Button("Translation", learnButtons.transform);
            Button("Comment", learnButtons.transform);
            Go("Space", buttons.transform);
            Button("Last", buttons.transform);
            Button("Next", buttons.transform);
            var video = Go("Video", exam.transform, false);
            Add<UnityEngine.Video.VideoPlayer>("Player", video.transform);
            Button("Play", Go("Controls", video.transform).transform);
            Go("Read", questions.transform, false);
            Button("Close", Go("SecTran", questions.transform).transform);
            var words = Go("WordTran", questions.transform);
            var scroll = List("Scroll", words.transform, true);
            Text("Word", scroll.content);
            var sounds = Go("Sounds", scroll.content);
            Button("UK", sounds.transform);
            Button("US", sounds.transform);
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
