/*
 * Runs the word check screen. Init hides every template and section title, builds the catalogue
 * through BookGameCatalogueCtrl, then shows each type's section title once and clones a question
 * view for each question. In answer mode the current question is selected and Tab cycles through
 * the questions. In review mode OnShowAnswer makes every view show its answer and fills in the
 * score panel. EndGame ends the run, records it through WordCheckerManager.EndChecker, uploads it
 * by one of two paths or skips the upload, and switches the upload panel between its progress,
 * success and fail images. Callback copies a Chivox speech rating into onQuestion.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WordCheckerCtrl : BookGameModule
{
    /// <summary>
    /// Section titles. Each is shown once and moved last among its siblings the first time a
    /// question of its type appears, so the titles follow the order in which types first occur.
    /// </summary>
    public Transform wordToChiTitleTF;
    public Transform wordToEngTitleTF;
    public Transform audioToWordTitleTF;

    /// <summary>
    /// Templates cloned by type: selection for 0 and 1, written word for 2, sentence for 3,
    /// speaking for 4 and 5, explain for 6. audioToSentenceText, speakingWordText,
    /// speakingSentenceText and explainText are the titles for types 3 to 6.
    /// </summary>
    public Transform selectQuestionRrefab;
    public Transform writeWordQuestionPrefab;
    public Transform audioToSentenceText;
    public Transform SentenceQuestion;
    public Transform speakingWordText;
    public Transform speakingSentenceText;
    public Transform speakingQuestion;
    public Transform explainText;
    public Transform explainQuestion; 

    public GameObject submitButton;
    public GameObject finalButton;

    public Transform scorePanel;

    public ScrollRect worldMap;

    /// <summary>
    /// Callback writes its speech results into this view's question, so it must be set before the
    /// callback fires.
    /// </summary>
    public WordCheckerQuestionCtrl onQuestion;
    /// <summary>
    /// Types 0 to 6 each add one view in questionInfos order, so WordCheckerManager.questionIndex
    /// addresses this list directly.
    /// </summary>
    private List<WordCheckerQuestionCtrl> questions = new List<WordCheckerQuestionCtrl>();

    public override void Start()
    {
        base.Start();

        titleText.text = " ";
        if (WordCheckerManager.isLookAnswer && WordCheckerManager.checkerData!=null)
        {
            titleText.text = "";
        }

        // Runs after base.Start, so the timers and the registered callback are set before the
        // questions are built.
        Init();
    }

    public override void Update()
    {
        base.Update();

        // Tab works only while answering. It deselects the current view, advances the index with
        // wrap-around, then selects the new view; with 5 questions, index 4 goes to 0.
        if (!WordCheckerManager.isLookAnswer && Input.GetKeyDown(KeyCode.Tab))
        {
            questions[WordCheckerManager.questionIndex].CancelSelect();
            if (WordCheckerManager.questionIndex >= questions.Count - 1)
            {
                WordCheckerManager.questionIndex = 0;
            }
            else
            {
                WordCheckerManager.questionIndex++;
            }
            questions[WordCheckerManager.questionIndex].Select();
        }
    }

    public override void Init()
    {
        base.Init();


        // Titles start hidden so only those whose types are present come back in the loop.
        wordToChiTitleTF.gameObject.SetActive(false);
        wordToEngTitleTF.gameObject.SetActive(false);
        audioToWordTitleTF.gameObject.SetActive(false);

        // Templates are hidden so they never show as questions; CreateQuestion activates each
        // clone.
        selectQuestionRrefab.gameObject.SetActive(false);
        writeWordQuestionPrefab.gameObject.SetActive(false);
        audioToSentenceText.gameObject.SetActive(false);
        speakingQuestion.gameObject.SetActive(false);
        SentenceQuestion.gameObject.SetActive(false);
        speakingSentenceText.gameObject.SetActive(false);
        speakingWordText.gameObject.SetActive(false);
        explainText.gameObject.SetActive(false);
        explainQuestion.gameObject.SetActive(false);

        // The catalogue is built from the same questionInfos, so its numbering matches these
        // views.
        BookGameCatalogueCtrl.Instance.Init();

        if (WordCheckerManager.checkerData != null)
        {
            foreach (var item in WordCheckerManager.checkerData.questionInfos)
            {
                if (item.type == 0)
                {
                    // The activeSelf check shows and moves a title only on the first question of
                    // its type. Type 7 gets no title here.
                    if (!wordToChiTitleTF.gameObject.activeSelf)
                    {
                        wordToChiTitleTF.gameObject.SetActive(true);
                        wordToChiTitleTF.SetAsLastSibling();
                    }
                }
                else if (item.type == 1)
                {
                    if (!wordToEngTitleTF.gameObject.activeSelf)
                    {
                        wordToEngTitleTF.gameObject.SetActive(true);
                        wordToEngTitleTF.SetAsLastSibling();
                    }
                }
                else if (item.type == 2)
                {
                    if (!audioToWordTitleTF.gameObject.activeSelf)
                    {
                        audioToWordTitleTF.gameObject.SetActive(true);
                        audioToWordTitleTF.SetAsLastSibling();
                    }
                }
                else if (item.type == 3)
                {
                    if (!audioToSentenceText.gameObject.activeSelf)
                    {
                        audioToSentenceText.gameObject.SetActive(true);
                        audioToSentenceText.SetAsLastSibling();
                    }
                }
                else if (item.type == 4)
                {
                    if (!speakingWordText.gameObject.activeSelf)
                    {
                        speakingWordText.gameObject.SetActive(true);
                        speakingWordText.SetAsLastSibling();
                    }
                }
                else if (item.type == 5)
                {
                    if (!speakingSentenceText.gameObject.activeSelf)
                    {
                        speakingSentenceText.gameObject.SetActive(true);
                        speakingSentenceText.SetAsLastSibling();
                    }
                }
                else if (item.type == 6)
                {
                    if (!explainText.gameObject.activeSelf)
                    {
                        explainText.gameObject.SetActive(true);
                        explainText.SetAsLastSibling();
                    }
                }

                CreateQuestion(item, WordCheckerManager.checkerData.questionInfos.IndexOf(item));
            }

            // Review mode shows the answers in every view. Otherwise the view at questionIndex is
            // selected, which needs that index to fall within the views built.
            if (WordCheckerManager.isLookAnswer)
            {
                OnShowAnswer();
            }
            else
            {
                questions[WordCheckerManager.questionIndex].Select();
            }
        }
    }

    /// <summary>
    /// 生成题目
    /// </summary>
    /// <param name="question"></param>
    /// <param name="index"></param>
    void CreateQuestion(WordCheckerData.WordQuestion question, int index)
    {
        // Each branch clones its template under the template's parent, calls Init with the
        // question and its index, activates the clone and hooks cancleSelectAction to
        // CancleSelect. It then appends the view. Type 7 and unknown types create nothing.
        if (question.type == 0 || question.type == 1)
        {
            Transform ob = Instantiate(selectQuestionRrefab, selectQuestionRrefab.parent);
            ob.GetComponent<WordCheckerQuestionCtrl>().Init(question, index);
            ob.gameObject.SetActive(true);
            ob.GetComponent<WordCheckerQuestionCtrl>().cancleSelectAction = CancleSelect;
            questions.Add(ob.GetComponent<WordCheckerQuestionCtrl>());
        }
        else if (question.type == 2)
        {
            Transform ob = Instantiate(writeWordQuestionPrefab, writeWordQuestionPrefab.parent);
            ob.GetComponent<WordCheckerQuestionCtrl>().Init(question, index);
            ob.gameObject.SetActive(true);
            ob.GetComponent<WordCheckerQuestionCtrl>().cancleSelectAction = CancleSelect;
            questions.Add(ob.GetComponent<WordCheckerQuestionCtrl>());
        }
        else if (question.type == 4 || question.type == 5)
        {
            Transform ob = Instantiate(speakingQuestion, speakingQuestion.parent);
            ob.GetComponent<WordCheckerQuestionCtrl>().Init(question, index);
            // Only speaking views get a reference back to this controller.
            ob.GetComponent<WordCheckerQuestionCtrl>().wordCheckerCtrl = this;
            ob.gameObject.SetActive(true);
            ob.GetComponent<WordCheckerQuestionCtrl>().cancleSelectAction = CancleSelect;
            questions.Add(ob.GetComponent<WordCheckerQuestionCtrl>());
        }
        else if (question.type == 3)
        {
            Transform ob = Instantiate(SentenceQuestion, SentenceQuestion.parent);
            ob.GetComponent<WordCheckerQuestionCtrl>().Init(question, index);
            ob.gameObject.SetActive(true);
            ob.GetComponent<WordCheckerQuestionCtrl>().cancleSelectAction = CancleSelect;
            questions.Add(ob.GetComponent<WordCheckerQuestionCtrl>());
        }
        else if (question.type == 6)
        {
            Transform ob = Instantiate(explainQuestion, explainQuestion.parent);
            ob.GetComponent<WordCheckerQuestionCtrl>().Init(question, index);
            ob.gameObject.SetActive(true);
            ob.GetComponent<WordCheckerQuestionCtrl>().cancleSelectAction = CancleSelect;
            questions.Add(ob.GetComponent<WordCheckerQuestionCtrl>());
        }
    }

    /// <summary>
    /// Hooked into each view as cancleSelectAction, so any view can clear the selection on all of
    /// them.
    /// </summary>
    void CancleSelect()
    {
        if (questions.Count > 0)
        {
            foreach (var item in questions)
            {
                item.CancelSelect();
            }
        }
    }

    public void OnSubmitButtonClicked()
    {
        EndGame();
    }

    /// <summary>
    /// 完成考试
    /// </summary>
    public override void EndGame()
    {
        // The panel opens on its in-progress image; the upload callbacks below switch to success
        // or fail.
        base.EndGame();

        updataPanel.gameObject.SetActive(true);
        updataPanel.Find("Image/ing").gameObject.SetActive(true);
        updataPanel.Find("Image/sucess").gameObject.SetActive(false);
        updataPanel.Find("Image/fail").gameObject.SetActive(false);

        // isEnd makes EndChecker run once per run. useTime is truncated to whole seconds, so 95.8
        // is passed as 95.
        if (!isEnd)
        {
            isEnd = true;
            WordCheckerManager.EndChecker((int)useTime);
        }
        // If the task module equals this fixed name, nothing is uploaded and the panel goes
        // straight to success.
        if (Data.taskScoreObj.module != "智能复习")
        {
            // chosenversion decides between the course exam upload and the checker data upload.
            if (Data.courseObj.chosenversion == "GER")
            {
                Data.explainScoreData.e_ts = int.Parse(Tools.GetTimeStamp(true));
                Data.explainScoreData.score = WordCheckerManager.checkerData.score;
                // Time spent is the gap between the start and end timestamps, taken as minutes
                // times 60 plus seconds; a gap of 2 min 5 s gives 125.
                var sp = (Tools.GetDateTime(Data.explainScoreData.e_ts + "") - Tools.GetDateTime(Data.explainScoreData.b_ts + ""));
                Data.explainScoreData.spend_time = sp.Minutes * 60 + sp.Seconds;
                ExplainScoreAnswers explainScoreAnswers = new ExplainScoreAnswers();
                explainScoreAnswers.answers = new List<ExplainScoreAnswersObj>();
                foreach (var ques in WordCheckerManager.checkerData.questionInfos)
                {
                    // A question is sent as "1" when its score is positive and "0" otherwise, so a
                    // score of 0.5 counts as "1".
                    string right = "0";
                    if (ques.score > 0)
                    {
                        right = "1";
                    }
                    explainScoreAnswers.answers.Add(new ExplainScoreAnswersObj(ques.id, ques.answer, right));
                }
                StartCoroutine(WebTools.SendCourseExamScore(explainScoreAnswers, (str, ba) =>
                {
                    if (ba)
                    {
                        updataPanel.Find("Image/ing").gameObject.SetActive(false);
                        updataPanel.Find("Image/sucess").gameObject.SetActive(true);
                        updataPanel.Find("Image/fail").gameObject.SetActive(false);
                    }
                    else
                    {
                        updataPanel.Find("Image/ing").gameObject.SetActive(false);
                        updataPanel.Find("Image/sucess").gameObject.SetActive(false);
                        updataPanel.Find("Image/fail").gameObject.SetActive(true);
                    }
                }));
            }
            else
            {
                Debug.Log(JsonUtility.ToJson(WordCheckerManager.checkerData,true));
                // Any stored result with the same paper_bookid is removed before the new one is
                // added, keeping one entry per paper_bookid. SingleOrDefault throws if more than
                // one already matches.
                var obj = Data.wordCheckerDataList.Where(item => item.paper_bookid == WordCheckerManager.checkerData.paper_bookid).SingleOrDefault();
                if (obj != null)
                {
                    Data.wordCheckerDataList.Remove(obj);
                }
                Data.wordCheckerDataList.Add(WordCheckerManager.checkerData);

                StartCoroutine(WebTools.SendCheckerData(WordCheckerManager.checkerData, (str, ba) =>
                {
                    if (ba)
                    {
                        updataPanel.Find("Image/ing").gameObject.SetActive(false);
                        updataPanel.Find("Image/sucess").gameObject.SetActive(true);
                        updataPanel.Find("Image/fail").gameObject.SetActive(false);
                    }
                    else
                    {
                        updataPanel.Find("Image/ing").gameObject.SetActive(false);
                        updataPanel.Find("Image/sucess").gameObject.SetActive(false);
                        updataPanel.Find("Image/fail").gameObject.SetActive(true);
                    }
                }));
            }
        }
        else
        {
            updataPanel.Find("Image/ing").gameObject.SetActive(false);
            updataPanel.Find("Image/sucess").gameObject.SetActive(true);
            updataPanel.Find("Image/fail").gameObject.SetActive(false);
        }

        // Runs whatever the upload path or outcome: the score and whole seconds go into the task
        // object, then SaveTaskData starts with a null callback.
        Data.taskScoreObj.score = WordCheckerManager.checkerData.score;
        Data.taskScoreObj.spend_time = (int)useTime;
        StartCoroutine(WebTools.SaveTaskData(null));
    }


    /// <summary>
    /// 考题查看
    /// </summary>
    public void OnShowAnswer()
    {
        // Switches to review: hides submit and the upload panel and shows the final button and
        // score panel. It also sets both review flags, so Update stops the timers and Tab no
        // longer moves the selection.
        submitButton.gameObject.SetActive(false);
        finalButton.gameObject.SetActive(true);
        updataPanel.gameObject.SetActive(false);
        scorePanel.gameObject.SetActive(true);
        WordCheckerManager.isLookAnswer = true;
        isEnd = true;
        if (questions.Count > 0)
        {
            foreach (var item in questions)
            {
                item.ShowAnswer();
            }
        }

        // useTime is in seconds: 3725 reads 1 hour 2 min 5 s with clock "01:02:05", while 125
        // gives "02:05". The score is truncated, so 87.5 shows as 87.
        if (WordCheckerManager.checkerData.useTime >= 3600)
        {
            scorePanel.Find("Text").GetComponent<TextMeshProUGUI>().text = "总分：" + (int)WordCheckerManager.checkerData.score + "    用时：" + WordCheckerManager.checkerData.useTime / 3600 + "小时 " + WordCheckerManager.checkerData.useTime % 3600 / 60 + "分钟 " + WordCheckerManager.checkerData.useTime % 60 + "秒";
            timeText.text = (WordCheckerManager.checkerData.useTime / 3600).ToString("00") + ":" + (WordCheckerManager.checkerData.useTime % 3600 / 60).ToString("00") + ":" + (WordCheckerManager.checkerData.useTime % 60).ToString("00");
        }
        else
        {
            scorePanel.Find("Text").GetComponent<TextMeshProUGUI>().text = "总分：" + (int)WordCheckerManager.checkerData.score + "    用时：" + WordCheckerManager.checkerData.useTime / 60 + "分钟 " + WordCheckerManager.checkerData.useTime % 60 + "秒";
            timeText.text = (WordCheckerManager.checkerData.useTime / 60).ToString("00") + ":" + (WordCheckerManager.checkerData.useTime % 60).ToString("00");
        }


    }


    public override void Callback()
    {
        base.Callback();

        // Copies the speech result into onQuestion: the replay clip, the score from
        // Chivox.WordGrade, and answer and right_Answer both set to "speaking", so an equality
        // check between them treats the answer as matching.
        onQuestion.replayClip = AILayer.AiEngineManager.Instance.ReplayClip;
        onQuestion.question.score = Chivox.WordGrade;
        onQuestion.question.answer = "speaking";
        onQuestion.question.right_Answer = "speaking";
        // A new list is filled item by item, so the stored list is a different list object from
        // Chivox.Charalist.
        onQuestion.question.charalist = new List<WordBankData.WordBankObj.CharaObj>();
        foreach (var item in Chivox.Charalist)
        {
            onQuestion.question.charalist.Add(item);
        }
    }
}
