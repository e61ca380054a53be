/*
 * Each catalogue entry shows one sub-question's id and its status icons for one position: topic,
 * problem and sub-question. Each of the three Init overloads stores that position and hides all
 * five icons. For non-null data it then rewires the button to forward the stored position to a
 * controller, writes the id into every listed text, and switches icons on from the data and the
 * manager flags. Every overload clears CatalogueCtrl.Instance.isExamOver for an unanswered item,
 * so CatalogueCtrl sets that flag true before it builds entries. The first overload also counts
 * done items on ExamNormalManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CatalogueChoiseProblemCtrl : MonoBehaviour
{
    /// <summary>
    /// Every text in this list receives the same id string; an empty list shows no id anywhere.
    /// </summary>
    public List<TextMeshProUGUI> texts = new List<TextMeshProUGUI>();
    
    


    /// <summary>
    /// The click handlers read these fields when the click happens, not the Init parameters, so
    /// they always use the position from the latest Init.
    /// </summary>
    public int TopicIndex;
    public int ProblemIndex;
    public int ChoiseProblemIndex;



    /// <summary>
    /// Every Init hides all five icons first, so only the icons switched on by the current call
    /// stay visible when the object is reused.
    /// </summary>
    public GameObject doImageObj;
    public GameObject nowImageObj;
    public GameObject wrongImageObj;
    public GameObject correctImageObj;
    public GameObject nodoImageObj;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// With null data the indices are stored and all icons hidden, but the button keeps its
    /// previous listener and the texts keep their previous id.
    /// </summary>
    public void Init(ChoiseProblem choiseProblem, int topicIndex, int problemIndex, int choiseProblemIndex)
    {       
        TopicIndex = topicIndex;
        ProblemIndex = problemIndex;
        ChoiseProblemIndex = choiseProblemIndex;

        doImageObj.SetActive(false);
        nowImageObj.SetActive(false);
        wrongImageObj.SetActive(false);
        correctImageObj.SetActive(false);
        nodoImageObj.SetActive(false);
     

        if (choiseProblem!=null)
        {
            
            // Clearing before adding stops handlers from stacking; without it one click would fire
            // once for every earlier Init on this object.
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(() =>
            {

                // A click only navigates in exercise mode or answer review; in any other mode it
                // does nothing.
                if (ExamManagerBase.Instance.isExerciseModel || ExamManagerBase.Instance.isLookAnswer)
                {
                    ExamNormalCtrl.Instance.OnCatalogueChoiseProblemButtonClicked(TopicIndex, ProblemIndex, ChoiseProblemIndex);
                }
               
            });
            foreach (TextMeshProUGUI pText in texts)
            {
                pText.text = choiseProblem.id.ToString();
            }
            // The current-position marker needs all three indices to match ExamNormalManager's
            // current position, and it stays hidden even then when isBigProblem is set.
            if(topicIndex == ExamNormalManager.Get.GetTopicIndex() && problemIndex == ExamNormalManager.Get.GetProblemIndex() && choiseProblemIndex == ExamNormalManager.Get.GetChoiseProblemIndex())
            {
                if(!ExamManagerBase.Instance.isBigProblem)
                {
                    nowImageObj.SetActive(true);
                }
                
            }
            else
            {
                nowImageObj.SetActive(false);
            }
            if(choiseProblem.isDo)
            {
                doImageObj.SetActive(true);
                nodoImageObj.SetActive(false);
                // CatalogueCtrl zeroes this counter before it re-initialises topics, so afterwards
                // it equals the number of done entries that went through this overload.
                ExamNormalManager.Get.doChoisePorblemCount++;
            }
            else
            {
                // Any unanswered entry clears the shared flag, so after a rebuild it stays true
                // only if every entry initialised by these overloads was done.
                CatalogueCtrl.Instance.isExamOver = false;
                doImageObj.SetActive(false);
                // The not-done icon is shown only during answer review.
                if(ExamManagerBase.Instance.isLookAnswer)
                {
                    nodoImageObj.SetActive(true);
                }
                else
                {
                    nodoImageObj.SetActive(false);
                }
                
            }
            // The correct and wrong icons appear only in answer review.
            if(ExamManagerBase.Instance.isLookAnswer)
            {
                if(choiseProblem.isRight)
                {
                    wrongImageObj.SetActive(false);
                    correctImageObj.SetActive(true);
                }
                else
                {
                    wrongImageObj.SetActive(true);
                    correctImageObj.SetActive(false);
                    //口语
                    if (ExamNormalManager.Get.GetExamNormalData().paper_id.Split('-')[ExamNormalManager.Get.GetExamNormalData().paper_id.Split('-').Length - 1].ToLower() == "spoken")
                    {
                        // A null or empty score list, or a first score of zero or below, leaves
                        // the wrong icon showing.
                        if(choiseProblem.user_score!=null&& choiseProblem.user_score.Count>0)
                        {
                            if(choiseProblem.user_score[0]>0)
                            {
                                wrongImageObj.SetActive(false);
                                correctImageObj.SetActive(true);
                            }
                           

                        }
                       
                    }
                }
            }

           
        }
    }
    /// <summary>
    /// This overload follows the same steps for ExaminationChoiseProblemDate with four differences:
    /// the click always forwards to ExaminationCtrl with a trailing 0, the position comes from
    /// ExaminationManager, isBigProblem is not checked, and nothing is counted.
    /// </summary>
    public void Init(ExaminationChoiseProblemDate choiseProblem, int topicIndex, int problemIndex, int choiseProblemIndex)
    {
        TopicIndex = topicIndex;
        ProblemIndex = problemIndex;
        ChoiseProblemIndex = choiseProblemIndex;

        doImageObj.SetActive(false);
        nowImageObj.SetActive(false);
        wrongImageObj.SetActive(false);
        correctImageObj.SetActive(false);
        nodoImageObj.SetActive(false);


        if (choiseProblem != null)
        {

            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(() =>
            {
                ExaminationCtrl.Instance.OnCatalogueChoiseProblemButtonClicked(TopicIndex,ProblemIndex, ChoiseProblemIndex, 0);
            });
            foreach (TextMeshProUGUI pText in texts)
            {
                pText.text = choiseProblem.id.ToString();
            }
            if (topicIndex == ExaminationManager.Get.GetTopicIndex() && problemIndex == ExaminationManager.Get.GetProblemIndex() && choiseProblemIndex == ExaminationManager.Get.GetChoiseProblemIndex())
            {
                nowImageObj.SetActive(true);

            }
            else
            {
                nowImageObj.SetActive(false);
            }
            if (choiseProblem.isDo)
            {
                doImageObj.SetActive(true);
                nodoImageObj.SetActive(false);
            }
            else
            {
                CatalogueCtrl.Instance.isExamOver = false;
                doImageObj.SetActive(false);
                // The not-done icon reads ExaminationManagerBase's flag whatever the Director mode
                // is, while the correct and wrong icons below use a flag chosen by mode.
                if (ExaminationManagerBase.Instance.isLookAnswer)
                {
                    nodoImageObj.SetActive(true);
                }
                else
                {
                    nodoImageObj.SetActive(false);
                }
            }
            // The checks run in order, so inExam takes precedence and reads ExamManagerBase. Each
            // other listed mode reads ExaminationManagerBase, and when no listed flag is set the
            // value stays false, which hides the correct and wrong icons.
            bool isLookAnswer = false;
            if(Director.inExam)
            {
                isLookAnswer = ExamManagerBase.Instance.isLookAnswer;
            }
            else if(Director.inExamination)
            {
                isLookAnswer = ExaminationManagerBase.Instance.isLookAnswer;
            }
            else if (Director.inExaminationMistakes)
            {
                isLookAnswer = ExaminationManagerBase.Instance.isLookAnswer;
            }
            else if (Director.inCourse)
            {
                isLookAnswer = ExaminationManagerBase.Instance.isLookAnswer;
            }
            else if (Director.inBasicBook)
            {
                isLookAnswer = ExaminationManagerBase.Instance.isLookAnswer;
            }
            else if (Director.inColozForm)
            {
                isLookAnswer = ExaminationManagerBase.Instance.isLookAnswer;
            }
            else if (Director.inColoz)
            {
                isLookAnswer = ExaminationManagerBase.Instance.isLookAnswer;
            }

            if (isLookAnswer)
            {
                
                // Unlike the first overload, there is no spoken-paper score override here.
                if (choiseProblem.isRight)
                {
                    wrongImageObj.SetActive(false);
                    correctImageObj.SetActive(true);
                }
                else
                {
                    wrongImageObj.SetActive(true);
                    correctImageObj.SetActive(false);
                }
            }


        }
    }
    /// <summary>
    /// This overload is the same as the ExaminationChoiseProblemDate version for
    /// ExaminationQuestionDate data: the same click target, position source, flag selection and
    /// icon rules.
    /// </summary>
    public void Init(ExaminationQuestionDate choiseProblem, int topicIndex, int problemIndex, int choiseProblemIndex)
    {
        TopicIndex = topicIndex;
        ProblemIndex = problemIndex;
        ChoiseProblemIndex = choiseProblemIndex;

        doImageObj.SetActive(false);
        nowImageObj.SetActive(false);
        wrongImageObj.SetActive(false);
        correctImageObj.SetActive(false);
        nodoImageObj.SetActive(false);


        if (choiseProblem != null)
        {

            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(() =>
            {
                ExaminationCtrl.Instance.OnCatalogueChoiseProblemButtonClicked(TopicIndex, ProblemIndex, ChoiseProblemIndex, 0);
            });
            foreach (TextMeshProUGUI pText in texts)
            {
                pText.text = choiseProblem.id.ToString();
            }
            if (topicIndex == ExaminationManager.Get.GetTopicIndex() && problemIndex == ExaminationManager.Get.GetProblemIndex() && choiseProblemIndex == ExaminationManager.Get.GetChoiseProblemIndex())
            {
                nowImageObj.SetActive(true);

            }
            else
            {
                nowImageObj.SetActive(false);
            }
            if (choiseProblem.isDo)
            {
                doImageObj.SetActive(true);
                nodoImageObj.SetActive(false);
            }
            else
            {
                CatalogueCtrl.Instance.isExamOver = false;
                doImageObj.SetActive(false);
                if (ExaminationManagerBase.Instance.isLookAnswer)
                {
                    nodoImageObj.SetActive(true);
                }
                else
                {
                    nodoImageObj.SetActive(false);
                }
            }
            bool isLookAnswer = false;
            if (Director.inExam)
            {
                isLookAnswer = ExamManagerBase.Instance.isLookAnswer;
            }
            else if (Director.inExamination)
            {
                isLookAnswer = ExaminationManagerBase.Instance.isLookAnswer;
            }
            else if (Director.inExaminationMistakes)
            {
                isLookAnswer = ExaminationManagerBase.Instance.isLookAnswer;
            }
            else if (Director.inCourse)
            {
                isLookAnswer = ExaminationManagerBase.Instance.isLookAnswer;
            }
            else if (Director.inBasicBook)
            {
                isLookAnswer = ExaminationManagerBase.Instance.isLookAnswer;
            }
            else if (Director.inColozForm)
            {
                isLookAnswer = ExaminationManagerBase.Instance.isLookAnswer;
            }
            else if (Director.inColoz)
            {
                isLookAnswer = ExaminationManagerBase.Instance.isLookAnswer;
            }

            if (isLookAnswer)
            {

                if (choiseProblem.isRight)
                {
                    wrongImageObj.SetActive(false);
                    correctImageObj.SetActive(true);
                }
                else
                {
                    wrongImageObj.SetActive(true);
                    correctImageObj.SetActive(false);
                }
            }


        }
    }
}
