/*
 * Fills a selection list from the loaded ComData entries. When an entry is chosen, it shows that
 * entry's icon, name, time, rank button and history rows. Start reads the JSON only while the
 * static dictionaries are still null, and it always fetches ranks before calling FeedData.
 * FeedData caches sprites and entries by name, adds buttons until there are enough, and binds each
 * button to SelectClick. Switching the first toggle on then makes the first selection through
 * PKSelectBtn's listener.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class PKHallManager : MonoBehaviour
{
    public GameObject Pre_Game;

    public Image Icon_Game;
    public Text Name_Game;
    public Text Time_Game;
    public Button Btn_Rank;
    public Button Btn_Begin;

    static Dictionary<string, Data_Com> ComData;
    static Dictionary<string, Sprite> IconData;

    public Transform HisBar;
    // Start is called before the first frame update
    void Start()
    {
        // The dictionaries are static, so they outlive this component. Later Starts skip the JSON
        // load and only refresh ranks.
        if (ComData == null)
        {
            ComData = new Dictionary<string, Data_Com>();
            IconData = new Dictionary<string, Sprite>();
            StartCoroutine(PKComData.ReadJson(()=> 
            {

                StartCoroutine(PKRankData.GetAllRank(()=> 
                {
                    FeedData();
                }));

            }));
        }
        else
        {
            StartCoroutine(PKRankData.GetAllRank(() =>
            {
                FeedData();
            }));
        }
    }
    void FeedData()
    {
        foreach (var item in PKComData.data.ComList)
        {
            // Entries are keyed by name, so when names repeat only the first entry and sprite are
            // kept.
            if (!IconData.ContainsKey(item.name))
            {
                IconData.Add(item.name, WebTools.DownLoadSpriteByUrl(Application.streamingAssetsPath + item.icon));
            }
        }
        for (int i = 0; i < PKComData.data.ComList.Count; i++)
        {
            if (!ComData.ContainsKey(PKComData.data.ComList[i].name))
            {
                ComData.Add(PKComData.data.ComList[i].name, PKComData.data.ComList[i]);
            }

        }
        Debug.Log("ComData:" + ComData.Count);
        int count = Pre_Game.transform.parent.childCount;
        Transform Tr = Pre_Game.transform.parent;

        // Example: 3 existing children and 5 entries clone the template 2 times. Children are
        // never removed.
        if (count < ComData.Count)
        {
            count = ComData.Count - count;
            for (int i = 0; i < count; i++)
            {
                GameObject instantiate = Instantiate(Pre_Game, Tr);
            }
        }
        // Moves through the dictionary in step with child indices, so child i gets the i-th
        // enumerated entry.
        var enu = ComData.GetEnumerator();
        for (int i = 0; i < ComData.Count; i++)
        {
            enu.MoveNext();
            Tr.GetChild(i).GetComponent<PKSelectBtn>().SetData(enu.Current.Key, enu.Current.Value.gameID, SelectClick);
        }
        // The list needs at least one child. No selection event fires if this toggle is already
        // on.
        Tr.GetChild(0).GetComponent<Toggle>().isOn = true;
    }

    void SelectClick(string name, string gameID)
    {
        Icon_Game.sprite = IconData[name];
        Name_Game.text = name;
        Time_Game.text = ComData[name].time;

        // Clears earlier handlers so that repeated selections don't stack rank calls.
        Btn_Rank.onClick.RemoveAllListeners();
        Btn_Rank.onClick.AddListener(() =>
        {
            PKMainManager.Get.Rank_Bar.RankInit(PKRankType.Team, gameID);
        });
        Btn_Rank.interactable = true;
        Btn_Begin.interactable = true;

        var list = PKRankData.GetRecord(gameID);
        if (list != null)
        {
            Debug.Log("有记录！");
            HisBar.gameObject.SetActive(true);
            // Hides every row first, then turns on only as many rows as there are records.
            for (int j = 0; j < HisBar.childCount; j++)
            {
                HisBar.GetChild(j).gameObject.SetActive(false);
            }
            for (int i = 0; i < list.Count; i++)
            {
                // Child 0 is the template for new rows. Example: with 2 rows and 3 records, a row
                // is cloned at i = 2.
                if (HisBar.childCount - 1 < i)
                {
                    GameObject go = Instantiate(HisBar.GetChild(0).gameObject, HisBar);
                }
                Transform child = HisBar.GetChild(i);
                // Each row has its icon Image at child 0/0/0 and its rank Button at child 0/1/0.
                child.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = IconData[name];
                child.GetChild(0).GetChild(1).GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
                child.GetChild(0).GetChild(1).GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                {
                    PKMainManager.Get.Rank_Bar.RankInit(PKRankType.Team, gameID);
                });
                child.gameObject.SetActive(true);
            }
        }
        else
        {
            HisBar.gameObject.SetActive(false);
        }

    }
}
