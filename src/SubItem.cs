/*
 * Clickable list entry like Sub2Item: it opens its tutorial bundle and shows an exam score badge,
 * but keeps no numeric score.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SubItem : MonoBehaviour
{
    //名称
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI scoreText;
    public Button onButton;
    public Sub2Item sub2;

    public string tagName;

    public string grammarName;


    /// <summary>
    /// Gates both clicking and the score lookup; nothing happens while it is false.
    /// </summary>
    public bool isClicked = false;

    public List<Sub2Item> sub2ItemList;

    public void InitName(string pTagName, string pGrammarName, bool pIsClicked)
    {
        tagName = pTagName;
        isClicked = pIsClicked;
        grammarName = pGrammarName;
    }

    public void onButtonClicked()
    {
        if (!isClicked)
        {
            return;
        }


      
        string packagename;

        // The bundle name is the id's first five characters for primary and four otherwise,
        // lowercased; a shorter id would make Substring throw.
        if (Data.gradeType == Constants.GradeType.PrimarySchool)
        {
            packagename = Tools.ToLower(grammarName.Substring(0, 5));
        }
        else
        {
            packagename = Tools.ToLower(grammarName.Substring(0, 4));
        }
        
        
        
        if (Tools.isHaveAb(packagename))
        {
            ExplainManager.startPage = "1";
            ExplainManager.grammarName = grammarName;
            ExplainManager.grammarTag = tagName;

            PageManager.Get.loadBookPanel.SetActive(true);
            AssetbundleManager.LoadBookBundle(packagename);

            Director.InitGeammar();
        }
    }


    public void FindScore()
    {
        if (isClicked)
        {
            GrammarExamScoreObj grammarExamScoreObj =
                Data.grammarExamData.Find(u => u.id == grammarName);

            // A missing result leaves the text and the badge untouched.
            if (grammarExamScoreObj != null)
            {
                scoreText.text = Tools.GetScoreLevel(grammarExamScoreObj.score);
                scoreText.transform.parent.parent.gameObject.SetActive(true);
                scoreText.transform.parent.GetComponent<Image>().color =
                    Tools.GetScoreColor(grammarExamScoreObj.score);
            }
        }
    }
}
