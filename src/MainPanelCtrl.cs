/*
 * Controls the main menu panel. On enable it shows either a start pane that grows from zero (when
 * no login flag is set) or the main pane directly, sets the user portrait and builds classList,
 * two flags for whether two course cards are open, turning on the matching classObjList objects
 * when a course is locked. The start button snaps the transforms to hidden and plays a staged
 * reveal, which can end with a one-time mistakes-book notice. Navigation handlers share the
 * isClicked latch, so only the first accepted tap after enable navigates; gated handlers show a
 * "course not activated or expired" dialog instead and leave the latch open.
 */
using static Constants;
using DG.Tweening;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;

public class MainPanelCtrl : MonoBehaviour
{
    public RawImage headImage;
    public RectTransform startPane;
    public GameObject mainPane;
    public GameObject headPane;
    /// <summary>
    /// Indexing rule used by InitDotween: element 0 needs an Image (fill), elements 1 and 2 need a
    /// TextMeshPro (fade), and all others are scaled.
    /// </summary>
    public Transform[] transforms;
    public GameObject cover;
    protected Sequence seq;
    public GameObject[] classObjList;
    /// <summary>
    /// Index 0 gates exams and comes from CardList[5]; index 1 gates books and encyclopedia and
    /// comes from CardList[1].
    /// </summary>
    List<bool> classList;
    /// <summary>
    /// Reset only in OnEnable, so after a successful navigation every button stays blocked until
    /// the panel is enabled again.
    /// </summary>
    bool isClicked;
    /// <summary>
    /// Loads the SCHOOL course data and hides transforms 4 and 13 for the panel's lifetime;
    /// Dotween's scale tween on 13 then has no visible effect.
    /// </summary>
    void Start()
    {
        Data.LoadCourse("SCHOOL");
        transforms[4].gameObject.SetActive(false);
        transforms[13].gameObject.SetActive(false);
    }
    private void OnEnable()
    {
        headPane.SetActive(false);
        Data.isCyclopedia = false;
        cover.SetActive(false);
        isClicked = false;
        if (!Director.IsLogin)
        {
            AppMain.Get.mainGroup.SetActive(true);
            // The zero-duration scale to 0 makes the later 0.8 s tween grow the pane from nothing
            // after a 0.5 s delay.
            startPane.DOScale(new Vector3(0, 0, 1), 0);
            startPane.gameObject.SetActive(true);
            mainPane.SetActive(false);

            seq = DOTween.Sequence();
            seq.AppendInterval(.5f);
            seq.Append(startPane.DOScale(new Vector3(1, 1, 1), .8f));
            CircleMamager.Get.ChangeCircle(CircleType.START);
        }
        else
        {
            CircleMamager.Get.ChangeCircle(CircleType.MAIN);
            mainPane.SetActive(true);
            startPane.gameObject.SetActive(false);
        }
        headImage.texture = WebTools.UserPortrait;

        classList = new List<bool>();
        // Without a cardObj, access is read per course from CardDic; with one, both courses count
        // as open.
        if (Data.cardObj == null)
        {
            for (int i = 0; i < 2; i++)
            {
                bool isOpen = false;
                switch (i)
                {
                    case 0:
                        isOpen = Data.CardDic[Constants.CardList[5]];
                        break;
                    case 1:
                        isOpen = Data.CardDic[Constants.CardList[1]];
                        break;
                }
                classList.Add(isOpen);
                classObjList[i].gameObject.SetActive(!classList[i]);
            }
        }
        else
        {
            for (int i = 0; i < 2; i++)
            {
                classList.Add(true);
                classObjList[i].gameObject.SetActive(!classList[i]);
            }
        }
        // The third object follows Data.IsSubject, the same flag that gates OnExercisesClicked.
        classObjList[2].gameObject.SetActive(!Data.IsSubject);
    }

    /// <summary>
    /// Timeline: 0.2 s delay, a 0.3 s fill, two 0.5 s fades, three 0.3 s scales (5, 6 and 7 joined
    /// into one), then six 0.5 s pops of 1.1 then 1, for 5.4 s in total. cover is active throughout
    /// to block taps.
    /// </summary>
    private void Dotween()
    {
        cover.SetActive(true);
        seq = DOTween.Sequence();
        seq.AppendInterval(.2f);
        seq.Append(transforms[0].GetComponent<Image>().DOFillAmount(1, .3f));
        seq.Append(transforms[1].GetComponent<TMPro.TextMeshProUGUI>().DOFade(1, .5f));
        seq.Append(transforms[2].GetComponent<TMPro.TextMeshProUGUI>().DOFade(1, .5f));
        seq.Append(transforms[3].DOScale(1, .3f));
        seq.Append(transforms[13].DOScale(1, .3f));
        seq.Append(transforms[5].DOScale(1, .3f));
        seq.Join(transforms[6].DOScale(1, .3f));
        seq.Join(transforms[7].DOScale(1, .3f));
        seq.Append(transforms[8].DOScale(1.1f, .3f));
        seq.Append(transforms[8].DOScale(1f, .2f));
        seq.Append(transforms[9].DOScale(1.1f, .3f));
        seq.Append(transforms[9].DOScale(1f, .2f));
        seq.Append(transforms[14].DOScale(1.1f, .3f));
        seq.Append(transforms[14].DOScale(1.0f, .2f));
        seq.Append(transforms[10].DOScale(1.1f, .3f));
        seq.Append(transforms[10].DOScale(1f, .2f));
        seq.Append(transforms[11].DOScale(1.1f, .3f));
        seq.Append(transforms[11].DOScale(1f, .2f));
        seq.Append(transforms[12].DOScale(1.1f, .3f));
        seq.Append(transforms[12].DOScale(1f, .2f));
        
        seq.Play().OnComplete(() =>
        {
            cover.SetActive(false);

            // isTextBook is set before the check, so the mistakes notice shows at most once per
            // time the flag is cleared, and only when textBook equals 1.
            if (!Data.studyRecordData.isTextBook)
            {
                Data.studyRecordData.isTextBook = true;

                if (Data.studyRecordData.textBook == 1)
                {
                    CoreEngine.Get.ConfirmDialog("您的错题本存在错题，请前往错题本订正。", () =>
                    {
                        CoreEngine.Get.confirmDialog.SetActive(false);
                    },()=> { });
                }
            }
        });
    }
    /// <summary>
    /// Zero-duration tweens snap the transforms to the start state Dotween animates from, following
    /// the index rule on the transforms field.
    /// </summary>
    private void InitDotween()
    {
        for (int i = 0; i < transforms.Length; i++)
        {
            if (i == 0)
            {
                transforms[i].GetComponent<Image>().DOFillAmount(0, 0);
            }
            else if (i <= 2)
            {
                transforms[i].GetComponent<TMPro.TextMeshProUGUI>().DOFade(0, 0);
            }
            else
            {
                transforms[i].DOScale(0, 0);
            }
        }
    }
    void Update()
    {
        
    }

