/// <summary>
/// Runs a timed grammar exercise: Exercise_Grammar takes its question list from ExplainManager,
/// shows one question at a time in the panel chosen by TYPE, and counts each question down from 30
/// seconds. Multiple-choice questions use ExercisePanel_Grammar, which shuffles the non-empty
/// options into slots A–D and records the picked text. MB/MP questions use
/// FillingPanel_GrammarExercise, which builds one input field per '|'-separated answer.
/// Exercise_Grammar.onClicked is the shared advance step: it grades through the active panel, moves
/// num forward, and either loads the next question or hands the list to the score panel.
/// </summary>
public class ExercisePanel_Grammar : UnityEngine.MonoBehaviour
{
    public TMPro.TextMeshProUGUI topicText;
    public UnityEngine.UI.Button A;
    public UnityEngine.UI.Button B;
    public UnityEngine.UI.Button C;
    public UnityEngine.UI.Button D;
    /// <summary>
    /// Option backgrounds whose image is reset to white and whose text is reset to black, both on
    /// Init and before each highlight.
    /// </summary>
    public UnityEngine.UI.Image[] butonList;
    /// <summary>
    /// The object passed to Init after Random has reordered its options in place; the click
    /// handlers write selfAnswer and firstAnswer back into it.
    /// </summary>
    private Grammar_ChoiseProblemObj problemObj;
    private Exercise_Grammar exercise_Explain;
    /// <summary>
    /// Random runs first, so the labels and the handlers below read the shuffled slots. Each
    /// handler is removed before it is added again because this panel is reused for every MC
    /// question; otherwise one click would run every earlier handler too.
    /// </summary>
    public void Init(Grammar_ChoiseProblemObj pProblemObj, Exercise_Grammar pExercise_Explain)
    {
        exercise_Explain = pExercise_Explain;
        problemObj = Random(pProblemObj);
        topicText.text = problemObj.QUESTION;
        A.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = problemObj.A;
        B.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = problemObj.B;
        // includeInactive is true for C and D because their parent row may still be hidden from a
        // previous question with fewer options.
        C.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text = problemObj.C;
        D.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text = problemObj.D;
        // A null or empty C hides its whole parent row. For example, a question with only two
        // options after shuffling shows just A and B.
        if (problemObj.C == null || problemObj.C == "")
        {
            C.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            C.transform.parent.gameObject.SetActive(true);
            C.onClick.RemoveAllListeners();
            C.onClick.AddListener(() =>
            {
                onClicked(C);
                problemObj.selfAnswer = problemObj.C;
                // firstAnswer is filled only while it is the empty string, so later clicks change
                // selfAnswer but keep the first choice.
                if (problemObj.firstAnswer == "")
                {
                    problemObj.firstAnswer = problemObj.selfAnswer;
                }
                // Choosing an option advances at once through Exercise_Grammar.onClicked; there is
                // no separate confirm step.
                exercise_Explain.onClicked();
            });
        }
        if (problemObj.D == null || problemObj.D == "")
        {
            D.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            D.transform.parent.gameObject.SetActive(true);
            D.onClick.RemoveAllListeners();
            D.onClick.AddListener(() =>
            {
                onClicked(D);
                problemObj.selfAnswer = problemObj.D;
                if (problemObj.firstAnswer == "")
                {
                    problemObj.firstAnswer = problemObj.selfAnswer;
                }
                exercise_Explain.onClicked();
            });
        }
        A.onClick.RemoveAllListeners();
        A.onClick.AddListener(() =>
        {
            onClicked(A);
            problemObj.selfAnswer = problemObj.A;
            if (problemObj.firstAnswer == "")
            {
                problemObj.firstAnswer = problemObj.selfAnswer;
            }
            exercise_Explain.onClicked();
        });
        B.onClick.RemoveAllListeners();
        B.onClick.AddListener(() =>
        {
            onClicked(B);
            problemObj.selfAnswer = problemObj.B;
            if (problemObj.firstAnswer == "")
            {
                problemObj.firstAnswer = problemObj.selfAnswer;
            }
            exercise_Explain.onClicked();
        });
        for (int i = 0; i < butonList.Length; i++)
        {
            butonList[i].color = new UnityEngine.Color(1f, 1f, 1f);
            butonList[i].GetComponentInChildren<TMPro.TextMeshProUGUI>(true).color = new UnityEngine.Color(0f, 0f, 0f);
        }
    }
    /// <summary>
    /// Clears every option back to the default look, then gives only the clicked button the
    /// highlight background and white text.
    /// </summary>
    public void onClicked(UnityEngine.UI.Button button)
    {
        for (int i = 0; i < butonList.Length; i++)
        {
            butonList[i].color = new UnityEngine.Color(1f, 1f, 1f);
            butonList[i].GetComponentInChildren<TMPro.TextMeshProUGUI>(true).color = new UnityEngine.Color(0f, 0f, 0f);
        }
        button.GetComponent<UnityEngine.UI.Image>().color = new UnityEngine.Color(0.1019608f, 0.5490196f, 0.9960784f);
        button.GetComponentInChildren<TMPro.TextMeshProUGUI>().color = new UnityEngine.Color(1f, 1f, 1f);
    }
    /// <summary>
    /// Collects the non-empty options, shuffles them with Tools.RandomSortList and writes them back
    /// in order from A onward. For example, with A, B and C set and D empty, the three strings fill
    /// A–C in a new order and D is left untouched. The same object is returned.
    /// </summary>
    public Grammar_ChoiseProblemObj Random(Grammar_ChoiseProblemObj pExplainItem)
    {
        System.Collections.Generic.List<string> options = new System.Collections.Generic.List<string>();
        if (!string.IsNullOrEmpty(pExplainItem.A))
        {
            options.Add(pExplainItem.A);
        }
        if (!string.IsNullOrEmpty(pExplainItem.B))
        {
            options.Add(pExplainItem.B);
        }
        if (!string.IsNullOrEmpty(pExplainItem.C))
        {
            options.Add(pExplainItem.C);
        }
        if (!string.IsNullOrEmpty(pExplainItem.D))
        {
            options.Add(pExplainItem.D);
        }
        options = Tools.RandomSortList<string>(options);
        // Slots at or past options.Count are not written and keep their previous values.
        for (int i = 0; i < options.Count; i++)
        {
            switch (i)
            {
                case 0:
                    pExplainItem.A = options[i];
                    break;
                case 1:
                    pExplainItem.B = options[i];
                    break;
                case 2:
                    pExplainItem.C = options[i];
                    break;
                case 3:
                    pExplainItem.D = options[i];
                    break;
            }
        }
        return pExplainItem;
    }
}
public class Exercise_Grammar : GameModule
{
    public UnityEngine.UI.Image timeImage1;
    public UnityEngine.UI.Image timeImage2;
    public ExercisePanel_Grammar exercisePanel;
    public FillingPanel_GrammarExercise fillingPanel;
    public AlterPanel_GrammarExercise alterPanel;
    public TMPro.TextMeshProUGUI numText;
    /// <summary>
    /// Filled from ExplainManager in Start. The same list instance is later given to the score
    /// panel, so the scores written here reach it directly.
    /// </summary>
    public System.Collections.Generic.List<Grammar_ChoiseProblemObj> choiseProblemObjList;
    public ScorePanel_GrammarChoiseProblem scorePanel;
    /// <summary>
    /// Index of the current question in choiseProblemObjList.
    /// </summary>
    private int num;
    private Grammar_ChoiseProblemObj choiseProblemObj;
    /// <summary>
    /// Seconds left for the current question; Start sets both this and maxTime to 30, and onClicked
    /// resets it to maxTime for each new question.
    /// </summary>
    private float time;
    private float maxTime;
    private float ratio;
    /// <summary>
    /// Gates both the countdown and the Enter-key submit in Update; it is cleared when time runs
    /// out and when the list is finished.
    /// </summary>
    private bool isTime;
    /// <summary>
    /// The panel shown for the previous question, hidden before the next one is activated so that
    /// only one panel is visible.
    /// </summary>
    private UnityEngine.GameObject lastPanel;
    public UnityEngine.GameObject hintButton;
    /// <summary>
    /// Builds the top bar from a prefab under the scene's Canvas and moves it to the last sibling
    /// so it draws above the other children. The progress slider, gold display and timer text are
    /// hidden because this module draws its own timer images.
    /// </summary>
    public override void Start()
    {
        UnityEngine.GameObject canvas = UnityEngine.GameObject.Find("Canvas");
        string path = Constants.pathPrefabRes + "GameTopBarTwo";
        gameTopBar = UnityEngine.Object.Instantiate<GameTopBarCtrl>(UnityEngine.Resources.Load<GameTopBarCtrl>(path));
        gameTopBar.gameObject.transform.SetParent(canvas.transform, false);
        gameTopBar.gameObject.transform.SetAsLastSibling();
        gameTopBar.Init();
        gameTopBar.progressSlider.gameObject.SetActive(false);
        gameTopBar.goldText.transform.parent.gameObject.SetActive(false);
        gameTopBar.timerText.gameObject.SetActive(false);
        gameTopBar.titleText.text = "题目练习";
        choiseProblemObjList = ExplainManager.grammar_ChoiseProblemDataList;
        num = 0;
        time = maxTime = 30f;
        scorePanel.gameObject.SetActive(false);
        // Init runs before the counter text is set, and it needs choiseProblemObjList to be
        // assigned first.
        Init();
        // Rich-text counter: with num 0 and 5 questions it shows "1/5", with the current number
        // coloured.
        numText.text = string.Concat(new object[] { "<color=#3BC621>", num + 1, "</color>/", choiseProblemObjList.Count });
    }
    /// <summary>
    /// Picks the panel by comparing the TYPE string with the enum member names. If TYPE matches
    /// none of them, the previous panel stays visible and only the timer is restarted.
    /// </summary>
    public void Init()
    {
        choiseProblemObj = choiseProblemObjList[num];
        if (choiseProblemObj.TYPE == ExplainType.MC.ToString())
        {
            if (lastPanel)
            {
                lastPanel.SetActive(false);
            }
            exercisePanel.gameObject.SetActive(true);
            exercisePanel.Init(choiseProblemObj, this);
            lastPanel = exercisePanel.gameObject;
            hintButton.SetActive(false);
        }
        else if (choiseProblemObj.TYPE == ExplainType.ME.ToString())
        {
            if (lastPanel)
            {
                lastPanel.SetActive(false);
            }
            alterPanel.gameObject.SetActive(true);
            alterPanel.Init(this, choiseProblemObj);
            lastPanel = alterPanel.gameObject;
            // The hint button is shown only for ME questions.
            hintButton.SetActive(true);
        }
        else if (choiseProblemObj.TYPE == ExplainType.MB.ToString() || choiseProblemObj.TYPE == ExplainType.MP.ToString())
        {
            if (lastPanel)
            {
                lastPanel.SetActive(false);
            }
            fillingPanel.gameObject.SetActive(true);
            fillingPanel.Init(this, choiseProblemObj);
            lastPanel = fillingPanel.gameObject;
            hintButton.SetActive(false);
            // Focus is set only after Init, because Init rebuilds the input field list that
            // SetInputField indexes with runNum 0.
            fillingPanel.SetInputField();
        }
        isTime = true;
    }
    /// <summary>
    /// Each frame drains time by the frame delta and sets both fill images to the remaining
    /// fraction.
    /// </summary>
    public override void Update()
    {
        if (isTime)
        {
            time -= UnityEngine.Time.deltaTime;
            ratio = time / maxTime;
            timeImage1.fillAmount = ratio;
            timeImage2.fillAmount = ratio;
            // With maxTime 30, the first colour holds while more than 10.5 s remain, the second
            // while more than 6 s remain, and the third below that.
            if (ratio > 0.35f)
            {
                timeImage1.color = new UnityEngine.Color(0.1019608f, 0.5490196f, 0.9960784f);
                timeImage2.color = new UnityEngine.Color(0.1019608f, 0.5490196f, 0.9960784f);
            }
            else if (ratio > 0.2f)
            {
                timeImage1.color = new UnityEngine.Color(1f, 0.5764706f, 0.1490196f);
                timeImage2.color = new UnityEngine.Color(1f, 0.5764706f, 0.1490196f);
            }
            else
            {
                timeImage1.color = new UnityEngine.Color(1f, 0.1490196f, 0.1490196f);
                timeImage2.color = new UnityEngine.Color(1f, 0.1490196f, 0.1490196f);
            }
            // isTime is cleared before onClicked so that a timeout submits only once. onClicked
            // turns it back on if another question follows.
            if (time <= 0f)
            {
                isTime = false;
                onClicked();
            }
        }
        // Enter submits only MB/MP questions. GetKeyUp fires once per press, so holding the key
        // does not skip several questions.
        if (choiseProblemObj != null && isTime)
        {
            if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Return) || UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.KeypadEnter))
            {
                if (choiseProblemObj.TYPE == ExplainType.MB.ToString() || choiseProblemObj.TYPE == ExplainType.MP.ToString())
                {
                    UnityEngine.Debug.Log("按下next");
                    onClicked();
                }
            }
        }
    }
    /// <summary>
    /// Only ME and MB/MP answers are graded here. For MC, isRight stays false and score is left as
    /// the panel found it. score is only ever raised to 100 and never cleared.
    /// </summary>
    public void onClicked()
    {
        bool isRight = false;
        if (choiseProblemObj.TYPE == ExplainType.ME.ToString())
        {
            isRight = alterPanel.onNextButtonClicked();
        }
        else if (choiseProblemObj.TYPE == ExplainType.MB.ToString() || choiseProblemObj.TYPE == ExplainType.MP.ToString())
        {
            isRight = fillingPanel.onOkButtonClicked();
        }
        if (isRight)
        {
            choiseProblemObj.score = 100f;
        }
        // After a question, num moves forward; while questions remain, the counter, the timer and
        // the panel are reset for the next one.
        num++;
        if (num < choiseProblemObjList.Count)
        {
            numText.text = string.Concat(new object[] { "<color=#3BC621>", num + 1, "</color>/", choiseProblemObjList.Count });
            time = maxTime;
            Init();
            isTime = true;
            return;
        }
        // Past the last question the countdown stops and the score panel takes over with the full
        // list.
        isTime = false;
        scorePanel.exercise_ChoiseProblemObjList = choiseProblemObjList;
        scorePanel.gameObject.SetActive(true);
    }
    /// <summary>
    /// Always forwarded to alterPanel, whatever the current question type.
    /// </summary>
    public override void onTextClicked(string pId, string pLink, UnityEngine.Vector3 pVector3)
    {
        alterPanel.onTextClicked(pId, pLink, pVector3);
    }
    public override void ExplainQuit()
    {
        base.ExplainQuit();
        Director.QuitGame();
    }
    public override void OnInputSelect(TMPro.TMP_InputField inputField)
    {
        base.OnInputSelect(inputField);
        // Lets the filling panel sync its Tab index with the field the user selected.
        fillingPanel.OnInputSelect(inputField);
    }
}
/// <summary>
/// Score record for one exercise run; details nests the entries for each question.
/// </summary>
[System.Serializable]
public class Exercise_GrammarScoreData
{
    public string beginDate;
    public string points;
    public int spendTime;
    public float score;
    public Exercise_GrammarScoreObj details;
    public bool isAll;
}
[System.Serializable]
public class Exercise_GrammarScoreObj
{
    public System.Collections.Generic.List<Exercise_GrammarScoreObjStruct> details;
}
/// <summary>
/// Entry for one question: its id, the answer given, its type text, a right flag and extra detail
/// strings.
/// </summary>
[System.Serializable]
public class Exercise_GrammarScoreObjStruct
{
    public string tid;
    public string answers;
    public string mold;
    public int right;
    public System.Collections.Generic.List<string> details;
}
/// <summary>
/// Web response envelope: a status code, an info message and a data object whose GPList holds
/// id/score pairs.
/// </summary>
[System.Serializable]
public class GrammarExamScorWebData
{
    public int code;
    public string info;
    public GrammarExamScorWebDataObj data;
    [System.Serializable]
    public class GrammarExamScorWebDataObj
    {
        public System.Collections.Generic.List<GrammarExamScoreObj> GPList;
    }
}
[System.Serializable]
public class GrammarExamScoreObj
{
    public string id;
    public float score;
}
public class FillingPanel_Grammar : UnityEngine.MonoBehaviour
{
    public TMPro.TextMeshProUGUI titltText;
    public TMPro.TextMeshProUGUI titText;
    public TMPro.TMP_InputField inputField;
    private System.Collections.Generic.List<TMPro.TMP_InputField> inputFieldList;
    private System.Collections.Generic.List<string> answerList;
    private Grammar grammar;
    public UnityEngine.Sprite trueSprite;
    public UnityEngine.Sprite falseSprite;
    private int runNum;
    /// <summary>
    /// Sets the prompt from the explainItem type. MP content is split on '|' and its first two
    /// parts are shown on two lines, so MP content is expected to contain at least one '|'.
    /// </summary>
    public void Init(Grammar pGrammar)
    {
        runNum = 0;
        grammar = pGrammar;
        if (grammar.explainItem.type == ExplainType.MP.ToString())
        {
            titText.text = "请对句子进行填空";
            string[] parts = grammar.explainItem.content.Split(new char[] { '|' });
            titltText.text = parts[0].Trim() + "\n" + parts[1].Trim();
        }
        else if (grammar.explainItem.type == ExplainType.MB.ToString())
        {
            titText.text = "请根据提示或所给词的正确形式填空";
            titltText.text = grammar.explainItem.content.Trim();
        }
        // Rebuilds the title's parent layout through a coroutine, so the size settles after the
        // new text.
        StartCoroutine(Tools.UpdateLayout(titltText.transform.parent.GetComponent<UnityEngine.RectTransform>(), null));
        if (inputFieldList == null)
        {
            inputFieldList = new System.Collections.Generic.List<TMPro.TMP_InputField>();
        }
        // Fields from a previous Init are destroyed before the list is cleared; otherwise they
        // would stay on screen.
        for (int i = 0; i < inputFieldList.Count; i++)
        {
            UnityEngine.Object.Destroy(inputFieldList[i].gameObject);
        }
        inputFieldList.Clear();
        if (answerList == null)
        {
            answerList = new System.Collections.Generic.List<string>();
        }
        else
        {
            answerList.Clear();
        }
        // Answers are split on '|' and trimmed. For example, "go | went" gives ["go", "went"] and
        // therefore two input fields. Because Split always yields at least one entry, the list is
        // never empty.
        if (grammar.explainItem.answer.Contains("|"))
        {
            foreach (string answer in grammar.explainItem.answer.Split(new char[] { '|' }))
            {
                answerList.Add(answer.Trim());
            }
        }
        else
        {
            answerList.Add(grammar.explainItem.answer.Trim());
        }
        foreach (string answer in answerList)
        {
            // Each field is a clone of the template placed beside it. The template itself is not
            // added to inputFieldList.
            TMPro.TMP_InputField field = UnityEngine.Object.Instantiate<TMPro.TMP_InputField>(inputField, inputField.transform.parent);
            field.gameObject.SetActive(true);
            field.GetComponent<UIUtility>().isTMPro = true;
            inputFieldList.Add(field);
        }
        inputFieldList[runNum].ActivateInputField();
    }
    /// <summary>
    /// Compares each trimmed input with its answer by exact, case-sensitive equality and marks the
    /// field with the matching sprite. The result is true only when every field matches.
    /// </summary>
    public bool onOkButtonClicked()
    {
        bool allRight = true;
        int index = 0;
        foreach (TMPro.TMP_InputField field in inputFieldList)
        {
            if (field.text.Trim().Equals(answerList[index]))
            {
                field.GetComponent<UnityEngine.UI.Image>().sprite = trueSprite;
            }
            else
            {
                field.GetComponent<UnityEngine.UI.Image>().sprite = falseSprite;
                allRight = false;
            }
            index++;
        }
        return allRight;
    }
    /// <summary>
    /// Tab moves focus to the next field and wraps from the last field back to the first.
    /// </summary>
    private void Update()
    {
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Tab))
        {
            runNum++;
            if (runNum >= inputFieldList.Count)
            {
                runNum = 0;
            }
            inputFieldList[runNum].ActivateInputField();
        }
    }
    /// <summary>
    /// Keeps runNum in step with mouse selection. A field not in the list gives -1, so the next Tab
    /// goes to index 0.
    /// </summary>
    public void OnInputSelect(TMPro.TMP_InputField inputField)
    {
        runNum = inputFieldList.IndexOf(inputField);
    }
}
public class FillingPanel_GrammarExercise : UnityEngine.MonoBehaviour
{
    public TMPro.TextMeshProUGUI titltText;
    public TMPro.TextMeshProUGUI titText;
    public TMPro.TMP_InputField inputField;
    private System.Collections.Generic.List<TMPro.TMP_InputField> inputFieldList;
    private System.Collections.Generic.List<string> answerList;
    private Exercise_Grammar grammar;
    public UnityEngine.Sprite trueSprite;
    public UnityEngine.Sprite falseSprite;
    private Grammar_ChoiseProblemObj exercise_ChoiseProblemObj;
    private int runNum;
    /// <summary>
    /// Same flow as FillingPanel_Grammar.Init, but it reads QUESTION and ANSWER from the problem
    /// object. Each field here sits inside a cloned wrapper object.
    /// </summary>
    public void Init(Exercise_Grammar pGrammar, Grammar_ChoiseProblemObj pExercise_ChoiseProblemObj)
    {
        runNum = 0;
        grammar = pGrammar;
        exercise_ChoiseProblemObj = pExercise_ChoiseProblemObj;
        if (exercise_ChoiseProblemObj.TYPE == ExplainType.MP.ToString())
        {
            titText.text = "请对句子进行翻译填空";
            string[] parts = exercise_ChoiseProblemObj.QUESTION.Split(new char[] { '|' });
            titltText.text = parts[0].Trim() + "\n" + parts[1].Trim();
        }
        else if (exercise_ChoiseProblemObj.TYPE == ExplainType.MB.ToString())
        {
            titText.text = "请根据提示或所给词的正确形式填空";
            titltText.text = exercise_ChoiseProblemObj.QUESTION.Trim();
        }
        if (inputFieldList == null)
        {
            inputFieldList = new System.Collections.Generic.List<TMPro.TMP_InputField>();
        }
        for (int i = 0; i < inputFieldList.Count; i++)
        {
            UnityEngine.Object.Destroy(inputFieldList[i].transform.parent.gameObject);
        }
        inputFieldList.Clear();
        if (answerList == null)
        {
            answerList = new System.Collections.Generic.List<string>();
        }
        else
        {
            answerList.Clear();
        }
        if (exercise_ChoiseProblemObj.ANSWER.Contains("|"))
        {
            foreach (string answer in exercise_ChoiseProblemObj.ANSWER.Split(new char[] { '|' }))
            {
                answerList.Add(answer.Trim());
            }
        }
        else
        {
            answerList.Add(exercise_ChoiseProblemObj.ANSWER.Trim());
        }
        foreach (string answer in answerList)
        {
            // Clones the template's wrapper into the wrapper's own parent. The field inside it is
            // found with GetComponentInChildren.
            UnityEngine.GameObject item = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(inputField.transform.parent.gameObject, inputField.transform.parent.parent);
            item.SetActive(true);
            item.GetComponentInChildren<UIUtility>().isTMPro = true;
            inputFieldList.Add(item.GetComponentInChildren<TMPro.TMP_InputField>());
        }
    }
    /// <summary>
    /// Kept separate from Init so that Exercise_Grammar focuses the first field only after the
    /// panel is active and built.
    /// </summary>
    public void SetInputField()
    {
        inputFieldList[runNum].ActivateInputField();
    }
    public bool onOkButtonClicked()
    {
        bool allRight = true;
        int index = 0;
        foreach (TMPro.TMP_InputField field in inputFieldList)
        {
            // An answer containing '^' passes if the non-empty trimmed input equals the whole
            // answer or one of its '^'-separated parts.
            if (answerList[index].Contains("^"))
            {
                string input = field.text.Trim();
                if (input.Length > 0 && (input == answerList[index] || System.Array.Exists(answerList[index].Split('^'), part => part.Trim() == input)))
                {
                    field.GetComponent<UnityEngine.UI.Image>().sprite = trueSprite;
                }
                else
                {
                    field.GetComponent<UnityEngine.UI.Image>().sprite = falseSprite;
                    allRight = false;
                }
            }
            else if (field.text.Trim().Equals(answerList[index]))
            {
                field.GetComponent<UnityEngine.UI.Image>().sprite = trueSprite;
            }
            else
            {
                field.GetComponent<UnityEngine.UI.Image>().sprite = falseSprite;
                allRight = false;
            }
            // Inputs are joined with '|' between them and appended to any selfAnswer already
            // stored. For example, fields "a" and "b" add "a|b".
            if (index < inputFieldList.Count - 1)
            {
                exercise_ChoiseProblemObj.selfAnswer = exercise_ChoiseProblemObj.selfAnswer + field.text.Trim() + "|";
            }
            else
            {
                exercise_ChoiseProblemObj.selfAnswer += field.text.Trim();
            }
            index++;
        }
        return allRight;
    }
    private void Update()
    {
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Tab))
        {
            runNum++;
            if (runNum >= inputFieldList.Count)
            {
                runNum = 0;
            }
            inputFieldList[runNum].ActivateInputField();
        }
    }
    public void OnInputSelect(TMPro.TMP_InputField inputField)
    {
        runNum = inputFieldList.IndexOf(inputField);
    }
}
