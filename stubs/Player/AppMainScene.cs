// Part of the player, the stand-in for Unity's part of running the app: builds the objects of the first scene,
// AppMain, from the project's real classes and gives their serialized fields the objects the scene would. Scenes are
// not written: this is the least the code needs to come up. Fields of UI types that are not given here get a child
// object of that type, named after the field; the prefabs the code loads from Resources are registered plainly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class AppMainScene
    {
        public const string Name = "AppMain";

        /// <summary>Prefabs the start path loads from Resources, in their plainest working form.</summary>
        public static void RegisterPrefabs()
        {
            Resources.RegisterPrefab(Constants.pathPrefabRes + "BlackCard", () =>
            {
                var go = new GameObject("BlackCard", typeof(RectTransform));
                go.AddComponent<Canvas>();
                go.AddComponent<uGuiAutoAdaption>();
                Add<Image>("Black", go.transform);
                return go;
            });
            Resources.RegisterPrefab(Constants.pathPrefabRes + "Canvas", () =>
            {
                var go = new GameObject("Canvas", typeof(RectTransform));
                go.AddComponent<Canvas>();
                return go;
            });
            // GlobalSet's prefab holds its icons: UnityUISingletonDontDes adds the GlobalSet itself, and a second copy from
            // the prefab would destroy the object as it wakes.
            Resources.RegisterPrefab("SingletonPrefabs/GlobalSet", () =>
            {
                var go = new GameObject("GlobalSet", typeof(RectTransform));
                var icons = Go("GlobalIcons", go.transform);
                icons.AddComponent<MyUIEvent>();
                foreach (var n in new[] { "FullScreen", "_FullScreen", "Quit" }) Add<Button>(n, icons.transform).gameObject.AddComponent<Image>();
                // The speech engine of every scene lives on this object, which stays from scene to scene.
                go.AddComponent<SingsoundEngine>();
                return go;
            });
            Resources.RegisterPrefab(Constants.pathPrefabRes + "ConfirmGroup", () =>
            {
                var go = new GameObject("ConfirmGroup", typeof(RectTransform));
                var dialog = Go("ConfirmDialog", go.transform);
                Add<TextMeshProUGUI>("DetailsText", dialog.transform);
                Add<Button>("YesButton", dialog.transform);
                Add<Button>("NoButton", dialog.transform);
                return go;
            });
            Resources.RegisterPrefab(Constants.pathPrefabRes + "ExitMessage", () =>
            {
                var go = new GameObject("ExitMessage", typeof(RectTransform));
                Add<Text>("Text", go.transform).text = "再按一次退出";
                return go;
            });
        }

        /// <summary>The panel class of each page of PageManager, and whether it stands on a child of the page.</summary>
        static readonly Dictionary<string, (Type type, bool child)> Panels = new Dictionary<string, (Type, bool)>
        {
            ["unitPanel"] = (typeof(UnitPanel), false), ["courseBooksPanel"] = (typeof(CourseBooksPanel), false),
            ["booksPanel"] = (typeof(BooksPanel), false), ["bookshlefPanel"] = (typeof(BooksShelfPanel), false),
            ["mePanel"] = (typeof(MePanel), false), ["coursePanel"] = (typeof(CoursePanel), false),
            ["settingPanel"] = (typeof(SettingPanel), false), ["HeadportraitPanel"] = (typeof(HeadportraitPanelCtrl), false),
            ["cyclopediaPanel"] = (typeof(CyclopediaPanel), false), ["videoPanel"] = (typeof(VideoPanel), false),
            ["mistakesPanel"] = (typeof(MistakesPanel), false), ["examinationMistakesPanel"] = (typeof(ExaminationMistakesPanel), false),
            ["examPanel"] = (typeof(ExamPanel), false), ["examinationPanel"] = (typeof(ExaminationPanel), false),
            ["basicUnitPanel"] = (typeof(BasicUnitPanel), false), ["privacyPanel"] = (typeof(PrivacyPanel), false),
            ["exercisesPanel"] = (typeof(ExercisesPanel), false), ["ipaPanel"] = (typeof(IPAExamPanel), false), ["ipaVideoPanel"] = (typeof(IPAPanel), false),
            ["clozePanel"] = (typeof(ClozePanel), false), ["essayPanel"] = (typeof(EssayPanel), false),
            ["taskPanel"] = (typeof(TaskManager), false), ["grammarPanel"] = (typeof(GrammarPanel), false),
            ["downloadImage"] = (typeof(DownloadImage), true), ["witRead"] = (typeof(WitRMainBar), true),
        };

        /// <summary>Builds the scene's objects; their Awake and OnEnable run as each comes alive.</summary>
        public static void Build()
        {
            RegisterPrefabs();
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            new GameObject("Savelog");
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var root = canvas.transform;

            // Everything is made inactive first and switched on at the end, as a scene's objects all wake together.
            var scene = Go("Scene", root, false);
            var at = scene.transform;

            var circles = Add<CircleMamager>("CircleMamager", at);
            circles.CircleList = Enumerable.Range(0, 7).Select(i => Add<Image>("Circle" + i, circles.transform).transform).ToArray();

            var pages = Add<PageManager>("PageManager", at);
            var login = Add<LoginPanel>("LoginPanel", at, false);
            var loading = Add<APPLoadingPanel>("LoadingPanel", at, false);
            var main = Add<MainPanelCtrl>("MainPanel", at, false);
            var update = Add<UpdatePanel>("UpdatePanel", at, false);
            var signUp = Add<SignUpPanelCtrl>("SignUpPanel", at, false);
            Set(pages, "loginPanel", login.gameObject);
            Set(pages, "loadingPanel", loading.gameObject);
            Set(pages, "pPLoadingPanel", loading);
            Set(pages, "mainPanel", main.gameObject);
            Set(pages, "updatePanel", update.gameObject);
            Set(pages, "signUpPanel", signUp);
            Wire(pages);
            foreach (var f in typeof(PageManager).GetFields().Where(f => f.FieldType == typeof(GameObject)))
            {
                var page = (GameObject)f.GetValue(pages);
                if (page.transform.parent != pages.transform) continue;
                page.SetActive(false);
                page.transform.SetParent(at, false);
                // Each page holds its panel class (some on a child), with its UI fields given as above.
                if (Panels.TryGetValue(f.Name, out var panel))
                    Wire(panel.child ? Go(panel.type.Name, page.transform).AddComponent(panel.type) : page.AddComponent(panel.type));
            }
            Wire(Go("TaskPanel", pages.taskPanel.transform).AddComponent<TaskPanel>());
            pages.backButton.SetActive(false);

            var tools = Add<LoginTools>("LoginTools", at);
            tools.loginPanel = login;
            login.loginTools = tools;
            Wire(login);
            login.loadingImage.SetActive(false);
            Add<Image>("Spinner", login.loadingImage.transform);
            Add<TextMeshProUGUI>("Text", login.loadingImage.transform);
            Go("UserTextParent", login.transform).transform.SetParent(login.transform);
            login.userText.transform.SetParent(login.transform.Find("UserTextParent"), false);
            login.loginButton.gameObject.AddComponent<Image>();
            // The UI events the scene wires to the login page's handlers.
            foreach (var field in new[] { "_accountInputText", "_passwordInputText" })
                ((InputField)typeof(LoginPanel).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(login)).onValueChanged.AddListener(_ => login.onValueChanged());
            login.passwordToggle.onValueChanged.AddListener(_ => login.onPasswordToggleValueChanged());
            Add<TextMeshProUGUI>("Label", login.loginButton);

            Wire(loading);
            loading.slider.onValueChanged.AddListener(_ => loading.onSliderValueChange());
            Wire(main, new Dictionary<string, int> { ["transforms"] = 15, ["classObjList"] = 3 });
            main.transforms[0].gameObject.AddComponent<Image>();
            main.transforms[1].gameObject.AddComponent<TextMeshProUGUI>();
            main.transforms[2].gameObject.AddComponent<TextMeshProUGUI>();
            Wire(signUp);

            var app = Add<AppMain>("AppMain", at);
            app.mainGroup = Go("MainGroup", at, false);
            var top = Add<TopPanleCtrl>("TopPanel", app.mainGroup.transform);
            Wire(top);
            top.examButtonRect.gameObject.AddComponent<Image>();
            top.simulationButtonRect.gameObject.AddComponent<Image>();
            Wire(app);

            var updateCtrl = Add<UpdateCtrl>("UpdateCtrl", at);
            Wire(updateCtrl);
            Add<CoreEngine>("CoreEngine", at);

            // The pages that have grown into classes of their own (each with a static BuildPages(PageManager)).
            foreach (var builder in typeof(AppMainScene).Assembly.GetTypes())
                builder.GetMethod("BuildPages", BindingFlags.Static | BindingFlags.Public, new[] { typeof(PageManager) })?.Invoke(null, new object[] { pages });
            scene.SetActive(true);
        }
    }
}
