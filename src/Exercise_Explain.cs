/*
 * Runs a timed multiple-choice session over Data.choiseProblemList, giving each question 20
 * seconds on a shrinking bar. Every answer or timeout goes through onClicked. In practice mode,
 * onClicked puts a wrongly answered question back into the queue up to two places ahead, while
 * exam mode just moves on. When the queue runs out, the unique questions go to scorePanel, whose
 * Init scores them before activation triggers its upload.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
/// <summary>
/// 
/// </summary>
public class Exercise_Explain : GameModule
{
    public Image timeImage1;
    public Image timeImage2;
    public ExercisePanel_Explain exercisePanel;
    public TextMeshProUGUI numText;
    public List<Exercise_ChoiseProblemObj> choiseProblemObjList;
    public ScorePanel_ChoiseProblem scorePanel;
    public Image titImage;
    public Sprite sprite;  //练一练
    public Sprite isSprite; //不会改正


    int num;
    Exercise_ChoiseProblemObj choiseProblemObj;
    float time;
    float maxTime;
    float ratio;
    bool isTime;
    int rightNum;

    public override void Start()
    {
        GameObject canvasObj = GameObject.Find("Canvas");

        string tarPath = Constants.pathPrefabRes + "GameTopBarTwo";

        gameTopBar = Instantiate(Resources.Load<GameTopBarCtrl>(tarPath));

        gameTopBar.gameObject.transform.SetParent(canvasObj.transform, false);

        gameTopBar.gameObject.transform.SetAsLastSibling(); ;

        gameTopBar.Init();

        gameTopBar.progressSlider.gameObject.SetActive(false);
        gameTopBar.goldText.transform.parent.gameObject.SetActive(false);
        gameTopBar.timerText.gameObject.SetActive(false);

        if (Data.isGERExam) {
            gameTopBar.titleText.text = "语法测试";
        }else {
            gameTopBar.titleText.text = "语法练习";
        }

        // Copied into a local list because practice mode inserts repeats into it; an empty source
        // list makes the index below throw.
        choiseProblemObjList = new List<Exercise_ChoiseProblemObj>();
        foreach (var item in Data.choiseProblemList)
        {
            choiseProblemObjList.Add(item);
        }

        num = 0;
        maxTime = 20;
        time = maxTime;
        rightNum = 1;
        choiseProblemObj = choiseProblemObjList[num];
        exercisePanel.Init(choiseProblemObj, this);



        // The header sprite depends on whether the question already carries a recorded first
        // answer.
        if (choiseProblemObj.firstAnswer == "")
        {
            titImage.sprite = sprite;
        }
        else
        {
            titImage.sprite = isSprite;
        }

        isTime = true;

        scorePanel.gameObject.SetActive(false);

        numText.text = "<color=#3BC621>" + (num + 1) + "</color>/" + choiseProblemObjList.Count;
    }

    public override void Update()
    {
        if (isTime)
        {
            time -= Time.deltaTime;

            // Fraction of the 20 s left; the colour thresholds 0.35 and 0.2 fall at 7 s and 4 s
            // remaining.
            ratio = time / maxTime;

            timeImage1.fillAmount = ratio;

            timeImage2.fillAmount = ratio;

            if (ratio > 0.35f)
            {
                timeImage1.color = new Color32(26, 140, 254, 255);
                timeImage2.color = new Color32(26, 140, 254, 255);
            }
            else if (ratio > 0.2f)
            {
                timeImage1.color = new Color32(255, 147, 38, 255);
                timeImage2.color = new Color32(255, 147, 38, 255);
            }
            else
            {
                timeImage1.color = new Color32(255, 38, 38, 255);
                timeImage2.color = new Color32(255, 38, 38, 255);
            }

            // A timeout counts as submitting the current selfAnswer; isTime is cleared first, and
            // onClicked turns it back on only if a question remains.
            if (time <= 0)
            {
                isTime = false;
                onClicked();
            }
        }
    }

    public void onClicked()
    {
        if (!Data.isGERExam) {
            if (choiseProblemObj.answer != choiseProblemObj.selfAnswer)
            {
                // The wrong question is reinserted count places ahead, capped at 2: with 5 queued
                // and num 0 it returns at index 2, after one other question; at num 4 it goes to
                // index 5 and repeats immediately.
                int count = choiseProblemObjList.Count - num;

                if (count > 2)
                {
                    count = 2;
                }

                choiseProblemObjList.Insert(num + count, choiseProblemObj);
            }else {
                rightNum ++;
            }

            numText.text = "<color=#3BC621>" + rightNum + "</color>/20";

            num++;
        }else {
            num ++;
            numText.text = "<color=#3BC621>" + (num + 1) + "</color>/20";
        }


        // The queue grows with every wrong practice answer, so the session ends only once num has
        // passed all inserted repeats.
        if (num < choiseProblemObjList.Count)
        {
            time = maxTime;
            choiseProblemObj = choiseProblemObjList[num];
            exercisePanel.Init(choiseProblemObj, this);
            if (choiseProblemObj.firstAnswer == "")
            {
                titImage.sprite = sprite;
            }
            else
            {
                titImage.sprite = isSprite;
            }
            isTime = true;
        }
        else
        {
            isTime = false;

            scorePanel.exercise_ChoiseProblemObjList = new List<Exercise_ChoiseProblemObj>();

            // Contains compares references here, so repeats of the same question collapse to one
            // entry, kept in first-seen order.
            foreach (var item in choiseProblemObjList)
            {
                if (!scorePanel.exercise_ChoiseProblemObjList.Contains(item)) {
                    scorePanel.exercise_ChoiseProblemObjList.Add(item);
                }
            }

            // Init must run before SetActive(true), since the panel's OnEnable uploads the score
            // that Init writes.
            scorePanel.Init();

            scorePanel.gameObject.SetActive(true);
        }
    }

    public override void ExplainQuit()
    {
        base.ExplainQuit();
        Director.QuitGame();
    }
}
