/*
 * Drives a course-selection panel: one course button is highlighted at a time, and its title,
 * description and exam sub-panel are shown. Course buttons and grammar book buttons get a visible
 * lock child when the user lacks the needed card. The lock is checked again before any navigation.
 * Picking a course on enable runs onChangeText, which sets Data.courseExam and fills the grade and
 * type controls. onClozeExamButtonClicked reads those controls and either loads an exam at once or
 * first saves the grade and type through WebTools. The panel's choices are kept in static Data
 * fields and in the static onCourseStr.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class CourseBooksPanel : MonoBehaviour {
    public TextMeshProUGUI titText;
    public TextMeshProUGUI bookText;
    public GameObject grammarImage;
    public GameObject clozeImage;
    public GameObject readCQImage;
    public GameObject essayImage;
    public Toggle allToggle;
    public Toggle typeToggle;
    public Transform[] dotweenList;
    public GameObject[] GMclassObjList;
    public GameObject CoursesObj;
    public TMP_Dropdown gradeDropdown;
    public TMP_Dropdown gradeDropdown_essay;
    public TMP_Dropdown typeDropdown_essay;

    public Sprite buttonSprite;        // 按钮图片
    public Sprite onButtonSprite;      // 选中按钮图片
    
    public TextMeshProUGUI clozeText;

    /// <summary>
    /// Static, so the last chosen course name outlives this component and any re-enable; it
    /// defaults to the child named WitRead under CoursesObj.
    /// </summary>
    private static string onCourseStr = "WitRead";
    private int onNum;                  // 当前选择课程
    private GameObject onCourse;        // 当前选择课程
    
    /// <summary>
    /// Built once by initReadingToggle; a non-null list is what stops the toggles being created
    /// twice.
    /// </summary>
    private List<Toggle> toggleList;
    /// <summary>
    /// Selected reading typeSubIDs joined by underscores, e.g. "3_5"; empty means no type is
    /// chosen.
    /// </summary>
    private string onReadingTypeStr;
    private Exam_DownLoadAssetsCtrl exam_DownLoadAssetsCtrl;
    
    protected Sequence seq;

    private void Start() {
        InitCard();
        InitGMCard();
    }

    /// <summary>
    /// When a course is already selected, onCourseButtonClicked returns at once because the object
    /// is unchanged, so texts and dropdowns are not refreshed on re-enable. Only the first enable
    /// picks the course from onCourseStr.
    /// </summary>
    private void OnEnable() {
        CircleMamager.Get.ChangeCircle(CircleType.COURSEBOOK);
        grammarImage.SetActive(false);
        
        if(onCourse != null){
            onCourseButtonClicked(onCourse);
        }else{
            onCourseButtonClicked(CoursesObj.transform.Find(onCourseStr).gameObject);
        }

        // Reset must come before the sequence so every element starts hidden or off-screen.
        InitDotween();
        Dotween();
    }
    /// <summary>
    /// Swaps sprites so only the newly chosen button looks selected. Clicking the current course
    /// again does nothing. The static name is also updated so a later instance restores this
    /// choice.
    /// </summary>
    public void onCourseButtonClicked(GameObject pCourseObj) {
        if(onCourse != null){
            if(pCourseObj == onCourse){
                return;
            }
            onCourse.GetComponent<Image>().sprite = buttonSprite;
        }
        pCourseObj.GetComponent<Image>().sprite = onButtonSprite;
        onCourse = pCourseObj;
        onCourseStr = pCourseObj.name;
        onChangeText();
    }

    /// <summary>
    /// Child 0 of CoursesObj is skipped. Child 2 of each course is switched on when its card is
    /// missing. With no card object, courses in CourseBookCardDic use the card check, VIP courses
    /// are left as they are, and all others are unlocked. With a card object, only
    /// CourseBookCardList entries use the card check.
    /// </summary>
    private void InitCard() {
        if (Data.cardObj == null) {
            for (var i = 1; i < CoursesObj.transform.childCount; i++) {
                var a = CoursesObj.transform.GetChild(i);
                // 先判断该课程是否需要兑换卡
                if (Constants.CourseBookCardDic.ContainsKey(a.name)) {
                    a.GetChild(2).gameObject.SetActive(!Tools.isHasCard(a.name));
                    continue;
                }
                if (Constants.VIPCourseList.Contains(a.name)) continue;

                a.GetChild(2).gameObject.SetActive(false);
            }
        }
        else {
            for (var i = 1; i < CoursesObj.transform.childCount; i++) {
                var a = CoursesObj.transform.GetChild(i);

                if (Constants.CourseBookCardList.Contains(a.name))
                    a.GetChild(2).gameObject.SetActive(!Tools.isHasCard(a.name));
                else
                    a.GetChild(2).gameObject.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Each grammar book overlay at index i pairs with the i-th card id under the Grammar key. It
    /// is shown when that card is not held, and all are hidden when a card object exists.
    /// </summary>
    private void InitGMCard() {
        for (var i = 0; i < GMclassObjList.Length; i++) {
            if (Data.cardObj == null)
                GMclassObjList[i].SetActive(!Tools.GetCard(Constants.CourseBookCardDic["Grammar"][i], true));
            else
                GMclassObjList[i].SetActive( false);
        }
    }

    /// <summary>
    /// Timeline: a 0.2s wait, then a 0.8s title fade. The book text fade is joined with the 1.5s
    /// slide, so both start at 1.0s and the slide ends at 2.5s. The scale of element 1 is appended
    /// after that and ends at 3.3s.
    /// </summary>
    private void Dotween() {
        seq = DOTween.Sequence();
        seq.AppendInterval(0.2f);
        seq.Append(titText.DOFade(1, 0.8f));
        seq.Append(bookText.DOFade(1, 0.8f));
        seq.Join(dotweenList[0].DOLocalMoveX(-19.5f, 1.5f, true));
        seq.Append(dotweenList[1].DOScale(new Vector3(1, 1, 1), 0.8f));

        seq.Play();
    }
    /// <summary>
    /// A zero duration applies the end state at once. Element 0 is pushed right by 960 plus its
    /// width, off the visible area, and every later element is scaled to zero.
    /// </summary>
    private void InitDotween() {
        titText.GetComponent<TextMeshProUGUI>().DOFade(0, 0f);
        bookText.GetComponent<TextMeshProUGUI>().DOFade(0, 0f);
        for (var i = 0; i < dotweenList.Length; i++)
            if (i <= 0)
                dotweenList[i].DOLocalMoveX(960 + dotweenList[i].GetComponent<RectTransform>().sizeDelta.x, 0f);
            else
                dotweenList[i].DOScale(0, 0f);
    }

    /// <summary>
    /// 大课程选择改变
    /// </summary>
    private void onChangeText() {
        // The description is read from CourseBookDic with the same key, so any course in
        // CourseBookTitDic must also be in CourseBookDic.
        if (onCourse != null) {
            if (Constants.CourseBookTitDic.ContainsKey(onCourse.name)) {
                titText.text = Constants.CourseBookTitDic[onCourse.name];
                bookText.text = Constants.CourseBookDic[onCourse.name];
            }
            
            // 完型和阅读CQ
            if (onCourse.name == "Cloze" || onCourse.name == "ReadCQ") {
                clozeImage.SetActive(true);
                essayImage.SetActive(false);

                // 设置课程类型
                Data.courseExam = (Data.CourseExam)Enum.Parse(typeof(Data.CourseExam), onCourse.name);
                
                switch (Data.courseExam) {
                    case Data.CourseExam.Cloze:
                        clozeText.text = "<color=#000000>Cloze Test</color>\n 完形填空";
                        readCQImage.SetActive(false);
                        break;
                    case Data.CourseExam.ReadCQ:
                        clozeText.text = "<color=#000000>Reading Test</color>\n 阅读理解";
                        initReadingToggle();
                        readCQImage.SetActive(true);
                        break;
                }

                // 初始化年级框
                initClozeGradeDropdown(gradeDropdown);
            }else if(onCourse.name == "Essay"){
                Data.courseExam = (Data.CourseExam)Enum.Parse(typeof(Data.CourseExam), onCourse.name);
                clozeImage.SetActive(false);
                essayImage.SetActive(true);

                // The essay course reuses the cloze grade list and also fills the type dropdown
                // inside the same method.
                initClozeGradeDropdown(gradeDropdown_essay);
            }else{
                clozeImage.SetActive(false);
                essayImage.SetActive(false);
            }
        }
    }
    /// <summary>
    /// 大课程确认
    /// </summary>
    public void onOkButtonClicked() {
        // The ClassImage child being active marks the course as locked. This blocks everything
        // below, while a second tap on the dialog does nothing.
        if(onCourse == null) return;
        if(onCourse.transform.Find("ClassImage").gameObject.activeSelf){
            CoreEngine.Get.ConfirmDialog("此课程未开通，或课程卡已过期", () => {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, () => {
                return;
            },false);
            return;
        }

        string str = onCourse.name;
        // Grammar opens a book chooser instead of a page. Cloze does nothing here. Any other name
        // switches the app version to that name first. For all but FENG the version data is
        // refreshed before the Course page opens.
        switch (str) {
            case "Grammar":
                grammarImage.SetActive(true);
                break;
            case "WitRead":
                Data.InitTaskExamScoreData();
                PageManager.Get.ChangePage(Constants.AppPage.WitRead);
                break;
            case "Cloze":
                break;
            default:{
                Tools.ChangeVersion(str);
                if (str != "FENG") Data.RefreshVersion();
                PageManager.Get.ChangePage(Constants.AppPage.Course);
                break;
            }
        }
    }
    /// <summary>
    /// 每册确认（小学）
    /// </summary>
    public void onPrimaryButtonClicked(GameObject classObj) {
        // classObj is the book's lock overlay, so an inactive overlay means the book is open. The
        // grade type is set before the grammar panel is shown.
        if (!classObj.activeSelf) {
            grammarImage.SetActive(false);
            Data.gradeType = Constants.GradeType.Primary;
            PageManager.Get.grammarPanel.SetActive(true);
        }else{
            CoreEngine.Get.ConfirmDialog("此课程未开通，或课程卡已过期", () => {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, () => {
                return;
            },false);
        }
    }
    /// <summary>
    /// 每册确认（中学）
    /// </summary>
    public void onJuniorHighButtonClicked(GameObject classObj) {
        if (!classObj.activeSelf) {
            grammarImage.SetActive(false);
            Data.gradeType = Constants.GradeType.JuniorHigh;
            PageManager.Get.grammarPanel.SetActive(true);
        }else{
            CoreEngine.Get.ConfirmDialog("此课程未开通，或课程卡已过期", () => {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, () => {
                return;
            },false);
        }
    }

    /// <summary>
    /// 初始化完型/阅读年级
    /// </summary>
    public void initClozeGradeDropdown(TMP_Dropdown pGradeDropdown){
        // Option 0 is a placeholder, so grade indices are shifted by one. With three grades and
        // the second one saved, IndexOf gives 1 and the value is 2. A grade that is not in the
        // list gives -1 + 1 = 0, the placeholder.
        pGradeDropdown.options.Clear();
        var op = new TMP_Dropdown.OptionData();
        op.text = "无";
        pGradeDropdown.options.Add(op);
        if(Data.ClozeGradeDataList != null && Data.ClozeGradeDataList.Count >0){
            
        foreach(var item in Data.ClozeGradeDataList){
            op = new TMP_Dropdown.OptionData();
            op.text = item.grade;
            pGradeDropdown.options.Add(op);
        }
        var onValue = 0;
        if(Data.OnClozeGradeData != null){
            onValue = Data.ClozeGradeDataList.IndexOf(Data.OnClozeGradeData) + 1;
        }
        if(onValue < 0){
            onValue = 0;
        }
        pGradeDropdown.value = onValue;
        // The caption is set directly from the chosen option so the label shows the restored
        // grade.
        pGradeDropdown.captionText.text = pGradeDropdown.options[onValue].text;
        }

        // 作文 - 年级及体裁
        if(onCourse.name == "Essay"){
            typeDropdown_essay.options.Clear();
            if(Data.essayTypeData != null){
                foreach(var item in Data.essayTypeData.type){
                    var typeItem = new TMP_Dropdown.OptionData();
                    typeItem.text = item.typeSub;
                    typeDropdown_essay.options.Add(typeItem);
                }
                var onTypeValue = 0;
                if(Data.onEssayType != null){
                    // The type list has no placeholder, so the index is used as is, and a missing
                    // type (-1) falls back to the first entry.
                    onTypeValue = Data.essayTypeData.type.IndexOf(Data.onEssayType);
                }
                if(onTypeValue < 0){
                    onTypeValue = 0;
                }
                typeDropdown_essay.value = onTypeValue;
                typeDropdown_essay.captionText.text = typeDropdown_essay.options[onTypeValue].text;
            }
        }
    }

    /// <summary>
    /// 初始化阅读题型toggle
    /// </summary>
    public void initReadingToggle(){
        if(toggleList != null){
            return;
        }
        toggleList = new List<Toggle>();
        if(Data.readingTypeData != null){
            onReadingTypeStr = string.Empty;
            foreach(var item in Data.readingTypeData.type){
                // Clones a hidden template under the same parent. isOn is set before the listener
                // is added, so the initial state does not change onReadingTypeStr twice.
                Toggle iToggle = Instantiate(typeToggle,typeToggle.transform.parent);
                iToggle.isOn = item.select == 1;
                if(iToggle.isOn){
                    // Builds "3_5_" here; the trailing underscore is trimmed after the loop.
                    onReadingTypeStr = onReadingTypeStr + item.typeSubID + "_";
                }
                iToggle.gameObject.SetActive(true);
                iToggle.GetComponentInChildren<TextMeshProUGUI>().text = item.typeSub;
                iToggle.onValueChanged.AddListener(  delegate (bool value) {
                    if(value){
                        // Appending to an empty string gives "_7", which TrimStart turns into "7".
                        // When the number of ids reaches the number of types, the all toggle is
                        // switched on.
                        onReadingTypeStr = onReadingTypeStr + "_" + item.typeSubID;
                        onReadingTypeStr = onReadingTypeStr.TrimStart(new char[] {'_'});
                        if(onReadingTypeStr.Split('_').Length >= Data.readingTypeData.type.Count){
                            allToggle.isOn = true;
                        }
                    }else{
                        // The string is prefixed with "_" so the first id also matches. Unchecking
                        // 3 in "3_5" gives "_3_5", then "_5" after the replace, then "5" after the
                        // trim.
                        onReadingTypeStr = ("_" + onReadingTypeStr).Replace("_" + item.typeSubID,"").TrimStart(new char[] {'_'});
                        if(allToggle.isOn){
                            // The all toggle's listeners are removed while it is unchecked, so its
                            // handler does not clear every type toggle. They are then added back.
                            allToggle.onValueChanged.RemoveAllListeners();
                            allToggle.isOn = false;
                            allToggleAddListener();
                        }
                    }
                    Debug.Log("修改后：" + onReadingTypeStr);
                } );
                toggleList.Add(iToggle);
            }
            onReadingTypeStr = onReadingTypeStr.TrimEnd(new char[] {'_'});
            // The all toggle is set before allToggleAddListener runs, so this first value does not
            // reach the type toggles.
            allToggle.isOn = true;
            foreach(var item in toggleList){
                if(!item.isOn){
                    allToggle.isOn = false;
                    break;
                }                
            }
            allToggleAddListener();
        }else{
            allToggle.gameObject.SetActive(false);
        }
    }
    private void allToggleAddListener(){
        // Pushes the all toggle's state onto every type toggle. Each type toggle's own listener
        // then updates onReadingTypeStr.
        allToggle.onValueChanged.AddListener(  delegate (bool value) {
            for (int i = 0; i < toggleList.Count; i++)
            {
                toggleList[i].isOn = value;
            }
        } );
    }
    /// <summary>
    /// 完型阅读练习题确认
    /// </summary>
    public void onClozeExamButtonClicked(){
        if(onCourse.transform.Find("ClassImage").gameObject.activeSelf){
            CoreEngine.Get.ConfirmDialog("此课程未开通，或课程卡已过期", () => {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, () => {
                return;
            },false);
            return;
        }
        if(Data.courseExam == Data.CourseExam.Cloze){
             //保存年级,并下载
             if(gradeDropdown.value > 0){
                // The download panel is found by path under Canvas, reset and shown before either
                // the direct load or the save.
                exam_DownLoadAssetsCtrl = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
                exam_DownLoadAssetsCtrl.InitSlider();
                exam_DownLoadAssetsCtrl.gameObject.SetActive(true);
                // When the selected grade equals the saved one, the exam loads without a server
                // save. Option index minus one maps back to the list.
                if(Data.OnClozeGradeData == Data.ClozeGradeDataList[gradeDropdown.value - 1]){
                        exam_DownLoadAssetsCtrl.LoadClozeTitleExam(0);
                        return;
                }
                SaveGardAndType();
             }else{
                 CoreEngine.Get.ConfirmDialog("请先选择年级", () => {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, () => {
                    return;
                },false);
             }
        }else if(Data.courseExam == Data.CourseExam.Essay){
             // An exhausted evaluation count stops the flow before any grade or type checks.
             if(Singleton<SingsoundEssayEvaluteManager>.Instance.EngineCount <= 0){
                CoreEngine.Get.ConfirmDialog("您的作文评测次数已用完", () => {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, () => {
                    return;
                },false);
                return;
            }
            if(gradeDropdown_essay.value > 0 && typeDropdown_essay.value >= 0){
                exam_DownLoadAssetsCtrl = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
                exam_DownLoadAssetsCtrl.InitSlider();
                exam_DownLoadAssetsCtrl.gameObject.SetActive(true);
                // Both the grade and the essay type must match the saved values to skip saving.
                if(Data.OnClozeGradeData == Data.ClozeGradeDataList[gradeDropdown_essay.value - 1] && Data.onEssayType == Data.essayTypeData.type[typeDropdown_essay.value])
                {
                        exam_DownLoadAssetsCtrl.LoadEssayTitleExam();
                        return;
                }
                SaveGardAndType();
                return;
            }
            
            // The two checks are separate, so both dialogs can appear in turn.
            if(gradeDropdown_essay.value <= 0)
                CoreEngine.Get.ConfirmDialog("请先选择年级", () => {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, () => {
                    return;
                },false);
            if(typeDropdown_essay.value < 0)
                CoreEngine.Get.ConfirmDialog("至少选择一个题型", () => {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, () => {
                    return;
                },false);
        }else{
            // 阅读
            if(gradeDropdown.value > 0 && onReadingTypeStr != ""){
                exam_DownLoadAssetsCtrl = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
                exam_DownLoadAssetsCtrl.InitSlider();
                exam_DownLoadAssetsCtrl.gameObject.SetActive(true);
                // Reading also needs the saved type string to match the current one, e.g. "3_5"
                // against "3_5". Otherwise the choice is saved first.
                if(Data.OnClozeGradeData == Data.ClozeGradeDataList[gradeDropdown.value - 1] && Data.readingTypeStr == onReadingTypeStr)
                {
                        exam_DownLoadAssetsCtrl.LoadClozeTitleExam(0);
                        return;
                }
                SaveGardAndType();
                return;
            }
            
            if(gradeDropdown.value <= 0)
                CoreEngine.Get.ConfirmDialog("请先选择年级", () => {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, () => {
                    return;
                },false);
            if(onReadingTypeStr == ""){
                CoreEngine.Get.ConfirmDialog("至少选择一个题型", () => {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, () => {
                    return;
                },false);
            }
        }
    }
    /// <summary>
    /// 保存年级类型
    /// </summary>
    private void SaveGardAndType(){
        // 作文
        if(Data.courseExam == Data.CourseExam.Essay){
            // The lambda reads the dropdown values when the request returns, not when it was sent.
            // Data is updated only on success, and a failure hides the download panel.
            StartCoroutine(WebTools.SaveClozeGarde(Data.ClozeGradeDataList[gradeDropdown_essay.value - 1].id, (b) => {
                if(b){
                    Data.OnClozeGradeData = Data.ClozeGradeDataList[gradeDropdown_essay.value - 1];
                    Data.onEssayType = Data.essayTypeData.type[typeDropdown_essay.value];
                    exam_DownLoadAssetsCtrl.LoadEssayTitleExam();
                }else{
                    exam_DownLoadAssetsCtrl.gameObject.SetActive(false);
                }
            },Data.essayTypeData.type[typeDropdown_essay.value].typeSubID));
        }else{
            // 完型or阅读
            StartCoroutine(WebTools.SaveClozeGarde(Data.ClozeGradeDataList[gradeDropdown.value - 1].id, (b) => {
                if(b){
                    Data.OnClozeGradeData = Data.ClozeGradeDataList[gradeDropdown.value - 1];
                    if(Data.courseExam == Data.CourseExam.ReadCQ){
                        Data.SetReadingTypeStr(onReadingTypeStr);
                    }
                    exam_DownLoadAssetsCtrl.LoadClozeTitleExam(0);
                }else{
                    exam_DownLoadAssetsCtrl.gameObject.SetActive(false);
                }
            },onReadingTypeStr));
        }
    }
    /// <summary>
    /// 完型/阅读跳转
    /// </summary>
    public void onClozeButtonClicked(){
        // Uses the same lock check as the other entry points, then opens the Essay page for essays
        // and the Cloze page for both cloze and reading.
        if(onCourse.transform.Find("ClassImage").gameObject.activeSelf){
            CoreEngine.Get.ConfirmDialog("此课程未开通，或课程卡已过期", () => {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, () => {
                return;
            },false);
            return;
        }
        if(Data.courseExam == Data.CourseExam.Essay){
            PageManager.Get.ChangePage(Constants.AppPage.Essay);
        }else{
            PageManager.Get.ChangePage(Constants.AppPage.Cloze);
        }
    }
}
