using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// 游戏会话记录数据
/// </summary>
[System.Serializable]
public class SessionBankData
{
    /// <summary>
    /// Session数据库列表
    /// </summary>
    public List<SessionData> sessionData;
    /// <summary>
    /// 查找相应的Session Data
    /// </summary>
    /// <param name="pCode"></param>
    /// <returns></returns>
    public SessionData FindSessionData(string pCode)
    {
        // The lookup key is begintime, so begintime must be unique across sessions; otherwise
        // SingleOrDefault throws.
        return sessionData.Where(obj => obj.begintime == pCode).SingleOrDefault();
    }
    
}

/// <summary>
/// 任务类型数据
/// </summary>
[System.Serializable]
public class SessionData
{
    /// <summary>
    /// 用户账户
    /// </summary>
    public string account;
    /// <summary>
    /// 开始时间
    /// </summary>
    public string begintime;
    /// <summary>
    /// 结束时间
    /// </summary>
    public string endTime;
    /// <summary>
    /// 小游戏数据列表
    /// </summary>
    public GamesData games;
    /// <summary>
    /// 单元类型数据
    /// </summary>
    public UnitsData units;
    /// <summary>
    /// 跑步类型数据
    /// </summary>
    public List<RunTaskData> runList = new List<RunTaskData>();
    /// <summary>
    /// 游戏数据时间存储
    /// </summary>
    [System.Serializable]
    public class GamesData
    {
        /// <summary>
        /// The wrapper exists so the JSON nests as games.games.
        /// </summary>
        public List<GameData> games;
    }
    /// <summary>
    /// 游戏数据类
    /// </summary>
    [System.Serializable]
    public class GameData
    {
        /// <summary>
        /// 时间
        /// </summary>
        public string begintime;
        /// <summary>
        /// 用时
        /// </summary>
        public float time;
        /// <summary>
        /// 游戏名称
        /// </summary>
        public string gamename;
    }
    /// <summary>
    /// 单元数据存储
    /// </summary>
    [System.Serializable]
    public class UnitsData
    {
        /// <summary>
        /// 单元数据列表
        /// </summary>
        public List<UnitData> units;
    }
    /// <summary>
    /// 单元数据
    /// </summary>
    [System.Serializable]
    public class UnitData
    {
        /// <summary>
        /// 单元Id
        /// </summary>
        public string unitid;
        /// <summary>
        /// 记录游戏数据
        /// </summary>
        public List<RecordGame> recordGame;
        /// <summary>
        /// 记录游戏数据
        /// </summary>
        [System.Serializable]
        public class RecordGame
        {
            /// <summary>
            /// 游戏Id
            /// </summary>
            public string gameid;
            /// <summary>
            /// 游戏最高分
            /// </summary>
            public float highscore;
            /// <summary>
            /// 游戏的得分
            /// </summary>
            public List<float> recordScoreList;
        }
    }
}
