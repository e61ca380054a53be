/*
 * Opens the slide viewer for one unit's MEQ item taken from the book bundle. The MEQ item is set
 * before InitPPT, so the PPTGame scene has it once loaded. The test then checks that the
 * thumbnails switch the shown slide and that the quit button returns to the AppMain scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    public class SlidesTests : PracticeSession
    {
        [Fact]
        public void TheSlidesOfTheItemComeFromTheBookPackageAndQuitGoesBack()
        {
            OpenBook();
            AssetbundleManager.LoadBookBundle(Book);
            // The unit page's PPT tile (powerbadgesNum 10) hands on its MEQ item and opens the slides.
            Data.onMEQData = Data.FindMEQData("Unit 1 My day");
            Director.InitPPT();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "PPTGame" && Get<PPTGame>() != null, 3));
            var game = Get<PPTGame>();
            // A short wait lets the thumbnails be built before they are counted; the main button
            // is left out because it shares their parent.
            RunFrames(() => false, 0.1f);
            var thumbs = game.button.transform.parent.GetComponentsInChildren<UnityEngine.UI.Button>().Where(b => b != game.button).ToList();
            Assert.Equal(3, thumbs.Count);
            Assert.Equal("Unit 1 My day", game.titText.text);
            Assert.Equal("PEP5U1S0001", game.onImage.sprite.name);
            // Invoking the third thumbnail moves the shown sprite from the first slide's name to
            // the third's.
            thumbs[2].onClick.Invoke();
            Assert.Equal("PEP5U1S0003", game.onImage.sprite.name);

            game.transform.Find("QuitButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(RunFrames(() => PageManager.Get != null && SceneManager.GetActiveScene().name == "AppMain", 3));
        }
    }
}
