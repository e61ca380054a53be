/*
 * Holds the shared, static territory state for a two-team area-capture match: the area definitions
 * loaded from a JSON resource, the pools of starting area ids for each team, and the list of area
 * ids each team owns. Init must run first, because it loads Data_Area and creates Area_B and
 * Area_R. Starting areas are drawn with GetInitArea, and ownership changes go through AddArea,
 * RemoveArea and LootWin. The lists convert to pipe-separated strings and back, their counts serve
 * as team scores, and IsOver reports when either side holds nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class TWData
{
    /// <summary>
    /// Pools of starting area ids for each team. GetInitArea removes from them, so an id is handed
    /// out at most once until Init refills them.
    /// </summary>
    private static List<int> BlueArea = new List<int>() { 38, 44, 2, 23, 0, 35 };
    private static List<int> RedArea = new List<int>() { 5, 47, 3, 18, 11, 48 };
    /// <summary>
    /// The local player's attributes, assigned by TWGame during its data setup. IsTeam compares
    /// against its team.
    /// </summary>
    public static TWAtt SelfAtt;

    /// <summary>
    /// Area definitions parsed from the TradeWarData resource. Getdata searches this list by id.
    /// </summary>
    private static List<TWData_data> Data_Area;

    /// <summary>
    /// Area ids currently owned by blue and by red. Their counts are the team scores, and both stay
    /// null until Init runs.
    /// </summary>
    private static List<int> Area_B;
    private static List<int> Area_R;

    public static void Init()
    {
        TextAsset text = Resources.Load("TradeWarData") as TextAsset;
        // The JSON is parsed as a TWData_Obj and its data list taken, because JsonUtility parses
        // an object at the root, not a bare array.
        Data_Area = JsonUtility.FromJson<TWData_Obj>(text.ToString()).data;
        Area_B = new List<int>();
        Area_R = new List<int>();
        // The pools are rebuilt here so a new match starts with full pools, since static fields
        // keep their values between matches.
        BlueArea = new List<int>() { 38, 44, 2, 23, 0, 35 };
        RedArea = new List<int>() { 5, 47, 3, 18, 11, 48 };
    }
    /// <summary>
    /// Picks a random index in the team's pool, returns that id and removes it from the pool. The
    /// int overload of Random.Range excludes its upper bound, so the index stays below Count. Any
    /// team other than red or blue gets 0.
    /// </summary>
    public static int GetInitArea(TeamType type)
    {
        int a = 0;
        int id = 0;
        switch (type)
        {
            case TeamType.red:
                a = Random.Range(0, RedArea.Count);
                id = RedArea[a];
                RedArea.RemoveAt(a);
                return id;
            case TeamType.blue:
                a = Random.Range(0, BlueArea.Count);
                id = BlueArea[a];
                BlueArea.RemoveAt(a);
                return id;
        }
        return id;
    }
    /// <summary>
    /// Joins blue's owned ids with '|', so [3, 7, 12] becomes "3|7|12". Returns null before Init
    /// and an empty string when blue owns nothing. RHaveArea does the same for red.
    /// </summary>
    public static string BHaveArea()
    {
        if (Area_B == null)
            return null;
        Debug.Log("B表长度：" + Area_B.Count);
        if (Area_B.Count == 0)
            return "";
        string s = Area_B[0] + "";
        for (int i = 1; i < Area_B.Count; i++)
        {
            s = s + "|" + Area_B[i];
        }
        return s;
    }
    public static string RHaveArea()
    {
        if (Area_R == null)
            return null;
        Debug.Log("R表长度：" + Area_R.Count);
        if (Area_R.Count == 0)
            return "";
        string s = Area_R[0] + "";
        for (int i = 1; i < Area_R.Count; i++)
        {
            s = s + "|" + Area_R[i];
        }
        return s;
    }
    /// <summary>
    /// Reverses GetStr by splitting on '|' and parsing each piece, so "3|7" gives [3, 7]. Null or
    /// empty input returns null rather than an empty list, and a non-numeric piece makes int.Parse
    /// throw.
    /// </summary>
    public static List<int> GetList(string str)
    {
        if (str == null || str == "")
            return null;
        Debug.Log(str);
        string[] s = str.Split('|');
        List<int> idList = new List<int>();
        for (int i = 0; i < s.Length; i++)
        {
            idList.Add(int.Parse(s[i]));
        }
        return idList;
    }
    /// <summary>
    /// Same pipe format as BHaveArea. An empty list gives an empty string.
    /// </summary>
    public static string GetStr(List<int> list)
    {
        if (list.Count == 0)
            return "";
        string s = list[0] + "";
        for (int i = 1; i < list.Count; i++)
        {
            s = s + "|" + list[i];
        }
        return s;
    }
    /// <summary>
    /// Adds the id only if the team does not already own it, so the lists never hold duplicates. An
    /// id of -1 is ignored, and any team type other than red or blue only logs a message.
    /// </summary>
    public static void AddArea(int id, TeamType type)
    {
        if (id != -1)
        {
            switch (type)
            {
                case TeamType.red:
                    if (!Area_R.Contains(id))
                        Area_R.Add(id);
                    return;
                case TeamType.blue:
                    if (!Area_B.Contains(id))
                        Area_B.Add(id);
                    return;
            }
            Debug.Log("添加地盘错误！");
        }
    }
    /// <summary>
    /// Removes the id from the named team's list. Any other team type, such as netural, removes it
    /// from both lists.
    /// </summary>
    public static void RemoveArea(int id, TeamType type)
    {
        switch (type)
        {
            case TeamType.red:
                if (Area_R.Contains(id))
                    Area_R.Remove(id);
                break;
            case TeamType.blue:
                if (Area_B.Contains(id))
                    Area_B.Remove(id);
                break;
            default:
                if (Area_B.Contains(id))
                    Area_B.Remove(id);
                if (Area_R.Contains(id))
                    Area_R.Remove(id);
                break;
        }
    }
    /// <summary>
    /// The id is added to the winner first and then removed from the opposing team, so after a red
    /// win it sits only in Area_R.
    /// </summary>
    public static void LootWin(int id, TeamType type)
    {
        AddArea(id, type);
        switch (type)
        {
            case TeamType.red:
                RemoveArea(id, TeamType.blue);
                break;
            case TeamType.blue:
                RemoveArea(id, TeamType.red);
                break;
            default:
                Debug.Log("抢地盘发生错误！");
                break;
        }
    }
    /// <summary>
    /// The match ends once either team owns no areas. For example, Area_B = [1] and Area_R = []
    /// returns true.
    /// </summary>
    public static bool IsOver()
    {
        if (Area_B.Count == 0 || Area_R.Count == 0)
        {
            return true;
        }
        else
            return false;
    }
    public static bool IsTeam(TeamType team)
    {
        if (team == SelfAtt.team)
            return true;
        else
            return false;
    }
    public static int GetBScore
    {
        get { return Area_B.Count; }
    }
    public static int GetRScore
    {
        get { return Area_R.Count; }
    }
    /// <summary>
    /// These return the live lists, so a caller that modifies them changes ownership directly.
    /// </summary>
    public static List<int> GetBArea
    {
        get { return Area_B; }
    }
    public static List<int> GetRArea
    {
        get { return Area_R; }
    }
    /// <summary>
    /// Returns the first entry with a matching id. When none matches, it logs and returns null.
    /// </summary>
    public static TWData_data Getdata(int id)
    {
        TWData_data data = Data_Area.Where(obj => obj.id == id).FirstOrDefault();
        if (data == null)
        { Debug.Log("id不存在：" + id); }
        return data;
    }
    public static List<TWData_data> GetDatas
    {
        get { return Data_Area; }
    }
    /// <summary>
    /// Loads the sprite at the Resources path Flag/&lt;id&gt;. A missing asset is logged and null
    /// is returned.
    /// </summary>
    public static Sprite GetFlage(int id)
    {
        Sprite a = Resources.Load<Sprite>("Flag/" + id);
        if (a == null)
        {
            Debug.Log("没有图片：" + id);
        }
        return a;
    }
}
/// <summary>
/// Matches the JSON root object, whose data field holds the list of areas.
/// </summary>
[System.Serializable]
public class TWData_Obj
{
    public List<TWData_data> data;
}
[System.Serializable]
public class TWData_data
{
    public int id;
    public string name;
    public string Cname;
    public List<int> Round;
}
