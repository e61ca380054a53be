/*
 * Shows the units of one book as PKUnitItem clones and saves the chosen units back to PKManager
 * when the panel is disabled. Init creates one item per unit in the given BookWordData and
 * preselects those PKManager already records, and Refresh re-reads those records for existing
 * items. On disable the book is removed from PKManager and re-added with only its selected units.
 * The items are then destroyed, and the delegate receives the new count of selected books.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnitsPanelCtrl : MonoBehaviour
{
    public Image bookImage;
    public Text bookNameText;//使用
    public Text unitCountText;
    public Transform unitPrefab;
    private string bookID;
    private string grade;

    //通知 PKGameCreatRoomCtrl 并令PKGameCreatRoomCtrl更新 selectbook显示状态
    public delegate void SelectBookDelegate(int count);
    public SelectBookDelegate selectBookDelegate;
    List<PKUnitItem> unitItemList = new List<PKUnitItem>();
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void SetDelegate(SelectBookDelegate del)
    {
        selectBookDelegate = del;
    }
    /// <summary>
    /// 初始化选择单元面板
    /// </summary>
    /// <param name="bookid"></param>
    /// <param name="na"></param>
    /// <param name="sprite"></param>
    /// <param name="bookWordData"></param>
    public void Init(string bookid, string na,Sprite sprite,BookWordData bookWordData)
    {
        bookImage.sprite = sprite;
        bookNameText.text = na;
        unitCountText.text = "单元：" + bookWordData.units.Count;
        this.gameObject.SetActive(true);
        bookID = bookid;
        CreateUnits(bookWordData);
        // The template is hidden after cloning; each clone activates itself in PKUnitItem.Init.
        unitPrefab.gameObject.SetActive(false);
    }
    //创建单元单选选择按钮
    private void CreateUnits(BookWordData bookWordData)
    {
        //获取单元
        foreach (var unitStruct in bookWordData.units)
        {
            CreateUnit(unitStruct.unitname, unitStruct);
        }
    }
    private void CreateUnit(string unitID,BookWordData.UnitWordStruct unit)
    {
        Transform unitTF = Instantiate(unitPrefab, unitPrefab.parent);
        unitTF.GetComponent<PKUnitItem>().Init(unitID,unit);
        //如果单元已被选中
        unitTF.GetComponent<PKUnitItem>().Select(PKManager.Instance.IsSelectedUnit(bookID, unitID));
        unitItemList.Add(unitTF.GetComponent<PKUnitItem>());
    }

    public void Refresh()
    {
        foreach (var unitItem in unitItemList)
        {
            PKUnitItem item = unitItem.GetComponent<PKUnitItem>();
            // Only updates the selection of existing items; it adds or removes none.
            item?.Select(PKManager.Instance.IsSelectedUnit(bookID, item?.GetUnitID()));
        }
    }
    private void OnDisable()
    {
        BookWordData bookWordData = new BookWordData();
        bookWordData.units = new List<BookWordData.UnitWordStruct>();
        //先清除
        PKManager.Instance.DeleteBook(bookID);
        foreach (PKUnitItem item in unitItemList)
        {
            if (item.IsSelect())//获取选中的unit
            {
                bookWordData.units.Add(item.GetUnitStruct());
            }
        }
        if(bookWordData.units.Count > 0)//如果选择了该课本下的unit，则加入课本表
        {
            // Example: with 5 units and 2 selected, the book is stored with those 2 unit structs,
            // 5 as its unit count and the sprite's name as its image key.
            PKManager.Instance.AddBook(bookID, bookNameText.text, bookImage.sprite.name, unitItemList.Count, bookWordData);
        }
        else
        {
            PKManager.Instance.DeleteBook(bookID);
        }
        
        // Items are destroyed so the next Init starts with an empty list.
        for (int i = 0; i < unitItemList.Count; i++)
        {
            Destroy(unitItemList[i].gameObject);
        }
        unitItemList.Clear();
        int count = PKManager.Instance.GetSelectBookCount();
        // The count passed on covers every book in PKManager, not just this one.
        selectBookDelegate?.Invoke(count);
    }
}
