// Part of the player, the stand-in for Unity's part of running the app: what AppMain holds for speech scoring. The
// shared record/score widget (CoreEngine.voiceModule, a VoiceModule under the Canvas that the word page moves into
// its record area): its record, stop, model and replay buttons each under a pie timer, the word score badge, the
// word bar and the IPA bar chart (a scroll content and its panel template); the game controller whose AudioSource
// and AudioController it plays through; the WaitCover prefab ("评测中..." while a recording is scored, its cancel
// dialog after 7 taps); and UseMicrophone, the microphone check. The tools that `add` makes: SpaceHomeManager's
// browser image (a RawImage holding the Browser), WitTest's AudioSource (on a child, where it looks for it) and the
// parts of RootChatManager, the AI tutor chat.
using CP.ProChart;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class SpeechPages
    {
        public static void RegisterPrefabs()
        {
            ToolParts[typeof(SpaceHomeManager)] = tool =>
                Add<RawImage>("RawImage", ((SpaceHomeManager)tool).browserImage.transform).gameObject.AddComponent<ZenFulcrum.EmbeddedBrowser.Browser>();
            ToolParts[typeof(WitTest)] = tool => Add<AudioSource>("AudioSource", tool.transform);
            ToolParts[typeof(RootChatManager)] = tool => RootChat((RootChatManager)tool);
            Resources.RegisterPrefab(Constants.pathPrefabRes + "WaitCover", () =>
            {
                var go = new GameObject("WaitCover", typeof(RectTransform));
                go.SetActive(false);
                var cover = go.AddComponent<WaitCoverCtrl>();
                cover.waitText = Add<Text>("WaitText", go.transform).gameObject;
                cover.confirmDialog = Go("ConfirmDialog", go.transform, false);
                go.SetActive(true);
                return go;
            });
        }

        public static void BuildPages(PageManager pages)
        {
            RegisterPrefabs();
            var canvas = pages.transform.root;
            var core = pages.transform.parent.Find("CoreEngine")?.GetComponent<CoreEngine>();
            if (core == null || core.voiceModule != null) return;
            if (canvas.Find(Constants.objGameController) == null)
            {
                var controller = Go(Constants.objGameController, canvas);
                controller.AddComponent<AudioSource>();
                controller.AddComponent<AudioController>();
            }
            core.voiceModule = VoiceModule(canvas);
            core.voiceModule.transform.SetAsFirstSibling();
            // The microphone check that the recordings report to (its level meter) and that a test record runs on.
            Add<UseMicrophone>("UseMicrophone", canvas);
        }

        /// <summary>
        /// The AI tutor chat's parts: its AudioSource (the replies spoken), the 128 bars of its level meter, the chat list
        /// with its three bubble prefabs (RootChatItem: text, picture, video, face, bubble), and the speech recognition
        /// and synthesis engines (each with its AudioSource).
        /// </summary>
        static void RootChat(RootChatManager chat)
        {
            chat.gameObject.AddComponent<AudioSource>();
            for (int i = 0; i < 128; i++) Add<Image>("Bar" + i, chat.recordResult);
            foreach (var name in new[] { "ChatBubbleLeft", "ChatBubbleRight", "ChatBubbleMiddle" })
            {
                var item = Add<RootChatItem>(name, chat.mLoopListView.transform, false);
                item.gameObject.AddComponent<SuperScrollView.LoopListViewItem2>();
                item.mMsgVideo = Add<UnitVideo>("mMsgVideo", item.transform);
                Wire(item);
                item.mMsgText.gameObject.AddComponent<ContentSizeFitter>();
            }
            Add<AudioSource>("ASTEngine_Ifly", chat.transform).gameObject.AddComponent<ASTEngine_Ifly>();
            Add<AudioSource>("TTSEngine_Ifly", chat.transform).gameObject.AddComponent<TTSEngine_Ifly>();
        }

        /// <summary>The record/score widget, built inactive, then woken.</summary>
        public static AILayer.VoiceModule VoiceModule(Transform parent) => VoiceModule<AILayer.VoiceModule>(parent, true);

        /// <summary>The record/score widget of that class (VoiceModuleFull in the AI chat lesson), built inactive, woken when asked.</summary>
        public static T VoiceModule<T>(Transform parent, bool wake) where T : AILayer.VoiceModule
        {
            var voice = Add<T>("VoiceModule", parent, false);
            foreach (var name in new[] { "recordButton", "stopButton", "modelButton", "modelStopButton", "replayButton", "replayStopButton" })
            {
                var pie = Add<PieChart>(name + "Pie", voice.transform);
                var button = Add<Button>(name, pie.transform);
                button.gameObject.AddComponent<Image>();
                Set(voice, name, button.gameObject);
            }
            voice.recordButton.GetComponent<Button>().onClick.AddListener(voice.onRecordButtonClicked);
            voice.stopButton.GetComponent<Button>().onClick.AddListener(voice.onStopButtonClicked);
            voice.modelButton.GetComponent<Button>().onClick.AddListener(voice.onModelButtonClicked);
            voice.replayButton.GetComponent<Button>().onClick.AddListener(voice.onReplayButtonClicked);
            voice.stopButton.SetActive(false);
            voice.wordBar = Add<BarChart>("WordBar", voice.transform);
            var badge = Add<Image>("ScoreBadge", voice.transform);
            voice.wordScoreText = Add<TextMeshProUGUI>("WordScoreText", badge.transform);
            voice.wordSpokenText = Add<TextMeshProUGUI>("WordSpokenText", voice.transform);
            // The IPA bars: a panel per phone in a scroll content (ScrollRect/Viewport/Content).
            var scroll = Add<ScrollRect>("IPAScroll", voice.transform);
            var viewport = Go("Viewport", scroll.transform);
            voice.content = Go("Content", viewport.transform);
            voice.content.AddComponent<ContentSizeFitter>();
            voice.iPAPanel = Go("IPAPanel", voice.transform, false);
            Add<Text>("Text", voice.iPAPanel.transform);
            Add<BarChart>("Bar", voice.iPAPanel.transform);
            if (wake) voice.gameObject.SetActive(true);
            return voice;
        }
    }
}
