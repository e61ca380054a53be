/*
 * Shows one player's row in a racing word game and keeps it in step with that player's Photon
 * custom properties. Init(Player) binds the row and draws the head image and name.
 * UpdateProperties then routes each changed key to a setter, and most setters read the value back
 * from playerInfo.CustomProperties. SetSelfAnswer compares the player's submitted word with the
 * current word, shows a right or wrong mark and a floating score label, and clears them two
 * seconds later. QuitGame and ReJoinRoom handle leaving and rejoining.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// PlayerInfo_Racing：竞速游戏玩家信息类
/// </summary>
public class PlayerInfo_Racing : PlayerInfo
{
    /// <summary>
    /// 玩家栏预加载
    /// </summary>
    public GameObject inList;
    public RawImage headImage;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI messageText;
    public TextMeshProUGUI rightText;
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI orderText;
    /// <summary>
    /// Floating "+1"/"-1" label; ScoreChangeDT moves it and clears its text when the animation
    /// ends.
    /// </summary>
    public TextMeshProUGUI scoreChangeText;

    /// <summary>
    /// 右图标 预加载
    /// </summary>
    public GameObject rightObj;

    /// <summary>
    /// 错图标 预加载
    /// </summary>
    public GameObject wrongObj;

    /// <summary>
    /// 单词释义
    /// </summary>
    public GameObject contentObj;

    /// <summary>
    /// 单词
    /// </summary>
    private string word;

    /// <summary>
    /// 玩家输入的单词
    /// </summary>
    private string self_word;

    /// <summary>
    /// 该玩家是否作答
    /// </summary>
    private bool is_Answer;

    /// <summary>
    /// 路径ID
    /// </summary>
    private int path_id;

    /// <summary>
    /// 玩家当前状态
    /// </summary>
    private GameManager.PlayerStatus playerStatus;

    /// <summary>
    /// Blanks every text and hides the row and the meaning panel, so an unbound slot shows nothing
    /// until Init(Player) runs. The head texture is cleared only when isHaveHeadImage is false.
    /// </summary>
    void Awake()
    {
        //初始化默认图标
        if (!isHaveHeadImage)
            headImage.texture = null;
        nameText.      text = "";
        scoreText.     text = "";
        messageText.   text = "";
        inList.   SetActive(false);
        contentObj.SetActive(false);
        messageText.text = "";
    }

    void Update()
    {

    }

    /// <summary>
    /// Copies the base class's headTexture into the RawImage.
    /// </summary>
    protected override void ShowHeadTexture()
    {
        headImage.texture = headTexture;
    }

    /// <summary>
    /// 自身初始化
    /// </summary>
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// 玩家初始化
    /// </summary>
    public override void Init(Player pl)
    {
        base.Init(pl);
        // When base.Init leaves playerInfo null, the row stays hidden.
        if (playerInfo != null)
        {
            //绘制
            Init();
            inList.SetActive(true);
            headImage.texture = headTexture;
            nameText.     text = playerName;
        }
    }

    /// <summary>
    /// 转变游戏角色
    /// </summary>
    public override void ChangeGroup(Player player)
    {
        base.ChangeGroup(player);
        // After the group change, the status text is redrawn through the same path as a
        // PLAYER_STATUS property update.
        UpdateProperties(player, "PLAYER_STATUS");
    }

    /// <summary>
    /// 更改属性
    /// </summary>
    public override void UpdateProperties(Player player, string propertie)
    {
        base.UpdateProperties(player, propertie);
        Debug.Log("更改属性：" + propertie);
        // An unbound row (playerInfo null) ignores every property update.
        if (playerInfo != null)
        {
            switch (propertie)
            {
                // A change to IS_ANSWER alone shows nothing; SetSelfAnswer reads IS_ANSWER when
                // SELF_WORD arrives.
                case "IS_ANSWER":
                    break;
                case "PLAYER_SCORE":
                    SetScore();
                    break;
                case "CURRENT_WORD":
                    // The argument is ignored, because SetContent reads CURRENT_WORD from the
                    // properties itself.
                    SetContent("");
                    break;
                case "SELF_WORD":
                    SetSelfAnswer();
                    break;
                case "PLAYER_STATUS":
                    // The status is stored as an integer-like value, parsed with int.Parse and
                    // cast to the enum.
                    SetStatus((GameManager.PlayerStatus)(int.Parse(player.CustomProperties[Constants.PLAYER_STATUS].ToString())));
                    break;
                default:
                    Debug.Log("姓名：" + player.NickName + "\n属性：[" + propertie + "] --> " + player.CustomProperties[propertie].ToString());
                    break;
            }
        }
    }

    /// <summary>
    /// 该玩家重连入Room
    /// </summary>
    public override void ReJoinRoom(Player player)
    {
        base.ReJoinRoom(player);
        Player mPlayer = player;
        // Writes the locally cached score, word, answer flag and typed word back to the player's
        // properties, so other clients can restore this row.
        Hashtable mHashtable = new Hashtable();
        mHashtable.Add(Constants.PLAYER_SCORE, playerScore);
        mHashtable.Add("CURRENT_WORD", word);
        mHashtable.Add("IS_ANSWER", is_Answer);
        mHashtable.Add("SELF_WORD", self_word);
        mPlayer.SetCustomProperties(mHashtable);
    }

    /// <summary>
    /// 全属性更新
    /// </summary>
    public override void AllUpdateProperties(Player player)
    {
        // A full refresh redraws the score and the word meaning, but not the answer or the status.
        base.AllUpdateProperties(player);
        SetScore();
        SetContent("");
    }

    /// <summary>
    /// 离开房间
    /// </summary>
    public override void LeaveRoom()
    {
        base.LeaveRoom();
        messageText.GetComponent<TextMeshProUGUI>().text = "已离开...";
    }

    /// <summary>
    /// 设置分数
    /// </summary>
    public override void SetScore()
    {
        base.SetScore();
        // The score is parsed only when the key exists. For example, a stored "3" sets playerScore
        // to 3 and the text to "3分".
        if (playerInfo.CustomProperties[Constants.PLAYER_SCORE] != null)
        {
            Debug.Log(playerInfo.NickName + " 分数：" + playerInfo.CustomProperties[Constants.PLAYER_SCORE].ToString() + "分");
            playerScore = int.Parse(playerInfo.CustomProperties[Constants.PLAYER_SCORE].ToString());
            scoreText.text = playerScore + "分";
        }
    }

    /// <summary>
    /// 得分数值转变动画
    /// </summary>
    private void ScoreChangeDT()
    {
        // Resets the label to y 30 and scale 1 before each run, so repeated answers start from the
        // same place.
        scoreChangeText.GetComponent<RectTransform>().anchoredPosition = new Vector2(scoreChangeText.GetComponent<RectTransform>().anchoredPosition.x, 30f);
        scoreChangeText.GetComponent<Transform>().localScale = Vector3.one;

        Sequence seq = DOTween.Sequence();
        // The sequence rises to local y 60 over 1.5 s, shrinks to zero over 0.5 s, and then clears
        // the text. That totals 2 s, the same as ShowAnswer's delay.
        seq.Append(scoreChangeText.GetComponent<RectTransform>().DOLocalMoveY(60f, 1.5f));
        seq.Append(scoreChangeText.GetComponent<RectTransform>().DOScale(Vector3.zero, 0.5f));
        seq.AppendCallback(() =>
        {
            scoreChangeText.text = "";
        });
    }

    /// <summary>
    /// 设置玩家自身答题
    /// </summary>
    public void  SetSelfAnswer()
    {
        // Only runs when IS_ANSWER is present and true and SELF_WORD is non-blank; otherwise
        // nothing changes.
        if (playerInfo.CustomProperties["IS_ANSWER"] != null)
        {
            is_Answer = bool.Parse(playerInfo.CustomProperties["IS_ANSWER"].ToString());
            if (is_Answer)
            {
                if (playerInfo.CustomProperties["SELF_WORD"] != null && playerInfo.CustomProperties["SELF_WORD"].ToString().Trim() != "")
                {
                    word = playerInfo.CustomProperties["CURRENT_WORD"].ToString();
                    self_word = playerInfo.CustomProperties["SELF_WORD"].ToString().Trim();

                    // Both sides are trimmed, but the match is exact and case-sensitive. For
                    // example, "Apple " against "Apple" counts as right, while "apple" against
                    // "Apple" counts as wrong.
                    if (word.Trim() == self_word)
                    {
                        wrongObj.SetActive(false);
                        rightObj.SetActive(true);
                        messageText.text = "<color=green>" + self_word + "</color>";
                        scoreChangeText.text = "<color=green>+1</color>";
                    }
                    else
                    {
                        rightObj.SetActive(false);
                        wrongObj.SetActive(true);
                        messageText.text = "<color=red>" + self_word + "</color>";
                        scoreChangeText.text = "<color=red>-1</color>";
                        // On a wrong answer, the correct word is also shown in green.
                        rightText.gameObject.SetActive(true);
                        rightText.text = "<color=green>" + word.Trim() + "</color>";
                    }
                    // Starts the label animation and the two-second reset together.
                    ScoreChangeDT();
                    ShowSelfAnswer();
                }
            }
        }
    }

    /// <summary>
    /// 设置题状态文本
    /// </summary>
    public override void SetMessageText(string str)
    {
        base.SetMessageText(str);
        messageText.text = str;
    }

    /// <summary>
    /// 展示自身答题结果
    /// </summary>
    private void ShowSelfAnswer()
    {
        StartCoroutine(ShowAnswer());
    }

    /// <summary>
    /// 展示自身答题结果协程
    /// </summary>
    private IEnumerator ShowAnswer()
    {
        // After two seconds, hides both marks and empties the message and correct-word texts. The
        // rightText object itself stays active.
        yield return new WaitForSeconds(2f);
        rightObj.SetActive(false);
        wrongObj.SetActive(false);
        messageText.text = "";
        rightText.text = "";
    }

    /// <summary>
    /// 设置玩家状态
    /// </summary>
    public override void SetStatus(GameManager.PlayerStatus ps)
    {
        base.SetStatus(ps);
        Debug.Log("<color=green>更新玩家状态</color>");
        // The ps argument is not used; the status is read again from playerInfo's PLAYER_STATUS.
        playerStatus = (GameManager.PlayerStatus)(int.Parse(playerInfo.CustomProperties[Constants.PLAYER_STATUS].ToString()));
        switch(playerStatus)
        {
            // Only OFFLINE shows a message; every other status blanks the text.
            case GameManager.PlayerStatus.ONLINE:
                messageText.text = "";
                break;
            case GameManager.PlayerStatus.OFFLINE:
                messageText.text = "离线...";
                break;
            default:
                messageText.text = "";
                break;
        }
    }

    /// <summary>
    /// 设置释义
    /// </summary>
    public override void SetContent(string str)
    {
        // Without CURRENT_WORD the method returns and the panel keeps its previous content.
        if (playerInfo.CustomProperties["CURRENT_WORD"] != null)
        {
            word = playerInfo.CustomProperties["CURRENT_WORD"].ToString();
            Debug.Log(playerInfo.NickName + " 单词：" + word);
        }
        else
            return;

        {
            string mStr = "";
            // Joins the non-blank meanings c1, c2 and c3 with newlines. For example, c1 "a", c2 ""
            // and c3 "b" give "a\nb". If the word is not found, the panel is still shown, with
            // empty text.
            WordData.WordObj w = Data.FindMasterWord(word);
            if (w != null)
            {
                if (w.c1 != null && w.c1.Trim() != "")
                {
                    mStr += w.c1;
                }
                if (w.c2 != null && w.c2.Trim() != "")
                {
                    if (mStr.Trim() != "")
                        mStr += "\n" + w.c2;
                    else
                        mStr += w.c2;
                }
                if (w.c3 != null && w.c3.Trim() != "")
                {
                    if (mStr.Trim() != "")
                        mStr += "\n" + w.c3;
                    else
                        mStr += w.c3;
                }
            }
            contentObj.SetActive(true);
            contentObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = mStr;
            // Rebuilds the layout of this row and of its parent, so the new height of the meaning
            // text takes effect.
            StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
            StartCoroutine(Tools.UpdateLayout(transform.parent.GetComponent<RectTransform>()));
        }
    }

    /// <summary>
    /// 设置排名
    /// </summary>
    public override void SetOrder(int order)
    {
        base.SetOrder(order);
        // Rank 1 shows only the image and leaves orderText's text and active state unchanged. Any
        // other rank shows the number and hides the image.
        if(order==1)
        {
            orderText.transform.Find("Image").gameObject.SetActive(true);
        }
        else
        {
            orderText.gameObject.SetActive(true);
            orderText.text = order.ToString();
            orderText.transform.Find("Image").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    public override void QuitGame()
    {
        base.QuitGame();
        // While a game is running and not ended, the row only shows "已离开...". After the game ends,
        // the row is left unchanged. Before the start, the slot is fully reset.
        if(RacingGameManager.IsStart)
        {
            if(!RacingGameManager.IsEnd)
            {
                messageText.GetComponent<TextMeshProUGUI>().text = "已离开...";
            }
        }
        else
        {
            isHaveHeadImage = false;
            headImage.texture = null;
            nameText.text = "";
            scoreText.text = "";
            messageText.text = "";
            inList.SetActive(false);
            messageText.text = "未加入...";
            // Clearing playerInfo makes UpdateProperties ignore later updates for this slot.
            playerInfo = null;
        }
    }

    /// <summary>
    /// 获取玩家自身输入的单词
    /// </summary>
    public string GetSelfWord()
    {
        // Returns the trimmed word cached by SetSelfAnswer; it stays null until a non-blank answer
        // arrives.
        return self_word;
    }

    /// <summary>
    /// 获取玩家接受到的单词
    /// </summary>
    public string GetCurrentWord()
    {
        // Returns the cached CURRENT_WORD, set by SetContent or SetSelfAnswer.
        return word;
    }

    /// <summary>
    /// 获取该玩家是否作答
    /// </summary>
    public bool IsAnswer()
    {
        // Returns the IS_ANSWER value last parsed by SetSelfAnswer; it is false before any answer
        // arrives.
        return is_Answer;
    }

}
