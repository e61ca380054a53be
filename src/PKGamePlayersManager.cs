/*
 * Builds and queries the on-screen player entries of a match. InitPlayers clones one template
 * transform per player, choosing the template by the player's group property, and keeps the clones
 * in playerTFs. The lookup methods then walk that list through each clone's PlayerInfo component
 * to find one player, rank all players by score, or total a group's score. The leave and
 * property-update methods only log.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PKGamePlayersManager : MonoBehaviour
{
    /// <summary>
    /// 玩家预制体列表
    /// </summary>
    public Transform[] playerPrefabs;
    /// <summary>
    /// 玩家信息列表
    /// </summary>
    public List<Transform> playerTFs;
    /// <summary>
    /// 初始化
    /// </summary>
    private void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    #region 头像自身方法

    /// <summary>
    /// 初始化玩家
    /// </summary>
    /// <param name="players"></param>
    public virtual void InitPlayers(Player[] players)
    {
        //关闭所有预制体
        for (int i = 0; i < playerPrefabs.Length; i++)
        {
            // The templates stay hidden and only their clones are shown, so each template can be
            // cloned for several players.
            playerPrefabs[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < players.Length; i++)
        {
            // The group property must be present and parse as an integer. A player with group -1,
            // or a group at or beyond the template count, gets no entry; with 2 templates, group 2
            // is skipped.
            int group = int.Parse(players[i].CustomProperties[Constants.PLAYER_GROUP].ToString());
            if (group != -1 && playerPrefabs.Length > group)
            {
                //实例化预制体
                Transform transform = Instantiate(playerPrefabs[group], playerPrefabs[group].parent);
                transform.gameObject.SetActive(true);
                transform.name = players[i].CustomProperties[Constants.PLAYER_ACCOUNT].ToString();
                transform.GetComponent<PlayerInfo>().Init(players[i]);
                transform.GetComponent<PlayerInfo>().SetGroup(group);
                //加入玩家信息列表
                playerTFs.Add(transform);
            }

        }
    }
    /// <summary>
    /// 玩家离开房间
    /// </summary>
    public virtual void PlayerLeftRoom(int id )
    {

        Debug.Log("有玩家离开房间，id --> " + id );
    }
    /// <summary>
    /// 玩家离开房间
    /// </summary>
    public virtual void PlayerLeftRoom(string userid)
    {
        Debug.Log("----------------------------有玩家离开房间，userid --> " + userid);
    }
    /// <summary>
    /// 根据玩家属性更新 该玩家信息
    /// </summary>
    /// <param name="id"></param>
    /// <param name="propretie"></param>
    /// <param name="value"></param>
    public virtual void PlayerPropretiesUpdate(string id, string propretie, string value)
    {
        Debug.Log("玩家属性值改变，id --> " + id + "  属性 --> " + propretie + "  属性值 --> " + value);
    }
    #endregion

    #region 数据处理

    /// <summary>
    /// 获得玩家信息组件
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="userId"></param>
    /// <returns></returns>
    public virtual T GetPlayerInfo<T>(string userId)
    {
        T t = default(T);
        foreach (Transform p in playerTFs)
        {
            // Returns the T component of the first entry that passes IsNullPlayerInfo and matches
            // the UserId, or default(T) when none does.
            if (p.GetComponent<PlayerInfo>().IsNullPlayerInfo()&& p.GetComponent<PlayerInfo>().GetPlayer().UserId == userId)
            {
                t = p.GetComponent<T>();
                break;
            }
        }
        return t;
    }

    /// <summary>
    /// 获得按分数排序的玩家信息组件列表
    /// </summary>
    /// <param name="isOrderByScore"></param>
    /// <returns></returns>
    public virtual List<PlayerInfo> GetPlayerInfos(bool isOrderByScore = true)
    {
        List<PlayerInfo> infos = new List<PlayerInfo>();
        foreach (Transform p in playerTFs)
        {
            infos.Add(p.GetComponent<PlayerInfo>());
        }

        // Sorts descending, because p2 is compared to p1; scores 30, 80, 55 come out as 80, 55,
        // 30.
        infos.Sort(delegate(PlayerInfo p1, PlayerInfo p2)
         {
             return p2.GetScore().CompareTo(p1.GetScore());
          }
        );

        return infos;
    }


    /// <summary>
    /// 获得指定分组的分值总和
    /// </summary>
    /// <param name="group"></param>
    /// <returns></returns>
    public virtual float GetGroupScore(int group)
    {
        // Sums the scores of the entries in the group that pass IsNullPlayerInfo, giving 0 when
        // none match; entries scoring 40 and 25 give 65.
        float getScore = 0;
        foreach (Transform p in playerTFs)
        {
            if (p.GetComponent<PlayerInfo>().IsNullPlayerInfo() && p.GetComponent<PlayerInfo>().GetGroup() == group)
            {
                getScore += p.GetComponent<PlayerInfo>().GetScore();
                Debug.Log("-----------getScore()________________" + getScore);
            }
        }
        Debug.Log("-----------getScore()===========" + getScore);
        return getScore;
    }

    #endregion
}
