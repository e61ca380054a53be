/*
 * Runs a team racing word game over Photon. Start spawns the local car and hooks the player and
 * room property callbacks; StartGame runs a light countdown, after which Read loads the room's
 * word list and shows the prompt for a randomly picked word. Each Enter press checks the typed
 * answer, changes the player's score property and car speed, records missed words and picks the
 * next word. Score property changes come back through PlayerPropertiesChangeCallBack, which
 * recomputes team totals; once a team reaches WORD_COUNT, CalResult ends the game. It then starts
 * the uploads: SaveSelfRank chains into SaveTeamRank, and success loads the result scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Photon.Pun;
using Layer.CALLEVIK;
using LitJson;
using TMPro;
using Photon.Realtime;
using UnityEngine.UI;

public class RacingGameManager : PKGameManager_Base
{
    //起跑预备
    public static bool IsStart = false;
    /// <summary>
    /// Static, so both flags outlive a scene reload; Start resets them before anything in this
    /// class reads them.
    /// </summary>
    public static bool IsEnd = false;
    /// <summary>
    /// Static and only instantiated when null, so a later Start in the same run reuses the existing
    /// car.
    /// </summary>
    public static GameObject LocalPlayerInstance;
    public GameObject carPrefab_0;
    public GameObject carPrefab_1;
    public TextMeshProUGUI readTipText;
    public List<GameObject> readRedObjs = new List<GameObject>();
    public GameObject rulerPanel;

    //底部显示区
    private TextMeshProUGUI wordText;
    public TextMeshProUGUI wordText_Android;
    public TextMeshProUGUI wordText_PC;
    /// <summary>
    /// Miss weight per word: a wrong answer sets it to 3 and a right answer lowers it by 1, not
    /// below 0. UpdateConstant refills the pool from entries above 0, and GetReport lists them.
    /// </summary>
    public Dictionary<string, int> answerWrongWordList = new Dictionary<string, int>();
    /// <summary>
    /// Candidate pool for the next word; a correct answer removes its word, and UpdateConstant
    /// refills an empty pool from answerWrongWordList.
    /// </summary>
    public List<string> words;
    private string word;
    //得分统计
    private int selfAnswerCount;
    private int redAnswerCount;
    private int blueAnswerCount;
    //获取自己属于哪个队
    int SelfTeam;
    /// <summary>
    /// Team total that ends the game, checked in UpdateAnswerCount and shown by InitCount.
    /// </summary>
    private int WORD_COUNT = 30;
    public TextMeshProUGUI wordCountText;
    public TextMeshProUGUI wordCountText1;
    public TextMeshProUGUI blueAnswerCountText;
    public TextMeshProUGUI redAnswerCountText;
    public TMP_InputField inputFiled;
    public GameObject gameOverObj;
    public GameObject quitPanelObj;
    public Text wordsText;

    /// <summary>
    /// Handles kept so each save method can stop a pending upload before it starts another.
    /// </summary>
    Coroutine SaveSelfInfoEnumerator;
    Coroutine SaveTeamInfoEnumerator;

    /// <summary>
    /// The two callbacks passed to SetDelegate receive player and room property changes
    /// respectively.
    /// </summary>
    public override void Start()
    {
        IsStart = false;
        IsEnd = false;
        base.Start();
        CreateLocalPlayer();
        InitCount();
        SetDelegate(new PropertiesUpdate(PlayerPropertiesChangeCallBack), new PropertiesUpdate(RoomPropertiesChangeCallBack));
    }
    private void Update()
    {
        // Both Enter keys submit the answer the same way the on-screen button does.
        if(Input.GetKeyDown(KeyCode.Return)|| Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            OnEnterButtonClicked();
        }
    }
    /// <summary>
    /// 初始化统计
    /// </summary>
    void InitCount()
    {
        blueAnswerCountText.text = "0";
        redAnswerCountText.text = "0";
        selfAnswerCount = 0;
        redAnswerCount = 0;
        blueAnswerCount = 0;
        wordCountText.text = "团队需累计总分：" + WORD_COUNT + "分";
        wordCountText1.text = "团队需累计总分：" + WORD_COUNT + "分";
    }
    //创建本地玩家
    void CreateLocalPlayer()
    {
        // The group property must exist; group 0 picks carPrefab_0 and any other value picks
        // carPrefab_1.
        int group = int.Parse(PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_GROUP].ToString());
        SelfTeam = group;
        GameObject prefab = group == 0 ? carPrefab_0 : carPrefab_1;
        //2. *** 添加预制体到池中 ***
        PhotonNetwork.PrefabPool = new DefaultPool(new Dictionary<string, GameObject>
        {
            { "MyCar0", carPrefab_0 },
            { "MyCar1", carPrefab_1 }
        });
        if (LocalPlayerInstance == null)
        {
            Debug.Log("-------------------------实例化本地");
            // Created through Photon so other clients get a copy; camera follow, lane change,
            // movement and car manager components are added only to this local instance.
            LocalPlayerInstance = PhotonNetwork.Instantiate(prefab.name, prefab.transform.position, Quaternion.identity, 0);

            LocalPlayerInstance.AddComponent<CameraWork>()?.SetFollow(2.5f, 1.5f, 3f);
            LocalPlayerInstance.GetComponent<CameraWork>()?.OnStartFollowing();
            LocalPlayerInstance.AddComponent<RoadChange>();
            LocalPlayerInstance.AddComponent<PlayerCarMove>();
            LocalPlayerInstance.AddComponent<RacingPlayerCarManager>();
            SetBornPoint();
        }

    }
    void SetBornPoint()
    {
        // The spawn slot is the local player's 1-based index in PlayerList; for example, the third
        // listed player gets point 3.
        for (int i = 0; i < PhotonNetwork.PlayerList.Length; i++)
        {
            if (PhotonNetwork.PlayerList[i].IsLocal)
            {
                LocalPlayerInstance.GetComponent<PlayerCarMove>()?.SetBornPoint(i + 1);
                break;
            }
        }

    }
    //准备就绪
    public override void StartGame()
    {
        // Prompts are written to the PC text field, whose parent panel is shown here.
        wordText = wordText_PC;
        wordText.transform.parent.gameObject.SetActive(true);

        base.StartGame();

        playersUIManager.GetComponent<NewRacing.RacingGamePlayersManager>().InitPlayers(PhotonNetwork.PlayerList);
        StartCoroutine(Read());
    }

    /// <summary>
    /// Turns on each light's Green child one second apart and counts the tip down; with 3 lights it
    /// shows 3, 2, 1, 0 over three seconds. If IsStart is already true, the countdown and sounds
    /// are skipped. IsStart is set only afterwards, so Enter is ignored until the countdown ends.
    /// </summary>
    IEnumerator Read()
    {
        int ti =readRedObjs.Count;
        readTipText.text = "请准备(" + ti + ")...";
        if (!IsStart)
        {
            foreach (GameObject item in readRedObjs)
            {
                yield return new WaitForSeconds(1f);
                GameSound.Instance.PlaySecondClip();
                item.transform.Find("Green").gameObject.SetActive(true);
                readTipText.text = "请准备(" + --ti + ")...";
            }
            GameSound.Instance.PlayStartClip();
            // Waits the full start clip before the looping wait clip replaces it.
            yield return new WaitForSeconds(GameSound.Instance.startClip.length);
            GameSound.Instance.GetAudioSource().loop = true;
            GameSound.Instance.PlayWaitClip();
        }
        
        readTipText.transform.parent.gameObject.SetActive(false);
        rulerPanel.SetActive(false);
        IsStart = true;
        GetWords();
        UpdateConstant();
    }

    /// <summary>
    /// The room property GAME_CONSTANTS holds words separated by '|'. Words already in the list are
    /// skipped, so "a|b|a" adds only a and b.
    /// </summary>
    void GetWords()
    {
        string words_Str = PhotonNetwork.CurrentRoom.CustomProperties[Constants.GAME_CONSTANTS].ToString();
        Debug.Log("获取单词表" + words_Str);
        string[] strs = words_Str.Split('|');
        for(int i = 0; i < strs.Length; i++)
        {
            if (!words.Contains(strs[i]))
            {
                words.Add(strs[i]);
            }
        }
    }
    /// <summary>
    /// When the pool is empty and misses have been recorded, it refills the pool with the words
    /// whose weight is above 0, highest weight first. If none is above 0, it uses every recorded
    /// word. It then picks a random word, publishes it as the local player's CURRENT_WORD property
    /// and shows its prompt.
    /// </summary>
    void UpdateConstant()
    {
        
        if (words.Count <= 0 && answerWrongWordList.Count > 0)
        {
            //获取答错最多的单词
            Dictionary<string, int> sortedDic = null;
            DictonarySort(answerWrongWordList, out sortedDic);
            foreach (KeyValuePair<string, int> pair in sortedDic)
            {
                if(pair.Value>0)
                {
                    words.Add(pair.Key);
                }
            }
            //如果没有答错次数，那坡取然后顯示里面的所有词汇，随机一个出来
            if (words.Count <= 0)
            {
                words.AddRange(sortedDic.Keys);
            }
        }
        int random = 0;
            // Integer Random.Range excludes the upper bound, so a non-empty list always yields a
            // valid index.
            random = Random.Range(0, words.Count);
        
        word = words[random];
        
        Player localPlayer = PhotonNetwork.LocalPlayer;
        //Player 可以存储很多自定义属性,提高效率
        ExitGames.Client.Photon.Hashtable curWord = new ExitGames.Client.Photon.Hashtable();
        curWord.Add("CURRENT_WORD", word);
        localPlayer.SetCustomProperties(curWord);
        SetWordConstants(word);
    }
    /// <summary>
    /// Builds a new dictionary whose entries are added in descending value order; reassigning dic
    /// changes only the local parameter, not the caller's dictionary.
    /// </summary>
    void DictonarySort(Dictionary<string,int> dic,out Dictionary<string,int> outDic)
    {
        dic = (from temp in dic orderby temp.Value descending select temp).ToDictionary(pair => pair.Key, pair => pair.Value);
        outDic = new Dictionary<string, int>();
        //Dictionary中的属性是KeyValuePairs，可以用foreach分别遍历
        foreach (var copm in dic)
        {
            outDic.Add(copm.Key, copm.Value);
        }
    }
    /// <summary>
    /// Blank words return before the text is cleared. A word not found in master data leaves the
    /// text empty; otherwise c1, c2 and c3 are shown, each non-null one on its own line. The word
    /// itself is never displayed, only these prompts.
    /// </summary>
    void SetWordConstants(string w)
    {
        if (w == null || w.Trim() == "") return;
        WordData.WordObj sw = Data.FindMasterWord(w);
        wordText.text = "";
        if (sw != null)
        {
            if (sw.c1 != null)
            {
                wordText.text += sw.c1;
            }
            if (sw.c2 != null)
            {
                // A newline is added only after existing text, so a missing c1 does not leave a
                // blank first line.
                if (wordText.text.Trim() != "")
                {
                    wordText.text += "\n" + sw.c2;
                }
                else
                {
                    wordText.text += sw.c2;
                }
            }
            if (sw.c3 != null)
            {
                if (wordText.text.Trim() != "")
                {
                    wordText.text += "\n" + sw.c3;
                }
                else
                {
                    wordText.text += sw.c3;
                }
            }
            StartCoroutine(Tools.UpdateLayout(wordText.transform.parent.GetComponent<RectTransform>(), null));
        }
    }

    /// <summary>
    /// Does nothing before the countdown ends or after the game ends; blank input only clears and
    /// refocuses the field.
    /// </summary>
    public void OnEnterButtonClicked()
    {
        if (!IsStart||IsEnd)
        {
            return;
        }
        
        if (inputFiled.text.Trim() != "")
        {
            if (!PhotonNetwork.LocalPlayer.CustomProperties.ContainsKey(Constants.PLAYER_SCORE))
            {
                Debug.Log("---------------no have PhotonNetwork.LocalPlayer.CustomProperties.ContainsKey(Constants.PLAYER_SCORE)-------------------");
            }
            // A missing score property counts as 0; the check above only logs that case.
            int score = int.Parse(PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_SCORE]?.ToString() ?? "0");
            //解析得分统计
            int group = int.Parse(PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_GROUP].ToString());
            // The answer must match the word exactly, case included, after the input is trimmed.
            if (inputFiled.text.Trim() == word)
            {
                // A right answer scores 1, removes the word from the pool, speeds the car up and
                // lowers the word's miss weight by 1; for example, 3 becomes 2 and 0 stays 0.
                score += 1;
                words.Remove(word);//回答正确，移除该次单词，不再出现；
                selfAnswerCount++;
                LocalPlayerInstance.GetComponent<PlayerCarMove>()?.AddSpeed();
                if (!answerWrongWordList.ContainsKey(word))
                {
                    answerWrongWordList.Add(word, 0);
                }
                answerWrongWordList[word] = Mathf.Max(0, answerWrongWordList[word] - 1);
            }
            else
            {
                // A wrong answer costs 1, slows the car and sets the word's miss weight to 3. The
                // word stays in the pool.
                score -= 1;
                selfAnswerCount--;
                LocalPlayerInstance.GetComponent<PlayerCarMove>()?.SlowDownSpeed();
                if (!answerWrongWordList.ContainsKey(word))
                {
                    answerWrongWordList.Add(word, 3);
                }
                answerWrongWordList[word] = 3;
            }
            // Score never goes below 0; a player at 0 who answers wrongly stays at 0.
            score = score < 0 ? 0 : score;
            //刷新是否判断正确
            ChangeLocalProperties(new ExitGames.Client.Photon.Hashtable() { { "IS_ANSWER", true }, { "SELF_WORD", inputFiled.text.Trim() }, { Constants.PLAYER_SCORE, score } });
            // Team totals are not changed here; PlayerPropertiesChangeCallBack recomputes them
            // when the score property change is reported.
            UpdateConstant();
            SetWordsText();
        }
        //输入框刷新
        inputFiled.text = "";
        inputFiled.ActivateInputField();
        inputFiled.onFocusSelectAll = false;
    }

    /// <summary>
    /// Every property change is forwarded to the players UI, but only PLAYER_SCORE changes
    /// recompute the sender's team total. The master client stores that total in the room property
    /// named after the group, such as 1_ANSWER_COUNT, using 0 for negative totals. Every client
    /// updates its own counters with the unclamped total.
    /// </summary>
    public void PlayerPropertiesChangeCallBack(string id, object key, object value)
    {
        playersUIManager.GetComponent<NewRacing.RacingGamePlayersManager>().UpdateProperties(id, key.ToString());

        switch (key.ToString())
        {
            case Constants.PLAYER_SCORE:
                if (GetPlayerGroup(id, out int group))
                {
                    int groupScore = (int)playersUIManager.GetComponent<NewRacing.RacingGamePlayersManager>().GetGroupScore(group);
                    Debug.Log("------------groupScore-------------" + groupScore);
                    if (PhotonNetwork.IsMasterClient)
                        PhotonNetwork.CurrentRoom.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { group + "_ANSWER_COUNT", groupScore >= 0 ? groupScore : 0 } });
                    UpdateAnswerCount(group, groupScore);
                }
                else
                {
                    Debug.Log("---------------player score");
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns false with group set to -1 when the players UI has no info for the user id.
    /// </summary>
    bool GetPlayerGroup(string userid, out int group)
    {
        group = -1;
        bool b = false;
        PlayerInfo playerInfo = playersUIManager.GetComponent<NewRacing.RacingGamePlayersManager>().GetPlayerInfo<PlayerInfo>(userid);
        if (playerInfo != null)
        {
            group = playerInfo.GetGroup();
            b = true;
        }
        return b;
    }
    /// <summary>
    /// Only a ROOM_ENDTIME change does anything, and it only logs the end time.
    /// </summary>
    public void RoomPropertiesChangeCallBack(string id, object property, object value)
    {
        switch (property.ToString())
        {
            case "1_ANSWER_COUNT":
                break;
            case "0_ANSWER_COUNT":
                break;
            case Constants.GAME_ISEND:
                break;
            case PKGameHallCtrl.ROOM_ENDTIME:
                Debug.Log("<color=red>游戏结束：" + PhotonNetwork.CurrentRoom.CustomProperties[PKGameHallCtrl.ROOM_ENDTIME].ToString() + "</color>");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Group 1 feeds the blue counter and group 0 the red one; other groups skip the counters but
    /// still reach the end check.
    /// </summary>
    void UpdateAnswerCount(int group, int count)
    {
        if (group == 1)
        {
            blueAnswerCountText.text = "" + count;
            blueAnswerCount = count;
        }
        else if (group == 0)
        {
            redAnswerCountText.text = "" + count;
            redAnswerCount = count;
        }

        // Runs on the first score update that leaves the count at or above WORD_COUNT. Only the master
        // writes GAME_ISEND and ROOM_ENDTIME, which SaveSelfRank and SaveTeamRank later read.
        if (count >= WORD_COUNT && !IsEnd)
        {
            if (PhotonNetwork.IsMasterClient)
                PhotonNetwork.CurrentRoom.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { Constants.GAME_ISEND, true }, { PKGameHallCtrl.ROOM_ENDTIME, Tools.GetTimeStamp(true) } });
            // CalResult sets IsEnd before its first yield, so later score updates skip this
            // branch.
            StartCoroutine(CalResult());
        }
        // Player order is renumbered on every score update, whether or not the game ended.
        RefreshOrder();
    }

    /// <summary>
    /// Numbers players 1, 2, 3 and so on, in the order GetPlayerInfos(true) returns them.
    /// </summary>
    public void RefreshOrder()
    {
        List<PlayerInfo> playerInfos = playersUIManager.GetComponent<NewRacing.RacingGamePlayersManager>().GetPlayerInfos(true);

        foreach (var item in playerInfos)
        {
            item.SetOrder(playerInfos.IndexOf(item) + 1);
        }
    }
    /// <summary>
    /// Shows a three-second "calculating" countdown, then logs the outcome and report and starts
    /// the personal upload.
    /// </summary>
    IEnumerator CalResult()
    {
        IsEnd = true;

        gameOverObj.SetActive(true);
        for (int i = 3; i > 0; i--)
        {
            gameOverObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "正在统计成绩...(" + i + ")";
            yield return new WaitForSeconds(1);
        }
        gameOverObj.SetActive(false);
        // The outcome is 0 on a tie, 1 when the local team has the higher count and -1 otherwise.
        // For example, red 30, blue 25 and SelfTeam 0 give 1. The save methods reuse the same
        // expression.
        Debug.Log("【结果】" + (redAnswerCount == blueAnswerCount ? 0 : redAnswerCount > blueAnswerCount ? (SelfTeam == 0 ? 1 : -1) : (SelfTeam == 1 ? 1 : -1)));
        Debug.Log("【报告】" + JsonUtility.ToJson(GetReport()));
        SaveSelfRank();
    }

    /// <summary>
    /// Lists the words whose miss weight is still above 0; sentences stays empty.
    /// </summary>
    PKSelfReportData GetReport()
    {
        PKSelfReportData prd = new PKSelfReportData();
        prd.words = new List<string>();
        prd.sentences = new List<string>();
        foreach (KeyValuePair<string, int> pair in answerWrongWordList)
        {
            if (pair.Value > 0)
            {
                prd.words.Add(pair.Key);
            }
        }
        return prd;
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        base.OnPlayerLeftRoom(otherPlayer);
        playersUIManager.GetComponent<NewRacing.RacingGamePlayersManager>().PlayerLeftRoom(otherPlayer.UserId);
    }

    #region 退出游戏
    /// <summary>
    /// After the game ends, Quit starts the upload flow; before that, it leaves the room without
    /// uploading anything.
    /// </summary>
    public void Quit()
    {
        if (IsEnd)
        {
            OnQuitButtonClicked();
        }
        else
        {
            PhotonNetwork.LeaveRoom();
        }
    }

    /// <summary>
    /// The panel's cancel and quit buttons are hidden while the team upload runs.
    /// </summary>
    public void OnQuitButtonClicked()
    {
        quitPanelObj.SetActive(true);
        quitPanelObj.transform.SetAsLastSibling();
        quitPanelObj.transform.Find("TipText").GetComponent<TextMeshProUGUI>().text = "正在上传比赛信息，请稍等";
        quitPanelObj.transform.Find("CancelButton").gameObject.SetActive(false);
        quitPanelObj.transform.Find("QuitButton").gameObject.SetActive(false);
        SaveTeamRank();

    }
    /// <summary>
    /// Stops any pending upload, derives the match length from the room's start and end timestamps,
    /// and uploads the local score, outcome and report. On success it continues with SaveTeamRank;
    /// on failure it shows the buttons and wires cancel to leave the room.
    /// </summary>
    public void SaveSelfRank()
    {
        if (SaveTeamInfoEnumerator != null)
            StopCoroutine(SaveTeamInfoEnumerator);
        if (SaveSelfInfoEnumerator != null)
            StopCoroutine(SaveSelfInfoEnumerator);
        int time_start = int.Parse(PhotonNetwork.CurrentRoom.CustomProperties[PKGameHallCtrl.ROOM_STARTTIME].ToString());
        int time_end = int.Parse(PhotonNetwork.CurrentRoom.CustomProperties[PKGameHallCtrl.ROOM_ENDTIME].ToString());
        // Both timestamps must parse as int. The cast below truncates the seconds, so a gap of
        // 95.8 seconds gives 95.
        System.TimeSpan dur = Tools.GetDateTime(time_end.ToString()) - Tools.GetDateTime(time_start.ToString());
        int timeDur = (int)dur.TotalSeconds;
        Debug.Log("花费时间：" + timeDur);
        SaveSelfInfoEnumerator = StartCoroutine(PKRankData.SaveSelfRank(PKManager.Instance.currentGameType
            , int.Parse(PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_SCORE].ToString()), time_start, timeDur,
           redAnswerCount == blueAnswerCount ? 0 : redAnswerCount > blueAnswerCount ? (SelfTeam == 0 ? 1 : -1) : (SelfTeam == 1 ? 1 : -1), GetReport(), PhotonNetwork.CurrentRoom.CustomProperties[Constants.GAME_BOOKS].ToString(), (b) =>
            {
                // 删除游戏房间或者自己离开
                if (b)
                {
                    Debug.Log("个人上传成功");
                    SaveTeamRank();
                }
                else
                {
                    Debug.Log("个人上传失败");
                    quitPanelObj.transform.Find("TipText").GetComponent<TextMeshProUGUI>().text = "个人数据上传失败，请重试，【取消】直接退出游戏；【确定】重新上传";
                    quitPanelObj.transform.Find("CancelButton").gameObject.SetActive(true);
                    quitPanelObj.transform.Find("QuitButton").gameObject.SetActive(true);
                    quitPanelObj.transform.Find("CancelButton").GetComponent<Button>().onClick.RemoveAllListeners();
                    quitPanelObj.transform.Find("CancelButton").GetComponent<Button>().onClick.AddListener(() =>
                   {
                       PhotonNetwork.LeaveRoom();
                   });
                }
            }));
    }

    // 保存小组榜
    public void SaveTeamRank()
    {
        // Collects every player in the local group, sums their scores and uploads that team entry
        // with the room id, duration and outcome. Success hides the panel and loads the result
        // scene; failure shows the buttons and wires cancel to load the scene anyway.
        if (SaveTeamInfoEnumerator != null)
            StopCoroutine(SaveTeamInfoEnumerator);
        if (SaveSelfInfoEnumerator != null)
            StopCoroutine(SaveSelfInfoEnumerator);
        PKTeamSaveData pkTS = new PKTeamSaveData();
        pkTS.member = new List<PKPlayerData>();
        int score = 0;
        int time_start = int.Parse(PhotonNetwork.CurrentRoom.CustomProperties[PKGameHallCtrl.ROOM_STARTTIME].ToString());
        int time_end = int.Parse(PhotonNetwork.CurrentRoom.CustomProperties[PKGameHallCtrl.ROOM_ENDTIME].ToString());
        System.TimeSpan dur = Tools.GetDateTime(time_end.ToString()) - Tools.GetDateTime(time_start.ToString());
        int timeDur = (int)dur.TotalSeconds;
        foreach (var item in playersUIManager.GetComponent<NewRacing.RacingGamePlayersManager>().GetPlayerInfos(true))
        {
            // Membership is decided by comparing each player's group with the local player's group
            // property.
            if (item.group == int.Parse(PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_GROUP].ToString()))
            {
                PKPlayerData pp = new PKPlayerData();
                pp.account = item.GetPlayer().CustomProperties[Constants.PLAYER_ACCOUNT].ToString();
                pp.nickname = item.GetName();
                pp.avatar = item.GetPlayer().CustomProperties[Constants.PLAYER_AVATAR].ToString();
                pp.score = item.GetScore();
                score += pp.score;
                pkTS.member.Add(pp);
            }
        }
        // With no matching members nothing is uploaded; only the text and the cancel button's
        // action change.
        if (pkTS.member.Count > 0)
        {
            StartCoroutine(PKRankData.SaveTeamRank(PKManager.Instance.currentGameType
            , PhotonNetwork.CurrentRoom.CustomProperties[PKGameHallCtrl.ROOM_ID].ToString(),
            pkTS, PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_GROUP].ToString(), score, time_start, timeDur,
            redAnswerCount == blueAnswerCount ? 0 : redAnswerCount > blueAnswerCount ? (SelfTeam == 0 ? 1 : -1) : (SelfTeam == 1 ? 1 : -1), GetReport(), PhotonNetwork.CurrentRoom.CustomProperties[Constants.GAME_BOOKS].ToString()
            , (b) =>
            {
                // 删除游戏房间或者自己离开
                if (b)
                {
                    Debug.Log("团队分数上传成功");
                    quitPanelObj.SetActive(false);
                    LoadGameResultScene();
                }
                else
                {
                    Debug.Log("团队分数上传失败");
                    quitPanelObj.transform.Find("TipText").GetComponent<TextMeshProUGUI>().text = "团队分数上传失败，请重试，【取消】直接退出游戏；【确定】重新上传";
                    quitPanelObj.transform.Find("CancelButton").gameObject.SetActive(true);
                    quitPanelObj.transform.Find("QuitButton").gameObject.SetActive(true);
                    quitPanelObj.transform.Find("CancelButton").GetComponent<Button>().onClick.RemoveAllListeners();
                    quitPanelObj.transform.Find("CancelButton").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        LoadGameResultScene();
                    });
                }
            }));
        }
        else
        {
            Debug.Log("获取团队信息失败");
            quitPanelObj.transform.Find("TipText").GetComponent<TextMeshProUGUI>().text = "获取团队信息失败，请重试，【取消】直接退出游戏；【确定】重新上传";
            quitPanelObj.transform.Find("CancelButton").GetComponent<Button>().onClick.RemoveAllListeners();
            quitPanelObj.transform.Find("CancelButton").GetComponent<Button>().onClick.AddListener(() =>
            {
                LoadGameResultScene();
            });
        }

    }
    /// <summary>
    /// Lists every tracked word with its current miss weight, one per line, such as "apple    3".
    /// </summary>
    private void SetWordsText()
    {
        wordsText.text = "";
        foreach (KeyValuePair<string, int> pair in answerWrongWordList)
        {
            wordsText.text += pair.Key + "    " + pair.Value + "\n";
        }
    }
    #endregion
}
