/*
 * Word-dictation item. It shows a sub-question's number, then either displays the stored entry and
 * the correct word in review mode or lets the learner type a word that is stored on the
 * sub-question. Outside the title block it always works on choise.questions[index], so each call
 * needs a valid index into questions. It hides the image's parent rather than the image itself.
 * The listen button gets a clip from the word asset bundle, named by the sub-question's remarks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExaminationWordListenQCtrl : ExaminationChoiseProblemBase
{
    public InputField inputField; // 填空输入框


    public ExaminationListenButtonCtrl listenButton;



    // Start is called before the first frame update
    public override void Start()
    {
    }

    // Update is called once per frame
    public override void Update()
    {
    }

    private void OnEnable()
    {
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }


    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="choise"></param>
    /// <param name="index"></param>
    /// <param name="istype"></param>
    public override void Init(ExaminationChoiseProblemDate choise, int index, bool istype, ExaminationTopicBase pExaminationTopicBas)
    {
        base.Init(choise, index, istype, pExaminationTopicBas);
        choiseProblem = choise;

        if (answerText != null)
        {
            answerText.gameObject.SetActive(false);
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
        if (questionTextPro != null)
        {
            // The question text is filled, but its object stays hidden.
            questionTextPro.gameObject.SetActive(false);
            questionTextPro.text = "";
            if (istype)
            {
                if (choise.questions[index].title != null && choise.questions[index].title.Count > 0)
                {
                    questionTextPro.text = Tools.GetExamTitle(choise.questions[index].title);
                }
            }
            else
            {
                if (choise.title != null && choise.title.Count > 0)
                {
                    questionTextPro.text = Tools.GetExamTitle(choise.title);

                }
            }
        }

        if (istype)
        {
            indexText.text = choise.questions[index].id.ToString() + ".";
        }
        else
        {
            indexText.text = choise.id.ToString() + ".";
        }

        // 添加图片
        if (titleImage != null)
        {
            titleImage.transform.parent.gameObject.SetActive(false);
        }



        // Review mode shows the expected word and the stored entry read-only, both read from the
        // sub-question. The colour choice follows the parent problem's isRight.
        if (ExaminationManagerBase.Instance.isLookAnswer)
        {
            // 解析
            if (answerText != null)
            {
                answerText.gameObject.SetActive(true);
                // The correct answer is written into answerText, the label that is shown.
                answerText.text = "正确答案：" + Tools.GetExamTitle(choise.questions[index].answers);
                if (!choise.isRight)
                {
                    answerText.color = new Color32(0, 199, 13, 255);
                }
            }
            if (inputField)
            {
                inputField.text = Tools.GetExamTitle(choise.questions[index].userAnswers);
                inputField.interactable = false;
                if (!choise.isRight)
                {
                    inputField.textComponent.color = new Color32(254, 26, 26, 255);
                }
            }

        }
        else
        {
            // 初始化答题模式
            choise.questions[index].userAnswers = new List<string>();
            // The sub-question's entries were reset to an empty list just above, so a reopened
            // item starts with nothing stored, and the field is cleared to match.
            if (inputField)
            {
                inputField.text = "";

                inputField.onValueChanged.AddListener(delegate (string pStr)
                {
                    StartCoroutine(Tools.UpdateLayout(transform.parent.GetComponent<RectTransform>()));
                });

                inputField.onEndEdit.AddListener(delegate (string pStr)
                {
                    inputField.text = pStr.Trim();
                    if (pStr.Trim() != "")
                    {
                        // The trimmed entry, with spaces removed, replaces or becomes the single
                        // stored entry.
                        string pStr2 = Tools.RemoveSpace(pStr.Trim());
                        if (choise.questions[index].userAnswers == null)
                        {
                            choise.questions[index].userAnswers = new List<string>();
                        }
                        if (choise.questions[index].userAnswers.Count > 0)
                        {
                            choise.questions[index].userAnswers[0] = pStr2;
                        }
                        else
                        {
                            choise.questions[index].userAnswers.Add(pStr2);
                        }
                        choise.questions[index].isDo = true;
                        // isRight takes whatever Tools.isWordWrong returns for the first expected
                        // answer and the entry.
                        if (Tools.isWordWrong(choise.questions[index].answers[0], pStr2))
                        {
                            choise.questions[index].isRight = true;
                        }
                        else
                        {
                            choise.questions[index].isRight = false;
                        }
                    }
                    else
                    {
                        // An empty entry marks the sub-question as not done and not right, but
                        // leaves any earlier stored entry in place.
                        choise.questions[index].isDo = false;
                        choise.questions[index].isRight = false;
                    }
                });
            }
        }
        // Any exception from the bundle lookup, Tools.RemoveAudioSymbol or listenButton.Init is
        // caught and logged with the remarks value, so Init still finishes.
        try
        {
            listenButton.Init(AssetbundleManager.WordBundle.LoadAsset<AudioClip>(Tools.RemoveAudioSymbol(choise.questions[index].remarks)));
        }
        catch (System.Exception)
        {
            Debug.Log("null:  "+choise.questions[index].remarks);
        }
            
        
    }
}
