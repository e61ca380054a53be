// Part of the player, the stand-in for Unity's part of running the app: the scene "BasicEnding", the results of a
// practice session. It holds BasicEnding with its panes (listening, reading and speaking rows of words, dialogue lines
// and paragraph sentences) in a scroll view, the row templates (BsaicWordItem: text, model and replay buttons, score
// badge, stars, the syllable chart), the spoken words (WordListCtrl with its ten WordDictItem slots, each with its
// ProChart bar), an AudioController for the model and replay audio and CoreEngine.
using System.Collections.Generic;
using System.Linq;
using CP.ProChart;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class BasicEndingScene
    {
        public const string Name = "BasicEnding";

        static SpeakingScore_StarsCtrl Stars(string name, Transform parent)
        {
            var stars = Add<SpeakingScore_StarsCtrl>(name, parent);
            stars.starObjs = Enumerable.Range(0, 5).Select(i => Add<Image>("Star" + i, stars.transform, false).gameObject).ToList();
            return stars;
        }

        /// <summary>A result row template: its buttons in groups (the code hides a group), badge, stars and chart.</summary>
        static BsaicWordItem Row(string name, Transform parent)
        {
            // Shown itself, in the hidden Templates: a copy put in a shown pane is shown when Init looks for its badge's text.
            var row = Add<BsaicWordItem>(name, parent);
            var model = Go("ModelButtons", row.transform);
            var replay = Go("ReplayButtons", row.transform);
            row.modelPlayButtonObj = Add<Button>("ModelPlayButton", model.transform).gameObject;
            row.modelStopButtonObj = Add<Button>("ModelStopButton", model.transform).gameObject;
            row.replayPlayButtonObj = Add<Button>("ReplayPlayButton", replay.transform).gameObject;
            row.replayStopButtonObj = Add<Button>("ReplayStopButton", replay.transform).gameObject;
            row.scoreImage = Add<Image>("ScoreImage", row.transform).gameObject;
            Add<Text>("Text", row.scoreImage.transform);
            var starGroup = Go("Stars", row.transform);
            row.fluency = Stars("fluency", starGroup.transform);
            row.accuracy = Stars("accuracy", starGroup.transform);
            row.integrity = Stars("integrity", starGroup.transform);
            row.scorePanel = Go("scorePanel", row.transform, false);
            var scroll = Add<ScrollRect>("Scroll", row.scorePanel.transform);
            var viewport = Go("Viewport", scroll.transform);
            row.content = Go("content", viewport.transform);
            row.content.AddComponent<ContentSizeFitter>();
            row.iPAPanel = Go("iPAPanel", row.transform, false);
            Add<Text>("Text", row.iPAPanel.transform);
            Add<BarChart>("BarChart", row.iPAPanel.transform);
            Wire(row);
            return row;
        }

        /// <summary>A spoken word's slot: the word, its score and times spoken, the icon and the score's bar.</summary>
        static Transform WordDictItem(int index, Transform parent)
        {
            var item = Add<WordDictItem>("WordDictItem" + index, parent);
            Wire(item);
            item.wordBarChart = Add<BarChart>("wordBarChart", item.transform);
            item.gameObject.AddComponent<Button>().onClick.AddListener(item.OnItemClicked);
            return item.transform;
        }

        public static void Build()
        {
            GameScenes.RegisterPrefabs();
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var scene = Go("Scene", canvas.transform, false);
            var sound = Go("Audio", scene.transform);
            sound.AddComponent<AudioSource>();
            sound.AddComponent<AudioController>();
            // CoreEngine, whose helper sizes a spoken word's syllable chart.
            Go("CoreEngine", scene.transform).AddComponent<CoreEngine>();
            var ending = Add<BasicEnding>("BasicEnding", scene.transform);
            ending.mainScore_StarsCtrl = Stars("mainScore_StarsCtrl", ending.transform);
            // The panes stand shown in the scroll view's content: the code fills a row put in a pane before it shows the pane.
            var scroll = Add<ScrollRect>("ScrollView", ending.transform);
            var content = Go("Content", scroll.transform);
            scroll.content = content.GetComponent<RectTransform>();
            scroll.gameObject.AddComponent<ScrollViewNevigation>();
            foreach (var pane in new[] { "speakWordPane", "listtenWordPane", "readWordPane", "speakDialoguePane", "listtenDialoguePane",
                "readDialoguePane", "speakParagraphPane", "listtenParagraphPane", "readParagraphPane" })
                Set(ending, pane, Go(pane, content.transform));
            // The words said in the session (Data.wordSpeakingList, which the scene's OnDisable clears), beside the speaking rows.
            var list = Add<WordListCtrl>("WordListCtrl", content.transform);
            list.WordDicItemList = Enumerable.Range(0, 10).Select(i => WordDictItem(i, list.transform)).ToList();
            var templates = Go("Templates", ending.transform, false);
            ending.wordObj = Row("wordObj", templates.transform);
            ending.speakWordObj = Row("speakWordObj", templates.transform);
            ending.sentenceObj = Row("sentenceObj", templates.transform);
            Wire(ending);
            ending.printObj.SetActive(false);
            scene.SetActive(true);
        }
    }
}
