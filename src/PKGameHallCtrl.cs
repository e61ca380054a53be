/*
 * Runs the multiplayer hall over Photon PUN. It connects, or reuses a live connection, and joins a
 * lobby named after the logged-in user's school. It builds room options and local player
 * properties for the selected game type, then creates a room; joining any room loads the
 * "PK_Match" level. Question pools are built from the selected books' words, dialogues and
 * paragraphs, joined with "|" and stored in the room properties under Constants.GAME_CONSTANTS.
 * roomOptions must be built by SetRoomBaseProperties before any other room setter runs. Requests
 * made outside a lobby are stored as actions and replayed from OnJoinedLobby.
 */
using DevionGames.UIWidgets;
using DG.Tweening;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static AILayer.AiEngine;
using HotUpdateScript.Scripts.HotUpdateScript.PK;

/// <summary>
/// 游戏大厅控制器
/// </summary>
public class PKGameHallCtrl : MonoBehaviourPunCallbacks
{
    #region —————— 游戏房间key ——————
    /// <summary>
    /// Room property keys written by SetRoomBaseProperties. SetCustomRoomPropertiesForLobby lists
    /// every key of CustomRoomProperties, so all of them are visible in the lobby room list.
    /// </summary>
    public static string TYPE_KEY = "TYPE";
    /// <summary>
    /// 房主的账号key
    /// </summary>
    public static string ROOM_HOSTER_ACCOUNT_KEY = "ACCOUNT";
    /// <summary>
    /// 房主的昵称
    /// </summary>
    public static string ROOM_HOSTER_USERNAME_KEY = "USERNAME";
    /// <summary>
    /// 玩家列表
    /// </summary>
    public static string ROOM_PLAYEIDS = "PLAYEIDS";
    /// <summary>
    /// 房间状态：【0：停止】【1：正常】【2：错误】
    /// </summary>
    public static string ROOM_STATUS = "ROOM_STATUS";
    /// <summary>
    /// 游戏开始时间戳
    /// </summary>
    public static string ROOM_STARTTIME = "ROOM_STARTTIME";
    /// <summary>
    /// 游戏结束时间戳
    /// </summary>
    public const string ROOM_ENDTIME = "ROOM_ENDTIME";
    /// <summary>
    /// 房间id
    /// </summary>
    public static string ROOM_ID = "ROOM_ID";
    #endregion
    /// <summary>
    /// Defaults to 2 and is replaced by createRoomCtrl.GetPlayerNum() each time
    /// SetRoomBaseProperties runs.
    /// </summary>
    private byte maxPlayersPerRoom = 2;
    /// <summary>
    /// Assigned in Start; the Hall property reads and replaces it.
    /// </summary>
    private static PKGameHallCtrl hall;
    /// <summary>
    /// 游戏版本
    /// </summary>
    string gameVersion = "1";
    /// <summary>
    /// 弹窗
    /// </summary>
    public DialogBox dialogBox;
    /// <summary>
    /// 选择游戏面板
    /// </summary>
    public GameObject selectGamePanelObj;
    /// <summary>
    /// 创建房间控制器
    /// </summary>
    public PKGameCreatRoomCtrl createRoomCtrl;
    /// <summary>
    /// 加入房间控制器
    /// </summary>
    public PKGameJoinRoomCtrl joinRoomCtrl;
    /// <summary>
    /// 麦克风测试弹窗
    /// </summary>
    public DialogBox micDialogueBox;
    /// <summary>
    /// 麦克风测试控制
    /// </summary>
    public MicphoneCheckCtrl micphoneCheckCtrl;

    /// <summary>
    /// 游戏面板
    /// </summary>
    public List<PKGameGameTypeItem> pKHall_GameItems;

    public static PKGameHallCtrl Hall
    {
        get => hall;
        set => hall = value;
    }

