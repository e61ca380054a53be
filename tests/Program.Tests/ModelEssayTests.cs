using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>The model essay of unit 1 of SCHOOL_PEP_5 (its passage), begun behind the card check.</summary>
    public class ModelEssayTests : PracticeSession
    {
        // The native stand-in reads its settings from the process environment, which Environment.SetEnvironmentVariable
        // does not change on this platform.
        [System.Runtime.InteropServices.DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
        [System.Runtime.InteropServices.DllImport("libc")] static extern int unsetenv(string name);

        /// <summary>Opens the model essay as the unit page's essay tile does (powerbadgesNum 8).</summary>
        ModelEssay OpenEssay()
        {
            OpenBook();
            AssetbundleManager.LoadWordBundle();
            AssetbundleManager.LoadBookBundle(Book);
            Director.gameType = GameType.Speaking;
            Data.InitTaskScoreData(0, UnitType.PASSAGESPEAKING, 1);
            Director.StartEssayRun(Data.currentUnit, false, true, false, false, "");
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "ModelEssay" && Get<ModelEssay>() != null, 5));
            RunFrames(() => false, 0.2f);
            return Get<ModelEssay>();
        }

        [Fact]
        public void TheModelEssayIsOrderedThenEachSentenceIsReadAloud()
        {
            var game = OpenEssay();
            BehindTheSpeechCountAndAuthorization();
            var sort = game.sortPane;
            var items = ((List<SentenceItem_ModelEssaySort>)Field(sort, "sentenceItemList")).OrderBy(i => i.idx).ToList();
            Assert.Equal(3, items.Count);
            void Tap(int idx) => items[idx].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            // While it is sorted, the passage in order is shown nowhere.
            Assert.DoesNotContain(game.GetComponentsInChildren<TMPro.TextMeshProUGUI>(), t => t.text.Contains("six o'clock.") && t.text.Contains("breakfast"));

            // A tapped sentence joins the passage; a tap on it there (a link of the text) gives it back.
            Tap(1);
            Assert.Contains("Then I eat breakfast", sort.paragraphText.text);
            ClickText(sort.paragraphText, "breakfast");
            Assert.Equal("", sort.paragraphText.text);
            Assert.True(items[1].isClick);

            // A sentence given back and tapped again goes after those still placed.
            Tap(0); Tap(1);
            ClickText(sort.paragraphText, "six o'clock");
            Tap(0);
            Assert.StartsWith("<link=\"1\">Then I eat breakfast", sort.paragraphText.text);
            ClickText(sort.paragraphText, "breakfast");
            ClickText(sort.paragraphText, "six o'clock");
            Assert.Equal("", sort.paragraphText.text);

            // Wrong order: after the banner the passage is emptied and every sentence can be tapped again.
            Tap(1); Tap(0); Tap(2);
            Assert.True(RunFrames(() => sort.paragraphText.text == "", 5));
            Assert.True(items.All(i => i.isClick));
            Assert.True(sort.gameObject.activeSelf);

            // Right order: the reading panel comes with the first sentence marked.
            Tap(0); Tap(1); Tap(2);
            Assert.True(RunFrames(() => game.basePanel.gameObject.activeSelf, 5));
            var panel = game.basePanel;
            Assert.False(sort.gameObject.activeSelf);
            Assert.Contains("<color=#22FF78>I get up at six o'clock.</color>", panel.skimTraniner.essayText_TMP.text);
            Assert.False(panel.nextButton.activeSelf);

            // The model plays the sentence's clip; read aloud, the sentence scores and next shows.
            panel.modelButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal("PEP5U1P01", AudioController.Instance.AudioSource.clip.name);
            RunFrames(() => false, 1.5f);
            Speak(20);
            panel.recordButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(panel.stopButton.activeSelf);
            RunFrames(() => false, 0.5f);
            panel.stopButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(RunFrames(() => panel.nextButton.activeSelf, 5));
            Assert.Equal(100, game.element.listSpeakingScore[0]);
            Assert.True(panel.scoreImage.activeSelf);
            Assert.Equal(100, Director.parAndDiaScoreDic[0].Accuracy);

            panel.nextButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal(1, Director.paragraphIdx);
            Assert.Contains("<color=#22FF78>Then I eat breakfast with my mom.</color>", panel.skimTraniner.essayText_TMP.text);
            Assert.False(panel.nextButton.activeSelf);
        }

        [Fact]
        public void SavingThePassageAsAPictureWritesAPngWhereTheDialogSays()
        {
            var game = OpenEssay();
            // Sorted, the passage shows in order in the reading panel, with the print button.
            foreach (var item in ((List<SentenceItem_ModelEssaySort>)Field(game.sortPane, "sentenceItemList")).OrderBy(i => i.idx))
                item.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var shot = Get<ScreenShotCtrl>();
            Assert.True(RunFrames(() => shot.paragraphText.text.Contains("Then I eat breakfast") && shot.printfButton.gameObject.activeInHierarchy, 5));

            // Cancelled (no path answered): nothing is written and no tip shows.
            unsetenv("STANDIN_DIALOG_PATH");
            shot.printfButton.onClick.Invoke();
            Assert.False(shot.printfButton.gameObject.activeSelf);
            Assert.True(RunFrames(() => shot.printfButton.gameObject.activeSelf, 2));
            Assert.False(shot.tipTransform.gameObject.activeSelf);

            var path = Path.Combine(RunFolder, "passage");
            setenv("STANDIN_DIALOG_PATH", path, 1);
            try
            {
                shot.printfButton.onClick.Invoke();
                Assert.True(RunFrames(() => shot.tipTransform.gameObject.activeSelf, 2));
                Assert.Equal("图片已经保存至：" + path, shot.tipTransform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text);
                var png = File.ReadAllBytes(path + ".png");
                Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, png.Take(4));
                Assert.True(shot.printfButton.gameObject.activeSelf);
                // The tip hides itself after five seconds.
                Assert.True(RunFrames(() => !shot.tipTransform.gameObject.activeSelf, 6));
            }
            finally { unsetenv("STANDIN_DIALOG_PATH"); }
        }
    }
}
