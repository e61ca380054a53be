/*
 * Tracks each team's score, level and hit streak and shows them in four text fields. Every scoring
 * hit adds the team's current level, every tenth hit raises the level and its missile speed, and a
 * removal lowers both. JudeScore turns a pronunciation score into pass or fail using the local
 * team's level.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class MDScore : MonoBehaviour
{

    public TextMeshProUGUI BLv;
    public TextMeshProUGUI RLv;
    public TextMeshProUGUI BScore;
    public TextMeshProUGUI RScore;
    int blv = 1;
    int rlv = 1;
    int bscore;
    int rscore;

    int bnum = 0;
    int rnum = 0;
    public int GetB
    {
        get
        {

            return bscore;
        }
    }
    public int GetR
    {
        get
        {

            return rscore;
        }
    }
    /// <summary>
    /// The pass mark is 60 plus twice the local team's level: level 1 needs 62 and level 3 needs
    /// 66.
    /// </summary>
    int JudeS
    {
        get
        {
            if (MDData.Team == MDTeam.Blue)
            {
                return blv * 2 + 60;
            }
            else
            {
                return rlv * 2 + 60;
            }
        }
    }
    private void SetBLv()
    {
        MDmissile.speed_blue += MDmissile.speed_add;
        BLv.text = blv.ToString();
    }
    private void SetRLv()
    {
        MDmissile.speed_red += MDmissile.speed_add;
        RLv.text = rlv.ToString();
    }
    private void SetBScore()
    {
        BScore.text = bscore.ToString();
    }
    private void SetRScore()
    {
        RScore.text = rscore.ToString();
    }
    /// <summary>
    /// At level 1, ten hits give 10 points and reach level 2, after which each hit is worth 2.
    /// </summary>
    private void BaddScore()
    {
        Debug.Log("B队得分！");
        bscore += blv;
        bnum++;
        if (bnum == 10)
        {
            bnum = 0;
            blv++;
            SetBLv();
        }
        SetBScore();
    }
    private void RaddScore()
    {
        Debug.Log("R队得分！");
        rscore += rlv;
        rnum++;
        if (rnum == 10)
        {
            rnum = 0;
            rlv++;
            SetRLv();
        }
        SetRScore();
    }

    /// <summary>
    /// Score is floored at 0 and level at 1, and the hit streak restarts. BspeedInit runs after
    /// SetBLv, so its speed setting is the one that remains.
    /// </summary>
    private void BremoveScore(int s)
    {
        bscore = bscore - s <= 0 ? 0 : bscore - s;
        blv = blv - 1 < 1 ? 1 : blv - 1;
        bnum = 0;
        SetBLv();
        SetBScore();
        MDmissile.BspeedInit();
    }
    private void RremoveScore(int s)
    {
        rscore = rscore - s <= 0 ? 0 : rscore - s;
        rlv = rlv - 1 < 1 ? 1 : rlv - 1;
        rnum = 0;
        SetRLv();
        SetRScore();
        MDmissile.RspeedInit();
    }
    /// <summary>
    /// 用于初始化数值
    /// </summary>
    public void ScoreInit()
    {
        // Besides writing the texts, SetBLv and SetRLv each add speed_add to their team's missile
        // speed once.
        SetBLv();
        SetBScore();
        SetRLv();
        SetRScore();
    }
    /// <summary>
    /// 判定是否加分
    /// </summary>
    /// <param name="score"></param>
    /// <returns></returns>
    public bool JudeScore(int score)
    {
        if (score >= JudeS)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 加分
    /// </summary>
    /// <param name="type"></param>
    public void ScoreAdd(MDTeam type)
    {

        // Values other than Blue and Red are ignored.
        switch (type)
        {
            case MDTeam.Blue:
                BaddScore();
                break;
            case MDTeam.Red:
                RaddScore();
                break;
            default:
                break;
        }

    }
    public void ScoreRemove(MDTeam type, int s)
    {
        switch (type)
        {
            case MDTeam.Blue:
                BremoveScore(s);
                break;
            case MDTeam.Red:
                RremoveScore(s);
                break;
            default:
                break;
        }
    }
    public int GetLv(MDTeam temp)
    {

        // Any value other than Blue returns the red level.
        if (temp == MDTeam.Blue)
        {
            return blv;
        }
        else
        {
            return rlv;
        }
    }

}
