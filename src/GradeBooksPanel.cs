/*
 * Loads the SCHOOL course data on start. A button number maps to a grade type (0 primary, 1 junior
 * high, 3 choiceness) before the books page opens.
 */
using UnityEngine;

public class GradeBooksPanel:MonoBehaviour
{
    private void Start()
    {
        Data.LoadCourse("SCHOOL");
    }

    public void onbuttonClicked(int num)
    {
        if (num == 0)
        {
            Data.gradeType = Constants.GradeType.Primary;
        }
        else if (num == 1)
        {
            Data.gradeType = Constants.GradeType.JuniorHigh;
        }
        else if (num == 3)
        {
            Data.gradeType = Constants.GradeType.Choiceness;
        }

        // Any other number keeps the previous grade type but still opens the page.
        PageManager.Get.ChangePage(Constants.AppPage.Books, false, false);
    }
}
