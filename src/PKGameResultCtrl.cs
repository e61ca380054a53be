/*
 * Drives the result scene: on Start it ranks the room's players by score, totals each team, plays
 * a win or lose sound for the local player and fills one of two result panels. The racing panel is
 * used only when the current game type is "PK Car". QuitGame leaves the room, and OnLeftRoom then
 * returns to the hall scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;
using System;

public class PKGameResultCtrl : MonoBehaviourPunCallbacks
{
    public float redScore = 0;
    public float blueScore = 0;

    [SerializeField]
    public ResultCtrl_Base resultCtrl_Racing;
    [SerializeField]
    public ResultCtrl_Base resultCtrl_Other;

    List<Player> players;


    void Start()
    {
        Init();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {

        // Totals are reset first because CalcGroupScore adds to them.
        redScore = 0;
        blueScore = 0;
        CalcGroupScore();

        PlayMusic();

        resultCtrl_Racing.gameObject.SetActive(false);
        resultCtrl_Other.gameObject.SetActive(false);
        if (PKManager.Instance.currentGameType == "PK Car")
        {
            resultCtrl_Racing.gameObject.SetActive(true);
            resultCtrl_Racing.SetGroupScore(blueScore, redScore);
            if (players != null)
                resultCtrl_Racing.InitPlayers(players);
        }
        else
        {
            resultCtrl_Other.gameObject.SetActive(true);
            resultCtrl_Other.SetGroupScore(blueScore, redScore);
            if (players != null)
                resultCtrl_Other.InitPlayers(players);
        }
    }



    List<int> playerIDList = new List<int>();
    // 计算队伍得分
    public void CalcGroupScore()
    {
        players = new List<Player>(PhotonNetwork.PlayerList);
        // Sorts highest score first by comparing p2 to p1, so 5, 12, 8 becomes 12, 8, 5; the
        // result panel uses this order for ranks. Every score must parse as an integer here.
        players.Sort(
           (p1, p2) =>
           {
               return int.Parse(p2.CustomProperties[Constants.PLAYER_SCORE].ToString()).CompareTo(int.Parse(p1.CustomProperties[Constants.PLAYER_SCORE].ToString()));
           }
       );

        int score = 0;
        for (int i = 0; i < players.Count; i++)
        {
            // Group 0 is red and group 1 is blue; any other group is left out of both totals. A
            // score that fails TryParse adds nothing.
            switch (int.Parse(players[i].CustomProperties[Constants.PLAYER_GROUP].ToString()))
            {
                case 0:
                    if (int.TryParse(players[i].CustomProperties[Constants.PLAYER_SCORE].ToString(), out score))
                        redScore += score;
                    Debug.Log("【<color=red>红队</color>】：" + players[i].CustomProperties[Constants.PLAYER_USERNAME].ToString() + "   分数：" + players[i].CustomProperties[Constants.PLAYER_SCORE].ToString());
                    break;
                case 1:
                    if (int.TryParse(players[i].CustomProperties[Constants.PLAYER_SCORE].ToString(), out score))
                        blueScore += score;
                    Debug.Log("【<color=blue>蓝队</color>】：" + players[i].CustomProperties[Constants.PLAYER_USERNAME].ToString() + "   分数：" + players[i].CustomProperties[Constants.PLAYER_SCORE].ToString());
                    break;
            }
        }

    }
    void PlayMusic()
    {
        // The local player's group decides win or lose. Blue higher plays the win clip for group
        // 1, red higher plays it for group 0, and a tie plays the win clip for everyone.
        if (blueScore > redScore)
        {
            if (int.Parse(PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_GROUP].ToString()) == 1)
            {
                GameSound.Instance.PlayWinClip();
            }
            else
            {
                GameSound.Instance.PlayLoseClip();
            }
        }
        else if (blueScore < redScore)
        {
            if (int.Parse(PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_GROUP].ToString()) == 0)
            {
                GameSound.Instance.PlayWinClip();
            }
            else
            {
                GameSound.Instance.PlayLoseClip();
            }
        }
        else
        {
            GameSound.Instance.PlayWinClip();
        }
    }



    public override void OnLeftRoom()
    {
        base.OnLeftRoom();
        SceneManager.LoadScene("PKHall");
    }

    // 离开游戏
    public void QuitGame()
    {
        // The scene change waits for OnLeftRoom, which loads the hall once the leave completes.
        PhotonNetwork.LeaveRoom();
    }



}
