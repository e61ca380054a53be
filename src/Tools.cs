/*
 * Static helpers for a Unity language-learning app. They clean text so answers and asset names can
 * be matched, convert between Unix-style timestamps and DateTime, and map scores to colors, grade
 * letters and chart values. They also load sprites and audio from asset bundles or Resources, save
 * and load JSON on disk, resize UI images and reshape exam data into the app's own JSON form. Most
 * methods are pure functions. The rest read or write shared global state (Data, Constants,
 * AssetbundleManager, CoreEngine, PageManager, ExaminationManager), so those must be initialised
 * before they are called. The file-loading chain runs LoadJson(out) to LoadJson to GetJsonString,
 * and the coroutine helpers only work when started through a MonoBehaviour's StartCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Every member is static; the class carries no per-instance state.
/// </summary>
public class Tools

{
    /// <summary>
    /// Process-wide mutable value that starts as null; any caller can read or overwrite it.
    /// </summary>
    public static string loadedFilename;

    /// <summary>
    /// 战术打印
    /// </summary>
    /// <param name="pErrorMessage"></param>
    public static void Error(string pErrorMessage)
    {
        // Forwards to the CoreEngine singleton, so CoreEngine.Get must already exist when this
        // runs.
        CoreEngine.Get.Error(pErrorMessage);
    }

    /// <summary>
    /// 获取时间戳Timestamp
    /// </summary>
    /// <param name="bflag"></param>
    /// <returns></returns>
    public static DateTime GetDateTime(string timeStamp)
    {
        // The epoch is shifted into the local time zone, so the returned DateTime is local time
        // rather than UTC.
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // The input is whole seconds; multiplying by 10,000,000 turns it into 100-nanosecond
        // ticks, so "60" becomes 600,000,000 ticks, one minute after the epoch. A non-numeric or
        // empty string makes long.Parse throw.
        long lTime = long.Parse(timeStamp) * 10000000;
        TimeSpan toNow = new TimeSpan(lTime);
        return dtStart.Add(toNow);
    }

    public static DateTime ConvertStringToDateTime(string timeStamp)
    {
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // Appending four zeros multiplies the value by 10,000, which treats the input as
        // milliseconds: "1500" becomes 15,000,000 ticks, or 1.5 seconds. Unlike GetDateTime, this
        // reads milliseconds rather than seconds.
        long lTime = long.Parse(timeStamp + "0000");
        TimeSpan toNow = new TimeSpan(lTime);
        return dtStart.Add(toNow);
    }

    public static DateTime ConvertStringToDateTime(long timeStamp)
    {
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // This overload applies no scaling, so the number is taken as raw ticks: 10,000,000 means
        // one second after the local epoch. The string round-trip leaves the value unchanged.
        long lTime = long.Parse(timeStamp.ToString());
        TimeSpan toNow = new TimeSpan(lTime);
        return dtStart.Add(toNow);
    }

    /// <summary>
    /// Returns the MD5 of the UTF-8 bytes as lowercase hex, always 32 characters, because each of
    /// the 16 hash bytes is formatted with "x2".
    /// </summary>
    public static string UserMd5(string str)
    {
        string cl = str;
        System.Text.StringBuilder pwd = new System.Text.StringBuilder();
        byte[] s = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(cl));
        for (int i = 0; i < s.Length; i++)
        {
            pwd.Append(s[i].ToString("x2"));
        }
        return pwd.ToString();
    }

    /// <summary>
    /// 获取时间戳Timestamp
    /// </summary>
    /// <param name="bflag"></param>
    /// <returns></returns>
    public static string GetTimeStamp(bool bflag = true)
    {
        // UtcNow minus an unspecified-kind epoch gives the true UTC offset from 1970, because
        // DateTime subtraction ignores Kind.
        TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        string ret;
        // true (the default) yields seconds, false yields milliseconds. Convert.ToInt64 rounds the
        // fractional part to the nearest value instead of truncating it.
        if (bflag)
            ret = Convert.ToInt64(ts.TotalSeconds).ToString();
        else
            ret = Convert.ToInt64(ts.TotalMilliseconds).ToString();
        return ret;
    }

    /// <summary>
    /// 移除 -...?'.
    /// </summary>
    /// <param name="pStr"></param>
    /// <returns></returns>
    public static string RemoveSymbol(string pStr)
    {
        // The first class strips ':', '.', '?', '\'' and '-', and the second turns '/' and '"'
        // into spaces. So "Mr. Smith's/dog" becomes "Mr Smiths dog". LoadWordSprite uses the
        // result as an asset name.
        string vStr = Regex.Replace(pStr, @"[:...?'.-]", "");
        return Regex.Replace(vStr, @"[/""]", " ");
    }

    public static string RemoveAudioSymbol(string pStr)
    {
        // Quotes, colons and question marks become spaces and '/' becomes '-'. Only then are runs
        // of three dots turned into '-', and single dots are kept. For example, "wait.../go"
        // becomes "wait...-go" and then "wait--go".
        string vStr = Regex.Replace(pStr, @"[:?'""]", " ");
        return Regex.Replace(vStr, @"[/]", "-").Replace("...", "-");
    }

    public static string RemoveSentensSymbol(string pStr)
    {
        // Removes ASCII and full-width sentence punctuation and quotes but keeps apostrophes and
        // hyphens, so "Hello, world!" becomes "Hello world".
        string vStr = Regex.Replace(pStr, @"[:：.。,，;；?？!！""“”]", "");
        return vStr;
    }

    /// <summary>
    /// Coroutine that yields one frame per count. Zero or a negative count ends it at once.
    /// </summary>
    public static IEnumerator WaitFrames(int frameCount)
    {
        while (frameCount > 0)
        {
            --frameCount;
            yield return null;
        }
    }

    public static string SetWordSbSth(string word)
    {
        // A case-insensitive match at a word boundary drops the dot and lowercases the marker,
        // while the rest of the text keeps its case. "Tell SB. about STH." becomes "Tell sb about
        // sth".
        string pattern = @"\b(sb|sth)\.";
        return Regex.Replace(word, pattern, m => m.Groups[1].Value.ToLower(), RegexOptions.IgnoreCase);
    }

    public static bool isWordWrong(string input, string word)
    {
        bool boo = false;
        // Only the input is trimmed; the expected word goes through punctuation removal untrimmed.
        string inputStr = RemoveSentensSymbol(input.Trim()).Replace("sb.", "sb");
        string wordStr = RemoveSentensSymbol(word);
        // phone and telephone are accepted for each other. For every other word both sides are
        // normalised and compared with case-sensitive string equality. The method returns true
        // when they match.
        if (wordStr == "phone" || wordStr == "telephone")
        {
            if (inputStr == "phone" || inputStr == "telephone")
            {
                boo = true;
            }
        }
        else
        {
            inputStr = SetWordSbSth(inputStr);
            wordStr = SetWordSbSth(wordStr);
            if (inputStr == wordStr)
            {
                boo = true;
            }
        }
        return boo;
    }


    /// <summary>
    /// 设置文本颜色
    /// </summary>
    /// <param name="pStr"></param>
    /// <param name="pScore"></param>
    /// <returns></returns>
    public static string SetTextColor(string pStr, int pScore)
    {
        // -1 is a sentinel for no score and returns the text without a tag. The high threshold is
        // checked before the low one, so it wins if the two thresholds overlap. A score equal to
        // scoreLow gets the low tag, and only scores strictly between the thresholds get the
        // middle tag.
        if (pScore == -1)
            return pStr;
        if (pScore >= Constants.scoreHigh)
            return "<color=#33ff33>" + pStr + "</color>";
        if (pScore <= Constants.scoreLow)
            return "<color=#ff0033>" + pStr + "</color>";
        return "<color=#ff6600>" + pStr + "</color>";
    }

    /// <summary>
    /// 加载单词图片
    /// </summary>
    /// <param name="pWord"></param>
    /// <returns></returns>
    public static Sprite LoadWordSprite(string pWord)
    {
        // The asset name is the word with RemoveSymbol applied, so "o'clock" is looked up as
        // "oclock".
        string vWord = RemoveSymbol(pWord);
        Texture2D vTex = AssetbundleManager.BookBundle.LoadAsset<Texture2D>(vWord);
        if (vTex == null)
        {
            Debug.Log("MI: " + pWord);
            // A missing picture falls back to the texture named "null" in the book-list bundle. If
            // that is absent too, vTex stays null and reading its width on the next line throws.
            vTex = AssetbundleManager.BookListBundle.LoadAsset<Texture2D>("null");
        }
        // The sprite covers the whole texture, with a centred pivot and 100 pixels per unit.
        Sprite vSprite = Sprite.Create(vTex, new Rect(0, 0, vTex.width, vTex.height), new Vector2(0.5f, 0.5f), 100);
        if (vSprite == null)
        {
            Debug.Log("Null: " + pWord + "Null: Null");
        }
        return vSprite;
    }

    /// <summary>
    /// 加载单词音频
    /// </summary>
    /// <param name="pWord"></param>
    /// <returns></returns>
    public static AudioClip LoadWordAudio(string pWord)
    {
        // The first candidate clip comes from the word bundle, keyed by the name after
        // RemoveAudioSymbol.
        string vWord = RemoveAudioSymbol(pWord);
        AudioClip vClip = AssetbundleManager.WordBundle.LoadAsset<AudioClip>(vWord);

        try
        {
            // For the "TKP" version the word-bundle clip is always replaced by the book bundle
            // lookup, even when that lookup returns null. currentUnit is zero-based and the folder
            // is one-based: unit 0 and word "cat" load ".../audio/u1/cat.mp3".
            if (Data.courseObj.chosenversion == "TKP")
            {
                AudioClip audioClip = AssetbundleManager.BookBundle.LoadAsset<AudioClip>("assets/book/" + AssetbundleManager.BookName + "/audio/u" + (Data.currentUnit + 1) + "/" + vWord + ".mp3");
                vClip = audioClip;
            }
        }
        catch (Exception)
        {
        }

        return vClip;
    }

    /// <summary>
    /// Takes the text after the last comma and drops the final character only when that tail is
    /// exactly one listed mark. "hi,." becomes "hi," but "a,b." is unchanged because its tail is
    /// "b.". With no comma the tail is the whole string, so only a one-character mark such as "?"
    /// is removed.
    /// </summary>
    public static string DeleteEndMark(string pWord)
    {
        string str = pWord;
        string newStr = str.Substring(str.LastIndexOf(",") + 1);
        if (newStr == "," || newStr == ":" || newStr == "." || newStr == "?" || newStr == "!")
        {
            str = str.Substring(0, str.Length - 1);
        }
        return str;
    }

    /// <summary>
    /// 设置单词分数直方图
    /// </summary>
    /// <param name="barChart"></param>
    /// <param name="score"></param>
    public static void SetWordScoreBar(CP.ProChart.BarChart wordBarChart, int score)
    {
        // Row 0 is the achieved score and row emptyChartIndex is the unfilled rest. If scoreMax
        // were 100, a score of 70 would give an empty bar of 30.
        CP.ProChart.ChartData2D data = new CP.ProChart.ChartData2D();
        //设置已朗读的分数
        data[0, 0] = score;

        //设置剩余朗读分数
        int emptyScore = Constants.scoreMax - score;
        // A score above scoreMax would give a negative remainder, so the remainder is clamped at
        // 0.
        if (emptyScore < 0)
            emptyScore = 0;
        data[Constants.emptyChartIndex, 0] = emptyScore;

        wordBarChart.SetValues(ref data);
    }

    /// <summary>
    /// 设置饼图图形比例
    /// </summary>
    /// <param name="pPieChart"></param>
    /// <param name="pScore"></param>
    /// <param name="pMaxScore"></param>
    public static void SetPieChart(CP.ProChart.PieChart pPieChart, Text pScoreText, int pScore, int pMaxScore)
    {
        // Rescales pScore out of pMaxScore to the pie's full scale. With pieScoreMax 100, 45 of 50
        // gives 90. A pMaxScore of 0 makes Decimal.Divide throw DivideByZeroException.
        CP.ProChart.ChartData1D data = new CP.ProChart.ChartData1D();
        //原理：把要表示的分数按高中低拆分成对应的值
        float vNewScore = (float)Decimal.Divide(pScore, pMaxScore) * Constants.pieScoreMax;
        //确定性等级
        int index = 0;
        // The slot index encodes the tier, 4 for full down to 0 below pieScoreLow, and the value
        // goes only into that slot. Ceil rounds up before comparing, so 79.2 counts as 80 against
        // a threshold of 80.
        if (Mathf.Ceil(vNewScore) >= Constants.pieScoreMax)
            index = 4;
        else if (Mathf.Ceil(vNewScore) >= Constants.pieScoreHigh)
            index = 3;
        else if (Mathf.Ceil(vNewScore) >= Constants.pieScoreMid)
            index = 2;
        else if (Mathf.Ceil(vNewScore) >= Constants.pieScoreLow)
            index = 1;

        data[index] = vNewScore;
        // The empty slot gets the rest of the circle. A score above the maximum makes this
        // negative.
        data[Constants.emptyChartIndex] = Constants.pieScoreMax - vNewScore;

        //数据赋值
        pPieChart.SetValues(ref data);
        // The label shows the raw score, not the rescaled value.
        pScoreText.text = pScore.ToString();
    }

    /// <summary>
    /// Float version without the score label. Casting NaN or infinity to decimal throws
    /// OverflowException.
    /// </summary>
    public static void SetPieChart(CP.ProChart.PieChart pPieChart, float pScore, float pMaxScore)
    {
        CP.ProChart.ChartData1D data = new CP.ProChart.ChartData1D();
        //原理：把要表示的分数按高中低拆分成对应的值
        float vNewScore = (float)Decimal.Divide((decimal)pScore, (decimal)pMaxScore) * Constants.pieScoreMax;
        //确定性等级
        int index = 0;
        if (Mathf.Ceil(vNewScore) >= Constants.pieScoreMax)
            index = 4;
        else if (Mathf.Ceil(vNewScore) >= Constants.pieScoreHigh)
            index = 3;
        else if (Mathf.Ceil(vNewScore) >= Constants.pieScoreMid)
            index = 2;
        else if (Mathf.Ceil(vNewScore) >= Constants.pieScoreLow)
            index = 1;

        data[index] = vNewScore;
        data[Constants.emptyChartIndex] = Constants.pieScoreMax - vNewScore;

        //数据赋值
        pPieChart.SetValues(ref data);
    }

    /// <summary>
    /// Uses the same scaling, but the value always goes into slot 2 whatever the score, so the tier
    /// never changes.
    /// </summary>
    public static void SetPieChartMe(CP.ProChart.PieChart pPieChart, float pScore, float pMaxScore)
    {
        CP.ProChart.ChartData1D data = new CP.ProChart.ChartData1D();
        //原理：把要表示的分数按高中低拆分成对应的值
        float vNewScore = (float)Decimal.Divide((decimal)pScore, (decimal)pMaxScore) * Constants.pieScoreMax;
        //确定性等级
        int index = 2;

        data[index] = vNewScore;
        data[Constants.emptyChartIndex] = Constants.pieScoreMax - vNewScore;

        //数据赋值
        pPieChart.SetValues(ref data);
    }

    /// <summary>
    /// 生成随机数
    /// </summary>
    /// <param name="number"></param>
    /// <param name="min"></param>
    /// <param name="max"></param>
    /// <returns></returns>
    public static List<int> CreateRandom(int number, int min, int max)
    {
        // Draws distinct integers from [min, max), because the int overload of Random.Range
        // excludes max. Repeats are dropped and drawn again. The loop only ends if number is at
        // most max - min, and Contains makes it quadratic in number.
        List<int> list = new List<int>();
        while (list.Count < number)
        {
            int value = UnityEngine.Random.Range(min, max);
            if (!list.Contains(value))
            {
                list.Add(value);
            }
        }
        return list;
    }

    /// <summary>
    /// 打乱顺序
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="inputList"></param>
    /// <returns></returns>
    public static List<T> GetRandomList<T>(List<T> inputList)
    {
        // Works on a copy, so inputList is left unchanged.
        List<T> t = new List<T>();
        T[] arrayData = new T[inputList.Count];
        inputList.CopyTo(arrayData);

        List<T> listData = new List<T>();
        listData.AddRange(arrayData);

        List<T> returnList = new List<T>();
        System.Random rd = new System.Random(System.DateTime.Now.Millisecond);

        while (listData.Count > 0)
        {
            // Each step picks a random remaining element and moves it to the output. Remove
            // deletes the first equal value, so duplicates still give the same multiset, just in a
            // random order.
            int index = rd.Next(0, listData.Count);
            T returnT = listData[index];

            listData.Remove(returnT);
            returnList.Add(returnT);
            t.Add(returnT);
        }
        return t;
    }

    /// <summary>
    /// 判断时间早晚
    /// </summary>
    /// <param name="TimeStamp1"></param>
    /// <param name="TimeStamp2"></param>
    /// <returns></returns>
    public static bool CompareTimeStamp(string TimeStamp1, string TimeStamp2)
    {
        // Both strings are read as seconds by GetDateTime. The result is true only when the first
        // is strictly earlier, so equal stamps give false.
        bool result = false;
        if (GetDateTime(TimeStamp1) < GetDateTime(TimeStamp2))
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// 开明文章分段落
    /// </summary>
    /// <param name="pSubsectionList"></param>
    /// <returns></returns>
    public static List<List<string>> KMParagraphToSubsection(List<string> essay)
    {
        // The first group always exists. If the first sentence already starts a paragraph,
        // result[0] stays empty.
        List<List<string>> result = new List<List<string>>();
        List<string> list = new List<string>();
        result.Add(list);
        for (int i = 0; i < essay.Count; i++)
        {
            // A sentence holding a newline followed by four spaces opens a new paragraph and is
            // kept untrimmed, while the others are trimmed into the current group. ["A", "\n
            // B", "C"] gives [["A"], ["\n    B", "C"]].
            if (essay[i].Contains("\n    "))
            {
                list = new List<string>();
                result.Add(list);
                list.Add(essay[i]);
            }
            else
            {
                list.Add(essay[i].Trim());
            }
        }
        return result;
    }

    /// <summary>
    /// 全部转换成小写
    /// </summary>
    /// <param name="pStr"></param>
    /// <returns></returns>
    public static string ToLower(string pStr)
    {
        // Only ASCII 'A' to 'Z' (65 to 90) are shifted by 32 to lowercase, so the result does not
        // depend on culture and non-ASCII capitals stay unchanged.
        char[] ch = pStr.ToCharArray();
        string str = string.Empty;
        foreach (char c in ch)
        {
            if (c >= 65 && c <= 90)
            {
                str += ((char)(c + 32)).ToString();
            }
            else
            {
                str += c;
            }
        }
        return str;
    }

    /// <summary>
    /// 估算录制时间
    /// </summary>
    /// <param name="pStr"></param>
    /// <param name="pTime"></param>
    public static float GetRecordTime(string pStr, bool isWord = false)
    {
        // A single word always gets 2 seconds.
        float recordTime = 2f;
        if (!isWord)
        {
            string[] tempStrList = pStr.Split(' ');
            // Sentences get 2 seconds plus 0.8 per token beyond the second: two tokens give 2, one
            // token gives 1.2. Splitting on a single space means doubled spaces add empty tokens.
            recordTime = 2f + (tempStrList.Length - 2) * 0.8f;
            for (int i = 0; i < tempStrList.Length; i++)
            {
                if (tempStrList[i].Contains("@"))
                {
                    float wordCount = (tempStrList[i].Replace("@", " at ").Replace(".", " dot ").Split(' ').Length - 1) * 0.8f;
                    if (wordCount > 0)
                    {
                        recordTime += wordCount;
                    }
                }
                else
                {
                    float wordCount = 0;
                    for (int j = 0; j < tempStrList[i].Length; j++)
                    {
                        // Every digit adds 0.8, since digits tend to be read one by one. "call me
                        // at 123" is 2 + 2 * 0.8 for four tokens plus 3 * 0.8 for the digits, 6.0
                        // seconds in all.
                        if (Char.IsNumber(tempStrList[i], j))
                        {
                            wordCount += 0.8f;
                        }
                    }
                    recordTime += wordCount;
                }
            }
        }

        return recordTime;
    }

    /// <summary>
    /// 估算录制时间
    /// </summary>
    /// <param name="pStr"></param>
    /// <param name="pTime"></param>
    public static float GetLongRecordTime(string pStr, bool isWord = false)
    {
        // Same estimate as GetRecordTime with a 5 second base and 1.5 per unit. "a b c" gives 5 +
        // 1 * 1.5 = 6.5.
        float recordTime = 5f;
        if (!isWord)
        {
            string[] tempStrList = pStr.Split(' ');
            recordTime = 5 + (tempStrList.Length - 2) * 1.5f;

            for (int i = 0; i < tempStrList.Length; i++)
            {
                if (tempStrList[i].Contains("@"))
                {
                    float wordCount = (tempStrList[i].Replace("@", " at ").Replace(".", " dot ").Split(' ').Length - 1) * 1.5f;
                    if (wordCount > 0)
                    {
                        recordTime += wordCount;
                    }
                }
                else
                {
                    float wordCount = 0;
                    for (int j = 0; j < tempStrList[i].Length; j++)
                    {
                        if (char.IsNumber(tempStrList[i], j))
                        {
                            wordCount += 1.5f;
                        }
                    }
                    recordTime += wordCount;
                }
            }
        }

        return recordTime;
    }

    /// <summary>
    /// 估算录制时间
    /// </summary>
    /// <param name="pStr"></param>
    /// <param name="pTime"></param>
    public static float GetRecordTime(string pStr, float pTime)
    {
        float recordTime = 0;
        string[] tempStrList = pStr.Split(' ');
        recordTime = tempStrList.Length * pTime;
        for (int i = 0; i < tempStrList.Length; i++)
        {
            if (tempStrList[i].Contains("@"))
            {
                float wordCount = (tempStrList[i].Replace("@", " at ").Replace(".", " dot ").Split(' ').Length - 1) * pTime;
                if (wordCount > 0)
                {
                    recordTime += wordCount;
                }
            }
            else
            {
                float wordCount = 0;
                for (int j = 0; j < tempStrList[i].Length; j++)
                {
                    if (Char.IsNumber(tempStrList[i], j))
                    {
                        wordCount += pTime;
                    }
                }
                recordTime += wordCount;
            }
        }
        return recordTime;
    }

    /// <summary>
    /// 把标签重新排序
    /// </summary>
    /// <param name="pRect"></param>
    /// <returns></returns>
    public static IEnumerator UpdateLayout(RectTransform rect, Action action = null)
    {
        // The layout is rebuilt twice with a frame wait after each rebuild. The second pass starts
        // from sizes settled by the first, which nested layout groups and size fitters can need.
        // The callback only runs after both passes.
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        yield return new WaitForEndOfFrame();
        Vector3 tempsss = rect.localScale;
        var te1 = rect.rect.width;
        var te2 = rect.rect.height;
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        yield return new WaitForEndOfFrame();
        //通播回调
        if (action != null)
            action();
    }

    /// <summary>
    /// 保存json
    /// </summary>
    public static void SaveJson<T>(T t, string path, string na)
    {
        // Pretty-printed JsonUtility output, so T must be a type JsonUtility can serialise.
        string json = JsonUtility.ToJson(t, true);
        if (!Directory.Exists(path))
        {
            //创建文件夹
            Directory.CreateDirectory(path);
        }
        // path and na are joined with no separator, so path must end with one. The target file is
        // created or overwritten.
        System.IO.File.WriteAllText(path + na, json); //如果没有nan这个属性，则自动创建nan文件，再把json数据存储
    }


    /// <summary>
    /// Writes a string that is already serialised. Like SaveJson, it creates the folder first and
    /// joins path and na directly.
    /// </summary>
    public static void SaveData(string path, string na, string jsonStr)
    {
        if (!Directory.Exists(path))
        {
            //创建文件夹
            Directory.CreateDirectory(path);
        }
        System.IO.File.WriteAllText(path + na, jsonStr); //如果没有nan这个属性，则自动创建nan文件，再把json数据存储
    }

    public static void SaveData<T>(string path, string na, T t)
    {
        if (!Directory.Exists(path))
        {
            //创建文件夹
            Directory.CreateDirectory(path);
        }
        // Unlike SaveJson, this writes compact JSON with no indentation.
        string jsonStr = JsonUtility.ToJson(t);
        System.IO.File.WriteAllText(path + na, jsonStr); //如果没有nan这个属性，则自动创建nan文件，再把json数据存储
    }

    /// <summary>
    /// 读取json文件
    /// </summary>
    /// <param name="var"></param>
    /// <param name="id"></param>
    public static T LoadJson<T>(string path, string na)
    {
        // Throws if the file is missing or unreadable; LoadJson with an out parameter wraps this
        // call.
        return JsonUtility.FromJson<T>(GetJsonString(path + na));
    }

    /// <summary>
    /// 读取json文件
    /// </summary>
    /// <param name="var"></param>
    /// <param name="id"></param>
    public static bool LoadJson<T>(string path, string na, out T t)
    {
        bool boo = false;
        t = default(T);
        // A missing file gives false with t left at default(T) and logs the path. Any read or
        // parse error is caught and logged and also gives false.
        if (!File.Exists(path + na))
        {
            boo = false;
            Debug.Log("没有“" + path + na + "”文件");
        }
        else
        {
            try
            {
                t = LoadJson<T>(path, na);
                boo = true;
            }
            catch (Exception ex)
            {
                boo = false;
                Debug.Log(ex.Message);
            }
        }
        return boo;
    }


    /// <summary>
    /// 删除文件
    /// </summary>
    /// <param name="path"></param>
    /// <param name="na"></param>
    /// <returns></returns>
    public static void DeleteFile(string path, string na)
    {
        // Searches the folder and all subfolders for a file whose name equals na exactly and
        // deletes the first one found. Other files of the same name remain, and a missing folder
        // does nothing.
        if (System.IO.Directory.Exists(path))
        {
            DirectoryInfo directory = new DirectoryInfo(path);
            FileInfo[] files = directory.GetFiles("*", SearchOption.AllDirectories);
            Debug.Log(files.Length);
            if (files.Length != 0)
            {//判断文件是否存在
                for (int i = 0; i < files.Length; i++)
                {//循环遍历该文件夹下所有文件
                    if (files[i].Name.Equals(na))
                    {
                        File.Delete(files[i].FullName);
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// 传入json文件所在的文件夹名,并返回json对应的string.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static string GetJsonString(string id)
    {
        // id is a full file path, not a folder. The whole file is read as text with StreamReader's
        // default encoding detection.
        StreamReader s = new StreamReader(id);
        string jsonString = s.ReadToEnd();
        s.Close();
        return jsonString;
    }



    public static byte[] AudioClipToByte(AudioClip clip)
    {
        // One float per sample frame is read from offset 0.
        float[] samples = new float[clip.samples];
        clip.GetData(samples, 0);
        int rescaleFactor = 32767;
        byte[] outData = new byte[samples.Length * 2];
        for (int i = 0; i < samples.Length; i++)
        {
            // Each sample in [-1, 1] is scaled to a 16-bit integer and stored as two bytes in
            // BitConverter's byte order. 0.5 becomes 16383, stored as 0xFF then 0x3F on a
            // little-endian machine.
            byte[] bytes = BitConverter.GetBytes((short)(samples[i] * rescaleFactor));
            outData[i * 2] = (byte)bytes[0];
            outData[i * 2 + 1] = (byte)bytes[1];
        }
        return outData;
    }

    /// <summary>
    /// 通过id获取图片
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static Sprite GetExamSprite(string id)
    {
        Sprite result = null;
        return result;
    }

    /// <summary>
    /// 切换教程时用
    /// </summary>
    /// <param name="pVersion"></param>
    public static void ChangeVersion(string pVersion)
    {
        // The course object is refreshed, given the new version and then saved to student data.
        Data.RefreshCourseObj();
        Data.courseObj.chosenversion = pVersion;
        Data.SaveStudentData();
    }

    /// <summary>
    /// 切换年级准备数据
    /// </summary>
    /// <param name="pIndex"></param>
    public static void ChangeGrade(int pIndex)
    {
        Debug.Log("Ver:" + Data.courseObj.chosenversion);
        // The grade index is stored on the entry for the currently chosen version, so a version
        // switch has to happen before the grade is set for it.
        Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade = pIndex;
        Data.SaveStudentData();
    }

    public static string GetBookName(string pVersionId, int pGradeIdx, bool isGradeStr = true)
    {
        // The result comes only from Data.FingBookName for the version id and grade index.
        return Data.FingBookName(pVersionId, pGradeIdx);
    }

    /// <summary>
    /// Uses the word thresholds. Unlike SetTextColor, a score equal to wordScoreLow gets the middle
    /// tag, and only scores below it get the low tag.
    /// </summary>
    public static string SetTextClor(string str, int score)
    {
        if (score == -1)
            return str;
        if (score >= Constants.wordScoreHigh)
            return "<color=#33ff33>" + str + "</color>";
        else if (score >= Constants.wordScoreLow)
            return "<color=#ff6600>" + str + "</color>";
        else
            return "<color=#ff0033>" + str + "</color>";
    }

    public static Color GetScoreColor(float tScore)
    {
        // Five bands from 90 down in steps of 10, with everything below 60 in the last band. 85
        // falls in the second band.
        Color temp = Color.black;
        if (tScore >= 90)
        {
            temp = HexToColor("03c14f");
        }
        else
        if (tScore >= 80)
        {
            temp = HexToColor("28e574");
        }
        else
        if (tScore >= 70)
        {
            temp = HexToColor("ffa54f");
        }
        else
        if (tScore >= 60)
        {
            temp = HexToColor("ff8109");
        }
        else
        {
            temp = HexToColor("ff4309");
        }
        return temp;
    }

    public static Color GetIpaScoreColor(float tScore)
    {
        Color color;

        // Matches the exact codes 0, 16, 32, 64 and 128. Any other value, such as 16.5, gets the
        // same color as 0.
        switch (tScore)
        {
            case 0f:
                color = HexToColor("00811a");
                break;
            case 16f:
                color = HexToColor("f80808");
                break;
            case 32f:
                color = HexToColor("a55719");
                break;
            case 64f:
                color = HexToColor("730087");
                break;
            case 128f:
                color = HexToColor("1e4591");
                break;
            default:
                color = HexToColor("00811a");
                break;
        }
        return color;
    }
    public static string GetIpaScoreType(float tScore)
    {
        // Uses the same codes as GetIpaScoreColor, but an unknown code returns an empty string
        // rather than the normal label.
        string type = string.Empty;

        switch (tScore)
        {
            case 0f:
                type = "正常";
                break;
            case 16f:
                type = "漏读";
                break;
            case 32f:
                type = "增读";
                break;
            case 64f:
                type = "回读";
                break;
            case 128f:
                type = "替换";
                break;
        }
        return type;
    }

    public static Color HexToColor(string hex)
    {
        // Expects exactly six hex digits as rrggbb with no '#'. A shorter string throws in
        // Substring, a prefix makes the parse fail, and alpha is always 1. "ff8000" gives (1,
        // 0.502, 0).
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);//转16进制(关键方法)
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        float rf = r / 255f;
        float gf = g / 255f;
        float bf = b / 255f;
        return new Color(rf, gf, bf);
    }

    /// <summary>
    /// 获取分数等级
    /// </summary>
    /// <returns></returns>
    public static string GetScoreLevel(float tScore, bool isSpeaking = false)
    {
        if (isSpeaking)
        {
            // Speaking scores in junior or senior high are shown as the number itself, with
            // negatives shown as "0". All other cases fall through to letters.
            if (Data.gradeType == Constants.GradeType.JuniorHigh || Data.gradeType == Constants.GradeType.SeniorHigh)
            {
                return tScore >= 0 ? tScore.ToString() : "0";
            }
        }
        string level;

        // Letter bands use steps of 10 from 90 down, so 79.9 is "C" and anything under 60 is "F".
        if (tScore >= 90)
        {
            level = "A";
        }
        else if (tScore >= 80)
        {
            level = "B";
        }
        else if (tScore >= 70)
        {
            level = "C";
        }
        else if (tScore >= 60)
        {
            level = "D";
        }
        else
        {
            level = "F";
        }

        return level;
    }


    public static Sprite GetBookSprite(string v, string g)
    {
        Sprite temp;
        // The key is version and grade joined by '_', so ("v1", "2") looks up "v1_2". The bundle's
        // "All" texture is the first fallback.
        Texture2D tex = AssetbundleManager.BookListBundle.LoadAsset<Texture2D>(v + "_" + g);
        if (tex == null)
        {
            tex = AssetbundleManager.BookListBundle.LoadAsset<Texture2D>("All");
        }

        if (tex != null)
        {
            temp = Sprite.Create(tex, new Rect(0f, 0f, (float)tex.width, (float)tex.height), new Vector2(0.5f, 0.5f), 100f);
        }
        else
        {
            // The Resources sprite is used only when neither bundle texture exists.
            temp = Resources.Load<Sprite>("Book/All");
        }
        return temp;
    }

    public static void SetTotalScore(ElementData elementData)
    {
        // The floor of the mean of the three skill scores: 80, 90 and 92 total 262, and 262 / 3 =
        // 87.33 becomes 87.
        float temp = elementData.listeningScore + elementData.readingScore + elementData.speakingScore;
        elementData.totalScore = (int)Mathf.Floor(temp / 3);
    }

    public static void SetImageSize(Image image, float targetSize)
    {
        // Shrinks the longer side to targetSize and keeps the aspect ratio, and never enlarges.
        // 400x200 with a target of 100 becomes 100x50. Writing sizeDelta equals setting the size
        // only when the anchors are not stretched.
        RectTransform pRectTransform = image.GetComponent<RectTransform>();
        float ratio;
        float newWidth = pRectTransform.rect.width;
        float newHight = pRectTransform.rect.height;
        if (pRectTransform.rect.width > pRectTransform.rect.height)
        {
            if (pRectTransform.rect.width> targetSize)
            {
                ratio = targetSize / pRectTransform.rect.width;
                newWidth = targetSize;
                newHight = pRectTransform.rect.height * ratio;
            }
        }
        else
        {
            if (pRectTransform.rect.height > targetSize)
            {
                ratio = targetSize / pRectTransform.rect.height;
                newHight = targetSize;
                newWidth = pRectTransform.rect.width * ratio;
            }
        }
        image.GetComponent<RectTransform>().sizeDelta = new Vector2(newWidth, newHight);
    }


    /// <summary>
    /// With two arguments the compiler picks the overload above, because C# prefers a candidate
    /// that needs no default parameters.
    /// </summary>
    public static void SetImageSize(Image image, float targetSize, string limitType = "width")
    {
        RectTransform pRectTransform = image.GetComponent<RectTransform>();
        float ratio;
        float newWidth = pRectTransform.rect.width;
        float newHight = pRectTransform.rect.height;
        // Any limitType other than "width" limits the height.
        if (limitType == "width")
        {
            if (pRectTransform.rect.width > targetSize)
            {
                ratio = targetSize / pRectTransform.rect.width;
                newWidth = targetSize;
                newHight = pRectTransform.rect.height * ratio;
            }
            else
            {
                // An image that already fits is reset to its sprite's native pixel size instead of
                // keeping its current size.
                image.SetNativeSize();
                return;
            }
        }
        else
        {
            if (pRectTransform.rect.height > targetSize)
            {
                ratio = targetSize / pRectTransform.rect.height;
                newHight = targetSize;
                newWidth = pRectTransform.rect.width * ratio;
            }
            else
            {
                image.SetNativeSize();
                return;
            }
        }
        image.GetComponent<RectTransform>().sizeDelta = new Vector2(newWidth, newHight);
    }

    //序列乱序
    public static List<T> RandomSortList<T>(List<T> ListT)
    {
        // Inserting each item at a uniform position in [0, count] gives a uniformly random
        // permutation in quadratic time. The input list is not changed.
        System.Random random = new System.Random();
        List<T> newList = new List<T>();
        foreach (T item in ListT)
            newList.Insert(random.Next(newList.Count + 1), item);
        return newList;
    }

    /// <summary>
    /// 获取IP地址
    /// </summary>
    /// <param name="Addfam"></param>
    /// <returns></returns>
    public static string GetIP(ADDRESSFAM Addfam)
    {
        //Return null if ADDRESSFAM is Ipv6 but Os does not support it
        if (Addfam == ADDRESSFAM.IPv6 && !System.Net.Sockets.Socket.OSSupportsIPv6)
        {
            // Callers get null for unsupported IPv6, but an empty string when no address matches.
            return null;
        }

        string output = "";

        foreach (System.Net.NetworkInformation.NetworkInterface item in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
        {
            System.Net.NetworkInformation.NetworkInterfaceType _type1 = System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211;
            System.Net.NetworkInformation.NetworkInterfaceType _type2 = System.Net.NetworkInformation.NetworkInterfaceType.Ethernet;


            // Only interfaces that are up and are Wi-Fi or wired Ethernet are considered.
            if ((item.NetworkInterfaceType == _type1 || item.NetworkInterfaceType == _type2) && item.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
            {
                foreach (System.Net.NetworkInformation.UnicastIPAddressInformation ip in item.GetIPProperties().UnicastAddresses)
                {
                    if (Addfam == ADDRESSFAM.IPv4)
                    {
                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            // Each match overwrites the previous one, so the last matching address
                            // across all interfaces is returned.
                            output = ip.Address.ToString();
                        }
                    }
                    else if (Addfam == ADDRESSFAM.IPv6)
                    {
                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                        {
                            output = ip.Address.ToString();
                        }
                    }
                }
            }
        }
        return output;
    }

    //获取外网ip(用户会使用路由器上网，相当于共享Ip)
    public static string GetExtranetIp()
    {
        string tempIP = string.Empty;
        try
        {
            // A blocking HTTP request to a public service that echoes the caller's public address.
            // It holds the calling thread until the reply arrives or fails.
            System.Net.WebClient wc = new System.Net.WebClient();
            wc.Encoding = System.Text.Encoding.Default;
            tempIP = wc.DownloadString("http://checkip.amazonaws.com/");
            wc.Dispose();
            // The service ends its reply with a line break, which is removed here. Any failure is
            // swallowed and returns an empty string.
            tempIP = Regex.Replace(tempIP, @"[\r\n]", "");    //去掉换行符
        }
        catch (Exception)
        {
        }
        return tempIP;
    }
    public static string InitScoreList(ElementData elementData, GameType gameType)
    {
        SentenceScoreList sentenceScoreList = new SentenceScoreList();
        sentenceScoreList.scoreList = new List<SentenceScoreListStruct>();
        List<float> tempList = new List<float>();
        // Only Reading, Listening and Speaking pick a list; any other game type produces an empty
        // score list.
        switch (gameType)
        {
            case GameType.Reading:
                tempList = elementData.listReadingScore;
                break;
            case GameType.Listening:
                tempList = elementData.listListeningScore;
                break;
            case GameType.Speaking:
                tempList = elementData.listSpeakingScore;
                break;
        }
        int count = 0;
        // Each score is paired with its zero-based position, so [80, 95] becomes entries (0, 80)
        // and (1, 95), then pretty-printed JSON.
        foreach (float item in tempList)
        {
            sentenceScoreList.scoreList.Add(new SentenceScoreListStruct(count, item));
            count++;
        }
        return JsonUtility.ToJson(sentenceScoreList, true);
    }

    /// <summary>
    /// 秒转化为时分秒
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static string sec_to_hms(int pTime)
    {
        // All three branches produce zero-padded HH:MM:SS, so 3725 seconds gives "01:02:05" and 45
        // gives "00:00:45".
        TimeSpan t = new TimeSpan(0, 0, pTime);
        string totleTime = "";
        if (t.Hours > 0)
        {
            totleTime = string.Format("{0:00}", t.Hours) + ":" + string.Format("{0:00}", t.Minutes) + ":" + string.Format("{0:00}", t.Seconds);
        }
        if (t.Hours == 0 && t.Minutes > 0)
        {
            totleTime = "00:" + string.Format("{0:00}", t.Minutes) + ":" + string.Format("{0:00}", t.Seconds);
        }
        if (t.Hours == 0 && t.Minutes == 0)
        {
            totleTime = "00:00:" + string.Format("{0:00}", t.Seconds);
        }
        return totleTime;
    }

    /// <summary>
    /// 这是一个很笨的计算
    /// </summary>
    /// <param name="sentTextNow"></param>
    /// <param name="charas"></param>
    /// <returns></returns>
    public static string PaEssayChange(string sentTextNow, List<WordBankData.WordBankObj.CharaObj> pWords)
    {
        System.Text.StringBuilder result = new System.Text.StringBuilder();
        // Works on a copy of the shared character-score list, so the shared list is not consumed.
        List<WordBankData.WordBankObj.CharaObj> charas = new List<WordBankData.WordBankObj.CharaObj>(Chivox.Charalist);

        foreach (var item in charas)
        {
            Debug.Log(item.chara + " " + item.score);
        }

        for (int i = 0; i < sentTextNow.Length; i++)
        {
            // Expected characters are matched in order. At each position the next expected entry
            // is compared case-insensitively with the text of the same length. On a match the text
            // is wrapped in its score color and skipped over. "Hi you" with [("hi", 95), ("you",
            // 40)] gives colored "Hi", a plain space, then colored "you". An entry that never
            // matches holds back every entry after it.
            if (charas.Count != 0)
            {
                char[] letters = sentTextNow.ToCharArray(i, Math.Min(charas[0].chara.Length, sentTextNow.Length - i));
                string str = string.Join("", letters);
                if (str.ToLower().Equals(charas[0].chara.ToLower()))
                {
                    result.Append(SetTextClor(str, charas[0].score));
                    i += charas[0].chara.Length - 1;
                    charas.RemoveAt(0);
                    continue;
                }
                else
                {
                    result.Append(sentTextNow[i]);
                }
            }
            else
            {
                result.Append(sentTextNow[i]);
            }
        }
        Debug.Log(result);
        return result.ToString();
    }


    /// <summary>
    /// 判断两个字符串是否相等
    /// </summary>
    /// <param name="s1"></param>
    /// <param name="s2"></param>
    /// <returns></returns>
    static bool JUdeStr(string s1, string s2)
    {
        // Lowercases both strings and drops everything but letters before comparing, so "Don't!"
        // equals "dont".
        string tstr = Regex.Replace(s1.ToLower(), "[^a-zA-Z]", "").Trim();
        string istr = Regex.Replace(s2.ToLower(), "[^a-zA-Z]", "").Trim();
        return tstr.Equals(istr);
    }



    /// <summary>
    /// 获取年级数值
    /// </summary>
    /// <param name="pGrade"></param>
    /// <returns></returns>
    public static int GetGrade(string pGrade)
    {
        int tempGrade;
        // Maps the twelve grade labels to 1 to 12; any other text, including an empty string,
        // gives 1.
        switch (pGrade)
        {
            case "一年级":
                tempGrade = 1;
                break;
            case "二年级":
                tempGrade = 2;
                break;
            case "三年级":
                tempGrade = 3;
                break;
            case "四年级":
                tempGrade = 4;
                break;
            case "五年级":
                tempGrade = 5;
                break;
            case "六年级":
                tempGrade = 6;
                break;
            case "七年级":
                tempGrade = 7;
                break;
            case "八年级":
                tempGrade = 8;
                break;
            case "九年级":
                tempGrade = 9;
                break;
            case "高一":
                tempGrade = 10;
                break;
            case "高二":
                tempGrade = 11;
                break;
            case "高三":
                tempGrade = 12;
                break;
            default:
                tempGrade = 1;
                break;
        }
        return tempGrade;
    }

    public static string GetExamTitle(List<string> pTitle)
    {
        string tempStr = "";
        foreach (var item in pTitle)
        {
            string tempItem = item;
            // Inside a <p> block line breaks are dropped; elsewhere <br/> becomes a newline. Items
            // containing a paragraph tag are followed by a blank line. ["<p>Q1<br/></p>",
            // "a<br/>b"] gives "Q1\n\na\nb" after the final trim.
            if (item.Contains("<br/>") && item.Contains("<p>"))
            {
                tempItem = item.Replace("<br/>", "");
            }
            tempStr += tempItem.Replace("<br/>", "\n").Replace("<p>", "").Replace("</p>", "");
            if (item.Contains("<p>") || item.Contains("</p>"))
            {
                tempStr += "\n\n";
            }
        }
        return tempStr.Trim();
    }

    public static string GetExamAnalyzes(List<string> pTitle)
    {
        string tempStr = "";
        foreach (var item in pTitle)
        {
            // Joins the items with '/'. TrimEnd also strips any slashes the last item itself ends
            // with, so ["x", "y"] gives "x/y".
            tempStr += item + "/";
        }
        return tempStr.Trim().TrimEnd('/');
    }

    /// <summary>
    /// 判断选项是否正确
    /// </summary>
    /// <param name="pUserAnswerList"></param>
    /// <param name="pAnswerList"></param>
    /// <returns></returns>
    public static List<bool> GetExamRightList(string[] pUserAnswerList, List<string> pAnswerList)
    {
        List<bool> tempList = new List<bool>();
        // Starts with one false per user answer.
        foreach (var item in pUserAnswerList)
        {
            tempList.Add(false);
        }
        foreach (var item in pAnswerList)
        {
            // Each key lists answers by position, separated by '^'. A position counts as correct
            // when any key matches there: user ["A", "C"] against keys ["A^B", "B^C"] gives [true,
            // true]. A key longer than the user list throws an index error.
            string[] tempStrList = item.Split('^');
            for (int i = 0; i < tempStrList.Length; i++)
            {
                if (pUserAnswerList[i].Equals(tempStrList[i]))
                {
                    tempList[i] = true;
                }
            }
        }
        return tempList;
    }

    /// <summary>
    /// 通过Base64位字符串转Sprite
    /// </summary>
    /// <param name="base64Str"></param>
    /// <returns></returns>
    public static Sprite Base64StringToSprite(string base64Str)
    {
        // Strips the listed data-URI headers and img tags so only the base64 payload remains.
        // Anything else that is not valid base64 makes FromBase64String throw FormatException.
        base64Str = base64Str.Replace("data:image/png;base64,", "")
            .Replace("data:image/jgp;base64,", "")
            .Replace("data:image/jpg;base64,", "")
            .Replace("data:image/jpeg;base64,", "")
            .Replace("data:image/jepg;base64,", "")
            .Replace("<img>", "")
            .Replace("</img>", "");
        byte[] bytes = Convert.FromBase64String(base64Str);
        // The 200x200 size is replaced by LoadImage, which resizes the texture to the decoded
        // image.
        Texture2D tex2d = new Texture2D(200, 200);
        tex2d.LoadImage(bytes);
        // Unlike the other sprite builders here, the pivot is bottom-left (Vector2.zero), and
        // pixels per unit keep Unity's default.
        Sprite itemSprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), Vector2.zero);

        return itemSprite;
    }

    /// <summary>
    /// 设置图片
    /// </summary>
    /// <param name="img"></param>
    /// <param name="sprite"></param>
    /// <returns></returns>
    public static void SetSprite(Image img, Sprite sprite)
    {
        RectTransform rectTransform = img.GetComponent<RectTransform>();
        // Keeps the width for landscape or square sprites and the height for portrait ones, and
        // derives the other side from the texture's aspect. A 400x200 sprite in a 300x300 box
        // becomes 300x150.
        float ratio = (float)sprite.texture.width / (float)sprite.texture.height;
        if (ratio >= 1)
        {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.x / ratio);
        }
        else
        {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.y * ratio, rectTransform.sizeDelta.y);
        }
        img.sprite = sprite;
    }

    /// <summary>
    /// 数字转字母
    /// </summary>
    /// <param name="pNum"></param>
    /// <returns></returns>
    public static string IntToLetter(int pNum,bool isSubtract=true)
    {
        // One-based by default, so 1 gives "A" and 26 gives "Z". With isSubtract false, 0 gives
        // "A". Anything outside 26 letters returns "".
        int tempNum = isSubtract ? pNum - 1 : pNum;
        if (tempNum >= 0 && tempNum < 26)
        {
            return ((char)(65 + tempNum)).ToString();
        }
        return "";
    }

    /// <summary>
    /// 字母转数字
    /// </summary>
    /// <param name="pLetter"></param>
    /// <returns></returns>
    public static int LetterToInt(string pLetter)
    {
        int number = -1;
        if (pLetter.Length > 0)
        {
            // Only the first character counts, uppercased and offset from 'A': "b" gives 1 and "1"
            // gives -16. An empty string gives -1.
            number = (char.ToUpper(pLetter[0]) - 65);
        }
        return number;
    }

    /// <summary>
    /// 获取课后视频的Vid
    /// </summary>
    /// <param name="pURL"></param>
    /// <returns></returns>
    public static string GetCourseVideoId(string pURL)
    {
        // Returns the last path segment with ".mp4" removed, so "a/b/xyz.mp4" gives "xyz".
        string[] path = pURL.Split('/');
        if (path.Length != 0)
        {
            return path[path.Length - 1].Replace(".mp4", "");
        }
        return pURL;
    }

    public static Sprite GetBookSprite(string ima_id)
    {
        // The name is looked up in Resources under Book/ with ".png" and ".jpg" removed; a missing
        // sprite falls back to "Book/same-1".
        Sprite sprite = Resources.Load<Sprite>("Book/" + ima_id.Replace(".png", "").Replace(".jpg", ""));
        if (sprite == null)
        {
            sprite = Resources.Load<Sprite>("Book/same-1");
        }
        return sprite;
    }

    /// <summary>
    /// 比较是否为今天
    /// </summary>
    /// <param name="dt"></param>
    /// <returns></returns>
    public static bool isToday(DateTime dt)
    {
        DateTime today = DateTime.Today;
        // Compares only the calendar date with the local today and ignores dt's Kind, so dt should
        // already be local.
        DateTime tempDt = new DateTime(dt.Year, dt.Month, dt.Day);
        if (today == tempDt)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 任务是否完成
    /// </summary>
    /// <param name="taskItems"></param>
    /// <returns></returns>
    public static bool isTaskOver(List<TaskItem> taskItems)
    {
        // A null or empty list counts as complete. Any item with code 0 makes it incomplete.
        bool isOver = true;
        if (taskItems != null)
        {
            foreach (var item in taskItems)
            {
                if (item.taskStructObj.code == 0)
                {
                    isOver = false;
                    break;
                }
            }
        }
        return isOver;

    }

    /// <summary>
    /// 将DateTime类型转换为一个时间戳
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static int ConvertDateTimeInt(DateTime time)
    {
        System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        // The inverse of GetDateTime: whole seconds since the local epoch, with fractions
        // truncated. Local midnight on 2 January 1970 gives 86400.
        int t = (int)((time - startTime).TotalSeconds);
        return t;
    }

    /// <summary>
    /// 将DateTime类型转换为一个时间戳
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static int ConvertDateLastTimeInt(DateTime time)
    {
        // Moving one day ahead turns a date at midnight into the exclusive end of that day:
        // 1970-01-02 00:00 gives 172800.
        DateTime tempTime = time.AddDays(1);
        System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        int t = (int)((tempTime - startTime).TotalSeconds);

        return t;
    }

    public static string GetWordFromIPA(string ipaCode)
    {
        string word = null;
        var tempObj = Data.ipaWordData.IpaWord(ipaCode);
        // Picks a random word for the IPA code, since the int Range excludes its upper bound. An
        // empty list returns null.
        if (tempObj.words.Count > 0)
        {
            var tempIdx = UnityEngine.Random.Range(0, tempObj.words.Count);
            word = tempObj.words[tempIdx];
        }
        return word;
    }

    /// <summary>
    /// 判断卡片
    /// </summary>
    /// <param name="cardId"></param>
    /// <param name="isTime"></param>
    /// <returns></returns>
    public static bool GetCard(string cardId, bool isTime = true)
    {
        bool isTrue = false;
        var cardObj = Data.loginData.data.Card(cardId);
        if (cardObj != null)
        {
            // endtime is seconds since the epoch, parsed by GetDateTime. The card counts only if
            // it has not expired. With isTime true it also needs timeleft above 0, and a missing
            // card gives false.
            DateTime tempEndTime = GetDateTime(cardObj.endtime);
            Debug.Log(cardObj.id + ":" + cardObj.endtime + ":" + cardObj.timeleft);
            if (tempEndTime >= DateTime.Now)
            {
                if (isTime)
                {
                    if (cardObj.timeleft > 0)
                    {
                        isTrue = true;
                    }
                }
                else
                {
                    isTrue = true;
                }
            }
        }
        return isTrue;
    }


    /// <summary>
    /// 是否有对应的卡片
    /// </summary>
    /// <param name="pCourseName"></param>
    /// <returns></returns>
    public static bool isHasCard(string pCourseName)
    {
        bool isTrue = false;
        // A course name absent from the dictionary throws KeyNotFoundException. Any one valid card
        // is enough.
        foreach (var cardId in Constants.CourseBookCardDic[pCourseName])
        {
            if (Tools.GetCard(cardId, true))
            {
                isTrue = true;
                break;
            }
        }
        Debug.Log(pCourseName + ":" + isTrue.ToString());
        return isTrue;
    }

    public static bool isHaveAb(string tBookName)
    {
        // The bundle file name is the book name lowercased in ASCII, stored as
        // <filePath>/<name>.ab.
        string tBookNames = Tools.ToLower(tBookName);
        bool isTrue = false;
        FileInfo fi = new FileInfo(Data.filePath + "/" + tBookNames + ".ab");
        // If the file is absent the method shows a dialog and returns false at once, without
        // waiting for the user. Confirming starts the download through the DownloadImage
        // component.
        if (!fi.Exists)
        {
            CoreEngine.Get.ConfirmDialog("请先下载教程内容", delegate
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
                DownloadImage downloadImage = PageManager.Get.downloadImage.GetComponentInChildren<DownloadImage>(true);
                downloadImage.gameObject.SetActive(true);
                downloadImage.DownAb(tBookNames);
                CoreEngine.Get.confirmDialog.SetActive(false);
                return;
            }, delegate
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
                return;
            }, true);
        }
        else
        {
            // A local version that differs from the server's in either direction prompts an update
            // and also returns false.
            if (Data.FindVersion(tBookNames).version != Data.serverVersionData.Findversion(tBookNames).version)
            {
                CoreEngine.Get.ConfirmDialog("请先更新教程内容", delegate
                {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                    DownloadImage downloadImage = PageManager.Get.downloadImage.GetComponentInChildren<DownloadImage>(true);
                    downloadImage.gameObject.SetActive(true);
                    downloadImage.DownAb(tBookNames);
                    CoreEngine.Get.confirmDialog.SetActive(false);
                    return;
                }, delegate
                {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                    return;
                }, true);
            }
            else
            {
                isTrue = true;
            }
        }
        return isTrue;
    }


    public static int GetDays(int year, int mounth, int day)
    {
        int days = -1;
        try
        {
            DateTime DateTimeNow = DateTime.Now;
            // Gives the whole number of days between now and the date, in either direction. An
            // invalid date such as month 13 throws inside the try, is logged and leaves -1.
            DateTime DateTime2 = new DateTime(year, mounth, day);
            TimeSpan span = DateTimeNow - DateTime2;
            days = Math.Abs(span.Days);
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
        return days;
    }


    /// <summary>
    /// 倒计时
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static IEnumerator TimeIenumerator(float time, Action action = null)
    {
        // WaitForSeconds uses scaled time, so a timeScale of 0 holds the callback back.
        yield return new WaitForSeconds(time);
        if (action != null)
        {
            action();
        }

    }

    /// <summary>
    /// 每个游戏的页面区分
    /// </summary>
    /// <param name="elementType"></param>
    /// <returns></returns>
    public static string GetBookModuleId(GameType tGameType, ElementType elementType, string bookName)
    {
        string moduleId = "2";

        // Any book name containing the marker always gets "5". Otherwise Speaking and Listening
        // map by element type, for example Listening with Paragraph gives "13", and other game
        // types keep "2".
        if (!bookName.Contains("BBC"))
        {
            if (tGameType == GameType.Speaking)
            {
                switch (elementType)
                {
                    case ElementType.Word:
                        moduleId = "4";
                        break;
                    case ElementType.Dialogue:
                        moduleId = "2";
                        break;
                    case ElementType.Paragraph:
                        moduleId = "3";
                        break;
                }
            }
            else if (tGameType == GameType.Listening)
            {
                switch (elementType)
                {
                    case ElementType.Word:
                        moduleId = "14";
                        break;
                    case ElementType.Dialogue:
                        moduleId = "12";
                        break;
                    case ElementType.Paragraph:
                        moduleId = "13";
                        break;
                }
            }
        }
        else
        {
            moduleId = "5";
        }
        return moduleId;
    }

    /// <summary>
    /// 获取分数区间平均分
    /// </summary>
    /// <param name="pElement"></param>
    /// <param name="tGameType"></param>
    /// <param name="startIdx"></param>
    /// <param name="endIdx"></param>
    /// <returns></returns>
    public static int GetElementIdxScore(ElementData pElement, GameType tGameType, int startIdx, int endIdx)
    {
        float tempScore = 0;
        try
        {
            List<float> tempList;
            switch (tGameType)
            {
                case GameType.Reading:
                    tempList = pElement.listReadingScore;
                    break;
                case GameType.Listening:
                    tempList = pElement.listListeningScore;
                    break;
                case GameType.Speaking:
                    tempList = pElement.listSpeakingScore;
                    break;
                default:
                    tempList = pElement.listTotalScore;
                    break;
            }

            // Averages the half-open range [startIdx, endIdx). Non-positive entries add nothing
            // but still count in the divisor, so [80, 0, 90] gives 170 / 3 = 56.67.
            for (int i = startIdx; i < endIdx; i++)
            {
                if (tempList[i] > 0)
                {
                    tempScore += tempList[i];
                }
            }

            if (tempScore > 0)
            {
                tempScore = tempScore / (endIdx - startIdx);
            }
        }
        catch (Exception)
        {

        }
        // Math.Round uses banker's rounding, so 56.67 becomes 57 and 82.5 becomes 82.
        return (int)System.Math.Round((double)tempScore, 0);

    }

    /// <summary>
    /// 去除多余空格
    /// </summary>
    /// <param name="pStr"></param>
    /// <returns></returns>
    public static string RemoveSpace(string pStr)
    {
        // Any run of whitespace, including tabs and newlines, becomes one space. The ends are not
        // trimmed before punctuation is mapped.
        var tempStr = Regex.Replace(pStr, @"\s+", " ");
        return ConvertToEnglishPunctuation(tempStr);
    }

    /// <summary>
    /// 处理符号
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static string ConvertToEnglishPunctuation(string input)
    {

        System.Text.StringBuilder output = new System.Text.StringBuilder();

        foreach (char c in input)
        {
            // Characters found in punctuationMap are replaced one for one and all others are
            // copied unchanged.
            if (Constants.punctuationMap.ContainsKey(c))
            {
                output.Append(Constants.punctuationMap[c]);
            }
            else
            {
                output.Append(c);
            }
        }

        return output.ToString();
    }


    public static string GetSent(List<string> vs)
    {
        string result = string.Empty;

        string tempStr = string.Empty;
        foreach (var item in vs)
        {
            // Each item must contain a '|'. The parts before it and the parts after it are each
            // joined with '^', and the two joins are split by '|'. ["x|1", "y|2"] gives "x^y|1^2".
            result += item.Split('|')[0] + "^";
            tempStr += item.Split('|')[1] + "^";

        }
        return result.TrimEnd('^') + "|" + tempStr.TrimEnd('^');
    }

    public static string NewTaskStartExamDataToExaminationData(string json)
    {
        Debug.Log(json);
        NewTaskStartExamObj pObj = JsonUtility.FromJson<NewTaskStartExamObj>(json);
        ExaminationData eData = new ExaminationData();
        eData.tp = new List<ExaminationPaperDate>();
        eData.id = pObj.id;
        eData.esTime = pObj.es_time;
        // Side effect: the paper id is also written into the ExaminationManager singleton, which
        // must exist.
        ExaminationManager.Get.examinationPaperData.did = pObj.id;


        // Sections are appended in a fixed order of choice, listen-and-write, spoken word, spoken
        // sentence and grammar, and absent sections are skipped. Each topic becomes its own paper.
        if (pObj.title.en_select != null)
        {
            foreach (var item in pObj.title.en_select)
            {
                eData.tp.Add(ExaminationTopicToPaper(item));
            }
        }

        if (pObj.title.listen_write != null)
        {
            foreach (var item in pObj.title.listen_write)
            {
                eData.tp.Add(ExaminationTopicToPaper(item));
            }
        }

        if (pObj.title.speak_word != null)
        {
            foreach (var item in pObj.title.speak_word)
            {
                eData.tp.Add(ExaminationTopicToPaper(item));
            }
        }

        if (pObj.title.speak_sentence != null)
        {
            foreach (var item in pObj.title.speak_sentence)
            {
                eData.tp.Add(ExaminationTopicToPaper(item));
            }
        }

        if (pObj.title.grammar != null)
        {
            foreach (var item in pObj.title.grammar)
            {
                eData.tp.Add(ExaminationTopicToPaper(item));
            }
        }


        return JsonUtility.ToJson(eData, true);
    }

    public static string NewTaskExamDataToExaminationData(string json)
    {
        Debug.Log(json);

        NewTaskExamObj pObj = JsonUtility.FromJson<NewTaskExamObj>(json);
        ExaminationData eData = new ExaminationData();

        eData.tp = new List<ExaminationPaperDate>();
        // The estimated time comes from the global task score object rather than from the JSON.
        // The paper name is written into the ExaminationManager singleton.
        eData.esTime = Data.newTaskScoreObj.esTime;
        ExaminationManager.Get.examinationPaperData.tpName = pObj.name;

        if (pObj.title != null)
        {
            foreach (var item in pObj.title)
            {
                eData.tp.Add(ExaminationTopicToPaper(item));
            }
        }


        return JsonUtility.ToJson(eData, true);
    }

    private static ExaminationPaperDate ExaminationTopicToPaper(ExaminationTopicDate examinationTopicDate)
    {
        // Wraps one topic as a paper with an empty type, a total of 0 and 100 per item.
        ExaminationPaperDate eData = new ExaminationPaperDate()
        {
            type = "",
            totalScore = 0f,
            eachScore = 100,
            topic = new List<ExaminationTopicDate>() { examinationTopicDate }
        };


        return eData;
    }

    /// <summary>
    /// Compares two versions part by part as integers, e.g. "1.2.10" is above "1.2.9"; a missing
    /// part counts as 0. A part that is not digits makes int.Parse throw.
    /// </summary>
    public static int CompareVersion(string a, string b)
    {
        var pa = a.Split('.');
        var pb = b.Split('.');
        // Returns CompareTo's sign as soon as a part differs, so "1.2" and "1.2.0" compare equal
        // at 0.
        for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
        {
            var x = i < pa.Length ? int.Parse(pa[i]) : 0;
            var y = i < pb.Length ? int.Parse(pb[i]) : 0;
            if (x != y) return x.CompareTo(y);
        }
        return 0;
    }
}
