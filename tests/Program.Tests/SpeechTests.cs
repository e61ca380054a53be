/*
 * Feeds synthetic WAV recordings through the word and sentence speech engines, then reads the
 * grades from the static WordGrade and Charalist fields. Each test logs in a student, creates the
 * CoreEngine and runs one frame before building an engine. Every take goes Run, Feed, Stop, then
 * one more frame, and only after that frame is the grade read.
 */
using AILayer;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class SpeechTests : Scene
    {
        /// <summary>
        /// Builds a mono 16 kHz WAV of a 220 Hz sine at the given amplitude. For example, 0.5 s
        /// gives 8000 samples, and amplitude 0 gives silence.
        /// </summary>
        static byte[] Take(float amplitude, float seconds = 1)
        {
            int n = (int)(16000 * seconds);
            var clip = AudioClip.Create("take", n, 1, 16000, false);
            var samples = new float[n];
            for (int i = 0; i < n; i++) samples[i] = amplitude * Mathf.Sin(2 * Mathf.PI * 220 * i / 16000f);
            clip.SetData(samples, 0);
            return WavUtility.FromAudioClip(clip);
        }

        [Fact]
        public void WordScoresComeFromTheSoundFedThroughTheEngine()
        {
            Data.loginData = new LoginData { data = new LoginData.DataObj { account = "u1", username = "Ann", type = "student" } };
            Make<CoreEngine>("CoreEngine");
            EngineLoop.Frame();
            var engine = new AiEngine();

            engine.Run("apple", AiEngine.RecordType.WORD);
            engine.Feed(Take(0.5f));
            engine.Stop();
            EngineLoop.Frame();
            Assert.Equal(100, Chivox.WordGrade);
            Assert.Contains(Chivox.Charalist, c => c.chara == "ae" && c.score == 100);

            // The silent take on the same engine scores 0, so the grade follows the sound fed in.
            engine.Run("apple", AiEngine.RecordType.WORD);
            engine.Feed(Take(0f));
            engine.Stop();
            EngineLoop.Frame();
            Assert.Equal(0, Chivox.WordGrade);
        }

        [Fact]
        public void ASentenceHalfSpokenScoresItsSpokenWordsOnly()
        {
            Data.loginData = new LoginData { data = new LoginData.DataObj { account = "u1", username = "Ann", type = "student" } };
            Make<CoreEngine>("CoreEngine");
            EngineLoop.Frame();
            var engine = new SSoundEngine();

            // Sound for the first half of the time, silence for the second: "good" is heard, "time" is not.
            var loud = Take(0.5f, 0.5f);
            var quiet = Take(0f, 0.5f);
            // Joins the halves by keeping the loud file's 44-byte header and appending only the
            // quiet file's samples.
            var wav = new byte[loud.Length + quiet.Length - 44];
            System.Array.Copy(loud, wav, loud.Length);
            System.Array.Copy(quiet, 44, wav, loud.Length, quiet.Length - 44);
            // The header's data size, at byte offset 40, is rewritten to the joined length minus
            // the header, so it covers both halves.
            System.BitConverter.GetBytes(wav.Length - 44).CopyTo(wav, 40);

            engine.Run("good time", AiEngine.RecordType.SENTENCE, "w1");
            engine.Feed(wav);
            engine.Stop();
            EngineLoop.Frame();
            // One word heard and one silent average to (100 + 0) / 2 = 50.
            Assert.Equal(50, Chivox.WordGrade);
            Assert.Contains(Chivox.Charalist, c => c.chara == "good" && c.score == 100);
            Assert.Contains(Chivox.Charalist, c => c.chara == "time" && c.score == 0);
        }
    }
}
