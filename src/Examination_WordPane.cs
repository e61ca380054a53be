/*
 * Lists the words the logged-in account got wrong and builds a word test from them. Each time the
 * pane is enabled it drops old rows, requests page 0 of the mistake list, sorts words by error
 * count and creates a row per word. Each row's button fills a detail list with that word's past
 * errors. The exam button turns the word count into size choices in the dropdown, and each choice
 * requests a paper and a time estimate. The OK button hands the latest estimate's paper and words
 * to the download panel. loodObj, dropdown, timeText, examPanel and ConfirmDialog come from the
 * base pane.
 */
using LitJson;
using System.Collections.Generic;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Linq;

public class ExaminationMistakesPanel_WordPane : ExaminationMistakesPanel_Pane
{
    public GameObject wordItem;
    public GameObject wordListPane;

    public TextMeshProUGUI wordText;
    public GameObject wordErrorItem;

    /// <summary>
    /// Holds the last successful list response. onExamButtonClicked reads its record count to build
    /// the size choices.
    /// </summary>
    public MistakesWordData mistakesWord;

    List<GameObject> wordItemList;
    List<GameObject> wordErrprItemList;

    /// <summary>
    /// Parallel to the dropdown options: entry i is the word count that option i stands for.
    /// </summary>
    List<int> numList;

    /// <summary>
    /// Estimate for the current size choice. It stays null until a request returns, and while null
    /// the OK button does nothing.
    /// </summary>
    MistakesWordPaperData mistakesWordPaperData;

