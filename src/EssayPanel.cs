/*
 * Shows the user's essay evaluation records. Each time it is enabled it destroys previously built
 * items, shows the loading image and posts the account to the record list URL. A reply whose code
 * is 200 is parsed into records, each cloned from the hidden essayItem template next to it with
 * name, date and score; any other code, or an empty or missing list, shows noImage. Clicking a
 * record finds the DownLoadImage object under Canvas at that moment, resets its slider, shows it
 * and loads that record's essay by id.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class EssayPanel : MonoBehaviour
{
    public Button essayItem;
    List<GameObject> essayItemList;
    public GameObject noImage;
    public GameObject loadImage;

    private void Start()
    {
        essayItem.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        noImage.SetActive(false);
        loadImage.SetActive(true);
        InitList();
        StartCoroutine(WebTools.SendData(Constants.GetEssayRecordListUrl,new Dictionary<string, string>()
        {
            {"account",Data.loginData.data.account},
        },(str) =>
        {
            Debug.Log(str);
            // The reply is parsed twice: LitJson reads only the code, and JsonUtility maps the
            // full list.
            if (int.Parse(LitJson.JsonMapper.ToObject(str)["code"].ToString())==200)
            {
                ListData<EssayEvalute.EssayEvaluteRecordData> recordList = JsonUtility.FromJson<ListData<EssayEvalute.EssayEvaluteRecordData>>(str);
                InitRecord(recordList.data);
            }
            else
            {
                noImage.SetActive(true);
            }
            // Runs for both outcomes, so the loading image always hides once a reply is handled.
            loadImage.SetActive(false);
        }));
    }

    void InitList()
    {
        if (essayItemList==null)
        {
            essayItemList = new List<GameObject>();
        }
        for (int i = 0; i < essayItemList.Count; i++)
        {
            Destroy(essayItemList[i].gameObject);
        }

        essayItemList.Clear();
    }

    void InitRecord(List<EssayEvalute.EssayEvaluteRecordData> recordDatas)
    {
        if (recordDatas!=null&& recordDatas.Count>0)
        {
            foreach (var item in recordDatas)
            {
                Button button = Instantiate(essayItem,essayItem.transform.parent);
                essayItemList.Add(button.gameObject);
                button.gameObject.SetActive(true);
                // The template's first three children must hold TextMeshProUGUI components for
                // name, date and score, in that order.
                button.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = item.tpName;
                button.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = item.date;
                // TextMeshPro rich-text tags enlarge and colour the score number, followed by the
                // unit character.
                button.transform.GetChild(2).GetComponent<TextMeshProUGUI>().text =
                    "<color=#0C7F95><size=56>" + item.score + "</size></color>分";
                button.onClick.AddListener(() =>
                {
                    Exam_DownLoadAssetsCtrl am = GameObject
                        .Find("Canvas").transform
                        .Find("DownLoadImage")
                        .GetComponent<Exam_DownLoadAssetsCtrl>();
                    am.InitSlider();
                    am.gameObject.SetActive(true);
                    am.LoadEssayTitleExam(item.id.ToString());
                });
            }
        }
        else
        {
            noImage.SetActive(true);
        }
    }
    
    
}
