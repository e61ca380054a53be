/*
 * Holds one loaded exam as a tree of parts (examConstanData.tp), topics within each part and
 * questions within complex topics, moves a three-level cursor through that tree, and turns the
 * answered tree into score records. Loading resets the cursor state through InitManager and copies
 * paper or record metadata into examConstanData. It may also prepend a generated word-review part
 * built from wordList, and it finishes with SetCurrentContant, which caches the current part,
 * topic and question set. The step methods change only the three indices but read the cached
 * currentTopic and currentPaper for their bounds, so SetCurrentContant has to run after a step for
 * the caches to match. The Calculate methods each walk every part and topic; four of them rebuild
 * saveExamScoreData from scratch and write its total into examConstanData.self_score, while
 * CalculateGmScore only adds tallies to the saveExamScoreData that an earlier one built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using static WordData;
using Debug = UnityEngine.Debug;

public class ExaminationManager : ExaminationManagerBase
{
    public List<ExaminationPaperData> examinationList;
    public List<ExaminationPaperData> examinationPublicList;
    public List<ExaminationRecordData> examinationRecordDataList;
    public List<ExaminatioGroupData> examinatioGroupDataList;
    /// <summary>
    /// Words to review. When this list is non-null at load time, LoadNormalExamPaper prepends a
    /// word-question part built from it and adds 10 to the time allowance for each word.
    /// </summary>
    public List<string> wordList;
    //当前试卷结果数据
    public ExaminationPaperData examinationPaperData;
    //试卷记录数据
    public ExaminationRecordData examinationRecordData;
    //课本强调数据  需要完成的自研报考题目数
    public BasicBookEmphasisData basicBookEmphasisData;
    //当前试卷成绩
    public ExaminationScoreData saveExamScoreData;
    //当前试卷内容
    public ExaminationPaperDate currentPaper;
    //当前题目内容
    public ExaminationTopicDate currentTopic;
    //当前选项内容
    public ExaminationChoiseProblemDate currentChoiseProblem;
    /// <summary>
    /// InitManager clears this list on every load; this class only ever clears it.
    /// </summary>
    public List<GameObject> problemObjList = new List<GameObject>();
    public bool isWriting;
    /// <summary>
    /// Reset to null by InitManager together with the cached question objects.
    /// </summary>
    public GameObject curProbmeObj;

    /// <summary>
    /// Backing field for Get; it stays null until the first read or an explicit assignment.
    /// </summary>
    private static ExaminationManager get;
    /// <summary>
    /// Lazily created singleton; the new modifier hides a base-class member named Get. The first
    /// read creates a plain instance when none was assigned, and the setter lets another instance
    /// replace it. UpDateIsDo reads its exam data through this property.
    /// </summary>
    public static new ExaminationManager Get
    {
        get
        {
            if (get == null)
            {
                get = new ExaminationManager();
            }
            return get;
        }
        set => get = value;
    }

    /// <summary>
    /// Loads a paper from JSON through the base class, then syncs the shared examConstanData with
    /// whichever source object is set. The return value is the base loader's result; the metadata
    /// copying and word-part setup below run whatever that result is.
    /// </summary>
    public override bool LoadNormalExamPaper(string jsonStr)
    {
        // InitManager runs before the base parse, so the cached current objects, the GameObject
        // list and the whole-topic flag from a previous paper are gone before the new data
        // arrives.
        InitManager();
        bool flag = base.LoadNormalExamPaper(jsonStr);
        // Word-review mode is cleared on every load and switched back on only when a word list is
        // present.
        ExaminationManagerBase.Instance.isWordMistake = false;
        if (examinationPaperData != null)
        {
            examConstanData.did = examinationPaperData.did;
            examConstanData.paperID = examinationPaperData.paperID;
            examConstanData.author = examinationPaperData.author;
            examConstanData.date = examinationPaperData.date;
            examConstanData.tpName = examinationPaperData.tpName;
            examConstanData.totalScore = examinationPaperData.totalScore;
            // A non-empty id on examConstanData takes precedence over the paperID just copied from
            // the paper, so the score records built later use that id as pid.
            if (examConstanData.id != "" && examConstanData.id != null)
            {
                examConstanData.paperID = examConstanData.id;
            }
            // A fresh paper starts with answers hidden; the record branch below can switch review
            // mode back on.
            ExaminationManagerBase.Instance.isLookAnswer = false;
            if (wordList != null)
            {
                // Each review word adds 10 to esTime, so 12 words make it grow by 120.
                examConstanData.esTime += wordList.Count * 10;
                ExaminationManagerBase.Instance.isWordMistake = true;
                // InitWordMistakeData inserts the word part at index 0 of examConstanData.tp, so
                // it has to run before SetCurrentContant resolves the starting position.
                InitWordMistakeData();
            }
        }
        // A past record overrides the date and name, stores the earlier score as self_score and
        // puts the view into answer-review mode. Because this check follows the paper branch, the
        // record's values win when both objects are set, and isLookAnswer ends up true.
        if (examinationRecordData != null)
        {
            examConstanData.date = examinationRecordData.date;
            examConstanData.tpName = examinationRecordData.tpName;
            examConstanData.self_score = examinationRecordData.score;
            ExaminationManagerBase.Instance.isLookAnswer = true;
        }
        // Caches the part, topic and question set at the indices left by the reset and the base
        // load; a paper with no parts or an empty part at those indices makes the List indexer
        // throw here.
        SetCurrentContant();
        if (examConstanData != null)
        {
            Debug.Log("试卷内容不为空");
        }
        return flag;
    }

    //读取当前不是jsonStr试卷文件
    public bool LoadNormalExamPaper(ExaminationData examData)
    {
        // flag is set to true before any work, so an exception from InitManager or
        // SetCurrentContant, for example one caused by an empty tp list, turns it false and is
        // only logged.
        bool flag = false;
        try
        {
            flag = true;
            InitManager();
            // Takes examData as the current exam without the metadata copying, word part or
            // review-mode switches of the JSON overload, so isWordMistake and isLookAnswer keep
            // their previous values.
            examConstanData = examData;
            SetCurrentContant();
        }catch(Exception ex)
        {
            flag = false;
            Debug.Log(ex.Message);
        }
        return flag;
    }

    /// <summary>
    /// Besides the base reset, drops the cached part, topic and question references and the
    /// GameObject list, and returns to per-question navigation by clearing isBigProblem.
    /// </summary>
    public override void InitManager()
    {
        base.InitManager();
        currentChoiseProblem = null;
        currentTopic = null;
        currentPaper = null;
        problemObjList.Clear();
        curProbmeObj = null;
        isBigProblem = false;
    }

    public override ExaminationData GetExamNormalData()
    {
        return examConstanData;
    }

    public override void NextChoiseProblem()
    {
        base.NextChoiseProblem();
        // For whole-topic navigation the step goes straight to the next topic, skipping the
        // question-level index.
        if (isBigProblem)
        {
            NextProblem();
            return;
        }
        //题目类型判断
        int count;
        // A single topic counts as one question and a complex topic as its question count.
        // Example: on a single topic the first call moves the index from 0 to 1 and the second
        // call moves on to the next topic; on a complex topic with 3 questions the index goes 0,
        // 1, 2, 3 and then moves on.
        if (currentTopic.type == 0)
        {
            count = 1;
        }
        else
        {
            count = currentTopic.complex.questions.Count;
        }
        // The index can go up to count itself, one past the last zero-based question, before the
        // move to the next topic.
        if (currentChoiseProblemIndex < count)
        {
            currentChoiseProblemIndex++;
        }
        else
        {
            NextProblem();
        }
    }

    /// <summary>
    /// Moves to the next topic at question 0. The question index is reset before the bounds check,
    /// so at the last topic of the last part, where NextPart changes nothing, the cursor stays on
    /// that topic with question index 0.
    /// </summary>
    protected override void NextProblem()
    {
        base.NextProblem();
        currentChoiseProblemIndex = 0;
        // The bound comes from the cached currentPaper, which reflects the part as of the last
        // SetCurrentContant call.
        if (currentTopicIndex < currentPaper.topic.Count - 1)
        {
            currentTopicIndex++;
            return;
        }
        NextPart();
    }

    /// <summary>
    /// Moves to the first topic of the next part; in the last part the indices stay unchanged.
    /// </summary>
    protected override void NextPart()
    {
        base.NextPart();
        if (currentPaperIndex < examConstanData.tp.Count - 1)
        {
            currentPaperIndex++;
            currentTopicIndex = 0;
            currentChoiseProblemIndex = 0;
        }
    }

    /// <summary>
    /// Mirror of NextChoiseProblem. It steps the question index down and falls back to the previous
    /// topic when the index is already 0; in whole-topic mode it goes straight to the previous
    /// topic.
    /// </summary>
    public override void LastChoiseProblem()
    {
        base.LastChoiseProblem();
        if (isBigProblem)
        {
            LastProblem();
            return;
        }
        if (currentChoiseProblemIndex != 0)
        {
            currentChoiseProblemIndex--;
            return;
        }
        LastProblem();
    }

    /// <summary>
    /// Goes to the previous topic in the same part, always at question index 0 rather than at that
    /// topic's last question; at the first topic it hands over to LastPart.
    /// </summary>
    protected override void LastProblem()
    {
        base.LastProblem();
        if (currentTopicIndex != 0)
        {
            currentTopicIndex--;
            currentChoiseProblemIndex = 0;
            return;
        }
        LastPart();
    }

    /// <summary>
    /// Moves to the last topic of the previous part with question index 1, whatever that topic's
    /// type is; in the first part nothing changes. The topic count is read from examConstanData.tp,
    /// since currentPaper still points at the part being left.
    /// </summary>
    protected override void LastPart()
    {
        base.LastProblem();
        if (currentPaperIndex != 0)
        {
            currentPaperIndex--;
            // Example: a previous part with 5 topics gives currentTopicIndex 4.
            currentTopicIndex = examConstanData.tp[currentPaperIndex].topic.Count - 1;
            if (examConstanData.tp[currentPaperIndex].topic[currentTopicIndex].type == 0)
            {
                currentChoiseProblemIndex = 1;
            }
            else
            {
                currentChoiseProblemIndex = 1;
            }
        }
    }

    /// <summary>
    /// 设置当前题目
    /// </summary>
    public override void SetCurrentContant()
    {
        base.SetCurrentContant();
        // Resolves the cached objects from the three indices, and any type other than 0 is treated
        // as complex. The question set is the whole single or complex block, so it does not depend
        // on currentChoiseProblemIndex.
        currentPaper = examConstanData.tp[currentPaperIndex];
        currentTopic = currentPaper.topic[currentTopicIndex];
        if (currentTopic.type == 0)
        {
            currentChoiseProblem = currentTopic.single;
            return;
        }
        currentChoiseProblem = currentTopic.complex;
    }

    /// <summary>
    /// Jumps to any position. The part and topic indices are checked only by the List indexers,
    /// which throw when they are out of range; cIndex is stored without any check.
    /// </summary>
    public override void SetCurrentContant(int tIndex, int pIndex, int cIndex)
    {
        base.SetCurrentContant(tIndex, pIndex, cIndex);
        currentPaperIndex = tIndex;
        currentTopicIndex = pIndex;
        currentChoiseProblemIndex = cIndex;
        currentPaper = examConstanData.tp[tIndex];                  //大标题
        currentTopic = currentPaper.topic[pIndex];                 //小标题
        if (currentTopic.type == 0)
        {
            currentChoiseProblem = currentTopic.single;           //单选
            return;
        }
        currentChoiseProblem = currentTopic.complex;              //复选
    }

    /// <summary>
    /// Changes only the question index inside the topic already cached. It depends on an earlier
    /// SetCurrentContant having set currentTopic, and it re-selects the question set from that same
    /// topic.
    /// </summary>
    public override void SetCurrentContant(int cIndex)
    {
        base.SetCurrentContant(cIndex);
        currentChoiseProblemIndex = cIndex;
        if (currentTopic.type == 0)
        {
            currentChoiseProblem = currentTopic.single;
        }
        else
        {
            currentChoiseProblem = currentTopic.complex;
        }
    }

    /// <summary>
    /// isFirst is true at part 0 and topic 0, and in per-question mode also only at question index
    /// 0; whole-topic mode ignores the question index.
    /// </summary>
    public override void ISFirst()
    {
        base.ISFirst();
        if (isBigProblem)
        {
            isFirst = (currentPaperIndex == 0 && currentTopicIndex == 0);
            return;
        }
        isFirst = (currentPaperIndex == 0 && currentTopicIndex == 0 && currentChoiseProblemIndex == 0);
    }

    /// <summary>
    /// Sets isLast when the cursor is in the last part and on the last topic of the cached
    /// currentPaper. Whole-topic mode and both topic types lead to the same result here, and the
    /// question index plays no part.
    /// </summary>
    public override void ISLast()
    {
        base.ISLast();
        if (currentPaperIndex >= GetExamNormalData().tp.Count - 1)
        {
            if (currentTopicIndex >= currentPaper.topic.Count - 1)
            {
                if (isBigProblem)
                {
                    isLast = true; return;
                }
                if (currentTopic.type == 0)
                {
                    isLast = true;
                }
                else
                {
                    isLast = true;
                }
            }
        }
    }

    /// <summary>
    /// 获取大标题索引
    /// </summary>
    /// <returns></returns>
    public int GetTopicIndex()
    {
        // The part-level index, that is, the position in examConstanData.tp.
        return currentPaperIndex;
    }
    /// <summary>
    /// 获取小标题索引
    /// </summary>
    /// <returns></returns>
    public int GetProblemIndex()
    {
        // The topic index within the current part.
        return currentTopicIndex;
    }
    /// <summary>
    ///获取题目索引
    /// </summary>
    /// <returns></returns>
    public int GetChoiseProblemIndex()
    {
        return currentChoiseProblemIndex;
    }
    /// <summary>
    /// 获取大标题数据
    /// </summary>
    /// <returns></returns>
    public ExaminationPaperDate GetPaperData()
    {
        // These getters return cached objects, which match the indices only as of the last
        // SetCurrentContant call.
        return currentPaper;
    }
    /// <summary>
    /// 获取小标题数据
    /// </summary>
    /// <returns></returns>
    public ExaminationTopicDate GetTopicData()
    {
        return currentTopic;
    }
    /// <summary>
    /// 或取题目数据
    /// </summary>
    /// <returns></returns>
    public ExaminationChoiseProblemDate GetChoiseProblem()
    {
        return currentChoiseProblem;
    }

    /// <summary>
    /// Builds saveExamScoreData from the whole tree. allNum counts single topics and complex
    /// questions, with an essay-correction topic counting once, and rightNum counts the correct
    /// ones. score sums eachScore per correct item, and one detail record per topic keeps the
    /// user's answers. Per-type tallies are kept alongside through FindExaminationTypeScore.
    /// isSaveScore is only passed on to the base call.
    /// </summary>
    public override void CalculateScore(bool isSaveScore)
    {
        base.CalculateScore(isSaveScore);
        if (examConstanData != null)
        {
            saveExamScoreData = new ExaminationScoreData();
            saveExamScoreData.did = examConstanData.did;
            saveExamScoreData.pid = examConstanData.paperID;
            // A null paperID is stored as an empty pid.
            if (examConstanData.paperID == null || examConstanData.paperID == "")
            {
                saveExamScoreData.pid = "";
            }
            saveExamScoreData.spendTime = 0;
            saveExamScoreData.score = 0;
            saveExamScoreData.rightNum = 0;
            saveExamScoreData.allNum = 0;
            saveExamScoreData.details = new ExaminationScoreDetail();
            saveExamScoreData.details.data = new List<ExaminationScoreDetailStruct>();
            saveExamScoreData.examinationTypeScoreList = new List<ExaminationTypeScore>();
            if (examConstanData.tp != null)
            {

                foreach (ExaminationPaperDate paper in examConstanData.tp)
                {
                    if (paper.topic != null)
                    {
                        foreach (ExaminationTopicDate topic in paper.topic)
                        {

                            ExaminationScoreDetailStruct examinationScoreDetailStruct = new ExaminationScoreDetailStruct();
                            // The detail record is keyed by titleid; CalculateSubjectScore uses
                            // topicID instead.
                            examinationScoreDetailStruct.tid = topic.titleid;
                            examinationScoreDetailStruct.duration = topic.duration;
                            // The tally for this topic's type, looked up by typeMain and typeSub
                            // joined with a hyphen, so topics that share both values add to the
                            // same entry.
                            ExaminationTypeScore examinationTypeScore = saveExamScoreData.FindExaminationTypeScore(topic.typeMain + "-" + topic.typeSub, 0);
                            if (examinationScoreDetailStruct.duration > 0)
                            {
                                // Rounds to a whole number by formatting with "00" and parsing the
                                // text back: 12.6 becomes "13" and then 13, and 7.2 becomes "07"
                                // and then 7. Durations of zero or below are kept as they are.
                                examinationScoreDetailStruct.duration = float.Parse(examinationScoreDetailStruct.duration.ToString("00"));
                            }
                            examinationScoreDetailStruct.tNum = 0;
                            if (topic.type == 0)
                            {
                                saveExamScoreData.allNum++;
                                examinationTypeScore.allNum++;
                                // Only answered topics can score; isRight is consulted only when
                                // isDo is set.
                                if (topic.single.isDo)
                                {
                                    examinationScoreDetailStruct.answers1 = topic.single.userAnswers;
                                    if (topic.single.isRight == true)
                                    {
                                        // For speaking topics the first user answer is read as a
                                        // percentage of eachScore, so "85" with eachScore 2 adds
                                        // 0.85 times 2, which is 1.7; it still counts as one right
                                        // item. float.Parse reads the text with the current
                                        // culture.
                                        if (topic.typeid.Contains("Speak") == true || topic.typeid.Contains("speak"))
                                        {
                                            Debug.Log(saveExamScoreData.score);
                                            saveExamScoreData.score += float.Parse(topic.single.userAnswers[0]) / 100 * paper.eachScore;
                                            Debug.Log("计算口语：" + saveExamScoreData.score);
                                        }
                                        else
                                        {
                                            saveExamScoreData.score += paper.eachScore;
                                        }
                                        examinationScoreDetailStruct.tNum++;
                                        saveExamScoreData.rightNum++;
                                        examinationTypeScore.rightNum++;
                                    }
                                }
                                else
                                {
                                    // An unanswered topic records one empty string per entry of
                                    // the answer key, so the saved list has the same length as the
                                    // key; a key of two answers gives two empty strings.
                                    examinationScoreDetailStruct.answers1 = new List<string>();
                                    foreach (string str in topic.single.answers)
                                    {
                                        examinationScoreDetailStruct.answers1.Add("");
                                    }
                                }
                            }
                            else if (topic.type == 1)
                            {

                                // Ordinary complex topics score each question separately, and tNum
                                // counts the correct questions of this topic.
                                if (topic.typeid != "CorrectWQ-EssayCorrection")
                                {
                                    examinationScoreDetailStruct.answers2 = new List<ExaminationScoreDetailStruct.ExaminationScoreDetailStructData>();
                                    foreach (ExaminationQuestionDate qus in topic.complex.questions)
                                    {
                                        saveExamScoreData.allNum++;
                                        examinationTypeScore.allNum++;
                                        ExaminationScoreDetailStruct.ExaminationScoreDetailStructData examinationScoreDetailStructData = new ExaminationScoreDetailStruct.ExaminationScoreDetailStructData();
                                        if (qus.isDo)
                                        {
                                            examinationScoreDetailStructData.answers = qus.userAnswers;
                                            if (qus.isRight)
                                            {
                                                saveExamScoreData.score += paper.eachScore;
                                                examinationScoreDetailStruct.tNum++;
                                                saveExamScoreData.rightNum++;
                                                examinationTypeScore.rightNum++;
                                            }
                                        }
                                        else
                                        {
                                            // Same placeholder rule as for unanswered single
                                            // topics, sized by this question's answer key.
                                            List<string> uAnswers = new List<string>();
                                            foreach (string answer in qus.answers)
                                            {
                                                uAnswers.Add("");
                                            }
                                            examinationScoreDetailStructData.answers = uAnswers;
                                        }
                                        examinationScoreDetailStruct.answers2.Add(examinationScoreDetailStructData);
                                    }
                                }
                                else if (topic.typeid == "CorrectWQ-EssayCorrection")
                                {
                                    // Essay correction is scored word by word from the first
                                    // question's userAnswers_CorrectWQ, yet the whole topic counts
                                    // as a single item in allNum. Each correctly handled word adds
                                    // eachScore to score and one to both i and tNum.
                                    examinationScoreDetailStruct.answers3 = topic.complex.questions[0].userAnswers_CorrectWQ;
                                    int i = 0;
                                    saveExamScoreData.allNum++;
                                    examinationTypeScore.allNum++;

                                    if (examinationScoreDetailStruct.answers3 != null)
                                    {
                                        int j = 0;
                                        foreach (CorrectWQDateStruct item in examinationScoreDetailStruct.answers3)
                                        {
                                            // j advances for blank words, for words with an empty
                                            // or "null" status that the user changed, and for
                                            // every marked word with any other status; once j
                                            // reaches 10, the remaining items are skipped. Items
                                            // with an empty mystatus, and words with an empty or
                                            // "null" status that the user left unchanged, neither
                                            // score nor advance j.
                                            if (j < 10)
                                            {
                                                if (item.word == null || item.word == "")
                                                {
                                                    j++;
                                                    continue;
                                                }
                                                else
                                                {

                                                    if (item.mystatus != null && item.mystatus != "")
                                                    {

                                                        // With a status of the text "null" or an empty
                                                        // status, a user word that differs from item.word
                                                        // only advances j, and a matching word earns nothing
                                                        // and does not advance j.
                                                        if (item.status == "null" || item.status == "")
                                                        {
                                                            if (item.myword != item.word)
                                                            {
                                                                j++;
                                                                continue;
                                                            }
                                                        }
                                                        else if (item.status == "modify")
                                                        {
                                                            // When modify contains "^", any of the pieces it
                                                            // separates is accepted: a modify of "a^b" accepts a
                                                            // myword of "a" or "b".
                                                            if (item.modify.Contains("^") == true)
                                                            {
                                                                if (item.modify.Split('^').Contains(item.myword) == true)
                                                                {
                                                                    saveExamScoreData.score += paper.eachScore;
                                                                    examinationScoreDetailStruct.tNum++;
                                                                    i++;
                                                                }
                                                            }
                                                            //没有^符号
                                                            //d.modify为正确内容
                                                            else
                                                            {
                                                                if (item.myword == item.modify)
                                                                {
                                                                    saveExamScoreData.score += paper.eachScore;
                                                                    examinationScoreDetailStruct.tNum++;
                                                                    i++;
                                                                }
                                                            }

                                                            j++;
                                                        }
                                                        else
                                                        {
                                                            // Any other status scores when the user's word
                                                            // equals the original item.word.
                                                            if (item.myword == item.word)
                                                            {
                                                                saveExamScoreData.score += paper.eachScore;
                                                                examinationScoreDetailStruct.tNum++;
                                                                i++;
                                                            }
                                                            j++;
                                                        }
                                                    }

                                                }
                                            }

                                        }

                                    }
                                    // Ten or more correct words mark the topic's first question as
                                    // right and count the topic as one right item, which writes
                                    // isRight into the exam data itself. Example: 9 correct words
                                    // add 9 times eachScore to score but nothing to rightNum.
                                    if (i >= 10)
                                    {
                                        topic.complex.questions[0].isRight = true;
                                        saveExamScoreData.rightNum++;
                                        examinationTypeScore.rightNum++;
                                    }
                                }

                            }
                            saveExamScoreData.details.data.Add(examinationScoreDetailStruct);

                        }

                    }
                }
            }
            // The total is mirrored into examConstanData.self_score.
            examConstanData.self_score = saveExamScoreData.score;
        }
    }

    /// <summary>
    /// Same walk and scoring rules as CalculateScore, with three differences: the base
    /// CalculateScore is not called, records go to subjectdetails instead of details, and each
    /// record is keyed by topicID and carries the topic's nodeId.
    /// </summary>
    public void CalculateSubjectScore(bool isSaveScore)
    {
        if (examConstanData != null)
        {
            saveExamScoreData = new ExaminationScoreData();
            saveExamScoreData.did = examConstanData.did;
            saveExamScoreData.pid = examConstanData.paperID;
            if (examConstanData.paperID == null || examConstanData.paperID == "")
            {
                saveExamScoreData.pid = "";
            }
            saveExamScoreData.spendTime = 0;
            saveExamScoreData.score = 0;
            saveExamScoreData.rightNum = 0;
            saveExamScoreData.allNum = 0;
            saveExamScoreData.subjectdetails = new SubjectExaminationScoreDetail();
            saveExamScoreData.subjectdetails.data = new List<SubjectExaminationScoreDetailStruct>();
            saveExamScoreData.examinationTypeScoreList = new List<ExaminationTypeScore>();
            if (examConstanData.tp != null)
            {

                foreach (ExaminationPaperDate paper in examConstanData.tp)
                {
                    if (paper.topic != null)
                    {
                        foreach (ExaminationTopicDate topic in paper.topic)
                        {
                            SubjectExaminationScoreDetailStruct examinationScoreDetailStruct = new SubjectExaminationScoreDetailStruct();
                            examinationScoreDetailStruct.tid = topic.topicID;
                            examinationScoreDetailStruct.duration = topic.duration;
                            examinationScoreDetailStruct.nodeId = topic.nodeId;
                            ExaminationTypeScore examinationTypeScore = saveExamScoreData.FindExaminationTypeScore(topic.typeMain + "-" + topic.typeSub, 0);
                            if (examinationScoreDetailStruct.duration > 0)
                            {
                                examinationScoreDetailStruct.duration = float.Parse(examinationScoreDetailStruct.duration.ToString("00"));
                            }
                            examinationScoreDetailStruct.tNum = 0;
                            if (topic.type == 0)
                            {
                                saveExamScoreData.allNum++;
                                examinationTypeScore.allNum++;

                                if (topic.single.isDo)
                                {
                                    examinationScoreDetailStruct.answers1 = topic.single.userAnswers;
                                    if (topic.single.isRight == true)
                                    {
                                        if (topic.typeid.Contains("Speak") == true || topic.typeid.Contains("speak"))
                                        {
                                            Debug.Log(saveExamScoreData.score);
                                            // The speaking share works as in CalculateScore: a
                                            // first answer of "60" with eachScore 5 adds 3.
                                            saveExamScoreData.score += float.Parse(topic.single.userAnswers[0]) / 100 * paper.eachScore;
                                            Debug.Log("计算口语：" + saveExamScoreData.score);
                                        }
                                        else
                                        {
                                            saveExamScoreData.score += paper.eachScore;
                                        }
                                        examinationScoreDetailStruct.tNum++;
                                        saveExamScoreData.rightNum++;
                                        examinationTypeScore.rightNum++;
                                    }
                                }
                                else
                                {
                                    examinationScoreDetailStruct.answers1 = new List<string>();
                                    foreach (string str in topic.single.answers)
                                    {
                                        examinationScoreDetailStruct.answers1.Add("");
                                    }
                                }
                            }
                            else if (topic.type == 1)
                            {
                                if (topic.typeid != "CorrectWQ-EssayCorrection")
                                {
                                    examinationScoreDetailStruct.answers2 = new List<SubjectExaminationScoreDetailStruct.ExaminationScoreDetailStructData>();
                                    foreach (ExaminationQuestionDate qus in topic.complex.questions)
                                    {
                                        saveExamScoreData.allNum++;
                                        examinationTypeScore.allNum++;
                                        SubjectExaminationScoreDetailStruct.ExaminationScoreDetailStructData examinationScoreDetailStructData = new SubjectExaminationScoreDetailStruct.ExaminationScoreDetailStructData();
                                        if (qus.isDo)
                                        {
                                            examinationScoreDetailStructData.answers = qus.userAnswers;
                                            if (qus.isRight)
                                            {
                                                saveExamScoreData.score += paper.eachScore;
                                                examinationScoreDetailStruct.tNum++;
                                                saveExamScoreData.rightNum++;
                                                examinationTypeScore.rightNum++;
                                            }
                                        }
                                        else
                                        {
                                            List<string> uAnswers = new List<string>();
                                            foreach (string answer in qus.answers)
                                            {
                                                uAnswers.Add("");
                                            }
                                            examinationScoreDetailStructData.answers = uAnswers;
                                        }
                                        examinationScoreDetailStruct.answers2.Add(examinationScoreDetailStructData);
                                    }
                                }
                                else if (topic.typeid == "CorrectWQ-EssayCorrection")
                                {
                                    // Essay correction follows the same 10-word rules as in
                                    // CalculateScore, including setting the first question's
                                    // isRight once i reaches 10.
                                    examinationScoreDetailStruct.answers3 = topic.complex.questions[0].userAnswers_CorrectWQ;
                                    int i = 0;
                                    saveExamScoreData.allNum++;
                                    examinationTypeScore.allNum++;

                                    if (examinationScoreDetailStruct.answers3 != null)
                                    {
                                        int j = 0;
                                        foreach (CorrectWQDateStruct item in examinationScoreDetailStruct.answers3)
                                        {
                                            if (j < 10)
                                            {
                                                if (item.word == null || item.word == "")
                                                {
                                                    j++;
                                                    continue;
                                                }
                                                else
                                                {

                                                    if (item.mystatus != null && item.mystatus != "")
                                                    {

                                                        if (item.status == "null" || item.status == "")
                                                        {
                                                            if (item.myword != item.word)
                                                            {
                                                                j++;
                                                                continue;
                                                            }
                                                        }
                                                        else if (item.status == "modify")
                                                        {
                                                            if (item.modify.Contains("^") == true)
                                                            {
                                                                if (item.modify.Split('^').Contains(item.myword) == true)
                                                                {
                                                                    saveExamScoreData.score += paper.eachScore;
                                                                    examinationScoreDetailStruct.tNum++;
                                                                    i++;
                                                                }
                                                            }
                                                            //没有^符号
                                                            //d.modify为正确内容
                                                            else
                                                            {
                                                                if (item.myword == item.modify)
                                                                {
                                                                    saveExamScoreData.score += paper.eachScore;
                                                                    examinationScoreDetailStruct.tNum++;
                                                                    i++;
                                                                }
                                                            }

                                                            j++;
                                                        }
                                                        else
                                                        {
                                                            if (item.myword == item.word)
                                                            {
                                                                saveExamScoreData.score += paper.eachScore;
                                                                examinationScoreDetailStruct.tNum++;
                                                                i++;
                                                            }
                                                            j++;
                                                        }
                                                    }

                                                }
                                            }

                                        }

                                    }
                                    if (i >= 10)
                                    {
                                        topic.complex.questions[0].isRight = true;
                                        saveExamScoreData.rightNum++;
                                        examinationTypeScore.rightNum++;
                                    }
                                }

                            }

                            saveExamScoreData.subjectdetails.data.Add(examinationScoreDetailStruct);
                        }
                    }
                }
            }
            examConstanData.self_score = saveExamScoreData.score;
        }
    }

    /// <summary>
    /// Summarizes a cloze paper as a percentage and an answer string. It reads topic.complex on
    /// every topic, so it expects only complex topics. Each answered question contributes its first
    /// user answer followed by "_", an unanswered one contributes just "_", and the final character
    /// is cut off. Answers "A", none and "C" give "A__C_", which is returned as "A__C" and splits
    /// on the underscore back into three slots.
    /// </summary>
    public string CalculateClozeScore()
    {

        int num = 0;
        int rNum = 0;
        string clozeAnswer = "";
        if (examConstanData != null)
        {
            if (examConstanData.tp != null)
            {
                foreach (ExaminationPaperDate paper in examConstanData.tp)
                {
                    if (paper.topic != null)
                    {
                        foreach (ExaminationTopicDate topic in paper.topic)
                        {
                            foreach (ExaminationQuestionDate ques in topic.complex.questions)
                            {
                                num++;
                                if (ques.isDo)
                                {
                                    clozeAnswer += ques.userAnswers[0] + "_";
                                    if (ques.isRight)
                                    {
                                        rNum++;
                                    }
                                }
                                else
                                {
                                    clozeAnswer += "_";
                                }

                            }
                        }
                    }
                }

            }
        }
        // self_score starts at 0 and stays 0 when no questions were found.
        examConstanData.self_score = 0;
        clozeAnswer = clozeAnswer.Substring(0, clozeAnswer.Length - 1);
        if (num > 0)
        {
            // The percentage of correct questions is rounded to one decimal, with midpoints
            // rounded away from zero: 2 of 3 gives 66.67, rounded to 66.7, and 49 of 400 gives
            // 12.25, rounded to 12.3.
            examConstanData.self_score = (float)System.Math.Round(((double)rNum / (double)num) * 100, 1, MidpointRounding.AwayFromZero);
            Debug.Log("成绩：" + rNum + " " + num + "\n" + clozeAnswer);
        }
        return clozeAnswer;
    }

    /// <summary>
    /// Splits the tested words into mastered and missed ones. errorWord is both input and output: a
    /// word already in it is never added to the returned list, and a word missed anywhere is moved
    /// from the right list into errorWord. Example: "apple" right in one topic and wrong in a later
    /// one ends up only in errorWord, and the reverse order gives the same result.
    /// </summary>
    public List<string> CalculateWordScore(ref List<string> errorWord)
    {
        List<string> rightWord = new List<string>();
        if (examConstanData != null)
        {
            if (examConstanData.tp != null)
            {
                foreach (ExaminationPaperDate paper in examConstanData.tp)
                {
                    if (paper.topic != null)
                    {
                        foreach (ExaminationTopicDate topic in paper.topic)
                        {
                            // For complex topics the word is taken from question.remarks, where
                            // InitWordMistakeData stores it.
                            if (topic.type == 1)
                            {
                                foreach (ExaminationQuestionDate question in topic.complex.questions)
                                {
                                    if (question.isRight)
                                    {
                                        if (!rightWord.Contains(question.remarks) && !errorWord.Contains(question.remarks))
                                        {
                                            rightWord.Add(question.remarks);
                                        }
                                    }
                                    else
                                    {
                                        if (!errorWord.Contains(question.remarks))
                                        {
                                            errorWord.Add(question.remarks);
                                        }
                                        if (rightWord.Contains(question.remarks))
                                        {
                                            rightWord.Remove(question.remarks);
                                        }
                                    }
                                }
                            }
                            else if (topic.type == 0)
                            {
                                // Single topics are mapped to words through examConstanData.words.
                                // Every entry whose ids list contains this topicID is affected, so
                                // one topic can mark several words.
                                if (topic.single.isRight)
                                {
                                    foreach (ExaminationData.WordData wordData in examConstanData.words)
                                    {
                                        if (wordData.ids.Contains(topic.topicID))
                                        {
                                            if (!rightWord.Contains(wordData.word) && !errorWord.Contains(wordData.word))
                                            {
                                                rightWord.Add(wordData.word);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    foreach (var wordData in examConstanData.words)
                                    {
                                        if (wordData.ids.Contains(topic.topicID))
                                        {
                                            if (!errorWord.Contains(wordData.word))
                                            {
                                                errorWord.Add(wordData.word);
                                            }
                                            if (rightWord.Contains(wordData.word))
                                            {
                                                rightWord.Remove(wordData.word);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return rightWord;
    }

    /// <summary>
    /// Adds per-group tallies to the saveExamScoreData built by an earlier score call and does not
    /// touch its score, allNum or rightNum totals. For every gmMap entry, each topic whose topicID
    /// is listed in gm.tid adds one item per complex question or one per single topic. A topic
    /// listed under several entries counts in each of them, and a second call doubles the tallies,
    /// since nothing is reset here.
    /// </summary>
    public void CalculateGmScore()
    {
        if (basicBookEmphasisData != null)
        {
            if (basicBookEmphasisData.gmMap != null)
            {
                foreach (BasicBookEmphasisGmMap gm in basicBookEmphasisData.gmMap)
                {

                    // The group key is looked up with 1 as the second argument, while the per-type
                    // tallies in the score methods pass 0.
                    ExaminationTypeScore examinationTypeScore = saveExamScoreData.FindExaminationTypeScore(gm.gm, 1);
                    if (examConstanData != null)
                    {
                        if (examConstanData.tp != null)
                        {
                            foreach (ExaminationPaperDate paper in examConstanData.tp)
                            {
                                if (paper.topic != null)
                                {
                                    foreach (ExaminationTopicDate topic in paper.topic)
                                    {
                                        if (gm.tid.Contains(topic.topicID))
                                        {

                                            if (topic.type == 1)
                                            {
                                                foreach (ExaminationQuestionDate question in topic.complex.questions)
                                                {
                                                    examinationTypeScore.allNum++;
                                                    if (question.isRight)
                                                    {
                                                        examinationTypeScore.rightNum++;
                                                    }

                                                }
                                            }
                                            else if (topic.type == 0)
                                            {
                                                examinationTypeScore.allNum++;
                                                if (topic.single.isRight)
                                                {
                                                    examinationTypeScore.rightNum++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scores a task paper as averages. Each topic record holds the topic's value and a flat answer
    /// list, and the paper score is the summed points divided by allNum and truncated. Unlike
    /// CalculateScore, a speaking result is added as its raw number rather than scaled by
    /// eachScore, and no per-type tallies are filled.
    /// </summary>
    public void CalculateNawTaskScore()
    {
        if (examConstanData != null)
        {
            saveExamScoreData = new ExaminationScoreData();
            saveExamScoreData.did = examConstanData.did;
            saveExamScoreData.pid = examConstanData.paperID;
            if (examConstanData.paperID == null || examConstanData.paperID == "")
            {
                saveExamScoreData.pid = "";
            }
            saveExamScoreData.spendTime = 0;
            saveExamScoreData.score = 0;
            saveExamScoreData.rightNum = 0;
            saveExamScoreData.allNum = 0;
            saveExamScoreData.newTaskDetails = new ExaminationNewTaskScore();
            saveExamScoreData.newTaskDetails.data = new List<ExaminationNewTaskScoreStruct>();
            saveExamScoreData.examinationTypeScoreList = new List<ExaminationTypeScore>();
            if (examConstanData.tp != null)
            {
                foreach (ExaminationPaperDate paper in examConstanData.tp)
                {
                    if (paper.topic != null)
                    {
                        foreach (ExaminationTopicDate topic in paper.topic)
                        {

                            ExaminationNewTaskScoreStruct examinationNewTaskScoreStruct = new ExaminationNewTaskScoreStruct();
                            examinationNewTaskScoreStruct.id = topic.titleid;
                            examinationNewTaskScoreStruct.score = 0;
                            if (topic.type == 0)
                            {
                                saveExamScoreData.allNum++;
                                if (topic.single.isDo)
                                {
                                    examinationNewTaskScoreStruct.answers = topic.single.userAnswers;
                                    if (topic.single.isRight == true)
                                    {
                                        if (topic.typeid.Contains("Speak") == true || topic.typeid.Contains("speak"))
                                        {
                                            Debug.Log(saveExamScoreData.score);
                                            // Example: a speaking answer of "85.5" adds 85.5 to
                                            // the running sum and stores 85 for the topic.
                                            saveExamScoreData.score += float.Parse(topic.single.userAnswers[0]);
                                            // The per-topic value is parsed as a float and
                                            // truncated to int.
                                            examinationNewTaskScoreStruct.score = (int)float.Parse(topic.single.userAnswers[0]);
                                            Debug.Log("计算口语：" + saveExamScoreData.score);
                                        }
                                        else
                                        {
                                            saveExamScoreData.score += paper.eachScore;
                                            examinationNewTaskScoreStruct.score = (int)paper.eachScore;
                                        }

                                        saveExamScoreData.rightNum++;
                                    }
                                }
                                else
                                {
                                    examinationNewTaskScoreStruct.answers = new List<string>();
                                    foreach (string str in topic.single.answers)
                                    {
                                        examinationNewTaskScoreStruct.answers.Add("");
                                    }
                                }
                            }
                            else if (topic.type == 1)
                            {
                                examinationNewTaskScoreStruct.answers = new List<string>();
                                foreach (ExaminationQuestionDate qus in topic.complex.questions)
                                {
                                    saveExamScoreData.allNum++;
                                    if (qus.isDo)
                                    {
                                        // The answers of all questions are concatenated into one
                                        // list. An unanswered question adds one empty string per
                                        // entry of its key, so positions stay aligned with the
                                        // keys.
                                        examinationNewTaskScoreStruct.answers.AddRange(qus.userAnswers);
                                        if (qus.isRight)
                                        {
                                            saveExamScoreData.score += paper.eachScore;
                                            examinationNewTaskScoreStruct.score += (int)paper.eachScore;
                                            saveExamScoreData.rightNum++;
                                        }
                                    }
                                    else
                                    {
                                        foreach (string answer in qus.answers)
                                        {
                                            examinationNewTaskScoreStruct.answers.Add("");
                                        }
                                    }
                                }
                                // The topic value becomes the average points per question,
                                // truncated: 4 questions with eachScore 10 and 3 right give 30 / 4
                                // = 7.5, stored as 7.
                                examinationNewTaskScoreStruct.score = examinationNewTaskScoreStruct.score > 0 ? (int)((float)examinationNewTaskScoreStruct.score / (float)topic.complex.questions.Count) : 0;
                            }
                            saveExamScoreData.newTaskDetails.data.Add(examinationNewTaskScoreStruct);

                        }
                    }
                }
            }
            // The paper score is the summed points divided by the number of items, truncated. A
            // speaking answer of 80, a right single topic worth 10 and a 4-question topic with 3
            // right at eachScore 10 give (80 + 10 + 30) / 6 = 20; a positive sum implies allNum is
            // above zero.
            saveExamScoreData.score = saveExamScoreData.score > 0 ? (int)(saveExamScoreData.score / saveExamScoreData.allNum) : 0;
            examConstanData.self_score = saveExamScoreData.score;
        }
    }

    /// <summary>
    /// Same scoring as CalculateNawTaskScore, except that each record is keyed by topicID as a
    /// string and keeps one answer list per question instead of a flat list; a single topic stores
    /// its list as the only element.
    /// </summary>
    public void CalculateNawTaskUnitScore()
    {
        if (examConstanData != null)
        {
            saveExamScoreData = new ExaminationScoreData();
            saveExamScoreData.did = examConstanData.did;
            saveExamScoreData.pid = examConstanData.paperID;
            if (examConstanData.paperID == null || examConstanData.paperID == "")
            {
                saveExamScoreData.pid = "";
            }
            saveExamScoreData.spendTime = 0;
            saveExamScoreData.score = 0;
            saveExamScoreData.rightNum = 0;
            saveExamScoreData.allNum = 0;
            saveExamScoreData.newTaskUnitDetails = new ExaminationNewTaskUnitScore();
            saveExamScoreData.newTaskUnitDetails.data = new List<ExaminationNewTaskUnitScoreStruct>();
            saveExamScoreData.examinationTypeScoreList = new List<ExaminationTypeScore>();
            if (examConstanData.tp != null)
            {
                foreach (ExaminationPaperDate paper in examConstanData.tp)
                {
                    if (paper.topic != null)
                    {
                        foreach (ExaminationTopicDate topic in paper.topic)
                        {
                            ExaminationNewTaskUnitScoreStruct examinationNewTaskScoreStruct = new ExaminationNewTaskUnitScoreStruct();
                            examinationNewTaskScoreStruct.id = topic.topicID.ToString();
                            examinationNewTaskScoreStruct.score = 0;
                            examinationNewTaskScoreStruct.answers = new List<List<string>>();
                            if (topic.type == 0)
                            {
                                saveExamScoreData.allNum++;
                                if (topic.single.isDo)
                                {
                                    examinationNewTaskScoreStruct.answers.Add(topic.single.userAnswers);
                                    if (topic.single.isRight == true)
                                    {
                                        if (topic.typeid.Contains("Speak") == true || topic.typeid.Contains("speak"))
                                        {
                                            Debug.Log(saveExamScoreData.score);
                                            // The speaking result in the first user answer is
                                            // parsed as a float; the per-topic value is truncated
                                            // to int.
                                            saveExamScoreData.score += float.Parse(topic.single.userAnswers[0]);
                                            examinationNewTaskScoreStruct.score = (int)float.Parse(topic.single.userAnswers[0]);
                                            Debug.Log("计算口语：" + saveExamScoreData.score);
                                        }
                                        else
                                        {
                                            saveExamScoreData.score += paper.eachScore;
                                            examinationNewTaskScoreStruct.score = (int)paper.eachScore;
                                        }

                                        saveExamScoreData.rightNum++;
                                    }
                                }
                                else
                                {
                                    // An unanswered single topic still gets one inner list, filled
                                    // with one empty string per key entry, so answers[0] exists
                                    // for every single topic.
                                    examinationNewTaskScoreStruct.answers.Add(new List<string>());
                                    foreach (string str in topic.single.answers)
                                    {
                                        examinationNewTaskScoreStruct.answers[0].Add("");
                                    }
                                }
                            }
                            else if (topic.type == 1)
                            {
                                examinationNewTaskScoreStruct.answers = new List<List<string>>();
                                foreach (ExaminationQuestionDate qus in topic.complex.questions)
                                {
                                    saveExamScoreData.allNum++;
                                    if (qus.isDo)
                                    {
                                        examinationNewTaskScoreStruct.answers.Add(qus.userAnswers);
                                        if (qus.isRight)
                                        {
                                            saveExamScoreData.score += paper.eachScore;
                                            examinationNewTaskScoreStruct.score += (int)paper.eachScore;
                                            saveExamScoreData.rightNum++;
                                        }
                                    }
                                    else
                                    {
                                        // A placeholder list sized to the question's key keeps
                                        // exactly one inner list per question.
                                        List<string> uAnswers = new List<string>();
                                        for (int i = 0; i < qus.answers.Count; i++)
                                        {
                                            uAnswers.Add("");
                                        }
                                        examinationNewTaskScoreStruct.answers.Add(uAnswers);
                                    }
                                }
                                examinationNewTaskScoreStruct.score = examinationNewTaskScoreStruct.score > 0 ? (int)((float)examinationNewTaskScoreStruct.score / (float)topic.complex.questions.Count) : 0;
                            }

                            saveExamScoreData.newTaskUnitDetails.data.Add(examinationNewTaskScoreStruct);

                        }
                    }
                }
            }
            // Same averaging and truncation as in CalculateNawTaskScore.
            saveExamScoreData.score = saveExamScoreData.score > 0 ? (int)(saveExamScoreData.score / saveExamScoreData.allNum) : 0;
            examConstanData.self_score = saveExamScoreData.score;
        }
    }


    /// <summary>
    /// Counts answered items into doChoisePorblemCount, one per answered single topic and one per
    /// answered question of any other topic. It reads the exam through the static Get property, so
    /// when this instance is not the singleton it counts the singleton's data.
    /// </summary>
    public void UpDateIsDo()
    {
        doChoisePorblemCount = 0;
        foreach (ExaminationPaperDate paper in Get.GetExamNormalData().tp)
        {
            foreach (ExaminationTopicDate topic in paper.topic)
            {
                if (topic.type == 0)
                {
                    if (topic.single.isDo == true)
                    {
                        doChoisePorblemCount++;
                    }
                }
                else
                {
                    foreach (ExaminationQuestionDate question in topic.complex.questions)
                    {
                        if (question.isDo == true)
                        {
                            doChoisePorblemCount++;
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Prepares review of a saved paper. Every single topic and every question of type-1 topics is
    /// marked as answered, and isRight is recomputed by comparing only the first user answer with
    /// the first key entry, case-sensitively. User answers "B" and "C" against a key of "B" and "D"
    /// count as right, and an empty user list counts as wrong.
    /// </summary>
    public void InitLookAnswerData()
    {
        foreach (ExaminationPaperDate paper in GetExamNormalData().tp)
        {
            foreach (ExaminationTopicDate topic in paper.topic)
            {
                if (topic.type == 0)
                {
                    topic.single.isDo = true;
                    topic.single.isRight = false;
                    if (topic.single.userAnswers.Count > 0)
                    {
                        if (topic.single.userAnswers[0].Equals(topic.single.answers[0]))
                        {
                            topic.single.isRight = true;
                        }
                    }
                }
                else if (topic.type == 1)
                {
                    foreach (ExaminationQuestionDate questions in topic.complex.questions)
                    {
                        questions.isDo = true;
                        questions.isRight = false;

                        if (questions.userAnswers.Count > 0)
                        {
                            if (questions.userAnswers[0].Equals(questions.answers[0]))
                            {
                                questions.isRight = true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the review part for wordList: one complex topic with one question per word, each
    /// worth 1, and a totalScore equal to the word count, inserted at index 0 of
    /// examConstanData.tp. A single random format is picked per call, so every question in the part
    /// shares it.
    /// </summary>
    public void InitWordMistakeData()
    {
        ExaminationPaperDate examPaper = new ExaminationPaperDate();
        examPaper.type = "单词";
        examPaper.totalScore = wordList.Count;
        examPaper.eachScore = 1;
        examPaper.topic = new List<ExaminationTopicDate>();
        ExaminationTopicDate examTopic = new ExaminationTopicDate();
        examTopic.type = 1;
        examTopic.typeMain = "单词";
        // With int arguments Range excludes the upper bound, so ran is 0, 1 or 2, one value for
        // each branch below.
        int ran = UnityEngine.Random.Range(0, 3);
        examTopic.complex = new ExaminationChoiseProblemDate();
        examTopic.complex.questions = new List<ExaminationQuestionDate>();
        examTopic.complex.analysis = new List<string>();
        if (ran == 0)
        {
            examTopic.typeSub = "根据单词选择汉语";
            examTopic.typeid = "Word-ChToEn";
        }
        else if (ran == 1)
        {
            examTopic.typeSub = "根据汉语选择单词";
            examTopic.typeid = "Word-EnToCh";
        }
        else if (ran == 2)
        {
            examTopic.typeSub = "根据听力写出单词";
            examTopic.typeid = "Word-ListenQ";
        }
        foreach (string str in wordList)
        {
            ExaminationQuestionDate question = new ExaminationQuestionDate();
            question.options = new List<ExaminationOptionDate>();
            question.optionsType = "TXT";
            // remarks holds the tested word; CalculateWordScore reads it back to sort words into
            // right and wrong.
            question.remarks = str;
            WordData.WordObj obj = Data.FindMasterWord(str, true);
            if (ran == 0 || ran == 1)
            {
                // Options for the two choice formats: four random words are requested, one is
                // dropped and the tested word's entry is added. If the tested word is among them,
                // that copy is dropped; otherwise a random one from positions 0 to 2 is dropped.
                // With four words returned, this leaves four options that include the tested word.
                List<WordData.WordObj> objList = Data.GetRandomWordObjs(4);
                WordData.WordObj currentObj = null;
                foreach (var item in objList)
                {
                    if (item.word == str)
                    {
                        currentObj = item;
                    }
                }
                if (currentObj != null)
                {
                    objList.Remove(currentObj);
                }
                else
                {
                    objList.RemoveAt(UnityEngine.Random.Range(0, 3));
                }
                objList.Add(obj);
                // The list returned by Tools.GetRandomList sets the option order.
                objList = Tools.GetRandomList(objList);
                if (ran == 0)
                {
                    // Format 0 uses the word as the title and shows a meaning in each option,
                    // taken from the first non-blank of c1, c2 and c3. tmp starts empty, so +=
                    // gives the same text as a plain assignment.
                    question.title = new List<string>() { str };
                    for (int i = 0; i < objList.Count; i++)
                    {
                        string tmp = "";
                        //允许返回空字符作为选项，避免题库未含选项的情况
                        if (objList[i].c1 != null && !objList[i].c1.Trim().Equals("") && !objList[i].c1.Trim().Equals(" "))
                        {
                            tmp = objList[i].c1;
                        }
                        else if (objList[i].c2 != null && !objList[i].c2.Trim().Equals("") && !objList[i].c2.Trim().Equals(" "))
                        {
                            tmp += objList[i].c2;
                        }
                        else if (objList[i].c3 != null && !objList[i].c3.Trim().Equals("") && !objList[i].c3.Trim().Equals(" "))
                        {
                            tmp += objList[i].c3;
                        }
                        // Option ids are 1-based positions as text, "1" to "4" for four options,
                        // and the answer key stores the id of the option whose word matches the
                        // tested word.
                        ExaminationOptionDate option = CreateOption((i + 1), tmp);
                        question.options.Add(option);
                        if (objList[i].word == str)
                        {
                            question.answers = new List<string>() { option.id };
                        }
                    }
                }
                else
                {
                    // Format 1 uses the tested word's meaning as the title, and the options show
                    // the candidate words.
                    string tmp = "";
                    if (obj.c1 != null && !obj.c1.Trim().Equals(""))
                    {
                        tmp = obj.c1;
                    }
                    else if (obj.c2 != null && !obj.c2.Trim().Equals(""))
                    {
                        tmp += obj.c2;
                    }
                    else if (obj.c3 != null && !obj.c3.Trim().Equals(""))
                    {
                        tmp += obj.c3;
                    }
                    question.title = new List<string>() {tmp};
                    for (int i = 0; i < objList.Count; i++)
                    {
                        ExaminationOptionDate option = CreateOption((i + 1), objList[i].word);
                        question.options.Add(option);
                        if (objList[i].word == str)
                        {
                            question.answers = new List<string>() { option.id };
                        }
                    }
                }
            }
            else if (ran == 2)
            {
                // Format 2 has no options: the title is the meaning and the expected answer is the
                // word text itself.
                string tmp = "";
                if (obj.c1 != null && !obj.c1.Trim().Equals(""))
                {
                    tmp = obj.c1;
                }
                else if (obj.c2 != null && !obj.c2.Trim().Equals(""))
                {
                    tmp += obj.c2;
                }
                else if (obj.c3 != null && !obj.c3.Trim().Equals(""))
                {
                    tmp += obj.c3;
                }
                question.title = new List<string>() { tmp};
                question.answers = new List<string>() { str };
            }
            examTopic.complex.questions.Add(question);
        }
        examPaper.topic.Add(examTopic);
        // Inserting at 0 puts the review part ahead of the paper's own parts and shifts every
        // existing part up by one index.
        examConstanData.tp.Insert(0, examPaper);
    }

    /// <summary>
    /// Wraps display text as an option whose id is index converted to a string.
    /// </summary>
    private ExaminationOptionDate CreateOption(int index, string content)
    {
        ExaminationOptionDate temp;
        temp = new ExaminationOptionDate()
        {
            id = index.ToString(),         op = content
        };
        return temp;
    }
}
