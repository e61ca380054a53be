/*
 * Runs a dialogue listening exercise in which the player hears each line of a dialogue and
 * rebuilds it by clicking shuffled word buttons. Each line goes through two phases that share the
 * isOK flag. In the first phase, clicked words are appended to the answer text as TextMeshPro link
 * tags, and OK compares them with the real line through Jude, then scores it. If any word differs,
 * Jude rebuilds the text with numbered blanks, and in the second phase the player fills those
 * blanks by selecting a blank link and then a word button; four lists indexed by blank number
 * track the blanks. onNextButtonClicked moves to the next line, and EndGame aggregates the
 * per-line scores when the dialogue is finished.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using TMPro;
using TMPro.Examples;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = System.Random;

/// <summary>
/// While isOK is false, button and text clicks type or remove words; once OK has been handled, the
/// same handlers select and fill blanks instead.
/// </summary>
public class DialogueListenSort : GameModule
{
    //播放按钮
    public Button playButton;

    //音频播放素材
    private List<AudioClip> audioClips;

    //输入判定计数器
    public int inputNum;

    //播放单元格
    public Button wordButton;

    public SentenceItem sentenceItem;
    public List<SentenceItem> sentenceItemList;

    //提示图相关
    public GameObject hintObj;

    //OK 按钮相关
    public GameObject okButton;

    //问题信息
    public TextMeshProUGUI m_TextMeshPro;

    //提示文字
    public GameObject hintText;

    /*上下文操作*/
    private bool isOK = false;

    /// <summary>
    /// Number of space-separated tokens in the current line, counting empty tokens from doubled
    /// spaces; it sizes the time limit and the per-word time sent to GameEvaluate.
    /// </summary>
    private int wordLength;

    /// <summary>
    /// A button's index in this list is the number written into the link tags, so entries must not
    /// be reordered while links that point at them are still in the text.
    /// </summary>
    private List<Button> wordButtonList;
    private List<string> wordSortList;
    /// <summary>
    /// rightWordList, selfWordList, wordStrList and wordLinkList are parallel: index n is blank n,
    /// as created in order by InitWordLink. They hold the expected word, the word the player placed
    /// ("" when empty), the unfilled link markup, and the markup currently in the text.
    /// </summary>
    private List<string> rightWordList;
    private List<string> wordStrList;
    private List<string> selfWordList;
    public List<string> wordLinkList;
    /// <summary>
    /// Markup of the blank that is currently highlighted for filling, or "" when none is selected.
    /// </summary>
    private string onStr;

    public override void Start()
    {
        base.Start();
        // Resumes at the line index kept by Director, so lines before it count as already answered
        // (see LoadQuestion).
        inputNum = Director.paragraphIdx;
        ShowWrongGroup(false);

        StartGame();

        // Runs after StartGame has filled the answer text area, so the selector helper is set up
        // once the sentence UI exists.
        m_TextMeshPro.GetComponent<TMP_TextSelector_B>().Init();
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
        // !OK状态
        if (!nextButton.active)
        {
            // 按下回车  
            if (!isOK && (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter)))
            {
                Debug.Log("按下OK");
                onOkButtonClicked();
            }
        }
        else if (!seq.IsPlaying())
        {
            if ((Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter)))
            {
                Debug.Log("按下next");
                onNextButtonClicked();
            }
        }

        // Either Ctrl key replays the audio clip of the current line.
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

        // Highlights the current line's list entry; onNextButtonClicked resets it to white before
        // moving on.
        sentenceItemList[inputNum].image.color = new Color(1f, 196 / 255f, 0);
        isOK = false;
        // Strips the literal "\p" markers, tabs and newlines so that the word split matches the
        // string that Jude later compares against.
        InitSentence(dialogue.lines[inputNum].line.Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", ""));
        StartCoroutine(Tools.UpdateLayout(m_TextMeshPro.transform.parent.GetComponent<RectTransform>()));
        StartCoroutine(Tools.UpdateLayout(wordButton.transform.parent.GetComponent<RectTransform>()));
        gameTopBar.teText.text = (inputNum + 1) + "/" + dialogue.lines.Count;
        gameTopBar.teText.gameObject.SetActive(true);
        okButton.SetActive(true);
        soundPlayer.PlaySound(audioClips[inputNum]);
        InitTime();
        ScrollViewNevigation.Get.Nevigate(sentenceItemList[inputNum].GetComponent<RectTransform>());
    }


    public override void EndGame()
    {
        // Sums only non-negative listening scores but divides by the full count; for example,
        // scores 100, 0 and -1 give 100 / 3, truncated to 33.
        float pScore = 0;
        for (int i = 0; i < element.listListeningScore.Count; i++)
        {
            if (element.listListeningScore[i] >= 0)
            {
                pScore += element.listListeningScore[i];
            }

            // Each line's total is the truncated mean of its three skill scores; for example, 100,
            // 80 and 60 give 80.
            element.listTotalScore[i] =
                (int) ((element.listListeningScore[i] + element.listReadingScore[i] +
                        element.listSpeakingScore[i])
                       / 3f);
        }

        element.listeningScore = (int) (pScore / element.listListeningScore.Count);
        element.attemptListening++;
        Tools.SetTotalScore(element);
        clearBlocker.SetActive(true);
        Director.NextElement();
    }

    /*20210316 增加加载题目方法*/
    public override void LoadQuestion()
    {
        base.LoadQuestion();
        dialogue = Data.runData.dialogueDict[element.index];
        // The loader is chosen by whether the selected course version appears in
        // Constants.oldCouresrList; both load one clip per dialogue line, indexed like
        // dialogue.lines.
        if (!Constants.oldCouresrList.Contains(Data.courseObj.chosenversion))
        {
            audioClips = LoadAudioSources.loadBBCEssayAudioList(dialogue.id,0,dialogue.lines.Count);
        }
        else
        {
            audioClips = LoadAudioSources.loadEssayAudioList(dialogue.id,0,dialogue.lines.Count);
        }
        sentenceItemList = new List<SentenceItem>();
        for (int i = 0; i < dialogue.lines.Count; i++)
        {
            SentenceItem s = Instantiate(sentenceItem, sentenceItem.transform.parent);
            s.numText.text = (i + 1).ToString();
            // Lines already answered (below the resume index) show their full text; the others
            // show only the speaker name until they are answered.
            if (i < inputNum)
                s.sentenceText_Pro.text = dialogue.speakers[dialogue.lines[i].s] + " : " + dialogue.lines[i].line;
            else
                s.sentenceText_Pro.text = dialogue.speakers[dialogue.lines[i].s] + " : ";
            s.numImage.SetActive(false);
            s.gameObject.SetActive(true);
            sentenceItemList.Add(s);
        }
    }

    /* 按钮相关*/
    public override void onOkButtonClicked()
    {
        base.onOkButtonClicked();
        // Hides OK on every call, including the second-phase check.
        okButton.SetActive(false);

        gameTopBar.progressSlider.gameObject.SetActive(false);
        bool isRight = true;
        if (!isOK)
        {
            // First phase: compares the cleaned real line with the typed words, after RemoveLink
            // has stripped the link tags. When they differ, Jude also replaces the text with the
            // blank version.
            isRight = Jude(dialogue.lines[inputNum].line.Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", ""),
                RemoveLink(m_TextMeshPro.text));
        }
        else
        {
            // Second phase: compares each blank's expected word with the placed word, position by
            // position.
            for (int i = 0; i < rightWordList.Count; i++)
            {
                if (!rightWordList[i].Equals(selfWordList[i]))
                {
                    isRight = false;
                    // A wrong, non-empty blank is cleared through onTextClicked with its "n_m" id,
                    // which unmasks the word button so it can be placed again.
                    if (selfWordList[i] != "")
                        onTextClicked(GetLinkID(wordLinkList[i]), GetLink(wordLinkList[i]), Vector3.zero);
                }
            }
        }

        float pTime = 0;
        float pScore = 0;
        if (isRight)
        {
            if (!isOK)
            {
                sentenceItemList[inputNum].SetItemText(dialogue.speakers[dialogue.lines[inputNum].s] + " : " +
                                                       dialogue.lines[inputNum].line.Trim()
                                                           .Replace("\\p", "").Replace("\t", "").Replace("\n", ""));
                element.listListeningScore[inputNum] = 100;
                Data.mastery.gold += 5;
                UpdateGold();
                onCorrectAnswer();
                pScore = 100;
                // A correct first attempt records a time of 90% of the time limit divided by the
                // number of words; for example, a limit of 10 and 5 words give 1.8.
                pTime = gameOKTime * 0.9f / wordLength;
            }
            else
                ShowWrongGroup(true);
        }
        else
        {
            if (!isOK)
            {
                sentenceItemList[inputNum].SetItemText(dialogue.speakers[dialogue.lines[inputNum].s] + " : " +
                                                       dialogue.lines[inputNum].line.Trim()
                                                           .Replace("\\p", "").Replace("\t", "").Replace("\n", ""));
                element.listListeningScore[inputNum] = 0;
                onWrongAnswer();
                // A wrong answer reports a time of 110% of the game's maximum time together with a
                // score of 0.
                pTime = Director.gameScoreDataStruct.gameMaxTime * 1.1f;
                pScore = 0;
            }
            else
                soundPlayer.PlaySystemSound(seWrong);

            ShowWrongGroup(true);
        }

        if (!isOK)
        {
            Debug.Log("[更新时间]" + pTime + "  " + pScore);
            Director.GameEvaluate(pTime, pScore);
        }

        // Set last, so that the scoring above runs only once per line; later OK presses only
        // re-check the blanks.
        isOK = true;
    }

    //判断正误
    //s2为错误的句子
    //s1为正确的句子
    private bool Jude(string s1, string s2)
    {
        // Walks both token arrays in step, skipping empty tokens, and compares words with
        // punctuation removed by DisStr. It builds the text that is shown afterwards: matching
        // words are kept as typed, and mismatched or missing positions become blanks for the
        // correct word. Extra typed words are dropped.
        bool rightFlag = true;
        //分离单词
        string[] strings = s1.Trim().Split(' ');
        string[] stringss = s2.Trim().Split(' ');
        int i = 0;
        int j = 0;
        StringBuilder stringBuilder = new StringBuilder();
        while (i < strings.Length || j < stringss.Length)
        {
            if (i < strings.Length)
            {
                // Skips empty tokens left by repeated spaces in the real line.
                while (strings[i].Equals(""))
                {
                    i++;
                    if (i == strings.Length) break;
                }
            }

            if (j < stringss.Length)
            {
                // 空白字符
                while (stringss[j].Equals(""))
                {
                    // Empty typed tokens are copied into the output as spaces.
                    stringBuilder.Append(stringss[j] + " ");
                    j++;
                    if (j == stringss.Length) break;
                }
            }

            if (i < strings.Length && j < stringss.Length)
            {
                // For example, "Hello," and "hello" do not match, because DisStr keeps letters in
                // their original case.
                if (DisStr(strings[i]).Equals(DisStr(stringss[j])))
                {
                    stringBuilder.Append(stringss[j]);
                }
                else
                {
                    if (rightFlag)
                    {
                        // On the first mismatch only, the word buttons and blank lists are
                        // cleared, so the buttons that remain are exactly those that InitWordLink
                        // creates for the blanks.
                        InitSentence();
                    }

                    rightFlag = false;
                    Debug.Log("正确答案：" + strings[i] + "---错误答案：" + stringss[j]);
                    stringBuilder.Append(InitWordLink(strings[i]));
                }
            }
            else if (j < stringss.Length)
            {
                // The player typed more words than the real line has; the surplus word is counted
                // as wrong and is not copied into the output.
                if (rightFlag)
                {
                    InitSentence();
                }

                rightFlag = false;
                Debug.Log("错误！---" + j + ":" + stringss[j]);
            }
            else
            {
                // The real line has words left but the typed words ran out, so each missing word
                // becomes a blank.
                if (rightFlag)
                {
                    InitSentence();
                }

                Debug.Log("i:" + i + "||j:" + j);
                rightFlag = false;
                stringBuilder.Append(InitWordLink(strings[i]));
            }

            stringBuilder.Append(' ');
            i++;
            j++;
        }

        // When the answer is right, this is only the typed words re-spaced. Otherwise it is the
        // blank markup that the second phase works on.
        m_TextMeshPro.text = stringBuilder.ToString().Trim();

        return rightFlag;
    }

    private void ShowHintImage()
    {
        hintObj.SetActive(false);
    }

    private void InitTime()
    {
        gameTopBar.progressSlider.value = 1f;
        gameTopBar.progressSlider.gameObject.SetActive(true);
        // The time limit scales with the line length; for example, 6 words at a spendTime of 3
        // give 18.
        gameTime = gameMaxTime = wordLength * Director.gameScoreDataStruct.spendTime;
    }
    
    //超时之后按下OK
    public override void onTimeEnd()
    {
        base.onTimeEnd();
        onOkButtonClicked();
    }

    public override void onNextButtonClicked()
    {
        sentenceItemList[inputNum].image.color = Color.white;
        inputNum++;
        nextButton.SetActive(false);
        // Past the last line, answerIsCorrect is cleared and the base class takes over; FlagDone
        // reads that flag to decide whether to call this method again.
        if (inputNum < dialogue.lines.Count)
        {
            Director.paragraphIdx = inputNum;
            ShowWrongGroup(false);
            m_TextMeshPro.text = "";
            InitSentence(dialogue.lines[inputNum].line.Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", ""));
            StartCoroutine(Tools.UpdateLayout(m_TextMeshPro.transform.parent.GetComponent<RectTransform>()));
            StartCoroutine(Tools.UpdateLayout(wordButton.transform.parent.GetComponent<RectTransform>()));
            sentenceItemList[inputNum].image.color = new Color(1f, 196 / 255f, 0);
            hintObj.SetActive(false);
            isOK = false;
            gameTopBar.teText.text = (inputNum + 1) + "/" + dialogue.lines.Count;
            okButton.SetActive(true);
            soundPlayer.Stop();
            soundPlayer.PlaySound(audioClips[inputNum]);
            InitTime();
            ScrollViewNevigation.Get.Nevigate(sentenceItemList[inputNum].GetComponent<RectTransform>());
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
        // Advances automatically only when answerIsCorrect is set; otherwise it removes the
        // blocker so the player can act again.
        if (answerIsCorrect)
        {
            onNextButtonClicked();
        }
        else
        {
            clearBlocker.SetActive(false);
        }
    }

    //显示或者隐藏错误界面的状态
    private void ShowWrongGroup(bool show)
    {
        // clearBlocker and nextButton are shown and hidden together; Update uses nextButton to
        // tell which phase Enter belongs to.
        clearBlocker.SetActive(show);
        nextButton.SetActive(show);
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

    public void InitSentence(string pStr)
    {
        string[] sArray = pStr.Split(' ');
        // Counts empty tokens as words, but still creates a button for each one.
        wordLength = sArray.Length;
        List<string> tempSArray = new List<string>();
        foreach (string s in sArray)
        {
            tempSArray.Add(s);
            //向列表中添加元素
        }

        wordButtonList ??= new List<Button>();

        for (int i = 0; i < wordButtonList.Count; i++)
        {
            Destroy(wordButtonList[i].gameObject);
        }

        wordButtonList.Clear();
        wordSortList ??= new List<string>();
        wordSortList.Clear();
        foreach (string s in tempSArray)
        {
            Button tempButton = Instantiate(wordButton, wordButton.transform.parent);
            tempButton.GetComponentInChildren<TextMeshProUGUI>().text = s;
            tempButton.gameObject.name = s;
            tempButton.gameObject.SetActive(true);
            tempButton.onClick.AddListener(() =>
            {
                onButtonClicked(tempButton);
            });
            wordButtonList.Add(tempButton);
            // The comparison copy keeps only letters and apostrophes, so distractor words equal to
            // a word of the line (after cleaning) are not added.
            wordSortList.Add(System.Text.RegularExpressions.Regex.Replace(s, "[^a-zA-Z']", ""));
        }

        List<string> bookWord = Data.GetBookWord();
        int sCount = 0;
        // Adds random book words until there are two more buttons than words. It gives up after
        // 101 draws, so fewer distractors, or none if the book word list is empty, are possible.
        while (wordButtonList.Count < wordLength + 2)
        {
            int rNum = UnityEngine.Random.Range(0, bookWord.Count);
            if (!wordSortList.Contains(bookWord[rNum]))
            {
                Button tempButton = Instantiate(wordButton, wordButton.transform.parent);
                tempButton.GetComponentInChildren<TextMeshProUGUI>().text =
                    bookWord[rNum];
                tempButton.gameObject.name = bookWord[rNum];
                tempButton.gameObject.SetActive(true);
                tempButton.onClick.AddListener(() =>
                {
                    onButtonClicked(tempButton);
                });
                wordButtonList.Add(tempButton);
            }

            sCount++;
            if (sCount > 100) break;
        }

        // The shuffle is followed by SetAsLastSibling in list order, which makes the on-screen
        // order match the shuffled list.
        wordButtonList = Tools.RandomSortList(wordButtonList);
        for (int i = 0; i < wordButtonList.Count; i++)
        {
            wordButtonList[i].transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Resets the blank lists and destroys every word button, without creating new ones; Jude calls
    /// it before its first InitWordLink.
    /// </summary>
    public void InitSentence()
    {
        Debug.Log("初始化");
        onStr = "";
        rightWordList ??= new List<string>();
        rightWordList.Clear();
        selfWordList ??= new List<string>();
        selfWordList.Clear();
        wordStrList ??= new List<string>();
        wordStrList.Clear();
        wordLinkList ??= new List<string>();
        wordLinkList.Clear();

        wordButtonList ??= new List<Button>();

        for (int i = 0; i < wordButtonList.Count; i++)
        {
            Destroy(wordButtonList[i].gameObject);
        }

        wordButtonList.Clear();

        wordButtonList = Tools.RandomSortList(wordButtonList);
        for (int i = 0; i < wordButtonList.Count; i++)
        {
            wordButtonList[i].transform.SetAsLastSibling();
        }
    }


    public string InitWordLink(string pWord)
    {
        // For example, "world." gives the blank text "____." and a button labelled "world". A word
        // without any letter, digit, apostrophe or hyphen is blanked as a whole.
        string pDisStr = DisStr(pWord);
        if (pDisStr == null || pDisStr == "")
            pDisStr = pWord;

        //添加文本
        string pCStr = "<link=\"&" + rightWordList.Count + "\">" + pWord.Replace(pDisStr, "____") + "</link>";
        // Blank n is stored at index n of all four lists. Its link id "&n" marks it as unfilled;
        // onButtonClicked rewrites the id to "n_m" once button m fills it.
        rightWordList.Add(pDisStr);
        selfWordList.Add("");
        wordStrList.Add(pCStr);
        wordLinkList.Add(pCStr);

        //添加按钮
        Button tempButton = Instantiate(wordButton, wordButton.transform.parent);
        tempButton.GetComponentInChildren<TextMeshProUGUI>().text = pDisStr;
        tempButton.gameObject.name = pDisStr;
        tempButton.gameObject.SetActive(true);
        tempButton.onClick.AddListener(() =>
        {
            onButtonClicked(tempButton);
        });
        wordButtonList.Add(tempButton);
        return pCStr;
    }

    private void onButtonClicked(Button pButton)
    {
        // The button's mask graphic serves as its "already used" flag; masked buttons ignore
        // clicks.
        if (!pButton.GetComponentInChildren<Mask>().showMaskGraphic)
        {
            //单词输入
            if (!isOK)
            {
                //添加超链接文本
                m_TextMeshPro.text += "<link=\"" + wordButtonList.IndexOf(pButton) + "\">" +
                                      pButton.gameObject.name + " </link>";
                //屏蔽按键
                pButton.GetComponentInChildren<Mask>().showMaskGraphic = true;
                if (m_TextMeshPro.text != "")
                {
                    hintText.SetActive(false);
                }

                StartCoroutine(Tools.UpdateLayout(m_TextMeshPro.transform.parent.GetComponent<RectTransform>()));
            }
            else
            {
                int i;
                // With no blank selected, the first empty blank is filled; when every blank is
                // filled, IndexOf returns -1 and the click does nothing.
                if (onStr == "")
                    i = selfWordList.IndexOf("");
                else
                    i = int.Parse(GetLinkNum(onStr));
                if (i >= 0)
                {
                    string addStr;
                    // For example, blank 2 filled by button 4 changes the link id "&2" to "2_4"
                    // and shows the word underlined in blue in place of "____".
                    addStr = wordStrList[i].Replace("&" + i,
                            i + "_" +
                            wordButtonList.IndexOf(pButton))
                        .Replace("____",
                            "<u><#1A9EF8>" + pButton.gameObject.name + "</color></u>");
                    string delStr;
                    // A selected blank is in the text in its highlighted form, so that form is the
                    // string to replace.
                    if (onStr == "")
                        delStr = wordStrList[i];
                    else
                        delStr = onStr;
                    selfWordList[i] = pButton.gameObject.name;
                    m_TextMeshPro.text = m_TextMeshPro.text.Replace(delStr, addStr);
                    wordLinkList[i] = addStr;
                    pButton.GetComponentInChildren<Mask>().showMaskGraphic = true;
                }

                if (onStr != "")
                    onStr = "";
            }
        }
    }

    public override void onTextClicked(string pId, string pLink, Vector3 pVector3)
    {
        base.onTextClicked(pId, pLink, pVector3);
        Debug.Log(pId + ":" + pLink);
        // In the first phase, clicking a typed word removes its link and unmasks the button whose
        // index is the link id.
        if (!isOK)
        {
            // Rebuilds the exact tag that onButtonClicked appended; pLink has to include the
            // trailing space for the Replace to match.
            string delStr = "<link=\"" + pId + "\">" + pLink + "</link>";
            m_TextMeshPro.text = m_TextMeshPro.text.Replace(delStr, "");
            wordButtonList[int.Parse(pId)].GetComponentInChildren<Mask>().showMaskGraphic = false;
            if (m_TextMeshPro.text == "")
            {
                hintText.SetActive(true);
            }

            return;
        }

        // An "n_m" id is a filled blank: it is restored to its unfilled markup and button m is
        // unmasked.
        if (!pId.Contains("&"))
        {
            string[] numArray = pId.Split('_');
            int i = int.Parse(numArray[0]);
            int j = int.Parse(numArray[1]);
            string delStr = wordStrList[i];
            string addStr = wordStrList[i].Replace("&" + i,
                    i + "_" +
                    wordButtonList.IndexOf(wordButtonList[j]))
                .Replace("____",
                    "<u><#1A9EF8>" + wordButtonList[j].gameObject.name + "</color></u>");

            selfWordList[i] = "";
            wordLinkList[i] = delStr;
            m_TextMeshPro.text = m_TextMeshPro.text.Replace(addStr, delStr);
            wordButtonList[j].GetComponentInChildren<Mask>().showMaskGraphic = false;
            return;
        }

        // Only one blank is highlighted at a time, so a previously selected blank goes back to
        // plain markup first.
        if (onStr != "")
        {
            int i = int.Parse(GetLinkNum(onStr));
            m_TextMeshPro.text = m_TextMeshPro.text.Replace(onStr, wordStrList[i]);
        }

        // An "&n" id is an empty blank; it gets a translucent blue highlight and is remembered as
        // the target for the next word button click.
        int k = int.Parse(pId.Replace("&", ""));
        string delStr1 = wordStrList[k];
        string addStr1 = wordStrList[k].Replace("____", "<mark=#1A9EF8" + "aa" + ">____</mark>");
        wordLinkList[k] = addStr1;
        onStr = addStr1;
        m_TextMeshPro.text = m_TextMeshPro.text.Replace(delStr1, addStr1);
    }

    private string RemoveLink(string pStr)
    {
        while (pStr.Contains("</link>"))
        {
            int a = pStr.IndexOf("<");
            int b = pStr.IndexOf(">");
            pStr = pStr.Remove(a, b - a + 1);
        }

        return pStr.Trim();
    }

    private string DisStr(string str)
    {
        // Keeps ASCII letters, digits, apostrophes and hyphens, so "don't," becomes "don't".
        return System.Text.RegularExpressions.Regex.Replace(str, "[^a-zA-Z'0-9-]", "");
    }

    private string GetLinkNum(string pStr)
    {
        // Reads the digits of the first tag only, so "<link=\"&3\">…" gives "3".
        int a = pStr.IndexOf("<");
        int b = pStr.IndexOf(">");
        pStr = pStr.Substring(a, b - a + 1).Trim();
        return System.Text.RegularExpressions.Regex.Replace(pStr, "[^0-9]", "");
    }

    public string GetLink(string pStr)
    {
        // Strips link, mark, underline and colour tags and returns the visible text of a blank, as
        // onTextClicked expects for pLink.
        while (pStr.Contains("</link>") || pStr.Contains("</mark>") || pStr.Contains("</u>") ||
               pStr.Contains("</color>"))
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
        // Keeps digits, underscores and '&' from the first tag, giving either "&n" or "n_m";
        // onTextClicked tells the two apart by the '&'.
        int a = pStr.IndexOf("<");
        int b = pStr.IndexOf(">");
        pStr = pStr.Substring(a, b - a + 1).Trim();
        return System.Text.RegularExpressions.Regex.Replace(pStr, "[^0-9_&]", "");
    }
}
