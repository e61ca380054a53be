// Part of the server stand-in (the app server's record reads): the monthly calendar's marks (GetMonthlyRecordsUrl),
// computed from what the account's posts kept: homework papers (exercises/homework.json), exams (exam/records.json,
// examination/records.json, subject/exams.json) and the mistakes of practice (mistakes.json), each by its day.
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Records
    {
        static JArray Kept(Request request, string name) => request.Kept(name) is string kept ? JArray.Parse(kept) : new JArray();

        /// <summary>
        /// The local day of a kept time: unix seconds or milliseconds (a number or its text), or a date text
        /// ("yyyy-MM-dd HH:mm[:ss]"); null when it is none of these.
        /// </summary>
        public static DateTime? Day(JToken time)
        {
            if (time == null || time.Type == JTokenType.Null) return null;
            var text = time.ToString();
            if (long.TryParse(text, out var stamp))
                return (stamp > 100000000000 ? DateTimeOffset.FromUnixTimeMilliseconds(stamp) : DateTimeOffset.FromUnixTimeSeconds(stamp)).LocalDateTime.Date;
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date.Date : null;
        }

        /// <summary>The days of a month on which one of the kept lists has an item, by the item's time field.</summary>
        static int[] Days(Request request, int year, int month, params (string file, string field)[] sources) =>
            sources.SelectMany(s => Kept(request, s.file).Select(item => Day(item[s.field])))
                .Where(d => d is DateTime day && day.Year == year && day.Month == month).Select(d => d.Value.Day).Distinct().ToArray();

        /// <summary>The month's days with a mark each: tp a homework done, autoTp an exam done, topic a mistake made.</summary>
        [Route("GetMonthlyRecordsUrl")]
        static string MonthlyRecords(Request request)
        {
            if (request.Account == null || !int.TryParse(request["year"], out var year) || !int.TryParse(request["month"], out var month) || month < 1 || month > 12)
                return new JObject { ["code"] = 0 }.ToString(Formatting.None);
            var homework = Days(request, year, month, ("exercises/homework.json", "ts"));
            var exams = Days(request, year, month, ("exam/records.json", "date"), ("examination/records.json", "ts"), ("subject/exams.json", "ts"));
            var mistakes = Days(request, year, month, ("mistakes.json", "prcTs"));
            var days = new JArray(homework.Concat(exams).Concat(mistakes).Distinct().OrderBy(d => d).Select(d => new JObject
            {
                ["day"] = d,
                ["tp"] = homework.Contains(d) ? 1 : 0,
                ["autoTp"] = exams.Contains(d) ? 1 : 0,
                ["topic"] = mistakes.Contains(d) ? 1 : 0,
                ["type"] = 0,
            }));
            return new JObject { ["code"] = 1, ["data"] = days }.ToString(Formatting.None);
        }
    }
}
