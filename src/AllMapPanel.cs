/*
 * Builds a grammar outline panel from Data.grammarData for a 1-based chapter number and an
 * optional 1-based section number. Each Init destroys the previous rows and clones the SubItem
 * template for every section, or for the one requested section. Under each row it clones Sub2Item
 * rows, and every row gets a tag string. Once the rows are built, each row looks up its score. The
 * start button joins the tags of clicked rows and requests matching questions through WebTools. On
 * success it loads the grammar exercise scene; on failure it offers a retry dialog.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class AllMapPanel : MonoBehaviour
{
    public TextMeshProUGUI nameText;
    public SubItem subItem;

    /// <summary>
    /// Holds the clones made by the last Init. They are destroyed and the list cleared at the start
    /// of each Init, so rows never pile up.
    /// </summary>
    private List<SubItem> subItemList;

    /// <summary>
    /// Set while a question request is pending, so repeated clicks send no second request. It is
    /// reset in the callback before success or failure is handled.
    /// </summary>
    private bool isClicked;

    public void Init(string main, string sub)
    {
        if (subItemList == null)
        {
            subItemList = new List<SubItem>();
        }

        // The tag prefix is "PGM" for the primary grade and "GM" for every other grade type.
        string type = "GM";
        if (Data.gradeType == Constants.GradeType.Primary)
        {
            type = "PGM";
        }

        //回收
        for (int i = 0; i < subItemList.Count; i++)
        {
            Destroy(subItemList[i].gameObject);
        }
        subItemList.Clear();

        // With no section given, every section of chapter main is listed. main is 1-based, so "3"
        // reads grammar[2].
        if (sub == "" || sub == null)
        {
            int index = 1;
            nameText.text = Data.grammarData.grammar[int.Parse(main) - 1].name;
            foreach (GrammarData.GrammarSubObj one in Data.grammarData.grammar[int.Parse(main) - 1].sub)
            {
                SubItem obj = Instantiate(subItem, subItem.transform.parent);
                subItemList.Add(obj);

                obj.nameText.text = one.name;
                // A section with subsections gets a parent tag with an unpadded index, and its
                // leaf rows get two-digit parts. For primary, main "3", second section, first
                // subsection, the tags are PGM3-2 and PGM3-02-01. A section without subsections
                // becomes a leaf tagged PGM3-02.
                if (one.sub2.Count > 0)
                {
                    obj.InitName(one.name, type + main + "-" + index, false);
                    obj.sub2ItemList = new List<Sub2Item>();
                    int ind = 1;
                    foreach (string item in one.sub2)
                    {
                        Sub2Item sub2 = Instantiate(obj.sub2, obj.transform);
                        obj.sub2ItemList.Add(sub2);
                        sub2.nameText.text = item;
                        sub2.InitName(item, type + main + "-" + index.ToString("00") + "-" + ind.ToString("00"), true);
                        sub2.gameObject.SetActive(true);
                        ind++;
                    }
                    // Hides the end image on the last subsection row. The list cannot be empty
                    // here because sub2.Count > 0.
                    obj.sub2ItemList[obj.sub2ItemList.Count - 1].endImage.gameObject.SetActive(false);
                }
                else
                {
                    obj.InitName(one.name, type + main + "-" + index.ToString("00"), true);
                    obj.onButton.gameObject.SetActive(true);
                }

                obj.gameObject.SetActive(true);
                index++;
            }
        }
        else
        {
            // With a section given, one SubItem is titled with that section. Its tag uses sub
            // exactly as passed, and its children are tagged like PGM3-2-01.
            SubItem obj = Instantiate(subItem, subItem.transform.parent);
            subItemList.Add(obj);

            Debug.Log(main + " " + sub);
            obj.nameText.text = Data.grammarData.grammar[int.Parse(main) - 1].sub[int.Parse(sub) - 1].name;
            nameText.text = obj.nameText.text;
            obj.InitName(obj.nameText.text, type + main + "-" + sub , false);
            int ind = 1;
            foreach (string item in Data.grammarData.grammar[int.Parse(main) - 1].sub[int.Parse(sub) - 1].sub2)
            {
                Sub2Item sub2 = Instantiate(obj.sub2, obj.transform);
                obj.sub2ItemList.Add(sub2);
                sub2.nameText.text = item;
                sub2.InitName(item, type + main + "-" + sub + "-" + ind.ToString("00"), true);
                sub2.gameObject.SetActive(true);
                ind++;
            }
            obj.sub2ItemList[obj.sub2ItemList.Count - 1].endImage.gameObject.SetActive(false);
            obj.gameObject.SetActive(true);
        }

        // A clicked SubItem looks up its own score; otherwise each of its subsection rows does.
        foreach (var item in subItemList)
        {
            if (item.isClicked)
            {
                item.FindScore();
            }
            else
            {
                foreach (var sub2 in item.sub2ItemList)
                {
                    sub2.FindScore();
                }
            }
        }
    }

    /// <summary>
    /// 开始考试按钮点击
    /// </summary>
    public void onButtonClicked()
    {
        if (isClicked)
        {
            return;
        }

        isClicked = true;
        string ids = "";
        foreach (SubItem item in subItemList)
        {
            if (item.isClicked)
            {
                // Example: clicked tags PGM3-02 and PGM3-03-01 become "PGM3-02_PGM3-03-01" once
                // the trailing underscore is trimmed.
                ids += item.tagName + "_";
            }
            else
            {
                foreach (Sub2Item sub2 in item.sub2ItemList)
                {
                    if (sub2.isClicked)
                    {
                        ids += sub2.tagName + "_";
                    }
                }
            }
        }

        // The grade type is sent as its integer value. The callback receives true when the
        // questions were fetched.
        StartCoroutine(WebTools.GetGrammarChoiseProblem(ids.TrimEnd('_'), (int)Data.gradeType, b =>
        {
            isClicked = false;
            if (b)
            {
                Director.inGrammar = true;
                ExplainManager.InitGrammarScoreData(true);
                UnityEngine.SceneManagement.SceneManager.LoadScene("Exercise_Grammar");
            }
            else
            {
                CoreEngine.Get.ConfirmDialog("获取题库数据失败，是否重新获取",()=>
                {
                    // Retry reruns the whole tag collection and request. isClicked was already
                    // cleared in the callback, so the guard lets it through.
                    onButtonClicked();
                    CoreEngine.Get.confirmDialog.SetActive(false);
                },()=>
                {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                },true);
            }
        }));
    }
}
