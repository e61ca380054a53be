/*
 * Switches the app's full-screen panels. Each Constants.AppPage value maps to one panel
 * GameObject, shown or hidden either by SetActive or by a UI animation. ChangePage hides the
 * current page and shows the target, while OpenPage only shows the target; both record the page
 * being left as PreviousPage. onBackButtonClicked picks its destination from a fixed table keyed
 * on the current page, reading Director flags and Data.courseObj in a few cases. Each page case
 * also sets whether the shared back button is visible.
 */
using DG.Tweening;
using System;
using Universal.UIAnimation;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PageManager : MonoBehaviour
{
    /// <summary>
    /// Panel references are read by ChangePageInternal, one per page case; a null reference fails
    /// only when that page is switched.
    /// </summary>
    public GameObject loginPanel;
    public GameObject mainPanel;
    public GameObject backButton;
    public GameObject unitPanel;
    public GameObject courseBooksPanel;
    public GameObject booksPanel;
    public GameObject bookshlefPanel;
    public GameObject loadingPanel;
    public GameObject mePanel;
    public GameObject coursePanel;
    public GameObject witRead;
    public GameObject downloadImage;
    public GameObject loadBookPanel;
    public GameObject settingPanel;
    public GameObject HeadportraitPanel;
    public GameObject cyclopediaPanel;
    public APPLoadingPanel pPLoadingPanel;
    public GameObject taskPanel;
    public GameObject grammarPanel;
    public GameObject videoPanel;
    public GameObject updatePanel;
    public GameObject mistakesPanel;
    public GameObject examinationMistakesPanel;
    public GameObject examPanel;
    public GameObject examinationPanel;
    public GameObject basicUnitPanel;
    public GameObject privacyPanel;
    public GameObject exercisesPanel;
    public GameObject exercisesMistakesPanel;

    public GameObject loadingAniPanel;
    public GameObject ipaPanel;

    public GameObject clozePanel;

    public GameObject essayPanel;

    public SignUpPanelCtrl signUpPanel;
    public GameObject ipaVideoPanel;

    /// <summary>
    /// Page currently shown; ChangePage hides whichever panel this names, so it must match the
    /// panel that is actually visible, including at start.
    /// </summary>
    public Constants.AppPage _currentPage;
    /// <summary>
    /// Set by every OpenPage and ChangePage to the page being left; the back button falls back to
    /// it for pages without a fixed back target.
    /// </summary>
    Constants.AppPage previousPage;

    /// <summary>
    /// Cached by Get after the first successful lookup.
    /// </summary>
    private static PageManager instance = null;

    public Constants.AppPage CurrentPage
    {
        get
        {
            return _currentPage;
        }
        set
        {
            _currentPage = value;
        }
    }


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Looks up the scene's PageManager with FindObjectOfType on first access; while none exists it
    /// returns null and searches again on the next call.
    /// </summary>
    public static PageManager Get
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<PageManager>();
            }

            return instance;
        }
    }

    public Constants.AppPage PreviousPage
    {
        get
        {
            return previousPage;
        }

        set
        {
            previousPage = value;
        }
    }

    public void onClassButtonClicked()
    {
    }

    /// <summary>
    /// Defaults to the previous page, and the switch overrides this for pages with a fixed parent;
    /// e.g. from Course the back button always goes to CourseBook, whatever page came before.
    /// </summary>
    public void onBackButtonClicked()
    {
        Constants.AppPage page = PreviousPage;

        switch (_currentPage)
        {
            // Books, CourseBook, Examination, ExaminationMistakes, Exam and Me always return to
            // MainMenu.
            case Constants.AppPage.Books:

                page = Constants.AppPage.MainMenu;
                break;
            case Constants.AppPage.CourseBook:
                page = Constants.AppPage.MainMenu;
                break;
            case Constants.AppPage.Course:
                page = Constants.AppPage.CourseBook;
                break;
            case Constants.AppPage.Task:
                page = Constants.AppPage.MainMenu;
                // Leaving Task clears Director.isTask, so a later back from Cyclopedia resolves to
                // Unit rather than Task.
                if (Director.isTask)
                {
                    Director.isTask = false;
                }
                break;
            case Constants.AppPage.Cyclopedia:
                // Cyclopedia is reached from either Task or Unit, and isTask decides which one the
                // back button returns to.
                if (Director.isTask)
                {
                    page = Constants.AppPage.Task;
                }
                else
                {
                    page = Constants.AppPage.Unit;
                }
                break;
            case Constants.AppPage.ExaminationMistakes:
                page = Constants.AppPage.MainMenu;
                break;
            case Constants.AppPage.Examination:
                page = Constants.AppPage.MainMenu;
                break;
            case Constants.AppPage.Exam:
                page = Constants.AppPage.MainMenu;
                break;
            case Constants.AppPage.Me:
                page = Constants.AppPage.MainMenu;
                break;
            case Constants.AppPage.Exercises:
                // Leaving Exercises resets Director.isSubject before returning to MainMenu.
                Director.isSubject = false;
                page = Constants.AppPage.MainMenu;
                break;
            case Constants.AppPage.ExercisesMistakes:
                // Returns to the mistakes page Director recorded; isSubject is reset only when
                // that page is ExaminationMistakes.
                page = Director.lastMistakesPage;
                if (page == Constants.AppPage.ExaminationMistakes)
                    Director.isSubject = false;
                break;
            case Constants.AppPage.Unit:

                // Units of courses listed in Constants.UnitCourseList return to Course and all
                // others to Books; Data.courseObj must be set by the time the back button is
                // pressed here.
                if (Constants.UnitCourseList.Contains(Data.courseObj.chosenversion))
                    page = Constants.AppPage.Course;
                else
                    page = Constants.AppPage.Books;

                break;
            case Constants.AppPage.Cloze:
                page = Constants.AppPage.CourseBook;
                break;
            case Constants.AppPage.Essay:
                page = Constants.AppPage.CourseBook;
                break;

        }

        // Only a return to MainMenu animates the arriving page, and the page being left is
        // switched off without a tween in every case.
        if (page == Constants.AppPage.MainMenu)
            ChangePage(page, false, true);
        else
            ChangePage(page, false, false);

        // Also closes the book-loading panel if it is still open.
        if (loadBookPanel.activeSelf)
        {
            loadBookPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the target without hiding the current page, so both panels stay active; only the
    /// arriving page may be animated.
    /// </summary>
    public void OpenPage(Constants.AppPage appPage, bool isTween = false)
    {
        PreviousPage = _currentPage;
        ChangePageInternal(appPage, true, isTween);
        _currentPage = appPage;
    }

    /// <summary>
    /// Hides the current page, then shows the new one; isCurrentTween applies to the page being
    /// left and isPreviousTween to the arriving page. If appPage equals the current page, the same
    /// panel is switched off and then on again.
    /// </summary>
    public void ChangePage(Constants.AppPage appPage, bool isCurrentTween = false, bool isPreviousTween = false)
    {
        PreviousPage = _currentPage;

        // Hiding first means the back-button visibility ends up set by the arriving page's case,
        // not the leaving page's.
        ChangePageInternal(_currentPage, false, isCurrentTween);
        ChangePageInternal(appPage, true, isPreviousTween);

        _currentPage = appPage;
    }

    /// <summary>
    /// Every case follows one pattern: with isTween the panel plays an appear animation (from
    /// Center for all but MainMenu) or a hide animation (toward Left for all but MainMenu),
    /// otherwise it is set active or inactive directly. The back button is then set to that page's
    /// fixed visibility whether the page is being shown or hidden. A page value with no case
    /// changes nothing.
    /// </summary>
    public void ChangePageInternal(Constants.AppPage appPage, bool isActive, bool isTween = false)
    {

        switch (appPage)
        {
            // Login and Loading use the common directions and keep the back button hidden.
            case Constants.AppPage.Login:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(loginPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(loginPanel, UIAnimationDirEnum.Left);
                }
                else
                    loginPanel.SetActive(isActive);

                backButton.SetActive(false);
                break;
            case Constants.AppPage.Loading:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(loadingPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(loadingPanel, UIAnimationDirEnum.Left);
                }
                else
                    loadingPanel.SetActive(isActive);

                backButton.SetActive(false);
                break;
            case Constants.AppPage.MainMenu:
                if (isTween)
                {
                    if (isActive)
                    {
                        // MainMenu appears from the Right when Director.IsLogin is set and from
                        // Center otherwise, and it hides toward the Right, unlike every other
                        // page.
                        if (Director.IsLogin)
                            OnAppearButtonClick(mainPanel, UIAnimationDirEnum.Right);
                        else
                            OnAppearButtonClick(mainPanel, UIAnimationDirEnum.Center);
                    }
                    else
                        OnHideButtonClick(mainPanel, UIAnimationDirEnum.Right);
                }
                else
                    mainPanel.SetActive(isActive);

                backButton.SetActive(false);
                break;
            case Constants.AppPage.Unit:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(unitPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(unitPanel, UIAnimationDirEnum.Left);
                }
                else
                    unitPanel.SetActive(isActive);

                backButton.SetActive(false);
                break;
            case Constants.AppPage.Books:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(booksPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(booksPanel, UIAnimationDirEnum.Left);
                }
                else
                    booksPanel.SetActive(isActive);

                // The back button is shown for Books, CourseBook, Me, Course, Task, SETTING,
                // Mistakes, Examination, Exam, BasicUnit, Privacy, IPA, Cloze and Essay, and
                // hidden for all other pages.
                backButton.SetActive(true);
                break;

            case Constants.AppPage.CourseBook:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(courseBooksPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(courseBooksPanel, UIAnimationDirEnum.Left);
                }
                else
                    courseBooksPanel.SetActive(isActive);

                backButton.SetActive(true);
                break;

            case Constants.AppPage.Me:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(mePanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(mePanel, UIAnimationDirEnum.Left);
                }
                else
                    mePanel.SetActive(isActive);

                backButton.SetActive(true);
                break;
            case Constants.AppPage.Course:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(coursePanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(coursePanel, UIAnimationDirEnum.Left);
                }
                else
                    coursePanel.SetActive(isActive);

                backButton.SetActive(true);
                break;
            case Constants.AppPage.WitRead:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(witRead, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(witRead, UIAnimationDirEnum.Left);
                }
                else
                    witRead.SetActive(isActive);

                backButton.SetActive(false);
                break;
            case Constants.AppPage.Task:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(taskPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(taskPanel, UIAnimationDirEnum.Left);
                }
                else
                    taskPanel.SetActive(isActive);

                backButton.SetActive(true);
                break;
            case Constants.AppPage.Cyclopedia:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(cyclopediaPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(cyclopediaPanel, UIAnimationDirEnum.Left);
                }
                else
                    cyclopediaPanel.SetActive(isActive);

                // Cyclopedia hides the back button, although onBackButtonClicked still has a
                // target for it through Director.isTask.
                backButton.SetActive(false);
                break;
            case Constants.AppPage.SETTING:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(settingPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(settingPanel, UIAnimationDirEnum.Left);
                }
                else
                    settingPanel.SetActive(isActive);

                backButton.SetActive(true);
                break;
            case Constants.AppPage.Update:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(updatePanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(updatePanel, UIAnimationDirEnum.Left);
                }
                else
                    updatePanel.SetActive(isActive);

                // The Update page keeps the back button hidden, like Login and Loading.
                backButton.SetActive(false);
                break;
            case Constants.AppPage.Mistakes:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(mistakesPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(mistakesPanel, UIAnimationDirEnum.Left);
                }
                else
                    mistakesPanel.SetActive(isActive);

                backButton.SetActive(true);
                break;
            case Constants.AppPage.Examination:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(examinationPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(examinationPanel, UIAnimationDirEnum.Left);
                }
                else
                    examinationPanel.SetActive(isActive);

                backButton.SetActive(true);
                break;
            case Constants.AppPage.Exam:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(examPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(examPanel, UIAnimationDirEnum.Left);
                }
                else
                    examPanel.SetActive(isActive);

                backButton.SetActive(true);
                break;
            case Constants.AppPage.ExaminationMistakes:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(examinationMistakesPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(examinationMistakesPanel, UIAnimationDirEnum.Left);
                }
                else
                    examinationMistakesPanel.SetActive(isActive);

                // ExaminationMistakes, Exercises and ExercisesMistakes hide the back button, while
                // onBackButtonClicked defines where each of them returns.
                backButton.SetActive(false);
                break;
            case Constants.AppPage.BasicUnit:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(basicUnitPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(basicUnitPanel, UIAnimationDirEnum.Left);
                }
                else
                    basicUnitPanel.SetActive(isActive);

                backButton.SetActive(true);
                break;
            case Constants.AppPage.Privacy:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(privacyPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(privacyPanel, UIAnimationDirEnum.Left);
                }
                else
                    privacyPanel.SetActive(isActive);

                backButton.SetActive(true);
                break;
            case Constants.AppPage.Exercises:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(exercisesPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(exercisesPanel, UIAnimationDirEnum.Left);
                }
                else
                    exercisesPanel.SetActive(isActive);

                backButton.SetActive(false);
                break;
            case Constants.AppPage.ExercisesMistakes:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(exercisesMistakesPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(exercisesMistakesPanel, UIAnimationDirEnum.Left);
                }
                else
                    exercisesMistakesPanel.SetActive(isActive);

                backButton.SetActive(false);
                break;
            case Constants.AppPage.IPA:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(ipaPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(ipaPanel, UIAnimationDirEnum.Left);
                }
                else
                    ipaPanel.SetActive(isActive);

                backButton.SetActive(true);
                break;
            case Constants.AppPage.Cloze:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(clozePanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(clozePanel, UIAnimationDirEnum.Left);
                }
                else
                    clozePanel.SetActive(isActive);

                backButton.SetActive(true);
                break;
            case Constants.AppPage.Essay:
                if (isTween)
                {
                    if (isActive)
                        OnAppearButtonClick(essayPanel, UIAnimationDirEnum.Center);
                    else
                        OnHideButtonClick(essayPanel, UIAnimationDirEnum.Left);
                }
                else
                    essayPanel.SetActive(isActive);

                backButton.SetActive(true);
                break;
            case Constants.AppPage.Bookshelf:
                {
                    if (isTween)
                    {
                        if (isActive)
                            OnAppearButtonClick(bookshlefPanel, UIAnimationDirEnum.Center);
                        else
                            OnHideButtonClick(bookshlefPanel, UIAnimationDirEnum.Left);
                    }
                    else
                        bookshlefPanel.SetActive(isActive);

                    backButton.SetActive(false);
                    break;
                }
        }


    }

    /// <summary>
    /// Plays the hide animation toward derType and registers start and complete callbacks that only
    /// log; this method does not call SetActive itself.
    /// </summary>
    public void OnHideButtonClick(GameObject tagertPanel, UIAnimationDirEnum derType)
    {
        tagertPanel.transform.PlayUIAnimation(UIAnimationEnum.Hide, derType);
        tagertPanel.transform.OnUIStart(() =>
        {
            Debug.Log("ToStart");
        });
        tagertPanel.transform.OnUIComplete(() =>
        {
            Debug.Log("OnComplete");
        });
    }

    /// <summary>
    /// Plays the appear animation from derType with a 0.1 s delay and a black mask whose alpha runs
    /// from 0 to 0.5; the update callback is empty, so nothing happens per frame.
    /// </summary>
    public void OnAppearButtonClick(GameObject tagertPanel, UIAnimationDirEnum derType)
    {
        tagertPanel.transform.PlayUIAnimation(UIAnimationEnum.Appear, derType)
        .OnUIUpdate(o =>
        {
        }
        )
       .SetUIDelay(0.1f)
       .SetMaskColor(new Color(0, 0, 0))
       .SetMaskAlphaIntervalValue(0.0f, 0.5f);
        // An in-out sine ease is set on the panel's transform after the appear chain is
        // configured.
        tagertPanel.transform.SetUIEase(Ease.InOutSine);
    }
}
