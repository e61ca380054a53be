/*
 * Drives one unit row in a book's unit list. Init stores the book name, unit name and word string
 * and resets the score display, and InitScore then shows a correct rate. Each button handler opens
 * the download controller, creates a fresh exam paper named after the book and unit, and asks the
 * controller to load either the unit exam or the emphasis exam built from the stored words.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BasicUnitItem : MonoBehaviour
{
    public UnitPanel unitPanel;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI typeText;
    public TextMeshProUGUI numText;
    public Image bgImage;
    //课程
    public Image planImage;
    public Image rateImage;
    public TextMeshProUGUI scoreText;
    public Image scoreImage;
    public TextMeshProUGUI rateText;
    private string bookName;
    private string unitName;
    private string wordStr;
    /// <summary>
    /// Puts the row in its unscored state with the rate area hidden; InitScore must come after Init
    /// to show a result.
    /// </summary>
    public void Init(string pBookName, string pUnitName, string pWords)
    {
        bookName = pBookName;
        unitName = pUnitName;
        wordStr = pWords;
        rateImage.transform.parent.gameObject.SetActive(false);
        planImage.fillAmount = 0f;
        rateText.text = "";
    }

    public void InitScore(float score)
    {
        rateImage.transform.parent.gameObject.SetActive(true);
        planImage.fillAmount = 100f;
        // score is a percentage, e.g. 75 fills the rate image to 0.75 and the label shows 75%.
        rateImage.fillAmount = score/100f;
        rateText.text = "正确率：" + score + "%";
    }

    public void onExamButtonClicked()
    {
        // The controller is looked up on each click by the path Canvas then DownLoadImage, so
        // those objects must exist under those names.
        Exam_DownLoadAssetsCtrl exam_downLoadAssetsCtrl = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
        exam_downLoadAssetsCtrl.InitSlider();
        exam_downLoadAssetsCtrl.gameObject.SetActive(true);

        // A new paper replaces the old one and the record is cleared before loading, so the loader
        // starts from this unit's name only.
        ExaminationManager.Get.examinationPaperData = new ExaminationPaperData();
        ExaminationManager.Get.examinationPaperData.tpName = bookName + " " + unitName + " 单元测试";
        ExaminationManager.Get.examinationRecordData = null;
        exam_downLoadAssetsCtrl.LoadBasicBookExam();
    }
    public void onEmphasisButtonClicked()
    {
        Exam_DownLoadAssetsCtrl exam_downLoadAssetsCtrl = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
        exam_downLoadAssetsCtrl.InitSlider();
        exam_downLoadAssetsCtrl.gameObject.SetActive(true);

        ExaminationManager.Get.examinationPaperData = new ExaminationPaperData();
        ExaminationManager.Get.examinationPaperData.tpName = bookName + " " + unitName + " 培优测试";
        ExaminationManager.Get.examinationRecordData = null;
        
        // Unlike the unit exam, the emphasis exam is given the word string stored by Init.
        exam_downLoadAssetsCtrl.LoadBasicBookEmphasis(wordStr);
    }
}
