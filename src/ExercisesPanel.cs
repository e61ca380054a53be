/*
 * Runs the exercise selection screen: four cascading dropdowns pick subject, phase, edition and
 * grade, a tree of knowledge units is built for the chosen grade, and buttons start practice,
 * tests, exams, PPT or video. Selection state lives in the shared ExercisesManager singleton
 * rather than in this panel, and the Init methods rebuild the UI from it. Start loads the course
 * list if needed, then InitDropdown runs the subject, phase, edition, grade and unit steps in that
 * order, each reading ids the step before set. Every change to the unit selection ends in
 * InitUnitMould, which requests module counts and, for a single leaf unit, PPT and video
 * availability. Those counts then decide what IsResult and the button handlers allow.
 */
using System;
using System.Collections.Generic;
using Assets.TreeView.Script;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Newtonsoft.Json;
using System.Linq;

public class ExercisesPanel : UnityUISingleton<ExercisesPanel>
{
    // 底部按钮
    public GameObject videoButton;
    public GameObject pptButton;
    public GameObject examButton;
    public GameObject testButton;
    // 加载界面
    public GameObject lodgingPane;
    // 作业面板
    public HomeworkPane homeworkPane;
    public GameObject homeworkButton;
    // 学科下拉
    public TMP_Dropdown subjectDropdown;
    // 学段下拉
    public TMP_Dropdown pharseDropdown;
    // 版本下拉
    public TMP_Dropdown editionDropdown;
    // 年级下拉
    public TMP_Dropdown gradeDropdown;
    // 模块
    public TextMeshProUGUI unitText;
    // 树菜单
    public TreeViewControl TreeView;
    // 切换单双选
    public Toggle oneTog;
    public Toggle manyTog;
    // 切换考试
    public GameObject[] examButtons;
    public ExercisesUnitPanel unitPanel;
    // lodging
    public GameObject lodgingImage;
    public GameObject treeLodging;

    public List<ExercisesSubject> exercisesSubjects;
    private ExercisesModule exercisesModule;
    /// <summary>
    /// Becomes true once the first homework-list response arrives, whether it succeeded or failed.
    /// After that, OnEnable refreshes the list each time the panel is shown; before that, Start
    /// triggers the first load.
    /// </summary>
    private bool isHomeword = false;

    private Dictionary<int, List<ExercisesPharse>> exercisesPharseDic = null;

    // 目录数据集合
    public List<TreeViewData> datas;

    /// <summary>
    /// Text colours for tree items: offColor for unselected items, onColor for the highlighted unit
    /// or units.
    /// </summary>
    private Color32 offColor = new Color32(22, 22, 22, 255);
    private Color32 onColor = new Color32(12, 127, 149, 255);

    /// <summary>
    /// Handles of the two request coroutines started by InitUnitMould, kept so a newer selection
    /// can stop the responses of an older one.
    /// </summary>
    private Coroutine initUnitMould;
    private Coroutine initUnitPPTAndVideo;

    /// <summary>
    /// Unit ids sent to the module, PPT and reset requests: one id in single mode, or comma-joined
    /// ids in multi mode.
    /// </summary>
    private string mouduleTree = "";

    /// <summary>
    /// Longest item name found so far by getCount. It starts as one space, so only names of two or
    /// more characters replace it.
    /// </summary>
    private string count = " ";

    /// <summary>
    /// Scratch list that InitChildrenId fills with the descendant ids of the clicked item; CallBack
    /// clears it before each use.
    /// </summary>
    public List<int> vs = new List<int>();

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// The unit panel and both loading indicators start hidden each time the panel is enabled.
    /// </summary>
    protected override void OnEnable()
    {
        unitPanel?.gameObject.SetActive(false);
        treeLodging?.SetActive(false);
        lodgingPane?.SetActive(false);

        base.OnEnable();
        Director.isSubject = true;
        // The homework button starts hidden and is shown again only by GetHomeworkList or the
        // subject handler when their conditions hold.
        homeworkButton.SetActive(false);
        // 刷新作业列表
        if (isHomeword)
        {
            // Runs only after the first load has finished; the first load comes from Start.
            GetHomeworkList();
        }
    }

    /// <summary>
    /// Fetches the homework list and hands it to homeworkPane; on failure the pane gets null. The
    /// button appears only when the list is non-empty and SubjectID is both a defined
    /// Constants.Subject value and equal to 3. isHomeword is set in both outcomes, so from then on
    /// OnEnable refreshes the list and Start does not load it again.
    /// </summary>
    private void GetHomeworkList()
    {
        StartCoroutine(WebTools.GetExercisesHomeworkList((bool b, ListData<ExaminationPaperData> data) =>
            {
                if (b)
                {
                    homeworkPane.InitList(data.data);
                    if (data.data.Count > 0 && Enum.IsDefined(typeof(Constants.Subject), Singleton<ExercisesManager>.Instance.SubjectID) && Singleton<ExercisesManager>.Instance.SubjectID == 3)
                    {
                        homeworkButton.SetActive(true);
                    }
                }
                else
                {
                    homeworkPane.InitList(null);
                }

                isHomeword = true;
            }));
    }

