/*
 * Scores spoken short-answer items, where several right answers may be accepted and the best
 * evaluation counts. Init resets per-item state and calls SortAnswers to queue the answers, and
 * ReadyRecord calls StartRecord, which records against the first queued answer. Each CallBack
 * keeps the best Chivox.WordGrade so far, then hands the recorded clip back to Chivox with the
 * next queued answer. Once both queues are used up, it writes the final score and answer and
 * resets the indices.
 */
using System.Collections.Generic;
using System.Text;
using static AILayer.AiEngine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static WordBankData;

public class ExamSpokenShortAnswerCtrl : ExamSpokenBase
{


    /// <summary>
    /// Groups of candidate sentences keyed by position. A group of two or more is evaluated as
    /// RecordType.LIMITED and a group of one as RecordType.SENTENCE; SortAnswers clears it on each
    /// Init.
    /// </summary>
    private Dictionary<int, Dictionary<int, string>> shortAnswerList = new Dictionary<int, Dictionary<int, string>>();
    private Dictionary<int, string> longAnswerList = new Dictionary<int, string>();
    /// <summary>
    /// Next position in each queue; StartRecord and CallBack advance them, and the final CallBack
    /// resets both to 0.
    /// </summary>
    private int shortChivoxIndex;
    private int longChivoxIndex;

    /// <summary>
    /// Static, so every instance shares them. SortAnswers resets isSQA each time and rewrites
    /// Answer_original when choiseProblem is set.
    /// </summary>
    private static bool isSQA = false;
    private static string Answer_original = "";
    /// <summary>
    /// Best grade so far, with the sentence it came from and, for RecordType.SENTENCE results, a
    /// copy of its per-unit scores used by PaEssayChange.
    /// </summary>
    private float score;
    private string sentence;
    private List<WordBankObj.CharaObj> scoreList;
    /// <summary>
    /// True after Init for an item whose choiseProblemIndex is above 0; static and read-only from
    /// outside.
    /// </summary>
    public static bool First_No { get { return first_no; } }
    private static bool first_no = false;

