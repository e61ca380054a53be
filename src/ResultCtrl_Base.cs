/*
 * Base result panel: SetGroupScore shows both team totals and the win or lose badges, and
 * InitPlayers clones one entry per player under the matching team's template. Both methods are
 * virtual so a derived panel can change them.
 */
using Photon.Realtime;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ResultCtrl_Base : MonoBehaviour
{
    [SerializeField]
    public GameObject redwinObj;
    [SerializeField]
    public GameObject redloseObj;
    [SerializeField]
    public GameObject bluewinObj;
    [SerializeField]
    public GameObject blueloseObj;

    [SerializeField]
    public Transform redPlayerPrefab;
    [SerializeField]
    public Transform bluePlayerPrefab;

    [SerializeField]
    public float redScore = 0;
    [SerializeField]
    public float blueScore = 0;

    [SerializeField]
    [Header("红队总分")]
    public TextMeshProUGUI redGroupScoreText;

    [SerializeField]
    [Header("蓝队总分")]
    public TextMeshProUGUI blueGroupScoreText;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// 显示队伍得分
    /// </summary>
    /// <param name="blueScore"></param>
    /// <param name="redScore"></param>
    public virtual void SetGroupScore(float blueScore, float redScore)
    {
        // Whole float totals print without decimals, so 30 shows as 30 followed by the suffix.
        blueGroupScoreText.text = blueScore + "分";
        redGroupScoreText.text = redScore + "分";

        // All four badges are hidden first, so only the pair for the current outcome ends up
        // visible; a tie shows none.
        redwinObj.SetActive(false);
        redloseObj.SetActive(false);
        bluewinObj.SetActive(false);
        blueloseObj.SetActive(false);

        // Blue 30 against red 20 shows the blue win and red lose badges.
        if (blueScore > redScore)
        {
            bluewinObj.SetActive(true);
            redloseObj.SetActive(true);
        }
        else if (blueScore < redScore)
        {

            blueloseObj.SetActive(true);
            redwinObj.SetActive(true);
        }
        else
        {
            bluewinObj.SetActive(false);
            redloseObj.SetActive(false);

            blueloseObj.SetActive(false);
            redwinObj.SetActive(false);
        }
    }

    public virtual void InitPlayers(List<Player> players)
    {
        // The templates stay hidden, so clones copy that inactive state and are switched on one by
        // one below.
        redPlayerPrefab.gameObject.SetActive(false);
        bluePlayerPrefab.gameObject.SetActive(false);


        // Group 0 uses the red template and group 1 the blue; other groups get no entry. The rank
        // is i + 1 across the whole list, so with a list sorted by score, a blue player at index 2
        // shows 3 even if first on its team.
        for (int i = 0; i < players.Count; i++)
        {
            Transform trans = null;
            switch (int.Parse(players[i].CustomProperties[Constants.PLAYER_GROUP].ToString()))
            {
                case 0:
                    Debug.Log("【<color=red>红队</color>】：" + players[i].CustomProperties[Constants.PLAYER_USERNAME].ToString() + "   分数：" + players[i].CustomProperties[Constants.PLAYER_SCORE].ToString());

                    trans = Instantiate(redPlayerPrefab, redPlayerPrefab.parent);

                    break;
                case 1:
                    Debug.Log("【<color=blue>蓝队</color>】：" + players[i].CustomProperties[Constants.PLAYER_USERNAME].ToString() + "   分数：" + players[i].CustomProperties[Constants.PLAYER_SCORE].ToString());
                    trans = Instantiate(bluePlayerPrefab, bluePlayerPrefab.parent);

                    break;
            }
            if (trans != null)
            {
                trans.gameObject.SetActive(true);
                trans.GetComponent<PKGameResultItemCtrl>().Init(players[i], i + 1);
            }
        }

    }
}