    /// <summary>
    /// All action buttons start hidden. SetButtonActive(false) also shows the loading pane until a
    /// module response arrives.
    /// </summary>
    private void Start()
    {
        SetButtonActive(false);
        pptButton.SetActive(false);
        videoButton.SetActive(false);
        InitExamButton(false);
        // With no course list cached yet, the list is fetched and everything is built in the
        // callback. InitLast and InitDropdown both read Data.exercisesCourseList, so they run only
        // after the request reports success. On failure only a dialog is shown and no dropdown is
        // built.
        if (Data.exercisesCourseList == null)
        {
            lodgingImage?.SetActive(true);
            StartCoroutine(WebTools.GetExercisesCourse((bool b, ListData<ExercisesSubject> data) =>
                {
                    if (b)
                    {
                        InitLast();
                        InitDropdown();
                        if (!isHomeword)
                        {
                            Debug.Log("获取作业列表");
                            GetHomeworkList();
                        }
                    }
                    else
                    {
                        CoreEngine.Get.ConfirmDialog("加载失败，请稍后尝试", () =>
                            {
                                CoreEngine.Get.confirmDialog.gameObject.SetActive(false);
                            }, () =>
                            {
                            }, false);
                    }
                }));
        }
        else
        {
            // With a cached course list InitLast is skipped, so IsLast and the last record keep
            // whatever values the manager already holds.
            InitDropdown();
            if (!isHomeword)
            {
                GetHomeworkList();
            }
        }
    }

