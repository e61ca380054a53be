/*
 * Controls a cloze question view. Init hides the answer, analysis, explanation and comment texts
 * and sets the label and number. It shows the analysis in look-answer mode and picks the image or
 * text option panel from optionsType. The chosen panel's ExamSelectOptionsCtrl gets either the
 * sub-question index or -1. The listening button, when assigned, gets the audio clip found by the
 * problem's listeningAudio id.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// 完形填空选项控制
/// </summary>
public class ExaminationClozeCtrl : ExaminationChoiseProblemBase
{
    public GameObject textOptionsObj;
    public GameObject imageOptionObj;

    public ExaminationListenButtonCtrl examinationListenButtonCtrl;

    public override void Start()
    {
    }

    public override void Update()
    {

	}

    void OnEnable()
	{
		// Layout is rebuilt through Tools.UpdateLayout whenever the object is enabled, so its size
		// follows the content.
		StartCoroutine(Tools.UpdateLayout(this.GetComponent<RectTransform>(),null));
	}


    public override void Init(ExaminationChoiseProblemDate choise, int index, bool istype, ExaminationTopicBase pExaminationTopicBas)
    {
        base.Init(choise, index, istype, pExaminationTopicBas);

        this.choiseProblem = choise;

		//文本影藏
		if (answerText != null)
            answerText.gameObject.SetActive(false);
		if (analyzesText != null)
			analyzesText.gameObject.SetActive(false);
		if (explainText != null)
			explainText.gameObject.SetActive(false);
		if (commentText != null)
			commentText.gameObject.SetActive(false);

		//“已做”标识隐藏
		if (questionTextPro != null)
		{
			// The label is cleared and only filled in sub-question mode, one-based: index 2 shows
			// "(3)".
			questionTextPro.text = "";
			if (istype)
			{
				questionTextPro.gameObject.SetActive(true);
				questionTextPro.text = "(" + (index + 1) + ")";
			}
		}

		//判断是本题还是小题，序号应该显示不一样
		if (istype)
			indexText.text = choise.questions[index].id + ".";
		else
			indexText.text = choise.id + ".";

		//影藏标题图片
		if (titleImage != null)
			titleImage.transform.parent.gameObject.SetActive(false);

        //显示解析
        if (ExaminationManagerBase.Instance.isLookAnswer && analyzesText != null)
        {
            analyzesText.gameObject.SetActive(true);
            analyzesText.text = Tools.GetExamTitle(choise.analysis);
        }



        // Only "IMG" or "TXT" switches panels; any other optionsType, or an empty option list,
        // leaves both panels as they were.
        if (choise != null)
        {
            if (istype)
            {
                if (choise.questions[index].options != null && choise.questions[index].options.Count > 0)
                {
                    if (choise.optionsType == "IMG")
                    {
                        imageOptionObj.SetActive(true);
                        textOptionsObj.SetActive(false);
                        imageOptionObj.GetComponent<ExamSelectOptionsCtrl>().Init(choise,index);
                    }
                    else if (choise.optionsType == "TXT")
                    {
                        imageOptionObj.SetActive(false);
                        textOptionsObj.SetActive(true);
                        textOptionsObj.GetComponent<ExamSelectOptionsCtrl>().Init(choise, index);
                    }
                }
            }
            else
            {
                // For a whole problem the top-level options are checked, and -1 is passed in place
                // of a sub-question index.
                if (choise.options != null && choise.options.Count > 0)
                {
                    if (choise.optionsType == "IMG")
                    {
                        imageOptionObj.SetActive(true);
                        textOptionsObj.SetActive(false);
                        imageOptionObj.GetComponent<ExamSelectOptionsCtrl>().Init(choise, -1);
                    }
                    else if (choise.optionsType == "TXT")
                    {
                        imageOptionObj.SetActive(false);
                        textOptionsObj.SetActive(true);
                        textOptionsObj.GetComponent<ExamSelectOptionsCtrl>().Init(choise, -1);
                    }
                }
            }
        }
        //听力音频播放按钮
        if (examinationListenButtonCtrl)
            examinationListenButtonCtrl.Init(ExaminationManager.Get.GetAudioClipByID(choise.listeningAudio));

    }

 
}
