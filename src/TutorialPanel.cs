/*
 * Shows a tutorial image once per student, keyed by the image's sprite name. Clicking pages
 * through fixed chains of images. Each page is marked as seen and saved, and ShowTutorialPanel
 * then hides the panel if the next page was seen before. The last page of a chain swaps back to
 * its first image, closes the panel and restores Time.timeScale to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPanel : MonoBehaviour
{
    private string imageName;
    private Image image;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
    public void ShowTutorialPanel()
    {
        image = GetComponent<Image>();
        // The sprite name is the key; a tutorialShown value of 0 means this student has not seen
        // it.
        imageName = image.sprite.name;
        if (Data.student.TutorialShown(imageName).tutorialShown == 0)
        {
            this.gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.SetActive(false);
        }

    }

    public void onButtonClicked()
    {
        switch (imageName)
        {
            // The chains are 02 to 03, 04 to 05 to 06, 09 to 10, and 11 to 12. Closing cases call
            // ChangeImage first, because its ShowTutorialPanel call could reactivate the panel.
            case "TutorialShowns02":
                ChangeImage("Games/App/TutorialShowns03");
                break;
            case "TutorialShowns03":
                ChangeImage("Games/App/TutorialShowns02");
                this.gameObject.SetActive(false);
                Time.timeScale = 1;
                break;
            case "TutorialShowns04":
                ChangeImage("Games/App/TutorialShowns05");
                break;
            case "TutorialShowns05":
                ChangeImage("Games/App/TutorialShowns06");
                break;
            case "TutorialShowns06":
                ChangeImage("Games/App/TutorialShowns04");
                this.gameObject.SetActive(false);
                Time.timeScale = 1;
                break;
            case "TutorialShowns09":
                ChangeImage("Games/App/TutorialShowns10");
                break;
            case "TutorialShowns10":
                ChangeImage("Games/App/TutorialShowns11");
                this.gameObject.SetActive(false);
                Time.timeScale = 1;
                break;
            case "TutorialShowns11":
                ChangeImage("Games/App/TutorialShowns12");
                break;
            case "TutorialShowns12":
                ChangeImage("Games/App/TutorialShowns09");
                this.gameObject.SetActive(false);
                Time.timeScale = 1;
                break;
            default:
                // Any other image is a single page: it is marked seen, saved and closed.
                Data.student.TutorialShown(imageName).tutorialShown = 1;
                Data.SaveStudentData();
                this.gameObject.SetActive(false);
                Time.timeScale = 1;
                break;
        }

    }

    private void ChangeImage(string str)
    {
        // The current page is recorded before the sprite changes, because imageName still holds
        // its name.
        Data.student.TutorialShown(imageName).tutorialShown = 1;
        Data.SaveStudentData();
        image.sprite = Resources.Load<Sprite>(str);
        ShowTutorialPanel();
    }
}
