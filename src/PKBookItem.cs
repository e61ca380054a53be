/*
 * Represents one selectable book and loads that book's unit contents from the local SQLite
 * database as soon as Init is called. GetBookInfo builds a fresh BookWordData: word rows create
 * the units first, then dialogue and paragraph rows are merged into those units, adding units that
 * had no words. Selection is held only in whether selectObj is active. The reader field is reused
 * by each query, so it refers to the last one run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using DevelopEngine;
using Mono.Data.Sqlite;
using System.Data;
public class PKBookItem : MonoBehaviour, IPointerEnterHandler,IPointerExitHandler
{
    public TextMeshProUGUI nameText;
    public Image bookImage;
    public GameObject selectObj;
    public BookWordData bookWordData;
    private SqliteDataReader sqliteDataReader;
    private string bookID;
    private void OnEnable()
    {
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
    }
    public void OnPointerExit(PointerEventData eventData)
    {
    }
    /// <summary>
    /// Selection state lives in selectObj's own active flag, and IsSelect reads it back through
    /// activeSelf.
    /// </summary>
    public void Select(bool b)
    {
        selectObj.SetActive(b);
    }
    public bool IsSelect()//是否被选中
    {
        return selectObj.activeSelf;
    }
    public void Init(string bookid,string bookname ,string spriteID)
    {
        nameText.text = bookname;
        bookID = bookid;
        // If no sprite is found, the previous image stays in place.
        Sprite sprite = Tools.GetBookSprite(spriteID);
        if (sprite!=null)
        {
            bookImage.sprite = sprite;
        }
        // Loading runs on every Init, replacing any earlier bookWordData.
        SetBookInfo();
    }
    
    public void SetBookInfo()
    {
        GetBookInfo();
    }
    public string GetBookID()
    {
        return bookID;
    }
    public string GetBookName()
    {
        return nameText.text;
    }
    public Sprite GetBookImage()
    {
        return bookImage.sprite;
    }
    /// <summary>
    /// 获取课本下所有单元的 Word，dialogue，paragraph 信息
    /// </summary>
    private void GetBookInfo()
    {
        bookWordData = new BookWordData();
        bookWordData.units = new List<BookWordData.UnitWordStruct>();
        // Words must load first. GetBookWord appends units without looking for existing ones,
        // while the dialogue and paragraph passes find and extend units by name and type.
        GetBookWord();
        GetBookDiaOrPara("dialogue");
        GetBookDiaOrPara("paragraph");
    }
    private void GetBookDiaOrPara(string type)
    {
        // Only "dialogue" picks the dialogue table and column; any other value uses the paragraph
        // ones. Ids are then added only for "dialogue" or "paragraph".
        string table_name = type == "dialogue" ? "checker_book_dialogue_version" : "checker_book_paragraph_version";
        string column = type == "dialogue" ? "dialogue_id" : "paragraph_id";
        try
        {
            string old_unitid = "";
            // bookID is passed as the version value in a quoted SQL literal with each single quote
            // doubled, so O'B becomes 'O''B'.
            this.sqliteDataReader = OperatingDB.Instance.db.Select(table_name, "version", "'" + bookID?.Replace("'", "''") + "'");
            BookWordData.UnitWordStruct unitStruct = null;
            while (this.sqliteDataReader.Read())
            {
                string unitid = this.sqliteDataReader.GetString(this.sqliteDataReader.GetOrdinal("unit_id"));
                string diaOrParaid = this.sqliteDataReader.GetString(this.sqliteDataReader.GetOrdinal(column));
                // Rows are grouped by consecutive unit_id, so the unit lookup runs only when the
                // id changes. The first row always differs from the empty start value.
                if (old_unitid == unitid)
                {
                    if(type== "dialogue")
                    {
                        unitStruct.dialogueids.Add(diaOrParaid);
                    }
                    else if(type== "paragraph")
                    {
                        unitStruct.paragraphids.Add(diaOrParaid);
                    }
                        
                }
                else
                {
                    old_unitid = unitid;
                    // The unit type is the book id's last character read as a digit, so an id
                    // ending in 4 gives 4. A non-digit leaves 0.
                    int.TryParse(bookID[bookID.Length - 1].ToString(), out var s);
                    // Looks for a unit from the word pass with the same name and type. If none
                    // exists, an empty unit is added so units with only dialogues or paragraphs
                    // still appear.
                    unitStruct = bookWordData.FindUnit(unitid, s);
                    if (unitStruct == null)
                    {
                        unitStruct = new BookWordData.UnitWordStruct();
                        unitStruct.unitname = unitid;
                        unitStruct.unittype = s;
                        unitStruct.words = new List<string>();
                        unitStruct.dialogueids = new List<string>();
                        unitStruct.paragraphids = new List<string>();
                        bookWordData.units.Add(unitStruct);
                    }
                    
                    if (type == "dialogue")
                    {
                        unitStruct.dialogueids.Add(diaOrParaid);
                    }
                    else if (type == "paragraph")
                    {
                        unitStruct.paragraphids.Add(diaOrParaid);
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            // Any failure, such as a missing table or column, is only logged. Units read before it
            // remain in bookWordData.
            Debug.Log(e.Message);
            return;
        }
    }
    private void GetBookWord()
    {
        try
        {
            string old_unitid = "";
            this.sqliteDataReader = OperatingDB.Instance.db.Select("checker_book_word_version", "version", "'" + bookID?.Replace("'", "''") + "'");
            BookWordData.UnitWordStruct unitStruct = null;
            while (this.sqliteDataReader.Read())
            {
                string unitid = this.sqliteDataReader.GetString(this.sqliteDataReader.GetOrdinal("unit_id"));
                string wordid = this.sqliteDataReader.GetString(this.sqliteDataReader.GetOrdinal("word_id"));
                // Unlike the merge pass, a unit_id that reappears after other ids starts a second
                // unit entry here, so the result depends on rows arriving grouped by unit.
                if (old_unitid == unitid)
                {
                    unitStruct.words.Add(wordid);
                }
                else
                {
                    old_unitid = unitid;
                    unitStruct = new BookWordData.UnitWordStruct();
                    unitStruct.unitname = unitid;
                    int.TryParse(bookID[bookID.Length - 1].ToString(), out unitStruct.unittype);
                    unitStruct.words = new List<string>() { wordid };
                    unitStruct.paragraphids = new List<string>();
                    unitStruct.dialogueids = new List<string>();
                    bookWordData.units.Add(unitStruct);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
            return;
        }
    }
}
