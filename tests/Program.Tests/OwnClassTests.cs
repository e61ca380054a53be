/*
 * Tests two standalone helpers on bare objects made by the base Scene class. One is the log saver,
 * which copies log messages to a file for as long as it exists. The other is the tip panel
 * singleton, whose SetContent shows the panel and picks its buttons from the actions and flags
 * given.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UtilityCore_Tools;
using Xunit;

namespace Program.Tests
{
    public class OwnClassTests : Scene
    {
        [Fact]
        public void SaveLogKeepsTheRunsLogForTheFeedbackReport()
        {
            var saveLog = Make<SaveLog>("Savelog");
            Debug.Log("first line");
            Debug.LogError("broken");
            // Destroying the saver stops the copying, so the next message does not reach the file.
            Object.DestroyImmediate(saveLog);
            Debug.Log("after the end");

            // The file is under the persistent data folder's AI directory, and each message is
            // prefixed with its log type in brackets.
            var log = File.ReadAllText(Path.Combine(Application.persistentDataPath, "AI", "Unitylog.txt"));
            Assert.Contains("[Log] first line", log);
            Assert.Contains("[Error] broken", log);
            Assert.DoesNotContain("after the end", log);
        }

        [Fact]
        public void TheTipShowsTheButtonsAskedForAndRunsTheirActions()
        {
            var tip = Make<TipPanelInstance>("TipPanel");
            tip.titleText = Make<Text>("Title", tip.transform);
            tip.contentText = Make<Text>("Content", tip.transform);
            tip.okButton = Make<Button>("Ok", tip.transform);
            tip.cancelButton = Make<Button>("Cancel", tip.transform);
            // The panel starts hidden, so it is SetContent that has to show it.
            tip.gameObject.SetActive(false);

            // WebTools' form: one button that hides the tip.
            TipPanelInstance.Instance.SetContent("系统提示", "当前软件版本过低", () => TipPanelInstance.Instance.HideTipPanel());
            Assert.True(tip.gameObject.activeSelf);
            Assert.Equal("当前软件版本过低", tip.contentText.text);
            Assert.False(tip.cancelButton.gameObject.activeSelf);
            tip.okButton.OnPointerClick(null);
            Assert.False(tip.gameObject.activeSelf);

            // SimulationAutoPanelCtrl's form: both actions, the cancel button hidden by the flags.
            bool cancelled = false;
            // The two trailing flags keep the ok button shown and the cancel button hidden, even
            // though a cancel action is given.
            TipPanelInstance.Instance.SetContent("系统提示", "初始化试卷失败，请重试。", () => { }, () => cancelled = true, true, false);
            Assert.True(tip.okButton.gameObject.activeSelf);
            Assert.False(tip.cancelButton.gameObject.activeSelf);
            TipPanelInstance.Instance.SetContent("系统提示", "还未做过该试卷", () => { }, () => cancelled = true);
            // With no flags given, clicking cancel runs the cancel action.
            tip.cancelButton.OnPointerClick(null);
            Assert.True(cancelled);
        }
    }
}
