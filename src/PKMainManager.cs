/*
 * Runs the PK main screen and its ranking panel. PKMainManager fills the player's avatar, name and
 * gold when enabled, and loads AppMain when the player quits. RankBar is opened through RankInit;
 * on each enable it requests ranking data, then fills the personal or team panel from fixed child
 * positions. Rank type and game id are static, so every RankBar shares them.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PKMainManager : MonoBehaviour
{
    public RankBar Rank_Bar;

    public HeadRoot Head_Main;

    public Text Glod_text;

    public LoginData data;

    static PKMainManager _instance = default;
    /// <summary>
    /// Finds the instance in the scene on first use and caches it; if the cached object is
    /// destroyed, Unity's null check makes the next read search again.
    /// </summary>
    public static PKMainManager Get 
    {
        get 
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PKMainManager>();
            }
            return _instance;
        }
    }


    private void OnEnable()
    {
        // Reads Data.loginData on every enable, so the head and gold reflect the current data each
        // time the screen is shown.
        data = Data.loginData;
        HeadUpdate();
        GlodUpdate();
    }

    // Update is called once per frame
    void Update()
    {
        PKUpdate.IsStick();
    }
    public void HeadUpdate() 
    {
        Head_Main.SetHead(WebTools.UserPortrait, Data.loginData.data.username);
    }
    public void GlodUpdate() 
    {
        Glod_text.text = Data.mastery.gold.ToString();
    }

    #region App部分
    public void QuitPK()
    {
        Data._isPk = false;

        GlobalControl.Get.OnQuitPK();
        SceneManager.LoadScene("AppMain");
    }
    #endregion

}


public class RankBar : MonoBehaviour
{
    public GameObject Rank_Self;
    public GameObject Rank_Team;

    static PKRankType Rank_Type = PKRankType.Self;
    static string Rank_GameID = "";

    /// <summary>
    /// The statics are set before SetActive because OnEnable fires only on the change from inactive
    /// to active; an already active bar makes no new request. SetAsLastSibling puts the bar after
    /// its siblings, so it renders on top.
    /// </summary>
    public void RankInit(PKRankType type,string gameID) 
    {
        Rank_Type = type;
        Rank_GameID = gameID;

        Debug.Log("Rank_GameID:" + Rank_GameID);

        gameObject.SetActive(true);
        transform.SetAsLastSibling();

    }
    private void OnEnable()
    {
        // PKRankData.GetRank runs as a coroutine, and the panel matching Rank_Type is filled and
        // shown only in its callback.
        StartCoroutine(PKRankData.GetRank(Rank_GameID,Rank_Type, () => 
        {
            switch (Rank_Type)
            {
                case PKRankType.Self:
                    SetSelfRank(PKRankData.GetSelfRank());
                    Rank_Self.SetActive(true);
                    break;
                case PKRankType.Team:
                    SetTeamRank(PKRankData.GetTeamRank());
                    Rank_Team.SetActive(true);
                    break;
                default:
                    break;
            }
        }));
        
    }

    void SetSelfRank(PKSelfRankAllData data)
    {
        Rank_Self.transform.GetChild(2).GetComponent<HeadRoot>().SetSelfHead();
        Rank_Self.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = data.user.ix.ToString();

        RectTransform Rank_Par = Rank_Self.transform.GetChild(0).GetComponent<ScrollRect>().content;
        // The scroll content must hold at least ten rows; with 7 ranking entries, rows 0 to 6 show
        // ranks 1 to 7 and rows 7 to 9 are hidden.
        for (int i = 0; i < 10; i++)
        {
            if (i + 1 > data.ranking.Count)
            {
                Rank_Par.GetChild(i).gameObject.SetActive(false);
                continue;
            }

            Rank_Par.GetChild(i).GetChild(0).GetComponentInChildren<TextMeshProUGUI>(true).text = (i + 1).ToString();
            Rank_Par.GetChild(i).GetChild(1).GetComponent<HeadRoot>().SetHead(data.ranking[i].avatar, data.ranking[i].nickname);

            Rank_Par.GetChild(i).gameObject.SetActive(true);
        }
    }

    void SetTeamRank(PKTeamRankAllData data)
    {
        Rank_Team.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = data.user.ix.ToString();
        // Child 2 of the team panel lists the player's own team members, filled the same way as
        // each ranking row.
        SetPresonData(Rank_Team.transform.GetChild(2),data.user.member);

        RectTransform Rank_Par = Rank_Team.transform.GetChild(0).GetComponent<ScrollRect>().content;
        for (int i = 0; i < 10; i++)
        {
            if (i + 1 > data.ranking.Count)
            {
                Rank_Par.GetChild(i).gameObject.SetActive(false);
                continue;
            }

            Rank_Par.GetChild(i).GetChild(0).GetComponentInChildren<TextMeshProUGUI>(true).text = (i + 1).ToString();
            SetPresonData(Rank_Par.GetChild(i).GetChild(1), data.ranking[i].member);


            Rank_Par.GetChild(i).gameObject.SetActive(true);
        }
    }

    void SetPresonData(Transform par,List<PKPlayerData> member) 
    {
        Debug.Log(par);
        Debug.Log(member);

        // Hides every existing slot first, so slots beyond the new member count stay hidden.
        for (int i = 0; i < par.childCount; i++)
        {
            par.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < member.Count ; i++)
        {
            Debug.Log(member[i]);
            Debug.Log(member[i].avatar);
            Debug.Log(member[i].nickname);

            // Grows the pool by cloning child 0, which must exist. With 3 slots and 5 members,
            // clones are added at i = 3 and 4, and Instantiate with a parent appends them last, so
            // GetChild(i) finds them.
            if (par.childCount - 1 < i)
            {
                Instantiate(par.GetChild(0).gameObject,par);
            }
            par.GetChild(i).GetComponent<HeadRoot>().SetHead(member[i].avatar, member[i].nickname);

            par.GetChild(i).gameObject.SetActive(true);
        }
    }

    private void OnDisable()
    {
        // Hides both panels so the next enable shows only the one chosen by Rank_Type.
        Rank_Self.SetActive(false);
        Rank_Team.SetActive(false);
    }
}
