// Part of the stand-in for the app's own web server: the word translation service the app asks (translate.example,
// reaching this server through the redirect of other hosts). It answers from the master word list of the content
// (DownloadURL/MasterWordList.json, made from AI.db's MasterWordList), in the shape WebTools.LoadWord parses.
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Words
    {
        [Route("ai/ailive/word/translation")]
        static string Translation(Request request)
        {
            var list = request.Content("DownloadURL/MasterWordList.json") is string text ? JArray.Parse(text) : new JArray();
            var word = list.FirstOrDefault(w => string.Equals((string)w["word"], request["word"]?.Trim(), System.StringComparison.OrdinalIgnoreCase));
            if (word == null) return new JObject { ["code"] = 204, ["info"] = "no such word" }.ToString(Formatting.None);
            var basic = new JObject { ["explains"] = word["senses"], ["uk-phonetic"] = word["ipa"], ["us-phonetic"] = word["ipa"] };
            return new JObject
            {
                ["code"] = 200,
                ["data"] = new JObject
                {
                    ["result"] = new JObject { ["basic"] = basic },
                    // No recording of the word here: the audio addresses are empty.
                    ["audio"] = new JObject { ["uk"] = "", ["us"] = "", ["speak"] = "" },
                },
            }.ToString(Formatting.None);
        }
    }
}
