/*
 * Shows grammar mistakes grouped by grammar point and starts a practice round from them. On enable
 * it loads the grammar name tree for the grade chosen by moldId, then requests the per-point
 * mistake counts and makes one tab per point, labelled through GetGmName. The records for a point
 * are fetched the first time its tab is selected and kept in topicDic. The coroutine field is used
 * to cancel that request when another tab is picked. The exam button offers question counts with a
 * time estimate worked out locally, and OK asks the server for a paper and hands it to
 * ExplainManager and Director.
 */
using LitJson;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExaminationMistakesPanel_GmPane : ExaminationMistakesPanel_Pane
{
    /// <summary>
    /// Sent as mold in the requests. A value of 1 selects the primary grammar list; any other value
    /// selects the junior high one.
    /// </summary>
    [SerializeField] public int moldId;
    [SerializeField] public Button titButton;
    [SerializeField] public ExaminationMistakesPanel_TopicItem topicItem;

    private Button onButton;
    private List<Button> titButtonList;
    private List<Grammar_MistakesWebData> topicList;
    private List<ExaminationMistakesPanel_TopicItem> topicItemList;
    /// <summary>
    /// Cache of records for each points key, filled one key at a time by onTitButtonClicked and
    /// emptied on each load.
    /// </summary>
    private Dictionary<string, List<Grammar_MistakesRecordWebData>> topicDic;
    /// <summary>
    /// Handle of the record request in flight, kept so it can be stopped when another tab is
    /// selected.
    /// </summary>
    private Coroutine coroutine;
    private List<int> numList;

    protected override void OnEnable()
    {
        base.OnEnable();
        mistakeCount = 0;
        InitUI();
        loodObj.SetActive(true);

        var grade = Constants.GradeType.JuniorHigh;

        if (moldId == 1)
        {
            grade = Constants.GradeType.Primary;
        }

        // This must be loaded before the reply arrives, since InitTopicDic names each tab through
        // GetGmName, which indexes this data.
        Data.grammarData = Data.LoadMsarerGrammarList(grade);

        var dic = new Dictionary<string, string>() {
            {  "account",Data.loginData.data.account},
            {  "mold",moldId.ToString()},
        };
        StartCoroutine(WebTools.SendData(Constants.Get_Gm_Errors_PointsUrl
            , GetDataDic(dic), (str) =>
            {
                if (str != string.Empty)
                {
                    var obj = JsonMapper.ToObject(str);
                    if (int.Parse(obj["code"].ToString()) == 200)
                    {
                        var listData = JsonUtility.FromJson<ListData<Grammar_MistakesWebData>>(str);
                        topicList = listData.data;
                        // An empty list, a non-200 code and an empty reply all show the no-records
                        // dialog. The loading object is hidden in every case.
                        if (topicList.Count > 0)
                        {
                            InitTopicDic();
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

    /// <summary>
    /// Buttons are built straight from topicList, while topicDic only starts empty here. Each
    /// entry's count adds to mistakeCount.
    /// </summary>
    private void InitTopicDic()
    {
        if (topicDic == null)
        {
            topicDic = new Dictionary<string, List<Grammar_MistakesRecordWebData>>();
        }
        topicDic.Clear();
        foreach (var topic in topicList)
        {
            mistakeCount += topic.count;
            var button = Instantiate(titButton, titButton.transform.parent);
            button.gameObject.SetActive(true);
            // The label is the grammar name followed by the count, so a point with 4 mistakes
            // reads name(4). The button name keeps the raw points key for lookups.
            button.GetComponentInChildren<TextMeshProUGUI>().text = GetGmName(topic.points);
            button.GetComponentInChildren<TextMeshProUGUI>().text += "(" + topic.count + ")";
            button.gameObject.name = topic.points;
            titButtonList.Add(button);
            button.onClick.AddListener(() => { onTitButtonClicked(button); });
        }
        // Index 0 exists because this runs only for a non-empty list.
        onTitButtonClicked(titButtonList[0]);
        StartCoroutine(Tools.UpdateLayout(titButton.transform.parent.GetComponent<RectTransform>()));
    }

    private void onTitButtonClicked(Button pButton)
    {
        if (onButton)
        {
            // Selecting the current tab again returns at once, so no second request or rebuild
            // starts.
            if (onButton == pButton)
            {
                return;
            }
            onButton.GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.6f, 0.6f, 0.6f);
        }
        if (coroutine != null)
        {
            // Stops the previous point's request so its late reply cannot add rows under the newly
            // selected tab.
            StopCoroutine(coroutine);
        }

        onButton = pButton;
        pButton.GetComponentInChildren<TextMeshProUGUI>().color = new Color(1, 0.4f, 0f);
        // Points already cached are shown at once. Others are requested with the account, the
        // points key and the optional date range.
        if (topicDic.ContainsKey(pButton.gameObject.name))
        {
            InitTopicList(pButton.gameObject.name);
        }
        else
        {
            var dic = new Dictionary<string, string>() {
            {  "account",Data.loginData.data.account},
            {  "points",pButton.gameObject.name},
        };
            coroutine = StartCoroutine(WebTools.SendData(Constants.Get_Gm_Errors_RecordUrl
            , GetDataDic(dic), (str) =>
            {
                if (str != string.Empty)
                {
                    Debug.Log(str);
                    var obj = JsonMapper.ToObject(str);
                    if (int.Parse(obj["code"].ToString()) == 200)
                    {
                        // The key is added only on a 200 reply, so a failed request leaves the
                        // point uncached and a later selection of that tab requests it again.
                        topicDic.Add(pButton.gameObject.name,
                            JsonUtility.FromJson<ListData<Grammar_MistakesRecordWebData>>(str).data);

                        InitTopicList(pButton.gameObject.name);
                    }
                }
            }));
        }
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
        // Listeners are cleared before the options change, so setting value to 0 fires nothing.
        // The estimate comes from the explicit ConsoleResult(0).
        dropdown.onValueChanged.RemoveAllListeners();
        numList = new List<int>();
        if (mistakeCount > 0)
        {
            dropdown.options.Clear();
            // Same steps as the exam pane: 12 mistakes give 5, 10, 12, and 3 give only 3, so
            // numList[0] always exists here.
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
        // No request is made here. The estimate is 30 seconds per question, so 10 questions show
        // 300 seconds.
        var num = numList[arg0];
        var s = num * 30;
        timeText.text = "预计时间：" + s + "秒" +
                                "\n共包含 " + num + "个题 ";
    }

    public override void onOkButtonCikcked()
    {
        // The download overlay is shown before the request and hidden again on both failure paths.
        var di = GameObject.Find("Canvas").transform.Find("DownLoadImage")
            .GetComponent<Exam_DownLoadAssetsCtrl>();
        di.InitSlider();
        di.gameObject.SetActive(true);

        var dic = new Dictionary<string, string>() {
            {  "account",Data.loginData.data.account},
            {  "num",numList[dropdown.value].ToString()},
            {  "mold",moldId.ToString()},
        };
        StartCoroutine(WebTools.SendData(Constants.Set_Gm_Errors_PaperUrl
            , GetDataDic(dic), (str) =>
            {
                if (str != string.Empty)
                {
                    var obj = JsonMapper.ToObject(str);
                    Debug.Log(str);
                    if (int.Parse(obj["code"].ToString()) == 200)
                    {
                        // The static exam state is set before Director.InitGeammarExam is called,
                        // and that call receives the same tag set here.
                        ExplainManager.grammar_ChoiseProblemDataList =
                            JsonUtility.FromJson<Grammar_ChoiseProblemObjWebData>(str).data;

                        ExplainManager.grammarTag = "错题练习";
                        ExplainManager.beginDate = DateTime.Now;
                        Director.inGame = true;
                        Director.inExaminationMistakes = true;
                        ExplainManager.moldId = moldId;
                        Director.InitGeammarExam(ExplainManager.grammarTag);
                    }
                    else
                    {
                        // On a non-200 code the overlay is hidden and a retry dialog is shown,
                        // with no exam state changed.
                        di.gameObject.SetActive(false);
                        CoreEngine.Get.ConfirmDialog("获取失败请重试",
                                   () => { CoreEngine.Get.confirmDialog.SetActive(false); },
                                    () => { });
                    }
                }
                else
                {
                    di.gameObject.SetActive(false);
                    CoreEngine.Get.ConfirmDialog("获取失败请重试",
                               () => { CoreEngine.Get.confirmDialog.SetActive(false); },
                                () => { });
                }
            }));
    }

    /// <summary>
    /// Turns a points key into a display name. The last two characters of the first dash segment
    /// pick a grammar entry, the second segment picks a sub entry, and an optional third segment
    /// picks a name in sub2; all are 1-based. For example, x03-2 gives grammar[2].sub[1].name and
    /// x03-2-4 gives grammar[2].sub[1].sub2[3]. A key with no dash, a first segment shorter than
    /// two characters or a non-numeric part throws.
    /// </summary>
    private string GetGmName(string points)
    {
        string result;
        var sp = points.Split('-');
        var sp1 = sp[0].Substring(sp[0].Length - 2, 2);
        var sp2 = sp[1];
        var sp3 = string.Empty;
        if (sp.Length > 2)
        {
            sp3 = sp[2];
        }
        Debug.Log(points);
        Debug.Log(sp1 + "  " + sp2 + "  " + sp3 + "  ");
        if (sp3 != string.Empty)
        {
            result = Data.grammarData.grammar[int.Parse(sp1) - 1].sub[int.Parse(sp2) - 1].sub2[int.Parse(sp3) - 1];
        }
        else
        {
            result = Data.grammarData.grammar[int.Parse(sp1) - 1].sub[int.Parse(sp2) - 1].name;
        }
        return result;
    }
}
