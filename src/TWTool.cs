/*
 * Scene-wide helper for the territory game, reached through the static Get that Awake sets.
 * DataInit builds the shuffled question queue from a room property and resets the map. Area and
 * flag IDs are child indices of Box_Area and Box_Flag, which must line up. Other methods fly the
 * plane between flags, pick a start area, show masks and loot markers, report round results
 * through _Over and build team save data.
 */
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TWTool : MonoBehaviour
{
    private static TWTool _instance;
    public Transform Box_Mask;
    public Transform Box_Area;
    public Transform Box_Flag;
    public TextMeshProUGUI BScore;
    public TextMeshProUGUI Round_time;
    public TextMeshProUGUI RScore;
    public Queue<string> QueList;
    public List<string> ShowList;
    public TWArea Area_Start;
    public TWArea Area_Loot;
    public TWAirPlane _Plane;
    public GameObject NoClick;
    public TWOverBar _Over;
    public Transform LootNum;
    public TWWait _wait;

    private void Awake()
    {
        _instance = this;
    }

    public static TWTool Get
    {
        get { return _instance; }
    }

    public void DataInit()
    {
        QueList = new Queue<string>();
        ShowList = new List<string>();
        var quelist = new List<string>();
        // The room property is one string of questions separated by '|'. ShowList keeps that
        // order, while the loop below moves quelist into QueList in random order.
        quelist.AddRange(((object)PhotonNetwork.CurrentRoom.CustomProperties[Constants.GAME_CONSTANTS]).ToString().Split(new char[] { '|' }));
        ShowList.AddRange(quelist);
        while (quelist.Count > 0)
        {
            // Takes a random remaining entry and removes it, so each question is queued once;
            // three questions take draws over 3, 2 and 1 entries.
            int r = UnityEngine.Random.Range(0, quelist.Count);
            QueList.Enqueue(quelist[r]);
            quelist.RemoveAt(r);
        }
        MapInit();
        _Over.DataInit();
    }

    public TWArea GetArea(int id)
    {
        return Box_Area.GetChild(id).GetComponent<TWArea>();
    }
    public TWFlage GetFlag(int id)
    {
        return Box_Flag.GetChild(id).GetComponent<TWFlage>();
    }
    public void MapInit()
    {
        for (int i = 0; i < Box_Area.childCount; i++)
        {
            //初始化国旗图标
            GetFlag(i).Init();
            //初始化区域
            GetArea(i).AreaInit();
        }
        Box_Area.gameObject.SetActive(true);
        Box_Flag.gameObject.SetActive(true);
    }
    //设置区域
    public void SetArea(string UserId, int id, TeamType type)
    {
        // A plain claim gives the area score 100.
        GetArea(id).GetArea(UserId, type, 100);
    }
    //设置国旗
    public void SetFlag(int id)
    {
        GetFlag(id).DataUpdate();
    }

    /// <summary>
    /// Picks the local team's area with the lowest score, up to 100; ties go to the later ID
    /// because of &lt;=. With areas 2, 5 and 7 scoring 40, 30 and 30 it returns 7 and marks it as
    /// both start and end.
    /// </summary>
    public TWArea GetRandomArea()
    {

        int id = -1;
        int score = 100;
        if (TWData.IsTeam(TeamType.blue))
        {
            foreach (int i in TWData.GetBArea)
            {
                if (GetArea(i).GetScore() <= score)
                {
                    score = GetArea(i).GetScore();
                    id = i;
                }
            }

        }
        else
        {
            foreach (int i in TWData.GetRArea)
            {
                if (GetArea(i).GetScore() <= score)
                {
                    score = GetArea(i).GetScore();
                    id = i;
                }
            }

        }

        TWArea.StartArea = id;
        TWArea.EndArea = id;
        return Box_Area.GetChild(id).GetComponent<TWArea>();
    }
    public string[] GetQue()
    {
        // Rotates the queue, so questions repeat in the same shuffled order; each entry is split
        // on '_' into parts.
        string area = QueList.Dequeue();
        QueList.Enqueue(area);
        return area.Split(new char[] { '_' });
    }

    public void AreaShow(TWArea area)
    {
        Area_Start = area;
        for (int i = 0; i < Box_Mask.childCount; i++)
        {
            // Children whose index is in the area's Round list are unmasked, and every other child
            // is masked.
            if (area.Round.Contains(i))
                Box_Mask.GetChild(i).gameObject.SetActive(false);
            else
                Box_Mask.GetChild(i).gameObject.SetActive(true);
        }
        Box_Mask.gameObject.SetActive(true);
    }
    public void AreaClose()
    {
        if (TWArea.IsShow)
        {
            Area_Start.AreaClose();
            Box_Mask.gameObject.SetActive(false);
        }
    }
    public void LootArea(string UserID, Texture2D head, TeamType type, int start, int end, int score, Action action = null)
    {
        // The plane flies from the start flag to the end flag, and the end area is claimed only
        // when the flight's callback fires.
        _Plane.LootArea(head, type, GetFlag(start).transform.position, GetFlag(end).transform.position, () =>
         {
             GetArea(end).GetArea(UserID, type, score);
             action?.Invoke();
         });
    }

    public void Bout(bool isget, Action action = null)
    {
        // The overlay keeps the callback and runs it when it hides itself after 1.5 s.
        _Over._action = action;
        if (isget)
        {
            _Over.Win();
            return;
        }
        else
        {
            _Over.Close();
        }
    }
    public void BoutOver()
    {
        for (int i = 0; i < Box_Area.childCount; i++)
        {
            GetArea(i).BoutOver();
        }
    }

    public void AllClick(bool active)
    {
        // NoClick is a blocker that is shown when clicks are disabled.
        NoClick.SetActive(!active);
    }
    public void SetLoot(int id, TeamType type)
    {
        var trans = LootNum.GetChild(id);
        switch (type)
        {
            case TeamType.red:
                trans.GetChild(0).GetComponent<Image>().color = Color.red;
                break;
            case TeamType.blue:
                trans.GetChild(0).GetComponent<Image>().color = Color.blue;
                break;
        }

        trans.GetChild(0).gameObject.SetActive(true);
        // Moving the used marker to the end brings the next marker to index 0: with markers A, B
        // and C the first call shows A and leaves B, C, A, and the next call shows B.
        trans.GetChild(0).SetAsLastSibling();
    }
    public void LootInit(int id)
    {
        var trans = LootNum.GetChild(id);
        for (int i = 0; i < trans.childCount; i++)
        {
            trans.GetChild(i).gameObject.SetActive(false);
        }
    }
    public void WaitHint(string hint = "等待其他玩家操作，请稍后...")
    {
    }
    public void WaitClose()
    {
    }
    public int GetScore()
    {
        if (TWData.SelfAtt.team == TeamType.blue)
            return TWData.GetBScore;
        return TWData.GetRScore;
    }
    public PKTeamSaveData GetSaveData()
    {
        var team = new PKTeamSaveData();
        team.member = new List<PKPlayerData>();
        var _team = TWData.SelfAtt.team;
        // Collects the members of the local player's team, reading account, name and avatar from
        // Photon custom properties; each score is the member's count of held areas.
        foreach (var item in TWGame.Get.AllAtt)
        {
            if (item.Value.team == _team)
            {
                var player = new PKPlayerData();
                player.account = ((object)item.Value.player.CustomProperties[Constants.PLAYER_ACCOUNT]).ToString();
                player.nickname = ((object)item.Value.player.CustomProperties[Constants.PLAYER_USERNAME]).ToString();
                player.avatar = ((object)item.Value.player.CustomProperties[Constants.PLAYER_AVATAR]).ToString();
                player.score = item.Value.score;
                team.member.Add(player);
            }
        }
        return team;
    }


    public string GetName()
    {
        if (TWData.SelfAtt.team == TeamType.blue)
        {
            return "蓝队";
        }
        else
        {
            return "红队";
        }
    }

}
