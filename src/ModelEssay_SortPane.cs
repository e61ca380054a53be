/*
 * Runs the sentence-ordering stage. The sentences are shown as shuffled items, and clicking one
 * adds it to the paragraph being built. paragraphDic holds the placed sentences by original index,
 * in click order. A link in the built text removes that sentence again. Once every non-title
 * sentence is placed, the order is checked and ModelEssay is told the result. onOkCallBack then
 * opens the reading stage or resets the sort.
 */
using System.Collections.Generic;
using TMPro;
using TMPro.Examples;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ModelEssay_SortPane : MonoBehaviour
{

    public SentenceItem_ModelEssaySort sentenceItem;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI paragraphText;
    public ModelEssay modelEssay;


    private List<SentenceItem_ModelEssaySort> sentenceItemList;
    
    ParagraphData.ParagraphObj paragraph;
    Dictionary<int, string> paragraphDic;

    /// <summary>
    /// 1 when a title sentence exists, since the title is not sorted and the expected order starts
    /// after it.
    /// </summary>
    private int startIdx;

    private bool isRight;

    public void Init(ParagraphData.ParagraphObj pParagraph)
    {
        titleText.GetComponent<TMP_TextSelector_B>().Init();
        paragraphText.GetComponent<TMP_TextSelector_B>().Init();
        paragraph = pParagraph;
        sentenceItemList = new List<SentenceItem_ModelEssaySort>();
        paragraphDic = new Dictionary<int, string>();
        // Keys are the sentences' original indices, used later as item ids and link ids.
        Dictionary<int, string> randomList = GameModule.GetRandomList<string>(paragraph.sentences);

        startIdx = 0;
        foreach (KeyValuePair<int, string> pair in randomList)
        {
            if (pair.Value.Contains("\t"))
            {
                titleText.text = pair.Value.Replace("\t", "");
                startIdx = 1;
                continue;
            }

            SentenceItem_ModelEssaySort item = Instantiate(sentenceItem, sentenceItem.transform.parent);
            sentenceItemList.Add(item);
            // The item shows the sentence without line breaks or \p markers and keeps its original
            // index.
            item.Init(pair.Key, pair.Value.Replace("\n", "").Replace("\\p", ""), this);
            item.gameObject.SetActive(true);
        }
        StartCoroutine(Tools.UpdateLayout(sentenceItem.transform.parent.GetComponent<RectTransform>(), null));


    }

    public void onLeftButtonClick(SentenceItem_ModelEssaySort pSentenceItem)
    {
        if (!paragraphDic.ContainsKey(pSentenceItem.idx))
        {
            paragraphDic.Add(pSentenceItem.idx, paragraph.sentences[pSentenceItem.idx]);
            UpdateText();

            // The check starts as soon as every non-title sentence is placed.
            if (paragraphDic.Count>=paragraph.sentences.Count - startIdx)
            {
                onOkButtonCkicked();
            }
        }
    }

    public void onTextClicked(string pId, string pLink, Vector3 pVector3)
    {
        // pId is the link id that UpdateText wrote, which is a sentence's original index.
        int idx = int.Parse(pId);
        if (paragraphDic.ContainsKey(idx))
        {
            paragraphDic.Remove(idx);
            // Copying the dictionary after a removal leaves it no freed slot, so with .NET's
            // Dictionary the next Add is enumerated last and click order is kept.
            paragraphDic = new Dictionary<int, string>(paragraphDic);
            UpdateText();
        }

        SentenceItem_ModelEssaySort item = GetSentenceItem(idx);
        if (item!=null)
        {
            item.onRightButtonClick();
        }

    }

    private void UpdateText()
    {
        string sentText = string.Empty;
        foreach (KeyValuePair<int, string> pair in paragraphDic)
        {
            if (pair.Value.Contains("\t"))
            {
                continue;
            }

            // Each sentence is wrapped in a link tagged with its index so onTextClicked can find
            // it; \p becomes a line break plus a five-space indent.
            sentText += "<link=\"" + pair.Key + "\">"+ pair.Value.Replace("\n", "\n").Replace(@"\p", "\n     ") + " </link>";
        }

        paragraphText.text = sentText;
        
    }

    private SentenceItem_ModelEssaySort GetSentenceItem(int pIdx)
    {
        SentenceItem_ModelEssaySort sentenceItem=null;
        foreach (SentenceItem_ModelEssaySort item in sentenceItemList)
        {
            if (item.idx == pIdx)
            {
                sentenceItem = item;
                break;
            }
        }

        return sentenceItem;
    }

    public void onOkButtonCkicked()
    {
        isRight = true;
        // Keys must run startIdx, startIdx+1 and so on in click order. With a title and 4
        // sentences, 1,2,3 leaves idx at 4 and passes; 1,3,2 stops at 3 and leaves idx at 2.
        int idx = startIdx;
        foreach (int key in paragraphDic.Keys)
        {
            if (idx!=key)
            {
                isRight = false;
                break;
            }
            idx++;
        }
        Debug.Log(idx);
        // idx below the sentence count means sentences are still missing, so the check fails.
        if (idx<paragraph.sentences.Count)
        {
            isRight = false;
        }

        if (isRight)
        {
            modelEssay.onCorrectAnswer();
        }
        else
        {
            modelEssay.onWrongAnswer();
        }
    }

    public void onOkCallBack()
    {
        Debug.Log(isRight);
        if (isRight)
        {
            modelEssay.sortPane.gameObject.SetActive(false);
            modelEssay.basePanel.gameObject.SetActive(true);
            modelEssay.basePanel.Init(paragraph, Director.element.index);
        }
        else
        {
            // On a wrong order the built paragraph is cleared and every item is shown again.
            paragraphText.text = "";
            paragraphDic.Clear();
            foreach (SentenceItem_ModelEssaySort item in sentenceItemList)
            {
                item.onRightButtonClick();
            }
        }
    }
}
