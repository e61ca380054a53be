using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The developer tools, each put on a new object as the player's `add CLASS` does, behind the login's card check
    /// (which the shipped account does not pass; the test goes on by its own call, see StartScene).
    /// </summary>
    public class DeveloperToolsTests : StartScene
    {
        /// <summary>The tool on a new object, its UI fields wired and the inspector's values set before it wakes.</summary>
        static T AddTool<T>(System.Action<T> inspector = null) where T : MonoBehaviour
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            var tool = go.AddComponent<T>();
            SceneParts.Wire(tool);
            inspector?.Invoke(tool);
            go.SetActive(true);
            return tool;
        }

        static string Streamed(string name) => Path.Combine(Application.streamingAssetsPath, name);

        /// <summary>The chosen book's bundle in the run's AI folder, as the books page downloads it.</summary>
        void HaveTheBook(string bundle) =>
            File.Copy(Path.Combine(DataFolder, "DownloadURL", bundle), Path.Combine(Application.persistentDataPath, "AI", bundle));

        [Fact]
        public void ChivoxTestFindsWhatTheContentMissesBuildsABookAndComputesBookTimes()
        {
            StartBehindTheCardCheck();
            HaveTheBook("school_pep_3.ab");
            HaveTheBook("school_ger_3.ab");
            HaveTheBook("school_ger_7.ab");
            var tool = AddTool<ChivoxTest>();
            // Start: the IPA words without audio in the word bundle are fetched from the audio host (the server).
            RunFrames(() => false, 0.2f);
            Assert.Contains("GET /media/Audio/hat.mp3 -> 404", ServerLog.ToString());
            Assert.Contains("GET /media/Audio/foot.mp3 -> 200", ServerLog.ToString());
            Assert.DoesNotContain("/media/Audio/apple.mp3", ServerLog.ToString());
            Assert.Equal(File.ReadAllBytes(Path.Combine(DataFolder, "media", "Audio", "foot.mp3")), File.ReadAllBytes(Streamed("foot.mp3")));
            Assert.False(File.Exists(Streamed("hat.mp3")));

            var log = new StringWriter();
            Application.LogCallback keep = (text, stack, type) => log.WriteLine(text);
            Application.logMessageReceived += keep;
            tool.onTestClicked();
            Application.logMessageReceived -= keep;
            // The shipped PEP 3 book has every word in the master list, with its audio and picture, and its dialogue's audio.
            Assert.Contains("[bookname]school_pep_3", log.ToString());
            Assert.Contains("W\n[MSound]\n", log.ToString().Replace("\r", ""));
            Assert.Equal(new[] { "" }, File.ReadAllLines(Streamed("wordAudio.txt")));

            tool.versionInputField.text = "PEP3";
            tool.onGetBookButtonClicked();
            var book = JObject.Parse(File.ReadAllText(Streamed("SCHOOL_PEP3.json")));
            // The units by their number (Unit10 after Unit2), each word once.
            Assert.Equal(new[] { "上Unit1", "上Unit2", "上Unit10" }, book["units"].Select(u => (string)u["unitname"]));
            Assert.Equal(new[] { "apple", "book" }, book["units"][0]["words"].Select(w => (string)w));
            Assert.Equal(new[] { "cat" }, book["units"][1]["words"].Select(w => (string)w));

            tool.GetALLBookTime();
            var times = JObject.Parse(File.ReadAllText(Streamed("time.json")))["bookTimeList"];
            // A book per CourseData row: the lines and sentences to record of PEP 3's second unit, RJ 7's first and the
            // model essay of MD3's first book (PEP 5's passage); the other video courses' books have none. Then the
            // grammar course's units: their explain lessons' videos (GER 3's first unit has two of 4 s, GER 7's of 5 and 7 s).
            Assert.Equal(new[] { "SCHOOL_PEP_3:3", "SCHOOL_PEP_5:5", "SCHOOL_RJ_7:4", "SCHOOL_NCV_1:0", "SCHOOL_FENG_1:0", "SCHOOL_MD3_1:5", "SCHOOL_MD3_2:0", "SCHOOL_MEQ_1:0", "SCHOOL_GER_3:0", "SCHOOL_GER_7:0", "SCHOOL_GER_3_0:8", "SCHOOL_GER_7_0:12" },
                times.Select(t => (string)t["book"] + ":" + (float)t["time"]));
        }
        [Fact]
        public void DebugPanelDumpsPassagesAndDialoguesSlimsTheGrammarTableAndAsksForItsPaper()
        {
            StartBehindTheCardCheck();
            var tool = AddTool<DebugPanel>();
            RunFrames(() => false, 0.1f);   // Start: the word books of a folder of the developer's machine (none here)

            typeof(DebugPanel).GetMethod("GetPar", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(tool, null);
            typeof(DebugPanel).GetMethod("GetDia", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(tool, null);
            // The PEP9A passages and dialogues of AI.db, a line each, by the audio id of each sentence.
            Assert.Equal(new[] { "PEP9A01\tWe went to the park.", "PEP9A02\tIt was fun." }, File.ReadAllLines(Streamed("par.txt")));
            Assert.Equal(new[] { "PEP9A02\tTom\tWhere is it?", "PEP9A03\tLily\tOn the desk." }, File.ReadAllLines(Streamed("dia.txt")));

            tool.AllGrammar("MsarerGrammarList");
            var grammar = JObject.Parse(File.ReadAllText(Streamed("MsarerGrammarList.json")))["grammar"];
            Assert.Equal(new[] { "名词:可数名词,不可数名词", "动词:时态" },
                grammar.Select(m => (string)m["name"] + ":" + string.Join(",", m["sub"].Select(s => (string)s["name"]))));
            Assert.Equal(new[] { "一般现在时", "一般过去时" }, grammar[1]["sub"][0]["sub2"].Select(s => (string)s));

            tool.OnExamButtonClicked();
            Assert.True(RunFrames(() => ServerLog.ToString().Contains("/GetNormalPaperURL"), 5));
            Assert.Contains("POST /GetNormalPaperURL {account=student1, paper_id=moniyi-2020-yinianji-written, pattern=1}", ServerLog.ToString());
        }
        [Fact]
        public void CreatSQLBuildsTheTablesTheAppReadsFromTheResourcesJson()
        {
            StartBehindTheCardCheck();
            var tool = AddTool<CreatSQL>();
            RunFrames(() => false, 0.1f);
            tool.CreatChoiseProblem();
            tool.CreatGrammarChoiseProblem();
            tool.CreatGrammarExplainList();
            tool.CreatExplainList();
            tool.CreatDialogue();
            tool.CreatBookTimeList();

            var exercise = Data.GetExerciseChoiseProblems("7", "名词").Single();
            Assert.Equal(new[] { "There are two ___ on the desk.", "B", "book", "books" }, new[] { exercise.question, exercise.answer, exercise.A, exercise.B });
            // Grammar questions: the id is the trimmed tag and the id; an inactive one is left out; each option keeps its text.
            var grammar = Data.GetGrammarChoiseProblemDatams("一般现在时", "1").Single();
            Assert.Equal(new[] { "一般现在时_1", "B", "go", "goes" }, new[] { grammar.ID, grammar.ANSWER, grammar.A, grammar.B });
            var primary = Data.GetGrammarChoiseProblemDatams("可数名词", "0").Single();
            Assert.Equal(new[] { "cats", "two 后用复数。" }, new[] { primary.A, primary.analysis });

            var explain = Data.GetGrammarExplainList("一般现在时", "0").Single();
            Assert.Equal(new[] { "1", "一般现在时表示经常发生的动作。", "Amy" }, new[] { explain.page, explain.content, explain.teacher });
            // The page written from the JSON, beside the shipped pages of that unit (which have no TX page).
            Assert.Equal("Let's learn the words.", Data.GetExercise("GER7Unit1", "GER_7").Single(e => e.type == "TX").content);

            var dialogue = Data.FindDialogue("PEP4U1D01");
            Assert.Equal(new[] { "Mike", "Sarah" }, dialogue.speakers);
            Assert.Equal(new[] { "0:Good morning.:早上好。", "1:Good morning, Mike.:早上好，迈克。" }, dialogue.lines.Select(l => l.s + ":" + l.line + ":" + l.chinese));
            Assert.Equal(2f, Data.FingBookTime("SCHOOL_PEP_3"));
        }
        [Fact]
        public void VocabularyBookConvertsABookAndAddsItsNewWordsToTheMasterList()
        {
            StartBehindTheCardCheck();
            AddTool<BookTools.VocabularyBook>(tool => tool.bookList = new[] { "PEP3" });
            RunFrames(() => false, 0.1f);

            var book = JObject.Parse(File.ReadAllText(Streamed("AiBook/PEP3.json")))["units"];
            Assert.Equal(new[] { "上Unit1:apple,pencil", "上Unit2:don't" },
                book.Select(u => (string)u["unitname"] + ":" + string.Join(",", u["words"].Select(w => (string)w))));
            // The words the master list lacks are added with their sense; the one it has keeps its row.
            Assert.Equal("n. 铅笔", Data.FindMasterWord("pencil").c1);
            Assert.Equal("不要", Data.FindMasterWord("don't").c1);
            Assert.Equal("food", Data.FindMasterWord("apple").theme);
            // Their audio, where StreamingAssets/Audio has it, is copied to AiAudio.
            Assert.Equal(File.ReadAllBytes(Streamed("Audio/pencil.mp3")), File.ReadAllBytes(Streamed("AiAudio/pencil.mp3")));
            Assert.Equal(new[] { ".gitkeep", "pencil.mp3" }, Directory.GetFiles(Streamed("AiAudio")).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal));
        }
    }
}
