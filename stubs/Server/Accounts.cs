// Part of the stand-in for the app's own web server: the accounts. Each account is a folder accounts/<account>/ of
// the data folder, whose account.json holds the md5 of its password and what the login answer says of it; what the
// account's pages post (profile, level, keyboard mode, portrait, feedback, study time, logins, card time used,
// sign-out) is kept beside it.
// SMS codes are kept under sms/<phone> of the data folder.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Accounts
    {
        /// <summary>The secret shared with the app (the same setting the app reads).</summary>
        static string Secret => Setting("SERVER_TKSECRETID") ?? Setting("PROGRAM_TKSECRETID") ?? "tk-secret-id";

        static string Setting(string name) => Environment.GetEnvironmentVariable(name) is string s && s.Length > 0 ? s : null;

        public static string Md5(string text)
        {
            using var md5 = MD5.Create();
            return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>The account's record, or null where there is no such account.</summary>
        public static JObject Find(Request request, string account)
        {
            var text = account == null || account.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ? null : request.Kept(account, "account.json");
            return text == null ? null : JObject.Parse(text);
        }

        public static void Save(Request request, string account, JObject record) => request.Keep(account, "account.json", record.ToString());

        static string Error(int id, string desc) => new JObject { ["errorinfo"] = new JObject { ["errorid"] = id, ["errordesc"] = desc } }.ToString(Newtonsoft.Json.Formatting.None);

        /// <summary>The login: the safekey must be md5(secret + timestamp), then the account and its password's md5.</summary>
        [Route("LoginURL")]
        static string Login(Request request)
        {
            if (request["safekey"] != Md5(Secret + request["timestamp"])) return Error(11, "safekey");
            var record = Find(request, request.Account);
            if (record == null || (string)record["password"] != request["password"]) return Error(21, "account or password");
            if (request.KeptBytes(request.Account, "avatar.png") != null) record["login"]["avatar"] = AvatarUrl(request.Account);
            else if ((string)record["login"]["avatar"] is null or "") record["login"]["avatar"] = DefaultAvatarUrl;
            // Each card's time of use left, less the time the account's sessions used of it (UpdateUserCardTime).
            var used = JObject.Parse(request.Kept(request.Account, "cardtime.json") ?? "{}");
            foreach (var card in record["login"]["card"] ?? new JArray())
                card["timeleft"] = Math.Max(0, (int)card["timeleft"] - ((int?)used[(string)card["id"]] ?? 0));
            LoginStatus.OpenSession(request, request.Account);
            var answer = new JObject { ["data"] = record["login"], ["errorinfo"] = new JObject { ["errorid"] = 1, ["errordesc"] = "ok" } };
            return answer.ToString(Newtonsoft.Json.Formatting.None);
        }

        static bool SafeKeyHolds(Request request) => request["safekey"] == Md5(Secret + request["timestamp"]);

        static string Ok(JToken data = null)
        {
            var answer = new JObject { ["errorinfo"] = new JObject { ["errorid"] = 1, ["errordesc"] = "ok" } };
            if (data != null) answer["data"] = data;
            return answer.ToString(Newtonsoft.Json.Formatting.None);
        }

        static string Code(int code, JToken data = null)
        {
            var answer = new JObject { ["code"] = code, ["info"] = code == 200 ? "ok" : "refused" };
            if (data != null) answer["data"] = data;
            return answer.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>Signing out deletes the account: its folder goes, so it can no longer log in.</summary>
        [Route("LogoutAccoutUrl")]
        static string LogOutAccount(Request request)
        {
            if (!SafeKeyHolds(request)) return Error(11, "safekey");
            if (Find(request, request.Account) == null) return Error(21, "no such account");
            Directory.Delete(Path.Combine(request.DataFolder, "accounts", request.Account), true);
            return Ok();
        }

        static string SmsFile(Request request, string phone) => Path.Combine(request.DataFolder, "sms", phone);

        /// <summary>Issues an SMS code for the phone (logged, as the text message it stands for), at most one in 120 s.</summary>
        [Route("GetCodeURL")]
        static string GetCode(Request request)
        {
            if (!SafeKeyHolds(request)) return Error(11, "safekey");
            string phone = request["phone"], file = SmsFile(request, phone ?? "");
            if (phone == null || phone.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return Error(12, "phone");
            if (File.Exists(file) && DateTime.UtcNow - File.GetLastWriteTimeUtc(file) < TimeSpan.FromSeconds(120)) return Error(21, "once in 120 s");
            var code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, code);
            Console.WriteLine("SMS to " + phone + ": " + code);
            return Ok();
        }

        /// <summary>Binds a new phone to the account when the code is the one issued to that phone.</summary>
        [Route("ModifyUserPhoneUrl")]
        static string ModifyUserPhone(Request request)
        {
            if (!SafeKeyHolds(request)) return Error(12, "safekey");
            var record = Find(request, request.Account);
            string phone = request["phone"] ?? "", file = SmsFile(request, phone);
            if (record == null) return Error(21, "no such account");
            if (phone.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(file) || File.ReadAllText(file) != request["code"]) return Error(11, "code");
            File.Delete(file);
            record["phone"] = phone;
            Save(request, request.Account, record);
            return Ok();
        }

        /// <summary>The student's profile (name, age, grade, phone, WeChat, region) as posted.</summary>
        [Route("SaveCheckUserUrl")]
        static string SaveCheckUser(Request request)
        {
            if (Find(request, request.Account) == null) return Code(400);
            foreach (var field in new[] { "username", "age", "grade", "tel", "addr" })
                if (string.IsNullOrEmpty(request[field])) return Code(400);
            request.Keep("profile.json", JObject.FromObject(request.Form).ToString());
            return Code(200);
        }

        /// <summary>Whether the account's profile is complete (status 1) or still to be filled in (status 0).</summary>
        [Route("GetCheckUserUrl")]
        static string GetCheckUser(Request request)
        {
            var answer = new JObject { ["code"] = 200, ["PC"] = 1, ["data"] = new JObject { ["status"] = request.Kept("profile.json") != null ? 1 : 0 } };
            return answer.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>The game level kept for the account, else the level that the data folder's GetLevelURL gives.</summary>
        [Route("SaveLevelURL")]
        static string SaveLevel(Request request)
        {
            if (!int.TryParse(request["gameLevel"], out var level) || Find(request, request.Account) == null) return Code(400);
            request.Keep("level.json", new JObject { ["gameLevel"] = level }.ToString());
            return Code(200);
        }

        [Route("GetLevelURL")]
        static string GetLevel(Request request) =>
            request.Kept("level.json") is string kept ? Code(200, JObject.Parse(kept)) : request.Content("GetLevelURL");

        /// <summary>The keyboard mode kept for the account, else the one that the data folder's GetModel gives.</summary>
        [Route("SetModel")]
        static string SetModel(Request request)
        {
            if (!int.TryParse(request["keyboardEnter"], out var keyboard) || Find(request, request.Account) == null) return Code(400);
            request.Keep("model.json", new JObject { ["keyboardEnter"] = keyboard, ["mouseEnter"] = request["mouseEnter"] }.ToString());
            return Code(200);
        }

        [Route("GetModel")]
        static string GetModel(Request request) =>
            request.Kept("model.json") is string kept ? Code(200, JObject.Parse(kept)) : request.Content("GetModel");

        static string AvatarUrl(string account) => "http://avatar.server/Avatar?account=" + Uri.EscapeDataString(account);

        /// <summary>The portrait of an account that has uploaded none: a blank placeholder, the data folder's file.</summary>
        const string DefaultAvatarUrl = "http://avatar.server/avatar/default.png";

        /// <summary>The uploaded portrait is kept and becomes the account's avatar.</summary>
        [Route("UpdatePortrait")]
        static string UpdatePortrait(Request request)
        {
            if (!SafeKeyHolds(request)) return Error(11, "safekey");
            if (Find(request, request.Account) == null || !request.Files.TryGetValue("avatar", out var avatar)) return Error(21, "account or avatar");
            request.KeepBytes("avatar.png", avatar);
            return Ok(new JObject { ["account"] = request.Account, ["avatar"] = AvatarUrl(request.Account) });
        }

        [Route("Avatar")]
        static byte[] Avatar(Request request) => request.KeptBytes(request.Account, "avatar.png");

        /// <summary>Feedback: the app's log file and the text the student wrote.</summary>
        [Route("SaveEngine_log")]
        static string SaveEngineLog(Request request)
        {
            if (Find(request, request.Account) == null || !request.Files.TryGetValue("loginfo", out var log)) return Code(500);
            request.KeepBytes("feedback/Unitylog.txt", log);
            request.Keep("feedback/desc.txt", request["desc"] ?? "");
            return Code(200);
        }

        /// <summary>Study time per course unit, one line per report.</summary>
        [Route("SetBookTimeUrl")]
        static string SetBookTime(Request request)
        {
            if (Find(request, request.Account) == null) return Code(400);
            var line = new JObject { ["moduleId"] = request["moduleId"], ["courseId"] = request["courseId"], ["unit"] = request["unit"], ["spendTime"] = request["spendTime"] };
            request.Keep("booktime.txt", request.Kept("booktime.txt") + line.ToString(Newtonsoft.Json.Formatting.None) + "\n");
            return Code(200);
        }

        /// <summary>The login to the AI server: each gets its own id, the next of the account's, kept a line per login.</summary>
        [Route("LoginUrl_AI")]
        static string LoginAI(Request request)
        {
            if (Find(request, request.Account) == null) return Code(400);
            var logins = request.Kept("logins.txt") ?? "";
            int id = logins.Split('\n', StringSplitOptions.RemoveEmptyEntries).Length + 1;
            request.Keep("logins.txt", logins + new JObject { ["id"] = id, ["ts"] = request["ts"] }.ToString(Newtonsoft.Json.Formatting.None) + "\n");
            return Code(200, new JObject { ["id"] = id });
        }

        /// <summary>The time used of a card at the end of a session, added up per card; the login counts it off.</summary>
        [Route("UpdateUserCardTime")]
        static string UpdateUserCardTime(Request request)
        {
            if (!SafeKeyHolds(request)) return Error(11, "safekey");
            if (Find(request, request.Account) == null || request["card"] == null || !int.TryParse(request["time"], out int time)) return Error(21, "account or time");
            var used = JObject.Parse(request.Kept("cardtime.json") ?? "{}");
            used[request["card"]] = ((int?)used[request["card"]] ?? 0) + time;
            request.Keep("cardtime.json", used.ToString());
            return Ok();
        }

        /// <summary>The end of a session (its login id and time), one line per report.</summary>
        [Route("SaveOutUrl")]
        static string SaveOut(Request request)
        {
            if (Find(request, request.Account) == null) return Code(400);
            var line = new JObject { ["id"] = request["id"], ["ts"] = request["ts"] };
            request.Keep("out.txt", request.Kept("out.txt") + line.ToString(Newtonsoft.Json.Formatting.None) + "\n");
            return Code(200);
        }
    }
}
