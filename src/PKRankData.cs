/*
 * Posts personal and team scores to the server and fetches rankings and play records, caching the
 * replies in static fields that later getters read. Each request method is a coroutine, so a
 * caller must run it with StartCoroutine and wait for the callback before reading the cache. A
 * reply counts as successful only when there is no transport error and its code field parses to
 * 200.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class PKRankData : MonoBehaviour
{
    #region 本地数据

    /// <summary>
    /// The cache is static, so it is shared by every instance and outlives scene loads; the two
    /// ranking fields stay null until GetRank succeeds for that type.
    /// </summary>
    static PKSelfRankAllData Rank_Self;
    static PKTeamRankAllData Rank_Team;
    /// <summary>
    /// Holds play records grouped by gameID, rebuilt whole by GetAllRank.
    /// </summary>
    static Dictionary<string, List<PKSelfAllRankData>> Record_All = new Dictionary<string, List<PKSelfAllRankData>>();

    #endregion
    /// <summary>
    /// 上传个人成绩
    /// </summary>
    /// <param name="gameID">课题ID</param>
    /// <param name="score">成绩</param>
    /// <param name="startTime">开始时间</param>
    /// <param name="timeSpent">消耗时间</param>
    /// <param name="results">正确题量</param>
    /// <param name="reports">报告</param>
    /// <param name="textbook">教材</param>
    /// <returns>ienumerator</returns>
    public static IEnumerator SaveSelfRank(string gameID, int score, int startTime, int timeSpent, int results, PKSelfReportData reports, string textbook = "1", Action<bool> action = null)
    {
        // Account, nickname and avatar come from the login data, so a login must have filled it
        // before this runs.
        WWWForm data = new WWWForm();
        data.AddField("account", Data.loginData.data.account);
        data.AddField("nickname", Data.loginData.data.username);
        data.AddField("avatar", Data.loginData.data.avatar);
        data.AddField("gameID", gameID);
        data.AddField("textbook", textbook);
        data.AddField("score", score);
        data.AddField("timeSpent", timeSpent);
        data.AddField("startTime", startTime);
        data.AddField("results", results);
        // Reports go as one JSON string field built by JsonUtility from the words and sentences
        // lists.
        data.AddField("reports", JsonUtility.ToJson(reports));
        WWW req = new WWW(Constants.SavePKSelfURL, data);
        yield return req;
        if (req.error == null)
        {
            JsonData getAllData = JsonMapper.ToObject(req.text);
            // The callback gets true only for code 200 and false for any other code or a transport
            // error; a code that is not an integer throws in int.Parse before any callback.
            if (int.Parse(getAllData["code"].ToString()) == 200)
            {
                Debug.Log("保存成功");
                action?.Invoke(true);
            }
            else
            {
                Debug.Log(getAllData["code"].ToString() + ":" + getAllData["info"].ToString());
                action?.Invoke(false);
            }
        }
        else
        {
            Debug.Log(req.error);
            action?.Invoke(false);
        }
    }
    /// <summary>
    /// 上传团队成绩
    /// </summary>
    /// <param name="gameID">课题ID</param>
    /// <param name="RoomID">房间ID</param>
    /// <param name="member">团队成员账户，昵称，头像ID</param>
    /// <param name="Team_name">团队名称</param>
    /// <param name="score">总分</param>
    /// <param name="startTime">开始时间</param>
    /// <param name="timeSpent">消耗时间</param>
    /// <param name="results">正确题量</param>
    /// <param name="reports">报告</param>
    /// <param name="textbook">教材</param>
    /// <returns></returns>
    public static IEnumerator SaveTeamRank(string gameID, string RoomID, PKTeamSaveData member, string Team_name, int score, int startTime, int timeSpent, int results, PKSelfReportData reports, string textbook = "1", Action<bool> action = null)
    {
        Debug.Log("开始上传成绩！");
        // Unlike the personal upload, this sends the room id, the member list as JSON and the team
        // name, with the score under totalScore and no nickname or avatar.
        WWWForm data = new WWWForm();
        data.AddField("account", Data.loginData.data.account);
        data.AddField("gameID", gameID);
        data.AddField("idRooms", RoomID);
        data.AddField("member", JsonUtility.ToJson(member));
        data.AddField("team_name", Team_name);
        data.AddField("textbook", textbook);
        data.AddField("totalScore", score);
        data.AddField("timeSpent", timeSpent);
        data.AddField("startTime", startTime);
        data.AddField("results", results);
        data.AddField("reports", JsonUtility.ToJson(reports));
        WWW req = new WWW(Constants.SavePKTeamURL, data);
        yield return req;
        if (req.error == null)
        {
            JsonData getAllData = JsonMapper.ToObject(req.text);
            // Same outcome rule as SaveSelfRank: true for code 200, false otherwise.
            if (int.Parse(getAllData["code"].ToString()) == 200)
            {
                Debug.Log("保存成功");
                action?.Invoke(true);
            }
            else
            {
                Debug.Log(getAllData["code"].ToString() + ":" + getAllData["info"].ToString());
                action?.Invoke(false);
            }
        }
        else
        {
            Debug.Log(req.error);
            action?.Invoke(false);
        }
    }
    /// <summary>
    /// 获取排行榜
    /// </summary>
    /// <param name="gameID">课题ID</param>
    /// <param name="type">类型 PKRankType</param>
    /// <returns>IEnumerator</returns>
    public static IEnumerator GetRank(string gameID, PKRankType type, Action action = null)
    {
        Debug.Log("gameID:" + gameID);
        WWWForm data = new WWWForm();
        data.AddField("account", Data.loginData.data.account);
        data.AddField("gameID", gameID);
        WWW req;
        // Any type other than Self or Team still queries the personal ranking URL.
        switch (type)
        {
            case PKRankType.Self:
                req = new WWW(Constants.GetPKSelfURL, data);
                break;
            case PKRankType.Team:
                req = new WWW(Constants.GetPKTeamURL, data);
                break;
            default:
                req = new WWW(Constants.GetPKSelfURL, data);
                break;
        }
        yield return req;
        if (req.error == null)
        {
            JsonData getAllData = JsonMapper.ToObject(req.text);
            if (int.Parse(getAllData["code"].ToString()) == 200)
            {
                Debug.Log("获取成功：" + req.text);
                // Only Self and Team store the result; for any other type the reply is discarded
                // but the callback still runs.
                switch (type)
                {
                    case PKRankType.Self:
                        // The result node is turned back into JSON text with LitJson so
                        // JsonUtility can map it onto the serializable classes by field name.
                        Rank_Self = JsonUtility.FromJson<PKSelfRankAllData>(getAllData["data"]["result"].ToJson());
                        break;
                    case PKRankType.Team:
                        Rank_Team = JsonUtility.FromJson<PKTeamRankAllData>(getAllData["data"]["result"].ToJson());
                        break;
                }
                action?.Invoke();
            }
            else
            {
                // On failure the callback is not invoked and the cached ranking keeps its previous
                // value.
                Debug.Log(getAllData["code"].ToString() + ":" + getAllData["info"].ToString());
                yield break;
            }
        }
        else
        {
            Debug.Log(req.error);
            yield break;
        }
    }
    /// <summary>
    /// 获取所有排行
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetAllRank(Action action = null)
    {
        WWWForm data = new WWWForm();
        data.AddField("account", Data.loginData.data.account);
        WWW req = new WWW(Constants.GetPKSelfAllURL, data);
        yield return req;
        if (req.error == null)
        {
            JsonData getAllData = JsonMapper.ToObject(req.text);
            if (int.Parse(getAllData["code"].ToString()) == 200)
            {
                Debug.Log("获取成功：" + req.text);
                // The data node must hold a record array, matching the field name in PKSelfRecord.
                PKSelfRecord _record = JsonUtility.FromJson<PKSelfRecord>(getAllData["data"].ToJson());
                // Clearing first means the cache reflects only this reply; a failed request leaves
                // the previous records in place and skips the callback.
                Record_All.Clear();
                // Records are grouped by gameID in reply order, e.g. records for A, B, A give A
                // with two entries and B with one.
                foreach (var item in _record.record)
                {
                    if (!Record_All.ContainsKey(item.gameID))
                    {
                        Record_All.Add(item.gameID, new List<PKSelfAllRankData>());
                    }
                    Record_All[item.gameID].Add(item);
                }
                action?.Invoke();
            }
            else
            {
                Debug.Log(getAllData["code"].ToString() + ":" + getAllData["info"].ToString());
            }
        }
        else
        {
            Debug.Log(req.error);
        }
    }

    public static PKSelfRankAllData GetSelfRank()
    {
        return Rank_Self;
    }

    public static PKTeamRankAllData GetTeamRank()
    {
        return Rank_Team;
    }

    /// <summary>
    /// Returns the live dictionary rather than a copy, so caller changes alter the cache and the
    /// next GetAllRank empties it.
    /// </summary>
    public static Dictionary<string, List<PKSelfAllRankData>> GetAllRecord()
    {
        return Record_All;
    }

    public static List<PKSelfAllRankData> GetRecord(string GameId)
    {
        // A null id or one with no records gives null rather than an empty list.
        if (GameId != null && Record_All.ContainsKey(GameId))
        {
            Debug.Log("有记录！");
            return Record_All[GameId];
        }
        else
        {
            Debug.Log("无记录！" + GameId);
        }
        return null;
    }
}
#region 服务器保存数据
/// <summary>
/// 个人排行数据
/// </summary>
[System.Serializable]
public class PKPlayerData
{
    /// <summary>
    /// JsonUtility maps these classes by field name, so each field name must match the server's
    /// JSON key.
    /// </summary>
    public string account;
    public string nickname;
    public string avatar;
    public int score;
}
/// <summary>
/// 团队保存数据
/// </summary>
[System.Serializable]
public class PKTeamSaveData
{
    public List<PKPlayerData> member;
}
#endregion
#region 服务器返回数据
/// <summary>
/// 个人排行所有数据
/// </summary>
[System.Serializable]
public class PKSelfRankAllData
{
    public List<PKPlayerData> ranking;
    public PKSelfRankUserData user;
}
/// <summary>
/// 个人用户数据
/// </summary>
[System.Serializable]
public class PKSelfRankUserData
{
    public string account;
    public string nickname;
    public string avatar;
    public int score;
    public int ix;
}
/// <summary>
/// 团队排行所有数据
/// </summary>
[System.Serializable]
public class PKTeamRankAllData
{
    public List<PKTeamRankData> ranking;
    public PKTeamRankUserData user;
}
/// <summary>
/// 团队排行数据
/// </summary>
[System.Serializable]
public class PKTeamRankData
{
    public int totalScore;
    public List<PKPlayerData> member;
    public string idRooms;
}
/// <summary>
/// 团队用户数据
/// </summary>
[System.Serializable]
public class PKTeamRankUserData
{
    public int totalScore;
    public List<PKPlayerData> member;
    public string idRooms;
    public int ix;
}
/// <summary>
/// 个人排行数据列表
/// </summary>
[System.Serializable]
public class PKSelfAllRankData
{
    public string gameID;
    public int startTime;
    public List<PKPlayerData> member;
    public int ranking;
    /// <summary>
    /// PKSelfGradeBar shows a record with mold 1 as a personal row and any other value as a team
    /// row with one head per member.
    /// </summary>
    public int mold;
    public int score;
}
/// <summary>
/// Matches the data node of the GetAllRank reply, whose record array fills this list.
/// </summary>
[System.Serializable]
public class PKSelfRecord
{
    public List<PKSelfAllRankData> record;
}
/// <summary>
/// 拼读成绩详细信息
/// </summary>
[System.Serializable]
public class PKSelfReportData
{
    /// <summary>
    /// Serialized into the reports form field by both upload methods.
    /// </summary>
    public List<string> words;
    public List<string> sentences;
}

#endregion
