/*
 * Checks the settings panel's folder button and LocalDialog's GetSFN and GetOFN. With no STANDIN
 * variables set, they leave the text unchanged or report false; once the variables name a folder
 * and a file, they return those paths. The variables are set through libc so native code sees
 * them, and removed in finally.
 */
using System;
using System.IO;
using TMPro;
using Xunit;

namespace Program.Tests
{
    public class DialogTests : Scene
    {
        // The native stand-in reads its settings from the process environment, which Environment.SetEnvironmentVariable
        // does not change on this platform.
        [System.Runtime.InteropServices.DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
        /// <summary>
        /// unsetenv removes both variables again so later tests start from the cancelled case.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libc")] static extern int unsetenv(string name);

        [Fact]
        public void TheWindowsDialogsAnswerWithTheSetPathOrAsCancelled()
        {
            var settings = Make<SettingPanel>("SettingPanel");
            settings.fileText = Make<TextMeshProUGUI>("FileText", settings.transform);
            settings.fileText.text = "unchanged";
            string saved = Path.Combine(RunFolder, "shot.png");
            // Ask builds a fresh request each call, with 256- and 64-character buffers and
            // matching sizes, room for a full path and a file name.
            OpenFileName Ask() => new OpenFileName { file = new string(new char[256]), maxFile = 256, fileTitle = new string(new char[64]), maxFileTitle = 64, title = "保存" };
            Directory.CreateDirectory(RunFolder);
            try
            {
                // With nothing set, the folder button leaves the text as it was.
                settings.onOpenFileButtonClicked();
                Assert.Equal("unchanged", settings.fileText.text);
                var cancelled = Ask();
                // GetSFN returns false, as a cancelled dialog does.
                Assert.False(LocalDialog.GetSFN(cancelled));

                // The final 1 overwrites any value already set.
                setenv("STANDIN_FOLDER_PATH", RunFolder, 1);
                setenv("STANDIN_DIALOG_PATH", saved, 1);
                settings.onOpenFileButtonClicked();
                Assert.Equal(RunFolder, settings.fileText.text);
                var chosen = Ask();
                // GetOFN fills file with the full path and fileTitle with the name alone.
                Assert.True(LocalDialog.GetOFN(chosen));
                Assert.Equal(saved, chosen.file);
                Assert.Equal("shot.png", chosen.fileTitle);
            }
            finally
            {
                unsetenv("STANDIN_FOLDER_PATH");
                unsetenv("STANDIN_DIALOG_PATH");
            }
        }
    }
}
