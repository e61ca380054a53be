/*
 * Drives a two-level book picker. ChangeBookLimit reads checker_versionname rows for one grade
 * type, SetBooks groups their versions by name in bookDic, and RefreshVersions builds one toggle
 * per name. Turning a toggle on sets BookVersion, whose setter calls RefreshBooks to rebuild the
 * book cards from checker_allcourse. Clicking a card hands its data to unitsPanelCtrl. bookLimit,
 * bookObjInfos and BookVersion are shared state, so ChangeBookLimit must run before any toggle or
 * refresh.
 */
using System.Collections.Generic;
using Mono.Data.Sqlite;
using UnityEngine;
using UnityEngine.UI;
using System.Data;
using UnityEngine.Events;

public class BooksPanelCtrl : MonoBehaviour
{
    public GameObject versionToggleObj;
    private List<GameObject> versionToggleObjs;
    public GameObject bookObj;
    private List<GameObject> bookObjs;

    private string bookVersion;
    private List<BookObj> bookObjInfos;
    private Dictionary<string, List<string>> bookDic;

    private SqliteDataReader sqliteDataReader;
    private DataTableReader mySqldataTableReader;

    public UnitsPanelCtrl unitsPanelCtrl;

    private string bookLimit;

    /// <summary>
    /// Holds a book name chosen from the toggles, and is compared with BookObj.name. The setter
    /// rebuilds the cards on every assignment, even when the value is unchanged.
    /// </summary>
    public string BookVersion
    {
        get => bookVersion;
        set
        {
            if (value != this.bookVersion)
            {
                this.bookVersion = value;
            }
            Debug.Log("选择版本：" + bookVersion);
            RefreshBooks();
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Both objects are templates: they stay hidden and are cloned under the same parent.
        versionToggleObj.gameObject.SetActive(false);
        bookObj.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// 更改课本
    /// </summary>
    /// <param name="limit"></param>
    public void ChangeBookLimit(int limit)
    {
        // The list is reused when present, so each call starts from an empty set of rows.
        if (bookObjInfos != null)
        {
            bookObjInfos.Clear();
        }
        else
        {
            bookObjInfos = new List<BookObj>();
        }
        bookDic = new Dictionary<string, List<string>>();
        bookLimit = limit.ToString();
        // Clearing the selection means the first toggle's listener sees a different value and
        // rebuilds the cards when RefreshVersions switches it on.
        bookVersion = null;
        try
        {
            sqliteDataReader = OperatingDB.Instance.db.Select("checker_versionname", "gradeType", limit.ToString());
            while (sqliteDataReader.Read())
            {
                string version = sqliteDataReader.GetString(sqliteDataReader.GetOrdinal("version"));
                string name = sqliteDataReader.GetString(sqliteDataReader.GetOrdinal("name"));
                string grade = sqliteDataReader.GetInt32(sqliteDataReader.GetOrdinal("grade")).ToString();
                string time = sqliteDataReader.GetInt32(sqliteDataReader.GetOrdinal("time")).ToString();
                bookObjInfos.Add(new BookObj(version, grade, name, time));
            }
        }
        catch (System.Exception e)
        {
            // A failing query is only logged; SetBooks still runs with the rows read so far,
            // possibly none, and the old toggles are cleared.
            Debug.Log(e.Message);
        }
        SetBooks();
    }
    private void SetBooks()
    {
        if (bookObjInfos != null && bookObjInfos.Count > 0)
        {
            foreach (BookObj book in bookObjInfos)
            {
                if (bookDic.ContainsKey(book.name))
                {
                    // Versions are de-duplicated per name, so two rows with the same name and
                    // version give one entry.
                    if (!bookDic[book.name].Contains(book.version)) bookDic[book.name].Add(book.version);
                }
                else
                {
                    bookDic.Add(book.name, new List<string> { book.version });
                }
            }
        }
        RefreshVersions();
    }

    private void RefreshVersions()
    {
        if (versionToggleObjs == null) { versionToggleObjs = new List<GameObject>(); }
        ClearObjs(versionToggleObjs);
        foreach (string tBook in bookDic.Keys)
        {
            /**遍历我的book*/
            GameObject toggleObj = Instantiate(versionToggleObj, versionToggleObj.transform.parent);
            versionToggleObjs.Add(toggleObj);
            toggleObj.SetActive(true);
            toggleObj.GetComponentInChildren<Text>().text = tBook;
            toggleObj.GetComponent<Toggle>().isOn = false;
            // The listener reacts only to being switched on, and it skips the setter when this
            // name is already selected.
            toggleObj.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool b) {
                if (b)
                {
                    if (BookVersion != tBook)
                        BookVersion = tBook;
                }
            });
        }
        Debug.Log("versionToggleObjs.Count: " + versionToggleObjs.Count);
        // Switching the first toggle on fires its listener, which selects that name and fills the
        // cards; with no rows there is no toggle, and the old cards stay.
        if (versionToggleObjs.Count > 0) versionToggleObjs[0].GetComponent<Toggle>().isOn = true;
    }

