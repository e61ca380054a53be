/*
 * Runs a word-speaking exercise in two views. It first shows the current word among up to four
 * shuffled choice items. After InitBasic it switches to the single word and its buttons.
 * LoadQuestion builds the choice list, makes sure the target word is in it, and rebuilds the item
 * objects from the wordItem template on every call. Callback, run after scoring, shows the grade
 * badge, keeps the recorded clip on upWordItem, reports a per-word time to Director and updates
 * Data.wordSpeakingList. FlagDone then either advances through EndGame or shows the next button.
 * EndGame opens the pause menu when Director.gameAllWordIdx is 15 or more, and otherwise moves to
 * the next element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BasicWord3 : GameModule
{

    public TextMeshProUGUI wordText;
    public TextMeshProUGUI chineseText;
    public Image scoreImage;
    /// <summary>
    /// Top item that always shows the target word; its button pane is hidden in LoadQuestion and
    /// shown in InitBasic.
    /// </summary>
    public BasicWordItem upWordItem;
    /// <summary>
    /// Template cloned once per choice; each clone is activated explicitly after cloning.
    /// </summary>
    public BasicWordItem wordItem;
    /// <summary>
    /// Holds the clones currently shown; they are destroyed and rebuilt on every LoadQuestion.
    /// </summary>
    List<BasicWordItem> wordItemList;
   
    /// <summary>
    /// Position of the target word in rList before Tools.RandomSortList reorders it.
    /// </summary>
    private int rightindex;
    string[] vs;
    // Start is called before the first frame update
    public override void Start()
    {

        base.Start();
        gameTopBar.SetTitle("单词口语");

        // Hides the next button until a result arrives.
        ShowWrongGroup(false);

        StartGame();
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

    }

    public override void onTimeEnd()
    {
        base.onTimeEnd();
    }
    public override void StartGame()
    {
        base.StartGame();
        LoadQuestion();
      
    }
    public override void EndGame()
    {
        if (Director.gameAllWordIdx >= 15)
        {
            gameTopBar.wordPauseMenu.SetActive(true);
        }
        else
        {
            Director.NextElement();
        }
    }
    public override void LoadQuestion()
    {
        base.LoadQuestion();
        int wordCount;
        List<string> rList;
        // Only logs the run's word list, for debugging.
        foreach (var item in Data.runData.wordList)
        {
            Debug.Log(item);
        }
        word = element.index;
        wordText.text = word;
        wordText.transform.parent.gameObject.SetActive(false);
        scoreImage.gameObject.SetActive(false);
        vs = element.index.Split(' ');
        wordCount =Data.runData.wordList.Count;
        // At most four choices are offered; a run list of 3 words gives 3 choices.
        if (wordCount > 4)
        {
            wordCount = 4;
        }
        rList = GetRandomWords(wordCount,word);
        // Take trims the list in case GetRandomWords returns more than wordCount items.
        rList = rList.Take(wordCount).ToList();
        // If the random pick does not include the target word, the word overwrites a random slot.
        // The int overload of Random.Range excludes wordCount, so the index stays below the choice
        // count.
        if (rList.Contains(word))
        {
            rightindex = rList.IndexOf(word);
        }
        else
        {
            rightindex = UnityEngine.Random.Range(0, wordCount);
            rList[rightindex] = word;
        }
        if (wordItemList == null)
        {
            wordItemList = new List<BasicWordItem>();
        }
        // Old clones are destroyed before the list is cleared, so items from earlier questions do
        // not pile up under the template's parent.
        for (int i = 0; i < wordItemList.Count; i++)
        {
            Destroy(wordItemList[i].gameObject);
        }
        wordItemList.Clear();

        rList = Tools.RandomSortList(rList);
        foreach (var item in rList)
        {
            // Clones go under the template's own parent, so they appear in the same container as
            // the template.
            BasicWordItem itemobj = Instantiate(wordItem,wordItem.transform.parent);
            itemobj.Init(item);
            itemobj.gameObject.SetActive(true);
            wordItemList.Add(itemobj);
          
        }
        upWordItem.buttonPane.SetActive(false);
        upWordItem.Init(word);
    }

    /// <summary>
    /// Switches from the choice view to the single-word view. It hides the choices' container,
    /// shows the word text's container and turns on upWordItem's button pane, which LoadQuestion
    /// hid.
    /// </summary>
    public void InitBasic()
    {
        wordItem.transform.parent.gameObject.SetActive(false);
        wordText.transform.parent.gameObject.SetActive(true);
        upWordItem.buttonPane.SetActive(true);
    }
    public override void onOkButtonClicked()
    {
        base.onOkButtonClicked();
        // Submits only while no score is being calculated, then advances through the base
        // next-button handling.
        if (!CoreEngine.Get.voiceModule.IsCalculating)
        {
            Director.SpeakEvaluate(Chivox.WordGrade);
            onNextButtonClicked();
        }
    }
   
    public override void Callback()
    {
        base.Callback();
        ShowWrongGroup(true);
        CoreEngine.Get.voiceModule.replayButton.gameObject.SetActive(true);
        // Badge text and colour both come from Tools for the current WordGrade.
        scoreImage.GetComponentInChildren<TextMeshProUGUI>(true).text = Tools.GetScoreLevel(Chivox.WordGrade, true);
        scoreImage.color = Tools.GetScoreColor(Chivox.WordGrade);
        scoreImage.gameObject.SetActive(true);
        // Keeps the latest recorded clip on the top item.
        upWordItem.audioClip = SingsoundEngine.Get.GetAudioClip();
        element.speakingScore = Chivox.WordGrade;
        element.attemptSpeaking++;
        float gameTime;
        // Uses the same timing rule as the single-card exercise. For example, a low grade on a
        // two-word entry with gameMaxTime 8 gives 8 * 1.1 / 2 = 4.4.
        if (Chivox.WordGrade >= Constants.AllScoreHigh)
        {
            gameTime = RecordTools.GetTime() * 0.9f / vs.Length;
        }
        else
        {
            gameTime = Director.gameScoreDataStruct.gameMaxTime * 1.1f / vs.Length;
        }
        Debug.Log("[更新时间]" + gameTime + "  " + Chivox.WordGrade);
        Director.GameEvaluate(gameTime, Chivox.WordGrade);
        WordBankData.WordBankObj wb = Data.FindSpeakingWord(Chivox.SentText);
        // Replaces any existing entry for the spoken text with the student's entry.
        if (wb != null)//此处如果查不到就说明之前测试里没有说过这个单词
        {
            Data.wordSpeakingList.Remove(wb);
        }
        Data.wordSpeakingList.Add(Data.FindStudentWord(Chivox.SentText));
        Debug.Log("wordSpeakingListcount:" + Data.wordSpeakingList.Count);
        // Registers the word with a count of 0 only if it is not already in wordNumDic.
        if (!Director.wordNumDic.ContainsKey(element.index))
        {
            Director.wordNumDic.Add(element.index, 0);
        }
    }

    public override void onNextButtonClicked()
    {
        base.onNextButtonClicked();
    }

    public override void FlagDone()
    {
        base.FlagDone();
        // A correct answer advances through EndGame; otherwise only the next button is shown.
        if (answerIsCorrect)
        {
            EndGame();
        }
        else
        {
            ShowWrongGroup(true);
        }
    }

    /// <summary>
    /// Only toggles the next button.
    /// </summary>
    private void ShowWrongGroup(bool show)
    {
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
}
