/*
 * Shows one collapsible group of exam papers inside a list. Init binds the group data and must run
 * before the header is toggled, because it creates the row list that the toggle checks. Toggling
 * shows or hides the pane. While no paper rows exist, a toggle also starts a web request for the
 * group's papers. On success it clones a row template per paper, fills the row's labels and wires
 * a click that opens the download panel for that paper. It then forces the layout of this item and
 * its parent to rebuild.
 */
using LitJson;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ExaminationItem : MonoBehaviour
{
    public TextMeshProUGUI nameText;

    public GameObject examinationPane;
    public GameObject activeButton;
    public GameObject newObj;

    /// <summary>
    /// Template row: each paper gets a clone placed under the template's own parent, and each clone
    /// is activated once filled.
    /// </summary>
    public ExaminationRecordItem examinationRecordItem;

    ExaminatioGroupData examinatioGroupData;

    /// <summary>
    /// Clones for the current papers. An empty list is what makes SetTaskPane fetch, so a failed
    /// fetch, or one that succeeds with no papers, is tried again on the next toggle.
    /// </summary>
    List<ExaminationRecordItem> examinationRecordItemList;

    /// <summary>
    /// Holds the running fetch so that a new toggle can stop it before starting another, leaving at
    /// most one callback able to build rows.
    /// </summary>
    Coroutine coroutine;

    void Start()
    {

    }

    void Update()
    {
        
    }

    public void Init(ExaminatioGroupData pExaminatioGroupData)
    {
        examinatioGroupData = pExaminatioGroupData;
        nameText.text = examinatioGroupData.name;
        examinationRecordItemList = new List<ExaminationRecordItem>();

        // The new-marker is shown only when the group's update flag equals 1.
        newObj.SetActive(examinatioGroupData.update == 1);
    }


    public void onActiveButtonClicked()
    {
        SetTaskPane(!examinationPane.activeSelf, activeButton);
    }

    public void SetTaskPane(bool isActive, GameObject pButton)
    {
        examinationPane.SetActive(isActive);
        if (isActive)
        {
            // Writes one of two rotations into the button, chosen by whether the pane is now
            // shown, so the button reflects the open or closed state.
            pButton.transform.rotation = new Quaternion(0, 0, 0, pButton.transform.rotation.w);
        }
        else
        {
            pButton.transform.rotation = new Quaternion(0, 0, 180, pButton.transform.rotation.w);
        }

        //限制试卷广场作业的数据更新
        if (examinationRecordItemList.Count <= 0)
        {
            // An earlier request still in flight is stopped so its callback cannot also add rows.
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            //获取作业集试卷
            coroutine = StartCoroutine(WebTools.GetExaminationGroupList(examinatioGroupData.id, (b) =>
            {
                //判断返回了
                if (b)
                {
                    // Destroys any earlier clones before rebuilding, so a repeated success never
                    // doubles the rows.
                    InitList();
                    //生成对应试卷
                    foreach (var t in ExaminationManager.Get.examinationPublicList)
                    {
                        //item
                        var t_item = Instantiate(examinationRecordItem, examinationRecordItem.transform.parent);

                        examinationRecordItemList.Add(t_item);

                        //ui赋值
                        t_item.Init(t);
                        // Labels are read by position, so the template must keep its name, time,
                        // date, author and status labels as its first five TextMeshPro children in
                        // that order. A status other than the two known values leaves the fifth
                        // label as the template had it.
                        var t_text = t_item.GetComponentsInChildren<TextMeshProUGUI>();
                        t_text[0].text = t.tpName;
                        t_text[1].text = t.estimatedTime;
                        t_text[2].text = t.date;
                        t_text[3].text = t.author;
                        //判断完成状态
                        if (t.status.Equals("未完成"))
                        {
                            t_text[4].text = "<#FF3A3A>未完成</color>";
                        }
                        else if (t.status.Equals("已完成"))
                        {
                            t_text[4].text = "<#12CE37>已完成</color>";
                        }

                        //添加点击
                        t_item.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            // Stores the chosen paper and clears the record data. The download
                            // panel is then found by name under Canvas and told to load the paper
                            // by its ID.
                            ExaminationManager.Get.examinationPaperData = t;

                            ExaminationManager.Get.examinationRecordData = null;

                            var camera = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
                            camera.InitSlider();
                            camera.gameObject.SetActive(true);
                            camera.LoadExamInationPaper(t.paperID, false);
                        });
                        t_item.gameObject.SetActive(true);
                        try
                        {
                            if (!string.IsNullOrEmpty(t.date))
                            {
                                // The date must hold three dash-separated numbers. The badge shows
                                // only when Tools.GetDays returns 0 to 30 inclusive. The try sits
                                // inside the loop, so a parse or index error is logged and only
                                // skips this row's badge.
                                var tmp = t.date.Split('-');

                                int day = Tools.GetDays(int.Parse(tmp[0]), int.Parse(tmp[1]), int.Parse(tmp[2]));
                                if (day >= 0 && day <= 30)
                                {
                                    t_item.transform.Find("NewUpdateImage").gameObject.SetActive(true);
                                }
                            }
                        }
                        catch (System.Exception e)
                        {
                            Debug.Log(e.ToString());
                        }
                    }
                    // Re-lays out once, after all rows exist, so the parent list takes in the new
                    // rows.
                    UpdateLayout();
                }
            }));

        }
        else
        {
            // Rows already exist, so opening or closing only re-lays out, without a new request.
            UpdateLayout();
        }
    }

    void UpdateLayout()
    {
        // Runs Tools.UpdateLayout on this item, then forces an immediate rebuild of the parent so
        // the surrounding list picks up this item's changed size.
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>(), () =>
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
        }));
    }

    /// <summary>
    /// 初始化列表（清空）
    /// </summary>
    void InitList()
    {
        // The null guard lets this run even before Init has created the list. Each clone's
        // GameObject is destroyed before the references are cleared.
        if (examinationRecordItemList == null)
        {
            examinationRecordItemList = new List<ExaminationRecordItem>();
        }
        for (int i = 0; i < examinationRecordItemList.Count; i++)
        {
            Destroy(examinationRecordItemList[i].gameObject);
        }
        examinationRecordItemList.Clear();
    }
}
