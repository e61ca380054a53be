// Part of the player, the stand-in for Unity's part of running the app: the AppMain pages of the account and the
// app's shell (intro video, privacy, student profile, Me page with its phone pane, portrait, settings and
// the tools that report in the background), with the children, arrays and events their code looks up.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using static Player.SceneParts;

namespace Player
{
    public static class AccountPages
    {
        public static void BuildPages(PageManager pages)
        {
            BuildVideo(pages.videoPanel);
            BuildPrivacy(pages.privacyPanel.GetComponent<PrivacyPanel>());
            BuildSignUp(pages.signUpPanel);
            BuildMe(pages.mePanel.GetComponent<MePanel>());
            BuildPortrait(pages.HeadportraitPanel.GetComponent<HeadportraitPanelCtrl>());
            BuildSetting(pages.settingPanel.GetComponent<SettingPanel>());
            BuildTutorial(pages.ipaVideoPanel.GetComponent<IPAPanel>());
            Add<GlobalSetTools>("GlobalSetTools", pages.transform.parent);
        }

        /// <summary>The intro video: its player, picture and sound, with its clip; the page shows at the start.</summary>
        static void BuildVideo(GameObject page)
        {
            var video = page.GetComponent<VideoPanel>();
            video.videoClip = new VideoClip { name = "Intro", length = 5 };
            page.AddComponent<VideoPlayer>().clip = video.videoClip;
            page.AddComponent<RawImage>();
            page.AddComponent<AudioSource>();
            // Init must run before the panel's first frame (its Update reads what Init finds), as the scene's set-up does;
            // then the scene plays the clip, which ends into the Login page (the panel's endCallBack), at the app's start
            // only: a return to AppMain after the login (Director.IsLogin, as AppMain.Awake tells them) opens its page.
            video.Init();
            if (Director.IsLogin) return;
            video.Play();
            page.SetActive(true);
        }

        static void BuildPrivacy(PrivacyPanel privacy)
        {
            Arrays(privacy, new Dictionary<string, int> { ["panes"] = 1, ["buttonTexts"] = 3 });
            // The account-deletion pane: its hint and its confirm content (which the code hides while the request runs).
            Add<TextMeshProUGUI>("Text", privacy.panes[0].transform);
            Go("Content", privacy.panes[0].transform);
        }

        /// <summary>Gives the page's arrays (left empty when the page was made) as many items as its jobs show.</summary>
        static void Arrays(Component page, Dictionary<string, int> sizes)
        {
            foreach (var field in sizes.Keys) Set(page, field, null);
            Wire(page, sizes);
        }

        /// <summary>A dropdown shows its choice in its label.</summary>
        static void Caption(TMP_Dropdown dropdown)
        {
            dropdown.captionText = dropdown.transform.Find("Label").GetComponent<TextMeshProUGUI>();
            dropdown.gameObject.AddComponent<Image>();
        }

        static void BuildSignUp(SignUpPanelCtrl signUp)
        {
            signUp.Bar_Hint.AddComponent<TextMeshProUGUI>();
            foreach (var dropdown in new[] { signUp.gradeDrop, signUp.dropList1, signUp.dropList2, signUp.dropList3, signUp.dropList4 }) Caption(dropdown);
            foreach (var input in new[] { signUp.age, signUp.phone, signUp.weChat, signUp.accountName }) input.gameObject.AddComponent<Image>();
        }

        static void BuildMe(MePanel me)
        {
            Arrays(me, new Dictionary<string, int> { ["changeButtons"] = 2, ["panes"] = 2 });
            me.cardObj.SetActive(false);
            Add<TextMeshProUGUI>("NameText", me.cardObj.transform);
            Add<TextMeshProUGUI>("TimeText", me.cardObj.transform);
            Caption(me.dropdown);
            me.dropdown.onValueChanged.AddListener(_ => me.OnDropdownValueChanged());
            // The second tab is the pane that changes the bound phone.
            var phone = me.panes[1].AddComponent<PhonePane_MePanel>();
            Wire(phone);
            phone.Bar_Hint.AddComponent<TextMeshProUGUI>();
            RecordPages.BuildMeRecords(me.panes[0].transform);
        }

        static void BuildPortrait(HeadportraitPanelCtrl portrait)
        {
            Wire(portrait);
            // The picture is cut from the screen by the canvas's scale (the scaler that a canvas of the editor has).
            var canvas = portrait.transform.root.gameObject;
            if (canvas.GetComponent<CanvasScaler>() == null) canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
            // The camera's picture sits in a frame with its mask.
            var frame = Go("CameraFrame", portrait.transform);
            portrait.image_userIcon.transform.SetParent(frame.transform, false);
            Go("mask", frame.transform);
        }

        /// <summary>
        /// The IPA video page's tutorial (its first picture, a button over it going on); the page's video is built
        /// by BooksPages.
        /// </summary>
        static void BuildTutorial(IPAPanel ipa)
        {
            ipa.tutorialPanel = Add<TutorialPanel>("TutorialPanel", ipa.transform);
            ipa.tutorialPanel.gameObject.AddComponent<Image>().sprite = Resources.Load<Sprite>("Games/App/TutorialShowns02");
            var next = ipa.tutorialPanel.gameObject.AddComponent<Button>();
            next.onClick.AddListener(ipa.tutorialPanel.onButtonClicked);
        }

        static void BuildSetting(SettingPanel setting)
        {
            Arrays(setting, new Dictionary<string, int> { ["images"] = 4, ["buttons"] = 4 });
            // Tabs 1 (feedback with the log file) and 2 (feedback text) have the upload's parts.
            foreach (var tab in new[] { setting.images[1], setting.images[2] })
            {
                Add<TextMeshProUGUI>("Text", tab.transform);
                Add<TextMeshProUGUI>("SliderText", tab.transform);
                Make(typeof(Slider), "Slider", tab.transform);
                Make(typeof(TMP_InputField), "InputField", tab.transform);
                Make(typeof(Button), "Button", tab.transform);
            }
            // No tab is chosen until the page opens (its lastNum starts at -1): the tabs are hidden, their buttons unlit.
            foreach (var tab in setting.images) tab.SetActive(false);
            foreach (var button in setting.buttons)
            {
                button.AddComponent<Image>().enabled = false;
                Add<TextMeshProUGUI>("Label", button.transform);
            }
            foreach (var button in new[] { setting.screenButton, setting.keyboardButton })
            {
                Go("NoImage", button.transform);
                Go("YesImage", button.transform);
            }
        }
    }
}
