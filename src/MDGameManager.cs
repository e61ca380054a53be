/*
 * Runs one networked match on each client: it counts down the clock, spawns targets periodically,
 * records the local player's spoken answer and shares results through player and room properties.
 * Actions are batched in ChangeList and pushed with UpdateData (player properties) or RoomUpdate
 * (room properties). ChangeAtt and OnRoomPropertiesUpdate then apply the incoming changes on every
 * client through MDTools. StartGame starts the coroutines after the loading panel closes, and
 * GameOver stops them, uploads the result and loads the result scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
using Photon.Realtime;
using Photon.Pun;
using TMPro;
using UnityEngine.UI;
using static AILayer.AiEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MDGameManager : PKGameManager_Base
{
    static MDGameManager _instance;
    static public MDGameManager Get
    {
        get { return _instance; }
    }

    private int Num_Time = 300;
    private int _time;
    int GameTime
    {
        get { return _time; }
        set
        {
            _time = value;
            // Shows minutes and zero-padded seconds, so 125 displays as 2:05.
            TimeBar.text = _time / 60 + ":" + (_time % 60).ToString("d2");
        }
    }
    public Text TimeBar;
    public MDAudio _audio;

    /// <summary>
    /// Pending key/value changes. Whichever of UpdateData or RoomUpdate runs next sends and clears
    /// all of them, so player and room keys must not be mixed before a send.
    /// </summary>
    Hashtable ChangeList = new Hashtable();
    bool IsMaster;
    public GameObject RecordHint;
    public MDTools _tools;
    bool IsGame;

    float BronTime = 5.5f;
    AudioSource Recorder;


    WaitForSeconds one = new WaitForSeconds(1);



    int MicSecond;
    bool IsRecord;
    int Frequency = 16000;

    public GameObject BTape;
    public GameObject RTape;
    public GameObject RecordStopBtn;
    GameObject RecordBar
    {
        get
        {
            if (MDData.Team == MDTeam.Blue)
            {
                return BTape;
            }
            else
            {
                return RTape;
            }
        }
    }
    string ReText;
    float timer;
    string Rid;


    PKSelfReportData reportData = new PKSelfReportData();

    private int StartTime;
    private int TimeSpent;
    private void Awake()
    {
        _instance = this;
        Recorder = GetComponent<AudioSource>();

        StartTime = int.Parse(Tools.GetTimeStamp(true));
        TimeSpent = 0;
        // Counts seconds from Awake, so TimeSpent includes loading time; the count is cancelled in
        // GameOver.
        InvokeRepeating("StatiGameTime", 0, 1.0f);

        reportData.words = new List<string>();
    }


    public override void Start()
    {
        // This sets the field rather than GameTime, so TimeBar is first written on the first tick.
        _time = Num_Time;
        IsMaster = PhotonNetwork.LocalPlayer.IsMasterClient;
        base.Start();
        MDData.DataInit();
        SetDelegate(ChangeAtt);
        _tools = MDTools.Get;
        _tools.DataInit();
        MDmissile.ClickAction = SetQue;
        MDmissile.speed_blue = 10;
        MDmissile.speed_red = 10;
    }
    void SetData(object key, object value)
    {
        if (ChangeList.ContainsKey(key))
        {
            ChangeList[key] = value;
        }
        else
        {
            ChangeList.Add(key, value);
        }
    }
    void UpdateData()
    {
        ChangeLocalProperties(ChangeList);
        ChangeList.Clear();
    }
    void RoomUpdate()
    {

        ChangeRoomProperties(ChangeList);
        ChangeList.Clear();
    }
    public void RemoveRc(string state, string id)
    {
        if (IsMaster)
        {
            // Only the master writes room removals. The value is "team|id", and
            // OnRoomPropertiesUpdate splits it back: "0|abc" removes id abc from the team whose
            // enum value is 0.
            SetData("Remove", state + '|' + id);
            RoomUpdate();
        }
    }
    public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
    {
        base.OnRoomPropertiesUpdate(propertiesThatChanged);
        if (propertiesThatChanged.ContainsKey("Remove"))
        {
            if (propertiesThatChanged["Remove"].ToString() != "-1")
            {
                Debug.Log("扣分！");
            }
            string[] rindex = propertiesThatChanged["Remove"].ToString().Split('|');
            RemoveScore((MDTeam)int.Parse(rindex[0]), rindex[1]);
            
        }
        // The master sets Move after a spawn when MDTools.JudeB returns true, and every client
        // then rotates its spawn points together.
        if (propertiesThatChanged.ContainsKey("Move") && bool.Parse(propertiesThatChanged["Move"].ToString()))
        {
            _tools.BronMove();
        }
    }
    /// <summary>
    /// Registered with SetDelegate, this receives (player id, key, value) and dispatches on the key
    /// names written by SetData here. A value of "-1" is skipped for the keys that carry an id or a
    /// team.
    /// </summary>
    private void ChangeAtt(string id, object key, object value)
    {
        switch (key.ToString())
        {
            case "Bron":
                if (value.ToString() != "-1")
                {
                    BronMS(id, value.ToString());
                }
                break;
            case "Select":
                if (value.ToString() != "-1")
                {
                    _tools.GetMs(value.ToString()).SetSelect(id);
                }
                break;
            case "SelectCancel":
                if (value.ToString() != "-1")
                {
                    _tools.GetMs(value.ToString()).CancelSelect(id);
                }
                break;
            case "Win":
                if (value.ToString() != "-1")
                {
                    AnswerRight(id, value.ToString());
                }
                break;
            case "Add":
                if (value.ToString() != "-1")
                {
                    AddScore(id, (MDTeam)int.Parse(value.ToString()));
                }
                break;
            case "Recording":
                playersUIManager.GetComponent<TWGamePlayersManager>().PlayerPropretiesUpdate(id,key.ToString(),value.ToString());
                break;
            case "RecordScore":
                playersUIManager.GetComponent<TWGamePlayersManager>().PlayerPropretiesUpdate(id, key.ToString(), value.ToString());
                break;
            default:
                Debug.Log("没有这个值：" + key);
                break;
        }
    }

    /// <summary>
    /// Spawns target que for the given player's attacker and marks it as spawned. Only the master
    /// then checks JudeB, so Move is written once per room.
    /// </summary>
    private void BronMS(string id, string que)
    {
        MDAtt att = _tools.GetAtt(id);
        _tools.BronMs(att, que);
        att.isBron = true;
        if (IsMaster)
        {
            JudeB();
        }
    }
    void JudeB()
    {
        if (_tools.JudeB())
        {
            SetData("Move", true);
            RoomUpdate();
        }
    }
    private void AnswerRight(string id, string msId)
    {
        _tools.GetMs(msId).SetWin(_tools.GetHead(id));
    }
    private void AddScore(string id, MDTeam type)
    {
        _tools.SetScore(id);
        _tools.SAdd(type);
    }
    private void RemoveScore(MDTeam type, string id)
    {
        _tools.SRemove(type, id);
    }
    public override void StartGame()
    {
        base.StartGame();
        if (playersUIManager != null)
        {
     
            playersUIManager.GetComponent<TWGamePlayersManager>().InitPlayers(PhotonNetwork.PlayerList);
        }
        
        // The gameplay flags and both coroutines start only in the callback, after the loading
        // panel's close animation.
        StartCoroutine(LoadingBar.Close(() =>
        {
            
            IsGame = true;
            MDmissile.IsGame = true;
            StartCoroutine("TimeDown");
            StartCoroutine("MSBron");
        }));
    }
    IEnumerator TimeDown()
    {
        // Ticks once a second until the clock reaches zero or GameOver clears IsGame. GameOver is
        // guarded by IsGame, so reaching it from here after an earlier end does nothing.
        while (GameTime > 0 && IsGame)
        {
            yield return one;
            GameTime--;
        }
        GameOver();
    }
    /// <summary>
    /// MS运动
    /// </summary>
    /// <returns></returns>
    IEnumerator MSBron()
    {
        // Each cycle waits a random 0 to 0.8 s, publishes the next target from GetQue as Bron,
        // then waits BronTime (5.5 s), so spawns come every 5.5 to 6.3 s.
        int i = 0;
        while (IsGame)
        {
            i++;
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.8f));
            SetData("Bron", _tools.GetQue());
            UpdateData();
            yield return new WaitForSeconds(BronTime);
        }
    }
    /// <summary>
    /// 当A队员选择题目后
    /// </summary>
    /// <param name="que"></param>
    private void SetQue(string que, string id)
    {
        // Set as MDmissile.ClickAction in Start. Stores the prompt and id for CallBack, blocks
        // further clicks and announces the selection before recording.
        ReText = que;
        Rid = id;
        _tools.NoClick(true);
        SetData("Select", id);
        UpdateData();
        RecordBegin();
    }
    /// <summary>
    /// 开始录音
    /// </summary>
    public void RecordBegin()
    {

        // A second call while recording acts as a stop toggle.
        if (IsRecord)
        {
            RecordStop();
            return;
        }

        // Without a microphone, the selection is released, clicks are re-enabled and a hint is
        // shown instead of recording.
        if (Microphone.devices.Length == 0)
        {
            _tools.GetMs(Rid).AnswerOver();
            SetData("SelectCancel", Rid);
            UpdateData();
            RecordHint.SetActive(true);
            _tools.NoClick(false);
            return;
        }
        RecordBar.transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
        RecordBar.SetActive(true);
        RecordStopBtn.SetActive(true);
        IsRecord = true;
        // The record length comes from the prompt text, truncated to whole seconds, and timer
        // counts it down in Update.
        MicSecond = (int)Tools.GetRecordTime(ReText);
        timer = MicSecond;

        PKAiEngineManager.Get.StartRecord(ReText, RecordType.WORD, MicSecond, null);
        SetData("Recording", "true");
        UpdateData();
    }
    /// <summary>
    /// 停止录音
    /// </summary>
    void RecordStop()
    {
        RecordBar.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        IsRecord = false;
        SetData("Recording", "false");
        UpdateData();
        PKAiEngineManager.Get.StopRecord();

    }
    private void Update()
    {
        if (IsRecord)
        {
            timer -= Time.deltaTime;
            // Progress is elapsed time over total: with MicSecond 4 and timer 1 the bar is 0.75
            // full. The timer <= 0 branch runs first, so a MicSecond of 0 stops at once without
            // dividing.
            if (timer <= 0)
            {
                RecordStop();
            }
            else
            {
                RecordBar.transform.GetChild(0).GetComponent<Image>().fillAmount = 1 - timer / MicSecond;
            }
            if (Input.GetKeyDown(KeyCode.Space))
            {
                RecordStop();
            }
        }

    }

    /// <summary>
    /// 地鼠销毁移除
    /// </summary>
    /// <param name="type"></param>
    public void Close(MDTeam type)
    {
        SetData("Remove", type.GetHashCode());
        UpdateData();
    }

    /// <summary>
    /// 录音结果回调
    /// </summary>
    public override void CallBack()
    {
        // Called when a recording result arrives: releases the selection and checks the engine's
        // Overall score with JudeScore. A pass publishes Win, Add (the local team as an integer)
        // and RecordScore "0|score", and plays the right-answer sound. A miss publishes "1|score"
        // and adds the prompt to the report list once. All keys go out in the single UpdateData at
        // the end.
        base.CallBack();

        RecordBar.SetActive(false);
        RecordStopBtn.SetActive(false);
        _tools.NoClick(false);
        SetData("SelectCancel", Rid);
        _tools.GetMs(Rid).AnswerOver();
        if (_tools.JudeScore(Rid, PKAiEngineManager.Get.Overall))
        {
            SetData("Win", Rid);
            SetData("Add", MDData.Team.GetHashCode());
            SetData("RecordScore", "0|" + PKAiEngineManager.Get.Overall.ToString());

            _audio.GetRight();
            reportData.words.Remove(Rid);
        }
        else
        {
            SetData("RecordScore", "1|" + PKAiEngineManager.Get.Overall.ToString());
            if (!reportData.words.Contains(ReText))
            {
                reportData.words.Add(ReText);
            }
        }
        UpdateData();
    }
    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        base.OnPlayerLeftRoom(otherPlayer);
        playersUIManager.GetComponent<TWGamePlayersManager>().PlayerPropretiesUpdate(otherPlayer.UserId,"Leave","1");
        // Ends the match if all remaining players share the first player's group, meaning one team
        // has left. Otherwise IsMaster is refreshed, since the master client may have changed.
        var temp = PhotonNetwork.PlayerList[0].CustomProperties[Constants.PLAYER_GROUP];
        for (int i = 0; i < PhotonNetwork.PlayerList.Length; i++)
        {
            if (!object.Equals(temp, PhotonNetwork.PlayerList[i].CustomProperties[Constants.PLAYER_GROUP]))
            {
                IsMaster = PhotonNetwork.LocalPlayer.IsMasterClient;
                return;
            }
        }
        GameOver();
    }
    void GameOver()
    {
        // The IsGame guard makes the body run once, even though both TimeDown and OnPlayerLeftRoom
        // call GameOver. StopCoroutine by name works because both coroutines were started by name.
        if (IsGame)
        {
            MDmissile.IsGame = false;
            IsGame = false;
            StopCoroutine("TimeDown");
            StopCoroutine("MSBron");
            CancelInvoke("StatiGameTime");
            int TotalWord = _tools.OverScore();
            // The result scene loads whether or not the upload succeeded; a failure is only
            // logged.
            StartCoroutine(PKRankData.SaveTeamRank(PKManager.Instance.currentGameType, PhotonNetwork.CurrentRoom.CustomProperties[PKGameHallCtrl.ROOM_ID].ToString(), _tools.GetSaveData(), _tools.GetName(), _tools.GetScore(true), StartTime, TimeSpent, TotalWord, reportData,PhotonNetwork.CurrentRoom.CustomProperties[Constants.GAME_BOOKS].ToString(), (b) =>
            {
                if (b == false)
                {
                    Debug.Log("分数上传失败！");
                }

                LoadGameResultScene();
            }));

        }
    }

    private void StatiGameTime()
    {
        TimeSpent++;

    }
}
