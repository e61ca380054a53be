using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// 个人信息栏
/// </summary>
public class PKSelfDataBar : MonoBehaviour
{
    public HeadRoot _head;
    /// <summary>
    /// 中文姓名
    /// </summary>
    public TextMeshProUGUI data_Name_CN;
    /// <summary>
    /// 英文姓名
    /// </summary>
    public TextMeshProUGUI data_Name_EN;
    /// <summary>
    /// 学号
    /// </summary>
    public TextMeshProUGUI data_ID;
    /// <summary>
    /// 年龄
    /// </summary>
    public TextMeshProUGUI data_Bron;
    public GameObject HeadChangeBar;
    void Start()
    {
        DataInit();
    }
    /// <summary>
    /// 数据初始化
    /// </summary>
    private void DataInit()
    {
        // Name and portrait come from the login data; English name and birth date have no source
        // here and show fixed placeholders.
        _head.SetHead(WebTools.UserPortrait, Data.loginData.data.username);
        data_Name_CN.text = Data.loginData.data.username;
        data_Name_EN.text = "---";
        data_ID.text = Data.loginData.data.account;
        data_Bron.text = "----/--/--";
    }
}
