/*
 * Holds a loaded exam paper, which is a list of topics, each with a title_list of problems, each
 * with a problem_list of items. It also keeps a cursor of three indices with cached objects for
 * the current position. Every load path calls InitManager, puts the data in place, caches the
 * objects with SetCurrentContant and rebuilds answer flags with ResetExamPaper. The navigation
 * methods change only the indices, so the cached topic, problem and item stay at the old position
 * until SetCurrentContant runs again. CalculateScore walks the whole paper to build a
 * SaveExamScoreData record and writes the total back onto the paper.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ExamNormalManager : ExamManagerBase
{
    /// <summary>
    /// This is replaced with a new object on every CalculateScore call that finds paper data.
    /// </summary>
    public SaveExamScoreData saveExamScoreData;

    //当前题目类型数据
    public Dictionary<string, GameObject> problemObjDic = new Dictionary<string, GameObject>();
    /// <summary>
    /// The cached objects below are set by SetCurrentContant and cleared by InitManager.
    /// </summary>
    public TopicsDate currentTopic;

    //当前小题类型数据
    public ProblemType currentProblem;

    //当前选择小题数据
    public ChoiseProblem currentChoiseProblem;

    //当前小题生成的Obj
    public GameObject curProbmeObj;

    private static ExamNormalManager _instance;
    /// <summary>
    /// The getter returns the stored instance and, when none has been assigned yet, creates one
    /// with new. The setter lets the owner register its own instance.
    /// </summary>
    public static ExamNormalManager Get
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ExamNormalManager();
            }

            return _instance;
        }
        set
        {
            _instance = value;
        }
    }
    /// <summary>
    /// InitManager runs before parsing, so the caches are cleared even when the base load fails.
    /// Caching and the answer rebuild run only after a successful parse.
    /// </summary>
    public override bool LoadNormalExamPaper(string jsonStr)
    {
        InitManager();
        bool res = base.LoadNormalExamPaper(jsonStr);
        if (res)
        {
            SetCurrentContant();
            ResetExamPaper();
        }

        if (examConstanData != null)
        {
            Debug.Log("试卷内容不为空");
        }

        return res;
    }

    public bool LoadNormalExamPaper(ExamConstanData examData)
    {
        bool res = false;
        try
        {
            // res is set before the work starts, so any exception, such as indexing an empty topic
            // or problem list, makes the method return false.
            res = true;
            InitManager();
            examConstanData = examData;
            SetCurrentContant();
            ResetExamPaper();
        }
        catch (System.Exception e)
        {
            res = false;
            Debug.Log(e.Message);
        }

        return res;
    }
    /// <summary>
    /// A tested paper wraps an exam paper; its paper field becomes the active paper data.
    /// </summary>
    public override bool LoadTestedPaper(string jsonStr)
    {
        InitManager();
        bool res = base.LoadTestedPaper(jsonStr);
        // testedPaper is dereferenced only after res is checked.
        if (res)
        {
            Debug.Log(testedPaper.paper.paper_id);
            examConstanData = testedPaper.paper;
            SetCurrentContant();
            ResetExamPaper();
        }

        return res;
    }
    /// <summary>
    /// At this level it clears the cached objects and the object dictionary and turns off
    /// whole-problem mode.
    /// </summary>
    public override void InitManager()
    {
        base.InitManager();
        currentChoiseProblem = null;
        currentProblem = null;
        currentTopic = null;
        problemObjDic.Clear();
        curProbmeObj = null;
        isBigProblem = false;
    }

    //获取试卷数据
    public override ExamConstanData GetExamNormalData()
    {
        return examConstanData;
    }

    /// <summary>
    /// Answer flags are rebuilt from the stored user_answer and user_score lists only in exercise
    /// or review mode; otherwise they stay as they are.
    /// </summary>
    protected override void ResetExamPaper()
    {
        base.ResetExamPaper();

        if (ExamManagerBase.Instance.isExerciseModel == true || ExamManagerBase.Instance.isLookAnswer == true)
        {
            Debug.Log("开始重置");
            //循环体
            foreach (TopicsDate t in examConstanData.topics)
            {
                if (t.title_list != null)
                {
                    foreach (ProblemType title_type in t.title_list)
                    {
                        if (title_type.problem_list != null)
                        {
                            foreach (ChoiseProblem choise in title_type.problem_list)
                            {
                                // An item counts as answered only when both user_answer and
                                // user_score are non-empty; otherwise all three fields are reset.
                                if (choise.user_answer != null && choise.user_score != null && choise.user_score.Count > 0 && choise.user_answer.Count > 0)
                                {
                                    Debug.Log("有答案");
                                    choise.isDo = false;
                                    // For spoken topics only the first answer decides whether the
                                    // item is done.
                                    if (t.title_type == "spoken" || t.title_type == "口语")
                                    {
                                        //口语类型：答案为单数时有问题，有可能带$
                                        Debug.Log(choise.user_answer[0]);
                                        if (choise.user_answer[0].Trim() != "")
                                        {
                                            choise.isDo = true;
                                            if (choise.user_answer.Count == 1)
                                            {
                                                // A single spoken answer is split only if it holds
                                                // at least one '$'; for example "a$b" becomes
                                                // ["a","b"], while "a" is kept as the answer list.
                                                if (choise.user_answer[0].Split('$').Length >= 2)
                                                {
                                                    choise.selfAnswer = new List<string>(choise.user_answer[0].Split('$'));
                                                }
                                                else
                                                {
                                                    // This assignment shares one list between selfAnswer
                                                    // and user_answer, so later changes to selfAnswer
                                                    // also change user_answer.
                                                    choise.selfAnswer = choise.user_answer;
                                                }
                                            }
                                            else if (choise.user_answer.Count >= 2)
                                            {
                                                choise.selfAnswer = choise.user_answer;
                                            }

                                            //判断是否全对
                                            if (title_type.title_typeid == "WS5")
                                            {
                                                if(choise.user_score.Count > 0 && choise.user_score[0] > 0)
                                                {
                                                    choise.isRight = true;
                                                }
                                            }
                                            else
                                            {
                                                choise.isRight = true;
                                            }
                                            
                                        }
                                    }
                                    else
                                    {
                                        // Outside spoken topics, one non-blank answer is enough:
                                        // ["", "b"] marks the item done, while ["", " "] does not.
                                        foreach (string answer in choise.user_answer)
                                        {
                                            if (answer.Trim() != "")
                                            {
                                                choise.isDo = true;
                                            }
                                        }

                                        //将答案赋值
                                        if (choise.isDo)
                                        {
                                            choise.selfAnswer = choise.user_answer;
                                        }
                                        else
                                        {
                                            choise.selfAnswer = new List<string>();
                                        }

                                        // A positive first score marks the item right; otherwise
                                        // isRight keeps its earlier value.
                                        if (choise.user_score[0] > 0)
                                        {
                                            choise.isRight = true;
                                        }
                                    }

                                }
                                else
                                {
                                    choise.isDo = false;
                                    choise.isRight = false;
                                    choise.selfAnswer = new List<string>();
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            Debug.Log("不需要重置");
        }
    }



    /// <summary>
    /// Steps forward one item, or one whole problem when whole-problem mode is on.
    /// </summary>
    public override void NextChoiseProblem()
    {
        base.NextChoiseProblem();
        // In whole-problem mode a forward step moves to the next problem.
        if (isBigProblem)
        {
            NextProblem();
            return;
        }

        // At the last item it moves to the next problem, or to the next topic after the last problem.
        if (currentChoiseProblemIndex < currentProblem.problem_list.Count - 1)
        {
            currentChoiseProblemIndex++;
        }
        else if (currentProblemIndex < currentTopic.title_list.Count - 1)
        {
            currentProblemIndex++;
            currentChoiseProblemIndex = 0;
        }
        else
        {
            // At the last problem of the last topic NextPart changes nothing, so the cursor stays
            // at the end.
            NextPart();
        }
    }
    /// <summary>
    /// The item index is reset to 0 even at the very last problem, where the topic and problem
    /// indices do not move.
    /// </summary>
    protected override void NextProblem()
    {
        base.NextProblem();
        currentChoiseProblemIndex = 0;

        if (currentProblemIndex < currentTopic.title_list.Count - 1)
        {
            currentProblemIndex++;
        }
        else
        {
            NextPart();
        }
    }

    /// <summary>
    /// Moves to the first item of the first problem of the next topic; the last topic is left as it
    /// is.
    /// </summary>
    protected override void NextPart()
    {
        base.NextPart();

        //计算当前大题下的小题索引
        if (currentTopicIndex < examConstanData.topics.Count - 1)
        {
            currentTopicIndex++;
            currentProblemIndex = 0;
            currentChoiseProblemIndex = 0;
        }
    }



    /// <summary>
    /// Steps back one item, or one whole problem when whole-problem mode is on.
    /// </summary>
    public override void LastChoiseProblem()
    {
        base.LastChoiseProblem();

        if (isBigProblem)
        {
            LastProblem();
            return;
        }

        // The first item steps back to the previous problem, which opens at its last item.
        if (currentChoiseProblemIndex == 0)
        {
            LastProblem();
        }
        else
        {
            currentChoiseProblemIndex--;
        }
    }
    /// <summary>
    /// The previous problem opens at its last item: with four items, the item index becomes 3.
    /// </summary>
    protected override void LastProblem()
    {
        base.LastProblem();

        if (currentProblemIndex == 0)
        {
            //跳到上个part
            LastPart();
        }
        else
        {
            currentProblemIndex--;
            // The count is read from examConstanData rather than from the cached currentProblem,
            // because the cache still points at the problem being left.
            currentChoiseProblemIndex = examConstanData.topics[currentTopicIndex].title_list[currentProblemIndex].problem_list.Count - 1;
        }


    }

    protected override void LastPart()
    {
        base.LastProblem();

        // At the first topic nothing changes. Otherwise the cursor lands on the last item of the
        // last problem of the previous topic.
        if (currentTopicIndex != 0)
        {
            currentTopicIndex--;
            currentProblemIndex = examConstanData.topics[currentTopicIndex].title_list.Count - 1;
            currentChoiseProblemIndex = examConstanData.topics[currentTopicIndex].title_list[currentProblemIndex].problem_list.Count - 1;
        }
    }



    /// <summary>
    /// Caches the objects at the current indices; it throws when any of those lists is empty or an
    /// index is out of range.
    /// </summary>
    public override void SetCurrentContant()
    {
        base.SetCurrentContant();

        currentTopic = examConstanData.topics[currentTopicIndex];
        currentProblem = currentTopic.title_list[currentProblemIndex];
        currentChoiseProblem = currentProblem.problem_list[currentChoiseProblemIndex];
    }

    /// <summary>
    /// Sets all three indices and their cached objects together, which makes it the one call that
    /// jumps to any position.
    /// </summary>
    public override void SetCurrentContant(int tIndex, int pIndex, int cIndex)
    {
        base.SetCurrentContant(tIndex, pIndex, cIndex);
        currentTopicIndex = tIndex;
        currentProblemIndex = pIndex;
        currentChoiseProblemIndex = cIndex;
        currentTopic = examConstanData.topics[tIndex];
        currentProblem = currentTopic.title_list[pIndex];
        currentChoiseProblem = currentProblem.problem_list[cIndex];
    }


    /// <summary>
    /// Moves only within the cached currentProblem, so that object has to be set already.
    /// </summary>
    public override void SetCurrentContant(int cIndex)
    {
        base.SetCurrentContant(cIndex);
        currentChoiseProblemIndex = cIndex;
        currentChoiseProblem = currentProblem.problem_list[cIndex];
    }


    /// <summary>
    /// In whole-problem mode the item index is ignored, so any item of the first problem counts as
    /// first.
    /// </summary>
    public override void ISFirst()
    {
        base.ISFirst();
        if (isBigProblem)
        {
            isFirst = currentTopicIndex == 0 && currentProblemIndex == 0;
            return;
        }
        //小题
        isFirst = currentTopicIndex == 0 && currentProblemIndex == 0 && currentChoiseProblemIndex == 0;
    }


    /// <summary>
    /// This override only ever sets isLast to true and never clears it.
    /// </summary>
    public override void ISLast()
    {
        base.ISLast();
        // The indices are compared with the cached currentTopic and currentProblem, so the caches
        // have to match the indices for the result to be correct.
        if (currentTopicIndex >= GetExamNormalData().topics.Count - 1 &&
                   currentProblemIndex >= currentTopic.title_list.Count - 1)
        {
            //大题
            if (isBigProblem)
            {
                isLast = true;
                return;
            }

            //小题
            if (currentChoiseProblemIndex >= currentProblem.problem_list.Count - 1)
            {
                isLast = true;
            }
        }
    }

    /// <summary>
    /// These return the cursor indices, which change as soon as a navigation call runs, unlike the
    /// cached objects.
    /// </summary>
    public int GetTopicIndex()
    {
        return currentTopicIndex;
    }

    public int GetProblemIndex()
    {
        return currentProblemIndex;
    }

    public int GetChoiseProblemIndex()
    {
        return currentChoiseProblemIndex;
    }

    public ExamTestedPaper GetTestedPaperData()
    {
        return testedPaper;
    }

    //获取大题所有数据
    public TopicsDate GetTopicData()
    {
        return currentTopic;
    }

    //获取小题数据
    public ProblemType GetProblemData()
    {
        return currentProblem;
    }

    //获取选择小题数据
    public ChoiseProblem GetChoiseProblem()
    {
        return currentChoiseProblem;
    }




    /// <summary>
    /// Builds a fresh score record from each item's isDo, isRight, selfAnswer and user_score.
    /// Problems with a classify_type other than 1 or 2 add nothing.
    /// </summary>
    public override void CalculateScore(bool isSaveScore)
    {
        base.CalculateScore(isSaveScore);

        if (examConstanData != null)
        {
            saveExamScoreData = new SaveExamScoreData();
            saveExamScoreData.paper_id = examConstanData.paper_id;
            saveExamScoreData.test_level = examConstanData.test_level;
            saveExamScoreData.test_type = examConstanData.test_type;
            saveExamScoreData.test_scores = 0;
            saveExamScoreData.results = new List<SaveExamScoreData.Topic>();

            if (examConstanData.topics != null)
            {

                //循环体
                foreach (TopicsDate t in examConstanData.topics)
                {
                    if (t.title_list != null)
                    {
                        foreach (ProblemType title_type in t.title_list)
                        {
                            //当前大题是否做了
                            bool isDo = false;

                            if (title_type.problem_list != null)
                            {
                                //非选填
                                if (title_type.classify_type == 1)
                                {
                                    List<SaveExamScoreData.Topic> topList = new List<SaveExamScoreData.Topic>();
                                    foreach (ChoiseProblem choise in title_type.problem_list)
                                    {
                                        SaveExamScoreData.Topic mTopic = new SaveExamScoreData.Topic();
                                        mTopic.title_typeid = title_type.title_typeid;
                                        mTopic.title_id = choise.title_id;
                                        mTopic.score_list = new List<float>();
                                        mTopic.answer_list = new List<string>();
                                        if (choise.isDo)
                                        {
                                            isDo = true;
                                            if (choise.isRight)
                                            {
                                                // For spoken topics every value in user_score is
                                                // added whether or not the item is right; for
                                                // example, [2, 3] adds 5. Other topics add
                                                // topic_score when right and 0 when wrong.
                                                if (t.title_type == "spoken" || t.title_type == "口语")
                                                {
                                                    //口语单题多小问
                                                    if (choise.user_score != null)
                                                    {
                                                        mTopic.score_list.AddRange(choise.user_score);

                                                        foreach (float score in choise.user_score)
                                                        {
                                                            saveExamScoreData.test_scores += score;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    mTopic.score_list.Add(title_type.topic_score);
                                                    saveExamScoreData.test_scores += title_type.topic_score;
                                                }
                                            }
                                            else
                                            {
                                                if (t.title_type == "spoken" || t.title_type == "口语")
                                                {
                                                    if (choise.user_score != null)
                                                    {
                                                        mTopic.score_list.AddRange(choise.user_score);
                                                        foreach (float score in choise.user_score)
                                                        {
                                                            saveExamScoreData.test_scores += score;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    mTopic.score_list.Add(0);
                                                }

                                            }

                                            //存储答案
                                            if (choise.selfAnswer != null)
                                            {

                                                // All of the item's answers are copied, one entry
                                                // for each.
                                                mTopic.answer_list.AddRange(choise.selfAnswer);
                                            }

                                            topList.Add(mTopic);
                                        }
                                        else
                                        {
                                            //未做
                                            mTopic.answer_list.Add("");
                                            mTopic.score_list.Add(0);
                                            // Unanswered items are recorded with an empty answer
                                            // and a score of 0, but only when isSaveScore is true.
                                            if (isSaveScore)
                                            {
                                                topList.Add(mTopic);
                                            }

                                        }


                                    }
                                    saveExamScoreData.results.AddRange(topList);
                                }
                                else if (title_type.classify_type == 2) //选填--单题保存
                                {
                                    SaveExamScoreData.Topic mTopic = new SaveExamScoreData.Topic();
                                    mTopic.title_typeid = title_type.title_typeid;
                                    mTopic.title_id = title_type.title_id;
                                    mTopic.score_list = new List<float>();
                                    mTopic.answer_list = new List<string>();
                                    foreach (ChoiseProblem choise in title_type.problem_list)
                                    {
                                        if (choise.isDo)
                                        {
                                            isDo = true;
                                            //已做完
                                            if (choise.isRight)
                                            {
                                                mTopic.score_list.Add(title_type.topic_score);
                                                saveExamScoreData.test_scores += title_type.topic_score;
                                            }
                                            else
                                            {
                                                mTopic.score_list.Add(0);
                                            }

                                            //存储答案
                                            if (choise.selfAnswer != null)
                                            {
                                                // Answers are joined with '$': ["a","b","c"] becomes
                                                // "a$b$c", and an empty list becomes "".
                                                string s = "";
                                                for (int i = 0; i < choise.selfAnswer.Count; i++)
                                                {
                                                    s += choise.selfAnswer[i];
                                                    if (i < choise.selfAnswer.Count - 1)
                                                    {
                                                        s += "$";
                                                    }
                                                }
                                                mTopic.answer_list.Add(s);
                                            }
                                            else
                                            {
                                                mTopic.answer_list.Add("");
                                            }
                                        }
                                        else
                                        {
                                            mTopic.answer_list.Add("");
                                            mTopic.score_list.Add(0);
                                        }
                                    }

                                    // The record is kept when any item was answered, or when
                                    // isSaveScore asks for unanswered problems as well.
                                    if (!isDo)
                                    {
                                        if (isSaveScore)
                                        {
                                            saveExamScoreData.results.Add(mTopic);
                                        }

                                    }
                                    else
                                    {
                                        saveExamScoreData.results.Add(mTopic);
                                    }

                                }

                            }





                        }
                    }
                }


            }


            // The total is also written back onto the paper as self_score.
            examConstanData.self_score = saveExamScoreData.test_scores;

        }
    }
}
