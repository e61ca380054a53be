/*
 * Fills the mock exam selector's type, year and area dropdowns from paperSimilarityData. It
 * restores the last choice saved in <account>/Custom/0.json and labels each area with the user's
 * score. SetDropDown loads that saved paper into paper, then fetches the exam history. Once the
 * history arrives, it builds the options and attaches the listeners. Choosing a type rebuilds the
 * years, choosing a year rebuilds the areas and papers, and choosing an area sets paper from
 * papers at the same index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 模拟考试面板选择器
/// </summary>
public class SimulationPanelSelectorCtrl : ExamSelectPaperBase
{
    /// <summary>
    /// Filled from the history request in SetDropDown; GetScore reads it to label the area options.
    /// </summary>
    private ExamRecordsData recordsData;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void Init()
    {
        base.Init();
    }

    protected override void SetDropDown()
    {
        base.SetDropDown();
        // A failed load is only logged; the later steps treat a null paper as having no saved
        // choice.
        if (Tools.LoadJson(Application.streamingAssetsPath + "/" + Data.loginData.data.account + "/Custom/", "0.json", out paper))
        {
            Debug.Log("加载自定义信息成功");
        }
        else
        {
            Debug.Log("加载自定义信息失败");
        }
        //获取试卷列表
        StartCoroutine(WebTools.GetHistoryExamRecord(0, (str, b) =>
        {
            Debug.Log("获取历史记录: " + str);
            if (b)
            {
                recordsData = JsonUtility.FromJson<ExamRecordsData>(str);
                // Options are built only once the history arrives, because GetScore needs
                // recordsData. If the request fails, neither the options nor the listeners are set
                // up.
                SetDropDownOptions();
                InitDropdown();
            }
        }));
    }

    protected override void SetDropDownOptions()
    {
        base.SetDropDownOptions();
        // With a saved paper, the type dropdown goes to that type's position in the selector's
        // type list. Otherwise the caption shows the first type, and nothing is built if the list
        // is empty.
        if (paper != null)
        {
            Debug.Log("选择类型: " + paper.paper_type);
            //有自定义记录
            examTypeDropdown.value = paperSimilarityData.data.selector.type.IndexOf(paper.paper_type);
            SetDropDownOptionsByType(paper.paper_type);
        }
        else
        {
            if (paperSimilarityData.data.selector.type.Count > 0)
            {
                examTypeDropdown.captionText.text = paperSimilarityData.data.selector.type[0];
                //没有自定义记录
                SetDropDownOptionsByType(examTypeDropdown.captionText.text);
            }
        }
    }
    //根据类型添加年份选项
    protected override void SetDropDownOptionsByType(string type)
    {
        base.SetDropDownOptionsByType(type);
        // Years come from papers whose paper_type contains type as a substring, and each year is
        // added once.
        if (paperSimilarityData != null && paperSimilarityData.data != null && paperSimilarityData.data.similarity != null)
        {
            List<string> ls = new List<string>();
            foreach (GetPaperSimilarityData.PaperSimilarityData.PaperData paperData in paperSimilarityData.data.similarity)
            {
                if (paperData.paper_type.Contains(type))
                {
                    if (!ls.Contains(paperData.paper_year))
                    {
                        ls.Add(paperData.paper_year);
                    }
                }
            }

            //年份降序排序
            ls.Sort((a, b) =>
            {
                return b.CompareTo(a);
            });
            examYearDropdown.AddOptions(ls);
            //设置年下拉框默认值
            if (ls.Count > 0)
            {

                // The saved year is preselected when it is in the list, otherwise the first,
                // latest year. Either way, the areas for that year are built next.
                if (paper != null && ls.Contains(paper.paper_year))
                {
                    //有自定义记录
                    examYearDropdown.value = ls.IndexOf(paper.paper_year);
                    SetDropDownOptionsByTypeAndYear(type, paper.paper_year);
                }
                else
                {
                    //没有自定义记录
                    examYearDropdown.value = 0;
                    SetDropDownOptionsByTypeAndYear(type, ls[0]);
                }

            }
        }
    }

    protected override void SetDropDownOptionsByTypeAndYear(string type, string year)
    {
        base.SetDropDownOptionsByTypeAndYear(type, year);
        List<string> ls = new List<string>();
        Dictionary<int, string> dicAreaBySort = new Dictionary<int, string>();
        Dictionary<int, GetPaperSimilarityData.PaperSimilarityData.PaperData> dicPaperBySort = new Dictionary<int, GetPaperSimilarityData.PaperSimilarityData.PaperData>();
        if (paperSimilarityData != null && paperSimilarityData.data != null && paperSimilarityData.data.similarity != null)
        {
            // papers is rebuilt from every entry that matches the type substring and the exact
            // year, in list order, so its positions line up with the area labels in ls.
            papers.Clear();
            for (int i = 0; i < paperSimilarityData.data.similarity.Count; i++)//试卷数据
            {
                if (paperSimilarityData.data.similarity[i].paper_type.Contains(type))
                {
                    if (paperSimilarityData.data.similarity[i].paper_year == year)
                    {
                        float score = GetScore(paperSimilarityData.data.similarity[i].paper_id, type);
                        // A score above zero is added to the label; for example, area X with score
                        // 85 becomes "X  85分". A zero score shows the area alone.
                        if (score > 0)//有分数
                        {
                            ls.Add(paperSimilarityData.data.similarity[i].paper_area + "  " + score + "分");
                            // Both dictionaries key each label and paper by its position in the
                            // similarity list.
                            dicAreaBySort.Add(paperSimilarityData.data.similarity.IndexOf(paperSimilarityData.data.similarity[i]), paperSimilarityData.data.similarity[i].paper_area + "  " + score + "分");
                        }
                        else//没有分数
                        {
                            ls.Add(paperSimilarityData.data.similarity[i].paper_area);
                            dicAreaBySort.Add(paperSimilarityData.data.similarity.IndexOf(paperSimilarityData.data.similarity[i]), paperSimilarityData.data.similarity[i].paper_area);
                        }

                        papers.Add(paperSimilarityData.data.similarity[i]);
                        dicPaperBySort.Add(paperSimilarityData.data.similarity.IndexOf(paperSimilarityData.data.similarity[i]), paperSimilarityData.data.similarity[i]);
                    }
                }
            }


            // For types containing "小学", papers is refilled from dicPaperBySort in the order the
            // dicAreaBySort entries are enumerated.
            if (type.Contains("小学"))
            {
                papers.Clear();
                foreach (KeyValuePair<int, string> item in dicAreaBySort)
                {
                    papers.Add(dicPaperBySort[item.Key]);
                }
            }

            examAreaDropdown.AddOptions(ls);
            // The area defaults to the first entry, or to the saved paper's position when its
            // paper_id is in papers; paper is then replaced by that entry.
            int currPos = 0;//默认第一个
            //查看自定义数据
            if (paper != null)
            {
                GetPaperSimilarityData.PaperSimilarityData.PaperData currPaper = papers.Find(p => p.paper_id == paper.paper_id);
                if (currPaper != null)
                {
                    currPos = papers.IndexOf(currPaper);
                }

            }
            if (papers.Count > 0)
            {
                float sc = GetScore(papers[currPos].paper_id, type);
                Debug.Log("地区： " + papers[currPos].paper_area + "  索引: " + currPos);
                examAreaDropdown.value = currPos;
                paper = papers[currPos];
            }
        }
    }

    protected override void InitDropdown()
    {
        base.InitDropdown();
        // The type and year listeners rebuild from the caption texts, while the area listener uses
        // the index into papers, which follows the order of the area options.
        examTypeDropdown.onValueChanged.AddListener(delegate (int index)
        {
            Debug.Log(examTypeDropdown.captionText.text);
            SetDropDownOptionsByType(examTypeDropdown.captionText.text);
        });
        examYearDropdown.onValueChanged.AddListener(delegate (int index)
        {
            Debug.Log(examYearDropdown.captionText.text);
            SetDropDownOptionsByTypeAndYear(examTypeDropdown.captionText.text, examYearDropdown.captionText.text);
        });
        examAreaDropdown.onValueChanged.AddListener(delegate (int index)
        {
            Debug.Log(examAreaDropdown.captionText.text);
            paper = papers[index];
            Debug.Log("paper id: " + paper.paper_id);
            Debug.Log("paper area: " + paper.paper_area);
        });
    }

    public override GetPaperSimilarityData.PaperSimilarityData.PaperData GetPaperData()
    {
        return base.GetPaperData();
    }

    /// <summary>
    /// The record kind comes from the type text, checked in this order: "口语" gives "spoken", "听力"
    /// gives "listen" and "笔试" gives "written". A type with none of these finds no record.
    /// </summary>
    public float GetScore(string id, string type)
    {
        ExamRecordsData.RecordData rd = null;
        if (type.Contains("口语"))
        {
            rd = recordsData.FindRecordData(id, "spoken");
        }
        else if (type.Contains("听力"))
        {
            rd = recordsData.FindRecordData(id, "listen");
        }
        else if (type.Contains("笔试"))
        {
            rd = recordsData.FindRecordData(id, "written");
        }
        if (rd != null)
        {
            // Only records with is_test 1 give a score: end.test_score when end exists, otherwise
            // begin.test_score. For example, with end null and begin.test_score 72 it returns 72.
            // Every other case returns 0.
            if (rd.is_test == 1)
            {
                if (rd.end != null)
                {
                    return rd.end.test_score;
                }
                else
                {
                    return rd.begin.test_score;
                }
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return 0;
        }
    }
}