    private RecordType recordType;
    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void Init()
    {
        first_no = false;
        base.Init();
        SortAnswers();
        // Clearing score and sentence makes the best-of comparison in CallBack start fresh for
        // each item.
        score = 0;
        sentence = "";

        var recordButton = CoreEngine.Get.voiceModule.recordButton;
        recordButton.GetComponent<Button>().onClick.RemoveAllListeners();
        if (choiseProblem.right_answers != null && choiseProblem.right_answers.Count > 0)
        {
            recordButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                if (ExamManagerBase.Instance.isExerciseModel)
                {
                    ReadyRecord();
                }
            });
        }

        Debug.Log("------------choiseProblemIndex--------------:" + choiseProblemIndex);
        if (choiseProblemIndex > 0)
        {
            first_no = true;
        }
    }

    public override void LoadNormalExamProblem()
    {
        base.LoadNormalExamProblem();
    }

    public override void RefreshScene()
    {
        Init();
        base.RefreshScene();
    }

    public override void ReadyRecord(System.Action<float> action = null)
    {
        base.ReadyRecord();
        if (ExamManagerBase.Instance.isLookAnswer)
        {
            return;
        }

        isNeedUpload = true;
        StartRecord();
        // The optional callback gets the Tools.GetRecordTime estimate for the text StartRecord
        // just set, with no extra seconds added.
        action?.Invoke(Tools.GetRecordTime(Chivox.SentText, false));
    }

    public override void CallBack()
    {

        ExamNormalCtrl.Instance.SetTipText("正在计算测评分数，时间可能会比较长，请勿点击其他按钮。", true);
        // recordType still holds the mode of the evaluation behind this callback, so the
        // comparison reads the matching text. That is the recognised sentence for LIMITED, the
        // target text for SENTENCE, and the part after "|" for SQA.
        if (recordType == RecordType.LIMITED)
        {
            Debug.Log("返回索引: " + Chivox.ChooseSentence());
            Debug.Log("录音句子: " + Chivox.SentRec);
            Debug.Log("句子分数: " + Chivox.WordGrade);
            if (score < Chivox.WordGrade)
            {
                score = Chivox.WordGrade;
                sentence = Chivox.SentRec;
            }
        }
        else if (recordType == RecordType.SENTENCE)
        {
            Debug.Log("录音句子: " + Chivox.SentText);
            Debug.Log("句子分数: " + Chivox.WordGrade);
            if (score < Chivox.WordGrade)
            {
                score = Chivox.WordGrade;
                sentence = Chivox.SentText;
                // A copy, so the kept scores stay tied to the best sentence whatever
                // Chivox.Charalist holds later.
                scoreList = new List<WordBankObj.CharaObj>(Chivox.Charalist);
            }
        }
        else if (recordType == RecordType.SQA)
        {
            if (score < Chivox.WordGrade)
            {
                score = Chivox.WordGrade;
                sentence = TextAfterPipe(Chivox.SentText);
            }
        }
        // Short groups are used before long answers; each branch passes the recorded clip to
        // Chivox with the next target and advances its index. For example, with answers "A" and
        // "B" outside SQA mode, StartRecord records against "A" (long index 1). The next CallBack
        // re-evaluates against "B" (index 2), and a CallBack that finds both queues used up
        // finalises.
        if (shortAnswerList.Count > shortChivoxIndex)
        {
            if (shortAnswerList[shortChivoxIndex].Count >= 2)
            {
                recordType = RecordType.LIMITED;
                if (Constants.Exam_new_ST && isSQA)
                {
                    recordType = RecordType.SQA;
                }
                Chivox.ChooseSentenceRecord(GetSentenceList(shortAnswerList[shortChivoxIndex]), recordType, Chivox.GetAudioClip());
            }
            else if (shortAnswerList[shortChivoxIndex].Count == 1)
            {

                recordType = RecordType.SENTENCE;
                if (Constants.Exam_new_ST && isSQA)
                {
                    recordType = RecordType.SQA;
                }
                Chivox.SentText = GetSentenceList(shortAnswerList[shortChivoxIndex])[0];
                Chivox.StopRecord(recordType, Chivox.GetAudioClip());

            }
            shortChivoxIndex++;
        }
        else if (longAnswerList.Count > longChivoxIndex)
        {
            // In SQA mode StartRecord has already advanced both indices, so this branch only
            // covers the second and later answers.
            if (Constants.Exam_new_ST && isSQA)
            {
                recordType = RecordType.SQA;
            }
            else
            {
                recordType = RecordType.SENTENCE;
            }

            Chivox.SentText = GetSentenceList(longAnswerList)[longChivoxIndex];
            Chivox.StopRecord(recordType, Chivox.GetAudioClip());

            longChivoxIndex++;
        }
        else
        {
            Debug.Log("评测结束");
            Debug.Log("最终确认分数: " + score);
            Debug.Log("最终确认句子: " + sentence);
            shortChivoxIndex = 0;
            longChivoxIndex = 0;
            Debug.Log("口语分数：" + Chivox.WordGrade);
            choiseProblem.user_score = new List<float>();

            if (problem.topic_score <= 1)
            {
                // This pass/fail branch uses the best score, like the branch below.
                if (score >= 60)
                    choiseProblem.user_score.Add(1);
            }
            else
            {
                // A best of 82 on a 5-point topic stores (int)4.1 = 4 and shows 4.1, and any best
                // above 90 stores the full 5.
                if (score > 90)
                    choiseProblem.user_score.Add(problem.topic_score);
                else
                    choiseProblem.user_score.Add((int)((float)score / 100 * problem.topic_score));
            }
            problemCtrl.SetSpokenScoreText(problem.topic_score, score,
                    (float)score / 100 * problem.topic_score);

            string contentText = null;

            // Without per-unit scores from a RecordType.SENTENCE evaluation, contentText stays
            // null and the problem view's answer text is not updated.
            if (scoreList != null)
            {
                contentText = PaEssayChange(sentence);
                problemCtrl.SetSpokenAnswerText(contentText, Chivox.GetAudioClip());
            }

            choiseProblem.selfAnswer = new List<string>() { "", "" };
            // In SQA mode the stored answer is the right answers themselves, as TextAfterPipe
            // renders them. The first goes in slot 1 and any others are appended from slot 2 on.
            if (Constants.Exam_new_ST && isSQA)
            {
                choiseProblem.selfAnswer[1] = TextAfterPipe(choiseProblem.right_answers[0]);
                if (choiseProblem.right_answers.Count > 1)
                {
                    for (int i = 1; i < choiseProblem.right_answers.Count; i++)
                    {
                        choiseProblem.selfAnswer.Add(TextAfterPipe(choiseProblem.right_answers[i]));
                    }
                }
            }
            else
            {
                choiseProblem.selfAnswer[1] = contentText;
            }
            
            choiseProblem.user_answer = choiseProblem.selfAnswer;
            ExamNormalCtrl.Instance.SetTipText("", false);
            base.CallBack();
        }
    }

    private void SortAnswers()
    {
        // Both queues and isSQA are reset each time, so answers from the previous item do not
        // carry into this one.
        longAnswerList.Clear();
        shortAnswerList.Clear();
        isSQA = false;
        if (choiseProblem != null)
        {

            // Reads right_answers[0] only when the list has entries.
            Answer_original = (choiseProblem.right_answers != null && choiseProblem.right_answers.Count > 0) ? choiseProblem.right_answers[0] : "";
            // Only the first answer decides isSQA, and StartRecord sends this whole original
            // string as the SQA target.
            if(Answer_original.Contains("|") || Answer_original.Contains("^"))
            {
                isSQA = true;
            }

            if (choiseProblem.right_answers != null && choiseProblem.right_answers.Count > 0)
            {
                for (int j = 0; j < choiseProblem.right_answers.Count; j++)
                {
                    longAnswerList.Add(j, choiseProblem.right_answers[j]);
                }
            }
        }

        Debug.Log("shortAnswerList count: " + shortAnswerList.Count);
        Debug.Log("longAnswerList count: " + longAnswerList.Count);
    }

    /// <summary>
    /// Copies the values in the dictionary's enumeration order; callers index the result by
    /// position or pass it as the candidate list.
    /// </summary>
    private List<string> GetSentenceList(Dictionary<int, string> dic)
    {
        List<string> sentenceList = new List<string>();
        foreach (var item in dic)
        {
            sentenceList.Add(item.Value);
        }
        return sentenceList;
    }

    /// <summary>
    /// Returns the text after the first "|" (or the whole text when there is none), with "^" shown as "/".
    /// </summary>
    private static string TextAfterPipe(string text)
    {
        // For example, "Q|a^b" gives "a/b" and "x|y|z" gives "y", because only the segment right
        // after the first "|" is kept.
        string[] parts = text.Split('|');
        return (parts.Length > 1 ? parts[1] : text).Replace("^", "/");
    }

    private void StartRecord()
    {
        Debug.Log("开始录音");
        if (Constants.Exam_new_ST && isSQA)
        {
            recordType = RecordType.SQA;
            Chivox.SentText = Answer_original;
            // SQA recordings get a fixed limit: 15 seconds, or 59 when the current problem's
            // title_typeid is "WS5".
            int  second = 15;
            string  title_ID = ExamNormalManager.Get.GetProblemData().title_typeid;
            if (title_ID == "WS5")
            {
                second = 59;
            }
            CoreEngine.Get.voiceModule.onRecordExamButtonClicked(recordType, Answer_original,second);
            ExamSceneButtonCtrl.Instance.SetIsInteractable(false);
            longChivoxIndex++;
            shortChivoxIndex++;
        }
        else
        {
            if (shortAnswerList.Count > shortChivoxIndex)
            {
                if (shortAnswerList[shortChivoxIndex].Count >= 2)
                {
                    recordType = RecordType.LIMITED;
                    // Candidate groups go through onRecordButtonClicked with limit -1, while the
                    // other paths use onRecordExamButtonClicked with a time in seconds.
                    CoreEngine.Get.voiceModule.onRecordButtonClicked(recordType, GetSentenceList(shortAnswerList[shortChivoxIndex]), -1);
                }
                else if (shortAnswerList[shortChivoxIndex].Count == 1)
                {
                    recordType = RecordType.SENTENCE;
                    Chivox.SentText = GetSentenceList(shortAnswerList[shortChivoxIndex])[0];
                    var second = Tools.GetRecordTime(Chivox.SentText, false)+5;
                    CoreEngine.Get.voiceModule.onRecordExamButtonClicked(recordType, Chivox.SentText, second);
                }
                shortChivoxIndex++;
            }
            else if (longAnswerList.Count > longChivoxIndex)
            {
                recordType = RecordType.SENTENCE;
                Chivox.SentText = GetSentenceList(longAnswerList)[longChivoxIndex];
                var second = Tools.GetRecordTime(Chivox.SentText, false)+5;
                CoreEngine.Get.voiceModule.onRecordExamButtonClicked(recordType, Chivox.SentText, second);
                ExamSceneButtonCtrl.Instance.SetIsInteractable(false);
                longChivoxIndex++;
            }

        }

        
    }

    /// <summary>
    /// 对文章进行改变颜色处理
    /// </summary>
    /// <param name="essay">要改变颜色的文章：string</param>
    private string PaEssayChange(string essay)
    {
        StringBuilder sb = new StringBuilder();
        // Works on a copy, so removing matched units leaves scoreList intact.
        List<WordBankObj.CharaObj> list = new List<WordBankObj.CharaObj>(scoreList);

        //从当前句子的0index开始
        for (int i = 0; i < essay.Length; i++)
        {
            // Only the front of the score list is tried at each position, case-insensitively, so
            // scored units must occur in the essay in the same order. A unit that is not found
            // holds back all the units after it. For example, the essay "Hi, Tom." with units "hi"
            // and "tom" gives SetTextClor("Hi") + ", " + SetTextClor("Tom") + ".".
            if (list.Count != 0 && i + list[0].chara.Length <= essay.Length)
            {
                char[] chs = essay.ToCharArray(i, list[0].chara.Length);
                string str = string.Join("", chs);

                if (str.ToLower().Equals(list[0].chara.ToLower()))
                {
                    sb.Append(SetTextClor(str, list[0].score));
                    //跳过单词末位索引位置
                    i += list[0].chara.Length - 1;
                    //移除首位元素
                    list.RemoveAt(0);
                }
                else
                {
                    sb.Append(essay[i]);
                }
            }
            else
            {
                sb.Append(essay[i]);
            }
        }

        return sb.ToString();
    }
}





/// <summary>
/// Plain serializable containers: LmItem holds one text value, and LmList holds a list of them in
/// the field lm.
/// </summary>
[System.Serializable]
public class LmItem
{
    public string text;
}

[System.Serializable]
public class LmList
{
    public List<LmItem> lm;
}