    protected override void OnEnable()
    {
        // Hides the detail pane and both templates, then destroys the rows from the previous
        // enable so the list is rebuilt from scratch each time.
        wordListPane.SetActive(false);

        wordErrorItem.SetActive(false);
        wordItem.SetActive(false);
        if (wordItemList == null)
        {
            wordItemList = new List<GameObject>();
        }
        for (int i = 0; i < wordItemList.Count; i++)
        {
            Destroy(wordItemList[i]);
        }
        wordItemList.Clear();

        loodObj.SetActive(true);

        Dictionary<string, string> keyValues = new Dictionary<string, string>
        {
            { "account", Data.loginData.data.account },
            { "page", "0" }
        };

        StartCoroutine(
                WebTools.SendData(
                    Constants.wb_listURL, keyValues, (str) =>
                    {
                        Debug.Log(str);
                        // An empty response, or a code other than 200, shows the base error
                        // dialog. The loading object is hidden after either outcome.
                        if (str != string.Empty)
                        {
                            if (int.Parse(JsonMapper.ToObject(str)["code"].ToString()) == 200)
                            {
                                // LitJson only reads the code. JsonUtility then fills the typed
                                // classes, whose field names must match the JSON keys.
                                MistakesWordWebData wordWebData = JsonUtility.FromJson<MistakesWordWebData>(str);

                                mistakesWord = wordWebData.data;

                                // Sorts by error count, highest first, so rank 1 in the first
                                // label goes to the most-missed word.
                                mistakesWord.record = (from a in mistakesWord.record
                                                       orderby a.counts descending
                                                       select a).ToList();

                                int i = 1;
                                foreach (var t in mistakesWord.record)
                                {
                                    var t_item = Instantiate(wordItem, wordItem.transform.parent);

                                    t_item.SetActive(true);

                                    wordItemList.Add(t_item);

                                    var t_text = t_item.GetComponentsInChildren<TextMeshProUGUI>();

                                    t_text[0].text = i.ToString();
                                    t_text[1].text = t.word;
                                    // Missing extra senses add nothing but their newlines, and
                                    // Trim strips those from the ends, so a word with one sense
                                    // shows a single line.
                                    t_text[2].text = (t.sense + "\n" + t.sense2 + "\n" + t.sense3).Trim();
                                    t_text[3].text = t.counts.ToString();

                                    //点击查看错题详情
                                    t_item.GetComponentInChildren<Button>().onClick.AddListener(() =>
                                    {
                                        // Clears the detail rows of whichever word was opened
                                        // before, then fills the detail list for this row's word.
                                        if (wordErrprItemList == null)
                                        {
                                            wordErrprItemList = new List<GameObject>();
                                        }
                                        for (int j = 0; j < wordErrprItemList.Count; j++)
                                        {
                                            Destroy(wordErrprItemList[j]);
                                        }
                                        wordErrprItemList.Clear();

                                        wordText.text = t.word;

                                        foreach (var j in t.records)
                                        {
                                            var j_item = Instantiate(wordErrorItem, wordErrorItem.transform.parent);
                                            wordErrprItemList.Add(j_item);

                                            // Passing true includes inactive children, since the
                                            // clone is still inactive here. Label 0 gets the date
                                            // and label 1 the error type.
                                            var j_text = j_item.GetComponentsInChildren<TextMeshProUGUI>(true);

                                            j_text[1].text = j.mold.ToString();

                                            // The integer date goes through Tools.GetDateTime and
                                            // is shown as year-month-day without zero padding.
                                            DateTime time = Tools.GetDateTime(j.date.ToString());
                                            j_text[0].text = time.Year + "-" + time.Month + "-" + time.Day;

                                            j_item.SetActive(true);
                                        }

                                        wordListPane.SetActive(true);

                                        // Refreshes the detail list's layout after its rows are
                                        // added.
                                        StartCoroutine(Tools.UpdateLayout(wordErrorItem.transform.parent.GetComponent<RectTransform>()));
                                    });
                                    i++;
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

    public override void onExamButtonClicked()
    {
        numList = new List<int>();
        // Old listeners are removed first so that repeated opens do not stack handlers, and so
        // that setting the value to 0 below triggers nothing.
        dropdown.onValueChanged.RemoveAllListeners();

        if (mistakesWord.record != null && mistakesWord.record.Count > 0)
        {
            dropdown.options.Clear();

            //生成试卷选择
            TMP_Dropdown.OptionData t = null;
            // One option per full block of five words, plus the full count when words remain. For
            // example, 12 words give 5, 10 and 12; 10 words give 5 and 10; and 3 words give only
            // 3.
            for (int i = 0; i < mistakesWord.record.Count / 5; i++)
            {
                t = new TMP_Dropdown.OptionData();
                t.text = ((i + 1) * 5).ToString();
                numList.Add((i + 1) * 5);
                dropdown.options.Add(t);
            }
            if (mistakesWord.record.Count % 5 > 0)
            {
                t = new TMP_Dropdown.OptionData();
                t.text = mistakesWord.record.Count.ToString();
                numList.Add(mistakesWord.record.Count);
                dropdown.options.Add(t);
            }

            dropdown.value = 0;
            dropdown.onValueChanged.AddListener(ConsoleResult);

            // The caption is written directly from the first choice, matching value 0.
            dropdown.captionText.text = numList[0].ToString();

            // Clearing the old estimate keeps OK inert until the request for the first choice
            // returns.
            mistakesWordPaperData = null;

            ConsoleResult(0);

            examPanel.SetActive(true);
        }
        else
        {
            CoreEngine.Get.ConfirmDialog("暂时没有错题", () =>
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, () =>
            {
            }, false);
        }
    }

    void ConsoleResult(int arg0)
    {
        // Stopping every coroutine drops any pending estimate for an earlier choice, so only the
        // latest selection writes the text and the estimate.
        StopAllCoroutines();
        StartCoroutine(WebTools.GetExaminatioMistakesWordTime((data,b) =>
        {

            mistakesWordPaperData = data;

            // Adds 10 seconds per word to the returned time. For example, a returned 120 with 5
            // words gives 170, shown as 02 minutes 50 seconds. The question total is the returned
            // tCounts plus the word count, so 8 and 5 show 13.
            mistakesWordPaperData.esTime = mistakesWordPaperData.esTime + numList[arg0] * 10;
            timeText.text = "预计时间：" + (mistakesWordPaperData.esTime / 60).ToString("00") + "分钟" + (mistakesWordPaperData.esTime % 60).ToString("00") + "秒" + "\n" + numList[arg0] + "个单词共包含 " + (data.tCounts + numList[arg0]) + "个小题 ";

        }, numList[arg0]));
    }

    public override void onOkButtonCikcked()
    {
        if (mistakesWordPaperData != null)
        {
            // Builds a fresh paper holder carrying only the estimate's paper ID and gives the
            // manager the estimate's words. It clears record data before the download panel, found
            // by name under Canvas, loads the paper.
            ExaminationManager.Get.examinationPaperData = new ExaminationPaperData();
            ExaminationManager.Get.examinationPaperData.paperID = mistakesWordPaperData.paperID;
            ExaminationManager.Get.wordList = mistakesWordPaperData.words;
            ExaminationManager.Get.examinationRecordData = null;
            var camera = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
            camera.InitSlider();
            camera.gameObject.SetActive(true);
            camera.LoadExamInationPaper(mistakesWordPaperData.paperID);
        }
    }
}

/// <summary>
/// These classes are filled by JsonUtility, so they need Serializable, and their field names must
/// match the server's JSON keys.
/// </summary>
[Serializable]
public class MistakesWordData
{
    public List<MistakesWordDataStruct> record;
    public int page; 
}

[Serializable]
public class MistakesWordWebData
{
    public MistakesWordData data;
    public int code;
}

[Serializable]
public class MistakesWordDataStruct
{
    public string word;
    public string sense;
    public string sense2;
    public string sense3;
    public int counts;
    public List<MistakesWordDataRecord> records;
}

[Serializable]
public class MistakesWordDataRecord
{
    /// <summary>
    /// Shown as is in the detail row's second label.
    /// </summary>
    public string mold;
    /// <summary>
    /// Integer form of the error time, passed as a string to Tools.GetDateTime.
    /// </summary>
    public int date;
}

[Serializable]
public class MistakesWordPaperWebData
{
    public MistakesWordPaperData data;
}

[Serializable]
public class MistakesWordPaperData
{     
    public List<string> words;
    /// <summary>
    /// Seconds. ConsoleResult adds 10 per word before showing it as minutes and seconds.
    /// </summary>
    public int esTime;
    public int tCounts;
    public string paperID;
}
