// Part of the stand-in for the app's own web server: the PK ranks. A player's own results (SavePKSelfURL) and the
// team results it posts (SavePKTeamURL) are kept in its account's folder (pk_self.json, pk_team.json); the rank lists
// are computed from what every account kept.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class PK
    {
        static readonly JObject Ok = new JObject { ["code"] = 200, ["info"] = "ok" };

        static string Answer(JToken data) => new JObject { ["code"] = 200, ["info"] = "ok", ["data"] = data }.ToString(Newtonsoft.Json.Formatting.None);

        static JArray List(Request request, string account, string name) => JArray.Parse(request.Kept(account, name) ?? "[]");

        static void Append(Request request, string name, JObject item)
        {
            var list = List(request, request.Account, name);
            list.Add(item);
            request.Keep(name, list.ToString());
        }

        /// <summary>What every account kept under that name.</summary>
        static IEnumerable<JObject> All(Request request, string name)
        {
            var accounts = Path.Combine(request.DataFolder, "accounts");
            return Directory.Exists(accounts)
                ? Directory.GetDirectories(accounts).SelectMany(a => List(request, Path.GetFileName(a), name)).Cast<JObject>()
                : Enumerable.Empty<JObject>();
        }

        static int Int(Request request, string field) => int.TryParse(request[field], out var n) ? n : 0;

        [Route("SavePKSelfURL")]
        static string SaveSelf(Request request)
        {
            Append(request, "pk_self.json", new JObject
            {
                ["account"] = request.Account, ["nickname"] = request["nickname"], ["avatar"] = request["avatar"],
                ["gameID"] = request["gameID"], ["textbook"] = request["textbook"], ["score"] = Int(request, "score"),
                ["timeSpent"] = Int(request, "timeSpent"), ["startTime"] = Int(request, "startTime"),
                ["results"] = Int(request, "results"), ["reports"] = request["reports"],
            });
            return Ok.ToString(Newtonsoft.Json.Formatting.None);
        }

        [Route("SavePKTeamURL")]
        static string SaveTeam(Request request)
        {
            var member = JObject.Parse(request["member"] ?? "{}")["member"] ?? new JArray();
            Append(request, "pk_team.json", new JObject
            {
                ["gameID"] = request["gameID"], ["idRooms"] = request["idRooms"], ["member"] = member,
                ["team_name"] = request["team_name"], ["textbook"] = request["textbook"], ["totalScore"] = Int(request, "totalScore"),
                ["timeSpent"] = Int(request, "timeSpent"), ["startTime"] = Int(request, "startTime"),
                ["results"] = Int(request, "results"), ["reports"] = request["reports"],
            });
            return Ok.ToString(Newtonsoft.Json.Formatting.None);
        }

        static JObject Player(JToken r) => new JObject { ["account"] = r["account"], ["nickname"] = r["nickname"], ["avatar"] = r["avatar"], ["score"] = r["score"] };

        /// <summary>Each account's best score in the game, best first.</summary>
        static List<JObject> SelfRanking(Request request, string gameID) => All(request, "pk_self.json")
            .Where(r => (string)r["gameID"] == gameID)
            .GroupBy(r => (string)r["account"]).Select(g => g.OrderByDescending(r => (int)r["score"]).First())
            .OrderByDescending(r => (int)r["score"]).ToList();

        /// <summary>The teams' results, one a team of a room, whichever member posted it.</summary>
        static IEnumerable<JObject> Teams(Request request) => All(request, "pk_team.json")
            .GroupBy(r => (string)r["idRooms"] + "/" + (string)r["team_name"]).Select(g => g.First());

        /// <summary>The teams' results in the game, best first.</summary>
        static List<JObject> TeamRanking(Request request, string gameID) => Teams(request)
            .Where(r => (string)r["gameID"] == gameID).OrderByDescending(r => (int)r["totalScore"]).ToList();

        static bool HasMember(JObject team, string account) => team["member"].Any(m => (string)m["account"] == account);

        [Route("GetPKSelfURL")]
        static string GetSelf(Request request)
        {
            var ranking = SelfRanking(request, request["gameID"]);
            int ix = ranking.FindIndex(r => (string)r["account"] == request.Account);
            var user = ix >= 0 ? Player(ranking[ix]) : new JObject { ["account"] = request.Account, ["score"] = 0 };
            user["ix"] = ix + 1;
            return Answer(new JObject { ["result"] = new JObject { ["ranking"] = new JArray(ranking.Take(10).Select(Player)), ["user"] = user } });
        }

        [Route("GetPKTeamURL")]
        static string GetTeam(Request request)
        {
            var ranking = TeamRanking(request, request["gameID"]);
            int ix = ranking.FindIndex(r => HasMember(r, request.Account));
            JObject Team(JObject r) => new JObject { ["totalScore"] = r["totalScore"], ["member"] = r["member"], ["idRooms"] = r["idRooms"] };
            var user = ix >= 0 ? Team(ranking[ix]) : new JObject { ["totalScore"] = 0, ["member"] = new JArray(), ["idRooms"] = "" };
            user["ix"] = ix + 1;
            return Answer(new JObject { ["result"] = new JObject { ["ranking"] = new JArray(ranking.Take(10).Select(Team)), ["user"] = user } });
        }

        /// <summary>The account's records: its own results (mold 1) and its teams' (mold 2), each with its place.</summary>
        [Route("GetPKSelfAllURL")]
        static string GetAll(Request request)
        {
            var records = new JArray();
            foreach (var r in List(request, request.Account, "pk_self.json").Cast<JObject>())
                records.Add(new JObject
                {
                    ["gameID"] = r["gameID"], ["startTime"] = r["startTime"], ["member"] = new JArray(Player(r)), ["mold"] = 1, ["score"] = r["score"],
                    ["ranking"] = 1 + SelfRanking(request, (string)r["gameID"]).Count(o => (int)o["score"] > (int)r["score"]),
                });
            foreach (var r in Teams(request).Where(t => HasMember(t, request.Account)))
                records.Add(new JObject
                {
                    ["gameID"] = r["gameID"], ["startTime"] = r["startTime"], ["member"] = r["member"], ["mold"] = 2, ["score"] = r["totalScore"],
                    ["ranking"] = 1 + TeamRanking(request, (string)r["gameID"]).Count(o => (int)o["totalScore"] > (int)r["totalScore"]),
                });
            return Answer(new JObject { ["record"] = records });
        }
    }
}
