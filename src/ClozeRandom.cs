/*
 * Runs a word-order exercise over a dialogue, one line at a time. LoadQuestion lists every line
 * with its speaker. Init then splits the current line into words and builds, from the dictionary
 * GetRandomList returns, one empty numbered slot per word on the left and one draggable word tile
 * on the right. The player drags tiles into slots and confirms with OK or Enter. onOkButtonClicked
 * grades the slots, records 100 or 0 as that line's reading score and reveals the full line.
 * onNextButtonClicked destroys the rows, advances runNum and rebuilds; after the last line it
 * hands control to the base module, and EndGame averages the scores.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClozeRandom : GameModule
{
    public Text paragraphText;
    public Transform contentLeftPanel;
    public Transform contentRightPanel;
    public Transform sentencePrefab;
    public Transform itemPrefab;
    public Transform itemPrefab1;
    public Button playButton;
    /// <summary>
    /// Slot controllers of the left panel in creation order; cleared and refilled for every line.
    /// </summary>
    public List<SentenceCtrl> sentenceCtrls;
    /// <summary>
    /// Every slot row and tile row created for the current line, kept so they can be destroyed
    /// before the next line is built.
    /// </summary>
    public List<GameObject> gameObjects;
    /// <summary>
    /// Index into dialogue.lines of the line being played; Start sets it to 0 before StartGame
    /// runs.
    /// </summary>
    int runNum;
    public List<string> wordList; 
    public GameObject playImage;
    public SentenceItem sentenceItem ;
    public List<SentenceItem> sentenceItemList;
    public GameObject hintObj;
    public RectTransform[] rectTransforms;
    public List<AudioClip> audioClips = new List<AudioClip>();
    /// <summary>
    /// Set once the current line has been checked, so later checks no longer change its score.
    /// </summary>
    public bool isok;
    /// <summary>
    /// While true, Update ignores all keyboard input.
    /// </summary>
    public bool isPlay;
    public Sprite yesSprite, noSprite; 
    public Scrollbar scrollbar;
    public GameObject okButton;
    /// <summary>
    /// Dictionary from GetRandomList for the current line: keys become tile ids, values become tile
    /// text.
    /// </summary>
    Dictionary<int, string> lineDic;
    public override void Start()
    {
        base.Start();
        gameTopBar.SetTitle("");
        runNum = 0;
        StartGame();
        isok = false;
        isPlay = false;
    }

    public override void Update()
    {
        base.Update();

        if (!isPlay)
        {
            // Enter submits while the next button is hidden, and advances once it is shown and seq
            // has stopped playing.
            if (!nextButton.active)
            {
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                {
                    onOkButtonClicked();
                }
            }
            else
            {
                if (!seq.IsPlaying())
                {
                    if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                    {
                        onNextButtonClicked();
                    }
                }
            }
            // Left Control or Left Alt starts the play overlay, the same as the play button.
            if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.LeftAlt))
            {
                isPlay = true;
                playImage.SetActive(true);
            }
        } 
    }
    
    public override void StartGame()
    {
        gameObjects = new List<GameObject>();
        sentenceCtrls = new List<SentenceCtrl>();
        paragraphText.text = "";
        playButton.onClick.AddListener(() =>
        {
            isPlay = true;
            playImage.SetActive(true);
        });
        
        base.StartGame();
        LoadQuestion();
    }

    public override void EndGame()
    {
        // Only non-negative reading scores are summed, but the sum is divided by the full count,
        // so negative entries act as zero: scores 100, 0 and -1 give 100 / 3 = 33.
        float line = 0;
        for (int i = 0; i < element.listReadingScore.Count; i++)
        {
            if (element.listReadingScore[i] >= 0)
            {
                line += element.listReadingScore[i];
                // Per-line total is the average of listening, reading and speaking, cast to int,
                // and is written only where the reading score is non-negative.
                element.listTotalScore[i] = (int)((element.listListeningScore[i] + element.listReadingScore[i] + element.listSpeakingScore[i]) / 3);
            }
        }
        element.readingScore = (int)(line / element.listReadingScore.Count);
        element.attemptReading += 1;
        Director.NextElement();
    }

    public override void LoadQuestion()
    {
        base.LoadQuestion();
        dialogue = Data.runData.dialogueDict[element.index];

        sentenceItemList = new List<SentenceItem>();
        for (int i = 0; i < dialogue.lines.Count; i++)
        {
           // Each clone of the template row shows the line number and only the speaker label until
           // that line is answered.
           SentenceItem sentenceItemNew= Instantiate(sentenceItem, sentenceItem.transform.parent);
            sentenceItemNew.numText.text = (i + 1).ToString();
            sentenceItemNew.sentenceText.text = dialogue.speakers[dialogue.lines[i].s] + " : ";
            // numImage marks the current line; Init turns it on for runNum.
            sentenceItemNew.numImage.SetActive(false);
            sentenceItemNew.gameObject.SetActive(true);
            sentenceItemList.Add(sentenceItemNew);
        }
        Init();
    }

    void Init()
    {
        if (wordList == null)
        {
            wordList = new List<string>();
        }
        // The list is reused between lines, so it is emptied first.
        wordList.Clear();
        // Trims the line, strips literal \p markers, tabs and newlines, then removes double
        // quotes, commas, periods, question and exclamation marks; splitting on single spaces
        // gives the words, e.g. "Hi, Tom!" becomes Hi and Tom. Two spaces in a row yield an empty
        // word.
        string lineStr = System.Text.RegularExpressions.Regex.Replace(dialogue.lines[runNum].line.Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", ""),"[\",.?!]","");
        foreach (var item in lineStr.Split(' '))
        {
            wordList.Add(item);
        }
        foreach (var item in rectTransforms)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(item);
        }
        int i = 0;
        // The enumeration order of lineDic sets both the slot numbering and the order in which
        // tiles appear on the right.
        lineDic = GetRandomList(wordList);
        foreach (var item in lineDic)
        {
            // Slot row: its Box carries a SentenceCtrl whose sentenceid is the slot position i,
            // and the prefab's own item child is destroyed so the slot starts empty.
            Transform trbox = Instantiate(itemPrefab, contentLeftPanel);
            trbox.Find("Box").GetComponent<SentenceCtrl>().sentenceid = i;
            trbox.Find("NumText").GetComponent<Text>().text = (i + 1).ToString();
            Destroy(trbox.Find("Box").Find("item").gameObject);
            sentenceCtrls.Add(trbox.Find("Box").GetComponent<SentenceCtrl>());
            // Tile row: SetSentence gives the tile the word as text and the dictionary key as id,
            // with i as sid, so the tile counts as correct at start when the key equals i.
            Transform tr = Instantiate(itemPrefab1, contentRightPanel);
            tr.Find("Box").GetComponent<SentenceCtrl>().SetSentence("", "", i, item.Value, item.Key);
            tr.GetComponentInChildren<DragUI>().id = item.Key;
            gameObjects.Add(trbox.gameObject);
            gameObjects.Add(tr.gameObject);
            i++;
        }
        // Marks the current line in the line list.
        sentenceItemList[runNum].numImage.SetActive(true);
        // Rebuilding again after the rows are added sizes the panels to the new content at once
        // instead of on a later frame.
        for (int j = 0; j < rectTransforms.Length; j++)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransforms[j]);
        }
        isok = false;
        playImage.SetActive(true);
        clearBlocker.SetActive(false);
        scrollbar.value = (float)runNum / (float)dialogue.lines.Count;
        okButton.SetActive(true);
        // Scroll position falls from 1 at the first line toward 0, e.g. runNum 2 of 5 lines gives
        // 1 - 2/5 = 0.6.
        scrollbar.value = 1f - (float)(runNum) / (float)dialogue.lines.Count;
    }

    /// <summary>
    /// Rebuilds the layout of every panel; onNextButtonClicked calls it one second after a new line
    /// is built.
    /// </summary>
    public void Refresh()
    {
        for (int j = 0; j < rectTransforms.Length; j++)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransforms[j]);
        }
    }

    public override void onOkButtonClicked()
    {
        base.onOkButtonClicked();

        bool isCorrect = true;
        // With no slots, isCorrect stays true and the line counts as correct.
        if (sentenceCtrls.Count != 0)
        {
            int i = 0;
            foreach (SentenceCtrl sentencectrl in sentenceCtrls)
            {
                Debug.Log(sentencectrl.sentenceid);
                // The tile dropped into a slot is found as a child DragUI of that slot; a slot
                // without a tile is marked wrong on the slot's own image.
                DragUI dragUI = sentencectrl.transform.gameObject.GetComponentInChildren<DragUI>();
                if (dragUI != null)
                {
                    // A tile fits if its id equals the slot index, or if the words stored under
                    // both keys are equal, so repeated words are interchangeable. When the ids
                    // match, the dictionary is not read.
                    if (sentencectrl.sentenceid != dragUI.id && lineDic[sentencectrl.sentenceid] != lineDic[dragUI.id])
                    {
                        isCorrect = false;
                        dragUI.thisParent.GetComponent<Image>().sprite = noSprite;
                    }
                    else
                    {
                        dragUI.thisParent.GetComponent<Image>().sprite = yesSprite;
                    }
                }
                else
                {
                    sentencectrl.transform.GetComponent<Image>().sprite = noSprite;
                    isCorrect = false;
                }
                i++;
            }
        }

        if (isCorrect)
        {
            // Only the first check of a line scores: it reveals the full line, stores 100 and runs
            // the base correct-answer handling.
            if (!isok)
            {
                sentenceItemList[runNum].SetItemText(dialogue.speakers[dialogue.lines[runNum].s] + " : " + dialogue.lines[runNum].line.Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", ""));
                element.listReadingScore[runNum] = 100;
                onCorrectAnswer();
            }
            else
            {
                // A later correct check only shows the blocker and next button and hides OK.
                ShowWrongGroup(true);
            }
        }
        else
        {
            // The first wrong check shows the hint, reveals the line and stores 0; later wrong
            // checks only play the wrong sound.
            if (!isok)
            {      
                hintObj.SetActive(true);
                sentenceItemList[runNum].SetItemText(dialogue.speakers[dialogue.lines[runNum].s] + " : " + dialogue.lines[runNum].line.Trim().Replace("\\p", "").Replace("\t", "").Replace("\n", ""));
                element.listReadingScore[runNum] = 0;
                onWrongAnswer();
            }
            else
            {
                base.soundPlayer.PlaySystemSound(base.seWrong);
            }
        }
        // Set after every branch, so the score above is written once per line; onNextButtonClicked
        // and Init clear it again.
        isok = true;
    }

    public override void onNextButtonClicked()
    {
        // runNum advances first; once it reaches the line count, the base class takes over and no
        // further line is built.
        runNum++;
        if (runNum < dialogue.lines.Count)
        {
            // Old rows are destroyed and both lists cleared before Init, which only appends to
            // them.
            for (int i = 0; i < gameObjects.Count; i++)
            {
                Destroy(gameObjects[i]);
            }
            gameObjects.Clear();
            sentenceCtrls.Clear();
            Init();
            nextButton.SetActive(false);
            isok = false;
            hintObj.SetActive(false);
            // Layout is rebuilt again one second later, by which time the rows destroyed above,
            // which Unity removes only at the end of the frame, are gone.
            Invoke("Refresh", 1f);
        }
        else
        {
            base.onNextButtonClicked();
        }

    }

    /// <summary>
    /// true shows the blocker and next button and hides OK; false does the reverse.
    /// onOkButtonClicked passes true on a repeated correct check.
    /// </summary>
    void ShowWrongGroup(bool show)
    {
        clearBlocker.SetActive(show);
        nextButton.SetActive(show);
        okButton.SetActive(!show);
    }

    /// <summary>
    /// After the base call, a correct answer advances to the next line automatically; otherwise
    /// only the blocker is hidden.
    /// </summary>
    public override void FlagDone()
    {
        base.FlagDone();
        if (answerIsCorrect == true)
        {
            onNextButtonClicked();
        }
        else
        {
            clearBlocker.SetActive(false);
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
}
