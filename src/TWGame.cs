/*
 * Runs the networked round loop of the area-capture match on top of PKGameManager_Base. Every
 * client keeps a TWAtt per player and reacts to Photon room and player property changes. The
 * master assigns starting areas, and once every player has set Ready it publishes the next
 * GameState. Each client turns that state into the decide countdown, the recorded loot attempt, or
 * the settlement where captures are animated and scores updated. After the last round, or when a
 * team has no areas, GameOver uploads the result. The class also handles mouse-wheel zoom and
 * supplies the drag limits used by TWDragMap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static AILayer.AiEngine;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class TWGame : PKGameManager_Base
{
    /// <summary>
    /// Set in Awake. TWDragMap reaches JudePos through this reference.
    /// </summary>
    public static TWGame Get;
    /// <summary>
    /// The int value of each member is sent as the State room property, so the member order must
    /// match on every client.
    /// </summary>
    private enum GameState
    {
        Idle,
        Ready,
        Decide,
        Loot,
        Close,
        Over
    }

    /// <summary>
    /// The state the master publishes once all players are ready. It is set locally before each
    /// SetPlayerData("Ready").
    /// </summary>
    private GameState _State_Next;
    public Text RoundText;
    public TextMeshProUGUI TimeText;

    private int _nowround;
    /// <summary>
    /// Setting the round also refreshes the round label, shown against Num_Round.
    /// </summary>
    private int Round_Now
    {
        get { return _nowround; }
        set
        {
            _nowround = value;
            RoundText.text = "回合：" + Round_Now +"/"+ Num_Round;
        }
    }
    private float _timedown = 5f;
    private float time_Down
    {
        get { return _timedown; }
        set
        {
            _timedown = value;
            TimeText.text = _timedown+"";
        }
    }
    /// <summary>
    /// A single cached one-second wait that Decide reuses for every tick.
    /// </summary>
    private WaitForSeconds _Time_one = new WaitForSeconds(1f);
    public TextMeshProUGUI BScore;
    public TextMeshProUGUI RScore;
    public TWTool _Tool;
    public Dictionary<string, TWAtt> AllAtt;
    public TWCamera _cam;
    public GameObject BoutBar;
    public TWLootBar LootBar;
    public GameObject BoutCam;
    public GameObject RecordHint;
    private int StartTime;
    private int TimeSpent;
    /// <summary>
    /// Players who won their capture this round. ListDis fills it, and LootClose takes one player
    /// per animation.
    /// </summary>
    private Queue<TWAtt> _GameStep = new Queue<TWAtt>();
    //写音频
    private int Frequency = 16000;
    /// <summary>
    /// Words and sentences the local player scored below 70 on. It is sent with the result in
    /// GameOver.
    /// </summary>
    PKSelfReportData selfData=new PKSelfReportData();
    private bool isWord=true;
    private void StatiGameTime()
    {
        TimeSpent++;
    }
    private void Awake()
    {
        Get = this;
        TimeSpent = 0;
        // Adds one second per second from Awake onward. The total is passed as TimeSpent to the
        // rank upload.
        InvokeRepeating("StatiGameTime", 0, 1);
    }
    /// <summary>
    /// Match length in rounds and decide-phase length in seconds.
    /// </summary>
    private static int Num_Round = 20;
    private static float Num_Time = 5;
    private bool IsMaster;
    private bool IsReady;
    /// <summary>
    /// One scratch table is reused for every property send. It is cleared after each send, so every
    /// update carries a single key and the next Add does not hit a duplicate key.
    /// </summary>
    static Hashtable PlayerData = new Hashtable();

    private void SetPlayerData(object key, object value)
    {
        PlayerData.Add(key, value);
        ChangeLocalProperties(PlayerData);
        PlayerData.Clear();
    }
    private void SetRoomData(object key, object value)
    {
        PlayerData.Add(key, value);
        ChangeRoomProperties(PlayerData);
        PlayerData.Clear();
    }
    public override void OnPlayerPropertiesUpdate(Player targetPlayer, ExitGames.Client.Photon.Hashtable changedProps)
    {
        base.OnPlayerPropertiesUpdate(targetPlayer, changedProps);
        foreach (System.Collections.DictionaryEntry item in changedProps)
        {
            string key = item.Key.ToString();
            switch (key)
            {
                // The value is "start|target" area ids. The target is marked as looted for that
                // player's team, and the loot bar is refreshed.
                case "LootArea":
                    TWAtt att = AllAtt[targetPlayer.UserId];
                    string[] areas = item.Value.ToString().Split('|');
                    att.StartArea = _Tool.GetArea(int.Parse(areas[0]));
                    att.LootArea = _Tool.GetArea(int.Parse(areas[1]));
                    
                    att.LootArea.SetLootNum();
                    _Tool.SetLoot(att.LootArea.ID, att.team);
                    LootBar.UpdateLoot();
                    break;
                // Marks the player as ready and sets IsReady, so the master's Update checks
                // whether everyone is ready.
                case "Ready":
                    AllAtt[targetPlayer.UserId].GetReady();
                    Debug.Log(targetPlayer.NickName+"已准备！");
                    IsReady = true;
                    break;
                // The value is the score published by CallBack. ListDis later compares these
                // scores between players.
                case "GetArea":
                    AllAtt[targetPlayer.UserId].lootScore = int.Parse(item.Value.ToString());
                    break;
                // Recording, RecordScore and Rest are only forwarded to the player UI.
                case "Recording":
                    playersUIManager.GetComponent<TWGamePlayersManager>().PlayerPropretiesUpdate(targetPlayer.UserId,item.Key.ToString(), item.Value.ToString());
                    break;
                case "RecordScore":
                    playersUIManager.GetComponent<TWGamePlayersManager>().PlayerPropretiesUpdate(targetPlayer.UserId, item.Key.ToString(), item.Value.ToString());
                    break;
                case "Rest":
                    playersUIManager.GetComponent<TWGamePlayersManager>().PlayerPropretiesUpdate(targetPlayer.UserId, item.Key.ToString(), item.Value.ToString());
                    break;
                    default:
                    break;
            }
        }
    }
    public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
    {
        base.OnRoomPropertiesUpdate(propertiesThatChanged);
        // The Init value is "userId|areaId". StartGame on the master writes one per player.
        if (propertiesThatChanged.ContainsKey("Init"))
        {
            string[] areas = propertiesThatChanged["Init"].ToString().Split('|');
            TWAtt tWAtt = AllAtt[areas[0]];
            tWAtt.InitArea = _Tool.GetArea(int.Parse(areas[1]));
            _Tool.SetArea(areas[0], tWAtt.InitArea.ID, tWAtt.team);
        }
        // Begin=1 closes the loading bar, shows the initial scores, moves the camera to the local
        // starting area, and only after that starts the first Decide.
        if (propertiesThatChanged.ContainsKey("Begin"))
        {
            if (propertiesThatChanged["Begin"].ToString() == "1")
            {
                StartCoroutine(LoadingBar.Close(delegate ()
                {
                    BScore.text = TWData.GetBScore.ToString();
                    RScore.text = TWData.GetRScore.ToString();
                    _cam.ShowArea(TWData.SelfAtt.InitArea.transform, delegate ()
                    {
                        StartCoroutine("Decide");
                    });
                }));
            }
        }
        // State carries a GameState as an int. Loot starts the answer phase with StartRecord as
        // the record action, and Close shuts the loot bar and settles the round.
        if (propertiesThatChanged.ContainsKey("State"))
        {
            int a = int.Parse(propertiesThatChanged["State"].ToString());
            switch ((GameState)a)
            {
                case GameState.Idle:
                    break;
                case GameState.Ready:
                    break;
                case GameState.Decide:
                    Debug.Log("-------------决策环节------------");
                    StartCoroutine("Decide");
                    break;
                case GameState.Loot:
                    Debug.Log("-------------抢夺环节------------");
                    StartCoroutine(LootBar.StartAnswer(StartRecord));
                    break;
                case GameState.Close:
                    Debug.Log("-------------结算环节------------");
                    LootBar.Close();
                    ListDis();
                    break;
                case GameState.Over:
                    Debug.Log("游戏结束！");
                    break;
                default:
                    break;
            }
        }
    }
    public override void Start()
    {
        // DataInit runs before base.Start, so AllAtt and SelfAtt already exist when the base class
        // starts.
        DataInit();
        base.Start();
    }
    private void DataInit()
    {
        selfData.words = new List<string>();
        selfData.sentences = new List<string>();
        TWData.Init();
        AllAtt = new Dictionary<string, TWAtt>();
        
        foreach (Player player in PhotonNetwork.PlayerList)
        {
            // Group "1" maps to the blue team, and any other group maps to red.
            if (player.CustomProperties[Constants.PLAYER_GROUP].ToString() == "1")
            {
                AllAtt.Add(player.UserId, new TWAtt(player, TeamType.blue));
            }
            else
            {
                AllAtt.Add(player.UserId, new TWAtt(player, TeamType.red));
            }
        }
        Round_Now = 1;
        if (PhotonNetwork.LocalPlayer.IsMasterClient)
        {
            IsMaster = true;
        }
        else
        {
            IsMaster = false;
        }
        TWData.SelfAtt = AllAtt[PhotonNetwork.LocalPlayer.UserId];
        BScore.text = "0";
        RScore.text = "0";
    }
    /// <summary>
    /// Only the master draws starting areas, because GetInitArea is random and must be decided
    /// once. It broadcasts each draw as Init, then sends Begin.
    /// </summary>
    public override void StartGame()
    {
        TWAudio.Get.Begin();
        foreach (var item in LoadingBar._Icon)
        {
            AllAtt[item.Key].Icon = item.Value;
        }
        _Tool.DataInit();
        if (playersUIManager != null)
            playersUIManager.GetComponent<TWGamePlayersManager>().InitPlayers(PhotonNetwork.PlayerList); ;
        base.StartGame();
        if (IsMaster)
        {
            foreach (var item in AllAtt)
            {
                int area = TWData.GetInitArea(item.Value.team);
                item.Value.AddArea(area);
                SetRoomData("Init", item.Key + "|" + area);
            }
            SetRoomData("Begin", "1");
        }
    }
    /// <summary>
    /// Returns true only when every player is ready, and in that case also resets every player with
    /// ReadyInit for the next phase. If anyone is not ready, nothing is reset.
    /// </summary>
    private bool ReadyOver()
    {
        foreach (var item in AllAtt)
        {
            if (!item.Value.Ready)
            {
                return false;
            }
        }
        foreach (var item in AllAtt)
        {
            item.Value.ReadyInit();
        }
        return true;
    }
    private void Update()
    {
        // Only the master advances the state, and only after a Ready update arrived. Clearing
        // IsReady means the State is sent once per phase.
        if (IsReady && IsMaster && ReadyOver())
        {
            IsReady = false;
            Debug.Log("---------------------全员准备就绪！----------------------------");
            SetRoomData("State", _State_Next.GetHashCode());
        }

        // Wheel up zooms in and wheel down zooms out.
        if (Input.GetAxis("Mouse ScrollWheel") >0 )
        {
            MapUp();
        }
        if (Input.GetAxis("Mouse ScrollWheel") < 0)
        {
            MapDown();
        }
    }
    /// <summary>
    /// Decide phase. The round banner shows for one second with area clicks disabled, then a
    /// Num_Time-second countdown runs with clicks enabled. When the countdown ends, a random area
    /// is looted. It is started by name so that LootArea can stop it with StopCoroutine("Decide").
    /// </summary>
    IEnumerator Decide()
    {
        SetPlayerData("Rest", "1");
        _Tool.AllClick(false);
        time_Down = Num_Time;
        BoutBar.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "第<voffset=-0.5em><size=300%><color=#FF3A00><font=\"Num SDF\">" + Round_Now + "</font></color></size></voffset>回合";
        BoutBar.SetActive(true);
        yield return _Time_one;
        _Tool.AllClick(true);
        BoutBar.SetActive(false);
        for (int i = 0; i < Num_Time; i++)
        {
            yield return _Time_one;
            time_Down--;
        }
        _Tool.AreaClose();
        LootArea(_Tool.GetRandomArea());
    }
    /// <summary>
    /// Commits the local choice: it stops the countdown, assigns a question to the area and shows
    /// it, publishes the start and target ids from TWArea's static fields, and marks the player
    /// ready with Loot as the next state.
    /// </summary>
    public void LootArea(TWArea area)
    {
        StopCoroutine("Decide");
        time_Down = 0;
        area.Que = _Tool.GetQue();
        LootBar.SetData(area);
        LootBar.Show();
        SetPlayerData("LootArea", TWArea.StartArea + "|" + TWArea.EndArea);
        _State_Next = GameState.Loot;
        SetPlayerData("Ready", "1");
    }

    AudioSource RecordS => GetComponent<AudioSource>();
    int MicSecond;
    bool IsRecord=false;
    string NowQue;

    /// <summary>
    /// Works as a toggle, so a press during recording stops it. With no microphone a hint is shown
    /// and nothing is recorded.
    /// </summary>
    public void StartRecord()
    {
        if (IsRecord)
        {
            RecordStop();
            return;
        }
        if(Microphone.devices.Length==0)
        {
            RecordHint.SetActive(true);
            return;
        }
        IsRecord = true;
        // Que[0] holds the RecordType as int text and Que[1] holds the prompt. The recording
        // length is derived from the prompt, as a word or as a sentence.
        if (TWData.SelfAtt.LootArea.Que[0] == RecordType.WORD.GetHashCode().ToString())
        {
            MicSecond = (int)Tools.GetRecordTime(TWData.SelfAtt.LootArea.Que[1],true);
            isWord = true;
        }
        else
        {
            MicSecond = (int)Tools.GetRecordTime(TWData.SelfAtt.LootArea.Que[1],false);
            isWord = false;
        }
        NowQue = TWData.SelfAtt.LootArea.Que[1];
        PKAiEngineManager.Get.StartRecord(Tools.RemoveSentensSymbol(TWData.SelfAtt.LootArea.Que[1]), (RecordType)int.Parse(TWData.SelfAtt.LootArea.Que[0]), MicSecond);
        LootBar.StartRecord(MicSecond);
        SetPlayerData("Recording", "true");
    }
    public void RecordStop()
    {
        IsRecord=false;
        SetPlayerData("Recording", "false");
        PKAiEngineManager.Get.StopRecord();
        LootBar.WaitShow();
    }
    /// <summary>
    /// Runs once the scoring engine returns. It publishes the score and marks the player ready for
    /// Close. A score of 70 or more removes the prompt from the practice lists, and a lower score
    /// adds it once; for example, 65 on a word adds it to words.
    /// </summary>
    public override void CallBack()
    {
        base.CallBack();
        Debug.Log("得分：" + PKAiEngineManager.Get.Overall);
        SetPlayerData("GetArea", PKAiEngineManager.Get.Overall);
        _State_Next = GameState.Close;
        SetPlayerData("Ready", "1");
        if (PKAiEngineManager.Get.Overall >= 70)
        {
            if (isWord)
            {
                selfData.words.Remove(NowQue);
            }
            else
            {
                selfData.sentences.Remove(NowQue);
            }
        }
        else
        {
            if (isWord)
            {
                if (!selfData.words.Contains(NowQue))
                {
                    selfData.words.Add(NowQue);
                }
            }
            else
            {
                if (!selfData.sentences.Contains(NowQue))
                {
                    selfData.sentences.Add(NowQue);
                }
            }
        }
    }
    /// <summary>
    /// Settlement. Players are grouped by target area, each group is sorted by lootScore in
    /// ascending order, and the last (highest) score is offered to the area. If SetScore accepts
    /// it, that player wins the area. For example, with scores 55 and 80 on one area, only the 80
    /// is tried. Winners are queued for animation.
    /// </summary>
    void ListDis()
    {
        Dictionary<TWArea, List<TWAtt>> list = new Dictionary<TWArea, List<TWAtt>>();
        foreach (var item in AllAtt)
        {
            if (!list.ContainsKey(item.Value.LootArea))
            {
                list.Add(item.Value.LootArea, new List<TWAtt>());
            }
            list[item.Value.LootArea].Add(item.Value);
            item.Value.IsLoot = false;
        }
        foreach (var item in list)
        {
            item.Value.Sort(Com);
            if (item.Key.SetScore(item.Value[item.Value.Count - 1].lootScore))
            {
                item.Value[item.Value.Count - 1].IsLoot = true;
            }
        }
        // RecordScore is "0|score" when the local player won and "1|score" otherwise.
        SetPlayerData("RecordScore", (TWData.SelfAtt.IsLoot ? 0 : 1) + "|" +TWData.SelfAtt.lootScore.ToString());

        _GameStep.Clear();
        foreach (var item in AllAtt)
        {
            if (item.Value.IsLoot)
            {
                _GameStep.Enqueue(item.Value);
            }
        }

        _Tool.AllClick(false);
        // After the local result is shown, CloseLoot waits one second and then BoutCamOpen starts
        // the capture animations.
        _Tool.Bout(TWData.SelfAtt.IsLoot, CloseLoot);
    }

    private void CloseLoot()
    {
        Invoke("BoutCamOpen", 1);
    }
    private int Com(TWAtt x, TWAtt y)
    {
        return x.lootScore.CompareTo(y.lootScore);
    }
    private void BoutCamOpen()
    {
        BoutCam.SetActive(true);

        LootClose();
    }
    /// <summary>
    /// Handles one winner per call and passes itself as the completion callback, so captures
    /// animate one after another. The area's monster id, when it names a player, loses the area
    /// before the winner gains it. Once the queue is empty, clicks are restored and scores update
    /// one second later.
    /// </summary>
    public void LootClose()
    {
        if (_GameStep.Count > 0)
        {
            TWAtt att = _GameStep.Dequeue();
            string mon = _Tool.GetArea(att.LootArea.ID).monster;
            if (AllAtt.ContainsKey(mon))
            {
                AllAtt[mon].RemoveArea(att.LootArea.ID);
            }
            att.AddArea(att.LootArea.ID);
            _Tool.LootArea(att.player.UserId,att.Icon, att.team, att.StartArea.ID, att.LootArea.ID, att.lootScore, LootClose);
        }
        else
        {
            BoutCam.SetActive(false);
            _Tool.AllClick(true);
            Invoke("ScoreUpdate", 1);
        }
    }
    /// <summary>
    /// Ends the match when a team has no areas or the round limit is reached. Otherwise it advances
    /// the round and marks the player ready with Decide as the next state.
    /// </summary>
    private void ScoreUpdate()
    {
        _Tool.BoutOver();
        BScore.text = TWData.GetBScore.ToString();
        RScore.text = TWData.GetRScore.ToString();
        if (TWData.IsOver() || Round_Now >= Num_Round)
        {
            GameOver();
            return;
        }
        Round_Now++;
        _State_Next = GameState.Decide;
        SetPlayerData("Ready", "1");

    }
    public void RemoveArea(string mon,int id)
    {
        if (!AllAtt.ContainsKey(mon))
        {
            Debug.LogError("不存在的玩家ID：[" + mon+"]");
            return;
        }
        AllAtt[mon].RemoveArea(id);
    }
    /// <summary>
    /// Clearing IsMaster stops Update from advancing the state. Blue's area count is written into
    /// the first blue player's score property and red's into the first non-blue player's.
    /// </summary>
    public void GameOver()
    {
        Debug.Log("游戏结束！");
        IsMaster = false;
        foreach (Player player in PhotonNetwork.PlayerList)
        {
            if(player.CustomProperties[Constants.PLAYER_GROUP].ToString()=="1")
            {
                player.CustomProperties[Constants.PLAYER_SCORE] = TWData.GetBScore;
                break;
            }
        }
        foreach (Player player in PhotonNetwork.PlayerList)
        {
            if (player.CustomProperties[Constants.PLAYER_GROUP].ToString() != "1")
            {
                player.CustomProperties[Constants.PLAYER_SCORE] = TWData.GetRScore;
                break;
            }
        }
        // win is 1 if the local team leads, -1 if it trails and 0 on a tie. The result scene loads
        // after the upload whether it succeeded or not.
        int win = 0;
        if (TWData.GetBScore > TWData.GetRScore)
        {
            if(TWData.IsTeam(TeamType.blue))
            { win = 1; }
            else
            {win = -1;}
        }
        else if(TWData.GetBScore< TWData.GetRScore)
        {
            if (TWData.IsTeam(TeamType.blue))
            { win = -1; }
            else
            { win = 1; }
        }
            StartCoroutine(PKRankData.SaveTeamRank(PKManager.Instance.currentGameType,
            PhotonNetwork.CurrentRoom.CustomProperties[PKGameHallCtrl.ROOM_ID].ToString(), _Tool.GetSaveData(), _Tool.GetName(), _Tool.GetScore(), StartTime, TimeSpent, win, selfData,PhotonNetwork.CurrentRoom.CustomProperties[Constants.GAME_BOOKS].ToString(),
            (b) =>
            {
                if (!b)
                    Debug.Log("分数上传失败！");
                LoadGameResultScene();
            }));
    }

    /// <summary>
    /// Photon can move the master role when a player leaves, so IsMaster is read again. If every
    /// remaining player is in the same group, the other team is gone and the match ends.
    /// </summary>
    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        base.OnPlayerLeftRoom(otherPlayer);
        playersUIManager.GetComponent<TWGamePlayersManager>().PlayerPropretiesUpdate(otherPlayer.UserId,"Leave", "1");
        if (PhotonNetwork.LocalPlayer.IsMasterClient)
        {
            IsMaster = true;
        }
        else
        {
            IsMaster = false;
        }
        if (AllAtt.ContainsKey(otherPlayer.UserId))
        {
            AllAtt.Remove(otherPlayer.UserId);
        }
        object object1 = PhotonNetwork.PlayerList[0].CustomProperties[Constants.PLAYER_GROUP];
        for (int i = 0; i < PhotonNetwork.PlayerList.Length; i++)
        {
            if (!object.Equals(object1, PhotonNetwork.PlayerList[i].CustomProperties[Constants.PLAYER_GROUP]))
                return;
        }
        GameOver();
    }
    public Camera MapCamera;
    /// <summary>
    /// Map drag limits for the current zoom. They step with each zoom change and are reset by
    /// MapMax.
    /// </summary>
    private float X_min,X_max=200,Y_min=550,Y_max=1030;
    public Transform Map;
    private float size;
    private Vector3 pos;
    /// <summary>
    /// Zooms in by 0.1 per wheel event and widens the limits by fixed steps; for example, size 5
    /// with X_max 200 becomes 4.9 with X_max 215. Once the size is 2 or less, it is clamped to 2
    /// and the limits are set to their widest values.
    /// </summary>
    public void MapUp()
    {
        if(MapCamera.orthographicSize > 2)
        {
            MapCamera.orthographicSize -= 0.1f;
            X_min -= 19;
            X_max += 15;
            Y_min -= 11;
            Y_max += 10;
        }
        else
        {
            MapCamera.orthographicSize = 2f;
            X_min = -570;
            X_max = 650;
            Y_min = 220;
            Y_max = 1330;
        }
    }
    /// <summary>
    /// The mirror of MapUp. Zooms out up to size 5, then clamps the size and restores the narrowest
    /// limits.
    /// </summary>
    public void MapDown()
    {
        if (MapCamera.orthographicSize < 5)
        {
            MapCamera.orthographicSize += 0.1f;
            X_min += 19;
            X_max -= 15;
            Y_min += 11;
            Y_max -= 10;
        }
        else
        {
            MapCamera.orthographicSize = 5f;
            X_min = 0;
            X_max = 200;
            Y_min = 530;
            Y_max = 1030;
        }
    }
    public void MapMax()
    {
        MapCamera.orthographicSize = 5f;
        Map.localPosition = new Vector3(0, 540,0);
        X_min = 0;
        X_max = 200;
        Y_min = 530;
        Y_max = 1030;
    }
    /// <summary>
    /// Turns map limits into limits for Maja by subtracting the drag offset. Because the map sits
    /// at the mouse position plus the offset, clamping Maja keeps the map within X_min..X_max and
    /// Y_min..Y_max.
    /// </summary>
    public void JudePos(ref float max_x,ref float min_x, ref float max_y, ref float min_y,Vector3 pos)
    {
        max_x = X_max - pos.x;
        min_x = X_min - pos.x;
        max_y =Y_max -pos.y;
        min_y = Y_min - pos.y;
    }
}
