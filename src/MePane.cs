/*
 * Two profile panes. IpaPane shows an IPA score against a fixed total of 4400 as a percentage, a
 * fill amount and coloured text. Each time MePane is enabled, it rebuilds three word lists for
 * listening, reading and speaking. A word goes into a list when it was attempted in that skill and
 * scored below 60. Each listed word gets a cloned WordImage under that skill's content parent.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IpaPane : MonoBehaviour
{
    public Text scoreText;
    public Text text;
    public Image scoreImage;
    // Start is called before the first frame update
    void Start()
    {
        float scores = Data.GetIPAScores();
        // The int cast truncates, so 1100 gives 1100*100/4400 = 25 and "25%", and 4399 gives
        // "99%".
        scoreText.text = (int)(scores * 100 / 4400) + "%";
        // The fill is the ratio to 4400, so 1100 gives 0.25.
        scoreImage.fillAmount = scores / 4400;
        text.text = "<color=#FFC513>" + scores + "</color>" + "/4400";
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}


public class MePane : MonoBehaviour
{
    public WordImage wordImage;
    public Transform listenContent;
    public Transform readContent;
    public Transform speakContent;
    public List<WordImage> wordImages;
    public List<string> listenList;
    public List<string> readList;
    public List<string> speakList;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Runs on every enable, so clones from the previous showing are destroyed first and the lists
    /// are emptied to avoid duplicates.
    /// </summary>
    private void OnEnable()
    {
        if (wordImages == null)
        {
            wordImages = new List<WordImage>();
        }
        for (int i = 0; i < wordImages.Count; i++)
        {
            Destroy(wordImages[i].gameObject);
        }
        wordImages.Clear();
        if (listenList == null)
        {
            listenList = new List<string>();
        }
        listenList.Clear();
        if (readList == null)
        {
            readList = new List<string>();
        }
        readList.Clear();
        if (speakList == null)
        {
            speakList = new List<string>();
        }
        speakList.Clear();
        // A word can land in several lists, one per skill. For example, attemptSpeaking 1 with
        // speakingScore 59 is added, while a score of exactly 60 or zero attempts is not.
        foreach (var ele in Data.mastery.elementlist)
        {
            if (ele.type == ElementType.Word)
            {
                if (ele.attemptSpeaking > 0 && ele.speakingScore < 60)
                {
                    speakList.Add(ele.index);
                }
                if (ele.attemptReading > 0 && ele.readingScore < 60)
                {
                    readList.Add(ele.index);
                }
                if (ele.attemptListening > 0 && ele.listeningScore < 60)
                {
                    listenList.Add(ele.index);
                }
            }
        }
        // The loop index picks the list and parent in a fixed order: 0 is listening, 1 is reading
        // and 2 is speaking.
        for (int i = 0; i < 3; i++)
        {
            List<string> tempList;
            Transform tempParent;
            switch (i)
            {
                case 0:
                    tempList = listenList;
                    tempParent = listenContent;
                    break;
                case 1:
                    tempList = readList;
                    tempParent = readContent;
                    break;
                case 2:
                    tempList = speakList;
                    tempParent = speakContent;
                    break;
                default:
                    tempList = listenList;
                    tempParent = listenContent;
                    break;
            }
            foreach (var item in tempList)
            {
                var temp = Instantiate(wordImage, tempParent);
                temp.Set(item);
                temp.gameObject.SetActive(true);
                // Each clone is tracked in wordImages so the next OnEnable can destroy it.
                wordImages.Add(temp);
            }
        }


    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
