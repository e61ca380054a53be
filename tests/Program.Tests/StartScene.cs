using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Player;
using Server;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Program.Tests
{
    /// <summary>
    /// The first scene on the player, against the server stand-in on a free port of this machine, serving a copy of
    /// the shipped data folder that a test may change.
    /// </summary>
    public abstract class StartScene : Scene
    {
        protected readonly string DataFolder;
        protected readonly StringWriter ServerLog = new LockedLog();
        readonly FileServer server;

        protected StartScene()
        {
            DataFolder = Path.Combine(RunFolder, "serverdata");
            Copy(Path.Combine(AppContext.BaseDirectory, "data"), DataFolder);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = new FileServer(DataFolder, port, ServerLog);
            Environment.SetEnvironmentVariable("PROGRAM_SERVER_URL", server.BaseUrl);
            Environment.SetEnvironmentVariable("UNITY_WEB_REDIRECT", server.BaseUrl);
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_DIR", Path.Combine(AppContext.BaseDirectory, "Resources"));
            // A fresh start: the flags and values that scenes leave in the app's statics for the next one (AppMain routes
            // on them) are as a new process has them: as they were when the first test began.
            foreach (var (field, value) in FirstValues) field.SetValue(null, value);
            Photon.Pun.PhotonNetwork.Reset();
            PKManager.Instance = null;
            foreach (var bundle in typeof(AssetbundleManager).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                if (bundle.FieldType == typeof(AssetBundle)) bundle.SetValue(null, null);
            Data.loginData = null;
            SceneManager.SceneBuilder = SceneParts.BuildScene;
        }

        /// <summary>
        /// The value-type and text statics of Director and Data as the process began, and those that were empty then (the
        /// open book's plan, the run's data): a scene of an earlier test leaves them set.
        /// </summary>
        static readonly System.Collections.Generic.List<(System.Reflection.FieldInfo, object)> FirstValues =
            new[] { typeof(Director), typeof(Data) }.SelectMany(t => t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                .Where(f => !f.IsLiteral && !f.IsInitOnly && (f.FieldType.IsValueType || f.FieldType == typeof(string) || f.GetValue(null) == null))
                .Select(f => (f, f.GetValue(null))).ToList();

        static void Copy(string from, string to)
        {
            foreach (var dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories)) Directory.CreateDirectory(dir.Replace(from, to));
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) File.Copy(file, file.Replace(from, to));
        }

        /// <summary>A log that other threads write under a lock on it (the server, Debug): read under that lock.</summary>
        protected sealed class LockedLog : StringWriter
        {
            public override string ToString() { lock (this) return base.ToString(); }
        }

        /// <summary>What the server answers at a path from now on.</summary>
        protected void Answer(string path, string text) => File.WriteAllText(Path.Combine(DataFolder, path), text);

        /// <summary>
        /// Loads the first scene and runs it until the version check has had its answer and (unless told not to) the
        /// intro video (5 s) has ended into the Login page.
        /// </summary>
        protected void Start(bool untilTheVideoEnds = true)
        {
            SceneManager.LoadNow(AppMainScene.Name);
            var update = Get<UpdateCtrl>();
            Xunit.Assert.True(RunFrames(() => !update.text.text.StartsWith("正在检测"), 10));
            Xunit.Assert.True(RunFrames(() => !untilTheVideoEnds || !PageManager.Get.videoPanel.activeSelf, 6));
            RunFrames(() => false, 0.2f);
        }

        /// <summary>
        /// Starts the app, logs in with the shipped account and goes on behind the login's card check, which that
        /// account does not pass: after the refusal, the test's own call goes on as the login does on success, as a
        /// player session does with `call LoginTools.LoginSuccess False`.
        /// </summary>
        protected void StartBehindTheCardCheck()
        {
            Start();
            var login = LogInTheShippedAccount();
            Xunit.Assert.True(RunFrames(() => login.errorPopup.activeSelf, 5));
            Data.InitCardDic();
            typeof(LoginTools).GetMethod("LoginSuccess", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(Get<LoginTools>(), new object[] { false });
            Xunit.Assert.True(RunFrames(() => PageManager.Get.CurrentPage == Constants.AppPage.MainMenu, 10), "page: " + PageManager.Get.CurrentPage);
            RunFrames(() => false, 1);
        }

        /// <summary>Types the shipped account and its password on the login page, agrees and logs in.</summary>
        protected static LoginPanel LogInTheShippedAccount()
        {
            var login = Get<LoginPanel>();
            ((UnityEngine.UI.InputField)Field(login, "_accountInputText")).text = "student1";
            ((UnityEngine.UI.InputField)Field(login, "_passwordInputText")).text = "secret";
            login.agreementToggle.isOn = true;
            login.onLogin();
            return login;
        }

        /// <summary>Grants the shipped account a card in this test's server data: ending in that many days, with that much time of use left.</summary>
        protected void GrantCard(string id, int days, int timeleft)
        {
            var file = Path.Combine(DataFolder, "accounts", "student1", "account.json");
            var account = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file));
            ((Newtonsoft.Json.Linq.JArray)account["login"]["card"]).Add(new Newtonsoft.Json.Linq.JObject
                { ["id"] = id, ["endtime"] = DateTimeOffset.Now.AddDays(days).ToUnixTimeSeconds().ToString(), ["timeleft"] = timeleft, ["countremain"] = 0 });
            File.WriteAllText(file, account.ToString());
        }

        /// <summary>
        /// Goes on behind the speech checks by the test's own calls (the shipped account has no evaluation count and the
        /// speech cloud refuses its authorization): a count granted to the account in this test's server data (the
        /// server answers the count left after each use) and to the engine, and a warrant that has not expired.
        /// </summary>
        protected void BehindTheSpeechCountAndAuthorization()
        {
            var file = Path.Combine(DataFolder, "accounts", "student1", "account.json");
            var account = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file));
            account["speechcount"] = 10;
            File.WriteAllText(file, account.ToString());
            Singleton<SingsoundEngineManager>.Instance.EngineCount = 10;
            Singleton<SingsoundEngineManager>.Instance.WarrantId = "warrant";
            typeof(SingsoundEngineManager).GetField("expire_at", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(Singleton<SingsoundEngineManager>.Instance, "");
        }

        protected static T Get<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>(true);

        protected static object Field(object target, string name)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(target);
            }
            throw new MissingFieldException(name);
        }

        public new void Dispose()
        {
            server.Dispose();
            foreach (var v in new[] { "PROGRAM_SERVER_URL", "UNITY_WEB_REDIRECT", "UNITY_RESOURCES_DIR" }) Environment.SetEnvironmentVariable(v, null);
            base.Dispose();
        }
    }
}
