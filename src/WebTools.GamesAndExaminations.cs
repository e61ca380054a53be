/*
 * Coroutines that call the backend for the game and examination screens. Each one builds a form,
 * usually starting with the logged-in account, posts it with WWW, yields until the reply arrives,
 * then reads a numeric code from the JSON body. On success it stores the payload in shared static
 * state such as Data, Director or ExaminationManager.Get and reports through a callback; transport
 * errors and rejected codes go to LogManager.WebLog and are reported as false or as an error text.
 * Most endpoints signal success with 200, the authorization call with 0, and the subject endpoints
 * chosen by Director.isSubject with 1. They must be started as coroutines once login data is
 * loaded.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;
using UnityEngine;
using Newtonsoft.Json;


public partial class WebTools
{

    /// <summary>
    /// 获取签权
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator GetWarrantId(Action action = null)
    {
        // Requests a warrant from the authorization endpoint for the current user and keeps it in
        // the shared warrantId field. The optional callback runs once the request ends, whatever
        // the outcome.
        var form = new WWWForm();
        string nowTs = Tools.GetTimeStamp(true);
        string ip = Tools.GetIP(ADDRESSFAM.IPv4);
        // The user id is the account and the username joined by an underscore, e.g. account 1001
        // and username amy give "1001_amy".
        string userID = Data.loginData.data.account + "_" + Data.loginData.data.username;

        form.AddField("appid", AILayer.SSoundEngine.appKey);
        form.AddField("timestamp", nowTs);
        form.AddField("user_id", userID);
        form.AddField("user_client_ip", ip);
        // The signature covers the same values sent in the form, with keys in sorted order. Any
        // change to a value or to this order gives a different signature.
        form.AddField("request_sign", Tools.UserMd5($"app_secret={AILayer.SSoundEngine.secretKey}&appid={AILayer.SSoundEngine.appKey}&timestamp={nowTs}&user_client_ip={ip}&user_id={userID}"));
        form.AddField("warrant_available", 10800);

        Debug.Log("userID------------------->" + userID);
        WWW postData = new WWW("https://api.cloud.ssapi.cn/auth/authorize", form);
        yield return postData;

        // On a transport error, only the log is written and the earlier warrant stays in place.
        if (postData.error != null)
        {
            Debug.Log(postData.error);
        }
        else
        {
            Debug.Log("-------------------------------------------" + postData.text);
            JsonData jsonObj = JsonMapper.ToObject(postData.text);

            // This endpoint reports success with code 0, unlike the 200 used elsewhere in this
            // class.
            if (int.Parse(jsonObj["code"].ToString()) == 0)
            {
                Chivox.warrantId = jsonObj["data"]["warrant_id"].ToString();
            }
            else
            {
                // A rejected request clears the warrant to an empty string.
                Chivox.warrantId = "";
            }
        }
        action?.Invoke();
    }

    /// <summary>
    /// 保存设备标识符
    /// </summary>
    public static IEnumerator SaveDevice_id()
    {
        // Registers this device's identifier for the account and keeps the returned record id in
        // Data.LoginID, which Logout later sends back.
        WWWForm form = new WWWForm();
        string nowTs = Tools.GetTimeStamp(true);
        string account = Data.loginData.data.account;

        form.AddField("account", account);
        form.AddField("nowTs", nowTs);
        form.AddField("uuid", AILayer.AiEngineManager.Instance.GetDevice_id());

        WWW postData = new WWW(Constants.SaveDevice_idUrl, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);

            // "-1" marks a failed registration. It is not null, so Logout will still post it.
            Data.LoginID = "-1";
        }
        else
        {
            Debug.Log(postData.text);
            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode == 200)
            {
                // The returned id is kept as text and becomes the id field of the logout form.
                Data.LoginID = jsonObj["data"]["id"].ToString();
                Debug.Log($"设备标识符上传成功:{Data.LoginID}");
            }
            else
            {
                Data.LoginID = "-1";
                LogManager.WebLog(postData.url, form, errCode.ToString());
            }
        }
    }

    /// <summary>
    /// 退出登陆
    /// </summary>
    public static IEnumerator Logout(Action action = null)
    {
        // When registration was never attempted, there is nothing to close on the server, so the
        // callback runs at once.
        if (Data.LoginID == null)
        {
            action?.Invoke();
            yield break;
        }

        WWWForm form = new WWWForm();
        string nowTs = Tools.GetTimeStamp(true);

        form.AddField("id", Data.LoginID);
        form.AddField("nowTs", nowTs);

        WWW postData = new WWW(Constants.LogoutUrl, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
        }
        else
        {
            Debug.Log(postData.text);
            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode == 200)
            {
                Debug.Log("退出成功");
            }
            else
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
            }
        }
        // Runs after any outcome, so callers can carry on leaving even when the server call fails.
        action?.Invoke();
    }

    /// <summary>
    /// 判断账号是否为特殊测试账号
    /// </summary>
    public static IEnumerator GetSpecialAccount(string CardType, string account, Action<bool> CallBake)
    {
        // Downloads a shared JSON file and checks whether the account appears in its test_account
        // list for the given card type.
        WWW wwwAsset = new WWW("https://media.learning-assets.example/media/aIlayer/SpecialAccount.json");
        yield return wwwAsset;

        bool isAccount = false;
        if (wwwAsset.error != null)
        {
            LogManager.WebLog(wwwAsset.url, null, wwwAsset.error);
            Debug.Log(wwwAsset.error);
        }
        else
        {
            JsonData jsonObj = JsonMapper.ToObject(wwwAsset.text);
            // A missing card type, or a value that is not a string array, throws here and is
            // treated as not special.
            try
            {
                Debug.Log("-----------------" + jsonObj["test_account"][CardType].ToJson());
                List<string> accountList = JsonConvert.DeserializeObject<List<string>>(jsonObj["test_account"][CardType].ToJson());
                Debug.Log("accountList.count: " + accountList.Count);
                isAccount = accountList.Contains(account);
            }
            catch (Exception e)
            {
                Debug.Log("<color=red>json字符串转换list失败</color>: " + e.Message);
                isAccount = false;
            }
        }

        // The callback always gets a bool; any download or lookup error gives false.
        CallBake?.Invoke(isAccount);
    }

    /// <summary>
    /// 获取答题记录
    /// </summary>
    /// <param name="CallBake"></param>
    /// <returns></returns>
    public static IEnumerator GetMistakes(Action<bool> CallBake)
    {
        // Loads the account's answer records into Data.mistakesDataList. The callback gets true
        // only when the server returns 200.
        WWWForm form = new WWWForm();
        string nowTs = Tools.GetTimeStamp(true);
        string account = Data.loginData.data.account;

        form.AddField("account", account);

        WWW postData = new WWW(Constants.GetMistakesURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            // These callbacks are invoked directly, so the caller must pass one.
            CallBake(false);
        }
        else
        {
            Debug.Log(postData.text);

            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode == 200)
            {
                // After LitJson has checked the code, the whole body is parsed again with
                // JsonUtility and only its data part is kept.
                Data.mistakesDataList = JsonUtility.FromJson<WebMistakesData>(postData.text).data;
                if (Data.mistakesDataList.result == null)
                {//避免取值时Data.mistakesDataList.result报空
                    Data.mistakesDataList.result = new List<MistakesData>();
                }
                // The callback runs only after the list is stored, so it can read
                // Data.mistakesDataList at once.
                CallBake(true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
                CallBake(false);
            }
        }
    }

    /// <summary>
    /// 记录答题记录
    /// </summary>
    /// <param name="elementData"></param>
    public static IEnumerator SaveMistakes(ElementData elementData)
    {
        // Uploads one answered item: course, unit, item index, item type, the score for the
        // current game mode and, for non-Normal items, each part score.
        WWWForm form = new WWWForm();
        string nowTs = Tools.GetTimeStamp(true);
        string account = Data.loginData.data.account;

        form.AddField("account", account);
        // courseID is the course id, the chosen version and that version's chosen grade joined by
        // underscores, e.g. "12_3_5".
        form.AddField("courseID", Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
        form.AddField("unitID", Data.currentUnit);
        form.AddField("titleID", elementData.index);
        // The item type and, below, the game mode are sent as their numeric enum values.
        form.AddField("type", (int)elementData.type);

        form.AddField("mold", (int)Director.gameType);

        List<float> listFloat = new List<float>();//分数集合
        // The game mode picks which stored score is sent. An unlisted mode sends no score field
        // but still takes the total part scores for non-Normal items.
        switch (Director.gameType)
        {
            case GameType.Reading:
                form.AddField("score", elementData.readingScore.ToString());
                if (elementData.type != ElementType.Normal)
                {
                    listFloat = elementData.listReadingScore;
                }
                break;

            case GameType.Listening:
                form.AddField("score", elementData.listeningScore.ToString());

                if (elementData.type != ElementType.Normal)
                {
                    listFloat = elementData.listListeningScore;
                }
                break;

            case GameType.Speaking:
                form.AddField("score", elementData.speakingScore.ToString());
                if (elementData.type != ElementType.Normal)
                {
                    listFloat = elementData.listSpeakingScore;
                }
                break;

            case GameType.Total:
                form.AddField("score", elementData.totalScore.ToString());
                if (elementData.type != ElementType.Normal)
                {
                    listFloat = elementData.listTotalScore;
                }
                break;

            default:
                if (elementData.type != ElementType.Normal)
                {
                    listFloat = elementData.listTotalScore;
                }
                break;
        }


        form.AddField("prcTs", nowTs);
        // gameID is always sent empty.
        form.AddField("gameID", "");

        string scoreItem0 = "";
        // For Normal items scoreItem stays empty. Otherwise the parts are joined by underscores
        // with none at the end, e.g. 80, 95 and 70 give "80_95_70".
        if (elementData.type != ElementType.Normal)
        {
            //列表转成字符串
            for (int i = 0; i < listFloat.Count; i++)
            {
                if (i != listFloat.Count - 1)
                {
                    scoreItem0 = scoreItem0 + listFloat[i] + "_";
                }
                else
                {
                    scoreItem0 = scoreItem0 + listFloat[i];
                }
            }
        }

        form.AddField("scoreItem", scoreItem0);

        WWW postData = new WWW(Constants.SaveMistakesURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
        }
        else
        {
            Debug.Log(postData.text);

            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode != 200)
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
            }
        }
    }

    /// <summary>
    /// 删除答题记录
    /// </summary>
    /// <param name="serialNumber"></param>
    public static IEnumerator DelMistakes(int serialNumber)
    {
        // Deletes the answer record with the given serialNumber for the current account. Failures
        // are only logged and nothing is reported back.
        WWWForm form = new WWWForm();
        string nowTs = Tools.GetTimeStamp(true);
        string account = Data.loginData.data.account;

        form.AddField("account", account);
        form.AddField("serialNumber", serialNumber);

        WWW postData = new WWW(Constants.DelMistakesURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
        }
        else
        {
            Debug.Log(postData.text);

            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode != 200)
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
            }
        }
    }

    /// <summary>
    /// 获取游戏分数与时间
    /// </summary>
    public static IEnumerator GetGameScoreTime(Action<bool> CallBake)
    {
        // Loads the account's game scores and times into Data.gameScoreData. The callback gets
        // true only on code 200.
        WWWForm form = new WWWForm();
        string nowTs = Tools.GetTimeStamp(true);
        string account = Data.loginData.data.account;

        form.AddField("account", account);
        WWW postData = new WWW(Constants.GetGameScoreURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            CallBake(false);
        }
        else
        {
            Debug.Log(postData.text);
            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode == 200)
            {
                // Only the data part of the re-parsed body is stored.
                Data.gameScoreData = JsonUtility.FromJson<GameScoreDataWeb>(postData.text).data;
                CallBake(true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
                CallBake(false);
            }
        }
    }

    /// <summary>
    /// 更新游戏分数与时间
    /// </summary>
    public static IEnumerator SaveGameScoreTime(GameScoreDataStruct gameScoreData, Action CallBake = null)
    {
        // Sends one game's score, level and time spent. The optional callback runs after the
        // request whatever the outcome.
        WWWForm form = new WWWForm();
        string nowTs = Tools.GetTimeStamp(true);
        string account = Data.loginData.data.account;

        form.AddField("account", account);
        form.AddField("gameName", gameScoreData.gameName);
        form.AddField("gameScore", gameScoreData.gameScore.ToString());
        // The level is sent as given, while the score and the time are converted to text first.
        form.AddField("gameLevel", gameScoreData.gameLevel);
        form.AddField("spendTime", gameScoreData.spendTime.ToString());
        form.AddField("timestamp", nowTs);
        WWW postData = new WWW(Constants.SaveGameScoreURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);

        }
        else
        {
            Debug.Log(postData.text);
            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode != 200)
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
            }
        }
        CallBake?.Invoke();
    }

    /// <summary>
    /// 获取游戏计划
    /// </summary>
    public static IEnumerator GetGamePlan(Action<bool> CallBake)
    {
        // Loads saved game progress into Data.gamePlanDataList.
        WWWForm form = new WWWForm();
        string nowTs = Tools.GetTimeStamp(true);
        string account = Data.loginData.data.account;

        form.AddField("account", account);
        WWW postData = new WWW(Constants.GetGamePlanURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            // The list is reset to empty on every failure, so a failed load leaves no stale
            // entries behind.
            Data.gamePlanDataList = new List<GamePlanData>();
            CallBake(false);
        }
        else
        {
            Debug.Log(postData.text);
            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode == 200)
            {
                // The entries sit under data.res in the reply, not directly under data.
                Data.gamePlanDataList = JsonUtility.FromJson<GamePlanDataWeb>(postData.text).data.res;
                CallBake(true);
            }
            else
            {
                Data.gamePlanDataList = new List<GamePlanData>();
                LogManager.WebLog(postData.url, form, errCode.ToString());
                CallBake(false);
            }
        }
    }

    /// <summary>
    /// 更新游戏计划
    /// </summary>
    public static IEnumerator SaveGamePlan(ElementData elementData, string gameName, float gameTime, Action<bool> CallBake)
    {
        // Saves how far the player got through the current item's paragraphs in the named game.
        // The callback reports whether the server accepted it.
        WWWForm form = new WWWForm();
        string nowTs = Tools.GetTimeStamp(true);
        string account = Data.loginData.data.account;

        form.AddField("account", account);
        form.AddField("studyDate", nowTs);
        form.AddField("courseID", Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
        form.AddField("unitID", Data.currentUnit);
        form.AddField("titleID", elementData.index);
        form.AddField("gameName", gameName);
        form.AddField("Idx", Director.paragraphIdx);
        // Progress is paragraphIdx divided by the number of reading scores, times 100, e.g.
        // paragraph 3 of 12 sends "25". The division is in float, so an empty score list gives
        // Infinity or NaN instead of throwing.
        form.AddField("rate", ((float)Director.paragraphIdx / (float)elementData.listReadingScore.Count * 100).ToString());
        // Unlike SaveMistakes, this sends the item type by its enum name, not its number.
        form.AddField("type", elementData.type.ToString());
        // The field named timestamp carries the gameTime argument, while studyDate carries the
        // current timestamp.
        form.AddField("timestamp", gameTime.ToString());
        // Part scores are encoded by Tools.InitScoreList for the current game mode.
        form.AddField("scoreList", Tools.InitScoreList(elementData, Director.gameType));

        WWW postData = new WWW(Constants.SaveGamePlanURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            CallBake(false);
        }
        else
        {
            Debug.Log(postData.text);
            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode == 200)
            {
                CallBake(true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
                CallBake(false);
            }
        }
    }

    /// <summary>
    /// 删除游戏计划
    /// </summary>
    public static IEnumerator DelGamePlan(string titleID, string gameName)
    {
        // Removes saved progress for one item and game. Failures are only logged.
        WWWForm form = new WWWForm();
        string nowTs = Tools.GetTimeStamp(true);
        string account = Data.loginData.data.account;

        form.AddField("account", account);
        form.AddField("titleID", titleID);
        form.AddField("gameName", gameName);

        WWW postData = new WWW(Constants.DelGamePlanURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
        }
        else
        {
            Debug.Log(postData.text);

            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode != 200)
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
            }
        }
    }

    /// <summary>
    /// 获取游戏级别
    /// </summary>
    public static IEnumerator GetLevel(Action<bool> CallBake)
    {
        // Reads the account's stored game level into Data.gameLevel.
        WWWForm form = new WWWForm();
        string nowTs = Tools.GetTimeStamp(true);
        string account = Data.loginData.data.account;

        form.AddField("account", account);

        WWW postData = new WWW(Constants.GetLevelURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            CallBake(false);
        }
        else
        {
            Debug.Log(postData.text);
            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode == 200)
            {
                // The level is parsed with int.Parse, so the server must send a whole number.
                Data.gameLevel = int.Parse(jsonObj["data"]["gameLevel"].ToString());
                CallBake(true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
                CallBake(false);
            }
        }
    }

    /// <summary>
    /// 更新游戏级别
    /// </summary>
    public static IEnumerator SaveLevel(int pGameLevel, Action CallBake)
    {
        // Stores a new game level for the account on the server.
        WWWForm form = new WWWForm();
        string nowTs = Tools.GetTimeStamp(true);
        string account = Data.loginData.data.account;

        form.AddField("account", account);
        form.AddField("gameLevel", pGameLevel);

        WWW postData = new WWW(Constants.SaveLevelURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
        }
        else
        {
            Debug.Log(postData.text);

            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode == 200)
            {
                // The local level changes only after the server confirms, and the callback runs
                // only then, so a caller waiting on it gets no signal on failure.
                Data.gameLevel = pGameLevel;
                CallBake?.Invoke();
            }
            else
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
            }
        }
    }

    /// <summary>
    /// 获取语法选择器数据
    /// </summary>
    /// <param name="pTag"></param>
    /// <param name="pGameLevel"></param>
    /// <param name="CallBake"></param>
    /// <returns></returns>
    public static IEnumerator GetGrammarChoiseProblem(string pTag, int pGameLevel, Action<bool> CallBake)
    {
        // Fetches grammar choice questions for one grammar point and grade. No account is sent.
        WWWForm form = new WWWForm();

        form.AddField("gmPointsName", pTag);
        form.AddField("grade", pGameLevel);

        WWW postData = new WWW(Constants.GetGrammarChoiseProblemUrl, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            CallBake(false);
        }
        else
        {
            Debug.Log(postData.text);

            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode == 200)
            {
                Grammar_ChoiseProblemObjWebData jsonData = JsonUtility.FromJson<Grammar_ChoiseProblemObjWebData>(postData.text);
                // The list is rebuilt on success so questions from an earlier point never mix in.
                // On failure the previous list is left as it was.
                ExplainManager.grammar_ChoiseProblemDataList = new List<Grammar_ChoiseProblemObj>();
                foreach (var item in jsonData.data)
                {
                    ExplainManager.grammar_ChoiseProblemDataList.Add(item);
                }
                CallBake(true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
                CallBake(false);
            }
        }
    }

    /// <summary>
    /// 获取模式选择：键盘进入下一句&鼠标进入下一句
    /// </summary>
    public static IEnumerator GetModel()
    {
        // Reads whether the account moves to the next sentence by keyboard into
        // Director.keyboardEnter. On failure the current setting stays.
        WWWForm form = new WWWForm();
        string nowTs = Tools.GetTimeStamp(true);
        string account = Data.loginData.data.account;

        form.AddField("account", account);

        WWW postData = new WWW(Constants.GetModel, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
        }
        else
        {
            Debug.Log(postData.text);
            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode == 200)
            {
                // Any nonzero value turns keyboard advance on; 0 means the default mode.
                if (int.Parse(jsonObj["data"]["keyboardEnter"].ToString()) == 0)
                {//默认
                    Director.keyboardEnter = false;
                }
                else
                {//键盘键入下一句
                    Director.keyboardEnter = true;
                }
            }
            else
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
            }
        }
    }

    /// <summary>
    /// 保存模式选择：键盘进入下一句&鼠标进入下一句
    /// </summary>
    public static IEnumerator SetModel()
    {
        // Saves Director.keyboardEnter as 1 or 0. mouseEnter is always sent as 1.
        WWWForm form = new WWWForm();
        string nowTs = Tools.GetTimeStamp(true);
        string account = Data.loginData.data.account;

        int keyboardEnter;
        if (Director.keyboardEnter)
        {
            keyboardEnter = 1;
        }
        else
        {
            keyboardEnter = 0;
        }

        form.AddField("account", account);
        form.AddField("keyboardEnter", keyboardEnter);
        form.AddField("mouseEnter", 1);

        WWW postData = new WWW(Constants.SetModel, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
        }
        else
        {
            Debug.Log(postData.text);

            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode == 200)
            {
                Debug.Log("键鼠保存成功");
            }
            else
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
            }
        }
    }

    /// <summary>
    /// 获取测试列表
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetExaminationList(Action<bool> action)
    {
        // Loads the account's private and public paper groups into ExaminationManager.Get.
        WWWForm form = new WWWForm();
        string account = Data.loginData.data.account;

        form.AddField("account", account);

        WWW postData = new WWW(Constants.GetExaminationListURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action(false);
        }
        else
        {
            Debug.Log(postData.text);

            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode == 200)
            {
                ExaminationWebListData jsonData = JsonUtility.FromJson<ExaminationWebListData>(postData.text);
                ExaminationManager.Get.examinationList = jsonData.data.privateGroups;
                // GetExaminationGroupList(id) also replaces this public list, so the data from
                // whichever call finishes last stays.
                ExaminationManager.Get.examinationPublicList = jsonData.data.publicGroups;
                action(true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
                action(false);
            }
        }
    }

    /// <summary>
    /// 根据组名称自定义排序得到的全部试卷列表
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetExaminationGroupList(Action<bool> action)
    {
        // Loads the list of paper groups into examinatioGroupDataList.
        WWWForm form = new WWWForm();
        string account = Data.loginData.data.account;

        form.AddField("account", account);

        WWW postData = new WWW(Constants.GetPublicExaminationGroupURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);

            action(false);
        }
        else
        {
            Debug.Log(postData.text);

            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode == 200)
            {
                ListData<ExaminatioGroupData> jsonData = JsonUtility.FromJson<ListData<ExaminatioGroupData>>(postData.text);
                ExaminationManager.Get.examinatioGroupDataList = jsonData.data;

                action(true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());

                action(false);
            }
        }
    }

    /// <summary>
    /// 根据组id获取试卷列表
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetExaminationGroupList(int id, Action<bool> action)
    {
        // Loads the papers of one group into examinationPublicList, replacing what was there.
        WWWForm form = new WWWForm();
        string account = Data.loginData.data.account;

        form.AddField("account", account);
        form.AddField("id", id);

        WWW postData = new WWW(Constants.GetPublicExaminationListURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);

            action(false);
        }
        else
        {
            Debug.Log(postData.text);

            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode == 200)
            {
                ListData<ExaminationPaperData> jsonData = JsonUtility.FromJson<ListData<ExaminationPaperData>>(postData.text);
                ExaminationManager.Get.examinationPublicList = jsonData.data;

                action(true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());

                action(false);
            }
        }
    }

    /// <summary>
    /// 开始测试
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetExaminationData(string pPaperID, Action<string, bool> action = null)
    {
        // Fetches one paper and passes it on as pretty-printed JSON text with true, or as an error
        // text with false.
        WWWForm form = new WWWForm();
        form.AddField("paperID", pPaperID);

        // Director.isSubject switches both the endpoint and the success code checked below.
        string url = Director.isSubject ? Constants.GetExercisesHomeworkExamUrl : Constants.GetExaminationDataURL;
        WWW postData = new WWW(url, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            // A transport failure passes a fixed user-facing message. A server rejection passes
            // the numeric code as text instead.
            action("网络错误", false);
        }
        else
        {
            Debug.Log(postData.text);

            // The code is read from the typed wrapper here, so the reply must parse as
            // ExaminationWebData.
            ExaminationWebData jsonData = JsonUtility.FromJson<ExaminationWebData>(postData.text);
            int errCode = int.Parse(jsonData.code);

            if (errCode == (Director.isSubject ? 1 : 200))
            {
                // Only the data part is serialized again, so the caller gets the paper without the
                // code wrapper.
                action(JsonUtility.ToJson(jsonData.data, true), true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
                action(errCode.ToString(), false);
            }
        }

    }

    /// <summary>
    /// 获取测试排行榜数据
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetExaminationScoreList(Action<bool> action)
    {
        // Loads the leaderboard records into examinationRecordDataList.
        WWWForm form = new WWWForm();
        string account = Data.loginData.data.account;

        form.AddField("account", account);

        WWW postData = new WWW(Constants.GetExaminationScoreListURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action(false);
        }
        else
        {
            Debug.Log(postData.text);

            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode == 200)
            {
                ExaminationWebRecordData jsonData = JsonUtility.FromJson<ExaminationWebRecordData>(postData.text);

                ExaminationManager.Get.examinationRecordDataList = jsonData.data;//传全局

                action(true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
                action(false);
            }
        }
    }

    /// <summary>
    /// 保存测试记录
    /// </summary>
    /// <param name="pExaminationScoreData"></param>
    /// <param name="action"></param>
    /// <param name="errAction"></param>
    /// <returns></returns>
    public static IEnumerator SaveExaminationScore(ExaminationScoreData pExaminationScoreData, Action action = null, Action errAction = null)
    {
        // Uploads a finished test's score, time and per-question details, then runs action on
        // success or errAction on any failure.
        WWWForm form = new WWWForm();
        string account = Data.loginData.data.account;

        form.AddField("account", account);
        // The did field carries the real value only during an examination; otherwise -1 is sent.
        if (Director.inExamination)
        {
            form.AddField("did", pExaminationScoreData.did);
        }
        else
        {
            form.AddField("did", -1);
        }
        form.AddField("pid", pExaminationScoreData.pid);
        form.AddField("score", pExaminationScoreData.score.ToString());
        form.AddField("spendTime", pExaminationScoreData.spendTime);

        if (!Director.isSubject)
        {
            // A negative task id is sent as an empty string. id and uniqueID are sent only outside
            // subject mode.
            if (Data.taskScoreObj.id < 0)
            {
                form.AddField("id", "");
            }
            else
            {
                form.AddField("id", Data.taskScoreObj.id.ToString());
            }
            form.AddField("uniqueID", Data.taskScoreObj.uniqueID);
        }

        // The details object is serialized pretty-printed with JsonUtility and sent as one text
        // field.
        string pDetails = JsonUtility.ToJson(pExaminationScoreData.details, true);
        form.AddField("details", pDetails);

        if (ExaminationManager.Get.isWriting)
        {
            form.AddField("writing", 1);
        }
        else
        {
            form.AddField("writing", 0);
        }

        // mold is added only when redoing mistakes; otherwise the field is left out.
        if (Director.inExaminationMistakes)
        {
            form.AddField("mold", "wrong");
        }

        Debug.Log("成绩上传：" + pDetails + "---");
        string url = Director.isSubject ? Constants.SaveExercisesHomeworkExamUrl : Constants.SaveExaminationScoreURL;
        Debug.Log(url);
        WWW postData = new WWW(url, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            // Both callbacks are optional and are checked for null before they run.
            if (errAction != null)
            {
                errAction();

            }
        }
        else
        {
            Debug.Log(postData.text);

            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            // Subject uploads succeed on code 1, the others on 200.
            if (errCode == (Director.isSubject ? 1 : 200))
            {
                Debug.Log("成绩保存成功");
                if (action != null)
                {
                    action();
                }
            }
            else
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
                if (errAction != null)
                {
                    errAction();
                }
            }
        }
    }

    /// <summary>
    /// 获取某次测试的详细分数
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetExaminationScoreData(string recordID, Action<string, bool> action = null)
    {
        // Fetches the scores of one past test and hands them to the callback as JSON text of an
        // ExaminationData whose tp holds the reply's data.
        WWWForm form = new WWWForm();
        string account = Data.loginData.data.account;

        form.AddField("account", account);
        // Subject endpoints take the record as id, the others as recordID.
        if (Director.isSubject)
        {
            form.AddField("id", recordID);
        }
        else
        {
            form.AddField("recordID", recordID);
        }

        string url = Director.isSubject ? Constants.GetExercisesHomeworkPaperExamUrl : Constants.GetExaminationScoreURL;
        WWW postData = new WWW(url, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action("网络错误", false);
        }
        else
        {
            Debug.Log(postData.text);

            ExaminationWebScoreData jsonData = JsonUtility.FromJson<ExaminationWebScoreData>(postData.text);
            int errCode = int.Parse(jsonData.code);

            if (errCode == (Director.isSubject ? 1 : 200))
            {
                ExaminationData tpTestData = new ExaminationData();
                tpTestData.tp = jsonData.data;

                action(JsonUtility.ToJson(tpTestData, true), true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
                action(errCode.ToString(), false);
            }
        }
    }

    /// <summary>
    /// 获取测试成绩面板的数据
    /// </summary>
    public static IEnumerator GetExaminationScorePanelList(Action<List<ExaminationScorePanelData>, bool> action)
    {
        // Fetches the rows for the test score panel and hands the list to the callback.
        WWWForm form = new WWWForm();
        string account = Data.loginData.data.account;

        form.AddField("account", account);

        WWW postData = new WWW(Constants.GetExaminationScorePanelListURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            // On any failure the callback gets null and false.
            action(null, false);
        }
        else
        {
            Debug.Log(postData.text);

            JsonData jsonObj = JsonMapper.ToObject(postData.text);
            int errCode = int.Parse(jsonObj["code"].ToString());

            if (errCode == 200)
            {
                ExaminationScorePanelWebData jsonData = JsonUtility.FromJson<ExaminationScorePanelWebData>(postData.text);

                // An empty list is reported like a failure, as null with false, so callers only
                // ever receive a list that has entries.
                if (jsonData.data.Count > 0)
                {
                    action(jsonData.data, true);
                }
                else
                {
                    action(null, false);
                }
            }
            else
            {
                LogManager.WebLog(postData.url, form, errCode.ToString());
                action(null, false);
            }
        }
    }
}
