/*
 * Builds the unit screen: a drop-down of a book's units (or of course-book sections for the FENG
 * version) and a set of activity items for the selected one. OnEnable reads the chosen version
 * from Data.courseObj and hands off to a builder (Init, InitBBC, InitGer or InitNCV). Each builder
 * destroys the previous item copies and clones fresh ones from the unitItem template.
 * InitGameTypeButtonClick then filters the items by the index kept in Director.unitType and swaps
 * the chooser pane for the item view. Data.currentUnit and Data.openCourseBookSectionIdx carry the
 * selection, and web coroutines fill in scores and section items after the build.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class UnitPanel : MonoBehaviour
{
    /// <summary>
    /// Shows the book name, or the section set title in the FENG layout; Init also passes its text
    /// to both basic-book buttons.
    /// </summary>
    public TextMeshProUGUI titText;
    /// <summary>
    /// Its RectTransform is handed to Tools.UpdateLayout after item sets change.
    /// </summary>
    public Transform units;
    /// <summary>
    /// Template cloned once per unit or section in the drop-down. InitUnit puts the copies under
    /// unitContent, and InitUnitButton puts them under the template's own parent.
    /// </summary>
    public Button unitButton;
    public Transform unitContent;
    /// <summary>
    /// Drop-down list. onButtonClicked toggles it, and it is hidden after every selection and every
    /// rebuild of the list.
    /// </summary>
    public GameObject unitScrollViewl;
    /// <summary>
    /// Shown together with the shortcut items. InitGameTypeButtonClick keeps it on only while some
    /// direct child of the item container is active.
    /// </summary>
    public GameObject unitImage;
    /// <summary>
    /// Copy i is named i. Click handlers look up the previously selected copy through
    /// Data.currentUnit or Data.openCourseBookSectionIdx, so those values must be valid indexes
    /// into this list.
    /// </summary>
    public List<Button> unitButtonList;

    /// <summary>
    /// Shows the current unit or section name. Its parent is made visible in the default and
    /// MD3/TKP layouts.
    /// </summary>
    public TextMeshProUGUI onUnitText;

    /// <summary>
    /// Template for activity items. It is never changed itself; copies go into its own parent, into
    /// ipaItem's parent or into ncvContent.
    /// </summary>
    public UnitItem unitItem;
    /// <summary>
    /// Unit record for Data.currentUnit. Each builder and InitExtend reassign it.
    /// </summary>
    public BookWordData.UnitWordStruct unitWord;
    /// <summary>
    /// Every item copy from the last builder, in creation order. InitGer's callback and
    /// onYesButtonClicked read entries by position, and sibling reordering in Init does not change
    /// this order.
    /// </summary>
    public List<UnitItem> unitItemList;

    /// <summary>
    /// Template for course-book description items. Its parent is shown when descriptions arrive and
    /// hidden by InitGameTypeButtonClick.
    /// </summary>
    public CourseUnitItem highUnitItem;
    /// <summary>
    /// Empty-state object, shown when a section returns no descriptions.
    /// </summary>
    public GameObject noImage;
    /// <summary>
    /// Description copies made by InitButton; ClearButton destroys them before each request.
    /// </summary>
    List<CourseUnitItem> highUnitItemList;

    /// <summary>
    /// Shows the mastery percentage from CalculateScores, and is hidden in layouts that have no
    /// such figure.
    /// </summary>
    public TextMeshProUGUI scoreText;

    //三色图标扩展弹出窗口
    public GameObject extendImage;
    /// <summary>
    /// Title of the popup, built in InitExtend from the element kind and the game type.
    /// </summary>
    public TextMeshProUGUI extendTitText;
    /// <summary>
    /// Template for popup rows; InitExtend clones it into its own parent.
    /// </summary>
    public UnitItem extendUnitItem;

    public BookPlanObj bookPlanObj;

    public GameObject hintObj;

    /// <summary>
    /// Basic-book button. InitGameTypeButtonClick shows it for indexes 4 and 5; Init moves it after
    /// all items.
    /// </summary>
    public BasicUnitItem emphasisButton;

    /// <summary>
    /// Basic-book button. InitGameTypeButtonClick shows it for indexes 3 and 4.
    /// </summary>
    public BasicUnitItem examButton;

    /// <summary>
    /// Shortcut shown for game-type indexes 3 to 5 and hidden for all others.
    /// </summary>
    public GameObject bookButton;

    /// <summary>
    /// Copied from Data.openBasicBook on each enable.
    /// </summary>
    public BasicBookData openBasicBookUnit = null;
 
    // 基础词书新增---begin
    public GameObject unitsPane;
    /// <summary>
    /// Item view. OnEnable, InitGameTypeButtonClick and onBackButtonCilcked keep exactly one of
    /// this and unitsPane active.
    /// </summary>
    public GameObject unitItemsScrollViewl;

    /// <summary>
    /// Besides being a shortcut, its parent is the container for the MD3/TKP items and is shown or
    /// hidden with the shortcuts.
    /// </summary>
    public GameObject ipaItem;
    public GameObject alphabetItem;
    public GameObject nullItem;

    /// <summary>
    /// Copied from Data.BasicBookList on each enable.
    /// </summary>
    public List<BasicBookData> closeBasicBookUnit;
    // 基础词书新增---end

    public GameObject ncvContent;
    /// <summary>
    /// Set by Init when the open basic book grants the current unit. In that mode the pre- and
    /// post-test items are replaced by the emphasis and exam buttons.
    /// </summary>
    public bool isBasicBook;
    /// <summary>
    /// Sums of the bookNum and planNum of the items Init or InitBBC creates, reset to zero at the
    /// start of each build; CalculateScores turns them into the percentage.
    /// </summary>
    private int bookNum = 0;
    private int planNum = 0;
    /// <summary>
    /// Incremented by each GetCourseBookSection call, so a reply can tell whether it still belongs
    /// to the newest request.
    /// </summary>
    private int courseBookRequestId = 0;
    /// <summary>
    /// Popup rows made by InitExtend, destroyed on its next call.
    /// </summary>
    List<UnitItem> extendUnitItemList;

    // Start is called before the first frame update
    void Start()
    {
        // Unity calls Start after the first OnEnable, so on the first activation OnEnable runs
        // before this assignment.
        bookPlanObj = Data.bookPlanObj;
    }

    private void Update()
    {

    }

    /// <summary>
    /// Runs each time the panel is shown. It resets the shortcut and popup objects, then rebuilds
    /// everything for the version chosen in Data.courseObj.
    /// </summary>
    private void OnEnable()
    {
        ipaItem?.SetActive(false);
        alphabetItem?.SetActive(false);
        nullItem?.SetActive(false);
        bookButton?.SetActive(false);
        unitImage?.SetActive(false);
        
        // Basic-book data is re-read from Data on every enable, so changes made elsewhere are
        // picked up.
        closeBasicBookUnit = Data.BasicBookList;
        openBasicBookUnit = Data.openBasicBook;

        emphasisButton.gameObject.SetActive(false);
        examButton.gameObject.SetActive(false);
        
        CircleMamager.Get.ChangeCircle(CircleType.UNIT);
        PageManager.Get.loadBookPanel.SetActive(false);
        hintObj.SetActive(false);
        extendImage.SetActive(false);
        ncvContent?.SetActive(false);
        // Every version except FENG uses a unit book. FENG lists course-book sections fetched from
        // the web instead.
        if (Data.courseObj.chosenversion != "FENG")
        {
            noImage.SetActive(false);
            ClearButton();
            // The title comes from the chosen version and that version's chosen grade.
            titText.text = Tools.GetBookName(Data.courseObj.chosenversion, Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade, true);
            // Both calls come before the builders, which read the unit list from
            // Data.bookWordData. The plan key joins course id, version and grade with underscores:
            // "c", "v" and "g" give "c_v_g".
            Data.LoadBookData(Data.courseObj.courseid, Data.courseObj.chosenversion, Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
            Data.FindBookPlan(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);

            // BBC, GER and NCV/MEQ go straight to the item view with no game-type chooser. Each
            // builder clamps Data.currentUnit to 0 or above before InitUnit highlights and indexes
            // with it.
            if (Data.courseObj.chosenversion == "BBC")
            {
                if (unitsPane.activeSelf)
                {
                    unitsPane.SetActive(false);
                }
                if (!unitItemsScrollViewl.activeSelf)
                {
                    unitItemsScrollViewl.SetActive(true);
                }

                InitBBC();
                InitUnit();
                CalculateBBCScores();

                // Only BBC refreshes the layout here; InitNCV and InitGameTypeButtonClick start
                // their own refresh.
                StartCoroutine(Tools.UpdateLayout(units.GetComponent<RectTransform>()));
            }
            else if (Data.courseObj.chosenversion == "GER")
            {
                if (unitsPane.activeSelf)
                {
                    unitsPane.SetActive(false);
                }
                if (!unitItemsScrollViewl.activeSelf)
                {
                    unitItemsScrollViewl.SetActive(true);
                }
                // GER shows no mastery figure; InitGer hides scoreText itself.
                InitGer();
                InitUnit();
            }
            else if (Data.courseObj.chosenversion == "NCV" || Data.courseObj.chosenversion == "MEQ")
            {
                if (unitsPane.activeSelf)
                {
                    unitsPane.SetActive(false);
                }
                if (!unitItemsScrollViewl.activeSelf)
                {
                    unitItemsScrollViewl.SetActive(true);
                }
                InitNCV();
                InitUnit();
            }
            else if (Data.courseObj.chosenversion == "MD3"|| Data.courseObj.chosenversion == "TKP")
            {
                // MD3 and TKP hide the mastery figure and always open filtered by a fixed index: 6
                // for MD3, 7 for TKP.
                scoreText.gameObject.SetActive(false);
                onUnitText.transform.parent.gameObject.SetActive(true);
                if (unitsPane.activeSelf)
                {
                    unitsPane.SetActive(false);
                }
                if (!unitItemsScrollViewl.activeSelf)
                {
                    unitItemsScrollViewl.SetActive(true);
                }
                // The index is stored before Init, so Init's own check at its end already filters
                // with it; the call below then applies it once more.
                Director.unitType = 6;
                if(Data.courseObj.chosenversion == "TKP")
                {
                    Director.unitType = 7;
                }
                Init();
                InitUnit();

                InitGameTypeButtonClick(Director.unitType);
            }
            else
            {
                // Default layout: a full Init plus the mastery percentage from the sums Init
                // leaves in bookNum and planNum.
                onUnitText.transform.parent.gameObject.SetActive(true);
                Init();
                InitUnit();
                CalculateScores();
               // A negative index is what onBackButtonCilcked stores when it returns to unitsPane,
               // so the chooser pane is shown. Otherwise the stored filter is reapplied.
               if (Director.unitType < 0)
                {
                    if (!unitsPane.activeSelf)
                    {
                        unitsPane.SetActive(true);
                    }
                    if (unitItemsScrollViewl.activeSelf)
                    {
                        unitItemsScrollViewl.SetActive(false);
                    }
                }
                else
                {
                    if (unitsPane.activeSelf)
                    {
                        unitsPane.SetActive(false);
                    }
                    if (!unitItemsScrollViewl.activeSelf)
                    {
                        unitItemsScrollViewl.SetActive(true);
                    }
                    InitGameTypeButtonClick(Director.unitType);
                }
            }
            // One-shot flag: the popup opens for this enable only and the flag is cleared at once.
            if (Director.isExtend)
            {
                InitExtend();
                Director.isExtend = false;
            }
        }
        else
        {
            // FENG path. The unit item list is cleared, and the drop-down lists the sections of
            // Data.openCourseBookSection.
            InitUnitItemList();
            if (unitsPane.activeSelf)
            {
                unitsPane.SetActive(false);
            }
            if (!unitItemsScrollViewl.activeSelf)
            {
                unitItemsScrollViewl.SetActive(true);
            }
            titText.text = Data.openCourseBookSection.title;
            // Data.openCourseBookSectionIdx must be a valid index into the section list.
            onUnitText.text = Data.openCourseBookSection.section[Data.openCourseBookSectionIdx].title;
            Debug.Log(unitsPane.activeSelf);
            InitUnitButton();

            scoreText.gameObject.SetActive(false);

            // Fetches the descriptions of the current section; the items appear when the reply
            // arrives.
            GetCourseBookSection();

            StartCoroutine(Tools.UpdateLayout(units.GetComponent<RectTransform>()));
            Debug.Log(unitsPane.activeSelf);
        }
    }

    /// <summary>
    /// Destroys every description copy and empties the list, creating the list on first use.
    /// </summary>
    void ClearButton()
    {
        if (highUnitItemList == null)
        {
            highUnitItemList = new List<CourseUnitItem>();
        }
        for (int i = 0; i < highUnitItemList.Count; i++)
        {
            Destroy(highUnitItemList[i].gameObject);
        }
        highUnitItemList.Clear();
    }

    public void GetCourseBookSection()
    {
        // Old descriptions are removed before the request, so the list stays empty until the reply
        // arrives.
        ClearButton();

        // The section index is read when the request starts. Only the reply to the latest request
        // is used, so a reply for a section the user has already left adds no items.
        int requestId = ++courseBookRequestId;
        StartCoroutine(WebTools.GetCourseBookDesc(Data.openCourseBookSection.section[Data.openCourseBookSectionIdx].sid, (data, b) =>
        {
            if (requestId != courseBookRequestId)
            {
                return;
            }
            if (!b)
            {
                // Failure retries a second later, unless another request has started meanwhile.
                StartCoroutine(Tools.TimeIenumerator(1f, () => { if (requestId == courseBookRequestId) GetCourseBookSection(); }));
                return;
            }
            InitButton(data);
        }));
    }

    /// <summary>
    /// Creates one description copy per entry, or shows noImage when the list is empty.
    /// Data.openCourseBookDesc is cleared first in both cases.
    /// </summary>
    void InitButton(List<CourseBookDesc> courseBookDescList)
    {
        Data.openCourseBookDesc = null;
        if (courseBookDescList.Count > 0)
        {
            noImage.gameObject.SetActive(false);
            highUnitItem.transform.parent.gameObject.SetActive(true);
            foreach (var item in courseBookDescList)
            {
                // Each copy goes under the template's parent, and Init receives its description
                // before the copy is shown.
                var obj = Instantiate(highUnitItem, highUnitItem.transform.parent);
                obj.Init(item);
                obj.gameObject.SetActive(true);
                highUnitItemList.Add(obj);
            }

        }
        else
        {
            noImage.gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Rebuilds the drop-down with one button per unit in Data.bookWordData. A click selects that
    /// unit and reruns the builder for the current version.
    /// </summary>
    public void InitUnit()
    {
        if (unitButtonList == null)
        {
            unitButtonList = new List<Button>();
        }
        // Previous buttons are destroyed first, so calling this again does not duplicate entries.
        for (int i = 0; i < unitButtonList.Count; i++)
        {
            Destroy(unitButtonList[i].gameObject);
        }
        unitButtonList.Clear();
        var cnt = Data.bookWordData.units.Count;
        for (int i = 0; i < cnt; i++)
        {
            var obj = Instantiate(unitButton, unitContent);
            unitButtonList.Add(obj);

            // In C#, a for loop's variable is one variable shared by all iterations, so a lambda
            // capturing i would see its final value. The index is stored in the object name and
            // parsed back on click.
            obj.gameObject.name = i.ToString();
            obj.GetComponentInChildren<TextMeshProUGUI>().text = Data.bookWordData.units[i].unitname;
            obj.onClick.AddListener(() =>
            {
                // The old selection is greyed before Data.currentUnit changes, which requires the
                // old value to index this list.
                unitButtonList[Data.currentUnit].GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.2f, 0.2f, 0.2f);
                Data.currentUnit = int.Parse(obj.gameObject.name);

                obj.GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.6235294f, 0.8078431f, 0.2156863f);
                // Same version dispatch as OnEnable, but without InitUnit, so the drop-down itself
                // is kept.
                if(Data.courseObj.chosenversion == "BBC")
                {
                    InitBBC();
                    CalculateBBCScores();
                }
                else if(Data.courseObj.chosenversion == "GER")
                {
                    InitGer();
                }
                else if(Data.courseObj.chosenversion == "NCV" || Data.courseObj.chosenversion == "MEQ")
                {
                    InitNCV();
                }
                else if (Data.courseObj.chosenversion == "MD3"|| Data.courseObj.chosenversion == "TKP")
                {
                    Init();
                }
                else
                {
                    Init();
                    CalculateScores();
                }


                // Selecting a unit closes the drop-down.
                unitScrollViewl.SetActive(false);
            });

            // The entry for the current unit starts highlighted, with a different green than the
            // click handler uses.
            if (i == Data.currentUnit)
            {
                obj.GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.07058824f, 0.8078431f, 0.2156863f);
            }

            obj.gameObject.SetActive(true);
            
        }
        unitScrollViewl.SetActive(false);

    }

    /// <summary>
    /// FENG counterpart of InitUnit. It lists the sections of Data.openCourseBookSection, and a
    /// click changes Data.openCourseBookSectionIdx and refetches that section's descriptions.
    /// </summary>
    private void InitUnitButton()
    {
        if (unitButtonList == null)
        {
            unitButtonList = new List<Button>();
        }
        for (int i = 0; i < unitButtonList.Count; i++)
        {
            Destroy(unitButtonList[i].gameObject);
        }
        unitButtonList.Clear();
        var cnt = Data.openCourseBookSection.section.Count;

        for (int i = 0; i < cnt; i++)
        {
            var obj = Instantiate(unitButton, unitButton.transform.parent);
            unitButtonList.Add(obj);

            obj.gameObject.name = i.ToString();
            obj.GetComponentInChildren<TextMeshProUGUI>().text = Data.openCourseBookSection.section[i].title;
            obj.onClick.AddListener(() =>
            {
                // The old highlight is cleared by the stored index before it is overwritten with
                // the parsed name.
                unitButtonList[Data.openCourseBookSectionIdx].GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.2f, 0.2f, 0.2f);
                Data.openCourseBookSectionIdx = int.Parse(obj.gameObject.name);
                onUnitText.text = Data.openCourseBookSection.section[Data.openCourseBookSectionIdx].title;
                
                obj.GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.6235294f, 0.8078431f, 0.2156863f);

                unitScrollViewl.SetActive(false);

                // The refetch bumps the request id, so a reply for the previously shown section is
                // ignored.
                GetCourseBookSection();
            });

            if (i == Data.openCourseBookSectionIdx)
            {
                obj.GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.07058824f, 0.8078431f, 0.2156863f);
            }

            obj.gameObject.SetActive(true);

        }
        unitScrollViewl.SetActive(false);
    }

    /// <summary>
    /// Default builder. It clears the items, then adds a pre-test, three items (speaking,
    /// listening, reading) for each content kind the unit has, and a post-test, summing bookNum and
    /// planNum along the way. MD3/TKP get extra video, word and passage items first.
    /// </summary>
    public void Init()
    {
        emphasisButton.gameObject.SetActive(false);
        examButton.gameObject.SetActive(false);
        InitUnitItemList();
        // A negative current unit is treated as unit 0, and the value is written back to Data.
        if (Data.currentUnit < 0)
        {
            Data.currentUnit = 0;
        }
        unitWord = Data.bookWordData.units[Data.currentUnit];

        // These items go under ipaItem's parent, not the regular item container, and carry
        // powerbadgesNum 7 or higher.
        if (Data.courseObj.chosenversion == "MD3"|| Data.courseObj.chosenversion == "TKP")
        {
            for (int i = 0; i < unitWord.videos.Count; i++)
            {
                var obj = Instantiate(unitItem, ipaItem.transform.parent);
                unitItemList.Add(obj);
                // InitGameTypeButtonClick's branch for indexes above 2 leaves items with
                // powerbadgesNum 7 or more untouched, so they stay visible under any such filter.
                obj.powerbadgesNum = 7;
                obj.nameText.text = "视频" + (i + 1);
                obj.planImage.sprite = Resources.Load<Sprite>("Units_1/VIDEO");
                obj.bgImage.sprite = obj.planImage.sprite;
                obj.scoreText.transform.parent.parent.gameObject.SetActive(false);
                obj.gameObject.SetActive(true);
                obj.diaId = unitWord.videos[i];
            }
            // A single word item stands for all of the unit's words.
            if(unitWord.words.Count > 0)
            {
                var obj = Instantiate(unitItem, ipaItem.transform.parent);
                unitItemList.Add(obj);
                obj.nameText.text = "单词";
                obj.powerbadgesNum = 8;
                obj.planImage.sprite = Resources.Load<Sprite>("Units_1/WORDS");
                obj.bgImage.sprite = obj.planImage.sprite;
                obj.scoreText.transform.parent.parent.gameObject.SetActive(false);
                // The word item's click opens the cyclopedia page (RemoveAllListeners drops only
                // run-time listeners, not the template's own click). The copy is still hidden here,
                // so its button is found among inactive children.
                obj.GetComponentInChildren<Button>(true).onClick.RemoveAllListeners();
                obj.GetComponentInChildren<Button>(true).onClick.AddListener(() =>
                {
                    onBookButtonCilcked();
                });
                obj.gameObject.SetActive(true);
            }
            // A single item for all paragraphs: powerbadgesNum 8 for MD3, or 9 with Speaking game
            // type for TKP.
            if(unitWord.paragraphids.Count > 0)
            {
                var obj = Instantiate(unitItem, ipaItem.transform.parent);
                unitItemList.Add(obj);
                if(Data.courseObj.chosenversion == "MD3")
                {
                    obj.powerbadgesNum = 8;
                    obj.nameText.text = "范文";
                    obj.planImage.sprite = Resources.Load<Sprite>("Units_1/MODEIESSAY");
                }
                else if(Data.courseObj.chosenversion == "TKP")
                {
                    obj.powerbadgesNum = 9;
                    obj.nameText.text = "故事";
                    obj.gameType = GameType.Speaking;
                    obj.planImage.sprite = Resources.Load<Sprite>("Units_1/STORY");
                }
                
                obj.bgImage.sprite = obj.planImage.sprite;
                obj.scoreText.transform.parent.parent.gameObject.SetActive(false);
                obj.gameObject.SetActive(true);
            }
        }

        // The unit name is set before the early return below, so it is updated even for an empty
        // unit.
        onUnitText.text = Data.bookWordData.units[Data.currentUnit].unitname;

        // A unit with no words, paragraphs or dialogues ends the build here. No tests are added,
        // isBasicBook keeps its previous value, and Init's own filtering at the end is skipped.
        if ((unitWord.words.Count <= 0) && (unitWord.paragraphids.Count <= 0) && (unitWord.dialogueids.Count <= 0))
        {
            return;
        }
        isBasicBook = false;

        // Basic-book mode needs an open basic book with an entry at this unit index whose allow is
        // 1. Otherwise Data.openBasicBookUnit is set to null.
        if (Data.openBasicBook != null && Data.openBasicBook.unit.Count > Data.currentUnit 
            && Data.openBasicBook.unit[Data.currentUnit].allow == 1)
        {
            //基础词书权限
            isBasicBook = true;

            // 基础词书初始化数据
            Data.openBasicBookUnit = Data.openBasicBook.unit[Data.currentUnit];
        }

        if (!isBasicBook)
        {
            Data.openBasicBookUnit = null;
        }

        if (!isBasicBook)
        {
            // 课前测验
            {
                UnitItem preTestUnitItem = Instantiate(unitItem, unitItem.transform.parent);
                unitItemList.Add(preTestUnitItem);
                preTestUnitItem.powerbadgesNum = 3;
                preTestUnitItem.nameText.text = "课前测验";
                preTestUnitItem.gameType = GameType.Total;
                preTestUnitItem.isBefor = true;
                preTestUnitItem.gameObject.SetActive(true);

                // The score key extends the book key with the unit index and a suffix. For course
                // "c1", version "v", grade "2" and unit 0 it is "c1_v_2_0_前测".
                float preTestScore = Data.FindWordCheckerScore(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade + "_" + Data.currentUnit + "_前测");
                preTestUnitItem.scoreText.text = ((int)preTestScore).ToString();
                // A negative score means no result. The score text still shows the number, but its
                // badge is hidden and the fill is set to 0.
                if (preTestScore < 0)
                {
                    preTestUnitItem.scoreText.transform.parent.parent.gameObject.SetActive(false);
                    preTestUnitItem.planImage.fillAmount = 0;
                }
                preTestUnitItem.unitType = UnitType.PRETEST;

                // The badge color is set even for a negative score.
                preTestUnitItem.scoreText.transform.parent.GetComponent<Image>().color = Tools.GetScoreColor(preTestScore);
            }
        }
        // Reset before the loops, since each item's bookNum and planNum are added in. Example: a
        // unit with words and dialogues but no paragraphs, outside basic-book mode, gets 1 + 3 + 3
        // + 1 = 8 items.
        bookNum = 0;
        planNum = 0;
        if (unitWord.words.Count > 0)
        {
            for (int i = 0; i < 3; i++)
            {
                var obj = Instantiate(unitItem, unitItem.transform.parent);
                unitItemList.Add(obj);
                obj.powerbadgesNum = 0;
                switch (i)
                {
                    case 0:
                        obj.gameType = GameType.Speaking;
                        obj.unitType = UnitType.WORDSPEAKING;
                        break;
                    case 1:
                        obj.gameType = GameType.Listening;
                        obj.unitType = UnitType.WORDLISTENING;
                        break;
                    case 2:
                        obj.gameType = GameType.Reading;
                        obj.unitType = UnitType.WORDREADING;
                        break;
                }
                
                obj.gameObject.SetActive(true);
                // InitUi and UnitGrasp run first; the item's bookNum and planNum are read after
                // them.
                obj.InitUi();
                obj.UnitGrasp();
                bookNum += obj.bookNum;
                planNum += obj.planNum;
            }
        }
        if (unitWord.dialogueids.Count > 0)
        {
            for (int i = 0; i < 3; i++)
            {
                var obj = Instantiate(unitItem, unitItem.transform.parent);
                unitItemList.Add(obj);
                obj.powerbadgesNum = 1;
                switch (i)
                {
                    case 0:
                        obj.gameType = GameType.Speaking;
                        obj.unitType = UnitType.DIALOGUESPEAKING;
                        break;
                    case 1:
                        obj.gameType = GameType.Listening;
                        obj.unitType = UnitType.DIALOGUELISTENING;
                        break;
                    case 2:
                        obj.gameType = GameType.Reading;
                        obj.unitType = UnitType.DIALOGUEREADING;
                        break;
                }

                obj.gameObject.SetActive(true);
                obj.InitUi();

                // With more than one dialogue, isExtend is set before UnitGrasp.
                if (unitWord.dialogueids.Count > 1)
                {
                    obj.isExtend = true;
                }
                obj.UnitGrasp();
                bookNum += obj.bookNum;
                planNum += obj.planNum;
            }

        }
        if (unitWord.paragraphids.Count > 0)
        {
            for (int i = 0; i < 3; i++)
            {
                var obj = Instantiate(unitItem, unitItem.transform.parent);
                unitItemList.Add(obj);
                obj.powerbadgesNum = 2;
                switch (i)
                {
                    case 0:
                        obj.gameType = GameType.Speaking;
                        obj.unitType = UnitType.PASSAGESPEAKING;
                        break;
                    case 1:
                        obj.gameType = GameType.Listening;
                        obj.unitType = UnitType.PASSAGELISTENING;
                        break;
                    case 2:
                        obj.gameType = GameType.Reading;
                        obj.unitType = UnitType.PASSAGEREADING;
                        break;
                }

                obj.gameObject.SetActive(true);
                obj.InitUi();

                if (unitWord.paragraphids.Count > 1)
                {
                    obj.isExtend = true;
                }
                obj.UnitGrasp();
                bookNum += obj.bookNum;
                planNum += obj.planNum;
            }

        }

        // For each unit type listed in Constants.UnitDic[5], the first item of that type is moved
        // to the end of the sibling order. Those items end up last, in that list's order. Only the
        // visual order changes, not unitItemList.
        foreach (var item in Constants.UnitDic[5])
        {
            for (int i = 0; i < unitItemList.Count; i++)
            {
                if (unitItemList[i].unitType == item)
                {
                    unitItemList[i].transform.SetAsLastSibling();
                    break;
                }
            }
        }

        // The post-test is created after the reordering, so it sits after the moved items.
        if (!isBasicBook)
        {
            // 课后测验
            {
                UnitItem lastTestUnitItem = Instantiate(unitItem, unitItem.transform.parent);
                unitItemList.Add(lastTestUnitItem);
                lastTestUnitItem.powerbadgesNum = 3;
                lastTestUnitItem.nameText.text = "课后测验";
                lastTestUnitItem.gameType = GameType.Total;
                lastTestUnitItem.gameObject.SetActive(true);

                lastTestUnitItem.isBefor = false;
                float lastTestScore = Data.FindWordCheckerScore(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade + "_" + Data.currentUnit + "_后测");
                lastTestUnitItem.scoreText.text = ((int)lastTestScore).ToString();

                lastTestUnitItem.scoreText.transform.parent.GetComponent<Image>().color = Tools.GetScoreColor(lastTestScore);
                if (lastTestScore < 0)
                {
                    lastTestUnitItem.scoreText.transform.parent.parent.gameObject.SetActive(false);
                    lastTestUnitItem.planImage.fillAmount = 0;
                }
                lastTestUnitItem.unitType = UnitType.EVALUATION;
            }
        }

        // The basic-book buttons are moved after all items, the emphasis button last.
        if (isBasicBook)
        {
            examButton.transform.SetAsLastSibling();
            emphasisButton.transform.SetAsLastSibling();

            // Unit words are joined with underscores: "cat" and "dog" give "cat_dog_", which is
            // trimmed to "cat_dog". TrimEnd removes every trailing underscore.
            string letter = "";
            foreach (var item in unitWord.words)
            {
                letter += item + "_";
            }
            letter = letter.TrimEnd('_');
            emphasisButton.Init(titText.text, unitWord.unitname, letter);
            examButton.Init(titText.text, unitWord.unitname, letter);
            // StopAllCoroutines stops every coroutine on this component, including pending layout
            // refreshes and any pending course-book or GER score request, before the score request
            // starts.
            StopAllCoroutines();
            // A failed request changes nothing. A negative part score leaves its button without a
            // score.
            StartCoroutine(WebTools.GetBasicBookUnitScore((part2Score, part3Score, b) =>
            {
                if (b)
                {
                    if (part2Score >= 0)
                    {
                        emphasisButton.InitScore(part2Score);
                    }

                    if (part3Score >= 0)
                    {
                        examButton.InitScore(part3Score);
                    }
                }
            }));
        }

        // When a game type is already stored, Init applies the filter itself.
        if (Director.unitType >= 0)
        {
            InitGameTypeButtonClick(Director.unitType);
        }
    }

    /// <summary>
    /// BBC BBC BBC BBC BBC BBC BBC BBC BBC BBC BBC BBC BBC BBC BBC BBC
    /// </summary>
    public void InitBBC()
    {
        // BBC builder: one speaking item per dialogue id, numbered from 1, with the id in diaId
        // and no tests. Its sums feed CalculateBBCScores.
        InitUnitItemList();
        if (Data.currentUnit < 0)
        {
            Data.currentUnit = 0;
        }
        unitWord = Data.bookWordData.units[Data.currentUnit];

        // An empty unit returns before onUnitText is updated, so the previous unit name stays
        // shown.
        if ((unitWord.words.Count <= 0) && (unitWord.paragraphids.Count <= 0) && (unitWord.dialogueids.Count <= 0))
        {
            return;
        }

        bookNum = 0;
        planNum = 0;
        for (int i = 0; i < unitWord.dialogueids.Count; i++)
        {
            var obj = Instantiate(unitItem, unitItem.transform.parent);
            unitItemList.Add(obj);

            obj.powerbadgesNum = 1;
            obj.nameText.text = "对话" + (i + 1);
            obj.gameType = GameType.Speaking;
            obj.gameObject.SetActive(true);

            var element = Data.FindElement(unitWord.dialogueids[i], ElementType.Dialogue);
            float dialogueScore = element.speakingScore;

            obj.diaId = unitWord.dialogueids[i];
            obj.unitType = UnitType.DIALOGUE;
            obj.InitUi();
            obj.UnitGrasp();
            bookNum += obj.bookNum;
            planNum += obj.planNum;
        }

        onUnitText.text = Data.bookWordData.units[Data.currentUnit].unitname;
    }

    public void InitGer()
    {
        InitUnitItemList();
        if (Data.currentUnit < 0)
        {
            Data.currentUnit = 0;
        }

        scoreText.gameObject.SetActive(false);

        // The course key joins course id, version and grade with underscores; the request also
        // sends the unit name.
        string courseid = Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade;
        string title = Data.bookWordData.units[Data.currentUnit].unitname;

        // Four fixed items in this order: pre-test, interactive video, question practice,
        // post-test. Badges are hidden and fills set to 0 until the reply.
        for (int i = 0; i < 4; i++)
        {
            UnitItem obj = Instantiate(unitItem, unitItem.transform.parent);
            unitItemList.Add(obj);

            obj.scoreText.transform.parent.parent.gameObject.SetActive(false);
            obj.planImage.fillAmount = 0;
            switch (i)
            {
                case 0:
                    obj.powerbadgesNum = 4;
                    obj.nameText.text = "课前测验";
                    obj.unitType = UnitType.PRETEST;
                    obj.isBefor = true;
                    break;
                case 1:
                    obj.powerbadgesNum = 5;
                    obj.nameText.text = "互动视频";
                    obj.unitType = UnitType.INTERACTIVEVIDEO;
                    break;
                case 2:
                    obj.powerbadgesNum = 6;
                    obj.nameText.text = "题目练习";
                    obj.unitType = UnitType.QUESTIONTRAINGING;
                    break;
                case 3:
                    obj.powerbadgesNum = 4;
                    obj.nameText.text = "课后测验";
                    obj.unitType = UnitType.EVALUATION;
                    obj.isBefor = false;
                    break;
            }
            obj.gameObject.SetActive(true);
        }


        // The reply is matched to items by position 0 to 3, so it depends on these four items
        // still being the first entries of unitItemList.
        StartCoroutine(WebTools.GetCourseScore(courseid, title, (explainScoreWebData) =>
        {
            for (int i = 0; i < 4; i++)
            {
                float score = 0;
                switch (i)
                {
                    case 0:
                        score = explainScoreWebData.data.record.first_test.score;
                        break;
                    case 1:
                        score = explainScoreWebData.data.record.interactive_video.score;
                        // The video item's schedule and is_end are stored here; onYesButtonClicked
                        // reads the schedule from index 1.
                        unitItemList[i].schedule = explainScoreWebData.data.record.interactive_video.schedule;
                        unitItemList[i].is_end = explainScoreWebData.data.record.interactive_video.is_end;
                        break;
                    case 2:
                        score = explainScoreWebData.data.record.topic_practice.score;
                        break;
                    case 3:
                        score = explainScoreWebData.data.record.last_test.score;
                        break;
                }
                // Only a score above 0 shows the badge and a full fill. A score of 0 still sets
                // the text "0" but leaves the badge hidden.
                if (score > 0)
                {
                    unitItemList[i].scoreText.transform.parent.parent.gameObject.SetActive(true);
                    unitItemList[i].planImage.fillAmount = 1;
                }
                unitItemList[i].scoreText.text = ((int)score).ToString();

                unitItemList[i].scoreText.transform.parent.GetComponent<Image>().color = Tools.GetScoreColor(score);
            }
        }));

        onUnitText.text = Data.bookWordData.units[Data.currentUnit].unitname;
    }

    /// <summary>
    /// NCV/MEQ builder: one video item per video id in ncvContent. MEQ adds a second item after
    /// each video, built from Data.FindMEQData.
    /// </summary>
    private void InitNCV()
    {
        InitUnitItemList();
        // The grid constraint count is 4, and 6 for MEQ, which creates two items per video.
        ncvContent.GetComponent<GridLayoutGroup>().constraintCount = 4;
        if(Data.courseObj.chosenversion == "MEQ")
        {
            ncvContent.GetComponent<GridLayoutGroup>().constraintCount = 6;
        }
        if (Data.currentUnit < 0)
        {
            Data.currentUnit = 0;
        }
        unitWord = Data.bookWordData.units[Data.currentUnit];

        // A unit with no videos returns with ncvContent still hidden and onUnitText unchanged.
        if (unitWord.videos.Count <= 0)
        {
            return;
        }

        scoreText.gameObject.SetActive(false);

        ncvContent.gameObject.SetActive(true);
        for (int i = 0; i < unitWord.videos.Count; i++)
        {
            var obj = Instantiate(unitItem, ncvContent.transform);
            unitItemList.Add(obj);

            obj.powerbadgesNum = 7;
            // The name defaults to the video id. NCV replaces it with Constants.NCVNameList[i], so
            // that list needs an entry for every video index.
            obj.nameText.text = unitWord.videos[i];
            if (Data.courseObj.chosenversion == "NCV")
            {
                obj.nameText.text = Constants.NCVNameList[i];
            }
            obj.planImage.sprite = Resources.Load<Sprite>("Units_1/VIDEO");
            obj.bgImage.sprite = obj.planImage.sprite;
            obj.scoreText.transform.parent.parent.gameObject.SetActive(false);
            obj.gameObject.SetActive(true);
            obj.diaId = unitWord.videos[i];

            if (Data.courseObj.chosenversion == "MEQ")
            {
                var itemObj = Instantiate(unitItem, ncvContent.transform);
                unitItemList.Add(itemObj);

                // The extra MEQ item uses powerbadgesNum 10 and takes its name from the MEQ
                // record's videoname.
                itemObj.powerbadgesNum = 10;
                itemObj.meqData = Data.FindMEQData(unitWord.videos[i]);
                itemObj.nameText.text = itemObj.meqData.videoname;
                itemObj.planImage.sprite = Resources.Load<Sprite>("Units_1/PPT");
                itemObj.bgImage.sprite = itemObj.planImage.sprite;
                itemObj.scoreText.transform.parent.parent.gameObject.SetActive(false);
                itemObj.gameObject.SetActive(true);
            }
        }
        onUnitText.text = Data.bookWordData.units[Data.currentUnit].unitname;

        // The grid's content changed, so the layout is refreshed.
        StartCoroutine(Tools.UpdateLayout(units.GetComponent<RectTransform>()));
    }


    private void InitMEQ()
    {
        InitUnitItemList();
        if (Data.currentUnit < 0)
        {
            Data.currentUnit = 0;
        }
        unitWord = Data.bookWordData.units[Data.currentUnit];

        if (unitWord.videos.Count <= 0)
        {
            return;
        }

        scoreText.gameObject.SetActive(false);

        ncvContent.gameObject.SetActive(true);

        for (int i = 0; i < unitWord.videos.Count; i++)
        {
            var obj = Instantiate(unitItem, ncvContent.transform);
            unitItemList.Add(obj);

            obj.powerbadgesNum = 7;
            obj.nameText.text = Constants.NCVNameList[i];
            obj.planImage.sprite = Resources.Load<Sprite>("Units_1/VIDEO");
            obj.bgImage.sprite = obj.planImage.sprite;
            obj.scoreText.transform.parent.parent.gameObject.SetActive(false);
            obj.gameObject.SetActive(true);
            obj.diaId = unitWord.videos[i];
        }
        onUnitText.text = Data.bookWordData.units[Data.currentUnit].unitname;

        StartCoroutine(Tools.UpdateLayout(units.GetComponent<RectTransform>()));
    }

    /// <summary>
    /// Unity's Destroy takes effect only after the current frame's update, so the old copies remain
    /// children of their parent until then. The list itself is emptied at once.
    /// </summary>
    private void InitUnitItemList()
    {
        if (unitItemList == null)
        {
            unitItemList = new List<UnitItem>();
        }
        for (int i = 0; i < unitItemList.Count; i++)
        {
            Destroy(unitItemList[i].gameObject);
        }
        unitItemList.Clear();
    }
    
   
    /// <summary>
    /// Percentage = planNum / bookNum * 100, rounded to a whole number with Math.Round's default
    /// midpoint-to-even rule. Example: 3 / 8 gives 37.5, shown as 38; 5 / 8 gives 62.5, shown as
    /// 62. bookNum must be positive for a finite result.
    /// </summary>
    void CalculateScores()
    {
       scoreText.text = "掌握度：" + Math.Round((float)planNum / (float)bookNum * 100, 0) + "%";
    }

    /// <summary>
    /// BBC BBC BBC BBC BBC BBC BBC BBC BBC BBC BBC BBC BBC BBC BBC BBC 
    /// </summary>
    void CalculateBBCScores()
    {
        // Same formula, applied to the sums InitBBC collects from its dialogue items.
        scoreText.text = "掌握度：" + Math.Round((float)planNum / (float)bookNum * 100, 0) + "%";
    }

    #region common code

    /// <summary>
    /// Opens or closes the unit/section drop-down.
    /// </summary>
    public void onButtonClicked()
    {
        unitScrollViewl.SetActive(!unitScrollViewl.activeSelf);
    }
    #endregion

    #region extend code
    
    /// <summary>
    /// Opens the popup listing every dialogue or every paragraph of the current unit for
    /// Data.gameType. Data.powerbadgesNum 1 selects dialogues, any other value paragraphs; earlier
    /// rows are destroyed first.
    /// </summary>
    public void InitExtend()
    {
        extendImage.SetActive(true);
        if (extendUnitItemList == null)
        {
            extendUnitItemList = new List<UnitItem>();
        }
        for (int i = 0; i < extendUnitItemList.Count; i++)
        {
            Destroy(extendUnitItemList[i].gameObject);
        }
        extendUnitItemList.Clear();

        // Reads Data.currentUnit without clamping, so it must already be a valid index.
        unitWord = Data.bookWordData.units[Data.currentUnit];
        List<string> unitWordIdList;
        ElementType elementType;

        // The title is built by appending the element kind and then the game-type phrase.
        extendTitText.text = "";
        string gameTypeString = "";
        if (Data.powerbadgesNum == 1)
        {
            unitWordIdList = unitWord.dialogueids;
            extendTitText.text += "对话";
            elementType = ElementType.Dialogue;
            gameTypeString += "DIALOGUE";
        }
        else
        {
            unitWordIdList = unitWord.paragraphids;
            extendTitText.text += "文章";
            elementType = ElementType.Paragraph;
            gameTypeString += "PASSAGE";
        }
        switch (Data.gameType)
        {
            case GameType.Reading:
                extendTitText.text += "阅读选择篇幅";
                gameTypeString += "READING";
                break;
            case GameType.Listening:
                extendTitText.text += "听力选择篇幅";
                gameTypeString += "LISTENING";
                break;
            case GameType.Speaking:
                extendTitText.text += "口语选择篇幅";
                gameTypeString += "SPEAKING";
                break;
        }

        for (int i = 0; i < unitWordIdList.Count; i++)
        {
            var obj = Instantiate(extendUnitItem, extendUnitItem.transform.parent);
            extendUnitItemList.Add(obj);

            // Each row copies the selection from Data so it opens the same element kind and game
            // type.
            obj.powerbadgesNum = Data.powerbadgesNum;
            obj.gameType = Data.gameType;

            obj.numText.text = (i + 1).ToString();
            obj.gameObject.SetActive(true);

            int currentScore = 0;
            switch (Data.gameType)
            {
                case GameType.Reading:
                    // Scores are truncated by the int cast, so 79.9 becomes 79. A game type other
                    // than these three leaves 0.
                    currentScore = (int)Data.FindElement(unitWordIdList[i], elementType).readingScore;
                    break;
                case GameType.Listening:
                    currentScore = (int)Data.FindElement(unitWordIdList[i], elementType).listeningScore;
                    break;
                case GameType.Speaking:
                    currentScore = (int)Data.FindElement(unitWordIdList[i], elementType).speakingScore;
                    break;
            }
            // Elements with a score of 0 or less show no badge.
            if (currentScore <= 0)
            {
                obj.scoreText.transform.parent.parent.gameObject.SetActive(false);
            }
            obj.diaId = unitWordIdList[i];
            // The row type depends only on Data, so every row gets the same type.
            obj.unitType = GetUnitType();
            obj.InitUi();
            obj.UnitGrasp();
        }
    }

    /// <summary>
    /// Maps Data.powerbadgesNum (1 = dialogue, anything else = passage) and Data.gameType to one of
    /// six unit types. Any other game type keeps the initial DIALOGUELISTENING in both branches.
    /// </summary>
    UnitType GetUnitType()
    {
        UnitType unitType = UnitType.DIALOGUELISTENING;
        if (Data.powerbadgesNum == 1)
        {
            switch (Data.gameType)
            {
                case GameType.Reading:
                    unitType = (UnitType.DIALOGUEREADING);
                    break;
                case GameType.Listening:
                    unitType = UnitType.DIALOGUELISTENING;
                    break;
                case GameType.Speaking:
                    unitType = UnitType.DIALOGUESPEAKING;
                    break;
            }
        }
        else
        {
            switch (Data.gameType)
            {
                case GameType.Reading:
                    unitType = (UnitType.PASSAGEREADING);
                    break;
                case GameType.Listening:
                    unitType = UnitType.PASSAGELISTENING;
                    break;
                case GameType.Speaking:
                    unitType = UnitType.PASSAGESPEAKING;
                    break;
            }
        }

        return unitType;
    }

    /// <summary>
    /// Closes the popup without destroying its rows; InitExtend rebuilds them.
    /// </summary>
    public void onExtendQuitButtonClicked()
    {
        extendImage.SetActive(false);
    }

    #endregion

    /// <summary>
    /// Resumes the GER interactive video at the schedule InitGer's callback stored on item 1, the
    /// interactive video item in that layout.
    /// </summary>
    public void onYesButtonClicked()
    {
        ExplainManager.startPage = unitItemList[1].schedule;
        Director.InitGer();
    }

    /// <summary>
    /// Starts the GER interactive video from page "1".
    /// </summary>
    public void onNoButtonClicked()
    {
        ExplainManager.startPage = "1";
        Director.InitGer();
    }


    /// <summary>
    /// Filters the items by index and shows the matching shortcuts. Indexes 0 to 2 are game types;
    /// larger ones are keys into Constants.UnitDic. The index is stored in Director.unitType so
    /// later rebuilds reapply it.
    /// </summary>
    public void InitGameTypeButtonClick(int gameTypeIdx)
    {
        Director.unitType = gameTypeIdx;
        highUnitItem.transform.parent.gameObject.SetActive(false);
        if (gameTypeIdx <= 2)
        {
            // The index is cast straight to GameType, so 0 to 2 must match that enum's numeric
            // values. Items of other game types, including the tests, are hidden.
            GameType gameType = (GameType)gameTypeIdx;
            for (int i = 0; i < unitItemList.Count; i++)
            {
                if (unitItemList[i].gameType == gameType)
                {
                    unitItemList[i].gameObject.SetActive(true);
                }
                else
                {
                    unitItemList[i].gameObject.SetActive(false);
                }

            }

            // Speaking shows the IPA, alphabet and null shortcuts and their container; the book
            // shortcut stays hidden for all three game types.
            if (gameType == GameType.Speaking)
            {
                ipaItem.SetActive(true);
                alphabetItem.SetActive(true);
                nullItem.SetActive(true);
                bookButton.SetActive(false);
                unitImage.SetActive(true);

                ipaItem.transform.parent.gameObject.SetActive(true);

                
            }
            else
            {
                ipaItem.SetActive(false);
                alphabetItem.SetActive(false);
                nullItem.SetActive(false);
                bookButton.SetActive(false);

                ipaItem.transform.parent.gameObject.SetActive(false);
            }

            // For game types 0 to 2, both basic-book buttons are hidden.
            if (isBasicBook)
            {
                examButton.gameObject.SetActive(false);
                emphasisButton.gameObject.SetActive(false);
            }
        }
        else
        {
            // Indexes above 2 first show unitImage and the shortcut container. If UnitDic lacks
            // the key, no item is filtered and the shortcuts keep their earlier state.
            unitImage.SetActive(true);
            ipaItem.transform.parent.gameObject.SetActive(true);
            if (Constants.UnitDic.ContainsKey(gameTypeIdx))
            {
                for (int i = 0; i < unitItemList.Count; i++)
                {
                    // Only items with powerbadgesNum below 7 are filtered. An item is shown
                    // exactly when its unit type is in the list for this index.
                    if (unitItemList[i].powerbadgesNum < 7)
                    {
                        if (Constants.UnitDic[gameTypeIdx].Contains(unitItemList[i].unitType))
                        {
                            unitItemList[i].gameObject.SetActive(true);
                        }
                        else
                        {
                            unitItemList[i].gameObject.SetActive(false);
                        }
                    }
                }

                // Shortcut table: 3 shows all four shortcuts and only the exam button; 4 hides the
                // alphabet shortcut and shows both basic-book buttons; 5 hides the alphabet
                // shortcut and shows only the emphasis button.
                switch (gameTypeIdx)
                {
                    case 3:
                        alphabetItem.SetActive(true);
                        ipaItem.SetActive(true);
                        nullItem.SetActive(true);
                        bookButton.SetActive(true);
                        if (isBasicBook)
                        {
                            examButton.gameObject.SetActive(true);
                            emphasisButton.gameObject.SetActive(false);
                        }
                        break;

                    case 4:
                        alphabetItem.SetActive(false);
                        ipaItem.SetActive(true);
                        nullItem.SetActive(true);
                        bookButton.SetActive(true);
                        if (isBasicBook)
                        {
                            examButton.gameObject.SetActive(true);
                            emphasisButton.gameObject.SetActive(true);
                        }
                        break;

                    case 5:
                        alphabetItem.SetActive(false);
                        ipaItem.SetActive(true);
                        nullItem.SetActive(true);
                        bookButton.SetActive(true);
                        if (isBasicBook)
                        {
                            examButton.gameObject.SetActive(false);
                            emphasisButton.gameObject.SetActive(true);
                        }
                        break;

                    // Any other key, such as MD3's 6 or TKP's 7 if present, hides unitImage and
                    // every shortcut.
                    default:
                        unitImage.SetActive(false);
                        alphabetItem.SetActive(false);
                        ipaItem.SetActive(false);
                        nullItem.SetActive(false);
                        bookButton.SetActive(false);
                        if (isBasicBook)
                        {
                            examButton.gameObject.SetActive(false);
                            emphasisButton.gameObject.SetActive(false);
                        }
                        break;
                }
            }
        }

        // unitImage stays on only if some direct child of the item container is active. Destroyed
        // copies still count until the end of the frame.
        if (unitImage.activeSelf)
            unitImage.SetActive(GetChildActive(unitItem.transform.parent));
        else
            unitImage.SetActive(false);

        // Whatever the index, the panel ends in the item view with a layout refresh.
        if (unitsPane.activeSelf)
        {
            unitsPane.SetActive(false);
        }
        if (!unitItemsScrollViewl.activeSelf)
        {
            unitItemsScrollViewl.SetActive(true);
        }
        StartCoroutine(Tools.UpdateLayout(units.GetComponent<RectTransform>()));
    }

    /// <summary>
    /// Back steps out one level at a time: first the popup, then the item view, then the page.
    /// </summary>
    public void onBackButtonCilcked()
    {
        if (extendImage.activeSelf)
        {
            extendImage.SetActive(false);
            return;
        }
        if (unitItemsScrollViewl.activeSelf)
        {
            // For versions listed in Constants.UnitCourseList, leaving the item view leaves the
            // page. Other versions return to unitsPane. Both reset the game-type index to -1.
            if (Constants.UnitCourseList.Contains(Data.courseObj.chosenversion))
            {
                Director.unitType = -1;
                PageManager.Get.onBackButtonClicked();
            }
            else
            {
                unitItemsScrollViewl.SetActive(false);
                unitsPane.SetActive(true);
                Director.unitType = -1;
                unitImage.SetActive(false);
            }

            return;
        }
        // Reached only when neither the popup nor the item view is open.
        PageManager.Get.onBackButtonClicked();
    }

    /// <summary>
    /// Sets Director.gameType to Total before opening the cyclopedia page; the MD3/TKP word item
    /// also calls this.
    /// </summary>
    public void onBookButtonCilcked()
    {
        Director.gameType = GameType.Total;
        PageManager.Get.ChangePage(Constants.AppPage.Cyclopedia);
    }

    /// <summary>
    /// The flag is stored in Director before the IPA page opens, so that page can read it.
    /// </summary>
    public void onIPAButtonCilcked(bool b)
    {
        Director.isIpaVideo = b;
        PageManager.Get.ChangePage(Constants.AppPage.IPA);
    }

    /// <summary>
    /// Shows the loading panel, then loads the word bundle. Afterwards it initialises score data,
    /// loads the "SCHOOL"/"ABC" book and opens unit 0.
    /// </summary>
    public void onALPHABETLIButtonCilcked()
    {
        PageManager.Get.loadBookPanel.SetActive(true);
        StartCoroutine(LoadWordAB(() =>
        {
            Data.InitTaskAIMSScoreData(0);
            Data.LoadAIMSBookData("SCHOOL", "ABC", 0);
            Director.OpenUnit(0);
        }));
    }

    /// <summary>
    /// Each wait of 0.02 s spans at least one frame, so the loading panel activated just before is
    /// drawn before the bundle load runs. The callback runs after the second wait.
    /// </summary>
    IEnumerator LoadWordAB(System.Action action = null)
    {
        yield return new WaitForSeconds(0.02f);
        AssetbundleManager.LoadWordBundle();
        yield return new WaitForSeconds(0.02f);
        action?.Invoke();
    }

    /// <summary>
    /// Returns true if any direct child has activeSelf set, even when its parent chain is inactive.
    /// A transform with no children gives false.
    /// </summary>
    bool GetChildActive(Transform pTransform)
    {
        bool result = false;
        for (int i = 0; i < pTransform.childCount; i++)
        {
            if (pTransform.GetChild(i).gameObject.activeSelf)
            {
                result = true;
                break;
            }
        }
        return result;
    }
}