    /// <summary>
    /// 单词数量
    /// </summary>
    private int wordCount = 100;
    /// <summary>
    /// 当前场景中的单词
    /// </summary>
    private List<string> words = new List<string> { "apple", "pear", "red", "green", "yellow", "blue", "white", "black" };

    /// <summary>
    /// Trade War pool entries of the form "&lt;RecordType as int&gt;_&lt;text&gt;". It is rebuilt
    /// by SetTradeWarQue and checked by IsEnableCreatRoom.
    /// </summary>
    List<string> QueList = new List<string>();
    public Text lobbyText;

    /// <summary>
    /// Null until SetRoomBaseProperties runs; SetRoomOtherProperties and
    /// SetCustomRoomPropertiesForLobby dereference it.
    /// </summary>
    RoomOptions roomOptions;

    /// <summary>
    /// Set once ConnectUsingSettings accepts the request, and cleared in OnConnectedToMaster.
    /// </summary>
    private bool isConnecting;
    /// <summary>
    /// isJoinRoom with JoinRoomAction holds a room creation deferred until a lobby is joined;
    /// isJoinLobby with JoinLobbyAction holds a panel switch deferred the same way. The flags are
    /// set in this class but not cleared, so each later OnJoinedLobby invokes whatever action is
    /// stored.
    /// </summary>
    private bool isJoinRoom;
    private Action JoinRoomAction;
    private bool isJoinLobby;
    private Action JoinLobbyAction;

    void Start()
    {
        // Registers this instance as the shared Hall before connecting.
        hall = this;

        if (!isConnecting)
        {
            Connect();
        }
        else
        {
            PhotonNetwork.LocalPlayer.CustomProperties.Clear();
        }
    }

    void Update()
    {
        PKUpdate.IsStick();
    }

    #region —————— Connect ——————

    /// <summary>
    /// Every disconnect, including the one started by OnBackButtonClicked, sends the player back to
    /// the PKMain scene.
    /// </summary>
    public override void OnDisconnected(DisconnectCause cause)
    {
        base.OnDisconnected(cause);
        Debug.Log("<color=red>OnDisconnected</color>");
        Debug.Log(cause);

        SceneManager.LoadScene("PKMain");
    }
    public override void OnConnectedToMaster()
    {
        base.OnConnectedToMaster();

        if (PhotonNetwork.IsConnected)
        {
            Debug.Log("连接成功，进入大厅");
            //当链接游戏服务器成功时，允许创建房间或者加入房间
            EnableCrateOrJoin();
            PhotonNetwork.JoinLobby(new TypedLobby(Data.loginData.data.school, LobbyType.Default));
            isConnecting = false;
        }
    }

