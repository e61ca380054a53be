using System;
using System.IO;
using System.Linq;
using RootChat;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The AI tutor chat, made as the player's `add RootChatManager` makes it, behind the card check: speech
    /// recognition and synthesis are the server stand-in's WebSocket services (PROGRAM_WEBSOCKET_REDIRECT).
    /// </summary>
    public class TutorChatTests : StartScene, IDisposable
    {
        public TutorChatTests()
        {
            Environment.SetEnvironmentVariable("PROGRAM_WEBSOCKET_REDIRECT", "ws" + Environment.GetEnvironmentVariable("PROGRAM_SERVER_URL").Substring(4));
        }

        void IDisposable.Dispose()
        {
            Environment.SetEnvironmentVariable("UNITY_MICROPHONE", null);
            Environment.SetEnvironmentVariable("PROGRAM_WEBSOCKET_REDIRECT", null);
            Dispose();
        }

        RootChatManager Chat()
        {
            StartBehindTheCardCheck();
            new Player.PlayerConsole(new StringReader(""), TextWriter.Null).Execute("add RootChatManager");
            RunFrames(() => false, 0.1f);
            return Get<RootChatManager>();
        }

        /// <summary>The learner says what the recording of the data folder holds, into the microphone.</summary>
        void Say(string recording) => Environment.SetEnvironmentVariable("UNITY_MICROPHONE", Path.Combine(DataFolder, "speech", recording + ".wav"));

        string[] Bubbles(RootChatManager chat) => chat.mLoopListView.GetComponentsInChildren<RootChatItem>()
            .Where(i => i.gameObject.activeSelf).Select(i => i.name.Replace("(Clone)", "") + ": " + i.mMsgText.text).ToArray();

        /// <summary>
        /// Runs frames no faster than real time, as Unity does, for up to the given real seconds: the recognizer feeds
        /// the server a 40 ms stretch each 40 ms of real time, while the 60 s recording ends after 60 s of game time.
        /// </summary>
        static bool RunFramesInRealTime(Func<bool> until, float seconds)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 1; clock.Elapsed.TotalSeconds < seconds; i++)
            {
                if (until()) return true;
                UnityEngine.EngineLoop.Frame(1f / 60f);
                var ahead = i / 60.0 - clock.Elapsed.TotalSeconds;
                if (ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
            return until();
        }

        [Fact]
        public void WhatTheLearnerSaysIsAnsweredAndTheAnswerSpoken()
        {
            var chat = Chat();
            Say("hello");
            chat.StartASTEngine();
            Assert.True(RunFramesInRealTime(() => RootChatDataMgr.TotalItemCount == 2, 50), ServerLog.ToString());
            Assert.Equal(new[] { "ChatBubbleRight: Hello, how are you today?", "ChatBubbleLeft: You said: Hello, how are you today?. Say \"exam\" and I will give you a paper." }, Bubbles(chat));
            Assert.Contains("POST /ai/paper/auto_speak {account=student1, text=Hello, how are you today?}", ServerLog.ToString());
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("WS tts spoke"), 10));
            Assert.True(RunFrames(() => chat.GetComponent<UnityEngine.AudioSource>().isPlaying, 10));
            Assert.True(chat.audioImage.activeSelf);
        }

        [Fact]
        public void AskingForAnExamStartsThePaperTheServerChose()
        {
            var chat = Chat();
            Say("exam");
            chat.StartASTEngine();
            Assert.True(RunFramesInRealTime(() => SceneManager.GetActiveScene().name == "ExaminationScene", 50));
            Assert.Contains("POST /ai/paper/auto_speak {account=student1, text=I want an exam.}", ServerLog.ToString());
            Assert.Equal("第一单元测试", ExaminationManager.Get.examinationPaperData.tpName);   // the first paper of examination/papers (101)
            Assert.Equal("-1", ExaminationManager.Get.examinationPaperData.did);
            Assert.True(Director.inExamination);
            Director.inExamination = false;
            Director.inGame = false;
        }

        [Fact]
        public void SilenceIsNotSentToTheTutor()
        {
            var chat = Chat();
            chat.StartASTEngine();
            Assert.False(chat.audioImage.activeSelf);
            Assert.True(RunFramesInRealTime(() => chat.audioImage.activeSelf, 50), ServerLog.ToString());
            Assert.Equal(0, RootChatDataMgr.TotalItemCount);
            Assert.DoesNotContain("auto_speak", ServerLog.ToString());
            Assert.Contains("WS iat heard 5", ServerLog.ToString());
        }
    }
}
