/*
 * Fill-in-the-blank question item that shows one or several input fields, depending on whether the
 * first expected answer contains the ^ separator. Init resets the labels and builds the question
 * text, with the topic's labels prefixed in word-mistake mode. In review mode it then shows the
 * stored answers read-only and colours each blank. In answer mode it wires the fields so that each
 * edit writes the joined answer back into the shared ExaminationChoiseProblemDate and sets isDo
 * and isRight. Each blank's text sits in userAnswerList at the same index as its field in
 * inputFieldList, and GetListStr joins them in that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class ExaminationTransQCtrl : ExaminationChoiseProblemBase
{
    /// <summary>
    /// Template field. In the multi-blank case it is hidden and cloned once per expected part.
    /// </summary>
    public InputField inputField; // 填空输入框
    public ExaminationListenButtonCtrl examinationListenButtonCtrl; // 听力模块
    /// <summary>
    /// Fields of the current question, in the order of the ^-separated expected parts.
    /// </summary>
    private List<InputField> inputFieldList;//如果是多个input
    /// <summary>
    /// Per-field trimmed entries, kept at the same indices as inputFieldList.
    /// </summary>
    private List<string> userAnswerList;//多个input的数据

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
        // Starts the layout refresh coroutine on this item's RectTransform each time the item is
        // enabled.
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
            questionTextPro.text = "";
            // In word-mistake mode the topic's labels appear in parentheses ahead of the question
            // text.
            if (ExaminationManagerBase.Instance.isWordMistake)
            {
                if (pExaminationTopicBas.topic.labels != null && pExaminationTopicBas.topic.labels != "")
                {
                    questionTextPro.text = "(" + pExaminationTopicBas.topic.labels + ")";
                }
            }
            // When istype is true, the title and id come from the sub-question at index; when
            // false, they come from the problem itself.
            if (istype)
            {
                if (choise.questions[index].title != null && choise.questions[index].title.Count > 0)
                {
                    questionTextPro.gameObject.SetActive(true);
                    questionTextPro.text += Tools.GetExamTitle(choise.questions[index].title);
                }
                else
                {
                    questionTextPro.gameObject.SetActive(false);
                }
            }
            else
            {
                if (choise.title != null && choise.title.Count > 0)
                {
                    questionTextPro.gameObject.SetActive(true);
                    questionTextPro.text += Tools.GetExamTitle(choise.title);
                }
                else
                {
                    questionTextPro.gameObject.SetActive(false);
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

            // Only the non-typed path builds input fields. Clones left from a previous Init are
            // destroyed, but the template is kept, before the list is refilled.
            if (inputFieldList == null)
            {
                inputFieldList = new List<InputField>();
            }
            for (int i = 0; i < inputFieldList.Count; i++)
            {
                if (inputFieldList[i] != inputField)
                {
                    Destroy(inputFieldList[i].gameObject);
                }
            }
            inputFieldList.Clear();

            // One field and one empty slot are made per expected part, so an answer "a^b^c" gives
            // three cloned fields and three empty entries. An answer without ^ reuses the template
            // as the only field.
            userAnswerList = new List<string>();
            //创建多个答案输入框
            if (choise.answers[0].Contains("^"))
            {
                inputField.gameObject.SetActive(false);
                string[] strings = choise.answers[0].Split('^');
                foreach (var item in strings)
                {
                    InputField inputF = Instantiate(inputField, inputField.transform.parent) as InputField;
                    inputF.gameObject.SetActive(true);
                    inputFieldList.Add(inputF);
                    userAnswerList.Add("");

                }
            }
            else
            {
                inputFieldList.Add(inputField);
                userAnswerList.Add("");
            }
        }

        // 添加图片
        if (titleImage != null)
        {
            titleImage.gameObject.SetActive(false);
        }


        // Review mode shows the analysis and the correct answer, and fills the fields read-only
        // from the stored user answer.
        if (ExaminationManagerBase.Instance.isLookAnswer)
        {
            // 解析
            if (analyzesText != null)
            {
                analyzesText.gameObject.SetActive(true);
                analyzesText.text = Tools.GetExamTitle(choise.analysis);
            }
            if (answerText)
            {
                answerText.gameObject.SetActive(true);
                answerText.transform.SetAsLastSibling();
                answerText.text = "正确答案: ";
                if (choise.answers != null && choise.answers.Count > 0)
                {
                    answerText.text += Tools.GetExamAnalyzes(choise.answers);
                }

                // The correct-answer label is tinted green only when the stored answer was marked
                // wrong.
                if (!choise.isRight)
                {
                    answerText.color = new Color32(0, 199, 13, 255);
                }
            }
            if (inputField)
            {
                // For multi-part answers the stored userAnswers[0] is split on ^ and written field
                // by field; for example, "cat^dog" fills the first two fields.
                if (choise.answers[0].Contains("^"))
                {
                    if (choise.userAnswers != null && choise.userAnswers.Count > 0)
                    {
                        string[] userAnswersStrings = choise.userAnswers[0].Split('^');
                        List<bool> rights = new List<bool>();
                        if (!choise.isRight)// 如果不是错的那么就不需要判别单字符的正确性了
                        {
                            // Tools.GetExamRightList supplies one flag per part. If it throws,
                            // every part is marked false, so the colouring loop still finds a flag
                            // at each index.
                            try
                            {
                                rights = Tools.GetExamRightList(userAnswersStrings, choise.answers);
                            }
                            catch(Exception)
                            {
                                Debug.Log("error:" + choise.userAnswers[0]);
                                rights = new List<bool>();
                                foreach (var item in userAnswersStrings)
                                {
                                    rights.Add(false);
                                }
                            }
                        }

                        // Walks the user's parts by index into inputFieldList, which was built
                        // from the expected parts. Colours are set only when the whole answer was
                        // wrong: green for a correct part, red for a wrong one.
                        for (int i = 0; i < userAnswersStrings.Length; i++)
                        {

                            inputFieldList[i].text = userAnswersStrings[i];
                            inputFieldList[i].interactable = false;
                            if (!choise.isRight)
                            {
                                if (rights[i])
                                {
                                    inputFieldList[i].textComponent.color = new Color32(18, 206, 55, 255);
                                }
                                else
                                {
                                    inputFieldList[i].textComponent.color = new Color32(254, 26, 26, 255);
                                }
                            }
                           
                        }
                    }
                }
                else
                {//如果只有一个答案还有什么好看的
                    // With a single field, the joined user answer is shown, and the text turns red
                    // when the answer was marked wrong.
                    inputField.text = Tools.GetExamTitle(choise.userAnswers);
                    inputField.interactable = false;
                    if (!choise.isRight)
                    {
                        inputField.textComponent.color = new Color32(254, 26, 26, 255);
                    }
                }

            }

        }
        else
        {
            // 初始化答题模式
            if (inputField)
            {
                // In answer mode every field is cleared and given two listeners. pNum copies i so
                // that each closure keeps its own index.
                for (int i = 0; i < inputFieldList.Count; i++)
                {
                    int pNum = i;
                    inputFieldList[pNum].text = "";

                    inputFieldList[pNum].onValueChanged.AddListener(delegate (string pStr)
                    {
                        // Each change refreshes the parent's layout, so the item can resize with
                        // its content.
                        StartCoroutine(Tools.UpdateLayout(transform.parent.GetComponent<RectTransform>()));
                    });

                    inputFieldList[pNum].onEndEdit.AddListener(delegate (string pStr)
                    {
                        // When editing ends, the trimmed text is written back and stored in this
                        // field's slot. The slots are then joined with ^, spaces are removed, and
                        // that one string replaces or becomes userAnswers[0].
                        inputFieldList[pNum].text = pStr.Trim();
                        if (pStr.Trim() != "")
                        {
                            userAnswerList[pNum] = pStr.Trim();
                            string pStr2 = Tools.RemoveSpace(GetListStr(userAnswerList));
                            if (choise.userAnswers == null)
                            {
                                choise.userAnswers = new List<string>();
                            }
                            if (choise.userAnswers.Count > 0)
                            {
                                choise.userAnswers[0] = pStr2;
                            }
                            else
                            {
                                choise.userAnswers.Add(pStr2);
                            }
                            choise.isDo = true;
                            // The answer counts as right when any expected answer, with spaces
                            // removed, equals the joined entry; for example, expected "a^b"
                            // matches the entries "a" and "b".
                            if (choise.answers.Exists(a => Tools.RemoveSpace(a) == pStr2))
                            {
                                choise.isRight = true;
                            }
                            else
                            {
                                choise.isRight = false;
                            }
                        }
                        else
                        {
                            // Clearing any one field marks the whole question as not done and not
                            // right, even if other fields still hold text. userAnswers is left as
                            // it was.
                            userAnswerList[pNum] = "";
                            choise.isDo = false;
                            choise.isRight = false;
                        }
                    });
                }

                // Selecting the first field presses the listening control's play button, but only
                // when the control has a clip.
                if (inputFieldList.Count>0)
                {
                    //添加输入框选中时的回调
                    EventTrigger trigger = inputFieldList[0].gameObject.AddComponent<EventTrigger>();
                    EventTrigger.Entry entry = new EventTrigger.Entry();
                    entry.eventID = EventTriggerType.Select;
                    entry.callback.AddListener((eventData) =>
                    {
                        Debug.Log("InputField 被选中了（通过代码绑定）");
                    
                        if (examinationListenButtonCtrl && examinationListenButtonCtrl.audioClip != null)
                        {
                            examinationListenButtonCtrl.playButton.onClick.Invoke();
                        }
                    });
                    trigger.triggers.Add(entry);
                }
            }
        }

        //添加音频模块
        if (examinationListenButtonCtrl)
        {
            // The clip is looked up through ExaminationManager by the problem's listeningAudio
            // value.
            examinationListenButtonCtrl.Init(ExaminationManager.Get.GetAudioClipByID(choise.listeningAudio));
        }
    }

    //拼接字符
    private string GetListStr(List<string> vs)
    {
        // Strips any ^ typed into an entry, joins the entries with ^, then trims trailing
        // separators: ["a","","b"] gives "a^^b", and ["a","",""] gives "a".
        string str = "";
        foreach (var item in vs)
        {
            str += (item.Replace("^","") + "^");
        }
        return str.TrimEnd('^');
    }
}