    /// <summary>
    /// The order matters: hide the start pane, snap everything to hidden, then activate the main
    /// pane and animate, so nothing flashes at full size.
    /// </summary>
    public void onStartButtonCliked()
    {
        startPane.gameObject.SetActive(false);
        InitDotween();
        mainPane.SetActive(true);
        Dotween();
        CircleMamager.Get.ChangeCircle(CircleType.MAIN);
    }

    public void onTaskButtonClicked()
    {
        if (isClicked) return;
        isClicked = true;
        PageManager.Get.ChangePage(AppPage.Task, false, false);
    }
    /// <summary>
    /// A locked course shows the dialog and leaves isClicked false, so other buttons still respond.
    /// An open one clears both examination flags before changing page.
    /// </summary>
    public void OnExamButtonClicked()
    {
        if (isClicked) return;
        if (classList[0])
        {
            isClicked = true;
            Data.isExaminationPulic = false;
            Data.isExaminationScore = false;
            PageManager.Get.ChangePage(AppPage.Examination, true, false);
        }
        else
        {
            CoreEngine.Get.ConfirmDialog("此课程未开通，或课程卡已过期", () =>
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
            },() => { });
        }
    }

    public void OnCourseButtonClicked()
    {
        if (isClicked) return;
        isClicked = true;
        PageManager.Get.ChangePage(AppPage.CourseBook, true, false);
    }


    public void OnBooksButtonClicked()
    {
        if (isClicked) return;
        if (classList[1])
        {
            isClicked = true;
            Data.gradeType = GradeType.Primary;
            PageManager.Get.ChangePage(AppPage.Books, true, false);
        }
        else
        {
            CoreEngine.Get.ConfirmDialog("此课程未开通，或课程卡已过期", () =>
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, () => { });
        }
    }

    /// <summary>
    /// Marks PK mode and loads the PKLogin scene instead of changing page.
    /// </summary>
    public void onPkButtonClicked()
    {
        if (isClicked) return;
        isClicked = true;
        Director.isPK = true;
        SceneManager.LoadScene("PKLogin");
    }

    public void OnEncyclopeButtonClicked()
    {
        if (isClicked) return;
        if (classList[1])
        {
            isClicked = true;
            // Uses the smallest gradeType parsed from bookShelfList, or 0 when the list is null or
            // empty. For example, "3", "1" and "2" give grade 1. int.Parse throws on non-numeric
            // text.
            Data.gradeType = (GradeType)(Data.bookShelfList != null && Data.bookShelfList.Count > 0 ? Data.bookShelfList.Min(b => int.Parse(b.gradeType)) : 0);
            Data.isCyclopedia = true;
            Data.currentUnit = 0;
            PageManager.Get.ChangePage(AppPage.Books, true, false);
        }
        else
        {
            CoreEngine.Get.ConfirmDialog("此课程未开通，或课程卡已过期", () =>
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, () => { });
        }
    }

    public void OnExercisesClicked()
    {
        if (isClicked) return;
        if (Data.IsSubject)
        {
            isClicked = true;
            Data.isExaminationScore = false;
            PageManager.Get.ChangePage(AppPage.Exercises, true, false);
        }
        else
        {
            CoreEngine.Get.ConfirmDialog("此课程未开通，或课程卡已过期", () =>
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, () => { });
        }
    }

    public void OnMistakesButtonClicked()
    {
        if (isClicked) return;
        isClicked = true;
        PageManager.Get.ChangePage(AppPage.ExaminationMistakes, true, false);
    }
    public void onHeadImageClicked()
    {
        headPane.SetActive(true);
    }
    public void onHeadBackImageClicked()
    {
        headPane.SetActive(false);
    }

    public void onQuitImageClicked()
    {
        Application.Quit();
    }

    /// <summary>
    /// Director.isPK is set before the latch check, so it becomes true even when the tap is
    /// ignored.
    /// </summary>
    public void onTelraDexButtonClicked()
    {
        Director.isPK = true;
        if (isClicked) return;
        isClicked = true;
        Director.isPK = true;
        SceneManager.LoadScene("TelraDexScene");
    }
}
