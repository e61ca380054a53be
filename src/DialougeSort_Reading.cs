/*
 * Runs a reading exercise in which a dialogue is cut into groups of up to four consecutive lines
 * and the player rebuilds each group's order. For the current group it lays out empty speaker
 * slots in dialogue order and the same lines, shuffled, as tappable options; tapping an option
 * fills the first empty slot, and tapping a filled slot empties it. The OK button or the timer
 * grades the group, writing 100 or 0 into the reading score of each of its lines, and FlagDone
 * then builds the next group or leaves. EndGame folds the per-line scores into the element's
 * totals.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class DialougeSort_Reading : GameModule
{
    public SentenceItem_Sort sentenceItem;
    public SentenceItem_Sort pObj;
    /// <summary>
    /// Position of the current group, 0-based; Init copies it into Director.paragraphIdx and Start
    /// reads it back from there.
    /// </summary>
    private int runNum;
    /// <summary>
    /// Maps each group's first line index to its line count.
    /// </summary>
    public Dictionary<int, int> runDic;

    public List<SentenceItem_Sort> sentenceItemList;
    private List<SentenceItem_Sort> rightsentenceItemList;

    //写这个为了算结束时间
    private int runKey;
    private  int wordLength;
    public override void Start()
    {
        base.Start();

        gameTopBar.SetTitle("对话阅读");

        runNum = Director.paragraphIdx;
        gameTopBar.progressSlider.value = 1;
        gameTopBar.progressSlider.gameObject.SetActive(true);
        StartGame();
        gameTopBar.teText.gameObject.SetActive(true);


    }
    public override void Update()
    {
        base.Update();
    }
    public override void StartGame()
    {
        base.StartGame();
        LoadQuestion();
    }
    public override void EndGame()
    {
        float reading = 0;
        // Only lines with a reading score of 0 or more add to the sum and get their total
        // refreshed as the truncated mean of listening, reading and speaking, but the divisor is
        // the full list length, e.g. [100, 0, -1] gives 100 / 3 = 33.
        for (int i = 0; i < element.listReadingScore.Count; i++)
        {
            if (element.listReadingScore[i] >= 0)
            {
                reading += element.listReadingScore[i];
                element.listTotalScore[i] = (int)((element.listListeningScore[i] + element.listReadingScore[i] + element.listSpeakingScore[i]) / 3f);
            }
        }
        element.readingScore = (int)(reading / element.listReadingScore.Count);
        Tools.SetTotalScore(element);
        element.attemptReading++;
        Director.NextElement();
    }
    public override void LoadQuestion()
    {
        base.LoadQuestion();
        dialogue = Data.runData.dialogueDict[element.index];
        runDic = new Dictionary<int, int>();
        int cjzyProgressNum = dialogue.lines.Count;
        // Five or more lines are split so that no group has a single line: 8 gives {0:4, 4:4}; a
        // remainder of 1 turns the last two groups into 3 and 2, e.g. 9 gives {0:4, 4:3, 7:2};
        // remainders of 2 or 3 end with a short group, e.g. 10 gives {0:4, 4:4, 8:2}.
        if (cjzyProgressNum > 4)
        {
            if (cjzyProgressNum % 4 == 0)
            {
                for (int i = 0; i < (cjzyProgressNum / 4); i++)
                {
                    runDic.Add(i * 4, 4);
                }
            }
            else if (cjzyProgressNum % 4 == 1)
            {
                for (int i = 0; i <= (cjzyProgressNum / 4); i++)
                {
                    if (i == (cjzyProgressNum / 4) - 1)
                    {
                        runDic.Add(i * 4, 3);
                    }
                    else if (i == (cjzyProgressNum / 4))
                    {
                        // Starts one line earlier, right after the 3-line group added just before
                        // it.
                        runDic.Add(i * 4 - 1, 2);
                    }
                    else
                    {
                        runDic.Add(i * 4, 4);
                    }

                }
            }
            else
            {
                for (int i = 0; i <= (cjzyProgressNum / 4); i++)
                {
                    if (i == (cjzyProgressNum / 4))
                    {
                        // runDic.Keys.Count is the number of full groups already added, so this is
                        // the leftover line count.
                        runDic.Add(i * 4, cjzyProgressNum - runDic.Keys.Count * 4);
                    }
                    else
                    {
                        runDic.Add(i * 4, 4);
                    }

                }
            }
        }
        else
        {
            runDic.Add(0, cjzyProgressNum);
        }
        Debug.Log("[ ]" + cjzyProgressNum);
        foreach (var item in runDic.Keys)
        {
            Debug.Log(item + " " + runDic[item]);
        }
        Init();
    }
    private void Init()
    {
        clearBlocker.SetActive(false);
        Director.paragraphIdx = runNum;
        int cjzyNum = 0;
        // Takes the runNum-th key, as the dictionary enumerates them, as the current group's first
        // line.
        foreach (var item in runDic.Keys)
        {
            if (cjzyNum == runNum)
            {
                runKey = item;
                break;
            }
            cjzyNum++;
        }
        if (sentenceItemList == null)
        {
            sentenceItemList = new List<SentenceItem_Sort>();
        }
        // Items from the previous group are destroyed before the new group is built, so each list
        // holds only the current group.
        for (int i = 0; i < sentenceItemList.Count; i++)
        {
            Destroy(sentenceItemList[i].gameObject);
        }
        sentenceItemList.Clear();
        if (rightsentenceItemList == null)
        {
            rightsentenceItemList = new List<SentenceItem_Sort>();
        }
        for (int i = 0; i < rightsentenceItemList.Count; i++)
        {
            Destroy(rightsentenceItemList[i].gameObject);
        }
        rightsentenceItemList.Clear();
        
        List<string> lineContentList = new List<string>();
        wordLength = 0;
        for (int i = 0; i < runDic[runKey]; i++)
        {
            SentenceItem_Sort sentenceItemobj = Instantiate(sentenceItem, sentenceItem.transform.parent);
            int key = runKey + i;
            // Each slot remembers its true line in sentence, which grading compares against later.
            sentenceItemobj.Init(dialogue.speakers[dialogue.lines[key].s], dialogue.lines[key].line, this);
            // Counts space-separated words after trimming, e.g. "How are you?" adds 3; the total
            // sets the time limit below.
            wordLength += (dialogue.lines[key].line.Trim().Split(' ')).Length;
            sentenceItemList.Add(sentenceItemobj);
            lineContentList.Add(dialogue.lines[key].line);
            sentenceItemList[i].gameObject.SetActive(true);
        }
        lineContentList = Tools.RandomSortList(lineContentList);
        for (int i = 0; i < lineContentList.Count; i++)
        {
            SentenceItem_Sort sentenceItemobj = Instantiate(pObj, pObj.transform.parent);
            sentenceItemobj.Init("", lineContentList[i], this);
            // isClick set on an option means it can still be picked.
            sentenceItemobj.isClick = true;
            sentenceItemobj.gameObject.SetActive(true);
            rightsentenceItemList.Add(sentenceItemobj);
            StartCoroutine(Tools.UpdateLayout(pObj.transform.parent.GetComponent<RectTransform>()));
        }
        StartCoroutine(Tools.UpdateLayout(sentenceItem.transform.parent.GetComponent<RectTransform>()));
        gameTopBar.teText.text = (runNum + 1).ToString() + "/" + runDic.Count;
        //结束时间
        gameTime = gameMaxTime = Director.gameScoreDataStruct.spendTime * wordLength;
        Debug.Log(wordLength + "  " + Director.gameScoreDataStruct.spendTime);
    }
    public override void onTimeEnd()
    {
        base.onTimeEnd();
        onOkButtonClicked();
    }
    public override void onOkButtonClicked()
    {
        base.onOkButtonClicked();
        bool isCorrect = true;
        foreach (var item in sentenceItemList)
        {
            // A slot is correct when its displayed text equals the line it was built for; an empty
            // slot shows " " and so fails.
            if (item.sentence != item.sentenceText.text)
            {
                isCorrect = false;
                break;
            }
        }
        float ScoreTime = 0;
        float ScoreData = 0;

        if (isCorrect)
        {
            for (int i = 0; i < runDic[runKey]; i++)
            {
                element.listReadingScore[runKey + i] = 100;
            }
            Data.mastery.gold += 5;
            UpdateGold();
            onCorrectAnswer();
            // A correct group reports the time per word scaled by 0.9 together with a score of
            // 100.
            ScoreTime = (gameOKTime / wordLength) * 0.9f;
            ScoreData = 100;
        }
        else
        {
            for (int i = 0; i < runDic[runKey]; i++)
            {
                element.listReadingScore[runKey + i] = 0;
            }
            onWrongAnswer();
            // A wrong group reports the director's max time scaled by 1.1 together with a score of
            // 0.
            ScoreTime = Director.gameScoreDataStruct.gameMaxTime * 1.1f;
            ScoreData = 0;
        }
        Debug.Log("[更新时间]" + ScoreTime + "  " + ScoreData);
        Director.GameEvaluate(ScoreTime, ScoreData);
        
    }
    public override void onNextButtonClicked()
    {
        answerIsCorrect = false;
        base.onNextButtonClicked();
    }

    public void onLeftButtonClick(SentenceItem_Sort pSentenceItem)
    {
        // idx was set when this slot was filled and points at the option that supplied its text;
        // that option gets its original colour back and can be picked again.
        SentenceItem_Sort temp = rightsentenceItemList[pSentenceItem.idx];
        temp.sentenceText.color = temp.color;
        temp.isClick = true;
    }
    public void onRightButtonClick(SentenceItem_Sort tObj)
    {
        // A greyed option has isClick false and is ignored.
        if (!tObj.isClick)
        {
            return;
        }
        // Slots and options are equal in number and each fill uses one of each, so an available
        // option means an empty slot exists; GetItem returns the first slot in dialogue order
        // whose isClick is false.
        SentenceItem_Sort rightItem = GetItem();
        rightItem.sentenceText.text = tObj.sentence;
        rightItem.isClick = true;
        rightItem.idx = rightsentenceItemList.IndexOf(tObj);
        tObj.sentenceText.color = new Color(0.6f, 0.6f, 0.6f);
        tObj.isClick = false;

        StartCoroutine(Tools.UpdateLayout(rightItem.transform.parent.GetComponent<RectTransform>()));
    }

    private SentenceItem_Sort GetItem()
    {
        SentenceItem_Sort temp = null;
        foreach (var item in sentenceItemList)
        {

            if (!item.isClick)
            {
                temp = item;
                break;
            }
        }
        return temp;
    }

    private void ShowWrongGroup(bool show)
    {
        clearBlocker.SetActive(show);
        nextButton.SetActive(show);
    }
    public override void FlagDone()
    {
        base.FlagDone();
        // Advances to the next group and rebuilds it, or finishes the element once every group is
        // done.
        runNum++;
        if (runNum < runDic.Count)
        {
            Init();
            return;
        }
        onNextButtonClicked();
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
