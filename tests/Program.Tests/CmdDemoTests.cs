/*
 * Runs the separate CmdDemo executable under script's pseudo-terminal and types one shell line
 * into its standard input. It then waits for the file that line builds in a private temp folder,
 * sends a single key, and expects the program to exit with code 0. Dispose removes the folder
 * afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Program.Tests
{
    /// <summary>CmdDemo, the console program of its own, run as a user runs it in a terminal.</summary>
    public class CmdDemoTests : IDisposable
    {
        /// <summary>
        /// The GUID suffix gives each test instance its own folder, so repeated or parallel runs
        /// never share made.txt.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "cmddemo-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void ATypedLineIsRunThroughTheShellAndAKeyEndsTheProgram()
        {
            Directory.CreateDirectory(folder);
            // A terminal (script's pseudo-terminal), since the program waits for a key at its end.
            var start = new ProcessStartInfo("script", "-qec " + Path.Combine(AppContext.BaseDirectory, "CmdDemo") + " /dev/null")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using var demo = Process.Start(start);
            // The line mixes &, >> and &&, so the file holds all three lines only if the shell
            // parses the operators and runs every part.
            demo.StandardInput.WriteLine("echo first > made.txt & echo second >> made.txt && echo third >> made.txt");
            string made = Path.Combine(folder, "made.txt");
            // Polls at most 200 times, 50 ms apart (about 10 seconds), until the last of the three
            // writes has landed; the exact content is checked only after this.
            for (int i = 0; i < 200 && !(File.Exists(made) && File.ReadAllText(made).Contains("third")); i++) Thread.Sleep(50);
            Assert.Equal("first\nsecond\nthird\n", File.ReadAllText(made));
            // The program still running after the command shows it is waiting for a key rather
            // than ending once the command is done.
            Assert.False(demo.HasExited);

            demo.StandardInput.Write("x");
            demo.StandardInput.Flush();
            Assert.True(demo.WaitForExit(10000));
            Assert.Equal(0, demo.ExitCode);
        }

        public void Dispose()
        {
            // IOException also covers a folder that was never created (DirectoryNotFoundException
            // derives from it), so cleanup never fails the test.
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }
}
