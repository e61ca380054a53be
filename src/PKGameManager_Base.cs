/*
 * Base scene controller for a networked Photon match. It marks the local player as arrived and
 * waits until every player in the room reports the same status. Then the master client publishes a
 * room status that makes each client call StartGame. Before the start, room property changes go to
 * the room delegate; after it, player property changes go to the player delegate registered
 * through SetDelegate. The Start_Game flag switches between these two routings, and subclasses
 * override StartGame, CreatePlayerObjs, CallBack and the UI helpers. Leaving the room returns this
 * client to the hall scene.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PKGameManager_Base : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// 房间属性更改的回调方法
    /// </summary>
    /// <param name="id">玩家ID</param>
    /// <param name="key">更改的属性名</param>
    /// <param name="value">更改后的属性值</param>
    public delegate void PropertiesUpdate(string id, object key, object value);

    /// <summary>
    /// 玩家属性更新的代理
    /// </summary>
    PropertiesUpdate playerPropertiesUpdate;
    /// <summary>
    /// 房间属性更新的代理
    /// </summary>
    PropertiesUpdate roomPropertiesUpdate;

    /// <summary>
    /// 玩家UIPrefavb
    /// </summary>
    GameObject playersUIPrefab;
    /// <summary>
    /// 玩家UI管理
    /// </summary>
    public Transform playersUIManager;
    /// <summary>
    /// 是否开始游戏
    /// </summary>
    public bool Start_Game;
    /// <summary>
    /// 游戏退出提示条
    /// </summary>
    public Loading LoadingBar;
    /// <summary>
    /// 退出
    /// </summary>
    public GameObject QiutTipBar;

    /// <summary>
    /// 初始化
    /// </summary>
    public virtual void Start()
    {
        // LoadingBar is optional, and its button only reveals the quit prompt; nothing here leaves
        // the room.
        if(LoadingBar!=null)
        {
            LoadingBar.Init();
            LoadingBar.SetBtn(() =>
            {
                if (QiutTipBar != null)
                {
                    QiutTipBar.SetActive(true);
                }
            });
        }
       
        Debug.Log("当前房间人数：" + PhotonNetwork.PlayerList.Length + "  " + PhotonNetwork.InRoom);

        // Publishes the local PLAYER_STATUS as 4, the value ISEnableStart requires from every
        // player; other clients pick the change up in OnPlayerPropertiesUpdate.
        Hashtable hstable = new Hashtable();
        hstable.Add(Constants.PLAYER_STATUS, 4);
        ChangeLocalProperties(hstable);

        // Only the master client decides here. If everyone already reports 4, it sets Start_Game
        // before writing ROOM_STATUS 3, so the returning room update takes the StartGame branch of
        // OnRoomPropertiesUpdate instead of going to the room delegate.
        if (PhotonNetwork.LocalPlayer.IsMasterClient)
        {
            Start_Game = ISEnableStart();
            if (Start_Game)
            {
                Hashtable h = new Hashtable();
                h.Add(PKGameHallCtrl.ROOM_STATUS, 3);
                ChangeRoomProperties(h);
            }
        }


        // Hooks the overridable CallBack into the AI engine singleton, which must already exist
        // when Start runs.
        PKAiEngineManager.Get.DOCallBack = CallBack;
    }

    private void Update()
    {
    }

    /// <summary>
    /// 是否可以开始游戏
    /// </summary>
    /// <returns></returns>
    public bool ISEnableStart()
    {
        // Starts true and can only turn false, so an empty player list yields true; statuses 4, 4,
        // 2 yield false. Every player must already carry PLAYER_STATUS, because a missing entry
        // makes ToString throw on null.
        bool result = true;
        foreach (Player p in PhotonNetwork.PlayerList)
        {
            Debug.Log("-----玩家状态：" + p.CustomProperties[Constants.PLAYER_USERNAME] + "  " + int.Parse(p.CustomProperties[Constants.PLAYER_STATUS].ToString()));
            if (int.Parse(p.CustomProperties[Constants.PLAYER_STATUS].ToString()) != 4)
            {
                result = false;
            }
        }
        return result;
    }
    /// <summary>
    /// 创建玩家对象
    /// </summary>
    public virtual void CreatePlayerObjs()
    {
        
    }
    /// <summary>
    /// 开始游戏
    /// </summary>
    public virtual void StartGame()
    {

    }

    /// <summary>
    /// 加载玩家UI
    /// </summary>
    /// <param name="name"></param>
    public virtual void LoadPlayersUI(string name )
    {
        // Skipped when a manager is already assigned, so the UI is built at most once. The prefab
        // is loaded from a Resources path, parented under the object named "Canvas", and filled
        // from the current player list.
        if (playersUIManager == null)
        {
            playersUIPrefab = Resources.Load<GameObject>(name);
            playersUIManager = Instantiate(playersUIPrefab, GameObject.Find("Canvas").transform).transform;
            if (playersUIManager != null)
            {
                playersUIManager.GetComponent<PKGamePlayersManager>().InitPlayers(PhotonNetwork.PlayerList);
            }
        }
    }

    /// <summary>
    /// 改变个人属性值
    /// </summary>
    /// <param name="hashTable"></param>
    public virtual void ChangeLocalProperties(ExitGames.Client.Photon.Hashtable hashTable)
    {
        PhotonNetwork.LocalPlayer.SetCustomProperties(hashTable);
    }
    /// <summary>
    /// 设置代理
    /// </summary>
    /// <param name="playerDelegate"></param>
    /// <param name="roomDelegate"></param>
    public virtual void SetDelegate(PropertiesUpdate playerDelegate, PropertiesUpdate roomDelegate = null)
    {
        // Both delegates are replaced on each call, so omitting the room delegate clears any
        // earlier one.
        playerPropertiesUpdate = playerDelegate;
        roomPropertiesUpdate = roomDelegate;
    }
    public virtual void ChangeRoomProperties(ExitGames.Client.Photon.Hashtable hashTable)
    {
        PhotonNetwork.CurrentRoom.SetCustomProperties(hashTable);
    }
    #region 回调函数
    public override void OnPlayerPropertiesUpdate(Photon.Realtime.Player targetPlayer, ExitGames.Client.Photon.Hashtable changedProps)
    {
        base.OnPlayerPropertiesUpdate(targetPlayer, changedProps);

        // Each changed key is handled separately; once Start_Game is true, every key is forwarded
        // with the player's UserId to the player delegate.
        foreach (DictionaryEntry e in changedProps)
        {
            if (Start_Game)
            {
                playerPropertiesUpdate?.Invoke(targetPlayer.UserId, e.Key, e.Value);
            }
            else
            {
                // Before the start, only a PLAYER_STATUS change to 4 triggers a full recheck of
                // all players; other keys are dropped.
                if (e.Key.ToString() == Constants.PLAYER_STATUS)
                {
                    if (int.Parse(targetPlayer.CustomProperties[Constants.PLAYER_STATUS].ToString()) == 4)
                    {
                        if (ISEnableStart())
                        {
                            // Every client sets its own Start_Game here, but only the master
                            // writes the room status, so a single ROOM_STATUS 3 update starts all
                            // clients.
                            Start_Game = true;

                            if (PhotonNetwork.LocalPlayer.IsMasterClient)
                            {
                                Hashtable hashTable = new Hashtable();
                                hashTable.Add(PKGameHallCtrl.ROOM_STATUS, 3);
                                ChangeRoomProperties(hashTable);
                            }
                        }
                    }
                }
            }
        }
    }


    public override void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        base.OnRoomPropertiesUpdate(propertiesThatChanged);
        foreach (DictionaryEntry e in propertiesThatChanged)
        {
            // After the start, only ROOM_STATUS equal to 3 calls StartGame, compared as text so 3
            // or "3" both match. Before the start, every key goes to the room delegate with "-1"
            // in place of a player id.
            if (Start_Game)
            {
                if (e.Key.ToString() == PKGameHallCtrl.ROOM_STATUS)
                {
                    if (e.Value.ToString() == 3.ToString())
                    {
                        StartGame();
                    }
                }
            }
            else
            {
                roomPropertiesUpdate?.Invoke("-1", e.Key, e.Value);
            }
        }
    }

    public override void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer)
    {
        base.OnPlayerLeftRoom(otherPlayer);
    }

    public override void OnMasterClientSwitched(Photon.Realtime.Player newMasterClient)
    {
        base.OnMasterClientSwitched(newMasterClient);
    }

    public override void OnLeftRoom()
    {
        base.OnLeftRoom();
        // Any departure from the room, including one through LeaveRoom, sends this client to the
        // "PKHall" scene.
        SceneManager.LoadScene("PKHall");
    }
    #endregion

    /// <summary>
    /// 加载游戏结束场景
    /// </summary>
    public virtual void LoadGameResultScene()
    {
        Room room = PhotonNetwork.CurrentRoom;
        Hashtable hashTable = new Hashtable();
        hashTable.Add(Constants.GAME_ISEND, true);
        // The GameOver scene is loaded only when SetCustomProperties returns true; otherwise the
        // client stays in the current scene.
        if (room.SetCustomProperties(hashTable))
        {
            PhotonNetwork.LoadLevel("GameOver");

        }
    }

    /// <summary>
    /// The default only logs; subclasses override it to react to the AI engine callback assigned in
    /// Start.
    /// </summary>
    public virtual void CallBack()
    {
        Debug.Log("CallBack!!!!!");
    }

    public virtual void LeaveRoom()
    {
        PhotonNetwork.LeaveRoom();
    }
}
