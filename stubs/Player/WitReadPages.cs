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
