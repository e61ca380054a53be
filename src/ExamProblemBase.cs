/*
 * Base view for one exam question. InitProblem first hides and clears every shared UI part, then
 * shows only the listen button, paragraph text, title image and (in answer review) analysis panels
 * that the ProblemType data fills. Sub-questions are either cloned from choiseProblemPrefab
 * (InitChoiseProblems) or shown by filling the prefab itself (InitChoiseProblem). RefreshScene
 * reads the current problem from ExamNormalManager and, for an unanswered sub-question in a timed
 * exam, starts a chain of countdowns: AutoStart reads, optionally plays audio, then hands off to
 * StartDo, which runs an answering countdown or RecordAudio. Each stage starts the next from an
 * ExamSoundCtrl.StartPlayImage completion callback.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Data;

public class ExamProblemBase : MonoBehaviour
{
    /// <summary>
    /// Hidden by InitProblem and shown again only when the problem or sub-question has non-blank
    /// audio; AutoStart and StartDo also ask it whether audio exists.
    /// </summary>
    public ExamListenButtonCtrl listenButtonCtrl;
    public TextMeshProUGUI paragraphText;
    public GameObject paragraphImagePrefab;
    /// <summary>
    /// Template for sub-question views. InitProblem and InitChoiseProblems skip it when null;
    /// InitChoiseProblems clones it, while InitChoiseProblem fills and shows the template itself.
    /// </summary>
    public GameObject choiseProblemPrefab;
    public RectTransform choiseProblemContentRect;
    public Text analyzesText;   //解析
    public Text explainText;    //解答
    public Text commentText;    //点评

    public virtual void Init(ProblemType problem)
    {

    }

    public virtual void Init(ProblemType problem, ChoiseProblem choise, int index)
    {

    }

    private void OnEnable()
    {
        StartCoroutine(Tools.UpdateLayout(this.GetComponent<RectTransform>()));
    }

    //初始化大题 题目，听力，图片
    public virtual void InitProblem(ProblemType problem)
    {
        // Everything is reset to hidden or empty first, so a reused view keeps nothing from the
        // previous problem; the blocks below re-enable only what the new data fills.
        this.listenButtonCtrl.Init(true);
        this.listenButtonCtrl.gameObject.SetActive(false);
        this.paragraphText.transform.parent.gameObject.SetActive(false);
        this.paragraphImagePrefab.transform.parent.gameObject.SetActive(false);
        this.paragraphImagePrefab.SetActive(false);
        this.paragraphText.text = "";
        if (this.choiseProblemPrefab != null)
        {
            this.choiseProblemPrefab.SetActive(false);
        }
        // A null problem leaves the view fully hidden, but the answer panels below are still
        // reset.
        if (problem != null)
        {
            // -- 听力
            if (problem.audio != null && problem.audio.Trim() != "")
            {
                this.listenButtonCtrl.gameObject.SetActive(true);
            }
            //-- 文字
            if (problem.title != null && problem.title.Trim() != "")
            {
                this.paragraphText.transform.parent.gameObject.SetActive(true);
                // ChangeNumInParagraph renumbers the title's "(n)____" markers to sub-question ids
                // and doubles its line breaks.
                this.paragraphText.text = ChangeNumInParagraph(problem.title, problem.problem_list);
                this.paragraphText.text = this.paragraphText.text.Replace("\n", "\n");
            }
            //-- 图片
            if (problem.title_image != null && problem.title_image.Trim() != "")
            {
                Debug.Log("图片：" + problem.title_image);
                this.paragraphText.transform.parent.gameObject.SetActive(true);
                this.paragraphImagePrefab.transform.parent.gameObject.SetActive(true);
                this.paragraphImagePrefab.gameObject.SetActive(true);
                // SetNativeSize sizes the Image to the downloaded sprite's own pixel size.
                this.paragraphImagePrefab.GetComponent<Image>().sprite = WebTools.DownLoadSpriteByUrl(problem.title_image);
                this.paragraphImagePrefab.GetComponent<Image>().SetNativeSize();
            }
        }

        if (analyzesText != null)
        {
            analyzesText.gameObject.SetActive(false);
        }
        if (explainText != null)
        {
            explainText.gameObject.SetActive(false);
        }
        if (commentText != null)
        {
            commentText.gameObject.SetActive(false);
        }
        // These panels are filled only in answer review (isLookAnswer), each only when its text is
        // non-blank and its Text field is assigned.
        if (ExamManagerBase.Instance.isLookAnswer && problem != null)
        {
            if (problem.analyzes != null && problem.analyzes.Trim() != "" && analyzesText != null)
            {
                analyzesText.gameObject.SetActive(true);
                analyzesText.text = problem.analyzes;
            }
            if (problem.explain != null && problem.explain.Trim() != "" && explainText != null)
            {
                explainText.gameObject.SetActive(true);
                explainText.text = problem.explain;
            }
            if (problem.comment != null && problem.comment.Trim() != "" && commentText != null)
            {
                commentText.gameObject.SetActive(true);
                commentText.text = problem.comment;
            }
        }

    }

    /// <summary>
    /// Replaces marker numbers with sub-question ids in list order, but only when the marker count
    /// equals the sub-question count; otherwise the numbers stay as written. The pattern accepts 1
    /// to 999 without a leading zero, so "(0)____" is not counted. Example: "(1)____ and (2)____"
    /// with ids 31 and 32 becomes "(31)____ and (32)____". Line breaks are doubled in either case.
    /// </summary>
    public string ChangeNumInParagraph(string para, List<ChoiseProblem> choiseProblems)
    {
        MatchCollection mts = Regex.Matches(para, @"[(][1-9][0-9]{0,2}[)]____");
        string output = para;
        if (mts.Count == choiseProblems.Count)
        {
            for (int m = mts.Count - 1; m >= 0; m--)
            {
                Match mt = mts[m];
                // Each match is replaced at its own position, last first so earlier positions stay valid.
                output = output.Remove(mt.Index, mt.Length).Insert(mt.Index, "(" + choiseProblems[m].id.ToString() + ")____");
                Debug.Log(mt.Value);
            }
        }
        output = output.Replace("\n", "\n\n");
        return output;
    }

    //初始化小题
    protected void InitChoiseProblems(List<ChoiseProblem> choises)
    {
        // One clone per sub-question is made under the template's parent and initialised with its
        // list index; the template stays inactive. A null list adds nothing, but the content
        // layout is still updated.
        if (this.choiseProblemPrefab == null) return;
        this.choiseProblemPrefab.SetActive(false);
        if (choises != null)
        {
            for (int i = 0; i < choises.Count; i++)
            {
                GameObject g = Instantiate(this.choiseProblemPrefab, this.choiseProblemPrefab.transform.parent);
                g.GetComponent<ExamChoiseProblemBase>().Init(choises[i], i);
                g.SetActive(true);
                StartCoroutine(Tools.UpdateLayout(this.choiseProblemPrefab.transform.parent.GetComponent<RectTransform>()));
            }
        }

        if (this.choiseProblemContentRect != null)
        {
            StartCoroutine(Tools.UpdateLayout(this.choiseProblemContentRect));
        }
    }

    /// <summary>
    /// Shows one sub-question by filling the template itself instead of cloning it, and turns on
    /// the listen button when that sub-question has its own audio.
    /// </summary>
    protected virtual void InitChoiseProblem(ChoiseProblem choise, int index)
    {
        if (choise != null)
        {
            if (choise.audio != null && choise.audio.Trim() != "")
            {
                this.listenButtonCtrl.gameObject.SetActive(true);
            }
            this.choiseProblemPrefab.GetComponent<ExamChoiseProblemBase>().Init(choise, index);
            this.choiseProblemPrefab.SetActive(true);
        }

        if (this.choiseProblemContentRect != null)
        {
            StartCoroutine(Tools.UpdateLayout(this.choiseProblemContentRect));
        }
    }

    public virtual void SetSpokenAnswerText(string answer, AudioClip audioClip = null)
    {

    }

    public virtual void SetSpokenScoreText(float score1, float score2, float score3)
    {

    }

    /// <summary>
    /// 重新刷新场景
    /// </summary>
    public virtual void RefreshScene()
    {
        // Outside whole-problem mode this also shows the current sub-question. The timed flow
        // starts only when answers are not being reviewed, exercise mode is off and the
        // sub-question is not yet done, so revisiting an answered sub-question only redisplays it.
        this.InitProblem(ExamNormalManager.Get.GetProblemData());
        if (!ExamNormalManager.Get.isBigProblem)
        {
            this.InitChoiseProblem(ExamNormalManager.Get.GetChoiseProblem(), ExamNormalManager.Get.GetChoiseProblemIndex());
            if (!ExamManagerBase.Instance.isLookAnswer)
            {
                if (!ExamManagerBase.Instance.isExerciseModel)
                {
                    if (!ExamNormalManager.Get.GetChoiseProblem().isDo)
                    {
                        AutoStart(ExamNormalManager.Get.GetProblemData());
                        ExamSceneButtonCtrl.Instance.SetButtonStage("next", true);
                        ExamSceneButtonCtrl.Instance.SetButtonStage("last", true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reading time defaults to 5 s. In whole-problem mode it is 5 s per sub-question, so 4
    /// sub-questions give 20 s. With Constants.Exam_new_ST, WS2, WS3 and WS5 use 120, 90 and 120 s
    /// instead.
    /// </summary>
    public virtual void AutoStart(ProblemType problem)
    {


        float readTime = 5f;
        bool isDo = true;
        if (ExamNormalManager.Get.isBigProblem)
        {
            readTime = problem.problem_list.Count * 5;
        }
        else
        {
            readTime = 5f;
        }
        if (Constants.Exam_new_ST)
        {
            switch (ExamNormalManager.Get.GetProblemData().title_typeid)
            {
                case "WS2":
                    readTime = 120f;
                    break;
                case "WS3":
                    readTime = 90f;
                    break;
                case "WS5":
                    readTime = 120f;
                    // Unless ExamSpokenShortAnswerCtrl.First_No is true, WS5 skips the reading
                    // countdown and StartDo runs at once.
                    if (!ExamSpokenShortAnswerCtrl.First_No)
                    {
                        isDo = false;
                    }
                    break;
            }
        }
        if (isDo)
        {
            ExamSoundCtrl.Instance?.SetTipText("阅读题目");
            Debug.Log(ExamNormalManager.Get.GetProblemData().title_typeid + "时间：" + readTime);
            ExamSoundCtrl.Instance?.StartPlayImage(readTime, () =>
            {
                if (listenButtonCtrl.IsHaveAudio())
                {
                    // For WS7 with a clip that belongs to the whole problem, audio plays only on
                    // sub-question 0; later sub-questions go straight to answering.
                    if (ExamNormalManager.Get.GetProblemData().title_typeid == "WS7" &&
                        listenButtonCtrl.isBigQuestionClip && ExamNormalManager.Get.GetChoiseProblemIndex() != 0)
                    {
                        StartDo(readTime);
                        return;
                    }
                    ExamSoundCtrl.Instance?.SetTipText("语音播放");
                    listenButtonCtrl.PlaySound(() =>
                    {
                        StartDo(readTime);
                        return;
                    });

                }
                else
                {
                    StartDo(readTime);
                    return;
                }
            });
        }
        else
        {
            StartDo(readTime);
        }

    }

    /// <summary>
    /// Spoken topics ("spoken" or "口语") always go to RecordAudio. Listening topics, and any problem
    /// with audio, get a countdown of time seconds that presses Next when it ends. Primary-level
    /// WL7 and WL3 double it, so 5 s becomes 10 s. Any other topic gets no countdown.
    /// </summary>
    private void StartDo(float time)
    {
        if (ExamNormalManager.Get.GetTopicData().title_type.ToLower() == "listening" ||
            ExamNormalManager.Get.GetTopicData().title_type == "听力" || listenButtonCtrl.IsHaveAudio())
        {
            if (ExamNormalManager.Get.GetTopicData().title_type.ToLower() == "spoken" ||
            ExamNormalManager.Get.GetTopicData().title_type == "口语")
            {
                RecordAudio();
                return;
            }

            ExamSoundCtrl.Instance?.SetTipText("答题时间");
            if (ExamNormalManager.Get.GetExamNormalData().test_level == "primary")
            {
                if (ExamNormalManager.Get.GetProblemData().title_typeid == "WL7" || ExamNormalManager.Get.GetProblemData().title_typeid == "WL3")
                {
                    time = time * 2;
                }
            }
            ExamSoundCtrl.Instance?.StartPlayImage(time, () =>
            {
                //自动点击下一步
                ExamNormalCtrl.Instance.OnNextButtonClicked();

            });
        }
        else if (ExamNormalManager.Get.GetTopicData().title_type.ToLower() == "spoken" ||
            ExamNormalManager.Get.GetTopicData().title_type == "口语")
        {
            RecordAudio();
        }
        
    }

    /// <summary>
    /// After a 3 s preparation countdown, ReadyRecord on the current problem object reports the
    /// recording length f, which is shown as a final countdown that ends with no action. With
    /// Exam_new_ST, f is fixed at 90 s for WS2 and 59 s for WS5; for WS3 it is Tools.GetRecordTime
    /// on Chivox.SentText plus 5 s.
    /// </summary>
    private void RecordAudio()
    {
        ExamSoundCtrl.Instance?.SetTipText("准备录音");
        ExamSoundCtrl.Instance?.StartPlayImage(3f, () =>
        {
            ExamSoundCtrl.Instance?.SetTipText("录音时间");
            ExamNormalManager.Get.curProbmeObj.GetComponent<ExamTitleTypeBase>().ReadyRecord((f) =>
            {
                if (Constants.Exam_new_ST)
                {
                    switch (ExamNormalManager.Get.GetProblemData().title_typeid)
                    {
                        case "WS2":
                            f = 90f;
                            break;
                        case "WS3":
                            f = Tools.GetRecordTime(Chivox.SentText, false) + 5f;
                            break;
                        case "WS5":
                            f = 59f;
                            break;
                    }
                }
                ExamSoundCtrl.Instance?.StartPlayImage(f, () =>
                {
                });
            });
        });
    }
}
