/*
 * Runs the exam catalogue panel and publishes itself through a static Instance so entries can
 * reach isExamOver. Awake shows the score header only during answer review in exam mode, filling
 * it from ExamNormalManager's tested paper data. Both InitNormalExamCatalogue overloads first set
 * isExamOver true and zero the done counter. On the first call they clone one topic object per
 * topic from the hidden prefab; on later calls they re-initialise the stored topic controllers by
 * index.
 */
using System.Collections.Generic;
using UnityEngine;

public class CatalogueCtrl : MonoBehaviour
{
    private static CatalogueCtrl instance = null;

    public static CatalogueCtrl Instance
    {
        get { return instance; }
        set { instance = value; }
    }

    public GameObject scoreObj;
    public UnityEngine.UI.Text scoreText;
    public UnityEngine.UI.Text timeText;
    public UnityEngine.UI.Text timeDateText;
    public GameObject maskObj;

    /// <summary>
    /// Instance stays null until this Awake runs, and if several copies awake, the last one
    /// assigned wins.
    /// </summary>
    private void Awake()
    {
        instance = this;
        // If none of the listed Director flags is set, scoreObj keeps whatever active state it has
        // in the scene.
        if (Director.inExam)
        {
            if (ExamManagerBase.Instance.isLookAnswer)
            {
                scoreObj.SetActive(true);
                scoreText.text = "总分: " + ExamNormalManager.Get.GetTestedPaperData().test_score.ToString();
                // Both unit characters are stripped before the suffix is appended, so "90分钟" and
                // "90" both display as "90分钟".
                timeText.text = "时间: " + ExamNormalManager.Get.GetTestedPaperData().exam_time.Replace("分", "").Replace("钟", "") + "分钟";
                timeDateText.text = ExamNormalManager.Get.GetTestedPaperData().test_date;

            }
            else
            {
                scoreObj.SetActive(false);
            }
        }
        else if (Director.inExamination)
        {
            scoreObj.SetActive(false);
        }
        else if (Director.inExaminationMistakes)
        {
            scoreObj.SetActive(false);
        }
        else if (Director.inCourse)
        {
            scoreObj.SetActive(false);
        }
        else if (Director.inBasicBook)
        {
            scoreObj.SetActive(false);
        }
        else if (Director.inColozForm)
        {
            scoreObj.SetActive(false);
        }
        else if (Director.inColoz)
        {
            scoreObj.SetActive(false);
        }
    }
    private void OnEnable()
    {
        // Moving the parent to the last sibling draws the panel above its siblings. The layout
        // coroutine needs a child named "GameObject" that has a RectTransform.
        transform.parent.SetAsLastSibling();
        StartCoroutine(Tools.UpdateLayout(transform.Find("GameObject").GetComponent<RectTransform>()));
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public GameObject topicPrefab;
    public bool isExamOver=false;
    /// <summary>
    /// The controllers persist between calls, so repeated initialisation reuses objects instead of
    /// cloning new ones.
    /// </summary>
    List<CatalogueTopicCtrl> topicCtrls=new List<CatalogueTopicCtrl>();
    public void InitNormalExamCatalogue(ExamConstanData examConstanData)
    {
        // This is set true before entries are built, because any unanswered entry clears it during
        // its own Init.
        isExamOver = true;
        if (examConstanData != null)
        {
            if (examConstanData.topics.Count > 0)
            {
                // The prefab serves only as a hidden template, and each clone is activated after
                // it is initialised.
                topicPrefab.SetActive(false);
                ExamNormalManager.Get.doChoisePorblemCount = 0;
                if (topicCtrls.Count == 0)
                {
                    // The total is reset only on the first build; later calls update existing
                    // controllers and leave it as it was.
                    ExamNormalManager.Get.allChoiseProblemCount = 0;
                    for (int i = 0; i < examConstanData.topics.Count; i++)//i个大题
                    {
                        GameObject gObj = GameObject.Instantiate(topicPrefab, topicPrefab.transform.parent);
                        gObj.GetComponent<CatalogueTopicCtrl>().InitNormaExamCatalogue(examConstanData.topics[i], i);
                        gObj.SetActive(true);
                        topicCtrls.Add(gObj.GetComponent<CatalogueTopicCtrl>());
                    }
                }
                else
                {
                    // The controllers are indexed by topic position, so later data must have no
                    // more topics than the first build or the index goes out of range.
                    for (int i = 0; i < examConstanData.topics.Count; i++)//i个大题
                    {
                        topicCtrls[i].InitNormaExamCatalogue(examConstanData.topics[i], i);
                    }
                }
            }
        }    
    }
    /// <summary>
    /// This overload runs the same build-or-reuse flow over ExaminationData's tp list.
    /// </summary>
    public void InitNormalExamCatalogue(ExaminationData examConstanData)
    {
        isExamOver = true;
        if (examConstanData != null)
        {
            if (examConstanData.tp.Count > 0)
            {
                topicPrefab.SetActive(false);
                ExamNormalManager.Get.doChoisePorblemCount = 0;
                if (topicCtrls.Count == 0)
                {

                    ExamNormalManager.Get.allChoiseProblemCount = 0;
                    for (int i = 0; i < examConstanData.tp.Count; i++)//i个大题
                    {
                        GameObject gObj = GameObject.Instantiate(topicPrefab, topicPrefab.transform.parent);
                        gObj.GetComponent<CatalogueTopicCtrl>().InitNormaExamCatalogue(examConstanData.tp[i], i);
                        gObj.SetActive(true);
                        topicCtrls.Add(gObj.GetComponent<CatalogueTopicCtrl>());
                    }
                }
                else
                {
                    for (int i = 0; i < examConstanData.tp.Count; i++)//i个大题
                    {
                        topicCtrls[i].InitNormaExamCatalogue(examConstanData.tp[i], i);
                    }
                }
            }
        }
    }
}
