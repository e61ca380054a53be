/*
 * Shows the result of a basic-book exam each time this panel is enabled. It reads the saved score
 * data from ExaminationManager and works out a whole-number percentage. It starts a coroutine that
 * uploads the score, then shows the percentage. It rebuilds one row per question type by cloning
 * two hidden templates and adds up right and total counts into two summary rows. Each row's rate
 * is stored as its GameObject name, so the rows can then be reordered by rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
//生字本考试分数
public class ExaminationBasicBookScoreCtrl : MonoBehaviour
{
    public TextMeshProUGUI numText;
    public GameObject wordObj;
    public GameObject wordObj2;
    public GameObject allTeXtObj1;
    public GameObject allTextObj2;
    public Button lookScoreButton;

    List<GameObject> wordObjList;

    public BasicBookEmphasisData BasicBookEmphasisData;//强化内容

    void OnEnable()
    {
        //保存用户考试数据
        ExaminationScoreData pExaminationScoreData = ExaminationManager.Get.saveExamScoreData;
        // Right over total, times 100, rounded to a whole number: 7 right of 9 gives 77.78, shown
        // as 78.
        float pExamPoints = (float)Math.Round((float)pExaminationScoreData.rightNum / (float)pExaminationScoreData.allNum * 100, 0);
        // The upload runs as a coroutine on this component, and its success and failure callbacks
        // are empty, so the panel fills in without waiting for the request.
        StartCoroutine(WebTools.SaveBasicBookExamScore(BasicBookType.Recite, pExamPoints, ExaminationManager.Get.saveExamScoreData.spendTime, ExaminationManager.Get.saveExamScoreData.details, () =>
        {
        }, () =>
        {
        }));
        numText.text = pExamPoints + "%";
        // The list is created on the first enable. On later enables, the rows cloned last time are
        // destroyed first, so showing the panel again does not duplicate rows.
        if (wordObjList == null)
        {
            wordObjList = new List<GameObject>();
        }
        for (int i = 0; i < wordObjList.Count; i++)
        {
            Destroy(wordObjList[i]);
        }
        wordObjList.Clear();
        // The templates stay hidden; only their clones are shown.
        wordObj.SetActive(false);
        wordObj2.SetActive(false);
        ExaminationManager.Get.CalculateGmScore();
        BasicBookEmphasisData = ExaminationManager.Get.basicBookEmphasisData;

        int firstRightNum = 0;
        int secondRightNum = 0;
        int firstAllNum = 0;
        int secondAllNum = 0;
        foreach (ExaminationTypeScore data in pExaminationScoreData.examinationTypeScoreList)
        {
            GameObject gameobject;
            // Types with typeNum 0 go under the first template's parent and into the first totals.
            // Every other typeNum goes to the second group.
            if (data.typeNum == 0)
            {
                gameobject = Instantiate(wordObj, wordObj.transform.parent);
                firstRightNum += data.rightNum;
                firstAllNum += data.allNum;
            }
            else
            {
                gameobject = Instantiate(wordObj2, wordObj2.transform.parent);
                secondRightNum += data.rightNum;
                secondAllNum += data.allNum;
            }
            gameobject.SetActive(true);
            wordObjList.Add(gameobject.gameObject);
            // The template's text children are taken in order as type name, right count, total and
            // rate, so each template needs at least four of them in that order.
            TextMeshProUGUI[] pText = gameobject.GetComponentsInChildren<TextMeshProUGUI>();
            pText[0].text = data.type;
            pText[1].text = data.rightNum.ToString();
            pText[2].text = data.allNum.ToString();
            double pRate = 0;
            // A type with no questions shows 0% instead of dividing by zero.
            if (data.allNum > 0)
            {
                pRate = Math.Round((float)data.rightNum / (float)data.allNum * 100, 0);
            }
            // The rounded rate is kept in the object name so the sort below can read it back with
            // double.Parse.
            gameobject.gameObject.name = pRate.ToString();

            pText[3].text = pRate.ToString() + "%";

        }
        //合计
        TextMeshProUGUI[] firstTotalTexts = allTeXtObj1.GetComponentsInChildren<TextMeshProUGUI>();
        firstTotalTexts[0].text = "合计";
        firstTotalTexts[1].text = firstRightNum.ToString();
        firstTotalTexts[2].text = firstAllNum.ToString();
        // If a group has no questions firstAllNum or secondAllNum is zero and the rate shows as NaN%.
        firstTotalTexts[3].text = (Math.Round((float)firstRightNum / (float)firstAllNum * 100, 0) + "%").ToString();

        TextMeshProUGUI[] secondTotalTexts = allTextObj2.GetComponentsInChildren<TextMeshProUGUI>();
        secondTotalTexts[0].text = "合计";
        secondTotalTexts[1].text = secondRightNum.ToString();
        secondTotalTexts[2].text = secondAllNum.ToString();
        secondTotalTexts[3].text = (Math.Round((float)secondRightNum / (float)secondAllNum * 100, 0) + "%").ToString();

        //排序
        wordObjList = wordObjList.OrderBy(a => double.Parse(a.name)).ToList();
       
        for (int i = 0; i < wordObjList.Count; i++)
        {
            // Moving each row to last sibling in sorted order leaves the rows ascending within
            // their own parent, because SetAsLastSibling only acts among siblings.
            wordObjList[i].transform.SetAsLastSibling();
        }

    }
}
