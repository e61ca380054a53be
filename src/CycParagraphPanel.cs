/*
 * Shows the current unit's reading paragraphs, with one numbered button per paragraph, and plays a
 * sentence's audio when its text is clicked. OnEnable rebuilds the button row from the unit's
 * paragraph ids, selects the first paragraph and renders it through Initessay. Each button click
 * moves the highlight and renders the chosen paragraph. Initessay wraps every sentence in a
 * TextMeshPro link numbered by its position. onTextClicked parses its first argument as that
 * number and looks up audio for paragraphObj, so Initessay must have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using TMPro.Examples;
using UnityEngine.UI;

public class CycParagraphPanel : MonoBehaviour
{
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI text;
    public Button numButton;
    public Transform content;
    private List<Button> buttonList;
    /// <summary>
    /// Index of the selected paragraph; it is used both in paragrapIdList and in buttonList.
    /// </summary>
    private int num = 0;
    private ParagraphData.ParagraphObj paragraphObj;
    public List<string> paragrapIdList;
    private AudioController audioController;
    void Start()
    {
        audioController = CoreEngine.Get.gameObject.GetComponent<AudioController>();
    }
    public void OnEnable()
    {
        PageManager.Get.loadBookPanel.SetActive(false);
        paragrapIdList = Data.bookWordData.units[Data.currentUnit].paragraphids;
        // Every enable starts again at the first paragraph.
        num = 0;
        if (buttonList == null)
        {
            buttonList = new List<Button>();
        }
        // Destroys the clones from an earlier enable so that the row is not duplicated.
        for (int i = 0; i < buttonList.Count; i++)
        {
            Destroy(buttonList[i].gameObject);
        }
        buttonList.Clear();
        for (int i = 0; i < paragrapIdList.Count; i++)
        {
            Button pButton = Instantiate(numButton, content);
            buttonList.Add(pButton);
            // The name holds the zero-based index that the click handler parses back, while the
            // label is one-based: the third button is named "2" and shows "3".
            pButton.gameObject.name = i.ToString();
            pButton.GetComponentInChildren<Text>().text = (i + 1).ToString();
            pButton.onClick.AddListener(() =>
            {
                // Clicking the button that is already selected does nothing.
                if (num == int.Parse(pButton.gameObject.name))
                {
                    return;
                }
                buttonList[num].GetComponent<Image>().color = new Color(1, 1, 1);
                buttonList[num].GetComponentInChildren<Text>().color = new Color(0.2f, 0.2f, 0.2f);
                num = int.Parse(pButton.gameObject.name);
                pButton.GetComponent<Image>().color = new Color(0.4509804f, 0.427451f, 0.9686275f);
                pButton.GetComponentInChildren<Text>().color = new Color(1, 1, 1);
                Initessay(paragrapIdList[num]);
            });
            pButton.gameObject.SetActive(true);
        }
        // Renders the first paragraph and gives its button the selected colours, to match num
        // being reset to 0 above.
        Initessay(paragrapIdList[num]);
        buttonList[num].GetComponent<Image>().color = new Color(0.4509804f, 0.427451f, 0.9686275f);
        buttonList[num].GetComponentInChildren<Text>().color = new Color(1, 1, 1);
    }
    public void Initessay(string pId)
    {
        paragraphObj = Data.FindParagraphData(pId);
        string result = "";
        titleText.text = "";
        int i = 0;
        // i counts every sentence, title lines included, so link ids match positions in
        // paragraphObj.sentences: with a title at 0, the body links are "1", "2" and so on.
        foreach (var text in paragraphObj.sentences)
        {
            if (text.Contains("\t"))
            {
                // A sentence containing a tab becomes the title instead of body text; if several
                // have tabs, the last one wins.
                titleText.text = "<link=\"" + i + "\">" + text.Replace("\t", "") + " </link>";
            }
            else
            {
                // A newline is doubled, and the two-character marker \p becomes a blank line
                // followed by a five-space indent.
                result = result + "<link=\"" + i + "\">" + text.Replace("\n", "\n\n").Replace("\\p", "\n\n     ") + " </link>";
            }
            i++;
        }
        this.text.text = result;
        // Forces the text and then its parent to recompute their sizes now, so the layout fits the
        // new text in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(text.transform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(text.transform.parent.GetComponent<RectTransform>());
        titleText.GetComponent<TMP_TextSelector_B>().Init();
    }
    public void onTextClicked(string pId, string pLink, Vector3 pVector3)
    {
        Debug.Log(pId + ":" + pLink);
        int id = int.Parse(pId);
        if (!Constants.oldCouresrList.Contains(Data.courseObj.chosenversion))
        {
            // The loader is chosen by whether the chosen version is in Constants.oldCouresrList;
            // each loader is asked for the range id to id+1, and the first clip is played.
            audioController.PlaySound(audioController.loadBBCEssayAudioList(paragraphObj.id, id, id + 1)[0]);
        }
        else
        {
            audioController.PlaySound(audioController.loadEssayAudioList(paragraphObj.id, id, id + 1)[0]);
        }
    }
    // Update is called once per frame
    void Update()
    {

    }
}
