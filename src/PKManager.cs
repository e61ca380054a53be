/*
 * Keeps the session's chosen textbooks and game type in one lazily created shared instance. Four
 * dictionaries keyed by book id hold the name, image string, word data and total unit count.
 * AddBook and DeleteBook change all four together and ClearBook empties them, so a key present in
 * one is present in all. Query methods read these tables to check a selection, build a compact
 * book string and a display line, and map the game type to a scene name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PK管理器
/// </summary>
public class PKManager 
{
    /// <summary>
    /// 单例
    /// </summary>
    private static PKManager _instance;
    /// <summary>
    /// Created on first read; the setter can replace the instance or null it, and a null is
    /// recreated empty on the next read.
    /// </summary>
    public static PKManager Instance {
        get {
            if (_instance == null)
            {
                _instance = new PKManager();
            }
            return _instance;    
        }
        set {
            _instance = value;
        }
    }

    /// <summary>
    /// Must equal one of the cases in GetGameSceneName, otherwise no scene name is produced.
    /// </summary>
    public string currentGameType = "";
    //选择的课本
    private Dictionary<string, string> selectBookList = new Dictionary<string, string>();
    private Dictionary<string, string> selectBookImageList = new Dictionary<string, string>();
    private Dictionary<string, BookWordData> selectBookDics = new Dictionary<string, BookWordData>();
    private Dictionary<string, int> selectBookUnitCountDics=new Dictionary<string, int>();//统计课本总的nuit的数量

    public bool IsHave_Word = true;
    public bool IsHave_Paragraph = true;
    public bool IsHave_Dialogue = true;

    /// <summary>
    /// 清空课本
    /// </summary>
    public void ClearBook(){
        selectBookList.Clear();
        selectBookImageList.Clear();
        selectBookDics.Clear();
        selectBookUnitCountDics.Clear();//统计课本总的nuit的数量
        Debug.Log("清空选择的课本");
    }

    /// <summary>
    /// 添加课本
    /// </summary>
    public void AddBook(string bookid,string bookname,string bookima, int unitCount, BookWordData bookWordData = null) {
        // A book id already present is ignored, so the first name, image, data and unit count
        // stay; the word data defaults to null, and IsSelectedUnit, GetBookNames and
        // GetSelectContent read units from whatever is stored here.
        if (selectBookList == null)
        {
            selectBookList = new Dictionary<string, string>();
        }
        if (!selectBookList.ContainsKey(bookid))
        {
            Debug.Log("添加课本：" + bookid+"    "+bookname);
            selectBookList.Add(bookid, bookname);
            selectBookImageList.Add(bookid, bookima);

            selectBookDics.Add(bookid, bookWordData);
            selectBookUnitCountDics.Add(bookid,unitCount);
        }
    }

    /// <summary>
    /// 是否已选
    /// </summary>
    /// <param name="bookid"></param>
    /// <returns></returns>
    public bool IsSelected(string bookid)
    {
        if (selectBookList == null)
        {
            selectBookList = new Dictionary<string, string>();
        }
        if (!selectBookList.ContainsKey(bookid))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 单元是否选中
    /// </summary>
    /// <param name="bookid"></param>
    /// <param name="unitid"></param>
    /// <returns></returns>
    public bool IsSelectedUnit(string bookid, string unitid) 
    {
        if (!IsSelected(bookid))
        {
            return false;
        }

        // The book must be selected first, then unitid must equal the unitname of one stored unit.
        foreach (var item in selectBookDics[bookid].units)
        {
            if (item.unitname == unitid)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 删除课本
    /// </summary>
    public void DeleteBook(string bookid)
    {
        if (selectBookList == null)
        {
            return;
        }
        if (selectBookList.ContainsKey(bookid))
        {
            Debug.Log("删除课本：" + bookid );
            selectBookList.Remove(bookid);
            selectBookImageList.Remove(bookid);
            selectBookDics.Remove(bookid);
            selectBookUnitCountDics.Remove(bookid);
        }
    }

    /// <summary>
    /// 获取所有课本的单词
    /// </summary>
    /// <returns></returns>
    public List<BookWordData> GetBookWordDatas() {
        List<BookWordData> bookWordDatas = new List<BookWordData>();
        foreach (var item in selectBookDics)
        {
            bookWordDatas.Add(item.Value);
        }
        
        return bookWordDatas;
    }

    /// <summary>
    /// 获取课本
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, BookWordData> GetAllBooks() {
        // Returns the live dictionary, so changes the caller makes alter the selection itself.
        return selectBookDics;
    }

    /// <summary>
    /// Builds one string of book ids, not names, separated by '|'; a book whose stored units number
    /// fewer than its total unit count also gets '#' and its unit names joined by '_'. Example: b1
    /// with 5 units and units 1 and 3 chosen, plus a fully chosen b2, gives b1#1_3|b2.
    /// </summary>
    public string GetBookNames() {
        string bookNames = "";
        foreach (KeyValuePair<string, string> p in selectBookList)
        {
            string bookName = p.Key;
            if (selectBookDics[p.Key].units.Count < selectBookUnitCountDics[p.Key])
            {
                List<string> unitnames = new List<string>();
                foreach (var item in selectBookDics[p.Key].units)
                {
                    unitnames.Add(item.unitname);
                }
                bookName = bookName + "#" + string.Join("_", unitnames);
            }
            bookNames = bookNames + bookName + "|";
        }

        Debug.Log("课本名称：" + bookNames);
        if (bookNames.Length == 0)
        {
            return bookNames;
        }
        // Drops the '|' added after the last book; with no books the empty string is returned as
        // is.
        return bookNames.Remove(bookNames.Length-1,1);
    }
    
    public string GetBookName(string bookid) {
        string bookname = "";
        // An unknown id gives an empty string rather than an exception.
        if (!selectBookList.TryGetValue(bookid,out bookname))
        {
            return "";
        }
        return bookname;
    }

    public string GetBookImageStr(string bookid) {
        string bookImageStr = "";
        if (!selectBookImageList.TryGetValue(bookid, out bookImageStr))
        {
            return "";
        }
        return bookImageStr;
    }
    
    /// <summary>
    /// 获取课本数量
    /// </summary>
    /// <returns></returns>
    public int GetSelectBookCount() {
        if (selectBookList == null)
        {
            return 0;
        }
        return selectBookList.Count;
    }

    /// <summary>
    /// 获取选择的信息
    /// </summary>
    /// <returns></returns>
    public string GetSelectContent() {
        // Each book adds 'Name: Unit ', then every unit name followed by '、 ', then four spaces;
        // the Replace strips the '、 ' left before those spaces. Example: units 1 and 2 of book X
        // become 'X: Unit 1、 2    '.
        string selectContent = "";
        foreach (KeyValuePair<string, string> p in selectBookList)
        {
            selectContent+=p.Value +": Unit ";
            foreach (var item in selectBookDics[p.Key].units)
            {
                selectContent += item.unitname + "、 ";
            }
            selectContent += "    ";
        }
        return selectContent.Replace("、     ", "    ");
    }

    /// <summary>
    /// 获取到游戏场景
    /// </summary>
    /// <returns></returns>
    public string GetGameSceneName() {
        string SceneName = "";
        // Only the three listed types map to a scene of the same name; any other value, including
        // the empty default, gives an empty string.
        switch (currentGameType)
        {
            case "PK Car":
                SceneName = "PK Car";
                break;
            case "Trade War":
                SceneName = "Trade War";
                break;
            case "Missile Defense":
                SceneName = "Missile Defense";
                break;

        }
        return SceneName;
    }
}
