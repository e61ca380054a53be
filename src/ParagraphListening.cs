/*
 * Game module for paragraph listening: the player hears a group of sentences and puts the shuffled
 * sentences back in order. StartGame loads the paragraph, hands it to the operation controller
 * with InitTime as the after-audio callback, and keeps a blocker up until that callback runs.
 * InitTime sizes the countdown from the paragraph's word count. Scores arrive in OnSubmit once
 * every group is done; OnSubmit writes per-sentence listening scores, evaluates, reports a time
 * figure and advances. DoComeIn and DoGoOut slide the panels in and out.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ParagraphListening : GameModule
{
    public ParagraphListening_OperationCtrl operationCtrl;

    public Transform leftPanelTf;
    public Transform leftOutPos;
    public Transform leftInPos;

    public Transform _out;
    public Transform _in;

    public GameObject outButtonObj;
    public GameObject inButtonObj;

    private int wordNum;

    public override void Start()
    {
        base.Start();
        gameTopBar.titleText.text = "文章听力";
        gameTopBar.progressSlider.gameObject.SetActive(false);
        StartGame();
    }

    public override void Update()
    {
        base.Update();
    }

    public override void StartGame()
    {
        base.StartGame();

        LoadQuestion();

        // The blocker stays on while the audio plays and is cleared only in InitTime.
        clearBlocker.SetActive(true);

        paragraph = Data.FindParagraphData(element.index);
        // The controller invokes InitTime after each group's audio finishes, so the timer is
        // refilled for every group.
        operationCtrl.Init(paragraph, InitTime);
        operationCtrl.SetSubmitButtonEvent(OnSubmit);

        // Starts the first group; later groups follow from each submission inside the controller.
        operationCtrl.NextGroup();
    }

    private void InitTime()
    {

        gameTopBar.progressSlider.value = 1;
        gameTopBar.progressSlider.gameObject.SetActive(true);

        wordNum = 0;
        foreach (string str in paragraph.sentences)
        {
            string[] strs = str.Split(' ');
            wordNum += strs.Length;
        }

        gameTime = gameMaxTime = wordNum * Director.gameScoreDataStruct.spendTime;
        clearBlocker.SetActive(false);
    }

    public override void onTimeEnd()
    {
        base.onTimeEnd();

        // On timeout the current group is submitted as it stands, through the same path as the
        // submit button.
        operationCtrl.OnSubmitButtonClicked();
    }

    private void OnSubmit(Dictionary<int, bool> resultDic)
    {
        gameTime = 0;

        int rightNum = 0;
        foreach(KeyValuePair<int, bool> pair in resultDic)
        {
            // Keys are sentence indices in the paragraph, so each sentence scores 100 when placed
            // correctly and 0 otherwise.
            element.listListeningScore[pair.Key] = pair.Value ? 100 : 0;
            rightNum += pair.Value ? 1 : 0;
        }

        Director.Evaluate(false, true);

        float maxTime;
        // At or above AllScoreHigh the figure is per word: for example, gameOKTime 40 and 20 words
        // give 40 * 0.9 / 20 = 1.8. Below that threshold it is the stored gameMaxTime * 1.1.
        if (element.listeningScore >= Constants.AllScoreHigh)
        { 
            maxTime = gameOKTime * 0.9f/ (wordNum);
        }
        else
        {
            maxTime = Director.gameScoreDataStruct.gameMaxTime * 1.1f;
        }

        Debug.Log("[更新时间]" + maxTime + "  " + element.listeningScore);
        Director.GameEvaluate(maxTime, element.listeningScore);

        // Sets the paragraph position to the sentence count, one past the last index, before
        // moving on.
        Director.paragraphIdx = paragraph.sentences.Count;
        Director.NextElement();
    }

    public override void LoadQuestion()
    {
        base.LoadQuestion();
    }

    public void DoComeIn()
    {
        // The left panel, the operation panel and the progress slider tween at the same time over
        // one second. Only the operation panel's sequence carries the callback, so the buttons
        // swap when that tween ends. The slider moves in world space, while the panels move in
        // local space.
        DOTween.Sequence().Append(leftPanelTf.GetComponent<RectTransform>().DOLocalMoveX(leftInPos.GetComponent<RectTransform>().localPosition.x, 1));
        Sequence sequence = DOTween.Sequence();
        sequence.Append(operationCtrl.GetComponent<RectTransform>().DOLocalMoveX(_in.GetComponent<RectTransform>().localPosition.x, 1));
        if (gameTopBar != null && gameTopBar.progressSlider != null)
        {
            DOTween.Sequence().Append(gameTopBar.progressSlider.GetComponent<RectTransform>().DOMoveX( _in.GetComponent<RectTransform>().position.x, 1));
        }
        sequence.AppendCallback(delegate {
            outButtonObj.SetActive(false);
            inButtonObj.SetActive(true);
        });
    }


    public void DoGoOut()
    {
        // Mirrors DoComeIn, but the panels take 1.5 seconds while the slider still takes one
        // second.
        DOTween.Sequence().Append(leftPanelTf.GetComponent<RectTransform>().DOLocalMoveX(leftOutPos.GetComponent<RectTransform>().localPosition.x, 1.5f));
        Sequence sequence = DOTween.Sequence();
        sequence.Append(operationCtrl.GetComponent<RectTransform>().DOLocalMoveX(_out.GetComponent<RectTransform>().localPosition.x, 1.5f));
        if (gameTopBar != null && gameTopBar.progressSlider != null)
        {
            DOTween.Sequence().Append(gameTopBar.progressSlider.GetComponent<RectTransform>().DOMoveX(_out.GetComponent<RectTransform>().position.x, 1));
        }
        sequence.AppendCallback(delegate {
            outButtonObj.SetActive(true);
            inButtonObj.SetActive(false);
        });
    }
}
