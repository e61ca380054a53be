/*
 * Central game-state hub, reached through a static instance. It holds one MDAtt per player keyed
 * by UserId, a shuffled question queue, avatars and a registry of spawned missiles. It forwards
 * pooling of missiles, explosions and score popups to _pool. DataInit must run first: it builds
 * the question queue and avatar map and registers every player, and GetQue and GetHead use those
 * collections. Scoring ties missile ids to answers through FinalMs. When a missile falls past the
 * bottom, SRemove takes the penalty from the team and spreads it over that team's players.
 */
using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;
using UnityEngine;

public class MDTools : MonoBehaviour
{
    private static MDTools _instance;
    public static MDTools Get { get => _instance; }
    private Dictionary<string,MDAtt> _Att_all = new Dictionary<string,MDAtt>();//玩家数据
    private Queue<string> QueList;//题目
    public MDmsPool _pool;
    public MDBron _Bron;
    private Dictionary<string, MDmissile> _Ms_All = new Dictionary<string, MDmissile>();//导弹预制体
    /// <summary>
    /// Ids stay here for the session; once present, JudeScore refuses further scoring for that
    /// missile.
    /// </summary>
    private List<string> FinalMs = new List<string>();//已回收的导弹
    private Dictionary<string,Texture2D> _head_all;

    #region 参数

    public GameObject Stoper;
    public MDScore ScoreBar;

    public MDScore _score;

    #endregion

    private void Awake()
    {
        _instance = this;
    }
    public void DataInit()
    {
        //题目
        QueList = new Queue<string>();
        List<string> temp = new List<string>();
        // The room's question string is split on '|', so "a|b|c" gives three questions.
        temp.AddRange(PhotonNetwork.CurrentRoom.CustomProperties[Constants.GAME_CONSTANTS].ToString().Split('|'));
        // Draws a random remaining entry each pass and removes it, producing a random order with
        // every question used once.
        while (temp.Count > 0)
        {
            var r = Random.Range(0, temp.Count);
            QueList.Enqueue(temp[r]);
            temp.RemoveAt(r);
        }

        //头像
        _head_all = new Dictionary<string, Texture2D>();
        // Copies the loading screen's avatars so later SetHead calls don't alter the loader's
        // dictionary.
        foreach (KeyValuePair<string, Texture2D> keyValue in MDGameManager.Get.LoadingBar._Icon)
        {
            _head_all.Add(keyValue.Key, keyValue.Value);
        }
        //初始化分数
        for (int i = 0; i < PhotonNetwork.PlayerList.Length; i++)
        {
            SetAtt(PhotonNetwork.PlayerList[i]);
        }

        ScoreBar.ScoreInit();
        _pool.DataInit();
    }
    public string GetQue()
    {
        // Cycles the questions round-robin: the one handed out goes to the back. An empty queue
        // makes Dequeue throw.
        var q = QueList.Dequeue();
        QueList.Enqueue(q);
        return q;
    }
    public void SetAtt(Player player)
    {
        // The record is created only once per UserId, but team and launcher are re-assigned on
        // every call.
        if (!_Att_all.ContainsKey(player.UserId))
        {
            _Att_all.Add(player.UserId, new MDAtt(player));
        }
        SetTeam(_Att_all[player.UserId]);
        _Bron.setBron(_Att_all[player.UserId]);
    }
    public void SetScore(string id)
    {
        var att = GetAtt(id);
        // The points added come from the current level of the player's team.
        att.score += _score.GetLv(att.team);
    }
    private void SetTeam(MDAtt att)
    {
        // Group 0 means Red and any other number means Blue; a non-numeric value makes int.Parse
        // throw.
        if (int.Parse(att.player.CustomProperties[Constants.PLAYER_GROUP].ToString()) == 0)
        {
            att.team = MDTeam.Red;
        }
        else{
            att.team= MDTeam.Blue;
        }
    }
    public void GetBoom(Vector3 pos)
    {
        var boom = _pool.GetBoom(); 
        boom.transform.position = pos;
        boom.SetActive(true);
    }
    public void RecycleBoom(GameObject obj)
    {
        _pool.AddBoom(obj);
    }
    public MDScoreAni GetSAni(Transform trans)
    {
        var ani = _pool.GetSAni();
        // Unity's SetParent keeps the world position. Setting localPosition under trans places the
        // popup 100 units above it in trans's frame. The second SetParent then moves it under
        // _Bron without moving it.
        ani.transform.SetParent(trans);
        ani.transform.localPosition = Vector3.up * 100;
        ani.transform.SetParent(_Bron.transform);
        return ani.GetComponent<MDScoreAni>();
    }
    public void RecycleAni(GameObject obj)
    {
        _pool.AddSAni(obj);
    }
    #region 炮工厂
    public void BronMs(MDAtt att,string que)
    {
        var ms =_pool.GetObj(att.team).GetComponent<MDmissile>();
        // Incremented before msID is read, so an actor's first missile is "<actor>_1".
        // Dictionary.Add throws if an id is repeated.
        att.ms_num++;
        _Ms_All.Add(att.msID, ms);
        ms.SetData(att.msID, que,att.bron.transform);
    }
    public bool JudeB()
    {
        // True only when every player's isBron is set; with no players it returns true.
        foreach (var att in _Att_all)
        {
            if (!att.Value.isBron)return false;
        }
        return true;
    }
    public void BronMove()
    {
        foreach (var att in _Att_all)
        {
            att.Value.isBron = false;
        }
        _Bron.BronMove();
    }