    /// <summary>
    /// Finds the first grade entry flagged selected == 1. It walks subjects, then their version
    /// lists, then each version's grades, and copies the entry's names and ids into a fresh
    /// ExercisesLastRecordData with IsLast set true. IsLast doubles as the break signal for the two
    /// outer loops. If nothing is flagged, the record stays null and IsLast stays false. Example:
    /// if only the second subject's first version's third grade is flagged, the record holds that
    /// subject's courseName, that version's level and bookName, and that grade's gradeName, baseId
    /// and bookVerId.
    /// </summary>
    private void InitLast()
    {
        Singleton<ExercisesManager>.Instance.IsLast = false;
        Singleton<ExercisesManager>.Instance.ExercisesLastRecordData = null;
        if (Data.exercisesCourseList != null)
        {
            foreach (var item in Data.exercisesCourseList)
            {
                foreach (var item1 in item.ver_list)
                {
                    foreach (var item2 in item1.children)
                    {
                        if (item2.selected == 1)
                        {
                            Singleton<ExercisesManager>.Instance.ExercisesLastRecordData = new ExercisesLastRecordData();
                            Singleton<ExercisesManager>.Instance.ExercisesLastRecordData.courseName = item.courseName;
                            Singleton<ExercisesManager>.Instance.ExercisesLastRecordData.level = item1.level;
                            Singleton<ExercisesManager>.Instance.ExercisesLastRecordData.bookName = item1.bookName;
                            Singleton<ExercisesManager>.Instance.ExercisesLastRecordData.gradeName = item2.gradeName;
                            Singleton<ExercisesManager>.Instance.ExercisesLastRecordData.baseId = item2.baseId;
                            Singleton<ExercisesManager>.Instance.ExercisesLastRecordData.bookVerId = item2.bookVerId;
                            Singleton<ExercisesManager>.Instance.IsLast = true;
                            break;
                        }
                    }
                    if (Singleton<ExercisesManager>.Instance.IsLast)
                    {
                        break;
                    }
                }
                if (Singleton<ExercisesManager>.Instance.IsLast)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Walks the knowledge tree depth-first and replaces count whenever a name is strictly longer,
    /// so on a tie the earlier name wins. Example: the names "ab", "abc" and "xyz" leave count as
    /// "abc".
    /// </summary>
    void getCount(List<ExercisesKnowledge> children)
    {
        foreach (var item in children)
        {
            if (item.name.Length > count.Length)
            {
                count = item.name;
            }
            if (item.children != null && item.children.Count > 0)
            {
                getCount(item.children);
            }
        }
    }

    /// <summary>
    /// Shows or hides the test and exam buttons, calling SetActive only when the state differs.
    /// With isLoding true the loading pane takes the opposite state: hiding the buttons shows the
    /// pane, and showing them hides it. Passing false leaves the pane untouched.
    /// </summary>
    private void SetButtonActive(bool active, bool isLoding = true)
    {
        if (testButton.activeSelf != active)
        {
            testButton.SetActive(active);
        }
        if (examButton.activeSelf != active)
        {
            examButton.SetActive(active);
        }
        if (isLoding)
        {
            lodgingPane.SetActive(!active);
        }
    }

    /// <summary>
    /// 初始化下拉菜单，目录菜单
    /// </summary>
    private void InitDropdown()
    {
        // InitDropdown is called only from Start here, so the tree click handler is attached once
        // per panel instance.
        TreeView.ClickItemEvent += CallBack;
        lodgingImage?.SetActive(false);
        // The order matters: phase reads SubjectID, edition reads PharseId, grade reads
        // PharseData, and InitUnit reads GradeData, each set by the step before.
        InitSubjectDropdown();
        InitPharseDropdown();
        InitEditionDropdown();
        InitGradeDropdown();
        InitUnit();

        Debug.Log(Singleton<ExercisesManager>.Instance.IsOne);
        // isOn is set before oneToggleEvent is attached, so restoring the saved mode does not run
        // oneToggleEvent. In multi mode the loading pane is also hidden here.
        if (Singleton<ExercisesManager>.Instance.IsOne)
        {
            oneTog.isOn = true;
        }
        else
        {
            manyTog.isOn = true;
            lodgingPane.SetActive(false);
        }
        // 不能删除此事件
        oneTog.onValueChanged.RemoveAllListeners();
        oneTog.onValueChanged.AddListener(oneToggleEvent);

        // isExercises is set before the check, so the mistakes notice for exercises == 1 appears
        // at most once while the flag stays true.
        if (!Data.studyRecordData.isExercises)
        {
            Data.studyRecordData.isExercises = true;
            if (Data.studyRecordData.exercises == 1)
            {
                CoreEngine.Get.ConfirmDialog("您的千题百炼存在错题，请前往斩错题订正。", () =>
                {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, () =>
                {
                }, false);
            }
        }
    }

    /// <summary>
    /// 初始化学科下拉列表
    /// </summary>
    private void InitSubjectDropdown()
    {
        // Options and listeners are rebuilt from scratch on every call, so repeated calls neither
        // stack handlers nor duplicate entries. Options follow the order of
        // Data.exercisesCourseList, which is the index onSubjectDropdownValuechanged relies on.
        subjectDropdown.options.Clear();
        subjectDropdown.onValueChanged.RemoveAllListeners();

        TMP_Dropdown.OptionData item1;

        foreach (var item in Data.exercisesCourseList)
        {
            item1 = new TMP_Dropdown.OptionData();
            item1.text = item.courseName;
            subjectDropdown.options.Add(item1);
        }
        // 没操作过下拉
        if (Singleton<ExercisesManager>.Instance.SubjectID < 0)
        {
            // 读取上一次记录
            if (Singleton<ExercisesManager>.Instance.IsLast)
            {
                Singleton<ExercisesManager>.Instance.SubjectID = Singleton<ExercisesManager>.Instance.GetLastSubjectDataId(Singleton<ExercisesManager>.Instance.ExercisesLastRecordData.courseName);
            }
            else
            {
                // Without a last record the first course's id is used, which requires at least one
                // course.
                Singleton<ExercisesManager>.Instance.SubjectID = Data.exercisesCourseList[0].id;
            }
        }
        Debug.Log("   " + Singleton<ExercisesManager>.Instance.SubjectID);
        // SubjectIdx is read from the manager after SubjectID is set. The value is assigned before
        // the listener is attached, so it does not fire onSubjectDropdownValuechanged, and the
        // caption is written directly.
        subjectDropdown.value = Singleton<ExercisesManager>.Instance.SubjectIdx;
        subjectDropdown.captionText.text = subjectDropdown.options[Singleton<ExercisesManager>.Instance.SubjectIdx].text;
        subjectDropdown.onValueChanged.AddListener(onSubjectDropdownValuechanged);
        // Exam buttons are shown only for subject IDs 3 and 2, the two subjects that have their
        // own branch in onExamButton.
        InitExamButton(Singleton<ExercisesManager>.Instance.SubjectID == 3 || Singleton<ExercisesManager>.Instance.SubjectID == 2);
    }
    // 初始学段图等列表
    private void InitPharseDropdown()
    {
        // Option labels are the ExercisesManager.Pharse enum names of the dictionary keys, in the
        // dictionary's enumeration order rather than sorted by id.
        pharseDropdown.options.Clear();
        pharseDropdown.onValueChanged.RemoveAllListeners();

        TMP_Dropdown.OptionData item1;

        foreach (int item in Singleton<ExercisesManager>.Instance.exercisesPharseDic.Keys)
        {
            item1 = new TMP_Dropdown.OptionData();
            item1.text = ((ExercisesManager.Pharse)item).ToString();
            pharseDropdown.options.Add(item1);
        }

        // 没操作过下拉
        if (Singleton<ExercisesManager>.Instance.PharseId < 0)
        {
            // 读取上一次记录
            if (Singleton<ExercisesManager>.Instance.IsLast)
            {
                // The last record's level is parsed as a Pharse name or numeric string; Enum.Parse
                // throws if it matches neither.
                Singleton<ExercisesManager>.Instance.PharseId = (int)Enum.Parse(typeof(ExercisesManager.Pharse), Singleton<ExercisesManager>.Instance.ExercisesLastRecordData.level);
            }
            else
            {
                // Without a record, the first key in enumeration order becomes the phase.
                foreach (int item in Singleton<ExercisesManager>.Instance.exercisesPharseDic.Keys)
                {
                    Singleton<ExercisesManager>.Instance.PharseId = item;
                    break;
                }
            }
        }
        Debug.Log("   " + Singleton<ExercisesManager>.Instance.PharseId);

        // The option is located by its label rather than by PharseId, because option positions
        // follow key order. An id with no matching label gives SingleOrDefault null and IndexOf
        // -1.
        var optionData3 = pharseDropdown.options.Where(x => x.text == ((ExercisesManager.Pharse)Singleton<ExercisesManager>.Instance.PharseId).ToString()).SingleOrDefault();
        pharseDropdown.value = pharseDropdown.options.IndexOf(optionData3);
        pharseDropdown.captionText.text = pharseDropdown.options[pharseDropdown.value].text;

        pharseDropdown.onValueChanged.AddListener(onPharseDropdownValuechanged);
    }

    /// <summary>
    /// Options are the bookName of each entry stored under the current PharseId, so PharseId must
    /// already be a key of exercisesPharseDic. EditionId is a position in that list, defaulting to
    /// 0, and the dropdown value comes from the manager's EditionIdx.
    /// </summary>
    private void InitEditionDropdown()
    {
        editionDropdown.options.Clear();
        editionDropdown.onValueChanged.RemoveAllListeners();

        TMP_Dropdown.OptionData item1;

        foreach (var item in Singleton<ExercisesManager>.Instance.exercisesPharseDic[Singleton<ExercisesManager>.Instance.PharseId])
        {
            item1 = new TMP_Dropdown.OptionData();
            item1.text = item.bookName;
            editionDropdown.options.Add(item1);
        }

        // 没操作过下拉
        if (Singleton<ExercisesManager>.Instance.EditionId < 0)
        {
            // 读取上一次记录
            if (Singleton<ExercisesManager>.Instance.IsLast)
            {
                // The manager turns the last record's bookName into an edition position.
                Singleton<ExercisesManager>.Instance.EditionId = Singleton<ExercisesManager>.Instance.GetLastEditionId(Singleton<ExercisesManager>.Instance.ExercisesLastRecordData.bookName);
            }
            else
            {
                Singleton<ExercisesManager>.Instance.EditionId = 0;
            }
        }
        Debug.Log("   " + Singleton<ExercisesManager>.Instance.EditionId);

        editionDropdown.value = Singleton<ExercisesManager>.Instance.EditionIdx;
        editionDropdown.captionText.text = editionDropdown.options[Singleton<ExercisesManager>.Instance.EditionIdx].text;

        editionDropdown.onValueChanged.AddListener(onEditionDropdownValuechanged);
    }

    private void InitGradeDropdown()
    {
        // Grades come from PharseData.children, which depends on the phase and edition chosen just
        // before. GradeId is a position in that list: 0 by default, or looked up from the last
        // record's baseId.
        gradeDropdown.options.Clear();
        gradeDropdown.onValueChanged.RemoveAllListeners();

        TMP_Dropdown.OptionData item1;

        foreach (var item in Singleton<ExercisesManager>.Instance.PharseData.children)
        {
            item1 = new TMP_Dropdown.OptionData();
            item1.text = item.gradeName;
            gradeDropdown.options.Add(item1);
        }

        // 没操作过下拉
        if (Singleton<ExercisesManager>.Instance.GradeId < 0)
        {
            // 读取上一次记录
            if (Singleton<ExercisesManager>.Instance.IsLast)
            {
                Singleton<ExercisesManager>.Instance.GradeId = Singleton<ExercisesManager>.Instance.GetLastGradeId(Singleton<ExercisesManager>.Instance.ExercisesLastRecordData.baseId);
            }
            else
            {
                Singleton<ExercisesManager>.Instance.GradeId = 0;
            }
        }
        Debug.Log("   " + Singleton<ExercisesManager>.Instance.GradeId);

        gradeDropdown.value = Singleton<ExercisesManager>.Instance.GradeIdx;
        gradeDropdown.captionText.text = gradeDropdown.options[Singleton<ExercisesManager>.Instance.GradeIdx].text;

        gradeDropdown.onValueChanged.AddListener(onGradeDropdownValuechanged);
    }

    /// <summary>
    /// StopAllCoroutines cancels every coroutine this component started, including pending book,
    /// module, PPT and homework requests. A cancelled request never calls back, so a response for
    /// an earlier grade cannot rebuild the tree after the selection has changed.
    /// </summary>
    private void InitUnit()
    {
        // 释放协程
        StopAllCoroutines();
        // Books are cached in OtherInfoManager by the grade's baseId. On a miss the book is
        // fetched, cached and then built; if the fetch fails nothing is built and the previous
        // tree stays in place.
        ExercisesBook book = Singleton<OtherInfoManager>.Instance.GetExercisesBook(Singleton<ExercisesManager>.Instance.GradeData.baseId);
        if (book == null)
        {
            StartCoroutine(WebTools.GetExercisesBook(Singleton<ExercisesManager>.Instance.GradeData.baseId, (bool b, ExercisesBook data) =>
                {
                    if (b)
                    {
                        Singleton<OtherInfoManager>.Instance.AddExercisesBook(data);
                        InitUnitItem(data.data);
                    }
                }));
        }
        else
        {
            InitUnitItem(book.data);
        }
    }

    /// <summary>
    /// 目录菜单点击事件
    /// </summary>
    /// <param name="item"></param>
    private void CallBack(GameObject item)
    {
        // In single mode a click moves the highlight. Clicking the current unit does nothing;
        // otherwise the old item turns offColor and the new one onColor. TreeViewIsEnd records
        // whether the clicked node has no children, which InitUnitMould uses to decide whether to
        // ask for PPT and video.
        TreeViewItem titem = item.GetComponent<TreeViewItem>();
        if (Singleton<ExercisesManager>.Instance.IsOne)
        {
            if (Singleton<ExercisesManager>.Instance.TreeViewItem_Unit == titem.Data.UnitId)
            {
                return;
            }
            TreeView.treeViewItems[Singleton<ExercisesManager>.Instance.TreeViewItem_Unit].text.color = offColor;
            Singleton<ExercisesManager>.Instance.TreeViewItem_Unit = titem.Data.UnitId;
            Singleton<ExercisesManager>.Instance.TreeViewItem_UnitName = titem.Data.Name;
            titem.text.color = onColor;
            Singleton<ExercisesManager>.Instance.TreeViewIsEnd = !(titem._children != null && titem._children.Count > 0);
        }
        else
        {
            // In multi mode a click toggles membership in TreeViewItem_UnitDic: a unit that is
            // already selected is removed and uncoloured.
            if (Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic.Keys.Contains(titem.Data.UnitId))
            {
                titem.text.color = offColor;
                Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic.Remove(titem.Data.UnitId);
            }
            else
            {
                // When the manager's IsHaveChildren check is true for this id, a dialog is shown
                // and the method returns before the selection or the module data change.
                if (Singleton<ExercisesManager>.Instance.IsHaveChildren(titem.Data.UnitId))
                {
                    CoreEngine.Get.ConfirmDialog("所选节点已包含此节点，无需添加", () =>
                    {
                        CoreEngine.Get.confirmDialog.SetActive(false);
                    }, () =>
                    {
                    }, false);
                    return;
                }
                titem.text.color = onColor;

                // The clicked unit is stored with all its descendant ids, and any descendant that
                // was itself selected is dropped and uncoloured. Example: with unit 7 selected,
                // clicking unit 5, whose children are 7 and 8, leaves the dictionary as {5: [7,
                // 8]} with only 5 highlighted.
                vs.Clear();
                InitChildrenId(titem);

                Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic.Add(titem.Data.UnitId, new List<int>());
                Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic[titem.Data.UnitId].AddRange(vs);
                foreach (var item1 in vs)
                {
                    if (Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic.ContainsKey(item1))
                    {
                        TreeView.treeViewItems[item1].text.color = offColor;
                        Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic.Remove(item1);
                    }
                }
            }
        }
        // Every path that changed the selection ends here to refresh the module counts.
        InitUnitMould();
    }

    /// <summary>
    /// Flattens the knowledge tree depth-first into datas, appending each node before its children.
    /// Both Id and UnitId are set to the node id, and ParentId is set to the id passed in by the
    /// caller.
    /// </summary>
    private void InitKnowledge(int Id, List<ExercisesKnowledge> children)
    {
        foreach (var item1 in children)
        {
            TreeViewData temp = new TreeViewData();
            temp.Name = item1.name;
            temp.UnitId = item1.id;
            temp.Id = item1.id;
            temp.ParentId = Id;
            datas.Add(temp);
            if (item1.children != null && item1.children.Count > 0)
            {
                InitKnowledge(temp.Id, item1.children);
            }
        }
    }

    private void InitUnitItem(List<ExercisesKnowledge> tree)
    {
        // datas is replaced rather than appended to. Root units get ParentId 0, and InitKnowledge
        // adds their descendants.
        datas = new List<TreeViewData>();
        // 塞入资源数据
        foreach (var item in tree)
        {
            TreeViewData temp = new TreeViewData();
            temp.Name = item.name;
            temp.UnitId = item.id;
            temp.Id = item.id;
            temp.ParentId = 0;
            datas.Add(temp);
            if (item.children != null && item.children.Count > 0)
            {
                InitKnowledge(temp.Id, item.children);
            }
        }
        // The tree is generated from datas before any of the treeViewItems lookups below.
        TreeView.Data = datas;
        // 生成目录
        TreeView.GenerateTreeView();
        // A stored expand-state map from the manager is applied once and then cleared, so later
        // rebuilds start collapsed; keys absent from this tree are skipped.
        if (Singleton<ExercisesManager>.Instance.treeViewItemDic != null)
        {
            foreach (var item in Singleton<ExercisesManager>.Instance.treeViewItemDic)
            {
                if (TreeView.treeViewItems.ContainsKey(item.Key))
                {
                    TreeView.treeViewItems[item.Key].SetExpanding(item.Value);
                }
            }
            TreeView.RefreshExpand();
            Singleton<ExercisesManager>.Instance.treeViewItemDic = null;
        }
        else
        {
            TreeView.SetIsExpand(false);
        }
        TreeView.RefreshTreeView();
        // 没操作过单元数据
        if (Singleton<ExercisesManager>.Instance.TreeViewItem_Unit < 0)
        {
            // With no unit chosen yet, the first root becomes the single-mode selection, which
            // requires a non-empty tree.
            Singleton<ExercisesManager>.Instance.TreeViewItem_Unit = tree[0].id;
            Singleton<ExercisesManager>.Instance.TreeViewItem_UnitName = tree[0].name;
        }
        // Highlights follow the current mode: the single unit, or every key of the multi-select
        // dictionary.
        if (Singleton<ExercisesManager>.Instance.IsOne)
        {
            TreeView.treeViewItems[Singleton<ExercisesManager>.Instance.TreeViewItem_Unit].text.color = onColor;
        }
        else
        {
            foreach (var item in Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic.Keys)
            {
                TreeView.treeViewItems[item].text.color = onColor;
            }
        }
        InitUnitMould();
    }

    /// <summary>
    /// Both earlier requests are stopped first, so only responses for the current selection update
    /// the buttons.
    /// </summary>
    private void InitUnitMould()
    {
        if (initUnitMould != null)
        {
            StopCoroutine(initUnitMould);
        }
        if (initUnitPPTAndVideo != null)
        {
            StopCoroutine(initUnitPPTAndVideo);
        }
        // Multi mode never shows PPT or video. With nothing selected, the test and exam buttons
        // are hidden without touching the loading pane and no request is sent. Otherwise the keys
        // are joined with commas; for example, keys 5 and 12 give "5,12".
        if (!Singleton<ExercisesManager>.Instance.IsOne)
        {
            pptButton.SetActive(false);
            videoButton.SetActive(false);
            if (Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic.Count <= 0)
            {
                SetButtonActive(false, false);
                return;
            }
            mouduleTree = string.Empty;
            foreach (var item in Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic.Keys)
            {
                mouduleTree += item + ",";
            }
            mouduleTree = mouduleTree.TrimEnd(',');
        }
        else
        {
            // Single mode sends the one unit id. PPT and video are requested only for a leaf unit,
            // and after a successful response their buttons follow the status fields of the
            // manager's Knowledge.
            mouduleTree = Singleton<ExercisesManager>.Instance.TreeViewItem_Unit.ToString();
            if (Singleton<ExercisesManager>.Instance.TreeViewIsEnd)
            {
                // 请求获取PPT和视频
                initUnitPPTAndVideo = StartCoroutine(WebTools.GetExercisesPPT(
                    mouduleTree, (bool b) =>
                    {
                        if (b)
                        {
                            if (Singleton<ExercisesManager>.Instance.Knowledge != null)
                            {
                                pptButton.SetActive(Singleton<ExercisesManager>.Instance.Knowledge.ppt.status == 1);
                                videoButton.SetActive(Singleton<ExercisesManager>.Instance.Knowledge.video.status == 1);
                            }
                        }
                        else
                        {
                            pptButton.SetActive(false);
                            videoButton.SetActive(false);
                            // A failed request clears Knowledge, so the PPT and video handlers
                            // return early.
                            Singleton<ExercisesManager>.Instance.Knowledge = null;
                        }
                    }));
            }
            else
            {
                pptButton.SetActive(false);
                videoButton.SetActive(false);
            }
        }
        Debug.Log(mouduleTree);
        // treeLodging stays visible until the module response arrives, whether it succeeds or
        // fails.
        treeLodging.SetActive(true);
        // 请求获取mould列表
        initUnitMould = StartCoroutine(WebTools.GetExercisesMoudule(
            mouduleTree, (bool b, ExercisesModule data) =>
            {
                // On success the counts are stored, SetButtonActive(true) shows the test and exam
                // buttons and hides the loading pane, and IsResult checks for a finished unit. On
                // failure only the loading pane is hidden.
                if (b)
                {
                    exercisesModule = data;
                    SetButtonActive(true);
                    IsResult();
                }
                else
                {
                    lodgingPane.SetActive(false);
                }
                treeLodging.SetActive(false);
            }));
    }

    /// <summary>
    /// Puts the mode2 count on the test button, then decides whether to offer a restart. Nothing
    /// more happens when mode1, mode2, mode2_number and mode2_next_date are all zero or less.
    /// Otherwise, when both mode1 and mode2_number are zero or less, a confirm dialog offers
    /// ResultUnit. Example: mode1 0, mode2_number 0 and mode2 3 show the dialog; mode1 2 does not.
    /// </summary>
    private void IsResult()
    {
        if (exercisesModule == null)
        {
            return;
        }
        testButton.GetComponentInChildren<TextMeshProUGUI>().text = exercisesModule.mode2.ToString();
        if (exercisesModule.mode1 <= 0 && exercisesModule.mode2 <= 0 && exercisesModule.mode2_number <= 0 && exercisesModule.mode2_next_date <= 0)
        {
            return;
        }
        if (exercisesModule.mode2_number <= 0 && exercisesModule.mode1 <= 0)
        {
            CoreEngine.Get.ConfirmDialog("您已完成本单元的学习，是否重新学习", () =>
            {
                ResultUnit();
            }, () =>
            {
                CoreEngine.Get.confirmDialog.gameObject.SetActive(false);
            }, true);
        }
    }

    /// <summary>
    /// Builds the same unit-id string as InitUnitMould and asks the server to reset those units,
    /// with the loading animation shown until the callback hides it. On success the returned counts
    /// replace exercisesModule. On failure the confirm button calls ResultUnit again, so the user
    /// can retry as often as needed.
    /// </summary>
    private void ResultUnit()
    {
        CoreEngine.Get.confirmDialog.gameObject.SetActive(false);
        PageManager.Get.loadingAniPanel.SetActive(true);
        if (!Singleton<ExercisesManager>.Instance.IsOne)
        {
            if (Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic.Count <= 0)
            {
                return;
            }
            mouduleTree = string.Empty;
            foreach (var item in Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic.Keys)
            {
                mouduleTree += item + ",";
            }
            mouduleTree = mouduleTree.TrimEnd(',');
        }
        else
        {
            mouduleTree = Singleton<ExercisesManager>.Instance.TreeViewItem_Unit.ToString();
        }
        Debug.Log(mouduleTree);
        StartCoroutine(WebTools.SaveExercisesUnit(
            mouduleTree, (bool b, ExercisesModule data) =>
            {
                PageManager.Get.loadingAniPanel.SetActive(false);
                if (b)
                {
                    exercisesModule = data;
                    CoreEngine.Get.ConfirmDialog("重置成功", () =>
                    {
                        CoreEngine.Get.confirmDialog.gameObject.SetActive(false);
                    }, () =>
                    {
                    }, false);
                }
                else
                {
                    CoreEngine.Get.ConfirmDialog("重置失败", () =>
                    {
                        ResultUnit();
                    }, () =>
                    {
                        CoreEngine.Get.confirmDialog.gameObject.SetActive(false);
                    }, true);
                }
            }));
    }

    #region 选项改变事件
    /// <summary>
    /// Index i maps to course i because InitSubjectDropdown built the options in list order;
    /// out-of-range indexes are ignored. Any manual change clears IsLast, so the cascaded Init
    /// calls below fall back to defaults instead of the last record.
    /// </summary>
    private void onSubjectDropdownValuechanged(int index)
    {
        if (index < 0 || index >= Data.exercisesCourseList.Count)
        {
            return;
        }
        if (Singleton<ExercisesManager>.Instance.IsLast)
        {
            Singleton<ExercisesManager>.Instance.IsLast = false;
        }

        // 学科
        Singleton<ExercisesManager>.Instance.SubjectID = Data.exercisesCourseList[index].id;
        // Once the homework list has loaded, the button is re-evaluated for the new subject using
        // the same rule as GetHomeworkList.
        if (isHomeword)
        {
            homeworkButton.SetActive(false);
            if (homeworkPane.GetExaminationListCount() > 0 && Enum.IsDefined(typeof(Constants.Subject), Singleton<ExercisesManager>.Instance.SubjectID) && Singleton<ExercisesManager>.Instance.SubjectID == 3)
            {
                homeworkButton.SetActive(true);
            }
        }
        // 学段
        Singleton<ExercisesManager>.Instance.PharseId = -1;
        // Setting each lower level to -1 before its Init call makes that dropdown pick its
        // default: the first phase key, then edition 0 and grade 0.
        InitPharseDropdown();
        // 版本
        Singleton<ExercisesManager>.Instance.EditionId = -1;
        InitEditionDropdown();
        // 年级
        Singleton<ExercisesManager>.Instance.GradeId = -1;
        InitGradeDropdown();
        // 重置
        Singleton<ExercisesManager>.Instance.ExercisesUnit = null;
        // The unit selection is wiped in both modes before InitUnit rebuilds the tree, so
        // InitUnitItem picks the first root again.
        Singleton<ExercisesManager>.Instance.TreeViewItem_Unit = -1;
        Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic.Clear();
        InitUnit();
        InitExamButton(Singleton<ExercisesManager>.Instance.SubjectID == 3 || Singleton<ExercisesManager>.Instance.SubjectID == 2);
    }
    private void onPharseDropdownValuechanged(int index)
    {
        if (index < 0 || index >= pharseDropdown.options.Count)
        {
            return;
        }
        if (Singleton<ExercisesManager>.Instance.IsLast)
        {
            Singleton<ExercisesManager>.Instance.IsLast = false;
        }

        // The phase id comes from the option text. The three fixed labels map to 0, 1 and 2, and
        // any other label falls back to the first key of exercisesPharseDic. Edition and grade are
        // then reset to their defaults and the unit tree is reloaded.
        int id = 0;
        var option = pharseDropdown.options[index].text;
        switch (option)
        {
            case "小学":
                id = 0;
                break;
            case "初中":
                id = 1;
                break;
            case "高中":
                id = 2;
                break;
            default:
                foreach (int item1 in Singleton<ExercisesManager>.Instance.exercisesPharseDic.Keys)
                {
                    id = item1;
                    break;
                }
                break;
        }
        // 学段
        Singleton<ExercisesManager>.Instance.PharseId = id;
        // 版本
        Singleton<ExercisesManager>.Instance.EditionId = -1;
        InitEditionDropdown();
        // 年级
        Singleton<ExercisesManager>.Instance.GradeId = -1;
        InitGradeDropdown();
        // 重置
        Singleton<ExercisesManager>.Instance.ExercisesUnit = null;
        Singleton<ExercisesManager>.Instance.TreeViewItem_Unit = -1;
        Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic.Clear();
        InitUnit();
    }
    private void onEditionDropdownValuechanged(int index)
    {
        // The bound is the number of editions under the current phase, matching the options
        // InitEditionDropdown created; the index itself becomes EditionId.
        if (index < 0 || index >= Singleton<ExercisesManager>.Instance.exercisesPharseDic[Singleton<ExercisesManager>.Instance.PharseId].Count)
        {
            return;
        }
        if (Singleton<ExercisesManager>.Instance.IsLast)
        {
            Singleton<ExercisesManager>.Instance.IsLast = false;
        }

        // 版本
        Singleton<ExercisesManager>.Instance.EditionId = index;
        // 年级
        Singleton<ExercisesManager>.Instance.GradeId = -1;
        InitGradeDropdown();
        // 重置
        Singleton<ExercisesManager>.Instance.ExercisesUnit = null;
        Singleton<ExercisesManager>.Instance.TreeViewItem_Unit = -1;
        Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic.Clear();
        InitUnit();
    }
    private void onGradeDropdownValuechanged(int index)
    {
        // The bound is the grade count of PharseData. The index becomes GradeId, and only the unit
        // tree is reloaded.
        if (index < 0 || index >= Singleton<ExercisesManager>.Instance.PharseData.children.Count)
        {
            return;
        }
        if (Singleton<ExercisesManager>.Instance.IsLast)
        {
            Singleton<ExercisesManager>.Instance.IsLast = false;
        }

        // 年级
        Singleton<ExercisesManager>.Instance.GradeId = index;
        // 重置
        Singleton<ExercisesManager>.Instance.ExercisesUnit = null;
        Singleton<ExercisesManager>.Instance.TreeViewItem_Unit = -1;
        Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic.Clear();
        InitUnit();
    }

    /// <summary>
    /// 作业
    /// </summary>
    public void onHomeworkButtonClicked()
    {
        // The pane is initialised before it is made visible.
        homeworkPane.Init();
        homeworkPane.gameObject.SetActive(true);
    }

    /// <summary>
    /// 错题
    /// </summary>
    public void onMistakesButtonCilcked()
    {
        Data.isExaminationScore = false;
        // The current page is stored in Director.lastMistakesPage before switching to the mistakes
        // page.
        Director.lastMistakesPage = PageManager.Get._currentPage;
        PageManager.Get.ChangePage(Constants.AppPage.ExercisesMistakes, false, false);
    }
    /// <summary>
    /// 练习
    /// </summary>
    public void onExamButtonCilcked()
    {
        // Nothing happens until module counts have arrived, and with no mode1 items left a notice
        // is shown instead. Otherwise Mold 1 and the tree state are handed to the manager before
        // ExercisesScene loads.
        if (exercisesModule == null)
        {
            return;
        }
        if (exercisesModule.mode1 <= 0)
        {
            CoreEngine.Get.ConfirmDialog("您已完成全部学习内容", () =>
            {
                CoreEngine.Get.confirmDialog.gameObject.SetActive(false);
            }, () =>
            {
            }, false);
            return;
        }

        // 进入练习
        Singleton<ExercisesManager>.Instance.Mold = 1;
        Singleton<ExercisesManager>.Instance.InitTreeViewDic(TreeView.treeViewItems);
        SceneManager.LoadScene("ExercisesScene");
    }
    /// <summary>
    /// PPT
    /// </summary>
    public void onPPTButtonCilcked()
    {
        // Requires Knowledge from the PPT request and a non-empty link. Mold 3 is then set and the
        // tree state saved before ExercisesScene loads.
        if (Singleton<ExercisesManager>.Instance.Knowledge == null)
        {
            return;
        }
        if (Singleton<ExercisesManager>.Instance.Knowledge.ppt.link == null || Singleton<ExercisesManager>.Instance.Knowledge.ppt.link == "")
        {
            return;
        }
        Singleton<ExercisesManager>.Instance.Mold = 3;
        Singleton<ExercisesManager>.Instance.InitTreeViewDic(TreeView.treeViewItems);
        SceneManager.LoadScene("ExercisesScene");
    }
    /// <summary>
    /// 视频
    /// </summary>
    public void onVideoButtonCilcked()
    {
        // Applies the same checks to the video link. The link goes to VideoManager with an empty
        // name, Mold 4 is set, and the VideoGame scene is loaded instead of ExercisesScene.
        if (Singleton<ExercisesManager>.Instance.Knowledge == null)
        {
            return;
        }
        if (Singleton<ExercisesManager>.Instance.Knowledge.video.link == null || Singleton<ExercisesManager>.Instance.Knowledge.video.link == "")
        {
            return;
        }
        Singleton<ExercisesManager>.Instance.Mold = 4;
        Singleton<ExercisesManager>.Instance.InitTreeViewDic(TreeView.treeViewItems);
        Singleton<VideoManager>.Instance.url = Singleton<ExercisesManager>.Instance.Knowledge.video.link;
        Singleton<VideoManager>.Instance.name = "";
        SceneManager.LoadScene("VideoGame");
    }
    /// <summary>
    /// 测试
    /// </summary>
    public void onTestButtonCilcked()
    {
        if (exercisesModule == null)
        {
            return;
        }
        // difStr starts as the completion notice and has the next available time appended when the
        // test is locked.
        string difStr = "您已完成全部学习内容";
        if (exercisesModule.mode2 <= 0)
        {
            CoreEngine.Get.ConfirmDialog(difStr, () =>
            {
                CoreEngine.Get.confirmDialog.gameObject.SetActive(false);
            }, () =>
            {
            }, false);
            return;
        }
        // A mode2_next_date whose decimal form has exactly 10 digits is converted by
        // Tools.GetDateTime and appended as year-month-day hour:minute, with two-digit padding so
        // that month 3 and minute 5 print as 03 and 05; the test is then not started. Any other
        // length, including 0, lets the test start.
        if (exercisesModule.mode2_next_date.ToString().Length == 10)
        {
            var gottime = Tools.GetDateTime(exercisesModule.mode2_next_date.ToString());
            difStr += "，下次可练习时间：" + gottime.Year + "-" + gottime.Month.ToString("00") + "-" + gottime.Day.ToString("00") + " " + gottime.Hour.ToString("00") + ":" + gottime.Minute.ToString("00");

            CoreEngine.Get.ConfirmDialog(difStr, () =>
            {
                CoreEngine.Get.confirmDialog.gameObject.SetActive(false);
            }, () =>
            {
            }, false);
            return;
        }

        // 进入测试
        Singleton<ExercisesManager>.Instance.Mold = 2;
        // Mold 2 marks a test before the tree state is saved and ExercisesScene loads.
        Singleton<ExercisesManager>.Instance.InitTreeViewDic(TreeView.treeViewItems);
        SceneManager.LoadScene("ExercisesScene");
    }

    /// <summary>
    /// 单/多选择
    /// </summary>
    /// <param name="b"></param>
    public void oneToggleEvent(bool b)
    {
        // Both selections are kept while switching modes. Single mode uncolours the multi-select
        // keys and highlights TreeViewItem_Unit, and multi mode does the reverse, so switching
        // back restores the earlier highlights. The module data is then reloaded for the new mode.
        Singleton<ExercisesManager>.Instance.IsOne = b;

        if (b)
        {
            foreach (var item in Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic.Keys)
            {
                TreeView.treeViewItems[item].text.color = offColor;
            }
            TreeView.treeViewItems[Singleton<ExercisesManager>.Instance.TreeViewItem_Unit].text.color = onColor;
        }
        else
        {
            TreeView.treeViewItems[Singleton<ExercisesManager>.Instance.TreeViewItem_Unit].text.color = offColor;
            foreach (var item in Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic.Keys)
            {
                TreeView.treeViewItems[item].text.color = onColor;
            }
        }
        InitUnitMould();
    }
    #endregion
    /// <summary>
    /// 初始化多选是子级ID
    /// </summary>
    /// <param name="treeVIew"></param>
    private void InitChildrenId(TreeViewItem treeVIew)
    {
        // Collects every descendant id of the item into vs depth-first, skipping ids already
        // present; the item's own id is not added. The caller must clear vs first.
        if (treeVIew._children != null)
        {
            foreach (var item in treeVIew._children)
            {
                if (!vs.Contains(item.Data.Id))
                {
                    vs.Add(item.Data.Id);
                }
                InitChildrenId(item);
            }
        }
    }

    public void onExamButton(int mold)
    {
        // ExamMold is stored first for every mold. Mold 0 opens the unit panel; any other mold
        // goes by subject, and subjects other than 3 and 2 do nothing further.
        Singleton<ExercisesManager>.Instance.ExamMold = mold;
        if (mold == 0)
        {
            unitPanel.gameObject.SetActive(true);
        }
        else
        {
            if (Singleton<ExercisesManager>.Instance.SubjectID == 3)
            {
                // The download controller is found by name under the object named Canvas, so both
                // must exist in the loaded scene. A fresh paper is named from subject, book and
                // grade, with one suffix for mold 1 and another for any other mold, and the
                // previous record is cleared before loading starts.
                Exam_DownLoadAssetsCtrl downLoadCtrl = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
                downLoadCtrl.InitSlider();
                downLoadCtrl.gameObject.SetActive(true);
                ExaminationManager.Get.examinationPaperData = new ExaminationPaperData();
                ExaminationManager.Get.examinationPaperData.tpName = Singleton<ExercisesManager>.Instance.SubjectData.courseName + Singleton<ExercisesManager>.Instance.PharseData.bookName + Singleton<ExercisesManager>.Instance.GradeData.gradeName + (mold == 1 ? "期中测试" : " 期末测试");
                ExaminationManager.Get.examinationRecordData = null;
                downLoadCtrl.LoadSubjectExamination(-1, false,null,null);
            }
            else if (Singleton<ExercisesManager>.Instance.SubjectID == 2)
            {
                // 进入千题英语试卷
                Singleton<ExercisesManager>.Instance.Mold = 5;
                // Mold 5 is set for subject 2 before the tree state is saved and ExercisesScene
                // loads.
                Singleton<ExercisesManager>.Instance.InitTreeViewDic(TreeView.treeViewItems);
                SceneManager.LoadScene("ExercisesScene");
            }
        }
    }

    //考试type列表上开按钮
    private void InitExamButton(bool b)
    {
        // Shows or hides every exam-type button together.
        for (int i = 0; i < examButtons.Length; i++)
        {
            examButtons[i].SetActive(b);
        }
    }
}