    public override void OnCreatedRoom()
    {
        base.OnCreatedRoom();
        Debug.Log("<color=green>创建房间成功</color>    ");
    }
    public override void OnJoinedLobby()
    {
        base.OnJoinedLobby();
        Debug.Log("<color=green>加入大厅成功</color>");

        lobbyText.text = "所在大厅：" + PhotonNetwork.CurrentLobby.Name;

        // Requests a room list for TypedLobby.Default with a null filter, not for the school lobby
        // that was just joined.
        PhotonNetwork.GetCustomRoomList(TypedLobby.Default, null);

        // A deferred room creation takes precedence: JoinLobbyAction runs only when isJoinRoom is
        // false or the player is already in a room.
        if (isJoinRoom && !PhotonNetwork.InRoom)
        {
            JoinRoomAction?.Invoke();
        }
        else
        {
            if (isJoinLobby)
            {
                JoinLobbyAction?.Invoke();
            }
        }
    }

    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        base.OnCreateRoomFailed(returnCode, message);
        Debug.Log("<color=red>创建房间失败：" + returnCode + "  " + message + "</color>");
    }
    public override void OnJoinedRoom()
    {
        base.OnJoinedRoom();
        Debug.Log("<color=green>玩家属性：</color>" + PhotonNetwork.LocalPlayer.CustomProperties.ToStringFull());

        Debug.Log("<color=green>加入房间成功，进入房间：</color>" + PKManager.Instance.GetGameSceneName());

        //进入比赛大厅，显示观战等待，需要有按钮点击开始游戏按钮，开始游戏后进入房间
        PhotonNetwork.LoadLevel("PK_Match");
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        base.OnJoinRoomFailed(returnCode, message);
        Debug.Log("<color=red>加入房间失败：" + returnCode + "  " + message + "</color>");
    }

    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        base.OnRoomListUpdate(roomList);

        foreach (RoomInfo room in roomList)
        {
            Debug.Log(room.Name);
        }

        // Photon passes the changed room entries here, and they go straight to
        // joinRoomCtrl.InitRooms.
        joinRoomCtrl.InitRooms(roomList);
    }

    public override void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        base.OnRoomPropertiesUpdate(propertiesThatChanged);

        joinRoomCtrl.RefreshRooms();
    }

    private void Connect()
    {
        Debug.Log("是否连接成功：" + PhotonNetwork.IsConnected);

        //当连接主机服务器成功时，进入词霸大厅
        if (PhotonNetwork.IsConnected)
        {
            EnableCrateOrJoin();
            Debug.Log("进入大厅: " + PhotonNetwork.InLobby);

            // When connected but outside a lobby, this joins the school lobby directly.
            if (!PhotonNetwork.InLobby)
            {

                PhotonNetwork.JoinLobby(new TypedLobby(Data.loginData.data.school, LobbyType.Default));
            }
            else
            {
                lobbyText.text = "所在大厅：" + PhotonNetwork.CurrentLobby.Name;
            }
        }
        else
        {
            // Not connected: the lobby join follows later from OnConnectedToMaster. GameVersion is
            // assigned only after ConnectUsingSettings returns true.
            if (PhotonNetwork.ConnectUsingSettings())
            {
                isConnecting = true;

                PhotonNetwork.GameVersion = gameVersion;
            }
        }
    }

    #endregion


    #region —————— 创建房间 ——————
    /// <summary>
    /// 获得开始游戏时的单词
    /// </summary>
    public void GetBookWords()
    {
        // Flattens books, then units, then words, keeping the first occurrence of each word. For
        // example, units ["a","b"] and ["b","c"] give ["a","b","c"]. The list is passed to
        // Tools.GetRandomList and its result replaces words.
        List<BookWordData> tempBookWords = PKManager.Instance.GetBookWordDatas();
        List<string> tempAllWords = new List<string>();
        foreach (var book in tempBookWords)
        {
            foreach (var unitSt in book.units)
            {
                foreach (var word in unitSt.words)
                {
                    if (!tempAllWords.Contains(word))
                    {
                        tempAllWords.Add(word);
                    }
                }
            }
        }
        words = Tools.GetRandomList<string>(tempAllWords);

        Debug.Log("单词数：" + words.Count);

    }
    #region —————— 设置属性 —————— 
    /// <summary>
    /// 设置玩家基本属性
    /// </summary>
    bool SetPlayerBaseProperties()
    {
        Debug.Log("设置属性");
        // The local player starts as a NOREADY spectator with score 0 and no group change.
        // NickName becomes "username-account", for example "Tom-1001". The result of
        // SetCustomProperties is returned; SetPlayerProperties only logs on true and carries on
        // either way.
        ExitGames.Client.Photon.Hashtable tempProDic = new ExitGames.Client.Photon.Hashtable
        {
            {Constants.PLAYER_ACCOUNT, Data.loginData.data.account},
            {Constants.PLAYER_USERNAME, Data.loginData.data.username },
            {Constants.PLAYER_AVATAR, Data.loginData.data.avatar },
            {Constants.PLAYER_STATUS, (int)GameManager.PlayerStatus.NOREADY },
            {Constants.PLAYER_GROUP, (int)PlayerGroup.Spectator},
            {Constants.PLAYER_SCORE, 0},
            {Constants.PLAYER_IS_CHANGEGROUP, false },
        };
        PhotonNetwork.LocalPlayer.NickName = Data.loginData.data.username + "-" + Data.loginData.data.account;

        return PhotonNetwork.LocalPlayer.SetCustomProperties(tempProDic);
    }
    /// <summary>
    /// 设置房间基本属性
    /// </summary>
    void SetRoomBaseProperties()
    {
        // The int is cast to byte without a check, so 256 would wrap to 0.
        maxPlayersPerRoom = (byte)createRoomCtrl.GetPlayerNum();
        roomOptions = new RoomOptions
        {
            PublishUserId = true,
            MaxPlayers = maxPlayersPerRoom
        };
        // ROOM_ID is Tools.UserMd5 of the game type, account and timestamp concatenated.
        // GAME_CONSTANTS starts as "" and is filled later by SetGameProperties.
        ExitGames.Client.Photon.Hashtable tempRoomProperties = new ExitGames.Client.Photon.Hashtable
        {
            {TYPE_KEY, PKManager.Instance.currentGameType},
            {ROOM_ID, Tools.UserMd5( PKManager.Instance.currentGameType + Data.loginData.data.account + Tools.GetTimeStamp(true))},//生成roomid
            {ROOM_HOSTER_ACCOUNT_KEY, Data.loginData.data.account},
            {ROOM_HOSTER_USERNAME_KEY, Data.loginData.data.username},
            {ROOM_PLAYEIDS, ""},
            {ROOM_STATUS,  0 },
            {ROOM_STARTTIME, (int)0},
            {ROOM_ENDTIME, (int)0},
            {Constants.GAME_CONSTANTS, ""},
            {Constants.GAME_BOOKS, PKManager.Instance.GetBookNames()},
            {Constants.GAME_ISSTART, false},
            {Constants.GAME_ISEND, false},
        };
        roomOptions.CustomRoomProperties = tempRoomProperties;
    }
    /// <summary>
    /// 设置房间其他属性（需要先初始化）
    /// </summary>
    void SetRoomOtherProperties(ExitGames.Client.Photon.Hashtable hashtable)
    {
        // Adds any missing key, then assigns its value, so existing keys are overwritten and new
        // ones appended. roomOptions must already exist.
        foreach (DictionaryEntry item in hashtable)
        {
            if (!roomOptions.CustomRoomProperties.ContainsKey(item.Key))
            {
                roomOptions.CustomRoomProperties.Add(item.Key, null);
            }
            roomOptions.CustomRoomProperties[item.Key] = item.Value;
        }
    }
    /// <summary>
    /// 设置玩家其他属性
    /// </summary>
    bool SetPlayerOtherProperties(ExitGames.Client.Photon.Hashtable hashtable)
    {
        return PhotonNetwork.LocalPlayer.SetCustomProperties(hashtable);
    }

    /// <summary>
    /// 设置自定义属性key，便于在大厅中显示
    /// </summary>
    void SetCustomRoomPropertiesForLobby()
    {
        // Must run after every room setter, because only keys present at this point are published
        // to the lobby, including the whole question pool under GAME_CONSTANTS.
        List<string> list = new List<string>();
        foreach (DictionaryEntry item in roomOptions.CustomRoomProperties)
        {
            list.Add(item.Key.ToString());
        }
        roomOptions.CustomRoomPropertiesForLobby = list.ToArray();
    }
    /// <summary>
    /// 选择不同游戏设置属性
    /// </summary>
    void SetGameProperties()
    {
        // Matches exact game-type strings. Any other type keeps whatever GAME_CONSTANTS holds
        // after the JSON merge, initially "".
        switch (PKManager.Instance.currentGameType)
        {
            case "PK Car":
                SetRacingGameProperties();
                break;
            case "Trade War":
                SetTradeWarQue();
                break;
            case "Missile Defense":
                SetMDQue();
                break;
            default:
                break;
        }
    }
    #region —————— PK贸易战 题库设置 ——————
    /// <summary>
    /// 获取选择的所有课本的单词
    /// </summary>
    void GetWordData()
    {
        // Deduplication compares the prefixed string. If RecordType.WORD is n, "apple" is stored
        // as "n_apple", so the same text can still appear once as a word and once as a sentence.
        foreach (var unit in PKManager.Instance.GetBookWordDatas())
        {
            foreach (var item in unit.units)
            {
                foreach (var word in item.words)
                {
                    if (!QueList.Contains(((int)RecordType.WORD) + "_" + word))
                    {
                        QueList.Add(((int)RecordType.WORD) + "_" + word);
                    }
                }
            }
        }
    }
    /// <summary>
    /// 获取选择的所有课本中的情景对话
    /// </summary>
    void GetDialog()
    {
        foreach (var unit in PKManager.Instance.GetBookWordDatas())
        {
            foreach (var item in unit.units)
            {
                foreach (var dialog_id in item.dialogueids)
                {
                    // The dialogue returned by Data.FindDialogue is dereferenced without a check.
                    // Each line is trimmed before both the duplicate test and the add.
                    DialogueObj tempDialog = Data.FindDialogue(dialog_id);
                    foreach (Lines sentence in tempDialog.lines)
                    {
                        if (!QueList.Contains(((int)RecordType.SENTENCE) + "_" + sentence.line.Trim()))
                        {
                            QueList.Add(((int)RecordType.SENTENCE) + "_" + sentence.line.Trim());
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// 获取选择的所有课本中的文章
    /// </summary>
    void GetParagraph()
    {
        foreach (var unit in PKManager.Instance.GetBookWordDatas())
        {
            foreach (var item in unit.units)
            {
                foreach (var paragraph_id in item.paragraphids)
                {
                    ParagraphData.ParagraphObj tempData = Data.FindParagraphData(paragraph_id);
                    int tempType = (int)RecordType.SENTENCE;
                    foreach (var sentence in tempData.sentences)
                    {
                        // Paragraph sentences use the SENTENCE prefix, so a sentence already added
                        // from a dialogue is not added again.
                        string tempstr = tempType + "_" + DisSen(sentence);
                        if (!QueList.Contains(tempstr))
                        {
                            QueList.Add(tempstr);
                        }
                    }
                }
            }
        }

    }
    string DisSen(string str)
    {
        // Removes every two-character sequence backslash-p, then trims; "Hi.\p " becomes "Hi.".
        return str.Replace("\\p", "").Trim();
    }
    /// <summary>
    /// 设置PK贸易战的题库
    /// </summary>
    void SetTradeWarQue()
    {
        // Sources are gathered in the order dialogue, paragraph, word, into a fresh list.
        QueList = new List<string>();
        if (PKManager.Instance.IsHave_Dialogue)
        {
            GetDialog();
        }
        if (PKManager.Instance.IsHave_Paragraph)
        {
            GetParagraph();
        }
        if (PKManager.Instance.IsHave_Word)
        {
            GetWordData();
        }

        // Entries are joined with "|": ["x_a","y_b"] becomes "x_a|y_b". An empty pool leaves
        // GAME_CONSTANTS unchanged, and CreateRoom then stops at IsEnableCreatRoom.
        if (QueList.Count > 0)
        {
            string tempstr = QueList[0];
            for (int i = 1; i < QueList.Count; i++)
            {
                tempstr += "|" + QueList[i];
            }

            ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable
            {
                { Constants.GAME_CONSTANTS, tempstr }
            };
            SetRoomOtherProperties(hashtable);
        }
    }
    /// <summary>
    /// 是否允许创建房间
    /// </summary>
    /// <returns></returns>
    bool IsEnableCreatRoom()
    {
        if (QueList.Count <= 0)
        {
            // The message is chosen from the flags alone. With both dialogue and paragraph on, it
            // names both; with paragraph only, it names paragraph. Every other combination,
            // word-only included, shows the dialogue message.
            if (PKManager.Instance.IsHave_Dialogue && PKManager.Instance.IsHave_Paragraph)
            {
                dialogBox.Show("提示", "当前选择的课本中没有【文章】和【对话】，请重新选择", (index) =>
                {
                    dialogBox.Close();
                }, "确定");
            }
            else if (PKManager.Instance.IsHave_Paragraph)
            {
                dialogBox.Show("提示", "当前选择的课本中没有【文章】，请重新选择", (index) =>
                {
                    dialogBox.Close();
                }, "确定");
            }
            else
            {
                dialogBox.Show("提示", "当前选择的课本中没有【对话】，请重新选择", (index) =>
                {
                    dialogBox.Close();
                }, "确定");
            }
            return false;
        }
        return true;
    }
    #endregion
    #region —————— 导弹防御题库设置 ——————
    void SetMDQue()
    {
        // GetBookWords replaces words, so the pool comes from the selected books; ["red","blue"]
        // becomes "red|blue".
        words.Clear();
        GetBookWords();
        // With no words from the chosen books the pool stays "".
        string tempstr = words.Count > 0 ? words[0] : "";
        for (int i = 1; i < words.Count; i++)
        {
            tempstr += "|" + words[i];
        }
        ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable
        {
            { Constants.GAME_CONSTANTS, tempstr }
        };
        SetRoomOtherProperties(hashtable);
    }
    #endregion
    #region —————— 赛车游戏题库设置 ——————
    void SetRacingGameProperties()
    {
        // words is replaced by GetBookWords here too, so CreateRoom's later words.Count check
        // reflects the selected books.
        GetBookWords();
        // Same as the missile pool: with no words from the chosen books the pool stays "".
        string tempstr = words.Count > 0 ? words[0] : "";
        for (int i = 1; i < words.Count; i++)
        {
            tempstr += "|" + words[i];
        }
        ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable
        {
            { Constants.GAME_CONSTANTS, tempstr }
        };
        SetRoomOtherProperties(hashtable);
    }
    #endregion
    /// <summary>
    /// 设置玩家属性
    /// </summary>
    public void SetPlayerProperties()
    {
        // The JSON player properties are applied even when the base properties were not accepted.
        if (SetPlayerBaseProperties())
        {
            Debug.Log("+++++++++++++++++++++++++++玩家基本属性设置成功");
        }
        GetPropertiesFromJson_Player(PKManager.Instance.currentGameType);
    }
    /// <summary>
    /// 设置房间属性
    /// </summary>
    public void SetRoomProperties()
    {
        // Order matters. The base setter creates roomOptions, JSON room properties are merged over
        // it, the game pool then overwrites GAME_CONSTANTS, and the lobby key list is built last.
        SetRoomBaseProperties();

        GetPropertiesFromJson_Room(PKManager.Instance.currentGameType);
        SetGameProperties();

        SetCustomRoomPropertiesForLobby();
    }

    /// <summary>
    /// 将List<PKGamePropertiesData.Property>转成 Hashtable
    /// </summary>
    /// <returns></returns>
    ExitGames.Client.Photon.Hashtable ListToHashtable(List<PKGamePropertiesData.Property> list)
    {
        // A key repeated in the list makes Hashtable.Add throw.
        ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();
        foreach (var item in list)
        {
            hashtable.Add(item.key, item.value);
        }

        return hashtable;
    }

    private void GetPropertiesFromJson_Player(string gameid)
    {
        PKGamePropertiesData.PKGameProperties gameProperties = null;
        // Extra player properties are sent only when the JSON entry has a non-empty
        // player_properties list. The && order means SetPlayerOtherProperties is never called for
        // an empty list.
        if (Data.propertiesData.GetGameProperties(gameid, out gameProperties))
        {
            if (gameProperties.player_properties != null && gameProperties.player_properties.Count > 0 && SetPlayerOtherProperties(ListToHashtable(gameProperties.player_properties)))
            {
                Debug.Log("--------------------玩家其他属性设置成功");
            }
        }
        else
        {
            Debug.Log("【" + gameid + "】" + "<color=red>该游戏属性没有添加到json中</color>");
        }

    }
    private void GetPropertiesFromJson_Room(string gameid)
    {
        PKGamePropertiesData.PKGameProperties gameProperties = null;
        if (Data.propertiesData.GetGameProperties(gameid, out gameProperties))
        {
            if (gameProperties.room_properties != null && gameProperties.room_properties.Count > 0)
            {

                // JSON room properties can overwrite base keys, but GAME_CONSTANTS is overwritten
                // again by SetGameProperties for the three named game types.
                SetRoomOtherProperties(ListToHashtable(gameProperties.room_properties));
            }
        }
        else
        {
            Debug.Log("【" + gameid + "】" + "<color=red>该游戏属性没有添加到json中</color>");
        }

    }
    #endregion

    /// <summary>
    /// 创建房间
    /// </summary>
    public void CreateRoom()
    {
        // Room and player properties are built and sent before validation, so a blocked attempt
        // has still updated the local player's properties.
        SetRoomProperties();
        SetPlayerProperties();
        // Trade War is checked for an empty pool, and the two word games for no words.
        if (PKManager.Instance.currentGameType == "Trade War" && !IsEnableCreatRoom())
        {
            return;
        }
        // For the two word games, an empty word list from the selected books stops creation with a
        // dialog.
        if ((PKManager.Instance.currentGameType == "PK Car" || PKManager.Instance.currentGameType == "Missile Defense") && words.Count <= 0)
        {
            dialogBox.Show("提示", "当前选择的课本中没有【单词】，请重新选择", (index) =>
            {
                dialogBox.Close();
            }, "确定");
            return;
        }

        Debug.Log("准备创建房间：" + PhotonNetwork.CurrentLobby.Name
            + "   " + PKManager.Instance.IsHave_Dialogue + "  " + PKManager.Instance.IsHave_Paragraph + "  " + PKManager.Instance.IsHave_Word);
        if (PhotonNetwork.InLobby)
        {
            if (!PhotonNetwork.InRoom)
            {
                // The room name is "<name>_<account><timestamp>", with no separator between
                // account and timestamp.
                PhotonNetwork.CreateRoom(createRoomCtrl.GetRoomName() + "_" + Data.loginData.data.account + Tools.GetTimeStamp(true), roomOptions, PhotonNetwork.CurrentLobby);
            }
            else
            {
                Debug.Log("已经在房间中");
            }
        }
        else
        {
            //需要在大厅里面才行
            Debug.Log("当前不在大厅");
            // Outside a lobby, creation is stored and run by OnJoinedLobby after rejoining
            // CurrentLobby. The lambda reads roomOptions when it runs, which is after the build
            // done above.
            isJoinRoom = true;
            JoinRoomAction = () =>
            {
                PhotonNetwork.CreateRoom(createRoomCtrl.GetRoomName() + "_" + Data.loginData.data.account + Tools.GetTimeStamp(true), roomOptions, PhotonNetwork.CurrentLobby);
            };

            if (!PhotonNetwork.JoinLobby(PhotonNetwork.CurrentLobby))
            {
                Debug.Log("加入大厅失败: " + PhotonNetwork.IsConnected + "    " + (PhotonNetwork.Server == ServerConnection.MasterServer));
            }
        }
    }
    #endregion
    /// <summary>
    /// Called from both connection paths so that every game item reacts to the connection.
    /// </summary>
    public void EnableCrateOrJoin()
    {
        foreach (var item in pKHall_GameItems)
        {
            item.OnConnected();
        }
    }
    /// <summary>
    /// 返回按钮点击事件
    /// </summary>
    public void OnBackButtonClicked()
    {
        // The scene change happens in OnDisconnected, not here.
        PhotonNetwork.Disconnect(); // 断开连接
    }
    /// <summary>
    /// 加入房间 按钮点击
    /// </summary>
    public void OnJoingRoomButtonClicked()
    {
        // Inside a lobby, only the pending panel switch is cleared; the panels are left as they
        // are.
        if (PhotonNetwork.InLobby)
        {
            JoinLobbyAction = null;
        }
        else
        {
            Debug.Log("当前不在大厅");
            JoinRoomAction = null;
            // The select-game panel shows until the school lobby is joined, and then
            // JoinLobbyAction swaps it for the join panel. JoinRoomAction is cleared first so no
            // deferred room creation runs.
            selectGamePanelObj.gameObject.SetActive(true);
            createRoomCtrl.gameObject.SetActive(false);
            joinRoomCtrl.gameObject.SetActive(false);
            isJoinLobby = true;
            JoinLobbyAction = () =>
            {
                selectGamePanelObj.gameObject.SetActive(false);
                createRoomCtrl.gameObject.SetActive(false);
                joinRoomCtrl.gameObject.SetActive(true);
            };
            PhotonNetwork.JoinLobby(new TypedLobby(Data.loginData.data.school, LobbyType.Default));
        }
    }
    /// <summary>
    /// 进入某游戏的大厅
    /// </summary>
    public void OnEnterGameLobby()
    {
        // "PK Car" skips the microphone check. Every other type, unknown ones included, needs
        // UseMicrophone to report available.
        switch (PKManager.Instance.currentGameType)
        {
            case "PK Car":

                break;
            default:
                if (!UseMicrophone.Instance.IsAvailable())
                {
                    micDialogueBox.Show("麦克风", "检测到麦克风不可用，请检查麦克风设备是否可以正常使用。", "确定");
                    Debug.Log("没有麦克风，不准进入【" + PKManager.Instance.currentGameType + "】");
                    return;
                }
                break;
        }
        // The join panel is shown as soon as the join request is accepted, before OnJoinedLobby
        // fires.
        if (PhotonNetwork.JoinLobby(PhotonNetwork.CurrentLobby))
        {
            joinRoomCtrl.gameObject.SetActive(true);
            Debug.Log("-------------OnEnterGameLobby-------------");
        }
        else
        {
            Debug.Log("加入大厅失败: " + PhotonNetwork.IsConnected + "    " + (PhotonNetwork.Server == ServerConnection.MasterServer));
        }
    }
    /// <summary>
    /// 退出游戏按钮点击
    /// </summary>
    public void OnQuitButtonClicked()
    {
        SceneManager.LoadScene("PKMain");
    }
    /// <summary>
    /// 麦克风测试
    /// </summary>
    public void OnMicphoneCheck()
    {
        micphoneCheckCtrl.Show("麦克风测试");
    }
    #region —————— 权限相关 ——————
    /// <summary>
    /// Cached panel, so it is created on the first Hint call and reused afterwards.
    /// </summary>
    RectTransform hintObj;
    public void Hint(string hintText)
    {
        if (hintObj == null)
        {
            // The panel is parented to the object named "Canvas". If none exists, canvas is null
            // and canvas.transform throws.
            GameObject canvas = GameObject.Find("Canvas");
            string path = Constants.pathPrefabRes + "HintPanel_Permission";

            hintObj = Instantiate<GameObject>(Resources.Load<GameObject>(path), canvas.transform).GetComponent<RectTransform>();

            hintObj.gameObject.transform.SetAsLastSibling();
        }
        hintObj.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = hintText;

        // Keeps the current x and tweens y to -250 over 0.02 seconds.
        hintObj.DOAnchorPos(new Vector2(hintObj.GetComponent<RectTransform>().anchoredPosition.x, -250), 0.02f);
    }
    #endregion
}
