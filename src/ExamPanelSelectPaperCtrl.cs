/*
 * Fills the exam paper picker's type, year and area dropdowns from the inherited similarity data,
 * restores the last saved paper choice, and marks areas with the user's past scores. SetDropDown
 * loads the saved choice into paper, then fetches history records. Whether that request succeeds
 * or fails, it builds the options and only then attaches the change listeners. Each level narrows
 * the next: a type selects its years, and a type plus a year selects the area options and the
 * papers list, filled in the same pass. The chosen paper drives the similarity text, and GetScore
 * looks up scores in recordsData, which stays null while no request has succeeded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExamPanelSelectPaperCtrl : ExamSelectPaperBase
{
    public Text similarityText;

    /// <summary>
    /// Stays null until the history request succeeds; while it is null, GetScore reports no score,
    /// so areas and similarity lines are shown without scores.
    /// </summary>
    public ExamRecordsData recordsData;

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
        // The saved choice is read from Custom/1.json under the account folder, the same file
        // ExampanelCtrl.GetNormalPaper writes when a paper is started.
        base.SetDropDown();
        //获取自定模考数据
        if (Tools.LoadJson(Application.streamingAssetsPath + "/" + Data.loginData.data.account + "/Custom/", "1.json", out paper))
        {
            Debug.Log("加载自定义信息成功");
        }
        else
        {
            Debug.Log("加载自定义信息失败");
        }
        //获取历史记录
        StartCoroutine(WebTools.GetHistoryExamRecord(1, (s, b) =>
        {
            Debug.Log("获取历史记录: " + s);
            // Both outcomes fill the options before InitDropdown, so the value changes made while
            // filling happen before this class's listeners are attached.
            if (b)
            {
                recordsData = JsonUtility.FromJson<ExamRecordsData>(s);
                SetDropDownOptions();
                InitDropdown();
            }
            else
            {
                SetDropDownOptions();
                InitDropdown();
            }
        }));
    }

    protected override void SetDropDownOptions()
    {
        base.SetDropDownOptions();

        //类型下拉
        if (paper != null)
        {
            Debug.Log("选择类型: " + paper.paper_type);
            // The saved paper's type is selected by its position in the type list, and its name is
            // passed on directly rather than read back from the caption.
            examTypeDropdown.value = paperSimilarityData.data.selector.type.IndexOf(paper.paper_type);

            SetDropDownOptionsByType(paper.paper_type);
        }
        else
        {
            if (paperSimilarityData.data.selector.type.Count > 0)
            {
                // With no saved paper, the first type is shown by writing its caption text
                // directly, and that caption drives the year list.
                examTypeDropdown.captionText.text = paperSimilarityData.data.selector.type[0];
                SetDropDownOptionsByType(examTypeDropdown.captionText.text);
            }
        }
    }

    protected override void SetDropDownOptionsByType(string type)
    {
        base.SetDropDownOptionsByType(type);
        if (paperSimilarityData != null && paperSimilarityData.data != null && paperSimilarityData.data.similarity != null)
        {
            List<string> years = new List<string>();
            // Each year is collected once, from papers whose type contains the given type, so a
            // type name that is part of a longer one matches both.
            foreach (var item in paperSimilarityData.data.similarity)
            {
                if (item.paper_type.Contains(type))
                {
                    if (!years.Contains(item.paper_year))
                    {
                        years.Add(item.paper_year);
                    }
                }
            }
            // A descending string comparison puts the latest year first, e.g. 2019, 2021, 2020
            // becomes 2021, 2020, 2019, which is why index 0 is the default below.
            years.Sort((a, b) => b.CompareTo(a));

            examYearDropdown.AddOptions(years);
            if (years.Count > 0)
            {
                if (paper != null && years.Contains(paper.paper_year))
                {
                    // A saved paper whose year is missing from this list falls back to the first year.
                    examYearDropdown.value = years.IndexOf(paper.paper_year);
                    SetDropDownOptionsByTypeAndYear(type, paper.paper_year);
                }
                else
                {
                    examYearDropdown.value = 0;
                    SetDropDownOptionsByTypeAndYear(type, years[0]);
                }
            }
        }
    }

    /// <summary>
    /// Builds the area options and the papers list in one pass over the similarity data, so area
    /// option i and papers[i] describe the same paper; the area dropdown listener relies on that.
    /// </summary>
    protected override void SetDropDownOptionsByTypeAndYear(string type, string year)
    {
        base.SetDropDownOptionsByTypeAndYear(type, year);
        List<string> areas = new List<string>();
        Dictionary<int, string> keyValuePairs = new Dictionary<int, string>(); //地区字典 key是Index ， value是地区名称
        Dictionary<int, GetPaperSimilarityData.PaperSimilarityData.PaperData> keyPaper = new Dictionary<int, GetPaperSimilarityData.PaperSimilarityData.PaperData>(); //根据地区名字查找试卷对象
        if (paperSimilarityData != null && paperSimilarityData.data != null && paperSimilarityData.data.similarity != null)
        {
            // papers is emptied and refilled on every type or year change, and paper is later
            // taken from it.
            papers.Clear();
            int currentInex = 0;
            foreach (var item in paperSimilarityData.data.similarity)
            {
                if (item.paper_type.Contains(type) && item.paper_year == year)
                {
                    float fullscore;
                    bool getScore;
                    float score = GetScore(item.paper_id, type, false, out fullscore, out getScore);
                    if (getScore)
                    {
                        string des = score + "分";
                        // A score of at least 60% of the full score is shown green, otherwise red:
                        // with a full score of 100, 60 is green and 59.5 is red.
                        if (score >= fullscore * 0.6)
                        {
                            des = "<color=green>" + score + "分</color>";
                        }
                        else
                        {
                            des = "<color=red>" + score + "分</color>";
                        }
                        areas.Add(item.paper_area + "    " + des);
                        // Keys are the paper's position in the whole similarity list, not in the
                        // filtered list.
                        keyValuePairs.Add(paperSimilarityData.data.similarity.IndexOf(item), item.paper_area + "    " + des);
                    }
                    else
                    {
                        areas.Add(item.paper_area);
                        keyValuePairs.Add(paperSimilarityData.data.similarity.IndexOf(item), item.paper_area);
                    }
                    papers.Add(item);
                    keyPaper.Add(paperSimilarityData.data.similarity.IndexOf(item), item);
                }
            }

            // For types containing this keyword, papers is rebuilt by walking keyValuePairs and
            // looking up each key in keyPaper, giving the same filtered papers in the dictionary's
            // enumeration order.
            if (type.Contains("小学"))
            {
                papers.Clear();
                foreach (var item in keyValuePairs)
                {
                    papers.Add(keyPaper[item.Key]);
                }

            }
            //地区下拉框
            examAreaDropdown.AddOptions(areas);

            // currentInex stays 0 unless the saved paper's id is among the filtered papers, in
            // which case that paper's area is preselected.
            if (paper != null)
            {
                var find = papers.Find(p => p.paper_id == paper.paper_id);
                if (find != null)
                {
                    currentInex = papers.IndexOf(find);
                }
            }

            if (papers.Count > 0)
            {
                examAreaDropdown.value = currentInex;
                // Overwriting paper makes the displayed area the current selection, which the
                // similarity text then reads.
                paper = papers[currentInex];

                //计算和相似度
                InitSimilarityText();
            }
        }
    }

    /// <summary>
    /// Called after the first fill; the type and year listeners re-read the captions, so the names
    /// shown, not the indices, pick the next level's data.
    /// </summary>
    protected override void InitDropdown()
    {
        base.InitDropdown();
        examTypeDropdown.onValueChanged.AddListener(index =>
        {
            SetDropDownOptionsByType(examTypeDropdown.captionText.text);
        });

        examYearDropdown.onValueChanged.AddListener(index =>
        {
            SetDropDownOptionsByTypeAndYear(examTypeDropdown.captionText.text, examYearDropdown.captionText.text);
        });

        examAreaDropdown.onValueChanged.AddListener(index =>
        {
            // The area index maps straight into papers because both were filled in the same order.
            paper = papers[index];
            //计算和相似度
            InitSimilarityText();
        });
    }

    private void InitSimilarityText()
    {
        // Lists at most the first 10 entries of the current paper's paper_list, so 15 entries give
        // 10 lines; each line has the area, the similarity and, when a record exists, the colored
        // score.
        if (paper.paper_list != null)
        {
            int listCount = paper.paper_list.Count;
            if (paper.paper_list.Count > 10)
            {
                listCount = 10;
            }
            similarityText.text = "";
            for (int i = 0; i < listCount; i++)
            {
                float fullScore;
                bool getScore;
                float score = GetScore(paper.paper_list[i].paper_id, paper.paper_list[i].test_type, false, out fullScore, out getScore);
                string des = "";
                if (getScore)
                {
                    if (score >= fullScore * 0.6)
                    {
                        des = "\n    分数: " + "<color=green>" + score + "分</color>";
                    }
                    else
                    {
                        des = "\n    分数: " + "<color=red>" + score + "分</color>";
                    }
                }

                similarityText.text += paper.paper_list[i].paper_area + "\n    相似度: " + paper.paper_list[i].similarity + des + "\n";
            }
        }
    }

    public override GetPaperSimilarityData.PaperSimilarityData.PaperData GetPaperData()
    {
        return base.GetPaperData();
    }

    /// <summary>
    /// 获取分数
    /// </summary>
    /// <param name="id">试卷id</param>
    /// <param name="type">试卷类型 口语/笔试/听力</param>
    /// <param name="paperScore">试卷总分</param>
    /// <param name="isTest">是否做过</param>
    /// <returns></returns>
    public float GetScore(string id, string type, bool isSimulation, out float paperScore, out bool isTest)
    {
        // The record kind is chosen by the Chinese or English keyword in type; a type with none of
        // them finds no record, and the result is then 0 with isTest false and paperScore 0, as
        // when recordsData is null.
        ExamRecordsData.RecordData recordData = null;
        paperScore = 0;
        isTest = false;
        if (recordsData == null)
        {
            return 0;
        }
        if (type.Contains("口语") || type.Contains("spoken"))
        {
            recordData = recordsData.FindRecordData(id, "spoken");
        }
        else if(type.Contains("听力") || type.Contains("listen"))
        {
            recordData = recordsData.FindRecordData(id, "listen");
        }
        else if(type.Contains("笔试") || type.Contains("written"))
        {
            recordData = recordsData.FindRecordData(id, "written");
        }

        if(recordData != null)
        {
            paperScore = recordData.paper_total_score;
            // In simulation mode only records with is_test equal to 1 count; the last attempt's
            // score is used when end exists, otherwise the first attempt's.
            if (isSimulation)
            {
                if(recordData.is_test == 1)
                {
                    isTest = true;
                    if(recordData.end != null)
                    {
                        Debug.Log("id: " + id);
                        Debug.Log("end score: " + recordData.end.test_date);
                        return recordData.end.test_score;
                    }
                    else
                    {
                        Debug.Log("id: " + id);
                        Debug.Log("begin score: " + recordData.begin.test_date);
                        return recordData.begin.test_score;
                    }
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                // Outside simulation any found record counts as taken, and the last attempt is
                // used only when end exists with a non-blank test_date; an end.test_date of " "
                // falls back to the begin score.
                isTest = true;
                if(recordData.end != null && recordData.end.test_date.Trim() != "")
                {
                    return recordData.end.test_score;
                }
                else
                {
                    return recordData.begin.test_score;
                }
            }
        }
        return 0;
    }

    
}
