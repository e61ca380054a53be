/*
 * Runs the WitRead reader end to end against canned server answers: it loads the section cards,
 * then article 7's learn links, then requests one image twice. Each load is a coroutine started on
 * a scene object and stepped by RunFrames until its done flag flips.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class WitReadTests : StartScene
    {
        [Fact]
        public void TheReaderLoadsCardsStagesAndMediaOnce()
        {
            Data.loginData = new LoginData { data = new LoginData.DataObj { account = "student1" } };
            // The server's WitRead content: the first section's cards and article 7.
            Answer("WitRead/cards/1.json", "[{\"title\":\"Spring\",\"number\":7,\"timestamp\":1700000000,\"img\":\"\"}]");
            Answer("WitRead/articles/7.json", "{\"content\":[{\"paragraph\":1,\"content\":\"It is spring.\",\"content_type\":\"EX\",\"audio\":\"a.wav\"}],\"question\":[],\"media\":[]}");
            File.WriteAllBytes(Path.Combine(DataFolder, "spring.png"), new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            var reader = WitRLoadData.Instance();
            var host = Make<UnityEngine.UI.Image>("WitRead");

            bool done = false;
            host.StartCoroutine(reader.LoadWitRCard(() => done = true));
            Assert.True(RunFrames(() => done, 5));
            Assert.All(reader._WitRCards, card => Assert.Equal(200, card.code));
            Assert.Equal("Spring", reader._WitRCards[0].data.result[0].title);

            done = false;
            host.StartCoroutine(reader.LoadLinks("7", (int)KeyLink.Learn, () => done = true));
            Assert.True(RunFrames(() => done, 5));
            // Learn data is stored under the article number joined with the KeyLink value, so
            // article 7 gives the key "7" followed by that number.
            Assert.Equal("It is spring.", reader._LearnData["7" + (int)KeyLink.Learn].data.result.content[0].content);

            var image = Make<UnityEngine.UI.Image>("Picture", host.transform);
            // The second pass must be served from the cache, which the single GET check after the
            // loop proves.
            for (int i = 0; i < 2; i++)
            {
                done = false;
                host.StartCoroutine(Then(reader.LoadImage(Constants.ServerUrl + "/spring.png", image.transform, "spring.png"), () => done = true));
                Assert.True(RunFrames(() => done, 5));
            }
            Assert.True(File.Exists(Path.Combine(WitRLoadData.CachePath, "spring.png")));
            Assert.Single(ServerLog.ToString().Split((char)10), l => l.StartsWith("GET /spring.png"));
        }

        /// <summary>
        /// Yielding the inner routine lets Unity finish it before the action runs, giving
        /// LoadImage, which takes no callback, a completion signal.
        /// </summary>
        static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, System.Action action)
        {
            yield return routine;
            action();
        }
    }
}
