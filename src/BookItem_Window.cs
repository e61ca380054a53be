/*
 * Shows one book card in game: Init fills the cover and title and adds one cloned unit row per
 * unit in the word data. The delete button passes the stored book ID to a delegate set by the
 * caller, then the card destroys itself, so SetDelegate must run first for anyone to be told.
 */
using UnityEngine;
using UnityEngine.UI;
using DevelopEngine;
using Mono.Data.Sqlite;

/// <summary>
/// 用于在游戏时加载读取
/// </summary>
public class BookItem_Window : MonoBehaviour
{
    public Image bookImage;
    public Text bookNameText;
    public Transform unitPrefab;

    /// <summary>
    /// Set by Init; this is the value handed to the delete delegate.
    /// </summary>
    private string bookID;

    public delegate void DeleteBookDelegate(string s);
    public DeleteBookDelegate deleteBookDelegate;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(string bookid, string bookname, Sprite bookIma, BookWordData bookWordData)
    {
        bookID = bookid;
        bookNameText.text = bookname;
        bookImage.sprite = bookIma;
        foreach (BookWordData.UnitWordStruct unitWordStruct in bookWordData.units)
        {
            //Instantiate单元item预制体
            Transform unitItem = Instantiate(unitPrefab, unitPrefab.parent);
            //设置item的单元名称
            unitItem.Find("Text").GetComponent<Text>().text = unitWordStruct.unitname;
        }
        // The template row is hidden last, so only the clones made beside it under the same parent
        // stay visible.
        unitPrefab.gameObject.SetActive(false);
    }

    public void SetDelegate(DeleteBookDelegate del)
    {
        this.deleteBookDelegate = del;
    }

    public void OnDeleteButtonClicked()
    {
        deleteBookDelegate?.Invoke(bookID);
        Destroy(gameObject);
    }
}
