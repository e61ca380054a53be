/*
 * Lets the user choose which book names of the current grade type are on the shelf. InitBook
 * groups the grade type's books by name. InitVersion builds one row per name with add and minus
 * buttons, plus one item per book, shaded when its name is not on the shelf. The add and minus
 * buttons change Data.bookShelfList in memory, update the shading and set isSet. The back button
 * sends the shelf through WebTools.SetBookShelf only when isSet is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BooksShelfPanel : MonoBehaviour
{
    public BookShelfItem bookItem;
    public GameObject versionObj;
    public GameObject[] GradeTypeButtons;

    private List<BookObj> bookObjs;
    /// <summary>
    /// Maps each book name to its BookObj entries, and the keys become the row names.
    /// </summary>
    private Dictionary<string, List<BookObj>> bookDic;

    private List<GameObject> versionObjs;

    public List<BookShelfItem> gameObjects;

    //判断书架是否有改动
    private Boolean isSet = false;

    // Start is called before the first frame update
    void Start()
    {
    }

    private void OnEnable()
    {
        // Changes are tracked from each enable, so leaving without touching a button skips the
        // upload.
        isSet = false;
        InitGradeTypeButtons();
        InitBook();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// All highlights are hidden and tinted by Data.isCyclopedia, and only the current grade type's
    /// highlight is shown. Data.gradeType cast to int must be a valid button index.
    /// </summary>
    private void InitGradeTypeButtons()
    {
        for (int i = 0; i < GradeTypeButtons.Length; i++)
        {
            var image = GradeTypeButtons[i].GetComponentInChildren<Image>();
            image.enabled = false;

            if (Data.isCyclopedia)
            {
                image.color = new Color(159.0f / 255.0f, 81.0f / 255.0f, 236.0f / 255.0f, 1.0f);
            }
            else
            {
                image.color = new Color(18.0f / 255.0f, 206.0f / 255.0f, 55.0f / 255.0f, 1.0f);
            }
        }
        GradeTypeButtons[(int)Data.gradeType].GetComponentInChildren<Image>().enabled = true;
    }

    /// <summary>
    /// Marks a book new when its time text, split on '-' into three integers, gives a Tools.GetDays
    /// result from 0 to 30. A parse failure is only logged. The books are then grouped by name, and
    /// a BookObj already in its name's list is not added again.
    /// </summary>
    private void InitBook()
    {
        //板块选择
        bookObjs = Data.GetBookObjs(((int)Data.gradeType).ToString());
        bookDic = new Dictionary<string, List<BookObj>>();

        foreach (var bookObj in bookObjs)
        {
            try
            {
                if (!string.IsNullOrEmpty(bookObj.time))
                {
                    var tTime = bookObj.time.Split('-');
                    var days = Tools.GetDays(int.Parse(tTime[0]), int.Parse(tTime[1]), int.Parse(tTime[2]));

                    if (days >= 0 && days <= 30)
                    {
                        bookObj.isNew = true;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }

            if (bookDic.Keys.Contains(bookObj.name))
            {
                if (!bookDic[bookObj.name].Contains(bookObj))
                {
                    bookDic[bookObj.name].Add(bookObj);
                }
            }
            else
            {
                bookDic.Add(bookObj.name, new List<BookObj>() { bookObj });
            }
        }

        InitVersion();
    }

    /// <summary>
    /// 初始化版本选项界面
    /// </summary>
    private void InitVersion()
    {
        if (versionObjs == null)
        {
            versionObjs = new List<GameObject>();
        }
        for (int i = 0; i < versionObjs.Count; i++)
        {
            Destroy(versionObjs[i].gameObject);
        }
        versionObjs.Clear();
        // The old book items are cleared along with the rows, because each new row creates its own
        // items through InitBookItem.
        InitGameObjects();
        foreach (var tBook in bookDic.Keys)
        {
            GameObject obj = Instantiate(versionObj, versionObj.transform.parent);
            obj.name = tBook;
            versionObjs.Add(obj);
            obj.SetActive(true);
            obj.GetComponentInChildren<TextMeshProUGUI>().text = tBook;

            // A name found on the shelf for this grade type shows the minus button and unshaded
            // items, and any other name shows the add button and shaded items.
            if (Data.FindBookShelf(tBook, (int)Data.gradeType) != null)
            {
                obj.transform.Find("AddButton").gameObject.SetActive(false);
                obj.transform.Find("MinusButton").gameObject.SetActive(true);

                InitBookItem(bookDic[tBook], true);
            }
            else
            {
                obj.transform.Find("AddButton").gameObject.SetActive(true);
                obj.transform.Find("MinusButton").gameObject.SetActive(false);
                InitBookItem(bookDic[tBook], false);
            }

            //按钮监听
            obj.transform.Find("AddButton").GetComponent<Button>().onClick.AddListener(delegate ()
            {
                // These handlers mark the shelf as changed, swap which button is visible and pass
                // the row name, which equals tBook, to UpdateVersion.
                isSet = true;
                obj.transform.Find("AddButton").gameObject.SetActive(false);
                obj.transform.Find("MinusButton").gameObject.SetActive(true);
                UpdateVersion(true, obj.name);
            });

            obj.transform.Find("MinusButton").GetComponent<Button>().onClick.AddListener(delegate ()
            {
                isSet = true;
                obj.transform.Find("AddButton").gameObject.SetActive(true);
                obj.transform.Find("MinusButton").gameObject.SetActive(false);
                UpdateVersion(false, obj.name);
            });
        }
    }

    /// <summary>
    /// 更新变化信息
    /// </summary>
    /// <param name="isAdd"></param>
    /// <param name="name"></param>
    private void UpdateVersion(bool isAdd, string name)
    {
        // Adding only happens when the name is not already on the shelf, and removing only when it
        // is, so repeated clicks never create duplicates or remove a missing entry.
        var tShelfData = Data.FindBookShelf(name, (int)Data.gradeType);
        if (isAdd)
        {
            if (tShelfData == null)
            {
                Data.bookShelfList.Add(new TaskBookShelfData(((int)Data.gradeType).ToString(), name));
            }
        }
        else
        {
            if (tShelfData != null)
            {
                Data.bookShelfList.Remove(tShelfData);
            }
        }
        UpdateBookitem(isAdd, name);
    }

    /// <summary>
    /// An item matches when its version field equals the name. InitBookItem stores the book name
    /// there, so every item of that name changes shade together.
    /// </summary>
    private void UpdateBookitem(bool isAdd,string name)
    {
        foreach(var bookItem in gameObjects)
        {
            if (name == bookItem.version)
            {
                bookItem.shadeImage.gameObject.SetActive(!isAdd);
            }
        }
    }

    public void onGradeTypeButtonClicked(int num)
    {
        if (num == (int)Data.gradeType)
        {
            return;
        }
        // isSet is not cleared here, so edits made under another grade type are still sent when
        // leaving.
        GradeTypeButtons[(int)Data.gradeType].GetComponentInChildren<Image>().enabled = false;
        Data.gradeType = (Constants.GradeType)num;
        InitBook();
        GradeTypeButtons[(int)Data.gradeType].GetComponentInChildren<Image>().enabled = true;
    }

    /// <summary>
    /// Each item is cloned beside the bookItem template and gets a file-style name built from the
    /// course id, version and grade. Its version field holds the book name so UpdateBookitem can
    /// find it, and isHave decides whether it starts unshaded.
    /// </summary>
    private void InitBookItem(List<BookObj> pBookObjs, bool isHave)
    {
        foreach (var tBookObj in pBookObjs)
        {
            int tGrade = int.Parse(tBookObj.grades);
            BookShelfItem item = Instantiate(bookItem, bookItem.transform.parent);
            gameObjects.Add(item);
            var bookName = Tools.ToLower(Data.courseObj.courseid + "_" + tBookObj.version + "_" + tGrade);

            item.gameObject.name = bookName;
            item.nameText.text = Tools.GetBookName(tBookObj.version, tGrade, true);
            item.bookImage.sprite = Tools.GetBookSprite(tBookObj.version, tGrade.ToString());
            item.version = tBookObj.name;
            if (tBookObj.isNew)
            {
                item.newUpdateImage.SetActive(true);
            }
            item.shadeImage.gameObject.SetActive(!isHave);
            item.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 初始化重叠书籍键值对
    /// </summary>
    private void InitGameObjects()
    {
        if (gameObjects == null)
        {
            gameObjects = new List<BookShelfItem>();
        }

        // Destroys the items from the previous build and empties the list. A null list is created
        // first.
        for (int i = 0; i < gameObjects.Count; i++)
        {
            Destroy(gameObjects[i].gameObject);
        }
        gameObjects.Clear();
    }

    /// <summary>
    /// 返回按钮事件为保存当前书架，若成功则跳转书架界面
    /// </summary>
    public void onBackButtonCliked()
    {
        //判断是否有更改
        if (isSet)
        {
            // The loading overlay stays up until the upload callback runs. The page goes back
            // whether or not the upload succeeded, and a failure only adds a dialog.
            PageManager.Get.loadingAniPanel.SetActive(true);
            StartCoroutine(WebTools.SetBookShelf(delegate (bool b)
            {
                PageManager.Get.loadingAniPanel.SetActive(false);
                PageManager.Get.onBackButtonClicked();
                if(!b)
                {
                    CoreEngine.Get.ConfirmDialog("网络错误，当前书架改动未成功保存", delegate ()
                    {
                        CoreEngine.Get.confirmDialog.SetActive(false);
                    }, delegate ()
                    {
                    },false);
                }
            }));
        }
        else
        {
            PageManager.Get.onBackButtonClicked();
        }
    }
}
