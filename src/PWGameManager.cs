/*
 * Runs one paragraph sentence as a read-then-type round. PWTool loads the sentence, and the time
 * limit is set through PWTool.Get.action when the display animation ends. Enter in the focused
 * input, or a timeout, grades through PWTool.Get.Jude, records the reading score, reports to
 * Director and moves to the next element.
 */
using UnityEngine;
using UnityEngine.UI;


public class PWGameManager : GameModule
{
    private int wordNum;
    public TMPro.TMP_InputField inputField;
    public override void LoadQuestion()
    {
        base.LoadQuestion();

        PWTool.Get.LoadQue(Data.runData.paragraphDict[element.index].sentences[Director.paragraphIdx]);
        gameTopBar.progressSlider.value = 1;
        gameTopBar.progressSlider.gameObject.SetActive(true);
        // Characters in the sentence without spaces or removed symbols. This count sets the limit
        // and divides the elapsed time.
        wordNum = Tools.RemoveSentensSymbol(Data.runData.paragraphDict[element.index].sentences[Director.paragraphIdx].Replace(" ", "")).Length;

        // The timer is armed only after the fade-out, so display time isn't charged: 20 characters
        // at 1.5 s give 30 s.
        PWTool.Get.action = () =>
        {
            gameTime = gameMaxTime = wordNum * Director.gameScoreDataStruct.spendTime;
        };
    }

    public override void Update()
    {
        base.Update();
        if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
        {
            if (inputField.isFocused)
            {
                Debug.Log("按下next");
                OkBtnClick();
            }
            return;
        }
    }
   
   
   
   
   
    
    public override void Start()
    {
        base.Start();
        gameTopBar.SetTitle("文章阅读");
        LoadQuestion();
        
    }
    public void OkBtnClick()
    {
        gameTime = 0;
        answerIsCorrect = PWTool.Get.Jude();
        float time;
        float score;
        if (answerIsCorrect)
        {
            element.listReadingScore[Director.paragraphIdx] = 100f;
            Data.mastery.gold += 5;
            UpdateGold();
            Debug.Log("答对了！");
            // Reports 90% of gameOKTime per character: 15 for 25 characters gives 0.54.
            time = gameOKTime * 0.9f / wordNum;  
            score = 100;
        }
        else
        {
            element.listReadingScore[Director.paragraphIdx] = 0;
            time = Director.gameScoreDataStruct.gameMaxTime * 1.1f;
            score = 0;
            Debug.Log("答错了！");
        }
        Debug.Log("[更新时间]" + time + "  " + score);
        Director.GameEvaluate(time, score);
        EndGame();
    }
    public override void onTimeEnd()
    {
        base.onTimeEnd();
        OkBtnClick();
    }

    public override void EndGame()
    {
        // Director.Evaluate runs only after the paragraph's last sentence.
        if (Director.paragraphIdx == Data.runData.paragraphDict[element.index].sentences.Count - 1)
        {
            Director.Evaluate(answerIsCorrect, true);
        }
        Director.NextElement();
    }
}
