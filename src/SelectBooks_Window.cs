/*
 * Lists the books currently held by PKManager, one cloned entry each, and lets each be removed.
 * Init clears earlier clones and rebuilds from GetAllBooks, so it must be called again to show
 * changes made elsewhere. A removal deletes the book in PKManager, notifies the delegate set by
 * SetDelegate and updates the title count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 已选择书籍界面
public class SelectBooks_Window : MonoBehaviour
{
    public Text titleText;
    public Transform bookPrefab;
    public delegate void DeleteBookDelegate();//当点击删除按钮后通知 PKGameCreatRoomCtrl 更新SelectBooksText
    public DeleteBookDelegate deleteBookDelegate;//代理
    private List<GameObject> bookObjList = new List<GameObject>();
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void Init()
    {
        // The template stays hidden; only the clones built below are shown.
        bookPrefab.gameObject.SetActive(false);
        if (bookObjList.Count>0)
        {
            for (int i = 0; i < bookObjList.Count; i++)
            {
                Destroy(bookObjList[i]);
            }
            bookObjList.Clear();
        }
        titleText.text = "已选择课本：" + PKManager.Instance.GetSelectBookCount();
        var all = PKManager.Instance.GetAllBooks();
        foreach (var onebook in all)
        {
            Transform bookTF = Instantiate(bookPrefab, bookPrefab.parent);
            string bookname = PKManager.Instance.GetBookName(onebook.Key);
            Sprite sprite = Tools.GetBookSprite(PKManager.Instance.GetBookImageStr(onebook.Key));
            bookTF.GetComponent<BookItem_Window>().Init(onebook.Key, bookname, sprite,onebook.Value);
            bookTF.gameObject.SetActive(true);
            bookTF.GetComponent<BookItem_Window>().SetDelegate((string bid) =>
            {
                // The entry is dropped from bookObjList so the next Init does not try to destroy
                // it again.
                if (bookObjList.Contains(bookTF.gameObject))
                {
                    bookObjList.Remove(bookTF.gameObject);
                }
                PKManager.Instance.DeleteBook(bid);
                deleteBookDelegate?.Invoke();
                titleText.text = "已选择课本：" + PKManager.Instance.GetSelectBookCount();
            });
            bookObjList.Add(bookTF.gameObject);
        }
    }
    /// <summary>
    /// Replaces any earlier delegate instead of adding to it.
    /// </summary>
    public void SetDelegate(DeleteBookDelegate del)
    {
        deleteBookDelegate = del;
    }
}
