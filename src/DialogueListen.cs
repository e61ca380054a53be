/*
 * Runs a fill-in-the-blank listening exercise over one dialogue, one line at a time: each line's
 * audio plays, about one word in every five becomes a clickable blank, and the player fills blanks
 * from a shuffled set of word buttons. InitSentence builds the blanked TextMeshPro text and four
 * lists indexed by blank number (correct word, chosen word, original markup, current markup), and
 * onButtonClicked and onTextClicked keep those lists and the shown text in step by string
 * replacement. onOkButtonClicked grades a line, scoring it only on the first press, and
 * onNextButtonClicked advances inputNum until the dialogue ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using TMPro;
using TMPro.Examples;
using System.Text.RegularExpressions;
using DG.Tweening;

public class DialogueListen : GameModule
{
    public Button playButton;

    /// <summary>
    /// One clip per dialogue line, indexed by line number and filled in LoadQuestion.
    /// </summary>
    List<AudioClip> audioClips;
    /// <summary>
    /// Index of the current dialogue line; it starts from Director.paragraphIdx and indexes
    /// audioClips, sentenceItemList, dialogue.lines and listListeningScore alike.
    /// </summary>
    public int inputNum;

    public Button wordButton;
    public SentenceItem sentenceItem;
    public List<SentenceItem> sentenceItemList;

    public GameObject hintObj;
    public GameObject okButton;

    /// <summary>
    /// A token equal to any of these entries is rejected as a blank candidate in InitSentence.
    /// </summary>
    List<string> symbolList = new List<string> { "...", "-", "—", "(", ")", "{", "}", "[", "]", "@", "<", ">", "\"", ",", ".", "?", "!", ":", ";", "/", "$", "%", "¥", "°C" };

    public TextMeshProUGUI m_TextMeshPro;

    /// <summary>
    /// Set once the current line has been graded, so a second OK press neither rescores nor reports
    /// to Director again.
    /// </summary>
    bool isOK;

    /// <summary>
    /// Count of space-separated tokens in the current line; InitTime uses it for the time budget
    /// and onOkButtonClicked for time per word.
    /// </summary>
    int wordLength;

    /// <summary>
    /// rightWordList, wordStrList, selfWordList and wordLinkList are built together in InitSentence
    /// and share one index per blank.
    /// </summary>
    List<string> rightWordList;
    List<string> wordStrList;
    /// <summary>
    /// The player's chosen word per blank, or an empty string while the blank is unfilled.
    /// </summary>
    List<string> selfWordList;

    List<Button> wordButtonList;

    /// <summary>
    /// Current markup of each blank as it appears in the text, which changes as the blank is
    /// highlighted or filled.
    /// </summary>
    public List<string> wordLinkList;

    /// <summary>
    /// Markup of the highlighted blank, or empty when none is selected; while set, the next word
    /// button fills that blank instead of the first empty one.
    /// </summary>
    string onStr;

    public override void Start()
    {
        base.Start();

        inputNum = Director.paragraphIdx;

        ShowWrongGroup(false);

        StartGame(); inAnimation = false;

        m_TextMeshPro.GetComponent<TMP_TextSelector_B>().Init();
    }

    public override void Update()
    {
        base.Update();
        // While nextButton is hidden Enter submits the answer; once it is shown Enter advances,
        // but only after seq has stopped playing.
        if (!nextButton.activeSelf)
        {
            if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
            {
                Debug.Log("按下OK");
                onOkButtonClicked();
            }
        }
        else
        {
            if (seq.IsPlaying()) { }
            else
            {
                if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
                {
                    Debug.Log("按下next");
                    onNextButtonClicked();
                }
            }
        }

        // Either Control key replays the current line's clip.
        if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl))
        {
            soundPlayer.PlaySound(audioClips[inputNum]);
        }
    }

    public override void StartGame()
    {
        base.StartGame();

        LoadQuestion();

        playButton.onClick.AddListener(() =>
        {
            soundPlayer.PlaySound(audioClips[inputNum]);
        });

        gameTopBar.SetTitle("对话听力");

        sentenceItemList[inputNum].image.color = new Color(1, 0.7686275f, 0);

        isOK = false;

        // Backslash-p markers, tabs and newlines are stripped before splitting, and the same
        // cleanup is used when revealing the line, so the revealed text matches what was blanked.
        m_TextMeshPro.text = InitSentence(dialogue.lines[inputNum].line.Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", ""));

        StartCoroutine(Tools.UpdateLayout(m_TextMeshPro.transform.parent.GetComponent<RectTransform>(), null));

        StartCoroutine(Tools.UpdateLayout(wordButton.transform.parent.GetComponent<RectTransform>(), null));

        // For example inputNum 2 in a seven-line dialogue shows "3/7".
        gameTopBar.teText.text = (inputNum + 1).ToString() + "/" + dialogue.lines.Count;
        gameTopBar.teText.gameObject.SetActive(true);

        okButton.SetActive(true);
        soundPlayer.PlaySound(audioClips[inputNum]);
        onStr = "";

        // InitTime reads wordLength, so it has to run after InitSentence.
        InitTime();

        ScrollViewNevigation.Get.Nevigate(this.sentenceItemList[inputNum].GetComponent<RectTransform>());
    }

    public override void EndGame()
    {
        //判断听力表现

        float score = 0;

        // Negative listening scores are left out of the sum but still counted in the divisor; for
        // example 100, -1, 0 and 100 give 200 / 4 = 50.
        for (int i = 0; i < element.listListeningScore.Count; i++)
        {
            if (element.listListeningScore[i] >= 0)
            {
                score += element.listListeningScore[i];
            }
            // Each item's total is the integer-truncated mean of its three scores, for example
            // (100 + 80 + 75) / 3 gives 85.
            element.listTotalScore[i] = (int)((element.listListeningScore[i] + element.listReadingScore[i] + element.listSpeakingScore[i]) / 3.0f);
        }
        element.listeningScore = (int)(score / element.listListeningScore.Count);

        element.attemptListening++;

        Tools.SetTotalScore(element);

        clearBlocker.SetActive(true);

        Director.NextElement();
    }

    public override void LoadQuestion()
    {
        base.LoadQuestion();

        dialogue = Data.runData.dialogueDict[element.index];

        // The course version picks which loader supplies the clips.
        if (!Constants.oldCouresrList.Contains(Data.courseObj.chosenversion))
        {
            audioClips = LoadAudioSources.loadBBCEssayAudioList(dialogue.id, 0, dialogue.lines.Count);
        }
        else
        {
            audioClips = LoadAudioSources.loadEssayAudioList(dialogue.id, 0, dialogue.lines.Count);
        }

        sentenceItemList = new List<SentenceItem>();
        for (int i = 0; i < dialogue.lines.Count; i++)
        {
            SentenceItem temp = Instantiate(sentenceItem, sentenceItem.transform.parent);
            temp.numText.text = (i + 1).ToString();
            // Rows before the starting line show their full text as already done; the current and
            // later rows show only the speaker label.
            if (i < inputNum)
            {
                temp.sentenceText_Pro.text = dialogue.speakers[dialogue.lines[i].s] + " : " + dialogue.lines[i].line;
            }
            else
            {
                temp.sentenceText_Pro.text = dialogue.speakers[dialogue.lines[i].s] + " : ";
            }
            temp.numImage.SetActive(false);

            temp.gameObject.SetActive(true);

            sentenceItemList.Add(temp);
        }
    }

    public override void onOkButtonClicked()
    {
        base.onOkButtonClicked();
        gameTopBar.progressSlider.gameObject.SetActive(false);
        bool rightAll = true;

        // Blanks are compared by index, and an unfilled blank (empty chosen word) never matches,
        // so it makes the line wrong.
        for (int i = 0; i < rightWordList.Count; i++)
        {
            if (rightWordList[i].Equals(selfWordList[i]))
            {
            }
            else
            {
                rightAll = false;
                // A filled but wrong blank has markup whose link ID is "n_b", so passing it to
                // onTextClicked takes the removal branch: the word is taken out and its button
                // freed.
                if (selfWordList[i] != "")
                {
                    onTextClicked(GetLinkID(wordLinkList[i]), GetLink(wordLinkList[i]), new Vector3());
                }
            }
        }

        float tempTime = 0;
        float tempScore = 0;

        if (rightAll)
        {
            if (!isOK)
            {
                try
                {
                    sentenceItemList[inputNum].SetItemText(dialogue.speakers[dialogue.lines[inputNum].s] + " : " + dialogue.lines[inputNum].line.Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", ""));

                    element.listListeningScore[inputNum] = 100.0f;
                    Data.mastery.gold += 5;
                    UpdateGold();
                    onCorrectAnswer();
                    tempScore = 100;
                    // Time per word for a full answer; for example gameOKTime 9 and 10 words give
                    // 0.81.
                    tempTime = (gameOKTime * 0.9f) / wordLength;

                    LogManager.Log(inAnimation.ToString());
                }
                catch (Exception e)
                {
                    LogManager.Log(e.ToString());
                }
            }
            else
            {
                // Pressing OK again after a correct grading shows the next button.
                okButton.SetActive(false);
                ShowWrongGroup(true);
            }
        }
        else
        {
            if (!isOK)
            {
                sentenceItemList[inputNum].SetItemText(dialogue.speakers[dialogue.lines[inputNum].s] + " : " + dialogue.lines[inputNum].line.Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", ""));

                element.listListeningScore[inputNum] = 0.0f;
                onWrongAnswer();
                // A wrong line reports 1.1 times the maximum time with score 0.
                tempTime = Director.gameScoreDataStruct.gameMaxTime * 1.1f;
                tempScore = 0;
            }
            else
            {
                soundPlayer.PlaySystemSound(seWrong);
            }
        }
        // Only the first grading of a line reaches Director.GameEvaluate.
        if (!isOK)
        {
            Debug.Log("[更新时间]" + tempTime + "  " + tempScore);
            Director.GameEvaluate(tempTime, tempScore);
        }
        isOK = true;
    }

    void ShowHintImage()
    {
        hintObj.SetActive(false);
    }

    void InitTime()
    {
        gameTopBar.progressSlider.value = 1.0f;
        gameTopBar.progressSlider.gameObject.SetActive(true);

        // The time budget scales with line length, for example 12 words at a spendTime of 2 give
        // 24.
        gameTime = gameMaxTime = wordLength * Director.gameScoreDataStruct.spendTime;
    }

    public override void onTimeEnd()
    {
        base.onTimeEnd();

        // Running out of time grades the line as if OK had been pressed.
        onOkButtonClicked();
    }

    public override void onNextButtonClicked()
    {
        // The highlight is cleared on the old row before inputNum moves on.
        sentenceItemList[inputNum].image.color = Color.white;

        inputNum++;

        nextButton.SetActive(false);
        // Past the last line, answerIsCorrect is reset and the base class handles completion.
        if (inputNum < dialogue.lines.Count)
        {
            Director.paragraphIdx = inputNum;
            ShowWrongGroup(false);

            m_TextMeshPro.text = InitSentence(dialogue.lines[inputNum].line.Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", ""));

            StartCoroutine(Tools.UpdateLayout(m_TextMeshPro.transform.parent.GetComponent<RectTransform>(), null));

            StartCoroutine(Tools.UpdateLayout(wordButton.transform.parent.GetComponent<RectTransform>(), null));

            sentenceItemList[inputNum].image.color = new Color(1, 0.7686275f, 0);

            hintObj.SetActive(false);

            isOK = false;

            gameTopBar.teText.text = (inputNum + 1).ToString() + "/" + dialogue.lines.Count;
            okButton.SetActive(true);

            // The previous clip is stopped so two lines never play at once.
            soundPlayer.Stop();
            soundPlayer.PlaySound(audioClips[inputNum]);
            onStr = "";

            InitTime();

            ScrollViewNevigation.Get.Nevigate(this.sentenceItemList[inputNum].GetComponent<RectTransform>());
        }
        else
        {
            answerIsCorrect = false;
            base.onNextButtonClicked();
        }
    }

    public override void FlagDone()
    {
        base.FlagDone();
        // When answerIsCorrect is set the exercise advances straight away; otherwise the blocker
        // is lifted so the player can keep working.
        if (answerIsCorrect)
        {
            onNextButtonClicked();
        }
        else
        {
            clearBlocker.SetActive(false);
        }
    }

    void ShowWrongGroup(bool show)
    {
        clearBlocker.SetActive(show);
        nextButton.SetActive(show);
    }

    #region tools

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

    public string InitSentence(string pStr)
    {
        // The lists are created once and then cleared, so they are reused from line to line.
        if (rightWordList == null)
        {
            rightWordList = new List<string>();
        }
        rightWordList.Clear();

        if (selfWordList == null)
        {
            selfWordList = new List<string>();
        }
        selfWordList.Clear();

        if (wordStrList == null)
        {
            wordStrList = new List<string>();
        }
        wordStrList.Clear();

        if (wordLinkList == null)
        {
            wordLinkList = new List<string>();
        }
        wordLinkList.Clear();

        // Splitting on single spaces means double spaces yield empty tokens, which are rejected as
        // blanks.
        string[] tempStr = pStr.Split(' ');
        wordLength = tempStr.Length;

        int tempNum = 0;

        // One blank per group of five tokens, rounded up; for example 12 tokens give 3 groups
        // covering 0-4, 5-9 and 10-11.
        if (tempStr.Length % 5 == 0)
        {
            tempNum = tempStr.Length / 5;
        }
        else
        {
            tempNum = tempStr.Length / 5 + 1;
        }

        List<int> tempClickList = new List<int>();

        int whileTimer = 0;

        for (int i = 0; i < tempNum; i++)
        {
            int max = i * 5 + 5;
            if (max > tempStr.Length)
            {
                max = tempStr.Length;
            }
            // The int overload of Random.Range excludes max, so the pick stays inside its group.
            int tempClick = UnityEngine.Random.Range(i * 5, max);
            if (tempStr[tempClick] != "" && tempStr[tempClick] != null)
            {
                if (symbolList.Contains(tempStr[tempClick]) || DisStr(tempStr[tempClick]) == "")
                {
                    // A rejected pick retries the same group by undoing the increment; whileTimer
                    // stops the whole loop after 101 tries so an unfillable group cannot spin
                    // forever, and any later groups then get no blank.
                    i--;
                }
                else
                {
                    tempClickList.Add(tempClick);
                }
            }
            else
            {
                i--;
            }
            whileTimer++;
            if (whileTimer > 100)
            {
                break;        //循环次数大于100直接跳出
            }
        }

        List<string> strList = new List<string>();
        foreach (var item in tempStr)
        {
            strList.Add(item);
        }

        int index = 0;
        string tempsentenceAnswer = "";

        foreach (var item in strList)
        {
            if (tempClickList.Contains(index))
            {
                string tempStrs = DisStr(item);
                // The link ID is "&" plus the blank number, and only the word part is replaced so
                // punctuation stays visible; for example "word," becomes "____,".
                string temp = "<link=\"&" + rightWordList.Count + "\">" + item.Replace(tempStrs, "____") + "</link>";
                tempsentenceAnswer += temp + " ";
                rightWordList.Add(tempStrs);
                selfWordList.Add("");
                // wordStrList keeps the original blank markup, which later replacements use to
                // find or restore the blank.
                wordStrList.Add(temp);
                wordLinkList.Add(temp);
            }
            else
            {
                tempsentenceAnswer += item + " ";
            }
            index++;
        }

        //添加按钮
        if (wordButtonList == null)
        {
            wordButtonList = new List<Button>();
        }

        // The previous line's buttons are destroyed before the new set is made.
        for (int i = 0; i < wordButtonList.Count; i++)
        {
            Destroy(wordButtonList[i].gameObject);
        }
        wordButtonList.Clear();

        foreach (var rightWord in rightWordList)
        {
            Button tempButton = Instantiate(wordButton, wordButton.transform.parent);
            tempButton.GetComponentInChildren<TextMeshProUGUI>().text = rightWord;
            tempButton.gameObject.name = rightWord;

            tempButton.gameObject.SetActive(true);
            // tempButton is declared inside the loop, so each listener captures its own button.
            tempButton.onClick.AddListener(() =>
            {
                onButtonClicked(tempButton);
            });

            wordButtonList.Add(tempButton);
        }

        List<string> bookWords = Data.GetBookWord();

        whileTimer = 0;
        // Distractor words from the book list are added until there are two more buttons than
        // blanks; words that are correct answers are skipped, and the loop gives up after 101
        // draws.
        while (wordButtonList.Count < rightWordList.Count+2)
        {
            int option = UnityEngine.Random.Range(0, bookWords.Count);
            if (!rightWordList.Contains(bookWords[option]))
            {
                Button tempButton = Instantiate(wordButton, wordButton.transform.parent);
                tempButton.GetComponentInChildren<TextMeshProUGUI>().text = bookWords[option];
                tempButton.gameObject.name = bookWords[option];

                tempButton.gameObject.SetActive(true);
                tempButton.onClick.AddListener(() =>
                {
                    onButtonClicked(tempButton);
                });

                wordButtonList.Add(tempButton);
            }
            whileTimer++;
            if (whileTimer > 100)
            {
                break;
            }
        }

        // After shuffling, each button is moved to the end in turn, so the layout order follows
        // the shuffled list.
        wordButtonList = Tools.RandomSortList(wordButtonList);
        for (int i = 0; i < wordButtonList.Count; i++)
        {

            wordButtonList[i].transform.SetAsLastSibling();
        }

        return tempsentenceAnswer;
    }

    void onButtonClicked(Button pButton)
    {
        // A shown mask graphic marks a button as already used, so used buttons ignore clicks.
        if (!pButton.GetComponentInChildren<Mask>().showMaskGraphic)
        {
            int tempInt = 0;
            if (onStr == "")
            {
                // With no blank selected the first empty blank is filled; IndexOf returns -1 when
                // every blank is filled, and then nothing happens.
                tempInt = selfWordList.IndexOf("");
            }
            else
            {
                tempInt = int.Parse(GetLinkNum(onStr));
            }
            if (tempInt >= 0)
            {
                // The link ID "&n" is rewritten to "n_b" with b the button index, so clicking the
                // filled word later is routed to removal; for example blank 1 filled by button 3
                // gets link "1_3".
                string click = wordStrList[tempInt].
                    Replace("&" + tempInt, tempInt + "_" + wordButtonList.IndexOf(pButton)).
                    Replace("____", "<u><#1A9EF8>" + pButton.gameObject.name + "</color></u>");
                string tempStr;


                // The text to replace is the original blank markup, or its highlighted version
                // when that blank was selected.
                if (onStr == "")
                {
                    tempStr = wordStrList[tempInt];
                }
                else
                {
                    tempStr = onStr;
                }

                selfWordList[tempInt] = pButton.gameObject.name;
                m_TextMeshPro.text = m_TextMeshPro.text.Replace(tempStr, click);
                wordLinkList[tempInt] = click;

                pButton.GetComponentInChildren<Mask>().showMaskGraphic = true;
            }

            // The selection is used up by one fill.
            if (onStr != "")
            {
                onStr = "";
            }

        }
    }

    public override void onTextClicked(string pId, string pLink, Vector3 pVector3)
    {
        base.onTextClicked(pId, pLink, pVector3);

        Debug.Log(pId + ":" + pLink);

        // IDs without "&" belong to filled blanks: the filled markup is rebuilt exactly as
        // onButtonClicked produced it, so Replace can find it and swap back the original blank.
        if (!pId.Contains("&"))
        {
            string[] tempLink = pId.Split('_');

            int putNum = int.Parse(tempLink[0]);

            int buttonNum = int.Parse(tempLink[1]);

            string temp = wordStrList[putNum];
            string tempStr = wordStrList[putNum].
                                    Replace("&" + putNum, putNum + "_" + wordButtonList.IndexOf(wordButtonList[buttonNum])).
                                    Replace("____", "<u><#1A9EF8>" + wordButtonList[buttonNum].gameObject.name + "</color></u>");

            selfWordList[putNum] = "";

            wordLinkList[putNum] = temp;
            m_TextMeshPro.text = m_TextMeshPro.text.Replace(tempStr, temp);

            // Hiding the mask graphic makes the button usable again.
            wordButtonList[buttonNum].GetComponentInChildren<Mask>().showMaskGraphic = false;
        }
        else
        {
            // An existing highlight is reverted first, so at most one blank is highlighted.
            if (onStr != "")
            {
                int tempPutNum = int.Parse(GetLinkNum(onStr));
                m_TextMeshPro.text = m_TextMeshPro.text.Replace(onStr, wordStrList[tempPutNum]);
            }

            // For example ID "&2" selects blank 2.
            int putNum = int.Parse(pId.Replace("&", ""));

            string temp = wordStrList[putNum];
            string tempStr = wordStrList[putNum].Replace("____", "<mark=#1A9EF8aa>____</mark>");

            wordLinkList[putNum] = tempStr;
            onStr = tempStr;
            m_TextMeshPro.text = m_TextMeshPro.text.Replace(temp, tempStr);
        }
    }

    string DisStr(string str)
    {
        // Keeps letters, marks, digits, straight and curly apostrophes and hyphens; for example
        // "(hello!)" gives "hello", and pure punctuation gives an empty string.
        return Regex.Replace(str, "[^\\p{L}\\p{M}\\p{N}'\u2019-]", "");
    }

    public string GetLinkNum(string pStr)
    {
        // Only the first tag is read, and its digits are kept; for example a link tag with ID "&3"
        // gives "3".
        int a = pStr.IndexOf("<");
        int b = pStr.IndexOf(">");
        pStr = pStr.Substring(a, b - a + 1).Trim();
        return Regex.Replace(pStr, "[^0-9]", "");
    }

    public string GetLink(string pStr)
    {
        // Tags are removed one at a time from the front while any closing tag remains, leaving the
        // visible text.
        while (pStr.Contains("</link>") || pStr.Contains("</mark>") || pStr.Contains("</u>") || pStr.Contains("</color>"))
        {
            int a = pStr.IndexOf("<");
            int b = pStr.IndexOf(">");

            pStr = pStr.Remove(a, b - a + 1);
        }
        Debug.Log(pStr);
        return pStr;
    }

    public string GetLinkID(string pStr)
    {
        int a = pStr.IndexOf("<");

        int b = pStr.IndexOf(">");

        pStr = pStr.Substring(a, b - a + 1).Trim();
        // Keeps digits, underscores and ampersands of the first tag, so a filled blank yields an
        // ID like "1_3" and an empty one an ID like "&2".
        return Regex.Replace(pStr, "[^0-9_&]", "");
    }
    #endregion tools

}
