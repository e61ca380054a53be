// Part of the stand-in for the app's own web server: a sales account's login status (GetLoginStatus), which the PK
// login asks after the card check. The request carries only a timestamp and its sign (md5 of the timestamp and the
// salt the PK login signs with), so the account is the one of the client's session: the login (LoginURL) opens a
// session and sets its cookie, as a web server's login does, and the client sends it back. The status is the
// account's "loginstatus" in its account.json (1: it may log in), 0 for no account.
using System;
using System.Collections.Concurrent;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class LoginStatus
    {
        /// <summary>The salt the PK login (PKLogin.LoginCtrl) signs the timestamp with.</summary>
        const string Salt = "YOUR_LOGIN_STATUS_SALT";

        /// <summary>The account of each session the login opened, by the session's cookie.</summary>
        static readonly ConcurrentDictionary<string, string> sessions = new ConcurrentDictionary<string, string>();

        public static void OpenSession(Request request, string account)
        {
            var session = Guid.NewGuid().ToString("N");
            sessions[session] = account;
            request.SetCookies["session"] = session;
        }

        /// <summary>Code 401 for a wrong sign; else code 200 with the status of the session's account.</summary>
        [Route("GetLoginStatus")]
        static string GetLoginStatus(Request request)
        {
            if (request["sign"] != Accounts.Md5(request["timestamp"] + Salt))
                return new JObject { ["code"] = 401, ["info"] = "sign" }.ToString(Newtonsoft.Json.Formatting.None);
            var record = request.Cookies.TryGetValue("session", out var session) && sessions.TryGetValue(session, out var account)
                ? Accounts.Find(request, account) : null;
            int status = (int?)record?["loginstatus"] == 1 ? 1 : 0;
            return new JObject { ["code"] = 200, ["info"] = "ok", ["data"] = new JObject { ["status"] = status } }.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
