/*
 * Base view for one question on the exam page. Init stores the question and its position and hides
 * the answer texts, then shows the title, the number and an optional picture. In answer-review
 * mode it also shows the analysis and fills the explanation and comment texts without showing
 * them. Hovering reports the stored position to ExamNormalManager.Get, rebuilds the catalogue from
 * its data and refreshes the progress display; the click and spoken-answer hooks are left for
 * subclasses. Two helpers renumber blank markers in a passage with a regular expression.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Text.RegularExpressions;

public class ExamChoiseProblemBase : MonoBehaviour ,IPointerClickHandler , IPointerEnterHandler
{
    public Text indexText;
    public TextMeshProUGUI questionTextPro;
    public Image titleImage;
    public ChoiseProblem choiseProblem;
    /// <summary>
    /// Position passed to Init; OnPointerEnter sends it to the manager as the current sub-question.
    /// </summary>
    private int index;

    public Text answerText;
    public Text analyzesText;
    public Text explainText;
    public Text commentText;

    public ExamProblemBase problemCtrl;

    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// 填充试题
    /// </summary>
    /// <param name="choise">题目</param>
    public virtual void Init(ChoiseProblem choise , int ind)
    {
        choiseProblem = choise;
        index = ind;
        // Each review text is optional. All start hidden, so a view filled with a new question
        // does not keep the previous answer visible.
        if (answerText!=null)
        {
            answerText.gameObject.SetActive(false);
        }
        if (analyzesText!=null)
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


        if (questionTextPro!=null)
        {
            // Cleared first so a blank or null title leaves no old text behind.
            questionTextPro.text = ""; 
            if (choise.title != null && choise.title.Trim() != "")
            {
                questionTextPro.gameObject.SetActive(true);
                questionTextPro.text = choise.title;
            }
            else
            {
                questionTextPro.gameObject.SetActive(false);
            }
            // Turns the two-character sequence backslash plus n from the data into a real line
            // break.
            questionTextPro.text = questionTextPro.text.Replace("\\n", "\n");
            questionTextPro.text = questionTextPro.text.Replace("\n", "\n");
        }
        // indexText has no null check, so every view must assign it; id 7 shows as "7.".
        indexText.text = choise.id.ToString() + ".";

        if (titleImage!=null)
        {
            // The image's parent frame is hidden by default and reopened only when the question
            // has a non-blank image URL.
            titleImage.transform.parent.gameObject.SetActive(false);
        }
        if (choise.image != null && choise.image.Trim() != "" && titleImage!=null)
        {
            titleImage.transform.parent.gameObject.SetActive(true);
            // The sprite is loaded from the URL and sized natively, then Tools.SetImageSize is
            // applied with 300.
            titleImage.sprite = WebTools.DownLoadSpriteByUrl(choise.image);
            titleImage.SetNativeSize();
            titleImage.gameObject.SetActive(true);
            Tools.SetImageSize(titleImage , 300f);
        }
        if (ExamManagerBase.Instance.isLookAnswer)
        {
            if (analyzesText != null)
            {
                analyzesText.gameObject.SetActive(true);
                analyzesText.text = choise.analyzes;
            }
            if (explainText!=null)
            {
                // The explanation and comment texts are set but stay hidden; only the analysis
                // becomes visible here.
                explainText.gameObject.SetActive(false);
                explainText.text = choise.explain;
            }
            if (commentText != null)
            {
                commentText.gameObject.SetActive(false);
                commentText.text = choise.comment;
            }
        }
    }
    public string ChangeNumInParagraph(string sentence, ChoiseProblem choise)
    {
        // Matches an opening parenthesis, a number from 1 to 999 without a leading zero, a closing
        // parenthesis and four underscores. With id 5, "(12)____" becomes "(5)____", while
        // "(0)____" is left unchanged.
        Regex regex = new Regex(@"[(][1-9][0-9]{0,2}[)]____");
        Debug.Log("之前： " + sentence);
        string resultstr = sentence;
        // Regex.Replace rewrites every match in the sentence, not only the first.
        resultstr = regex.Replace(sentence, "(" + choise.id.ToString() + ")____");
        Debug.Log("之后： " + resultstr);
        return resultstr;
    }
    public string ChangeNumInParagraph(string sentence , string newStr)
    {
        Regex regex = new Regex(@"[(][1-9][0-9]{0,2}[)]____");
        Debug.Log("之前： " + sentence);
        string resultstr = sentence;
        // Same pattern, but each match is replaced by newStr exactly as given.
        resultstr = regex.Replace(sentence, newStr);
        Debug.Log("之后： " + resultstr);
        return resultstr;
    }
    public virtual void SetSpokenAnswerText(string answer, AudioClip audioClip = null)
    {

    }
    /// <summary>
    /// 当点击选择题
    /// </summary>
    /// <param name="eventData"></param>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        
    }
    /// <summary>
    /// 当光标进入选择题
    /// </summary>
    /// <param name="eventData"></param>
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        // The current position is set first so that the catalogue rebuilt next reflects it; then
        // progress shows the done count against the total sub-question count.
        ExamNormalManager.Get.SetCurrentContant(index);
        CatalogueCtrl.Instance.InitNormalExamCatalogue(ExamNormalManager.Get.GetExamNormalData());
        ExamInfoCtrl.Instance.SetSchedule(ExamNormalManager.Get.doChoisePorblemCount, ExamNormalManager.Get.allChoiseProblemCount);
    }
}
