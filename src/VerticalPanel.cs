/*
 * Flows word items into rows, like wrapped text. Init removes earlier words and rows, then clones
 * the HorizontalLayout template as the first row. AddWordItem puts each word into the current row,
 * or starts a new row when the word would pass the template's width. Init must be called before
 * any words are added.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VerticalPanel : MonoBehaviour
{
    public WordItem_ReadingGame wordItem;
    public Transform HorizontalLayout;
    public List< WordItem_ReadingGame> wordItemList;
    private List<Transform> layoutList;
    private Transform content;
    private float maxLength;
    private float length;

    public void Init()
    {
        if (wordItemList == null)
        {
            wordItemList = new List< WordItem_ReadingGame>();
        }
        for (int i = 0; i < wordItemList.Count; i++)
            Destroy(wordItemList[i].gameObject);
        wordItemList.Clear();

        if (layoutList == null)
        {
            layoutList = new List<Transform>();
        }
        for (int i = 0; i < layoutList.Count; i++)
            Destroy(layoutList[i].gameObject);
        layoutList.Clear();


        // The row width is read from the template once per Init.
        maxLength = HorizontalLayout.GetComponent<RectTransform>().rect.width;
        length = 0;
        content = Instantiate(HorizontalLayout, HorizontalLayout.parent);
        content.gameObject.SetActive(true);
        layoutList.Add(content);

    }

    public void AddWordItem(WordItem_ReadingGame pWordItem)
    {
        wordItemList.Add(pWordItem);
        float width = pWordItem.GetComponent<RectTransform>().rect.width;

        // The first word in a row needs no gap; each later word adds 20 units in front of it.
        if (length == 0)
        {
            length += width;
            pWordItem.transform.SetParent(content);
        }
        else
        {
            length += 20 + width;
            // E.g. with a width of 300 and 100 already used, a 150-wide word brings the length to
            // 270 and stays in the row. A following 50-wide word would reach 340, so it starts a
            // new row at 50.
            if (length > maxLength)
            {
                content = Instantiate(HorizontalLayout, HorizontalLayout.parent);
                content.gameObject.SetActive(true);
                layoutList.Add(content);
                length = width;
            }
            pWordItem.transform.SetParent(content);
        }

        // The item's ContentSizeFitter is turned off once its width has been measured.
        pWordItem.contentSize.enabled = false;

        // Rebuilds the row's layout at once, so the new item is positioned in the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(content.GetComponent<RectTransform>());


    }

  
}
