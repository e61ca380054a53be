/*
 * Holds enums shared by the match code; PlayerStatus values travel as integers in players' Photon
 * custom properties and are cast back after int.Parse, so declaration order fixes each value's
 * number.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// 玩家状态
    /// </summary>
    public enum PlayerStatus
    {
        ONLINE, //在线
        OFFLINE, //离线
        READY, //准备
        NOREADY, //未准备
        ENTER, //进入房间
        LOADING, //加载中
        LEAVEING //离开
    }

    /// <summary>
    /// 房间状态
    /// </summary>
    public enum RoomStatus
    {
        CREATING,//创建中
        CREATE_OK, //创建成功
        ENTER, //进入房间
        START_GAME
    }
}
