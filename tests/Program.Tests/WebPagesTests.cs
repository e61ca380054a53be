/*
 * Opens the embedded browser pages after a start that has passed the card check, and checks the
 * address each page loads. TelraDexScene is loaded the way a task loads it, with Director.isTask
 * set, so its quit button must lead back to the task page. The flag is cleared at the end because
 * it outlives the scene.
 */
using System;
using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;
using ZenFulcrum.EmbeddedBrowser;

namespace Program.Tests
{
    /// <summary>The embedded web pages (TelraDex, the space home), begun behind the card check.</summary>
    public class WebPagesTests : StartScene
    {
        [Fact]
        public void TelraDexOpensItsAddressWithTheAccountAndQuitsBackToTheTaskPage()
        {
            StartBehindTheCardCheck();
            // A word task of the task page opens the scene, as NewTaskItem does, with the task flag it leaves on.
            Director.isTask = true;
            SceneManager.LoadScene("TelraDexScene");
            Assert.True(RunFrames(() => Get<TelraDexCtrl>() != null && Get<TelraDexCtrl>().Browser.IsLoaded, 5));
            var url = new Uri(Get<TelraDexCtrl>().Browser.Url);
            // Only the path is compared with the server URL from the environment. The query is
            // split on '&' and '=' into a dictionary to check the account, the hashed password and
            // the origin.
            Assert.Equal(new Uri(Environment.GetEnvironmentVariable("PROGRAM_SERVER_URL") + "/TelraDexUrl").AbsolutePath, url.AbsolutePath);
            var form = url.Query.TrimStart('?').Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);
            Assert.Equal("student1", form["account"]);
            Assert.Equal(Tools.UserMd5("secret"), form["password"]);
            Assert.Equal("PC", form["origin"]);
            // IsTime is false while the page is open and true again after quitting back.
            Assert.False(Data.IsTime);

            Get<TelraDexCtrl>().transform.Find("QuitButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(RunFrames(() => SceneManager.GetActiveScene().name == "AppMain" && PageManager.Get != null && PageManager.Get.CurrentPage == Constants.AppPage.Task, 5));
            Assert.True(Data.IsTime);
            Director.isTask = false;
        }

        [Fact]
        public void TheSpaceHomeShowsItsPageInTheBrowser()
        {
            StartBehindTheCardCheck();
            // The player console adds the manager by name, reading empty input and discarding its
            // output; the short wait lets the browser finish loading.
            new Player.PlayerConsole(new System.IO.StringReader(""), System.IO.TextWriter.Null).Execute("add SpaceHomeManager");
            RunFrames(() => false, 0.2f);
            Assert.Equal("https://app.example/static/game/loading.html", SpaceHomeManager.Get.Browser.Url);
            Assert.True(SpaceHomeManager.Get.Browser.IsLoaded);
        }
    }
}
