/*
 * Runs a fill-in-the-blank reading game. LoadQuestion feeds each sentence of the paragraph to
 * InitSentence, which blanks about one word per eight-word chunk as a TextMeshPro link and records
 * that blank in parallel lists indexed by blank number. Word buttons are made from the answers,
 * plus decoys when isSurplus is set, and shuffled. Clicking a blank highlights it, clicking a
 * button fills the highlighted or first empty blank, and clicking a filled blank frees it; every
 * change is a string Replace on the displayed text. OK or a timeout scores each sentence and
 * reports to Director, and from the third check on the answers are revealed and next is shown.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using TMPro.Examples;
using System;
using UnityEngine.Events;
using System.Text.RegularExpressions;

public class ParagraphReadSort : GameModule
{

    public TextMeshProUGUI m_TextMeshPro;

    public Button wordButton;
    public GameObject okButton;
    public bool isSurplus = false;

    private string paragrapgStr;
    private int wordLength = 0;


    /// <summary>
    /// These lists share one index per blank: the removed word, the player's word ("" while empty),
    /// the original "____" markup used to restore a blank, and the markup currently in the text so
    /// Replace can find it.
    /// </summary>
    List<string> rightWordList;

    List<string> wordStrList;
    public List<string> wordLinkList;
    List<string> selfWordList;
    /// <summary>
    /// After shuffling, a button's index in this list is written into the link id of the blank it
    /// fills.
    /// </summary>
    List<Button> wordButtonList;
    /// <summary>
    /// Maps a sentence index to the blank indices inside that sentence; sentences without blanks
    /// get no key.
    /// </summary>
    Dictionary<int, List<int>> wordNumDic;

    /// <summary>
    /// This gates clicks: it is set true on each load and false once the third failed check
    /// finishes.
    /// </summary>
    private bool isCliked = false;
    /// <summary>
    /// Holds the markup of the highlighted blank, or "" when no blank is highlighted.
    /// </summary>
    private string onStr;
    private int answerNum=0;

    public override void Start()
    {
        base.Start();
        gameTopBar.SetTitle("文章阅读");
        StartGame();
        nextButton.SetActive(false);
        m_TextMeshPro.GetComponent<TMP_TextSelector_B>().Init();
    }
    public override void Update()
    {
        base.Update();
        //KeyCode.Return   KeyCode.KeypadEnter
        if (!nextButton.active)
        {
            // While next is hidden, Enter acts as OK; once next is visible, Enter advances.
            if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
            {
                Debug.Log("按下OK");
                onOkButtonClicked();
            }
        }
        else
        {
            if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
            {
                Debug.Log("按下next");
                onNextButtonClicked();
            }
        }
    }

    public override void StartGame()
    {
        base.StartGame();
        LoadQuestion();
    }
    public override void EndGame()
    {
        // Moves the paragraph index to the last sentence before the next element starts.
        Director.paragraphIdx = (Data.runData.paragraphDict[element.index].sentences.Count - 1);
        Director.NextElement();
    }
    public override void LoadQuestion()
    {
        base.LoadQuestion();
        isCliked = true;
        paragraph = Data.runData.paragraphDict[element.index];
        paragrapgStr = "";

        if (rightWordList == null) { rightWordList = new List<string>(); }
        rightWordList.Clear();
        if (selfWordList == null) { selfWordList = new List<string>(); }
        selfWordList.Clear();
        if (wordStrList == null) { wordStrList = new List<string>(); }
        wordStrList.Clear();
        if (wordLinkList == null) { wordLinkList = new List<string>(); }
        wordLinkList.Clear();
        if (wordButtonList == null) { wordButtonList = new List<Button>(); }
        // Buttons from the previous question are destroyed before the list is cleared; otherwise
        // their clones would stay on screen.
        for (int i = 0; i < wordButtonList.Count; i++)
        {
            GameObject.Destroy(wordButtonList[i].gameObject);
        }
        wordButtonList.Clear();
        wordNumDic = new Dictionary<int, List<int>>();
        wordLength = 0;
        m_TextMeshPro.text = "";
        for (int i = 0; i < paragraph.sentences.Count; i++)
        {
            // Blank ids come from rightWordList.Count, so numbering runs on across sentences
            // instead of restarting at each one.
            m_TextMeshPro.text += InitSentence(paragraph.sentences[i].Replace("\t", ""),i)+ " ";       
        }

        m_TextMeshPro.text = m_TextMeshPro.text.Trim();
        paragrapgStr = paragrapgStr.Trim();

        foreach(string pStr in rightWordList)
        {
            Button pButton=Instantiate<Button>(wordButton, wordButton.transform.parent);
            pButton.GetComponentInChildren<TextMeshProUGUI>().text = pStr;
            pButton.gameObject.name = pStr;
            pButton.gameObject.SetActive(true);
            // The lambda captures this iteration's pButton, so each button passes itself.
            pButton.onClick.AddListener(() => {                
                this.onButtonClicked(pButton);
            });
            wordButtonList.Add(pButton);
        }


        // Decoys are random book words not among the answers, added until there are two more
        // buttons than answers. Only the answer list is checked, so a decoy can repeat, and after
        // 101 draws fewer decoys may be added.
        if (isSurplus)
        {
          
            List<string> bookWordList = Data.GetBookWord();
            int tNum = 0;
            if (bookWordList.Count > 2)
            {
                while (wordButtonList.Count  < rightWordList.Count+2)
                {               
                    int tIdx = UnityEngine.Random.Range(0, bookWordList.Count);
                    if (!rightWordList.Contains(bookWordList[tIdx]))
                    {
                        Button pButton = Instantiate<Button>(wordButton, wordButton.transform.parent);

                        pButton.GetComponentInChildren<TextMeshProUGUI>().text = bookWordList[tIdx];
                        pButton.gameObject.name = bookWordList[tIdx];
                        pButton.gameObject.SetActive(true);
                        pButton.onClick.AddListener(() => {                          
                            this.onButtonClicked(pButton);
                        });
                        wordButtonList.Add(pButton);
                    }
                    tNum++;
                    if(tNum>100)
                    {
                        break;
                    }
                }     
            }      
            
        }
        // The siblings are reordered to match the shuffled list, so screen order equals list
        // order.
        wordButtonList =Tools.RandomSortList(wordButtonList);
        for (int i = 0; i < wordButtonList.Count; i++)
        {
            wordButtonList[i].transform.SetAsLastSibling();
        }
        onStr = "";
        answerNum = 0;
        InitTime();
    }

    public override void onOkButtonClicked()
    {
        base.onOkButtonClicked();
        // From the third press on, OK is hidden and next is shown.
        answerNum++;
        if (answerNum > 2)
        {
            okButton.SetActive(false);
            nextButton.SetActive(true);
        }
      

        gameTopBar.progressSlider.gameObject.SetActive(false);
        
        bool isRight = true;
        for (int i = 0; i < rightWordList.Count; i++)
        {
            if (!rightWordList[i].Equals(selfWordList[i]))
            {
                isRight = false;
                break;
            }
        }
        // Any highlight is removed first, so the Replace calls below search for markup without the
        // mark tag.
        if(onStr!="")
        {
            int wordI = int.Parse(GetLinkNum(onStr));
            m_TextMeshPro.text = m_TextMeshPro.text.Replace(onStr, wordStrList[wordI]);
            wordLinkList[wordI] = wordStrList[wordI];
            onStr = "";
        }
        foreach (int pKey in wordNumDic.Keys)
        {
            List<int> nList = wordNumDic[pKey];
            bool isAllRight = true;
            foreach (int pNum in nList)
            {
                if (!rightWordList[pNum].Equals(selfWordList[pNum]))
                {
                    isAllRight = false;
                    // On the third check a wrong blank shows the correct word in red, either in
                    // place of "____" or in place of the blue word the player placed.
                    if (answerNum > 2)
                    {
                        if(selfWordList[pNum]=="")
                        {
                            m_TextMeshPro.text = m_TextMeshPro.text.Replace(wordLinkList[pNum], wordLinkList[pNum].Replace("____", "<u><#ff0033>" + rightWordList[pNum] + "</color></u>"));
                        }
                        else
                        {
                            m_TextMeshPro.text = m_TextMeshPro.text.Replace(wordLinkList[pNum], wordLinkList[pNum].Replace("<u><#1A9EF8>" + selfWordList[pNum] + "</color></u>", "<u><#ff0033>" + rightWordList[pNum] + "</color></u>"));
                        }

                    }
                    else
                    {
                        // Before the third check, wrong filled blanks go through the clear path,
                        // whose "k_j" id sends their words back to the buttons.
                        if (selfWordList[pNum] != "")
                        {
                            onTextClicked(GetLinkID(wordLinkList[pNum]), GetLink(wordLinkList[pNum]), Vector3.zero);
                        }
                    }
                }
            }

            if(isAllRight)
            {
                element.listReadingScore[pKey] = 100;
            }
            else
            {
                element.listReadingScore[pKey] = 0;
            }
        }

        // readingScore is the sum of non-negative sentence scores divided by the listening-list
        // count. For example, [100, 0, -1] over 3 gives 33. Each total is the truncated mean of
        // three scores: 80, 100 and 60 give 80.
        float tReadingScore2 = 0;
        
        for (int i = 0; i < element.listReadingScore.Count; i++)
        {           
            if(element.listReadingScore[i]>=0)
            {
                tReadingScore2 += (float)element.listReadingScore[i];
            }
            element.listTotalScore[i] = (int)((float)(element.listListeningScore[i] + element.listReadingScore[i]+element.listSpeakingScore[i])/3);
        }
        element.readingScore = (int)(((float)tReadingScore2)/ element.listListeningScore.Count);
        element.attemptReading++;
        Tools.SetTotalScore(element);
        float time = 0;
        float scoreRate = 0;
        if (isRight)
        {
            onCorrectAnswer();           
        }
        else
        {
            onWrongAnswer();
        }
        // A high score adds 5 gold and reports a per-word time; otherwise the maximum time times
        // 1.1 is reported with a rate of 0.
        if (element.readingScore >= Constants.AllScoreHigh)
        {
            Data.mastery.gold += 5;
            UpdateGold();
            scoreRate = 100;
            time = gameOKTime * 0.9f / wordLength;
        }
        else
        {
            time = Director.gameScoreDataStruct.gameMaxTime * 1.1f;
            scoreRate = 0;
        }      
        Debug.Log("[更新时间]" + time+"  "+ scoreRate);
        Director.GameEvaluate(time, scoreRate);
    }
    public override void onNextButtonClicked()
    {
        // Cleared before the base call, so the base class does not see the previous answer as
        // correct.
        answerIsCorrect = false;
        base.onNextButtonClicked();
    }

    public void JudgeAnswer(string answer)
    {
        onWrongAnswer();
    }

    public override void FlagDone()
    {
        base.FlagDone();
        // A correct result moves straight to the next question. Otherwise the blocker is hidden,
        // and after the third check clicks are locked.
        if (answerIsCorrect)
        {
            onNextButtonClicked();
        }
        else
        {
            clearBlocker.SetActive(false);
            if(answerNum>2)
            {
                isCliked = false;
            }
            
        }  
    }
    public override void onPauseButtonClicked()
    {
        base.onPauseButtonClicked();
    }
    public override void onContinueButtonClicked()
    {
        base.onContinueButtonClicked();
    }
    public override void onCorrectAnswer()
    {
        base.onCorrectAnswer();
    }
    public override void onWrongAnswer()
    {
        base.onWrongAnswer();
    }
    public override void onResultsGot()
    {
        base.onResultsGot();
    }
    void InitTime()
    {
        gameTopBar.progressSlider.value = 1;
        gameTopBar.progressSlider.gameObject.SetActive(true);
        // The time limit is word count times spendTime; for example, 40 words at 0.5 gives 20.
        gameTime = gameMaxTime = (wordLength) * Director.gameScoreDataStruct.spendTime;
    }
    public override void onTimeEnd()
    {
        base.onTimeEnd();
        // A timeout is handled exactly like pressing OK.
        onOkButtonClicked();
    }


   /// <summary>
   /// A token exactly equal to one of these symbols is never blanked.
   /// </summary>
   List<string> symbolList=new List<string>(new string[] { "...","-", "—", "(", ")", "{", "}", "[", "]", "@", "<", ">", "\"", ",", ".", "?", "!", ":", ";", "/", "$", "%", "¥", "°C" });

    /// <summary>
    /// Splits the sentence on spaces after dropping "\p" and picks one random token in each chunk
    /// of eight: 19 words give ranges [0,8), [8,16) and [16,19). A pick is retried when the token
    /// is empty, has no letter or digit core, has a core that is not contiguous ("U.S." gives
    /// "US"), or is a listed symbol. Retries are capped at 101 iterations, so later chunks can end
    /// up without a blank.
    /// </summary>
    public string InitSentence(string pStr,int tIdx)
    {
        string[] strList = pStr.Replace("\\p", "").Split(' ');
        wordLength += strList.Length;
        int sentenceNum = 0;
        if (strList.Length % 8 == 0)
        {
            sentenceNum = strList.Length / 8;
        }            
        else
        {
            sentenceNum = (strList.Length / 8)+1;
        }         

        List<int> linkList=new List<int>();
        int tIdx2 = 0;
        for (int i = 0; i < sentenceNum; i++)
        {
            int endLength = i * 8 +8;
            if(endLength > strList.Length)
            {
                endLength = strList.Length;
            }
            int idx = UnityEngine.Random.Range(i * 8, endLength);
           
            if(strList[idx]!=""&&strList[idx] != null)
            {
                if (DisStr(strList[idx]) != "" && strList[idx].Contains(DisStr(strList[idx])))
                {
                    if(symbolList.Contains(strList[idx]))
                    {
                        i--;
                    }
                    else
                    {
                        linkList.Add(idx);
                    }
                    
                }
                else
                {
                    i--;
                }
            }
            else
            {
                i--;
            }            
            tIdx2++;
            if(tIdx2>100)
            {
                break;
            }
        }

        List<string> saveStrList = new List<string>();
        foreach(string pStr2 in strList)
        {
            saveStrList.Add(pStr2);
        }
        int idx1 = 0;
        string returnStr = "";
        // A "\p" in the sentence starts the returned markup with a newline and an indent.
        if(pStr.Contains("\\p"))
        {
            returnStr = "\n    ";
        }
        foreach (string str in saveStrList)
        {
            
            if (linkList.Contains(idx1))
            {
                string disStr = DisStr(str);
                // The token's core becomes "____" and its punctuation stays: "world." as blank 3
                // becomes <link="&3">____.</link>.
                string str1 = "<link=\"&" + rightWordList.Count + "\">" + str.Replace(disStr, "____") + "</link>";
                wordLinkList.Add(str1);
                returnStr += str1 + " ";
                
                if(!wordNumDic.ContainsKey(tIdx))
                {
                    wordNumDic.Add(tIdx, new List<int>() { rightWordList.Count });
                }  
                else
                {
                    wordNumDic[tIdx].Add(rightWordList.Count);
                }
                rightWordList.Add(disStr);
                selfWordList.Add("");
                wordStrList.Add(str1);
            }
            else
            {
                returnStr += str + " ";
            }
            
            idx1++;
        }

        return returnStr;
    }
    /// <summary>
    /// A button whose mask graphic is hidden is still free.
    /// </summary>
    private void onButtonClicked(Button pButton)
    {
        if (!isCliked)
        {
            return;
        }
        if (pButton.GetComponentInChildren<Mask>().showMaskGraphic == false)//可以放置如词语
        {
            int tIdx;
            if (onStr == "")
            {
                // The target is the highlighted blank, or else the first empty one; -1 means every
                // blank is filled, and the click does nothing.
                tIdx = selfWordList.IndexOf("");
            }
            else
            {
                tIdx = int.Parse(GetLinkNum(onStr));
            }
        
            if (tIdx >= 0)
            {
                // The id "&k" becomes "k_j", where j is the button's list index, so a later click
                // on the filled word knows which button to free; blank 3 filled by button 5 gets
                // <link="3_5">.
                string tReplaceStr = wordStrList[tIdx].Replace("&" + tIdx, tIdx + "_" + wordButtonList.IndexOf(pButton)).Replace("____", "<u><#1A9EF8>" + pButton.gameObject.name + "</color></u>");
                string oldStr;
                if (onStr == "")
                {
                    oldStr = wordStrList[tIdx];
                }
                else
                {
                    oldStr = onStr;
                }
                selfWordList[tIdx] = pButton.gameObject.name;
                m_TextMeshPro.text = m_TextMeshPro.text.Replace(oldStr, tReplaceStr);               
                wordLinkList[tIdx]= tReplaceStr;

                pButton.GetComponentInChildren<Mask>().showMaskGraphic = true;
            }
            if (onStr != "")
            {
               
                onStr = "";
            }
        }
    }
    //<link=\"&3\"><#1A9EF8><u>hard</u></color></link>
    public override void onTextClicked(string pId,string pLink,Vector3 pVector3)
    {
        // Ids without '&' belong to filled blanks "k_j": the filled markup is rebuilt, the
        // original is put back, the slot is emptied and button j is freed. Ids with '&' belong to
        // empty blanks: any earlier highlight is removed, and this blank's "____" is wrapped in a
        // mark tag and stored in onStr.
        if (!isCliked)
        {
            return;
        }
        base.onTextClicked(pId, pLink, pVector3);
        Debug.Log(pId+":"+ pLink);
        if (!pId.Contains("&"))
        {
            string[] strArray = pId.Split('_');
           int  tIdx = int.Parse(strArray[0]);
            int tIdx2 = int.Parse(strArray[1]);
        
            string tReplaceStr = wordStrList[tIdx];
            // This rebuilds exactly the markup that onButtonClicked produced, so Replace can find
            // it in the text.
            string oldStr = (wordStrList[tIdx]).Replace("&" + tIdx, tIdx + "_" + wordButtonList.IndexOf(wordButtonList[tIdx2])).Replace("____", "<u><#1A9EF8>" + wordButtonList[tIdx2].gameObject.name + "</color></u>");
            selfWordList[tIdx] = "";
            wordLinkList[tIdx] = tReplaceStr;
            m_TextMeshPro.text = m_TextMeshPro.text.Replace(oldStr, tReplaceStr);
            wordButtonList[tIdx2].GetComponentInChildren<Mask>().showMaskGraphic = false;

        }
        else
        {
            
            if(onStr!="")
            {
                int wordI = int.Parse(GetLinkNum(onStr));
                m_TextMeshPro.text = m_TextMeshPro.text.Replace(onStr, wordStrList[wordI]);
                wordLinkList[wordI] = wordStrList[wordI];
            }
            int tIdx = int.Parse(pId.Replace("&", ""));
            string tOldStr = wordStrList[tIdx];
            string tReplaceStr = wordStrList[tIdx].Replace("____", "<mark=#1A9EF8aa>____</mark>");
            wordLinkList[tIdx] = tReplaceStr;
            onStr = tReplaceStr;
            m_TextMeshPro.text=m_TextMeshPro.text.Replace(tOldStr, tReplaceStr);
        }
    }

    /// <summary>
    /// Keeps only letters, digits, apostrophe and hyphen: "Hello," gives "Hello" and "don't!" gives
    /// "don't".
    /// </summary>
    private string DisStr(string str)
    {
        return Regex.Replace(str, "[^a-zA-Z'0-9-]", "");
    }
    /// <summary>
    /// Returns the digits of the first tag only. Callers pass unfilled or highlighted markup, whose
    /// id holds one number: &lt;link="&amp;3"&gt; gives "3".
    /// </summary>
    public string GetLinkNum(string pStr)
    {
        int tIdx1 = pStr.IndexOf("<");
        int tIdx2 = pStr.IndexOf(">");
        pStr = pStr.Substring(tIdx1, tIdx2 - tIdx1 + 1).Trim();
        return Regex.Replace(pStr, "[^0-9]", "");
    }
    /// <summary>
    /// Removes the first tag until no closing tag is left:
    /// &lt;link="3_5"&gt;&lt;u&gt;&lt;#1A9EF8&gt;hard&lt;/color&gt;&lt;/u&gt;.&lt;/link&gt; becomes
    /// "hard.".
    /// </summary>
    public string GetLink(string pStr)
    {
        while (pStr.Contains("</link>") || pStr.Contains("</mark>") || pStr.Contains("</u>") || pStr.Contains("</color>"))
        {
            int tIdx1 = pStr.IndexOf("<");
            int tIdx2 = pStr.IndexOf(">");
            pStr = pStr.Remove(tIdx1, tIdx2 - tIdx1 + 1);
        }
        Debug.Log(pStr);
        return pStr;
    }
    /// <summary>
    /// Keeps digits, '_' and '&amp;' from the first tag, so &lt;link="3_5"&gt; gives "3_5" and
    /// &lt;link="&amp;3"&gt; gives "&amp;3".
    /// </summary>
    public string GetLinkID(string pStr)
    {
        int tIdx1 = pStr.IndexOf("<");
        int tIdx2 = pStr.IndexOf(">");
        pStr = pStr.Substring(tIdx1, tIdx2 - tIdx1 + 1).Trim();
        return Regex.Replace(pStr, "[^0-9_&]", "");
    }
}
