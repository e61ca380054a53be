/*
 * Base controller for an exam screen. Start resets the panels and the shared info bar and hides
 * the clock in untimed modes. Update counts down in timed mode and calls FinishExam(true) once
 * time runs out. The button handlers and FinishExam are empty virtual hooks for subclasses; only
 * the answer panel and the tip text are handled here.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ExamCtrlBase : MonoBehaviour
{
    public Text tipText;
    public TextMeshProUGUI timeText;
    public Text titleText;
    public ExamPanelTipCtrl tipCtrl;
    public ExamUploadDataCtrl uploadDataCtrl;
    public ExamAnswerPanelCtrl answerPanelCtrl;

    /// <summary>
    /// Seconds left. In timed mode a subclass must set it above zero before the first Update, or
    /// FinishExam(true) runs on the first frame.
    /// </summary>
    protected float allTime;

    public bool isSaveExercisePaper;

    // Start is called before the first frame update
    public virtual void Start()
    {
        tipCtrl.gameObject.SetActive(false);
        uploadDataCtrl.gameObject.SetActive(false);
        titleText.text = ExamNormalManager.Get.paperName;
        ExamInfoCtrl.Instance.gameObject.SetActive(true);
        // Made the last sibling so the info bar draws above its sibling UI.
        ExamInfoCtrl.Instance.transform.SetAsLastSibling();

        //如果是练习
        if (ExamManagerBase.Instance.isExerciseModel ||
            ExamManagerBase.Instance.isLookAnswer)
        {
            // Exercise and answer review have no time limit, so the clock is hidden and the info
            // bar shows dashes.
            timeText.transform.parent.gameObject.SetActive(false);
            timeText.gameObject.SetActive(false);
            ExamInfoCtrl.Instance.SetTime("------");
        }
        else
        {
            ExamInfoCtrl.Instance.SetTime("00:00:00");
            // Progress starts at 0 of 1 until a hover on a question sends the real counts.
            ExamInfoCtrl.Instance.SetSchedule(0, 1);
        }


        isSaveExercisePaper = true;
        answerPanelCtrl.gameObject.SetActive(false);
        // Time.timeScale is set back to 1 so that Time.deltaTime keeps driving the countdown.
        Time.timeScale = 1f;
    }

    public virtual void Update()
    {
        if (!ExamManagerBase.Instance.isLookAnswer && !ExamManagerBase.Instance.isExerciseModel)
        {
            if (allTime > 0)
            {
                allTime -= Time.deltaTime;
                // Whole seconds are split into minutes and seconds: 125.4 gives "02:05". Minutes
                // are not capped, so 6000 gives "100:00".
                int second = (int)allTime % 60;
                int minute = (int)allTime / 60;
                timeText.text = minute.ToString("00") + ":" + second.ToString("00");
            }
            else
            {
                // Time is up: the exam is finished with true passed as isSaveScore.
                FinishExam(true);
            }
            // Copies the clock text into the shared info bar on every timed frame.
            ExamInfoCtrl.Instance.SetTime(timeText.text);
        }
    }

    public virtual void LoadExamPaper()
    {
        
    }

    public virtual void OnBackButtonClicked()
    {

    }
    public virtual void OnCatalogueButtonClicked()
    {

    }
    public virtual void OnNextButtonClicked()
    {

    }
    public virtual void OnLastButtonClicked()
    {

    }
    public virtual void OnAnswerButtonClicked()
    {
        answerPanelCtrl.gameObject.SetActive(true);
    }
    public virtual void OnSubmitButtonClicked()
    {

    }
    protected virtual void SetButtonStage()
    {

    }
    

    public virtual void OnCatalogueChoiseProblemButtonClicked(int topicIndex , int problemIndex , int choiseProblemIndex)
	{

	}

    protected virtual void FinishExam(bool isSaveScore)
    {
        
    }

    public virtual void SetTipText(string content , bool isActive)
	{
        tipText.text = content;
        tipText.gameObject.SetActive(isActive);
    }
}
