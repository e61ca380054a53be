/*
 * Avatar card for the TW game, built on PlayerInfo. After base initialisation it shows the head
 * texture, the name and a marker for the local player. It then reacts to string property updates
 * by showing recording, a right-or-wrong mark with the score, a reset, or a leave state. Once the
 * player has left, the isLeave flag stops Rest from clearing that display.
 */
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// TW游戏中使用的头像
/// </summary>
public class PlayerInfo_TW : PlayerInfo
{
    /// <summary>
    /// 头像
    /// </summary>
    public RawImage headImage;
    /// <summary>
    ///名称
    /// </summary>
    public TextMeshProUGUI nameText;
    /// <summary>
    /// 分数文本
    /// </summary>
    public Text scoreText;
    /// <summary>
    /// 标志物
    /// </summary>
    public GameObject localSignObj;
    /// <summary>
    /// 正在录音
    /// </summary>
    public GameObject recordSignObj;
    /// <summary>
    /// 正确错误标志
    /// </summary>
    public GameObject okSignObj;
    /// <summary>
    /// 离开标志
    /// </summary>
    public GameObject leaveSingObj;
    /// <summary>
    /// 是否离开
    /// </summary>
    private bool isLeave;
    /// <summary>
    /// 初始化
    /// </summary>
    private void Start()
    {

    }


    // Update is called once per frame
    void Update()
    {

    }
    protected override void ShowHeadTexture()
    {
        // Overrides the base hook to push headTexture into the RawImage.
        headImage.texture = headTexture;
    }

    /// <summary>
    /// 初始化头像
    /// </summary>
    public override void Init()
    {
        // The fields read below belong to the base class, so base.Init runs before they are used.
        base.Init();
        headImage.texture = headTexture;
        nameText.text = playerName;
        scoreText.text = "";
        localSignObj.SetActive(playerInfo.IsLocal);
        recordSignObj.SetActive(false);
        okSignObj.SetActive(false);

    }
    /// <summary>
    /// 重置显示
    /// </summary>
    public void Rest()
    {
        // Skipped after leaving, so the leave marker and the hidden signs stay as they are.
        if (!isLeave)
        {
            scoreText.text = "";
            recordSignObj.SetActive(false);
            okSignObj.SetActive(false);

        }

    }
    public override void UpdateProperties(Player player, string propertie)
    {
        base.UpdateProperties(player, propertie);
    }
    /// <summary>
    /// 更新头像属性
    /// </summary>
    /// <param name="propertie"></param>
    /// <param name="value"></param>
    public override void UpdateProperties(string propertie, string value)
    {
        base.UpdateProperties(propertie, value);
        switch (propertie)
        {
            // Only the exact string "true" starts the recording display; any other value just
            // hides the recording sign.
            case "Recording":
                if (value == "true")
                {
                    recordSignObj.SetActive(true);
                    okSignObj.SetActive(false);
                    scoreText.text = "";
                }
                else
                {
                    recordSignObj.SetActive(false);
                }
                break;
            case "RecordScore":
                // "-1" is ignored; any other value must look like "flag|score", or values[1]
                // throws. "0|85" shows the first child of okSignObj with green text "85"; "1|40"
                // shows the second child with red text "40".
                if (value.Trim() != "-1")
                {
                    Debug.Log("得分：<color=#000000>" + value + "</color>");
                    string[] values = value.Split('|');
                    if (values[0] == "0")
                    {
                        okSignObj.transform.GetChild(0).gameObject.SetActive(true);
                        okSignObj.transform.GetChild(1).gameObject.SetActive(false);
                        scoreText.color = Color.green;
                    }
                    else
                    {
                        okSignObj.transform.GetChild(0).gameObject.SetActive(false);
                        okSignObj.transform.GetChild(1).gameObject.SetActive(true);

                        scoreText.color = Color.red;

                    }
                    okSignObj.SetActive(true);
                    scoreText.text = values[1];

                }
                break;
            case "Rest":
                // Any value other than "-1" triggers a reset, which Rest itself skips once the
                // player has left.
                if (value!="-1")
                {
                    Rest();
                }
                break;
            case "Leave":
                // Only "1" marks leaving: it hides every other sign and sets isLeave, so later
                // resets do nothing.
                if (value == "1")
                {
                    scoreText.text = "";
                    localSignObj.SetActive(false);
                    recordSignObj.SetActive(false);
                    okSignObj.SetActive(false);
                    leaveSingObj.SetActive(true);
                    isLeave = true;
                }
                break;

        }
    }
    /// <summary>
    /// 离开房间
    /// </summary>
    public override void LeaveRoom()
    {
        base.LeaveRoom();
        Debug.Log("玩家【" + nameText.text + "】离开游戏");
        // Shows the same leave marker as the "Leave" property, but leaves the local marker and the
        // score text untouched.
        leaveSingObj.SetActive(true);
        isLeave = true;
    }

    public override void Init(Player player)
    {
        base.Init(player);
    }
}
