/*
 * Checks that Constants builds its URLs from a server base taken from PROGRAM_SERVER_URL, and its
 * secret id from PROGRAM_TKSECRETID, at the moment each member is read. A built-in local base is
 * used when the variable is unset. Both variables are cleared in finally so later tests see the
 * defaults.
 */
using System;
using Xunit;

namespace Program.Tests
{
    public class ConstantsTests : Scene
    {
        [Fact]
        public void UrlsAndSecretsFollowTheirSettings()
        {
            Environment.SetEnvironmentVariable("PROGRAM_SERVER_URL", null);
            // With the variable cleared, each URL is the local default base followed by the
            // member's own name.
            Assert.Equal("http://127.0.0.1:5080/LoginURL", Constants.LoginURL);

            Environment.SetEnvironmentVariable("PROGRAM_SERVER_URL", "http://127.0.0.1:6001/");
            Environment.SetEnvironmentVariable("PROGRAM_TKSECRETID", "other-secret");
            try
            {
                // The set base already ends in a slash and each member appends its name; the
                // record URL also ends in a question mark, ready for a query string.
                Assert.Equal("http://127.0.0.1:6001/GetVersionURL", Constants.GetVersionURL);
                Assert.Equal("http://127.0.0.1:6001/DownloadURL", Constants.DownloadURL);
                Assert.Equal("http://127.0.0.1:6001/GetExercisesMathRecordUrl?", Constants.GetExercisesMathRecordUrl);
                Assert.Equal("other-secret", Constants.TKsecretid);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PROGRAM_SERVER_URL", null);
                Environment.SetEnvironmentVariable("PROGRAM_TKSECRETID", null);
            }
        }
    }
}
