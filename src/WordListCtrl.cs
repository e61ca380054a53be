/*
 * Fills a fixed set of word rows from Data.wordSpeakingList. Start shows or hides rows to match
 * the list length, and SetWordDicItem then fills the visible rows in order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WordListCtrl : MonoBehaviour
{
    public List<Transform> WordDicItemList = new List<Transform>();
    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < WordDicItemList.Count; i++)
        {
            WordDicItemList[i].gameObject.SetActive(true);
        }

        if (Data.wordSpeakingList.Count != 0)
        {
            if (Data.wordSpeakingList.Count < 10)
            {
                // Assumes ten rows. With three words, rows 9 down to 3 are hidden and rows 0 to 2
                // stay visible.
                for (int i = 9; i >= Data.wordSpeakingList.Count; i--)
                {
                    WordDicItemList[i].gameObject.SetActive(false);
                }
            }
            else
            {
                for (int i = 0; i < WordDicItemList.Count; i++)
                {
                    WordDicItemList[i].gameObject.SetActive(true);
                }
            }
        }

        else
        {
            // An empty list hides every row, and SetWordDicItem then returns without filling
            // anything.
            for (int i = 0; i < WordDicItemList.Count; i++)
            {
                WordDicItemList[i].gameObject.SetActive(false);
            }
        }
        SetWordDicItem();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void SetWordDicItem()
    {
        if (Data.wordSpeakingList.Count != 0)
        {
            if (Data.wordSpeakingList.Count < 10)
            {
                for (int i = 0; i < Data.wordSpeakingList.Count; i++)
                {
                    WordDicItemList[i].GetComponent<WordDictItem>().SetItemData(Data.wordSpeakingList[i], i);
                }
            }
            else
            {
                // With ten or more words, every row is filled from the first entries; words beyond
                // the row count are not shown.
                for (int i = 0; i < WordDicItemList.Count; i++)
                {
                    WordDicItemList[i].GetComponent<WordDictItem>().SetItemData(Data.wordSpeakingList[i], i);
                }
            }
        }
        else
        {
            return;
        }
    }
}
