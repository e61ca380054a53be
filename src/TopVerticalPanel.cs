/*
 * Lays out chosen word tiles in wrapping rows. Each row is a clone of the HorizontalLayout
 * template, and a new row starts when the next tile would pass the template's width. wordItemList
 * keeps tiles in the order chosen, which DialogueReading grades against. Removing a tile returns
 * it to its bottom-panel slot and re-flows every remaining tile from the first row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 上面的容器
/// </summary>
public class TopVerticalPanel : MonoBehaviour
{
    //VerticalLayoutGroup 是预设版，存在Content下面
    public Transform HorizontalLayout;
    public Transform parent; //把VerticalLayoutGroup放下面的物体里面，为了方便隐藏

    public VerticalPanel verticalPanel;

    public List<WordItemObj_RedingGame> wordItemList;
    //VerticalLayoutGroup 显示table的Content 集合
    private List<Transform> layoutList;

    private Transform content;
    //看看当前的长度
    private float maxLength;
    private float length;

  
    /// <summary>
    /// Destroys all rows, and with isAll every chosen tile too, then measures the template width
    /// and opens one empty row.
    /// </summary>
    public void Init(bool isAll = false)
    {
        if (wordItemList == null)
        {
            wordItemList = new List<WordItemObj_RedingGame>();
        }
        if (isAll)
        {
            for (int i = 0; i < wordItemList.Count; i++)
            {
                Destroy(wordItemList[i].gameObject);
            }
            wordItemList.Clear();
        }

        if (layoutList == null)
        {
            layoutList = new List<Transform>();
        }
        for (int i = 0; i < layoutList.Count; i++)
        {
            Destroy(layoutList[i].gameObject);
        }

        layoutList.Clear();

        //看下长度是多少，取这么长
        maxLength = HorizontalLayout.GetComponent<RectTransform>().rect.width;
        length = 0;
        content = Instantiate(HorizontalLayout, HorizontalLayout.parent);
        content.gameObject.SetActive(true);
        
        layoutList.Add(content);
    }

    public void AddWordItem(WordItemObj_RedingGame pWordItemObj,bool isAdd = true)
    {
        if (isAdd)
        {
            wordItemList.Add(pWordItemObj);
        }
        
        float tempLength = pWordItemObj.GetComponent<RectTransform>().rect.width;
        if (length == 0)
        {
            length += tempLength;
            pWordItemObj.transform.SetParent(content);
        }
        else
        {
            // Tiles sit 20 apart: with width 500 and tiles of 200, 200 and 150, the row reaches
            // 200, then 420, then 590 overflows and the third tile starts a new row at 150.
            length += 20 + tempLength;
            if (length > maxLength)
            {
                content = Instantiate(HorizontalLayout, HorizontalLayout.parent);
                content.gameObject.SetActive(true);
                layoutList.Add(content);
                length = tempLength;
            }
            pWordItemObj.transform.SetParent(content);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(content.GetComponent<RectTransform>());
    }
    public void DeleteWordItem(WordItemObj_RedingGame pWordItemObj)
    {
        wordItemList.Remove(pWordItemObj);

        foreach (WordItem_ReadingGame wordItem in verticalPanel.wordItemList) {
            // Matches by num to put the tile back inside its own bottom-panel tile.
            if (wordItem.num == pWordItemObj.num) {
                pWordItemObj.transform.SetParent(wordItem.transform);
            }
        }

        foreach (WordItemObj_RedingGame wordItem in wordItemList) {
            // Remaining tiles are parked under parent first, since Init destroys the rows together
            // with their children.
            wordItem.transform.SetParent(parent);
        }

        Init();

        foreach (WordItemObj_RedingGame wordItem in wordItemList) {
            AddWordItem(wordItem,false);
        }
    }
}
