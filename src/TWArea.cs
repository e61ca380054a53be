/*
 * One clickable territory on the TW map. AreaInit loads its data by the numeric object name and
 * wires a two-click selection. The first click records the start area and reveals its neighbours;
 * the second, while the shared static IsShow is set, records the target and hands this area to
 * TWGame for capture. GetArea accepts a capture only if the attacking score reaches the standard
 * score and beats the current defence. Each later BoutOver lowers the defence by 2, and once it
 * falls below the standard, LoseArea returns the area to neutral. Ownership changes are passed on
 * to TWData and TWTool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 区域控制类
/// </summary>
public class TWArea : MonoBehaviour
{
    /// <summary>
    /// 区域标志
    /// </summary>
    public int ID;
    /// <summary>
    /// 名称
    /// </summary>
    string Name;
    /// <summary>
    /// 中文名称
    /// </summary>
    string Cname;
    /// <summary>
    /// 所需问题列表
    /// </summary>
    public string[] Que;
    /// <summary>
    /// 可获得问题总数
    /// </summary>
    public int LootNum;
    /// <summary>
    /// 防守分数
    /// </summary>
    int Score;
    /// <summary>
    /// 是否占领
    /// </summary>
    bool IsGet;
    /// <summary>
    /// 拥有者
    /// </summary>
    public TeamType type;
    /// <summary>
    /// 相关区域
    /// </summary>
    public List<int> Round;
    /// <summary>
    /// 蓝色地图
    /// </summary>
    private Sprite _map_blue;
    /// <summary>
    /// 红色地图
    /// </summary>
    private Sprite _map_red;
    /// <summary>
    /// 第一回合
    /// </summary>
    private bool isFirst;
    /// <summary>
    /// 初始化区域数据
    /// </summary>
    public void AreaInit()
    {
        // The GameObject name must be an integer string; it becomes the ID used for the data
        // lookup and the "Map_blue/ID" and "Map_red/ID" sprite paths.
        ID = int.Parse(transform.name);
        TWData_data _data = TWData.Getdata(ID);
        Name = _data.name;
        Cname = _data.Cname;
        Round = _data.Round;
        Score = 0;
        LootInit();
        _map_blue = Resources.Load<Sprite>("Map_blue/" + ID);
        _map_red = Resources.Load<Sprite>("Map_red/" + ID);


        // The Image ignores clicks on pixels with alpha below 0.1, so an irregular area responds
        // only inside its drawn shape.
        GetComponent<Image>().alphaHitTestMinimumThreshold = 0.1f;
        // Clearing first keeps repeated AreaInit calls from stacking click handlers.
        GetComponent<Button>().onClick.RemoveAllListeners();
        GetComponent<Button>().onClick.AddListener(() =>
        {
            TWAudio.Get.ClickArea();

            // IsShow is static and shared by all areas, so after one area is selected the next
            // click on any area counts as choosing the target.
            if (IsShow)
            {
                EndArea = ID;
                TWTool.Get.AreaClose();
                TWGame.Get.LootArea(this);

            }
            else
            {
               
                StartArea = ID;
                AreaShow();
                TWTool.Get.AreaShow(this);

            }


        });
        // The area ends unowned, neutral and transparent; because it is uncaptured, Close then
        // disables and hides it.
        IsGet = false;
        GetComponent<Image>().color = color_Lose;
        type = TeamType.netural;
        Score = 0;
        Close();
    }
    /// <summary>
    /// 创建者
    /// </summary>
    public string monster = "";
    /// <summary>
    /// 是否激活
    /// </summary>
    /// <param name="active"></param>
    public void ClickActive(bool active)
    {
        GetComponent<Button>().interactable = active;
    }
    /// <summary>
    /// 成功占领
    /// </summary>
    /// <param name="userID">用户ID</param>
    /// <param name="_type">团队类型</param>
    /// <param name="score">分数</param>
    public void GetArea(string userID, TeamType _type,  int score = 100)
    {
        monster = userID;
        // With the standard of 70 and a defence of 72, an attack of 80 wins, 72 fails for not
        // being greater, and 65 fails. A neutral area holds 0, so it needs at least 70.
        if (SetScore(score))
        {
            Debug.Log("成功占领--->" + ID);
            this.type = _type;
            Score = score;
            // After a capture, the area stays clickable only if it belongs to the team that
            // TWData.IsTeam accepts.
            if (TWData.IsTeam(this.type))
            {
                ClickActive(true);
            }
            else
            {
                ClickActive(false);
            }
            IsGet = true;
            switch (this.type)
            {
                case TeamType.red:
                    GetComponent<Image>().sprite = _map_red;
                    GetComponent<Image>().color = color_red;
                    break;
                case TeamType.blue:
                    GetComponent<Image>().sprite = _map_blue;
                    GetComponent<Image>().color = color_blue;
                    break;
            }
            GetComponent<Image>().color = Color.white;
            Show();
            TWData.LootWin(ID, this.type);
            TWTool.Get.SetFlag(ID);
            // isFirst spares the area from the decay at the next BoutOver.
            isFirst = true;
        }
        else
        {
            Debug.Log("占领失败！");
            Debug.Log("防守分值：["+Score+"]"+ "进攻分值：["+score+"]");
        }
    }
    /// <summary>
    /// 失去占领权
    /// </summary>
    public void LoseArea()
    {
        IsGet = false;
        GetComponent<Image>().color = color_Lose;
        type = TeamType.netural;
        Score = 0;
        TWData.RemoveArea(ID, type);
        TWTool.Get.SetFlag(ID);
        TWGame.Get.RemoveArea(monster,ID);
        monster = "";
        Close();
    }
    /// <summary>
    /// 区域展示
    /// </summary>
    public void AreaShow()
    {
        IsShow = true;
        // Round entries are used as sibling indexes under the same parent, not as IDs; each
        // neighbour is shown and made clickable.
        for (int i = 0; i < Round.Count; i++)
        {
            TWArea area = transform.parent.GetChild(Round[i]).GetComponent<TWArea>();
            area.Show();
            area.ClickActive(true);
        }
    }
    /// <summary>
    /// 关闭所有区域
    /// </summary>
    public void AreaClose()
    {
        IsShow = false;
        // Calls Close on every sibling, this area included. Uncaptured areas hide, captured ones
        // stay visible, and only own-team areas stay clickable.
        for (int i = 0; i < transform.parent.childCount; i++)
        {
            TWArea area = transform.parent.GetChild(i).GetComponent<TWArea>();
            area.Close();
        }
    }
    /// <summary>
    /// 区域展示
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
    }
    /// <summary>
    /// 关闭区域
    /// </summary>
    public void Close()
    {
        if (!TWData.IsTeam(type))
        {
            ClickActive(false);
        }
        if (!IsGet)
        {
            gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 获得数据初始化
    /// </summary>
    public void LootInit()
    {
        LootNum = 0;
        TWTool.Get.LootInit(ID);
    }
    /// <summary>
    /// 获得提问总数
    /// </summary>
    /// <returns></returns>
    public int GetLootNum()
    {
        return LootNum;
    }
    /// <summary>
    /// 设置区域提问总数
    /// </summary>
    public void SetLootNum()
    {
        LootNum++;
    }
    /// <summary>
    /// 标准分数
    /// </summary>
    public static int _StandardScore = 70;

    /// <summary>
    /// 获得分数
    /// </summary>
    /// <returns></returns>
    public int GetScore()
    {
        return Score;
    }

    /// <summary>
    /// 得分并返回是否得分
    /// </summary>
    /// <param name="score"></param>
    public bool SetScore(int score)
    {

        // Returns true only when score is at least _StandardScore and strictly above the current
        // Score; it changes no state itself.
        if (score >= _StandardScore&& score>Score)
        {
            return true;
        }
        return false;
    }

    private void ScoreUpdate()
    {
        if (Score < _StandardScore)
        {
            LoseArea();
        }
    }
    /// <summary>
    /// 该回合结束
    /// </summary>
    public void BoutOver()
    {
        // Worked example: an area captured at 74 skips the first decay. Later bouts take it to 72,
        // then 70, which is kept because it is not below 70. The next bout brings it to 68, which
        // calls LoseArea.
        if (IsGet)
        {
            if(isFirst)
            {
                isFirst = false;
            }
            else
            {
                Score -= 2;
            }
            LootInit();
            TWTool.Get.SetFlag(ID);
            ScoreUpdate();
        }
        else
        {
            LootInit();
        }
    }

    /// <summary>
    /// 查看是否是自己的区域
    /// </summary>
    /// <returns></returns>
    public bool GetTeam()
    {
        if (TWData.IsTeam(type))
        {
            Debug.Log("友方地盘");
            return true;
        }
        else
        {
            Debug.Log("敌方地盘");
            return false;
        }
    }
    #region 地图颜色
    /// <summary>
    /// 丢失占领权
    /// </summary>
    private static readonly Color color_Lose = new Color(1F, 1F, 1F, 0F);
    /// <summary>
    /// 蓝色
    /// </summary>
    private static readonly Color color_blue = new Color(80 / 255.00F, 131 / 255.00F, 207 / 255.00F);
    /// <summary>
    /// 红色
    /// </summary>
    private static readonly Color color_red = new Color(232 / 255.00F, 572549F, 6.666667e+06F);
    #endregion


    /// <summary>
    /// 是否展示
    /// </summary>
    public static bool IsShow = false;
    /// <summary>
    /// 起始区域
    /// </summary>
    public static int StartArea;
    /// <summary>
    /// 目标区域
    /// </summary>
    public static int EndArea;
}
