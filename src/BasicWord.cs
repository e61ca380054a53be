/*
 * Runs a single word-speaking exercise. Start sets the top-bar title and starts the game.
 * LoadQuestion shows the current element's word on the card and passes it to the shared voice
 * module. The record button starts a recording whose time limit grows with the number of words.
 * When Callback runs after scoring, it stores the grade on the element, turns it into a per-word
 * time for Director.GameEvaluate and refreshes Data.wordSpeakingList. The next button submits the
 * grade once, then either opens the pause menu when Director.gameAllWordIdx is 15 or more, or
 * moves Director to the next element.
 */
using static AILayer.AiEngine;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BasicWord : GameModule
{

    public WordCard wordCard;

    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
        gameTopBar.SetTitle("单词口语");

        StartGame();
    }

    // Update is called once per frame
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
        Director.NextElement();
    }
    /// <summary>
    /// Holds the space-separated pieces of element.index, filled by LoadQuestion. Its length sets
    /// the record limit and divides the evaluated time, so LoadQuestion must run before recording
    /// or Callback.
    /// </summary>
    string[] vs;
    public override void LoadQuestion()
    {
        base.LoadQuestion();
        wordCard.LoadWord(element.index);
        CoreEngine.Get.voiceModule.LoadWord(element.index);
        vs = element.index.Split(' ');
        // The next button stays hidden until Callback shows it after a scored attempt.
        nextButton.gameObject.SetActive(false);
    }
    public override void onOkButtonClicked()
    {
        base.onOkButtonClicked();
    }
    public void onRecordButtonClicked()
    {
        // With a two-word entry and spendTime 3, the limit becomes 2 * 3 = 6.
        gameMaxTime = vs.Length * Director.gameScoreDataStruct.spendTime;
        CoreEngine.Get.voiceModule.onRecordButtonClicked(AILayer.AiEngine.RecordType.WORD,element.index, gameMaxTime);
    }
    

    public override void onNextButtonClicked()
    {
        // IsCalculating is set before evaluating, so a second click while it is still true submits
        // nothing.
        if (!CoreEngine.Get.voiceModule.IsCalculating)
        {
            CoreEngine.Get.voiceModule.IsCalculating = true;
            Director.SpeakEvaluate(Chivox.WordGrade);
            if (Director.gameAllWordIdx >= 15)
            {
                gameTopBar.wordPauseMenu.SetActive(true);
            }
            else
            {
                Director.NextElement();
            }
        }
    }
    public void JudgeAnswer(string answer)
    {
        onWrongAnswer();
    }

    public override void FlagDone()
    {
        base.FlagDone();
        EndGame();
    }

    public override void Callback()
    {
        base.Callback();
        nextButton.gameObject.SetActive(true);
        element.speakingScore = Chivox.WordGrade;
        element.attemptSpeaking++;
        nextButton.gameObject.SetActive(true);
        if (CoreEngine.Get.voiceModule.replayButton)
        {
            CoreEngine.Get.voiceModule.onReplayButtonClicked();
        }
        float gameTime;
        // A high grade is timed at 90% of the measured recording time per word, and any other
        // grade at 110% of the maximum time per word. For example, GetTime returning 2 for one
        // word at a high grade gives 1.8.
        if (Chivox.WordGrade >= Constants.AllScoreHigh)
        {
            gameTime = RecordTools.GetTime() * 0.9f/vs.Length;
        }
        else
        {
            gameTime = Director.gameScoreDataStruct.gameMaxTime * 1.1f / vs.Length;
        }
        Debug.Log("[更新时间]" + gameTime+"  "+ Chivox.WordGrade);
        Director.GameEvaluate(gameTime,Chivox.WordGrade);
        WordBankData.WordBankObj wb = Data.FindSpeakingWord(Chivox.SentText);
        // Any entry already found for this text is removed before the student's entry is added, so
        // saying a word again does not leave its old entry in the list.
        if (wb != null)//此处如果查不到就说明之前测试里没有说过这个单词
        {
            Data.wordSpeakingList.Remove(wb);
        }
        Data.wordSpeakingList.Add(Data.FindStudentWord(Chivox.SentText));
        Debug.Log("wordSpeakingListcount:" + Data.wordSpeakingList.Count);
        // The word is added to wordNumDic with a count of 0 only the first time it is seen; an
        // existing count is left as it is.
        if (!Director.wordNumDic.ContainsKey(element.index))
        {
            Director.wordNumDic.Add(element.index, 0);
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
