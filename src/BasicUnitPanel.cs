/*
 * Shows the units of the chosen textbook and the practice and tests for one unit. On enable it
 * loads the book data and plan for the current course, version and grade, builds one button per
 * unit, then fills the unit view. The shared index Data.currentUnit selects the unit everywhere:
 * it indexes Data.bookWordData.units for names and words, Data.openBasicBook.unit for the allow
 * flag, and unitButtonList for the highlight. Init refreshes the caption, the three word-practice
 * rows and the two server scores, and runs again whenever another open unit is clicked.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class BasicUnitPanel : MonoBehaviour
{
    public TextMeshProUGUI titText;

    public Button unitButton;
    /// <summary>
    /// Clones of unitButton, one per unit in list order, so a unit index is also a position here;
    /// the template itself is never added.
    /// </summary>
    public List<Button> unitButtonList;
    public GameObject unitScrollViewl;
    public TextMeshProUGUI onUnitText;

    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI wordScoreText;
    public TextMeshProUGUI emphasisScoreText;
    public TextMeshProUGUI examScoreText;

    public GameObject extendImage;
    public UnitItem extendUnitItem;
    public BookWordData.UnitWordStruct unitWord;
    public TextMeshProUGUI extendTitText;
    /// <summary>
    /// Clones of extendUnitItem, created on first use and destroyed and rebuilt by every InitExtend
    /// call.
    /// </summary>
    private List<UnitItem> extendUnitItemList;

    /// <summary>
    /// Totals of bookNum and planNum over the three practice rows, reset in InitExtend and used for
    /// the word accuracy.
    /// </summary>
    private int bookNum;
    private int planNum;

    /// <summary>
    /// 打开的基础课本的单元
    /// </summary>
    public BasicBookData openBasicBookUnit;
    /// <summary>
    /// 切换的基础课本的单元
    /// </summary>
    public List<BasicBookData> closeBasicBookUnit;

    //单词字符串
    public string wordStr;
    void OnEnable()
    {
        closeBasicBookUnit = Data.BasicBookList;
        //打开的基础课本
        openBasicBookUnit = Data.openBasicBook;

        // Picks a unit only when none is open, so coming back to the panel keeps the earlier
        // choice; if no unit has allow equal to 1, nothing is picked and Data.currentUnit keeps
        // its old value.
        if (Data.openBasicBookUnit == null)
        {
            //找到第一个开放的单元
            for (int i = 0; i < Data.openBasicBook.unit.Count; i++)
            {
                if (Data.openBasicBook.unit[i].allow == 1)
                {
                    Data.openBasicBookUnit = Data.openBasicBook.unit[i];
                    Data.currentUnit = i;
                    break;
                }
            }
        }

        CircleMamager.Get.ChangeCircle(CircleType.UNIT);
        PageManager.Get.loadBookPanel.SetActive(false);

        titText.text = Tools.GetBookName(Data.courseObj.chosenversion, Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade, true);
        // Book data must be loaded before Init and InitUnit, which index Data.bookWordData.units
        // with Data.currentUnit.
        Data.LoadBookData(Data.courseObj.courseid, Data.courseObj.chosenversion, Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
        Data.FindBookPlan(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);

        Init();
        InitUnit();
        scoreText.text = "";

        // Director.isExtend is cleared once used, so the extend image opens on this enable only.
        if (Director.isExtend)
        {
            extendImage.SetActive(true);
            Director.isExtend = false;
        }
    }

    void Start()
    {

    }

    void Update()
    {
    }

    public void InitUnit()
    {
        if (unitButtonList == null)
            unitButtonList = new List<Button>();

        // Old clones are destroyed first so that enabling the panel again does not stack a second
        // set of buttons.
        for (int i = 0; i < unitButtonList.Count; i++)
        {
            UnityEngine.Object.Destroy(unitButtonList[i].gameObject);
        }

        unitButtonList.Clear();

        for (int i = 0; i < Data.bookWordData.units.Count; i++)
        {
            //单元
            Button unitItem = Instantiate(unitButton, unitButton.transform.parent);
            unitButtonList.Add(unitItem);
            // The button name holds its unit index, which the click handler parses back; the third
            // button is named "2".
            unitItem.gameObject.name = i.ToString();
            unitItem.GetComponentInChildren<TextMeshProUGUI>().text = Data.bookWordData.units[i].unitname;
            unitItem.onClick.AddListener(() =>
            {
                // The parsed index reads the allow flag from Data.openBasicBook.unit at the same
                // position as the unit name in Data.bookWordData.units.
                int n = int.Parse(unitItem.gameObject.name);
                //如果单元是关闭的
                if (Data.openBasicBook.unit[n].allow != 1)
                {
                    // A locked unit only shows a dialog; the selection, highlight and scores stay
                    // as they were.
                    CoreEngine.Get.ConfirmDialog("当前单元暂未开放", () => { CoreEngine.Get.confirmDialog.SetActive(false); }, () => { }, false);
                    return;
                }

                // Turns the previously selected button grey before the highlight moves to the
                // clicked one.
                unitButtonList[Data.currentUnit].GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.2f, 0.2f, 0.2f);
                Data.currentUnit = int.Parse(unitItem.gameObject.name);
                Data.openBasicBookUnit = Data.openBasicBook.unit[n];
                unitItem.GetComponentInChildren<TextMeshProUGUI>().color = new Color(159 / 255.0f, 206 / 255.0f, 55 / 255.0f);
                Init();

                unitScrollViewl.SetActive(false);
            });

            if (i == Data.currentUnit)
            {
                unitItem.GetComponentInChildren<TextMeshProUGUI>().color = new Color(18 / 255.0f, 206 / 255.0f, 55 / 255.0f);
            }

            unitItem.gameObject.SetActive(true);
        }

        unitScrollViewl.SetActive(false);
    }

    public void Init()
    {
        onUnitText.text = Data.bookWordData.units[Data.currentUnit].unitname;

        emphasisScoreText.text = "";
        examScoreText.text = "";

        InitExtend();

        // Cancels a score request still running for an earlier unit, so its callback cannot write
        // that unit's scores over the new one.
        StopAllCoroutines();
        StartCoroutine(WebTools.GetBasicBookUnitScore((part2Score, part3Score, b) =>
        {
            // The callback writes only on success and only for scores above zero, so a zero score
            // leaves the text cleared above.
            if (b)
            {
                if (part2Score > 0)
                {
                    emphasisScoreText.text = "正确率：" + part2Score + "%";
                }

                if (part3Score > 0)
                {
                    examScoreText.text = "正确率：" + part3Score + "%";
                }
            }
        }));
    }

    /// <summary>
    /// 扩展折叠款
    /// </summary>
    public void InitExtend()
    {

        if (extendUnitItemList == null)
        {
            extendUnitItemList = new List<UnitItem>();
        }

        UnitItem unitItem;

        for (int i = 0; i < extendUnitItemList.Count; i++)
        {
            UnityEngine.Object.Destroy(extendUnitItemList[i].gameObject);
        }

        extendUnitItemList.Clear();


        //找到当前打开的单元
        unitWord = Data.bookWordData.units[Data.currentUnit];

        //拼接成字符串
        wordStr = "";
        // Joins the unit's words with underscores and trims the last one, so "cat" and "dog"
        // become "cat_dog"; onEmphasisButtonClicked sends this string.
        foreach (string item in unitWord.words)
        {
            wordStr = wordStr + item + "_";
        }

        //去掉末尾的下划线
        wordStr = wordStr.TrimEnd('_');



        extendTitText.text = "";

        bookNum = 0;
        planNum = 0;

        // A unit with no words gets no practice rows, and wordScoreText keeps its earlier text.
        if (unitWord.words.Count > 0)
        {
            for (int i = 0; i < 3; i++)
            {
                //折叠
                unitItem = Instantiate(extendUnitItem, extendUnitItem.transform.parent);
                extendUnitItemList.Add(unitItem);
                unitItem.powerbadgesNum = 0;

                switch (i)
                {
                    case 0://单词口语
                        unitItem.nameText.text = "单词口语";
                        unitItem.gameType = GameType.Speaking;
                        unitItem.unitType = UnitType.WORDSPEAKING;
                        break;
                    case 1://单词听力
                        unitItem.nameText.text = "单词听力";
                        unitItem.gameType = GameType.Listening;
                        unitItem.unitType = UnitType.WORDLISTENING;
                        break;
                    case 2://单词阅读
                        unitItem.nameText.text = "单词阅读";
                        unitItem.gameType = GameType.Reading;
                        unitItem.unitType = UnitType.WORDREADING;
                        break;
                }

                unitItem.gameObject.SetActive(true);
                unitItem.isExtend = true;
                // Each row's bookNum and planNum are read only after InitUi and UnitGrasp have run
                // on it.
                unitItem.InitUi();
                unitItem.UnitGrasp();
                bookNum += unitItem.bookNum;
                planNum += unitItem.planNum;
            }

            // With planNum 30 and bookNum 60 this shows 50%, rounded to a whole percent.
            wordScoreText.text = "正确率：" + System.Math.Round(((float)planNum / (float)bookNum) * 100, 0) + "%";
        }
    }

    public void onExamButtonClicked()
    {
        // The download view is found by the path Canvas/DownLoadImage; its slider is reset before
        // it is shown.
        Exam_DownLoadAssetsCtrl downloadUi = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
        downloadUi.InitSlider();
        downloadUi.gameObject.SetActive(true);

        ExaminationManager.Get.examinationPaperData = new ExaminationPaperData();

        ExaminationManager.Get.examinationPaperData.tpName = titText.text +" "+ onUnitText.text + " 综合测验";
        // A fresh paper named after the book, unit and test type replaces the old one, and the
        // earlier record is cleared.
        ExaminationManager.Get.examinationRecordData = null;
        downloadUi.LoadBasicBookExam();
    }

    public void onEmphasisButtonClicked()
    {
        Exam_DownLoadAssetsCtrl downloadUi = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
        downloadUi.InitSlider();
        downloadUi.gameObject.SetActive(true);

        ExaminationManager.Get.examinationPaperData = new ExaminationPaperData();

        ExaminationManager.Get.examinationPaperData.tpName = titText.text +" "+ onUnitText.text + " 重点提炼";
        ExaminationManager.Get.examinationRecordData = null;
        // Passes the word string built by the last InitExtend, so it matches the unit shown.
        downloadUi.LoadBasicBookEmphasis(this.wordStr);
    }
}