    private void RefreshBooks()
    {
        if (bookObjs == null) { bookObjs = new List<GameObject>(); }
        ClearObjs(bookObjs);
        //创建书本item
        foreach (BookObj book in bookObjInfos)
        {
            // Only rows whose name matches the chosen toggle are used; each one queries
            // checker_allcourse with the row's version and the stored grade type.
            if (book.name == BookVersion)
            {
                int grade = int.Parse(book.grades);
                sqliteDataReader = OperatingDB.Instance.db.Select("checker_allcourse", new string[] { "course_grade", "course_type" }, new string[] { book.version, bookLimit });
                while (sqliteDataReader.Read())
                {
                    string bookid = sqliteDataReader.GetString(sqliteDataReader.GetOrdinal("course_name"));
                    string bookName = sqliteDataReader.GetString(sqliteDataReader.GetOrdinal("bookname"));
                    string bookIma = sqliteDataReader.GetString(sqliteDataReader.GetOrdinal("ima"));
                    // A course name must start with version, a dash and grade: for version "pep"
                    // and grade "3", only IDs beginning "pep-3" become cards.
                    if (bookid.StartsWith(book.version + "-" + book.grades))
                    {
                        CreateBookObj(bookid, bookName, bookIma);
                    }
                }
            }
        }
    }
    /// <summary>
    /// 创建book
    /// </summary>
    private void CreateBookObj(string bookid, string bookname, string spritename)
    {
        PKBookItem bookItem = Instantiate(bookObj, bookObj.transform.parent).GetComponent<PKBookItem>();
        bookItem.Init(bookid, bookname, spritename);
        bookItem.Select(PKManager.Instance.IsSelected(bookid));
        bookItem.GetComponent<Button>().onClick.AddListener(() =>
        {
            Debug.Log("选择课本：" + bookItem.nameText.text);
            // Passes the card's own ID, name, image and word data on to the units panel.
            unitsPanelCtrl.Init(bookid, bookItem.GetBookName(), bookItem.GetBookImage(), bookItem.bookWordData);
        });
        // Each card goes to the index that matches its creation order, so the cards keep query
        // order under the parent.
        bookItem.transform.SetSiblingIndex(bookObjs.Count);
        bookObjs.Add(bookItem.gameObject);
        bookItem.gameObject.SetActive(true);
    }
    /// <summary>
    /// use by welcomepanelctrl ,when panel enable
    /// </summary>
    public void ResfreshSelectBook()
    {
        foreach (GameObject book in bookObjs)
        {
            PKBookItem bookItem = book.GetComponent<PKBookItem>();
            // Re-reads each card's selected state from PKManager.
            bookItem?.Select(PKManager.Instance.IsSelected(bookItem?.GetBookID()));
        }
    }
    /// <summary>
    /// 移除子物体
    /// </summary>
    /// <param name="gameObjects"></param>
    private void ClearObjs(List<GameObject> gameObjects)
    {
        if (gameObjects.Count > 0)
        {
            // Destroy takes effect at the end of the frame, so the objects can still exist briefly
            // after the list is emptied.
            for (int i = 0; i < gameObjects.Count; i++)
            {
                Destroy(gameObjects[i]);
            }
            gameObjects.Clear();
        }
    }
}
