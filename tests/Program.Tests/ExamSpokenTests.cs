using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The device check without a microphone, and the spoken mock-exam items (word, sentence, paragraph, short answer by
    /// voice). Each test logs in behind the card checks; the spoken items go on behind the speech checks by the test's
    /// own call (BehindTheSpeechChecks), which the shipped account does not pass.
    /// </summary>
    public partial class ExamTests
    {
        static string Dialog => CoreEngine.Get.confirmDialog != null && CoreEngine.Get.confirmDialog.activeSelf
            ? CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TMPro.TextMeshProUGUI>().text : null;

        /// <summary>
        /// Behind the speech checks for several recordings: besides the count and authorization in the app, the count
        /// granted to the account in this test's server data (the server answers the count left after each use).
        /// </summary>
        protected void BehindTheSpeechChecksOfTheServer()
        {
            var file = Path.Combine(DataFolder, "accounts", "student1", "account.json");
            var account = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file));
            account["speechcount"] = 20;
            File.WriteAllText(file, account.ToString());
            BehindTheSpeechChecks();
        }

        [Fact]
        public void WithoutAMicrophoneTheDeviceCheckWarnsAndKeepsTheWarningOpen()
        {
            System.Environment.SetEnvironmentVariable("UNITY_MICROPHONE", "none");
            var panel = OpenExamMain();
            panel.selectPaperCtrl.examTypeDropdown.value = 1;
            panel.OnExamButtonClicked();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "ExamReady"));
            RunFrames(() => false, 0.1f);
            Assert.Equal("未检测到麦克风，请连接麦克风", Dialog);
            // Confirming with still no device leaves it open; the test recording is refused the same way.
            CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/YesButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal("未检测到麦克风，请连接麦克风", Dialog);
            Get<ExamReadyDebugCtrl>().OnRecordButtonClicked();
            Assert.False(Get<ExamReadyDebugCtrl>().recordingPanel.activeSelf);
        }

        [Fact]
        public void TheSpokenItemsAreRecordedScoredUploadedAndReviewed()
        {
            var panel = OpenExamMain();
            panel.selectPaperCtrl.examTypeDropdown.value = 2;
            Assert.Equal("moni-2020-beijing-spoken", panel.selectPaperCtrl.GetPaperData().paper_id);
            Microphone(0.5f, 8);
            BehindTheSpeechChecksOfTheServer();
            var exam = StartExam(panel);
            var sound = ExamSoundCtrl.Instance;
            // Each item: reading time, 3 s to prepare, the recording, its score and upload, then the next by itself.
            Assert.Equal("阅读题目", sound.tipText.text);
            Assert.True(RunFrames(() => sound.tipText.text == "录音时间", 10));
            // Each recording is kept by the item's number in the paper.
            foreach (var serial in new[] { "1", "2", "3", "4" })
                Assert.True(Until(() => File.Exists(Account("exam/spoken/moni-2020-beijing-spoken_" + serial + ".mp3"))), serial);

            exam.OnSubmitButtonClicked();
            Assert.True(Until(() => exam.uploadDataCtrl.uploadSuccessObj.activeSelf));
            var grade = Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Account("exam/records.json")))[0]["grade"];
            var results = grade["results"].ToDictionary(r => (string)r["title_id"]);
            // A word is scored out of 1, the sentence of 2, the paragraph of 4, the answer of 3: each scored above nothing.
            Assert.True((float)results["bj-ws7-1"]["score_list"][0] > 0, grade.ToString());
            Assert.True((float)results["bj-ws2-1"]["score_list"][0] > 0, grade.ToString());
            Assert.Contains("SpokenAudio?account=student1", (string)results["bj-ws10-1"]["answer_list"][0]);

            // Review: the recording of each item comes back from its link and plays.
            exam.uploadDataCtrl.lookAnswerButton.onClick.Invoke();
            var item = Items<ExamSpokenChoiseProblemBase>()[0];
            Assert.True(Until(() => item.playButton.interactable));
            Assert.Contains("GET /SpokenAudio", ServerLog.ToString());
        }
    }
}
