/*
 * Drives the waiting room after a Photon room is joined: plays the fist intro animation, shows how
 * many seats are still free, and hands players to PKMatch_TeamMatchCtrl for their team slots.
 * Players share state through Photon custom properties: buttons write the local player's status
 * and group, the master client writes the room status, and the property-update callbacks read them
 * back to update the team view, the start button and scene loading. Setting ROOM_STATUS to
 * START_GAME in OnStartButton is what makes each client running this controller mark itself as
 * loading and load the game scene named by the current game type.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Derives from MonoBehaviourPunCallbacks so PUN calls the room overrides below while the component
/// is enabled.
/// </summary>
public class PKMatchCtrl : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Fist images to animate; the two transforms below give their end positions.
    /// </summary>
    public RectTransform blueFistRect;
    public RectTransform redFistRect;
    public Transform blueFistTf;
    public Transform redFistTf;
    /// <summary>
    /// Shown when the blue fist arrives and hidden again by HintOpen.
    /// </summary>
    public GameObject imageObj;
    /// <summary>
    /// Seat count line, emptied once the room is full.
    /// </summary>
    public Text text;
    public PKMatch_TeamMatchCtrl teamMatchCtrl;
    /// <summary>
    /// Shown only to the master client; its noStartButton child follows the master's ready state.
    /// </summary>
    public Transform startButtonTf;
    /// <summary>
    /// Its onClick is invoked from code for the master client, as if clicked.
    /// </summary>
    public Transform readyButtonTf;
    public GameObject HintBar;
    // Start is called before the first frame update
    void Start()
    {
        // Both fists slide in over one second; the blue one then shows imageObj and the red one
        // schedules HintOpen half a second later.
        FistEnter(blueFistRect, new Vector2(blueFistTf.localPosition.x, blueFistTf.localPosition.y), 1, () => {
            imageObj.SetActive(true);
        });
        FistEnter(redFistRect, new Vector2(redFistTf.localPosition.x, redFistTf.localPosition.y), 1, () => {
            Invoke("HintOpen", 0.5f);
        });
        // With 2 of 4 players the text ends in (2/4).
        if (PhotonNetwork.CurrentRoom.PlayerCount != PhotonNetwork.CurrentRoom.MaxPlayers)
        {
            text.text = "正在等待其他人加入...(" + PhotonNetwork.CurrentRoom.PlayerCount + "/" + PhotonNetwork.CurrentRoom.MaxPlayers + ")";
        }
        else
        {
            text.text = "";
        }
        // Slots are built before InitProperties adds the players into them.
        CreatePlayers();
        InitProperties();
    }

    /// <summary>
    /// Swaps the intro visuals for the hint bar.
    /// </summary>
    void HintOpen()
    {
        blueFistRect.gameObject.SetActive(false);
        redFistRect.gameObject.SetActive(false);
        imageObj.SetActive(false);
        HintBar.SetActive(true);
    }
    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// 初始化组内玩家模型
    /// </summary>
    private void CreatePlayers()
    {
        teamMatchCtrl.InitPlayers(PhotonNetwork.CurrentRoom.MaxPlayers, 2);
    }
    /// <summary>
    /// 初始化房内玩家属性
    /// </summary>
    private void InitProperties()
    {
        // Each player already in the room, the local one included, is added to the team view; the
        // log reads each player's username and group properties.
        foreach (var player in PhotonNetwork.PlayerList)
        {
            Debug.Log(player.CustomProperties[Constants.PLAYER_USERNAME].ToString() + "    "
                + player.CustomProperties[Constants.PLAYER_GROUP].ToString());
            teamMatchCtrl.AddPlayer(player);
        }
        Player localPlayer = PhotonNetwork.LocalPlayer;
        Hashtable table = new Hashtable();
        // The group chosen by the team view is published as the local player's group, and the
        // change flag is set false so OnPlayerPropertiesUpdate on other clients does not treat it
        // as a team switch.
        table.Add(Constants.PLAYER_GROUP, teamMatchCtrl.GetPlayerGroup(PhotonNetwork.LocalPlayer));
        table.Add(Constants.PLAYER_IS_CHANGEGROUP, false);
        // The steps below run only when SetCustomProperties reports the change was accepted.
        if (localPlayer.SetCustomProperties(table))
        {
            //设置更换队伍按钮字样
            teamMatchCtrl.SetChangeGroupButton(teamMatchCtrl.GetPlayerGroup(PhotonNetwork.LocalPlayer));

            // The master readies itself through the ready button and marks the room CREATE_OK,
            // which lobby rows show as joinable.
            if (PhotonNetwork.LocalPlayer.IsMasterClient)
            {
                readyButtonTf.GetComponent<Button>().onClick?.Invoke();
                Room room = PhotonNetwork.CurrentRoom;
                Hashtable properties = new Hashtable();   //房间属性【在等待房间】
                properties.Add(PKGameHallCtrl.ROOM_STATUS, (int)GameManager.RoomStatus.CREATE_OK);
                room.SetCustomProperties(properties);
            }

            // The start button is hidden for anyone but the master.
            startButtonTf.gameObject.SetActive(PhotonNetwork.IsMasterClient);
        }
    }

    /// <summary>
    /// 双方拳头进场动画
    /// </summary>
    /// <param name="rect"></param>
    /// <param name="targetPos"></param>
    /// <param name="time"></param>
    /// <param name="action"></param>
    private void FistEnter(RectTransform rect,Vector2 targetPos,float time,Action action)
    {
        // The sequence runs the move first and calls action only after it finishes.
        Sequence sequence = DOTween.Sequence();
        sequence.Append(rect.DOLocalMove(targetPos, time));
        sequence.AppendCallback(() => { action?.Invoke(); });

    }
    #region 房间事件
    /// <summary>
    /// 玩家进入房间
    /// </summary>
    /// <param name="newPlayer"></param>
    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        base.OnPlayerEnteredRoom(newPlayer);
        Debug.Log("newplayer is null: " + (newPlayer == null).ToString());
        // The newcomer is added to the team view and the seat text updated; it is cleared once the
        // room fills.
        teamMatchCtrl.AddPlayer(newPlayer);
        if (PhotonNetwork.CurrentRoom.MaxPlayers != PhotonNetwork.CurrentRoom.PlayerCount)
        {
            text.text = "正在等待其他人加入...(" + PhotonNetwork.CurrentRoom.PlayerCount + "/" + PhotonNetwork.CurrentRoom.MaxPlayers + ")";
        }
        else
        {
            text.text = "";
        }
    }
    /// <summary>
    /// 成员属性更新
    /// </summary>
    /// <param name="targetPlayer">更新玩家</param>
    /// <param name="changedProps">表更新过得属性</param>
    public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
    {
        base.OnPlayerPropertiesUpdate(targetPlayer, changedProps);
        // Only PLAYER_STATUS and PLAYER_GROUP keys are handled, matched as string literals; other
        // keys are ignored.
        foreach (DictionaryEntry item in changedProps)
        {
            switch (item.Key)
            {
                case "PLAYER_STATUS":
                    Debug.Log("玩家状态改变：" + targetPlayer.NickName + "    " + (GameManager.PlayerStatus)int.Parse(item.Value.ToString()));
                    // A status change updates the start button gate when the player is master, and
                    // that player's slot in the team view.
                    StatusChanged(targetPlayer.IsMasterClient, (GameManager.PlayerStatus)int.Parse(item.Value.ToString()), targetPlayer);
                    teamMatchCtrl.PlayerChangeStatus((GameManager.PlayerStatus)int.Parse(item.Value.ToString()), targetPlayer);
                    break;
                case "PLAYER_GROUP":
                    //更换队伍
                    if (int.Parse(item.Value.ToString()) != -1 && bool.Parse(targetPlayer.CustomProperties[Constants.PLAYER_IS_CHANGEGROUP].ToString()))   //正常更换队伍的情况
                    {
                        teamMatchCtrl.ChangeGroup(targetPlayer, -1, -1);
                        // The change-group button is then reset from the local player's current
                        // group.
                        teamMatchCtrl.SetChangeGroupButton(int.Parse(PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_GROUP].ToString()));
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// 离开房间
    /// </summary>
    public override void OnLeftRoom()
    {
        Debug.Log("离开房间");
        base.OnLeftRoom();
        // Every exit from the room loads the PKHall scene.
        PhotonNetwork.LoadLevel("PKHall");
    }
    /// <summary>
    /// 其他玩家离开房间
    /// </summary>
    /// <param name="otherPlayer">离开的玩家</param>
    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        Debug.Log("玩家离开房间：" + otherPlayer.NickName);
        // The leaving player's slot is set to OFFLINE through the team view.
        teamMatchCtrl.PlayerChangeStatus(GameManager.PlayerStatus.OFFLINE, otherPlayer);
        if (otherPlayer.IsMasterClient)
        {
            Debug.Log("离开的玩家是房主");
        }
        if (PhotonNetwork.CurrentRoom.MaxPlayers != PhotonNetwork.CurrentRoom.PlayerCount)
        {
            text.text = "正在等待其他人加入...(" + PhotonNetwork.CurrentRoom.PlayerCount + "/" + PhotonNetwork.CurrentRoom.MaxPlayers + ")";
        }
        else
        {
            text.text = "";
        }
        base.OnPlayerLeftRoom(otherPlayer);
    }
    /// <summary>
    /// 房间属性修改
    /// </summary>
    /// <param name="propertiesThatChanged"></param>
    public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
    {
        base.OnRoomPropertiesUpdate(propertiesThatChanged);
        Debug.Log("房间属性更改：" + propertiesThatChanged.ToStringFull());

        foreach (DictionaryEntry item in propertiesThatChanged)
        {
            switch (item.Key)
            {
                case "ACCOUNT":
                    Debug.Log("房间属性改变：Account: " + item.Value.ToString());
                    break;
                case "ROOM_STATUS": //房间状态发生改变
                    // The status is read from the room's current properties, not from item.Value;
                    // on START_GAME the client marks itself LOADING and, if that write is
                    // accepted, loads the scene named by currentGameType.
                    if (int.Parse(PhotonNetwork.CurrentRoom.CustomProperties[PKGameHallCtrl.ROOM_STATUS].ToString()) == (int)GameManager.RoomStatus.START_GAME)
                    {
                        Player player = PhotonNetwork.LocalPlayer;
                        Hashtable hashtable = new Hashtable();
                        hashtable.Add(Constants.PLAYER_STATUS, (int)GameManager.PlayerStatus.LOADING);
                        if (player.SetCustomProperties(hashtable))
                        {
                            PhotonNetwork.LoadLevel(PKManager.Instance.currentGameType);//加载游戏场景
                        }
                    }
                    break;
                case "ROOM_ENDTIME"://游戏结束时间
                    Debug.Log("ROOM_ENDTIME");
                    break;
            }

        }
    }
    /// <summary>
    /// 切换房主
    /// </summary>
    /// <param name="newMasterClient"></param>
    public override void OnMasterClientSwitched(Player newMasterClient)
    {
        base.OnMasterClientSwitched(newMasterClient);

        // A new local master writes its own login account and username over the host room
        // properties and readies itself; if that write is refused the method returns before the
        // start button and team view are updated.
        if (newMasterClient.IsLocal)//自己是最新的房主
        {
            Room room = PhotonNetwork.CurrentRoom;
            Hashtable table = new Hashtable();
            table.Add("ACCOUNT", Data.loginData.data.account);
            table.Add("USERNAME", Data.loginData.data.username);
            if (room.SetCustomProperties(table))
            {
                readyButtonTf.GetComponent<Button>().onClick?.Invoke();
            }
            else
            {
                return;
            }
        }
        // The start button shows only on the new master, and the team view is told who the new
        // master is.
        startButtonTf.gameObject.SetActive(newMasterClient.IsLocal);
        teamMatchCtrl.ChangeMasterClient(newMasterClient);
        Debug.Log("切换房主：" + newMasterClient.CustomProperties[Constants.PLAYER_USERNAME].ToString());
    }
    #endregion
    #region 按钮事件
    /// <summary>
    /// 状态改变
    /// </summary>
    /// <param name="isMasterClient"></param>
    /// <param name="status"></param>
    private void StatusChanged(bool isMasterClient,GameManager.PlayerStatus status,Player player)
    {
        // Only the master's readiness toggles noStartButton: READY hides it, NOREADY shows it;
        // other statuses and other players change nothing here.
        switch (status)
        {
            case GameManager.PlayerStatus.READY:
                if (isMasterClient)
                {
                    startButtonTf.Find("noStartButton").gameObject.SetActive(false);
                }
                break;
            case GameManager.PlayerStatus.NOREADY:
                if (isMasterClient)
                {
                    startButtonTf.Find("noStartButton").gameObject.SetActive(true);
                }
                break;
        }
    }
    /// <summary>
    /// 准备/取消准备按钮
    /// </summary>
    public void OnReadyButtonClicked(int status)
    {
        Player player = PhotonNetwork.LocalPlayer;
        Hashtable hashtable = new Hashtable();
        // The int is published as given; OnPlayerPropertiesUpdate casts it back to
        // GameManager.PlayerStatus.
        hashtable.Add(Constants.PLAYER_STATUS, status);
        player.SetCustomProperties(hashtable);
        
    }
    /// <summary>
    /// 退出房间按钮
    /// </summary>
    public void OnQuitButtonClicked()
    {
        Player player = PhotonNetwork.LocalPlayer;
        Hashtable hashtable = new Hashtable();
        // Status LEAVEING, group -1 and a false change flag are published so other clients' group
        // handling skips this player; LeaveRoom runs only if the write is accepted.
        hashtable.Add(Constants.PLAYER_STATUS, (int)GameManager.PlayerStatus.LEAVEING);
        hashtable.Add(Constants.PLAYER_GROUP, -1);
        hashtable.Add(Constants.PLAYER_IS_CHANGEGROUP, false);
        if (player.SetCustomProperties(hashtable))
        {
            PhotonNetwork.LeaveRoom(true);
        }
    }
    /// <summary>
    /// 更换队伍按钮
    /// </summary>
    public void OnChangeGroup()
    {
        // Groups cycle: if the team view reports 2 groups, group 0 goes to 1 and group 1 goes back
        // to 0.
        int PlayerGroup = int.Parse(PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_GROUP].ToString());
        int targetGroup = (PlayerGroup + 1) % teamMatchCtrl.GetGroupCount();
        // The team view can refuse the switch for the current group, in which case nothing is
        // sent.
        if(!teamMatchCtrl.IsEnableGhangeGroup(PlayerGroup))
        {
            return;
        }
        Debug.Log("切换队伍：" + PlayerGroup + "  -->  " + targetGroup + "    " + PhotonNetwork.InRoom);
        Player player = PhotonNetwork.LocalPlayer;
        Hashtable hashtable = new Hashtable();
        hashtable.Add(Constants.PLAYER_GROUP, targetGroup);
        hashtable.Add(Constants.PLAYER_IS_CHANGEGROUP, true);
        // The true change flag lets OnPlayerPropertiesUpdate move this player's slot on other
        // clients.
        if (player.SetCustomProperties(hashtable))
        {          
            // Writing the local cache directly lets the next lines and later reads see the new
            // group at once.
            PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_GROUP] = targetGroup;        
            Debug.Log("更换本地玩家属性：" + PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_GROUP].ToString());
            teamMatchCtrl.ChangeGroup(PhotonNetwork.LocalPlayer,PlayerGroup, targetGroup);
            teamMatchCtrl.SetChangeGroupButton(targetGroup);
        }

    }
    /// <summary>
    /// 开始匹配按钮
    /// </summary>
    public void OnStartButton()
    {
        // Start needs a full room with every player READY; otherwise it returns without a message.
        if (PhotonNetwork.PlayerList.Length < PhotonNetwork.CurrentRoom.MaxPlayers)
        {
            return;
        }
        foreach (var player in PhotonNetwork.PlayerList)
        {
            if (int.Parse(player.CustomProperties[Constants.PLAYER_STATUS].ToString()) != (int)GameManager.PlayerStatus.READY)
            {
                return;
            }
        }
        Room room = PhotonNetwork.CurrentRoom;
        Hashtable hashtable = new Hashtable();
        // START_GAME makes each client load the game scene through OnRoomPropertiesUpdate, and the
        // start and end flags make lobby rows show the room as running and not joinable.
        hashtable.Add(PKGameHallCtrl.ROOM_STATUS, (int)GameManager.RoomStatus.START_GAME);   //修改房间状态
        hashtable.Add(PKGameHallCtrl.ROOM_STARTTIME, Tools.GetTimeStamp(true));//记录游戏开始时间
        hashtable.Add(Constants.GAME_ISSTART,true);
        hashtable.Add(Constants.GAME_ISEND, false);
        if (room.SetCustomProperties(hashtable))
        {
            Player player = PhotonNetwork.LocalPlayer;
            Hashtable hashtable1 = new Hashtable();
            hashtable1.Add(Constants.PLAYER_STATUS, (int)GameManager.PlayerStatus.LOADING);   //修改本地玩家状态
            // The master marks itself LOADING as well.
            player.SetCustomProperties(hashtable1);
        }
    }
    #endregion
}
