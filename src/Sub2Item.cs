/*
 * One searchable entry in the grammar list: it stores its display tag and its id, shows its exam
 * score badge and opens its tutorial bundle when clicked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Sub2Item : MonoBehaviour
{
    //名称
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI scoreText;
    public Button onButton;
    public Image endImage;

    /// <summary>
    /// Score used to order the list in GrammarPanel; -1 means no result.
    /// </summary>
    public float score;

    public string tagName;
    public string grammarName;

    /// <summary>
    /// Gates both clicks and the score lookup; GrammarPanel sets it true for every clone.
    /// </summary>
    public bool isClicked = false;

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

        // Ids look like PGM01-02-03 or GM01-02, so five or four characters give the bundle name,
        // lowercased to pgm01 or gm01.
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

            Debug.Log(grammarName);
            
            
            if (grammarExamScoreObj != null)
            {
                scoreText.text = Tools.GetScoreLevel(grammarExamScoreObj.score);
                score = grammarExamScoreObj.score;
                scoreText.transform.parent.parent.gameObject.SetActive(true);
                scoreText.transform.parent.GetComponent<Image>().color =
                    Tools.GetScoreColor(grammarExamScoreObj.score);
            }
            else
            {
                // An entry without a result keeps -1 and shows no badge here, so it sorts first in
                // GrammarPanel's list.
                score = -1;
            }
        }
    }
}
