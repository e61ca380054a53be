/*
 * Handles a correction question, where the student edits a sentence word by word. The sentence is
 * a list of CorrectWQDateStruct entries parsed from JSON in the first question's first answer
 * string, drawn as TMP links. While the pointer is over this view, ExaminationCtrl routes link
 * clicks to onTextClicked, which selects a word and shows the action buttons. A button sets the
 * pending action in num: 0 modify, 1 delete, 2 insert before, 3 insert after. Delete applies at
 * once; the others wait for OK or Enter. The edit then goes into answers, which is stored as the
 * user answer, the question is marked done and the text is redrawn. In look-answer mode, editing
 * is blocked and the student's and correct answers are shown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro.Examples;
using TMPro;
/// <summary>
/// 改错题选项控制
/// </summary>
public class ExaminationCorrectWQCtrl : ExaminationChoiseProblemBase
{
    public InputField inputField;
    public GameObject buttonImage;

    /// <summary>
    /// The action chosen in onButtonClicked, read later by onOkButtonClicked.
    /// </summary>
    private int num;
    /// <summary>
    /// Position in answers of the last clicked word, taken from its link id.
    /// </summary>
    private int index_word;

    public	List<CorrectWQDateStruct> answers;
    public	List<CorrectWQDateStruct> rightAnswers;

    public override void Start()
    {
    }

    public override void Update()
    {
        base.Update();
        // Enter or keypad Enter confirms, but only while the input field is showing.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            if (inputField.IsActive())
            {
                onOkButtonClicked();
            }
        }
    }


    void OnEnable()
    {
        StartCoroutine(Tools.UpdateLayout(this.GetComponent<RectTransform>(), null));
    }




    public override void Init(ExaminationChoiseProblemDate choise, int index, bool istype, ExaminationTopicBase pExaminationTopicBas)
    {
        base.Init(choise, index, istype, pExaminationTopicBas);

        this.choiseProblem = choise;
        // The selector is set up first so link clicks on questionTextPro can be reported.
        InitTextSelector();

        //文本影藏
        if (answerText != null)
            answerText.gameObject.SetActive(false);
        if (analyzesText != null)
            analyzesText.gameObject.SetActive(false);
        if (explainText != null)
            explainText.gameObject.SetActive(false);
        if (commentText != null)
            commentText.gameObject.SetActive(false);

        // The action buttons and the input start hidden; onTextClicked shows them.
        buttonImage.SetActive(false);
        inputField.gameObject.SetActive(false);

        if (questionTextPro != null)
        {
            questionTextPro.text = "";
            // The answer JSON always comes from questions[0], whatever index was passed, and its
            // answers field becomes the word list.
            CorrectWQDate answerJson = JsonUtility.FromJson<CorrectWQDate>(choise.questions[0].answers[0]);
            answers = answerJson.answers;
            rightAnswers = answerJson.answers;

            InitText();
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
        if (ExaminationManagerBase.Instance.isLookAnswer)
        {
            if (analyzesText != null)
            {
                analyzesText.gameObject.SetActive(true);
                analyzesText.text = Tools.GetExamTitle(choise.analysis);
            }

            if (answerText)
            {
                InitAnswerText();

                questionTextPro.text = "";
                int wi = 0;
                // A student who answered sees their edited sentence. Unchanged words are shown
                // except answer-key insertions (status "add"), edited words show myword unless
                // deleted, and a student who did not answer sees the original title.
                if (choiseProblem.questions[0].isDo)
                {
                    questionTextPro.text = "学生作答\n";
                    foreach (CorrectWQDateStruct item in choiseProblem.questions[0].userAnswers_CorrectWQ)
                    {

                        if (item.mystatus == null || item.mystatus == "")
                        {
                            if (item.status != "add")
                            {
                                questionTextPro.text += item.word;
                                questionTextPro.text += " ";
                            }
                        }
                        else if (item.mystatus != "del")
                        {
                            questionTextPro.text += item.myword;
                            questionTextPro.text += " ";
                        }
                        wi++;
                    }
                }
                else
                {
                    questionTextPro.text = Tools.GetExamTitle(choiseProblem.title);
                }

                answerText.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Each visible word is wrapped in a link whose id is its position in answers, and pIdx marks
    /// one link in orange (-1 marks none). The counter also advances over hidden entries, so ids
    /// stay equal to list positions. Hidden entries are answer-key insertions the student has not
    /// made and words the student deleted. For example, [A, B(status add), C] gives
    /// `&lt;link="0"&gt;A&lt;/link&gt; &lt;link="2"&gt;C&lt;/link&gt;`, with no space after the
    /// last entry.
    /// </summary>
    public void InitText(int pIdx = -1)
    {
        int index = 0;
        questionTextPro.text = "";

        foreach (CorrectWQDateStruct item in answers)
        {



            if (item.mystatus == null || item.mystatus == "")
            {
                if (item.status != "add")
                {
                    if (index == pIdx)
                    {
                        questionTextPro.text += "<color=#F5A623><link=\"" + index + "\">" + item.word + "</link></color>";
                    }
                    else
                    {
                        questionTextPro.text += "<link=\"" + index + "\">" + item.word + "</link>";
                    }
                    if (index < answers.Count - 1)
                        questionTextPro.text += " ";
                }
            }
            else if (item.mystatus != "del")
            {
                if (index == pIdx)
                {
                    questionTextPro.text += "<color=#F5A623><link=\"" + index + "\">" + item.myword + "</link></color>";
                }
                else
                {
                    questionTextPro.text += "<link=\"" + index + "\">" + item.myword + "</link>";
                }
                if (index < answers.Count - 1)
                    questionTextPro.text += " ";

            }
            index++;
        }

        StartCoroutine(Tools.UpdateLayout(this.GetComponent<RectTransform>(), null));
    }

    /// <summary>
    /// Colours each entry of the student's answer. Student insertions (empty word) are red. An
    /// unedited word is plain when its status is empty or "null", otherwise red. An edited word is
    /// green when myword matches the expected modify or the original word, red otherwise. Where
    /// status is empty or "null", it is shown red only if it differs from the original word.
    /// </summary>
    public void InitQutionAnswerText()
    {
        questionTextPro.text = "";
        foreach (CorrectWQDateStruct item in choiseProblem.questions[0].userAnswers_CorrectWQ)
        {
            if (item.word == "")
            {
                questionTextPro.text += "<#FF3434>" + item.myword + "</color>" + " ";

            }
            else if (item.mystatus == null || item.mystatus == "")
            {
                if (item.status == "null" || item.status == "")
                {
                    questionTextPro.text += item.word + " ";
                }
                else
                {
                    questionTextPro.text += "<#FF3434>" + item.word + "</color>" + " ";
                }
            }
            else
            {
                if (item.status == "null" || item.status == "")
                {
                    if (item.myword != item.word)
                    {
                        questionTextPro.text += "<#FF3434>" + item.myword + "</color>" + " ";
                    }
                }
                else
                {
                    if (item.status == "modify")
                    {
                        // modify may list several accepted words separated by '^'; "go^went"
                        // accepts either.
                        if (item.modify.Contains("^"))
                        {
                            if (item.modify.Split('^').Contains(item.myword))
                            {
                                questionTextPro.text += "<#48AF4F>" + item.myword + "</color>" + " ";
                            }
                            else
                            {
                                questionTextPro.text += "<#FF3434>" + item.myword + "</color>" + " ";
                            }
                        }
                        else
                        {
                            if (item.myword == item.modify)
                            {
                                questionTextPro.text += "<#48AF4F>" + item.myword + "</color>" + " ";
                            }
                            else
                            {
                                questionTextPro.text += "<#FF3434>" + item.myword + "</color>" + " ";
                            }
                        }
                    }
                    else
                    {
                        if (item.myword == item.word)
                        {
                            questionTextPro.text += "<#48AF4F>" + item.myword + "</color>" + " ";
                        }
                        else
                        {
                            questionTextPro.text += "<#FF3434>" + item.myword + "</color>" + " ";
                        }
                    }
                }
            }
        }
        StartCoroutine(Tools.UpdateLayout(this.GetComponent<RectTransform>(), null));
    }

    public void InitAnswerText()
    {
        // Words to add are red, words to delete are red and struck through, words to change are
        // red and underlined with the replacement in brackets, and other words are plain.
        answerText.text = "正确答案：\n";
        foreach (CorrectWQDateStruct item in rightAnswers)
        {
            if (item.status != "")
            {
                if (item.status.Equals("add"))
                {
                    answerText.text += "<#FF3434>" + item.word + "</color>" + " ";
                }
                else if (item.status.Equals("del"))
                {
                    answerText.text += "<#FF3434><s>" + item.word + "</s></color>" + " ";
                }
                else if (item.status.Equals("modify"))
                {
                    answerText.text += "<#FF3434><u>" + item.word + "</u>(" + item.modify + ")</color>" + " ";
                }
            }
            else
            {
                answerText.text += item.word + " ";
            }
        }
        StartCoroutine(Tools.UpdateLayout(this.GetComponent<RectTransform>(), null));
    }

    public void onOkButtonClicked()
    {
        // A visible but blank input keeps focus and nothing changes. Delete hides the input first,
        // so it passes this check.
        if (inputField.gameObject.active && inputField.text.Trim() == "")
        {
            inputField.ActivateInputField();
            return;
        }
        switch (num)
        {
            case 0:

                // Modify replaces the selected word's text with the input and marks it.
                answers[index_word].myword = inputField.text.Trim();
                answers[index_word].mystatus = "modify";


                break;
            case 1:

                // An entry with no original word is a student insertion and is removed outright.
                // An original word is only marked "del", so it stays in the list and InitText
                // hides it.
                if (answers[index_word].word == null || answers[index_word].word == "")
                {
                    answers.RemoveAt(index_word);
                }
                else
                {
                    answers[index_word].mystatus = "del";
                }
                break;
            case 2:
                // Insert before works on the previous entry. An answer-key insertion slot there
                // gets filled. A word the student deleted there is restored if the same word is
                // typed, or turned into a modification if not. Otherwise a new entry goes in at
                // index_word, pushing the selected word right: [I, go] with "go" selected and
                // "will" typed becomes [I, will, go].
                if (index_word - 1 >= 0)
                {
                    if (answers[index_word - 1].status == "add")
                    {
                        answers[index_word - 1].mystatus = "add";
                        answers[index_word - 1].myword = inputField.text.Trim();
                    }
                    else if (answers[index_word - 1].mystatus == "del")
                    {
                        if (inputField.text.Trim().Equals(answers[index_word - 1].word))
                        {
                            answers[index_word - 1].mystatus = "";
                            answers[index_word - 1].myword = "";
                        }
                        else
                        {
                            answers[index_word - 1].mystatus = "modify";
                            answers[index_word - 1].myword = inputField.text.Trim();
                        }
                    }
                    else
                    {

                        CorrectWQDateStruct answer = new CorrectWQDateStruct();
                        answer.myword = inputField.text.Trim();
                        answer.mystatus = "add";
                        answers.Insert(index_word, answer);
                    }
                }
                else
                {
                    CorrectWQDateStruct answer = new CorrectWQDateStruct();
                    answer.myword = inputField.text.Trim();
                    answer.mystatus = "add";
                    answers.Insert(index_word, answer);
                }

                break;
            case 3:
                // At the last entry the new word is added to the end, since Insert at Count
                // appends. Otherwise this works like insert before, on the following entry.
                if (index_word + 1 >= answers.Count)
                {
                    CorrectWQDateStruct answer = new CorrectWQDateStruct();
                    answer.myword = inputField.text.Trim();
                    answer.mystatus = "add";
                    answers.Insert(index_word + 1, answer);
                }
                else if (answers[index_word + 1].status == "add")
                {
                    answers[index_word + 1].mystatus = "add";
                    answers[index_word + 1].myword = inputField.text.Trim();
                }
                else if (answers[index_word + 1].mystatus == "del")
                {
                    if (inputField.text.Trim().Equals(answers[index_word + 1].word))
                    {
                        answers[index_word + 1].mystatus = "";
                        answers[index_word + 1].myword = "";
                    }
                    else
                    {
                        answers[index_word + 1].mystatus = "modify";
                        answers[index_word + 1].myword = inputField.text.Trim();
                    }
                }
                else
                {
                    CorrectWQDateStruct answer = new CorrectWQDateStruct();
                    answer.myword = inputField.text.Trim();
                    answer.mystatus = "add";
                    answers.Insert(index_word + 1, answer);
                }

                break;
        }
        // After any action the input is hidden, the list is stored as the user answer, the
        // question is marked done and the text is redrawn without a highlight.
        inputField.gameObject.SetActive(false);
        choiseProblem.questions[0].userAnswers_CorrectWQ = answers;
        choiseProblem.questions[0].isDo = true;
        InitText();
    }

    internal void onTextClicked(string pId,string pLink,Vector3 pVector3)
    {
        if (ExaminationManagerBase.Instance.isLookAnswer)
        {
            return;
        }
        // The link id is the list position written by InitText. The chosen word is highlighted and
        // the action buttons appear.
        index_word = int.Parse(pId);
        InitText(index_word);
        inputField.gameObject.SetActive(false);
        buttonImage.SetActive(true);
    }

    public void onButtonClicked(int pNum)
    {
        num = pNum;
        // Delete applies at once. The other actions open an empty, focused input and wait for OK
        // or Enter.
        if (num == 1)
        {
            onOkButtonClicked();
            inputField.gameObject.SetActive(false);
        }
        else
        {
            inputField.text = "";
            inputField.gameObject.SetActive(true);
            inputField.ActivateInputField();
        }
        buttonImage.SetActive(false);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        // Only the hovered view handles text clicks; the handler is cleared on exit.
        ExaminationCtrl.Instance.textClickedAction = onTextClicked;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        ExaminationCtrl.Instance.textClickedAction = null;
    }


    void InitTextSelector()
    {
        var component =
            questionTextPro.GetComponent<TMP_TextSelector_B>();

        // The selector gets the first Canvas found in the scene and the ExaminationCtrl instance
        // before its Init, and questionTextPro must carry a TMP_TextSelector_B.
        component.m_Canvas = GameObject.FindObjectOfType<Canvas>();
        component.examinationCtrl = ExaminationCtrl.Instance;
        component.Init();
        component.enabled = true;
    }
}
