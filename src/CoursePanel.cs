/*
 * Drives a course-selection panel: on enable it reads the chosen course version and builds one
 * selectable button per book, or, for "FENG", per section fetched from the server. The selected
 * button is tracked in onBookButton, and the OK handler uses its name either as a section index or
 * as a grade number before switching to the Unit page. A second mode, entered through the
 * download, update or delete handlers, swaps the book list for a toggle list whose entries are
 * enabled according to whether each book's .ab file exists locally. The yes handler then hands the
 * ticked names to DownloadImage. On every enable, a DOTween sequence resets the entries of
 * dotweenList and animates them in.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using File = System.IO.File;
using TMPro;
using DG.Tweening;
using System.Linq;

public class CoursePanel : MonoBehaviour
{
    public GameObject bookButton;
    public Sprite bookButtonSprite;
    public Sprite onBookButtonSprite;
    public GameObject bookDownButton;
    public TextMeshProUGUI titText;
    public TextMeshProUGUI buttonText;
    public GameObject okButton;

    public DownloadImage downloadImage;
    public GameObject downButton;
    public GameObject deletlButton;
    public GameObject updateButton;
    public GameObject yesButton;
    public GameObject noButton;

    public Image courses;
    BookType bookType;

    String course;

    public List<BookObj> bookObjs;


    /// <summary>
    /// Book buttons, rebuilt on each enable. For "FENG" the position in this list matches the index
    /// into Data.courseBookSectionList; elsewhere it pairs by index with bookDownButtonList.
    /// </summary>
    List<GameObject> bookButtonList;
    List<GameObject> bookDownButtonList;
    /// <summary>
    /// Currently highlighted book button. It is null until the first selection, and it is read by
    /// the OK handler.
    /// </summary>
    GameObject onBookButton;

    public Transform[] dotweenList;
    protected Sequence seq;

    void Start()
    {
        
    }
    private void OnEnable()
    {
        // The course must be read before anything else here, because every branch below and the
        // later click handlers compare against it.
        course = Data.courseObj.chosenversion;
        CircleMamager.Get.ChangeCircle(CircleType.COURSE);
        //当前页面设置为课程页面
        Data.gradeType = Constants.GradeType.Course;
        titText.text = Constants.CourseBookTitDic[course];
        // "FENG" lists server sections instead of local books. Its download row is hidden, and its
        // buttons are created asynchronously once the section fetch finishes.
        if (course == "FENG")
        {
            SetAllButton(false);
            if (bookButtonList == null)
            {
                bookButtonList = new List<GameObject>();
            }
            for (int i = 0; i < bookButtonList.Count; i++)
            {
                Destroy(bookButtonList[i].gameObject);
            }
            bookButtonList.Clear();
            GetCourseBookSection();
            
        }
        else
        { 
         // Non-"FENG" courses load the "SCHOOL" course data, then build buttons from the BookObj
         // entries that match this version. The label is cleared, because only "FENG" and "MD3"
         // set it on selection.
         Data.LoadCourse("SCHOOL");
            buttonText.text = "";
            // "NCV" hides every download, update and delete control. Other versions start in
            // normal mode, with the OK button and book list shown.
            if (course == "NCV")
            {
                SetAllButton(false);
            }
            else
            {
                ButtonChange(true);
            }
            bookObjs = Data.GetBookObjs(((int)Data.gradeType).ToString());
            Init();
        }
        // The panel image is loaded from Resources/Course/<course>. The animation is reset to its
        // start state before playing, so it replays on each enable.
        courses.sprite = Resources.Load<Sprite>("Course/" + course);
        InitDotween();
        Dotween();

    }

    /// <summary>
    /// Fetches the sections with the argument 14. On failure it simply calls itself again, so
    /// buttons are built only after a successful fetch.
    /// </summary>
    public void GetCourseBookSection()
    {
        StartCoroutine(WebTools.GetCourseBookSection(14, (b) => 
        { 
            if (!b)
            {
                GetCourseBookSection();
                return;
            }
            InitButton();
        })); 
    }

    /// <summary>
    /// One button is created per section, named by its zero-based index and labelled with the
    /// two-digit one-based number. For example, the third section is named "2" and shows "03".
    /// Expects at least one section, since the first button is selected at the end.
    /// </summary>
    private void InitButton()
    {
        int i = 0;
        foreach (var item in Data.courseBookSectionList)
        {
            GameObject BookButton = Instantiate(bookButton, bookButton.transform.parent);
            BookButton.name = i.ToString();
            BookButton.GetComponentInChildren<TextMeshProUGUI>().text = (i+1).ToString("00");
            // The lambda captures this iteration's BookButton, so each listener selects its own
            // button.
            BookButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                onButtonClicked(BookButton);
            });
            BookButton.SetActive(true);
            bookButtonList.Add(BookButton);
            i++;
        }
        onButtonClicked(bookButtonList[0]);
    }

    /// <summary>
    /// Destroys the previous book and download buttons, then creates a matching pair for each
    /// BookObj whose version equals the course. Both buttons are named by the grade string, which
    /// the OK handler and the toggle logic later parse or concatenate. Assumes at least one match,
    /// because index 0 is selected last.
    /// </summary>
    void Init()
    {
        if (bookButtonList == null)
        {
            bookButtonList = new List<GameObject>();
        }
        for (int i = 0; i < bookButtonList.Count; i++)
        {
            Destroy(bookButtonList[i].gameObject);
        }
        bookButtonList.Clear();

        if (bookDownButtonList == null)
        {
            bookDownButtonList = new List<GameObject>();
        }
        for (int i = 0; i < bookDownButtonList.Count; i++)
        {
            Destroy(bookDownButtonList[i].gameObject);
        }
        bookDownButtonList.Clear();

        foreach (BookObj bookObj in bookObjs)
        {
            if (bookObj.version == course)
            {
                GameObject BookButton = Instantiate(bookButton, bookButton.transform.parent);
                BookButton.name = bookObj.grades;
                // For "GER", grade "3" gets the label "小学" and every other grade gets "初中". Other
                // courses show the grade text directly.
                if (course == "GER")
                {
                    if (bookObj.grades == "3")
                    {
                        BookButton.GetComponentInChildren<TextMeshProUGUI>().text = "小学";
                    }
                    else
                    {
                        BookButton.GetComponentInChildren<TextMeshProUGUI>().text = "初中";
                    }
                }
                else
                {
                    BookButton.GetComponentInChildren<TextMeshProUGUI>().text = bookObj.grades;
                }

                BookButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    onButtonClicked(BookButton);
                });
                BookButton.SetActive(true);
                bookButtonList.Add(BookButton);



                GameObject BookDownButton = Instantiate(bookDownButton, bookDownButton.transform.parent);
                BookDownButton.name = bookObj.grades;
                BookDownButton.name = bookObj.grades;
                if (course == "GER")
                {
                    if (bookObj.grades == "3")
                    {
                        // Passing true lets the label be found even if it sits under an inactive
                        // child of the download row.
                        BookDownButton.GetComponentInChildren<TextMeshProUGUI>(true).text = "小学";
                    }
                    else
                    {
                        BookDownButton.GetComponentInChildren<TextMeshProUGUI>(true).text = "初中";
                    }
                }
                else
                {
                    BookDownButton.GetComponentInChildren<TextMeshProUGUI>(true).text = bookObj.grades;
                }
                BookDownButton.SetActive(true);
                bookDownButtonList.Add(BookDownButton);
            }
        }

        

        onButtonClicked(bookButtonList[0]);
    }

    /// <summary>
    /// Restores the previous selection to the normal sprite with grey text, then highlights the new
    /// one with the selected sprite and white text. Re-clicking the current button just re-applies
    /// the highlight.
    /// </summary>
    void onButtonClicked(GameObject bookButton)
    {
        if (bookButton != onBookButton && onBookButton)
        {
            onBookButton.GetComponent<Image>().sprite = bookButtonSprite;
            onBookButton.GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.6f, 0.6f, 0.6f);
        }
        bookButton.GetComponent<Image>().sprite = onBookButtonSprite;
        bookButton.GetComponentInChildren<TextMeshProUGUI>().color = new Color(1, 1, 1);

        onBookButton = bookButton;
        if (course == "FENG")
        {
            // The index in bookButtonList equals the section index, because InitButton added the
            // buttons in section order.
            buttonText.text = Data.courseBookSectionList[bookButtonList.IndexOf(onBookButton)].title;
            
        }
        if (course == "MD3")
        {
            // Uses a one-based position, so the first button asks for book 1.
            buttonText.text = Tools.GetBookName(Data.courseObj.chosenversion,bookButtonList.IndexOf(onBookButton) + 1, true);
        }

    }
    /// <summary>
    /// For "FENG" the button name is the section index, and that section is opened at entry 0. For
    /// other courses the name is parsed as a grade number and passed to Tools.ChangeGrade.
    /// </summary>
    public void onOkButtonClicked()
    {
        if (course == "FENG")
        {
            Data.openCourseBookSection = Data.courseBookSectionList[int.Parse(onBookButton.name)];
            Data.openCourseBookSectionIdx = 0;
            PageManager.Get.ChangePage(Constants.AppPage.Unit);
            return;
        }
        Tools.ChangeGrade(int.Parse(onBookButton.name));
        if (course !="NCV")
        {
            // For courses other than "NCV", the page changes only if Tools.isHaveAb reports the
            // lowercased "courseid_version_grade" bundle. Otherwise the click leaves the panel as
            // it is.
            if (Tools.isHaveAb(Tools.ToLower((Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade))))
            {
                Data.currentUnit = 0;
                PageManager.Get.ChangePage(Constants.AppPage.Unit);
            }
        }
        else
        {
            Data.currentUnit = 0;
            PageManager.Get.ChangePage(Constants.AppPage.Unit);
        }
        

        
    }
    /// <summary>
    /// Switches between normal mode (true: OK button, delete button and book list shown) and
    /// selection mode (false: yes/no buttons and download list shown). The download and update
    /// buttons are hidden in both modes.
    /// </summary>
    void ButtonChange(bool ison)
    {
        downButton.SetActive(false);
        deletlButton.SetActive(ison);
        updateButton.SetActive(false);
        okButton.SetActive(ison);
        bookButton.transform.parent.gameObject.SetActive(ison);
        yesButton.SetActive(!ison);
        noButton.SetActive(!ison);
        bookDownButton.transform.parent.gameObject.SetActive(!ison);
    }
    /// <summary>
    /// Unlike ButtonChange, this does not touch the OK button or the book list. With false it hides
    /// every download, delete and yes/no control.
    /// </summary>
    void SetAllButton(bool ison)
    {
        downButton.SetActive(false);
        deletlButton.SetActive(ison);
        updateButton.SetActive(false);
        yesButton.SetActive(ison);
        noButton.SetActive(ison);
        bookDownButton.transform.parent.gameObject.SetActive(ison);
    }

    /// <summary>
    /// 下载想删除的Toggle
    /// </summary>
    void ToggleChange()
    {
        // For each download row, the bundle path is <Data.filePath>/school_<course>_<grade>.ab,
        // lowercased through Tools.ToLower. Every toggle is unticked first, and its check image is
        // hidden unless the row turns out selectable.
        foreach (GameObject obj in bookDownButtonList)
        {
            string pName = Tools.ToLower("SCHOOL_" + course + "_" + obj.name);
            Toggle toggle = obj.GetComponentInChildren<Toggle>(true);
            toggle.isOn = false;
            Image bg = toggle.transform.Find("Background").GetComponent<Image>();
            GameObject image = toggle.transform.Find("Image").gameObject;
            image.SetActive(false);
            System.IO.FileInfo t = new System.IO.FileInfo(Data.filePath + "/" + pName + ".ab");
            switch (bookType)
            {
                // Download is offered only for books whose file is missing. Selectable rows get a
                // dark background (0.2 grey), and disabled rows a light one (about 0.867 grey).
                case BookType.DOWN:
                    if (!t.Exists)
                    {
                        toggle.interactable = true;
                        image.SetActive(true);
                        bg.color = new Color(0.2f,0.2f,0.2f);
                    }
                    else
                    {
                        toggle.interactable = false;
                        bg.color = new Color(0.8666667f, 0.8666667f, 0.8666667f);
                    }
                    break;
                // Delete is the inverse of download: only books whose file already exists can be
                // ticked.
                case BookType.DELETE:
                    if (!t.Exists)
                    {
                        toggle.interactable = false;
                        bg.color = new Color(0.8666667f, 0.8666667f, 0.8666667f);
                    }
                    else
                    {
                        toggle.interactable = true;
                        image.SetActive(true);
                        bg.color = new Color(0.2f, 0.2f, 0.2f);
                    }
                    break;
                // Update is offered only when the local file exists and the local and server
                // version records differ; a missing file is never offered for update.
                case BookType.UPDATE:
                    if (t.Exists)
                    {
                        if (Data.FindVersion(pName).version != Data.serverVersionData.Findversion(pName).version)
                        {
                            toggle.interactable = true;
                            image.SetActive(true);
                            bg.color = new Color(0.2f,0.2f,0.2f);
                        }
                        else
                        {
                            toggle.interactable = false;
                            bg.color = new Color(0.8666667f, 0.8666667f, 0.8666667f);
                        }
                    }
                    else
                    {
                        toggle.interactable = false;
                        bg.color = new Color(0.8666667f, 0.8666667f, 0.8666667f);
                    }
                    break;
                default:
                    break;
            }
        }



    }

    /// <summary>
    /// bookType has to be set before ToggleChange, which reads it to decide which rows are
    /// selectable. The yes button is then relabelled and recoloured green for this action.
    /// </summary>
    public void onDownButtonClicked()
    {
        bookType = BookType.DOWN;
        yesButton.GetComponentInChildren<TextMeshProUGUI>(true).text = "下载";
        yesButton.GetComponent<Image>().color = new Color(0.07058824f,0.8078431f,0.2156863f);
        ToggleChange();
        ButtonChange(false);
    }
    public void onUpdateButtonClicked()
    {
        bookType = BookType.UPDATE;
        yesButton.GetComponentInChildren<TextMeshProUGUI>(true).text = "更新";
        yesButton.GetComponent<Image>().color = new Color(0.07058824f, 0.8078431f, 0.2156863f);
        ToggleChange();
        ButtonChange(false);
    }
    /// <summary>
    /// Same flow as download, but the yes button turns orange-red and only existing files become
    /// selectable.
    /// </summary>
    public void onDeleteButtonClicked()
    {
        yesButton.GetComponentInChildren<TextMeshProUGUI>(true).text = "删除";
        yesButton.GetComponent<Image>().color = new Color(1f,0.3294118f,0.1176471f);
        bookType = BookType.DELETE;
        ToggleChange();
        ButtonChange(false);
    }

    /// <summary>
    /// Collects the ticked download rows as lowercased "courseid_course_grade" names. With nothing
    /// ticked it shows a mode-specific prompt, whose confirm action only hides the dialog.
    /// </summary>
    public void onYesButtonClicked()
    {
        List<string> toggleGrespName = new List<string>();
        foreach (GameObject obj in bookDownButtonList)
        {
            // Without the include-inactive flag, GetComponentInChildren finds only toggles on
            // active objects.
            if (obj.GetComponentInChildren<Toggle>().isOn)
            {
                string pName = Tools.ToLower(Data.courseObj.courseid + "_" + course + "_" + obj.name);
                toggleGrespName.Add(pName);
            }
        }
        if (toggleGrespName.Count <= 0)
        {
            if (bookType == BookType.DELETE)
            {
                CoreEngine.Get.ConfirmDialog("请先选择需要删除的课本", () =>
                {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, () => {
                    
                });
            }
            else if (bookType == BookType.DOWN)
            {
                CoreEngine.Get.ConfirmDialog("请先选择需要下载的课本", () =>
                {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, () =>
                {

                });
            }
            else if (bookType == BookType.UPDATE)
            {
                CoreEngine.Get.ConfirmDialog("请先选择需要更新的课本", () =>
                {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, () =>
                {

                });
            }


        }
        else
        {
            // Delete runs as a coroutine on this component. Download and update both go through
            // DownAb. The mode is cleared afterwards, but the panel stays in selection mode until
            // the no handler runs.
            downloadImage.gameObject.SetActive(true);
            if (bookType == BookType.DELETE)
            {
                StartCoroutine(downloadImage.DeleteAb(toggleGrespName));

            }
            else
            {
                downloadImage.DownAb(toggleGrespName);
            }
            bookType = BookType.NULL;
        }
        
    }

    /// <summary>
    /// Cancels the selection mode and returns to the book list.
    /// </summary>
    public void onnoButtonClicked()
    {
        bookType = BookType.NULL;
        ButtonChange(true);
    }

    void Update()
    {

    }

    /// <summary>
    /// Places each animated element at its start state instantly, using a duration of 0. Element 2
    /// sits at -(960 - its width); for example, width 400 gives x = -560. Element 1 sits at x =
    /// 1992, the texts at indices 0 and 7 are transparent, and all other elements are scaled to 0.
    /// Requires at least eight entries.
    /// </summary>
    void InitDotween()
    {
        for (int i = 0; i < dotweenList.Length; i++)
        {
            if (i == 2)
            {
                dotweenList[i].DOLocalMoveX(-(960-dotweenList[i].GetComponent<RectTransform>().sizeDelta.x),0);
            }
            else if (i == 1)
            {
                dotweenList[i].DOLocalMoveX(1992 ,0);
            }
            else if (i == 0 || i == 7)
            {
                dotweenList[i].GetComponent<TextMeshProUGUI>().DOFade(0,0);
            }
            else
            {
                dotweenList[i].DOScale(0,0);
            }
        }
    }

    /// <summary>
    /// Timeline: a 0.2 s wait, then title 0 fades in. Elements 2 and 1 then slide together,
    /// followed by elements 3–5 scaling up together, and finally element 6 scales while text 7
    /// fades. Each step takes 0.8 s, for about 3.4 s in total.
    /// </summary>
    void Dotween()
    {
        seq = DOTween.Sequence();
        seq.AppendInterval(0.2f);
        seq.Append(dotweenList[0].GetComponent<TextMeshProUGUI>().DOFade(1, 0.8f));
        
        seq.Append(dotweenList[2].DOLocalMoveX(-585, 0.8f));
        seq.Join(dotweenList[1].DOLocalMoveX(358, 0.8f));

        seq.Append(dotweenList[3].DOScale(new Vector3(1, 1, 1), 0.8f));
        seq.Join(dotweenList[4].DOScale(new Vector3(1, 1, 1), 0.8f));
        seq.Join(dotweenList[5].DOScale(new Vector3(1, 1, 1), 0.8f));
        seq.Append(dotweenList[6].DOScale(new Vector3(1, 1, 1), 0.8f));
        
        seq.Join(dotweenList[7].GetComponent<TextMeshProUGUI>().DOFade(1, 0.8f));


        seq.Play();
    }

    private Dictionary<string, string> bookDic = new Dictionary<string, string>()
    {
        { "school_bbc_1", "内有8个单元，20组对话，涵盖日常问候、数字、时间、位置、地名、职业等主题，模拟学校场景，工作场景，机场场景等。不仅覆盖课本内英语话题，更贴近生活。听力输入，口语输出，交替跟读，拒绝哑巴英语。" },
        { "school_bbc_2", "内有8个单元，21组对话，涵盖日常问候、数字、颜色、时间、位置、地名等主题，模拟酒店场景，工作场景，机场场景等。浸入纯正发音，记录每次跟读，自主选择角色扮演，增强学习的趣味性，帮助每个孩子开口说地道英语。" },
        { "school_bbc_3", "内有8个单元，27组对话，涵盖购物、服装、酒店预订、找工作、时间、天气、交通工具、位置等多个主题，模拟学校场景，工作场景，机场场景等，在不同对话中学会肯定句、否定句、疑问句的用法。配音练习，让口语变得有趣起来。" },
        { "school_ger_3", "课前测验为你检测学前语法水平，互动视频带你逐一攻克语法短板，课后测试帮你记录每一次进步和成长。闭环学习，让你10小时掌握小学英语19个语法点。" },
        { "school_ger_7", "初中27个英语语法知识点，涵盖词性、时态、简单句、复合句等，贴近中考考点，配套课前测验、课中练习和课后测验，将初中语法重点难点一网打尽。" },
        { "school_bbc_4", "内有8个单元，24组对话，模拟电话场景、酒店场景、购物场景等；不仅涵盖一般过去时态、所有格形式等语法点，也讲解了发音规律、标点符号规律等日常用法。英语学习的同时，领略国内外人文和历史。为英语学习加上文化色彩，让学习更加生动起来。" },
        { "school_bbc_5", "内有8个单元，23组对话，涵盖词法和一般过去时、现在完成时等重点语法，通过模拟医院场景，掌握关于人的描述及理由的阐述。同时带同学们领略国内外风土人文与国情。生活场景与英语学习的结合，让每个孩子考试高分，英语流利。" },
        { "school_bbc_6", "内有8个单元，32组对话，涵盖词法和一般将来时、将来进行时等重点语法，初步学习条件状语从句和时间状语从句，通过学习日常对话掌握如何表达建议、邀请、警告，同时涉及到拒绝、怀疑和理由的表达。用贴近生活的对话，让每个孩子可以学以致用。" },
        { "school_bbc_7", "内有8个单元，19组对话，涵盖形容词、动词、副词等词法学习，以及过去进行时、一般过去时、现在完成时和现在完成进行时等时态学习，同时涉及被动语态、并列句与状语从句等句法结构。在日常对话学习中掌握不同意见的表达，让英语学习源于生活，再用于生活。" },
        { "school_bbc_8", "内有8个单元，32组对话，涵盖8大词性的词法学习，以及一般过去时、过去完成时和过去完成进行时等时态学习，同时涉及宾语从句、定语从句、虚拟语气、句子句序及倒装等重要语法。掌握英文正式书信格式，让语言学习融入生活，体会英语魅力。" },
        { "WitRead", "根据国家课纲指定的24个大主题，145个分主题，每周精心挑选5篇文章。选择适合自己的级别，把听说读的能力训练和词汇、语法的学习结合起来，把语言运用和考试能力培养有机结合，通过长期阅读培养语感和阅读速度。" },
    };
}
