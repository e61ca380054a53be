/*
 * Shows a user's exam mistakes grouped by type and lets them start a practice paper built from
 * them. On enable it resets the count and the cloned UI, then requests the mistake list with the
 * account, page 0 and, through the base class, an optional date range. The reply fills topicDic
 * and one tab button per type, and selecting a tab rebuilds the topic rows below it. The exam
 * button fills a dropdown with question counts, each choice asks the server for an estimated time
 * and a paper ID, and the OK button hands that paper ID to the download controller. mistakeCount,
 * topicDic and examinatioMistakesTimeWebData carry state between these steps.
 */
using LitJson;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExaminationMistakesPanel_ExamPane : ExaminationMistakesPanel_Pane
{
    /// <summary>
    /// Hidden template button. One clone per mistake type is made under its parent and named after
    /// the type key, which onTitButtonClicked later reads back as the dictionary key.
    /// </summary>
    [SerializeField] public Button titButton;
    /// <summary>
    /// Hidden template for one topic row. Clones are placed beside it and tracked in topicItemList
    /// so the next rebuild can destroy them.
    /// </summary>
    [SerializeField] public ExaminationMistakesPanel_TopicItem topicItem;

    /// <summary>
    /// Currently highlighted tab. It is null after InitUI, so the first selection has no previous
    /// button to grey out.
    /// </summary>
    private Button onButton;
    private List<Button> titButtonList;
    private List<ExaminationMistakesWebData> topicList;
    private List<ExaminationMistakesPanel_TopicItem> topicItemList;
    /// <summary>
    /// Maps each type from the server to its topics. It is refilled from topicList on each
    /// successful load.
    /// </summary>
    private Dictionary<string, List<ExaminationTopicDate>> topicDic;
    private List<int> numList;
    /// <summary>
    /// Result of the last time query. It stays null until a reply arrives, and onOkButtonCikcked
    /// does nothing while it is null.
    /// </summary>
    private ExaminatioMistakesTimeWebData examinatioMistakesTimeWebData;

    protected override void OnEnable()
    {
        // Runs first so the base class has read the calendar range before GetDataDic adds it to
        // the request below.
        base.OnEnable();
        // Reset because InitTopicDic adds to it, so a re-enable would otherwise count the mistakes
        // twice.
        mistakeCount = 0;
        InitUI();
        loodObj.SetActive(true);
        var dic = new Dictionary<string, string>() {
            {  "account",Data.loginData.data.account},
            {  "page","0"},
        };
        StartCoroutine(WebTools.SendData(Constants.GetExaminatioMistakesListURL
            , GetDataDic(dic), (str) =>
           {
               Debug.Log(str);
               // An empty reply, a non-200 code and an empty data list all end in the same
               // no-records dialog. The loading object is hidden in every case.
               if (str != string.Empty)
               {
                   var obj = JsonMapper.ToObject(str);
                   if (int.Parse(obj["code"].ToString()) == 200)
                   {
                       // The reply is parsed twice: once with LitJson to read the code, then with
                       // JsonUtility for the typed list.
                       var listData = JsonUtility.FromJson<ExaminationMistakesListWebData>(str);
                       if (listData.data.Count > 0)
                       {
                           topicList = listData.data;
                           InitTopicDic();
                           InitTitButton();
                       }
                       else
                       {
                           ConfirmDialog();
                       }
                   }
                   else
                   {
                       ConfirmDialog();
                   }
               }
               else
               {
                   ConfirmDialog();
               }
               loodObj.SetActive(false);
           }));
    }

    private void InitTopicDic()
    {
        if (topicDic == null)
        {
            topicDic = new Dictionary<string, List<ExaminationTopicDate>>();
        }
        topicDic.Clear();
        foreach (var topic in topicList)
        {
            // Dictionary.Add throws on a repeated key, so each type must appear once in the list.
            // The lengths of all title lists add up to mistakeCount; for example, lists of 4 and 7
            // give 11.
            topicDic.Add(topic.type, topic.title);
            mistakeCount += topic.title.Count;
        }
    }

    private void InitTitButton()
    {
        foreach (var key in topicDic.Keys)
        {
            var button = Instantiate(titButton, titButton.transform.parent);
            button.gameObject.SetActive(true);
            // The label is the type followed by its count, so a type with 3 topics reads key(3).
            button.GetComponentInChildren<TextMeshProUGUI>().text = key + "(" + topicDic[key].Count + ")";
            button.gameObject.name = key;
            titButtonList.Add(button);
            // button is declared inside the loop, so each listener captures its own clone.
            button.onClick.AddListener(() => { onTitButtonClicked(button); });
        }
        // Index 0 exists because this runs only when the data list had at least one entry.
        // Selecting it shows a list right away.
        onTitButtonClicked(titButtonList[0]);
        // The layout is rebuilt after the clones are added so that the parent's size includes
        // them.
        StartCoroutine(Tools.UpdateLayout(titButton.transform.parent.GetComponent<RectTransform>()));
    }

    private void onTitButtonClicked(Button pButton)
    {
        // Unity's bool test on the Button is false for null and for a destroyed object, so a tab
        // removed by InitUI is not recolored.
        if (onButton)
        {
            onButton.GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.6f, 0.6f, 0.6f);
        }
        onButton = pButton;
        pButton.GetComponentInChildren<TextMeshProUGUI>().color = new Color(1, 0.4f, 0f);
        // Nothing checks for the same button, so clicking the current tab builds its rows again.
        InitTopicList(pButton.gameObject.name);
    }

    private void InitTopicList(string pKey)
    {
        InitTopicListUI();
        foreach (var data in topicDic[pKey])
        {
            var item = Instantiate(topicItem, topicItem.transform.parent);
            item.Init(data);
            item.gameObject.SetActive(true);
            topicItemList.Add(item);
        }
        StartCoroutine(Tools.UpdateLayout(topicItem.transform.parent.GetComponent<RectTransform>()));
    }

    private void InitUI()
    {
        titButton.gameObject.SetActive(false);
        onButton = null;
        if (titButtonList == null)
        {
            titButtonList = new List<Button>();
        }
        // Clones from an earlier enable are destroyed here. The template itself is only hidden.
        for (int i = 0; i < titButtonList.Count; i++)
        {
            Destroy(titButtonList[i].gameObject);
        }
        titButtonList.Clear();
        InitTopicListUI();
    }

    private void InitTopicListUI()
    {
        topicItem.gameObject.SetActive(false);
        if (topicItemList == null)
        {
            topicItemList = new List<ExaminationMistakesPanel_TopicItem>();
        }
        for (int i = 0; i < topicItemList.Count; i++)
        {
            Destroy(topicItemList[i].gameObject);
        }
        topicItemList.Clear();
    }

    public override void onExamButtonClicked()
    {
        // numList holds the count behind each dropdown option by index, so option i sends
        // numList[i].
        numList = new List<int>();
        // Listeners are removed before the options and value change, so setting value to 0 below
        // fires no request. The only request comes from the explicit ConsoleResult(0).
        dropdown.onValueChanged.RemoveAllListeners();
        if (mistakeCount > 0)
        {
            dropdown.options.Clear();
            // Options go up in steps of 5 and end with the full total when it is not a multiple of
            // 5. For example, 12 mistakes give 5, 10, 12; 10 give 5, 10; and 3 give only 3, so
            // numList always has an entry here.
            for (int i = 0; i < mistakeCount / 5; i++)
            {
                TMP_Dropdown.OptionData dt = new TMP_Dropdown.OptionData();
                dt.text = ((i + 1) * 5).ToString();
                numList.Add((i + 1) * 5);
                dropdown.options.Add(dt);
            }
            if (mistakeCount % 5 > 0)
            {
                TMP_Dropdown.OptionData dt = new TMP_Dropdown.OptionData();
                dt.text = mistakeCount.ToString();
                numList.Add(mistakeCount);
                dropdown.options.Add(dt);
            }
            dropdown.value = 0;
            dropdown.onValueChanged.AddListener(ConsoleResult);
            dropdown.captionText.text = numList[0].ToString();
            // Cleared so the OK button cannot use a paper ID from an earlier choice before the new
            // reply arrives.
            examinatioMistakesTimeWebData = null;
            ConsoleResult(0);
            examPanel.SetActive(true);
        }
        else
        {
            CoreEngine.Get.ConfirmDialog("暂时没有错题",
                () => { CoreEngine.Get.confirmDialog.SetActive(false); },
                () => { });
        }
    }

    private void ConsoleResult(int arg0)
    {
        // Stops every coroutine on this component, including a pending time request, so only the
        // reply for the latest choice updates the text. Pending layout coroutines are stopped as
        // well.
        StopAllCoroutines();
        var dic = new Dictionary<string, string>() {
            {  "account",Data.loginData.data.account},
            { "titleNum",numList[arg0].ToString() }
        };
        StartCoroutine(WebTools.SendData(Constants.GetExaminatioMistakesTimeURL
            , GetDataDic(dic), (str) =>
            {
                Debug.Log(str);
                if (str != string.Empty)
                {
                    var obj = JsonMapper.ToObject(str);
                    if (int.Parse(obj["code"].ToString()) == 200)
                    {
                        examinatioMistakesTimeWebData = new ExaminatioMistakesTimeWebData();
                        examinatioMistakesTimeWebData.esTime = int.Parse(obj["data"]["esTime"].ToString());
                        examinatioMistakesTimeWebData.tCounts = int.Parse(obj["data"]["tCounts"].ToString());
                        examinatioMistakesTimeWebData.paperID = obj["data"]["paperID"].ToString();
                        // esTime is divided by 60 for the minute figure and printed with one
                        // decimal. The text also shows the chosen count and the sub-question total
                        // tCounts.
                        timeText.text = "预计时间：" + (examinatioMistakesTimeWebData.esTime / 60).ToString("f1") + "分钟" +
                                    "\n" + numList[arg0] + "个大题" +
                                    "共包含 " + examinatioMistakesTimeWebData.tCounts + "个小题 ";
                    }
                }
            }));
    }

    public override void onOkButtonCikcked()
    {
        if (examinatioMistakesTimeWebData != null)
        {
            // A new paper record holding only the ID replaces the old one, and any earlier exam
            // record is cleared before the download controller loads the paper.
            ExaminationManager.Get.examinationPaperData = new ExaminationPaperData();
            ExaminationManager.Get.examinationPaperData.paperID = examinatioMistakesTimeWebData.paperID;
            ExaminationManager.Get.examinationRecordData = null;
            // The overlay is found by name, so both the Canvas object and its DownLoadImage child
            // must exist in the scene.
            var di = GameObject.Find("Canvas").transform.Find("DownLoadImage")
                               .GetComponent<Exam_DownLoadAssetsCtrl>();
            di.InitSlider();
            di.gameObject.SetActive(true);
            di.LoadExamInationPaper(examinatioMistakesTimeWebData.paperID);
        }
    }
}
