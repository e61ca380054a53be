using System;
using System.IO;
using System.Linq;
using AILayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The AI chat lesson: the Unit page's ABC button opens the alphabet unit in the AIChat scene, whose
    /// action list (Resources/ActionLists/MainScene.json) runs the coach's chat. Each test begins behind the card check
    /// and opens the books page by its own call (the main menu's book button checks the same card), and goes behind the
    /// speech checks by its own calls before each recording (the shipped account has no evaluation count and the
    /// cloud refuses its authorization).
    /// </summary>
    [Collection("Speech")]
    public class AIChatLessonTests : StartScene, IDisposable
    {
        public AIChatLessonTests()
        {
            typeof(Singleton<SingsoundEngineManager>).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            Chivox.Charalist.Clear();
        }

        void IDisposable.Dispose()
        {
            Environment.SetEnvironmentVariable("UNITY_MICROPHONE", null);
            Dispose();
        }

        /// <summary>The microphone's WAV: a 220 Hz tone (speech-like sound) of that loudness, or silence at 0.</summary>
        void Microphone(float amplitude)
        {
            int n = 16000 * 12;
            var clip = AudioClip.Create("mic", n, 1, 16000, false);
            var samples = new float[n];
            for (int i = 0; i < n; i++) samples[i] = amplitude * Mathf.Sin(2 * Mathf.PI * 220 * i / 16000f);
            clip.SetData(samples, 0);
            var path = Path.Combine(RunFolder, "mic" + amplitude + ".wav");
            File.WriteAllBytes(path, WavUtility.FromAudioClip(clip));
            Environment.SetEnvironmentVariable("UNITY_MICROPHONE", path);
        }

        /// <summary>One evaluation left and a warrant that has not expired: what the count and the authorization give.</summary>
        static void BehindTheSpeechChecks()
        {
            Singleton<SingsoundEngineManager>.Instance.EngineCount = 1;
            Singleton<SingsoundEngineManager>.Instance.WarrantId = "warrant";
            typeof(SingsoundEngineManager).GetField("expire_at", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(Singleton<SingsoundEngineManager>.Instance, "");
        }

        AIChat OpenTheAlphabetUnit()
        {
            StartBehindTheCardCheck();
            PageManager.Get.ChangePage(Constants.AppPage.Books, true, false);
            var books = Get<BooksPanel>();
            Assert.True(RunFrames(() => books.gameObjects != null && books.gameObjects.Count > 0, 2));
            books.gameObjects[0].onButtonCilcked();
            Get<UnitPanel>().onALPHABETLIButtonCilcked();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == Constants.SceneAiChat && Get<AIChat>() != null, 3));
            return Get<AIChat>();
        }

        static string[] Bubbles(AIChat chat) => chat.mLoopListView.GetComponentsInChildren<AIChatItem>()
            .Where(i => i.gameObject.activeSelf)
            .Select(i => i.name.Replace("(Clone)", "") + ": " + (i.mMsgText.gameObject.activeSelf ? i.mMsgText.text : i.mMsgPic.sprite != null ? "picture" : "no picture")).ToArray();

        /// <summary>The quiz's options shown under the four-way selector: their texts.</summary>
        static string[] Options(AIChat chat) => chat.fourSelector.GetComponentsInChildren<UnityEngine.UI.Button>().Select(b => b.GetComponentInChildren<UnityEngine.UI.Text>().text).ToArray();

        /// <summary>A click on the option shown with that text.</summary>
        static void Choose(AIChat chat, string label) =>
            chat.fourSelector.GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.GetComponentInChildren<UnityEngine.UI.Text>().text == label).OnPointerClick(null);

        /// <summary>Records from the record button behind the speech checks, and saves the result with the go button.</summary>
        bool Record(AIChat chat)
        {
            var voice = chat.voiceModuleFull;
            if (!RunFrames(() => voice.gameObject.activeSelf, 5)) return false;
            BehindTheSpeechChecks();
            voice.recordButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            if (!RunFrames(() => voice.goButton.activeSelf, 10)) return false;
            voice.goButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            return RunFrames(() => !voice.gameObject.activeSelf, 1);
        }

        [Fact]
        public void TheAlphabetLessonRunsFromTheCoachsGreetingToTheScorePanel()
        {
            var chat = OpenTheAlphabetUnit();
            Assert.True(RunFrames(() => chat.voiceModuleFull.gameObject.activeSelf, 3));
            Assert.Equal("Aa Bb Cc", GameObject.Find("GameTopBar/TitleText").GetComponent<UnityEngine.UI.Text>().text);
            // The coach's greeting, emoji and picture (blank placeholders), then the first word of the unit to say.
            Assert.Equal(new[] { "ChatBubbleLeft: Hello! Today we practise the words of this unit.", "ChatBubbleLeft: picture",
                "ChatBubbleLeft: picture", "ChatBubbleLeft: Listen to the word, then say it." }, Bubbles(chat));
            string word = Chivox.SentText;
            Assert.Equal(word, chat.voiceModuleFull.wordText.text);

            // The word said in silence scores low: its weakest sound, the minimal pair and the sound's sentence follow.
            Microphone(0);
            Assert.True(Record(chat));
            Assert.True(RunFrames(() => Bubbles(chat).Any(b => b.StartsWith("ChatBubbleRight: ")), 1));
            Assert.Contains(Data.wordSpeakingList, w => w.word == word);
            var log = string.Join("\n", Bubbles(chat));
            Assert.Contains("Your weakest sound in this word is ae, as in adult, map, active.", log);

            Microphone(0.5f);
            Assert.True(Record(chat));    // the minimal pair of the weakest sound (ae)
            Assert.True(RunFrames(() => Bubbles(chat).Contains("ChatBubbleLeft: bad: 100."), 1));
            Assert.Contains("ChatBubbleLeft: Minimal pairs: bad and bed sound nearly the same. Say bad.", Bubbles(chat));
            Assert.True(Record(chat));    // the sound's sentence
            Assert.True(RunFrames(() => Bubbles(chat).Contains("ChatBubbleLeft: That sentence scored 100."), 1));
            Assert.Equal("The cat has a black hat.", chat.voiceModuleFull.sentenceText.text.Replace("<color=#33ff33>", "").Replace("</color>", ""));
            Assert.True(Record(chat));    // the lesson's sentence
            Assert.True(RunFrames(() => Bubbles(chat).Any(b => b.StartsWith("ChatBubbleLeft: Your sentence scored 100")), 1));

            // The four-way word quiz: the options shown are the unit's words; the learner clicks one.
            Assert.True(RunFrames(() => Options(chat).Length == 4, 3));
            Assert.Equal(new[] { "apple", "book", "cat", "dog" }, Options(chat).OrderBy(l => l));
            Choose(chat, "cat");

            // The end: the coach's goodbye, then the score panel, which saves the spoken words on the server.
            var panel = Get<GameScorePanelCtrl>();
            Assert.True(RunFrames(() => panel.gameObject.activeSelf, 5));
            // Two words said (the unit's word in silence, the minimal pair's well), one of them learnt; four recordings.
            Assert.True(RunFrames(() => panel.resultText.text == "单元单词量：1/2\n口语练习次数:4", 1));
            Assert.Contains("ChatBubbleLeft: Well done. See you next time!", Bubbles(chat));
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("SaveSpeakingWordScoreUrl"), 3));
            var kept = File.ReadAllText(Path.Combine(DataFolder, "accounts", "student1", "speakingwords.json"));
            Assert.Contains("\"" + word + "\"", kept);
        }

        [Fact]
        public void AWordSaidWellSkipsTheSoundPracticeAndGoesOnToTheSentence()
        {
            var chat = OpenTheAlphabetUnit();
            Microphone(0.5f);
            Assert.True(Record(chat));
            // No sound of the word scores under the mark: the lesson's check skips the weakest sound and its practice.
            Assert.True(RunFrames(() => Bubbles(chat).Contains("ChatBubbleLeft: Now read this sentence."), 2));
            Assert.Contains("ChatBubbleLeft: You scored 100.", Bubbles(chat));
            Assert.DoesNotContain(Bubbles(chat), b => b.Contains("weakest sound"));
            Assert.Equal(AiEngine.RecordType.SENTENCE, Field(chat.voiceModuleFull, "_recordType"));
            Assert.Equal("I can see a cat and a book.", chat.voiceModuleFull.sentenceText.text);
        }

        [Fact]
        public void AnIPASymbolsLessonShowsAndPractisesTheWordsOfItsSymbol()
        {
            StartBehindTheCardCheck();
            PageManager.Get.ChangePage(Constants.AppPage.Books, true, false);
            var books = Get<BooksPanel>();
            Assert.True(RunFrames(() => books.gameObjects != null && books.gameObjects.Count > 0, 2));
            books.gameObjects[0].onButtonCilcked();
            Get<UnitPanel>().onIPAButtonCilcked(false);
            Get<IPAExamPanel>().onIPAButtonCilcked(0);
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == Constants.SceneAiChat && Get<AIChat>() != null, 3));
            var chat = Get<AIChat>();
            Assert.True(RunFrames(() => chat.voiceModuleFull.gameObject.activeSelf, 3));
            // The symbol iː's unit: its word, as books.ab sorts the words by symbol (meet).
            Assert.Equal("iː", GameObject.Find("GameTopBar/TitleText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("meet", chat.voiceModuleFull.wordText.text);
            Assert.Equal(new[] { "meet" }, Data.gameData.wordlist.Select(w => w.word));

            // Said in silence: the word's weakest sound is the symbol's own, and its minimal pair follows.
            Microphone(0);
            Assert.True(Record(chat));
            Assert.True(RunFrames(() => Bubbles(chat).Contains("ChatBubbleLeft: Minimal pairs: sheep and ship sound nearly the same. Say sheep."), 2));
            Assert.Contains("ChatBubbleLeft: Your weakest sound in this word is iy, as in key, sea, ceiling.", Bubbles(chat));
            Assert.Equal("sheep", chat.voiceModuleFull.wordText.text);
            Assert.Contains(Data.wordSpeakingList, w => w.word == "meet");

            // The pair, the sound's sentence, the lesson's sentence, then the quiz on the unit's word and the end.
            Microphone(0.5f);
            Assert.True(Record(chat));
            Assert.True(RunFrames(() => chat.voiceModuleFull.sentenceText.text.Contains("green"), 1));
            Assert.Equal("We see three green trees.", chat.voiceModuleFull.sentenceText.text.Replace("<color=#33ff33>", "").Replace("</color>", ""));
            Assert.True(Record(chat));
            Assert.True(Record(chat));
            // The unit has one word: one option is labelled with it, the others keep the blank labels they had.
            Assert.True(RunFrames(() => Options(chat).Length == 4, 3));
            Assert.Equal(new[] { "", "", "", "meet" }, Options(chat).OrderBy(l => l));
            Choose(chat, "meet");
            Assert.True(RunFrames(() => Get<GameScorePanelCtrl>().gameObject.activeSelf, 5));
        }

        /// <summary>The chart's sounds (Constants.cs_ipaChart) in a word's IPA, longest symbol first.</summary>
        static System.Collections.Generic.IEnumerable<string> ChartSounds(string ipa)
        {
            var symbols = Constants.cs_ipaChart.OrderByDescending(c => c.Value.Length).ToList();
            for (int i = 0; i < ipa.Length;)
            {
                var found = symbols.FirstOrDefault(c => string.CompareOrdinal(ipa, i, c.Value, 0, c.Value.Length) == 0);
                if (found.Key == null) { i++; continue; }
                yield return found.Key;
                i += found.Value.Length;
            }
        }

        [Fact]
        public void EverySoundTheLessonsWordsCanGiveHasItsMinimalPairAndSentence()
        {
            // The weakest sound of a lesson's word is one of the word's sounds: from its IPA in the master word list
            // (AI.db), or from its spelling as the speech cloud here scores it.
            StartBehindTheCardCheck();
            var spelling = typeof(Server.SpeechCloud).GetMethod("Phones", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            var sounds = new System.Collections.Generic.SortedSet<string>();
            foreach (var book in new[] { "ABC", "IPA" })
            {
                Data.LoadAIMSBookData("SCHOOL", book, 0);
                foreach (var unit in Data.bookWordData_AIMS.units)
                {
                    Assert.NotEmpty(unit.words);
                    foreach (var word in unit.words)
                    {
                        Assert.Equal(word, Data.FindMasterWord(word).word);
                        sounds.UnionWith(ChartSounds(Data.FindMasterWord(word).IPA));
                        sounds.UnionWith(((System.Collections.Generic.List<string>)spelling.Invoke(null, new object[] { word })).Where(Constants.cs_ipaChart.ContainsKey));
                    }
                }
            }
            Assert.Equal(new[] { "ae", "eh", "ey", "iy", "l", "oh", "r", "uh", "uw" }, sounds);
            foreach (var sound in sounds)
            {
                Assert.NotNull(Resources.Load("Classes/IPA01/ActionLists/IPA/MinimalPairs/MP_" + sound) as AC.ActionListAsset);
                Assert.NotNull(Resources.Load("Classes/IPA01/ActionLists/IPA/Sentences/sent_" + sound) as AC.ActionListAsset);
            }
        }
    }
}
