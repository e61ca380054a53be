/*
 * Represents one textbook in a list, identified by its version and grade. Clicking it stores the
 * version and grade, then opens the encyclopedia page or, for textbooks, the unit page, first
 * clearing the open book and unit so the unit page picks them again. Both percentage methods load
 * the book under the key "courseid_version_grade" and count three points for each word, dialogue
 * and paragraph id. InitBookPlan earns points from the stored plan's de-duplicated element lists,
 * and InitBookGrasp earns them from Director.FindGraspNum for each element.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.Networking;

public class BookItem : MonoBehaviour
{
    /// <summary>
    /// 年级
    /// </summary>
    public int grade;
    /// <summary>
    /// 名字
    /// </summary>
    public TextMeshProUGUI nameText;
    /// <summary>
    /// 图片
    /// </summary>
    public Image bookImage;
    /// <summary>
    /// 更新按钮
    /// </summary>
    public Button updateButton;
    /// <summary>
    /// 下载按钮
    /// </summary>
    public Button downButton;
    /// <summary>
    /// 删除按钮
    /// </summary>
    public Button deleteButton;

   

    /// <summary>
    /// 确定按钮
    /// </summary>
    public Button okButton;
    /// <summary>
    /// 版本
    /// </summary>
    public string version;
    /// <summary>
    /// 教材完成度
    /// </summary>
    public TextMeshProUGUI planText;
    /// <summary>
    /// 进度标志
    /// </summary>
    public GameObject scoreImage;
    /// <summary>
    /// 遮罩
    /// </summary>
    public Image shadeImage;
    public GameObject newImage;
    public GameObject newUpdateImage;
    /// <summary>
    /// 上一次点击的按钮
    /// </summary>
    private Button lastButton;

    /// <summary>
    /// 是否为基础课本
    /// </summary>
    public bool isBasicBook;

    /// <summary>
    /// 显示按钮(更新按钮或下载按钮)
    /// </summary>
    /// <param name="pButton"></param>
    public void ShowButton(Button pButton)
    {
        // Hides the button shown by the previous call, so this overload leaves at most one of its
        // buttons visible.
        if (lastButton!=null)
        {
            lastButton.gameObject.SetActive(false);
        }

        lastButton = pButton;

        lastButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// 隐藏按钮
    /// </summary>
    public void ShowButton()
    {
        // Hides all three buttons but keeps lastButton, which the next ShowButton(pButton) call
        // simply hides again.
        updateButton.gameObject.SetActive(false);
        downButton.gameObject.SetActive(false);
        deleteButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// 按钮点击
    /// </summary>
    public void onButtonCilcked()
    {
        Tools.ChangeVersion(version);
        // The version is changed and refreshed before the grade is set.
        Data.RefreshVersion();

        Tools.ChangeGrade(grade);

        if (Data.isCyclopedia)
        {
               PageManager.Get.ChangePage(Constants.AppPage.Cyclopedia, false, false);
        }
        else
        {
            //打开的基础课本的单元
            Data.openBasicBookUnit = null;
            // Both are cleared so the unit panel picks the first open unit again; a book that is
            // not a basic book keeps openBasicBook null.
            Data.openBasicBook = null;

            //如果是基础课本
            if (isBasicBook)
            {
                Data.openBasicBook =  Data.FindBasicBook((int)Data.gradeType, version, grade);
            }

            Director.unitType = -1;
            PageManager.Get.ChangePage(Constants.AppPage.Unit, false, false);
        }
    }

    void OnEnable()
    {

    }

    /// <summary>
    /// 初始化课本计划
    /// </summary>
    public void InitBookPlan()
    {
        string bookName = Data.courseObj.courseid + "_" + version + "_" + grade;

        // SingleOrDefault gives null when no plan matches the key, and throws when more than one
        // plan does.
        BookPlanObj bookPlanObj = Data.bookPlanData.books.Where(obj => obj.bookName == bookName).SingleOrDefault();

        BookWordData book = Data.LoadBookData(bookName);

        int planNum = 0;

        if (bookPlanObj != null)
        {
            for (int i = 0; i < bookPlanObj.units.Count; i++)
            {
                for (int j = 0; j < bookPlanObj.units[i].groupList.Count; j++)
                {
                    // The de-duplicated list is written back into the plan data, so repeated
                    // elements are counted once here and stay removed afterwards.
                    bookPlanObj.units[i].groupList[j].elementList = bookPlanObj.units[i].groupList[j].elementList.Distinct().ToList();//排除重复

                    planNum = planNum + bookPlanObj.units[i].groupList[j].elementList.Count;
                }
            }
        }

        int total = 0;
        foreach (var item in book.units)
        {
            if (item.words != null)
            {
                // Each element counts three points, so 10 words, 2 dialogues and 3 paragraphs make
                // a total of 45.
                total += item.words.Count * 3;
            }
            if (item.dialogueids != null)
            {
                total += item.dialogueids.Count * 3;
            }
            if (item.paragraphids != null)
            {
                total += item.paragraphids.Count * 3;
            }
        }

        // With a total of zero, planText and the score marker stay as they were.
        if (total != 0)
        {
            // 45 points out of 60 shows "75%"; anything above the total is capped at 100%, and
            // 0.999 shows 99% because the value is truncated, not rounded.
            float count = (float)planNum / total;
            if (count > 1)
                count = 1;
            if (count > 0)
            {
                scoreImage.SetActive(true);
            }
            planText.text = ((int)(count * 100)) + "%";
        }
    }


    /// <summary>
    /// 初始化课本掌握度
    /// </summary>
    public void InitBookGrasp()
    {
        string bookName = Data.courseObj.courseid + "_" + version + "_" + grade;

        BookWordData book = Data.LoadBookData(bookName);

        int planNum = 0;

        int total = 0;
        foreach (var item in book.units)
        {
            if (item.words != null)
            {
                total = total + item.words.Count * 3;

                foreach (var str in item.words)
                {
                    // Points come from each element's grasp count rather than from the stored
                    // plan, with the same total and display as InitBookPlan.
                    planNum += Director.FindGraspNum(str, ElementType.Word);
                }

            }
            if (item.dialogueids != null)
            {

                total = total + item.dialogueids.Count * 3;
                foreach (var str in item.dialogueids)
                {
                    planNum += Director.FindGraspNum(str, ElementType.Dialogue);
                }

            }
            if (item.paragraphids != null)
            {
                total = total + item.paragraphids.Count * 3;
                foreach (var str in item.paragraphids)
                {
                    planNum += Director.FindGraspNum(str, ElementType.Paragraph);
                }


            }
        }

        if (total != 0)
        {
            float count = (float)planNum / total;
            if (count > 1)
                count = 1;
            if (count > 0)
            {
                scoreImage.SetActive(true);
            }
            planText.text = ((int)(count * 100)) + "%";
        }
    }

    void OnDisable()
    {
        // Stops any coroutines running on this item when it is disabled.
        StopAllCoroutines();
    }
}
