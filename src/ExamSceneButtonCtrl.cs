/*
 * Controls the exam scene's navigation, submit, answer and catalogue buttons through a static
 * Instance set in Awake. The next, last, submit and answer buttons are each paired with a separate
 * "disabled" object. SetButtonStage routes a name to ChangeButtonStage, which toggles each pair
 * together. Init picks the starting layout from the Director mode flags and from the isLookAnswer
 * flag of whichever manager that mode uses.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ExamSceneButtonCtrl : MonoBehaviour
{
    //禁用的下一题按钮obj
    public GameObject disableNextButtonObj;
    //禁用的上一题按钮obj
    public GameObject disableLastButtonObj;
    //禁用的提交按钮obj
    public GameObject disableSubmitButtonObj;
    //禁用的查看答案按钮obj
    public GameObject disableAnswerButtonObj;
    //下一题按钮obj
    public GameObject nextButtonObj;
    //上一题按钮obj
    public GameObject lastButtonObj;
    //提交按钮obj
    public GameObject submitButtonObj;
    //查看答案按钮obj
    public GameObject answerButtonObj;
    //确定按钮obj，目录按钮的打开目录时样式
    public GameObject okButtonObj;
    //目录按钮的下图
    public Sprite catalogueInSprite;
    //目录按钮的上图
    public Sprite catalogueOutSprite;
    //目录按钮Obj打开时要修改的按钮
    public GameObject catalogueOutObj;

    /// <summary>
    /// Set by the last instance to run Awake; nothing here clears it.
    /// </summary>
    static ExamSceneButtonCtrl instance;
    public static ExamSceneButtonCtrl Instance
    {
        get
        {
            return instance;
        }
        set
        {
            instance = value;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// 初始化
    /// 设置除了目录按钮以外的所有按钮显示为不可交互模式
    /// 按钮UI餐馆是否打开显示了切换之后的按钮，由Director决定
    /// </summary>
    public void Init()
    {

        //默认所有情况都显示上一题和下一题
        if (Director.inExam)
        {
            // Next and last are shown in exam mode and hidden in the other listed modes; in any
            // other mode they keep their current state.
            nextButtonObj.SetActive(true);
            lastButtonObj.SetActive(true);
        }
        submitButtonObj.SetActive(true);
        answerButtonObj.SetActive(false);
        okButtonObj.SetActive(false);

        disableNextButtonObj.SetActive(false);
        // The last-question button starts locked, with its disabled object shown.
        lastButtonObj.GetComponent<Button>().interactable = false;
        disableLastButtonObj.SetActive(true);
        disableSubmitButtonObj.SetActive(false);
        disableAnswerButtonObj.SetActive(false);

        bool isLookButtonShow = false;
        if (Director.inExam)
        {
            isLookButtonShow = ExamManagerBase.Instance.isLookAnswer;
        }
        else if (Director.inExamination || Director.inExaminationMistakes || Director.inCourse || Director.inBasicBook || Director.inColozForm || Director.inColoz)
        {
            isLookButtonShow = ExaminationManagerBase.Instance.isLookAnswer;
            nextButtonObj.SetActive(false);
            lastButtonObj.SetActive(false);
        }

        //打开目录时：将提交按钮换为确定按钮
        if (isLookButtonShow)
        {
            // When isLookAnswer is set, the submit button is swapped for the OK button.
            submitButtonObj.SetActive(false);
            okButtonObj.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 设置交互状态
    /// </summary>
    public void SetIsInteractable(bool b)
    {
        // Only next, last and submit are changed here; the disabled objects stay as they are.
        nextButtonObj.GetComponent<Button>().interactable = b;
        lastButtonObj.GetComponent<Button>().interactable = b;
        submitButtonObj.GetComponent<Button>().interactable = b;
    }

    /// <summary>
    /// 目录按钮样式切换
    /// </summary>
    /// <param name="b"></param>
    public void SetCatalogueButtonStage(bool b)
    {
        if (b)
        {
            catalogueOutObj.GetComponent<Image>().sprite = catalogueInSprite;
        }
        else
        {
            catalogueOutObj.GetComponent<Image>().sprite = catalogueOutSprite;
        }
    }

    /// <summary>
    /// 将不同的按钮切换为可交互与不可交互
    /// </summary>
    /// <param name="btnName"></param>
    /// <param name="b"></param>
    public void SetButtonStage(string btnName, bool b)
    {
        // Unknown names match no case and change nothing.
        switch (btnName)
        {
            case "next":
                ChangeButtonStage(nextButtonObj, disableNextButtonObj, b);
                break;

            case "last":
                ChangeButtonStage(lastButtonObj, disableLastButtonObj, b);
                break;

            case "submit":
                ChangeButtonStage(submitButtonObj, disableSubmitButtonObj, b);
                break;

            case "answer":
                ChangeButtonStage(answerButtonObj, disableAnswerButtonObj, b);
                break;
        }
    }
    void ChangeButtonStage(GameObject obj, GameObject disObj, bool b)
    {
        if (!obj.activeSelf)
        {
            obj.SetActive(true);
        }

        // The flag means disabled: b = true makes the real button unclickable and shows the
        // disabled object, so SetButtonStage("next", true) locks the next button. The real button
        // is activated first because Init may have hidden it.
        obj.GetComponent<Button>().interactable = !b;
        disObj.SetActive(b);
    }
}