    #endregion
    public MDmissile GetMs(string msID)
    {
        if (!_Ms_All.ContainsKey(msID))
        {
            Debug.LogError("ID不存在！");
            return null;
        }
        return _Ms_All[msID];
    }
    public void RecycleMs(string id,MDTeam team,GameObject obj)
    {
        // The missile stays in _Ms_All, so GetMs still finds it after recycling.
        if(!FinalMs.Contains(id))FinalMs.Add(id);
        _pool.AddObj(team, obj);
    }
    public MDAtt GetAtt(string id)
    {
        if (!_Att_all.ContainsKey(id))
        {
            Debug.LogError("不存在的id：" + id);
            return null;
        }
        return _Att_all[id];
    }
    public void SetHead(string id,Texture2D icon)
    {
        if (!_head_all.ContainsKey(id))
        {
            _head_all.Add(id, icon);
        }
        else
        {
            _head_all[id] = icon;
        }
    }
    public Texture2D GetHead(string id)
    {
        if (!_head_all.ContainsKey(id)) return null;
        return _head_all[id];
    }
    public void NoClick(bool active)//播放动画时的防点击组件
    {
        Stoper.SetActive(active);
    }
    #region 分数操作
    public bool JudeScore(string id,int score)
    {
        if (FinalMs.Contains(id)) return false;
        return _score.JudeScore(score);
    }
    public void SRemove(MDTeam type,string id)
    {
        // Three points leave the team total, and the same three are spread over that team's
        // players with a positive score.
        int cost = 3;//扣除
        // GetMs returns null for an unknown id, so id must belong to a spawned missile.
        GetSAni(GetMs(id).transform).SetClose(cost);
        _score.ScoreRemove(type, cost);

        List<MDAtt> temp = new List<MDAtt>();
        foreach (var item in _Att_all.Keys)
        {
            if (_Att_all[item].team == type && _Att_all[item].score > 0)
            {
                temp.Add(_Att_all[item]);
            }
        }
        DisScore(temp, cost);
    }
    private void DisScore(List<MDAtt> temp,float score)
    {
        // The share is computed once per call. Players below it drop to zero and leave the list,
        // and the shortfall is handled by recursion. Example: cost 3 over scores 5, 0.5, 2 gives
        // shares of 1: 5→4, 0.5→0 (removed), 2→1, leaving 0.5. The next call splits that 0.25 each
        // to reach 3.75 and 0.75. An empty list changes no player.
        float _s = score / temp.Count;
        for(int i = 0; i < temp.Count;i++)
        {
            if (temp[i].score >= _s)
            {
                score -= _s;
                temp[i].score -= _s;
            }
            else
            {
                score -= temp[i].score;
                temp[i].score = 0;
                // i-- keeps the loop on the element that slides into the removed slot.
                temp.RemoveAt(i);
                i--;
            }
        }
        if (score > 0 && temp.Count >= 1)
        {
            DisScore(temp, score);
        }
    }
    public void SAdd(MDTeam type)
    {
        _score.ScoreAdd(type);
    }
    #endregion
    #region 数据统计
    //计算分数
    public int OverScore()
    {
        var value = 0;
        foreach (var p in PhotonNetwork.PlayerList)
        {
            // Writes each player's score into their local CustomProperties table. Every player in
            // the room must have a record, or the lookup throws.
            p.CustomProperties[Constants.PLAYER_SCORE] = _Att_all[p.UserId].score;
        }
        // Judged from the local player's team: 1 is a win, -1 a loss, 0 a draw.
        if (GetScore()>GetScore(false))
        {
            value = 1;
        }else if (GetScore() < GetScore(false))
        {
            value = -1;
        }
        return value;
    }
    public int GetScore(bool istrue = true)
    {
        // With istrue the local player's own team total is returned; otherwise the opposing
        // team's.
        if (GetAtt(PhotonNetwork.LocalPlayer.UserId).team == MDTeam.Blue)
        {
            if (!istrue)
            {
                return _score.GetR;
            }else
                return _score.GetB;
        }  
        else
        {
            if (!istrue)
            {
                return _score.GetB;
            }else
                return _score.GetR;
        }
            
    }
    public PKTeamSaveData GetSaveData()
    {
        PKTeamSaveData data = new PKTeamSaveData();
        data.member = new List<PKPlayerData>();
        var type = GetAtt(PhotonNetwork.LocalPlayer.UserId).team;
        foreach (var keyValue in _Att_all)
        {
            if (keyValue.Value.team == type)
            {
                PKPlayerData player = new PKPlayerData();
                player.account = keyValue.Value.player.CustomProperties[Constants.PLAYER_ACCOUNT].ToString();
                player.nickname = keyValue.Value.player.CustomProperties[Constants.PLAYER_USERNAME].ToString();
                player.avatar = keyValue.Value.player.CustomProperties[Constants.PLAYER_AVATAR].ToString();
                // The float score is truncated, e.g. 3.75 is saved as 3.
                player.score = (int)keyValue.Value.score;
                data.member.Add(player);
            }
        }
        return data;
    }
    public string GetName()
    {
        if (GetAtt(PhotonNetwork.LocalPlayer.UserId).team == MDTeam.Blue)return "蓝队";
        return "红队";
    }

    #endregion
}
/// <summary>
/// Per-player match record: team, launcher object, score and the counter used to build missile ids.
/// </summary>
public class MDAtt
{
    public Player player;
    private float s;
    public GameObject bron;//发射器
    public MDTeam team;
    public string id;//用来创建导弹UID
    public int ms_num;//导弹数量
    public bool isBron;

    public float score
    {
        get
        {
            return s;
        }
        set
        {
            s=value;
            // Every assignment is logged, including the initial zero set in the constructor.
            Debug.Log(player.NickName+"当前分数："+s);
        }
    }
    public string msID
    {
        get
        {
            // The actor number and count joined by an underscore, e.g. "3_2"; it changes with
            // every BronMs call.
            return id + "_" + ms_num.ToString();
        }
    }
    public MDAtt(Player _player)
    {
        player = _player;
        score = 0;
        id = _player.ActorNumber.ToString();
        ms_num= 0;
    }
}
