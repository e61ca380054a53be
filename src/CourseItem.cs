/*
 * Handles course-entry clicks: one switches course version and grade, then opens the unit page;
 * the other opens the reading page.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CourseItem : MonoBehaviour
{
    public GameObject onImage;
    public Button refreshButton;
    public Button bookButton;
    public string bookName;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void onCourseButtonClicked(string pCourseId)
    {
        Debug.Log(int.Parse(gameObject.name));
        Tools.ChangeVersion(pCourseId);
        Data.RefreshVersion();
        // The grade is this object's name parsed as an integer, so a non-numeric name makes
        // int.Parse throw before any page change.
        Tools.ChangeGrade(int.Parse(gameObject.name));
        Data.currentUnit = 0;
        PageManager.Get.ChangePage(Constants.AppPage.Unit, false, false);
    }
        public void OnWitReadButtonClick()
    {
        PageManager.Get.ChangePage(Constants.AppPage.WitRead, false, false);
    }
}
