/*
 * Holds the main panel's two buttons: one loads the ExamMain scene, the other clears both Data
 * examination flags and opens the Examination page.
 */
using UnityEngine;

using DG.Tweening;

using UnityEngine.SceneManagement;

/// <summary>
/// 主界面控制
/// </summary>
public class ExamPanel : MonoBehaviour
{
    public void onExamButtonClicked()
    {
        SceneManager.LoadScene("ExamMain");
    }

    public void onExaminationButtonClicked()
    {
        Data.isExaminationPulic = false;
        Data.isExaminationScore = false;
        PageManager.Get.ChangePage(Constants.AppPage.Examination, false);
    }
}
