/*
 * Shows the dialogues of the current unit: numbered buttons select a dialogue id, and each
 * selection rebuilds one sentence item per line. The selected index lives in idNum and is shared
 * by the click handlers and InitSentence. Each sentence item gets a speaker portrait chosen by
 * course version, plus the AudioController on CoreEngine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CycDialoguePanel : MonoBehaviour
{
    public CycSentenceItme sentenceItem;
    public Button numButton;
    public Transform content;

    List<Button> buttonList;

    int idNum;
    DialogueObj dialogueObj;
    public List<string> dialogueIdList;
    AudioController audioController;

    List<CycSentenceItme> cycSentencesList;
    void Start()
    {

    }

    /// <summary>
    /// Each enable destroys the previous buttons and creates one per dialogue id of
    /// Data.currentUnit, then selects index 0. Expects at least one dialogue id, since
    /// buttonList[0] is highlighted.
    /// </summary>
    void OnEnable()
    {
        PageManager.Get.loadBookPanel.SetActive(false);
        audioController = CoreEngine.Get.gameObject.GetComponent<AudioController>();
        dialogueIdList = Data.bookWordData.units[Data.currentUnit].dialogueids;
        idNum = 0;
        if (buttonList == null)
        {
            buttonList = new List<Button>();
        }
        for (int i = 0; i < buttonList.Count; i++)
        {
            Destroy(buttonList[i].gameObject);
        }
        buttonList.Clear();

        for (int i = 0; i < dialogueIdList.Count; i++)
        {
            Button button = Instantiate(numButton, content);
            buttonList.Add(button);
            // The button's name stores its zero-based index; the click handler parses it back to
            // compare with and update idNum.
            button.gameObject.name = i.ToString();
            button.GetComponentInChildren<Text>().text = (i+1).ToString();
            button.onClick.AddListener(() =>
            {
                // Clicking the already selected dialogue does nothing. Otherwise the old button
                // gets a white background with dark text, and the new one a purple background with
                // white text.
                if (idNum == int.Parse(button.gameObject.name))
                {
                    return;
                }
                buttonList[idNum].GetComponent<Image>().color = new Color(1,1,1);
                buttonList[idNum].GetComponentInChildren<Text>().color = new Color(0.2f,0.2f,0.2f);

                idNum = int.Parse(button.gameObject.name);
                button.GetComponent<Image>().color = new Color(0.4509804f,0.427451f,0.9686275f);
                button.GetComponentInChildren<Text>().color = new Color(1,1,1);
                InitSentence();
            });
            button.gameObject.SetActive(true);
        }
        idNum = 0;
        InitSentence();
        buttonList[idNum].GetComponent<Image>().color = new Color(0.4509804f,0.427451f,0.9686275f);
        buttonList[idNum].GetComponentInChildren<Text>().color = new Color(1,1,1);
    }

    /// <summary>
    /// Looks up the selected dialogue, destroys the sentence items from the previous selection, and
    /// creates one item per line, passing the line's running index i.
    /// </summary>
    public void InitSentence()
    {
        dialogueObj = Data.FindDialogue(dialogueIdList[idNum]);

        int i = 0;

        if (cycSentencesList == null)
        {
            cycSentencesList = new List<CycSentenceItme>();
        }
        for (int j = 0; j < cycSentencesList.Count; j++)
        {
            Destroy(cycSentencesList[j].gameObject);
        }
        cycSentencesList.Clear();

        foreach (Lines lines in dialogueObj.lines)
        {
            CycSentenceItme bookCatalogItem = Instantiate(sentenceItem, sentenceItem.transform.parent);
            cycSentencesList.Add(bookCatalogItem);
            Sprite headSprite;
            // "BBC" portraits are grouped by grade and one-based unit; for example, grade 2, unit
            // index 0 and speaker "Tom" give HeadPortrait/BBC2/1/Tom. "PE3" above grade 6 uses the
            // PEP folder. Other versions use their uppercased version name.
            if (Data.courseObj.chosenversion == "BBC")
            {
                headSprite = Resources.Load<Sprite>("HeadPortrait/" + Data.courseObj.chosenversion.ToUpper() + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade + "/" + (Data.currentUnit + 1) + "/" + dialogueObj.speakers[lines.s]);
            }
            else if (Data.courseObj.chosenversion == "PE3" && Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade > 6)
            {
                headSprite = Resources.Load<Sprite>("HeadPortrait/PEP/" + dialogueObj.speakers[lines.s]);
            }
            else
            {
                headSprite = Resources.Load<Sprite>("HeadPortrait/" + Data.courseObj.chosenversion.ToUpper() + "/" + dialogueObj.speakers[lines.s]);
            }
            // When no portrait exists for the speaker, a shared AllPurpose image is used instead.
            if (headSprite == null)
            {
                headSprite = Resources.Load<Sprite>("HeadPortrait/AllPurpose");
            }
            
            bookCatalogItem.gameObject.SetActive(true);
            // lines.s indexes into the dialogue's speakers, and line breaks are removed from the
            // text before display.
            bookCatalogItem.Init(headSprite, dialogueObj.speakers[lines.s], lines.line.Replace("\n", ""), dialogueObj.id,
                i, audioController);
            // The parent layout is rebuilt right after each item is added, so its size is updated
            // immediately instead of at the end of the frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(bookCatalogItem.transform.parent.GetComponent<RectTransform>());
            i++;

        }

    }
}
