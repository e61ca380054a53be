/*
 * Keeps a row of marker objects cloned from a hidden template, one for each sentence, and later
 * fills each marker with cleaned sentence text and a green or red sprite, chosen by a one-based
 * position. Init must run first; it destroys earlier clones before creating the new set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ParagraphListening_SentenceListCtrl : MonoBehaviour
{
    public Transform sentencePrefab;

    public Sprite normalSprite;
    public Sprite greenSprite;
    public Sprite redSprite;

    private List<GameObject> sentenceObjs = new List<GameObject>();
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(int count)
    {
        // The template stays inactive, and only its clones are shown.
        sentencePrefab.gameObject.SetActive(false);
        if (sentenceObjs.Count > 0)
        {
            for(int i = 0; i < sentenceObjs.Count; ++i)
            {
                Destroy(sentenceObjs[i]);
            }
            sentenceObjs.Clear();
        }
        for(int i = 0; i < count; ++i)
        {
            CreateSentence();
        }
    }

    /*
     *设置小标识
     **/
    public void SetResult(Dictionary<int, bool> resultDic, List<string> sentences)
    {
        if(sentenceObjs != null && sentenceObjs.Count > 0)
        {
            foreach(var item in resultDic)
            {
                // Result keys are one-based, and keys larger than the marker count are skipped.
                if(sentenceObjs.Count >= item.Key)
                {
                    // Strips the "\p" marker, tabs and newlines before trimming, so only the plain
                    // sentence is shown.
                    sentenceObjs[item.Key - 1].transform.Find("Text").GetComponent<Text>().text = sentences[item.Key - 1].Replace("\\p", "").Replace("\t", "").Replace("\n", "").Trim();
                    sentenceObjs[item.Key - 1].GetComponent<Image>().sprite = item.Value ? greenSprite : redSprite;
                }
            }
            sentenceObjs.Clear();
        }
    }

    public void SetSort(int index, string str)
    {
        if (sentenceObjs != null && sentenceObjs.Count > 0)
        {
            // index is one-based, like the keys in SetResult.
            sentenceObjs[index - 1].transform.Find("Text").GetComponent<Text>().text = str.Replace("\\p", "").Replace("\t", "").Replace("\n", "").Trim();
        }
    }

    /// <summary>
    /// 创建小圆点
    /// </summary>
    private void CreateSentence()
    {
        // Clones go under the template's own parent and start with the neutral sprite.
        var sentenceObj = Instantiate(sentencePrefab, sentencePrefab.parent);
        sentenceObj.gameObject.SetActive(true);
        sentenceObj.GetComponent<Image>().sprite = normalSprite;
        sentenceObjs.Add(sentenceObj.gameObject);
    }
}
