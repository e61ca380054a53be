/*
 * Runs the cyclopedia screen for the chosen course version and grade. It has a unit overview that
 * counts words, dialogues and paragraphs, and three sub-panels that open from it. OnEnable loads
 * the book data, fills the overview for Data.currentUnit and builds a hidden list of unit buttons.
 * Picking a unit changes Data.currentUnit, which the word and paragraph panels read when they are
 * enabled. LoadBook loads asset bundles before it activates a sub-panel, and it records a module
 * id for time tracking. currentObj records which panel is showing, and the quit button uses it to
 * choose between returning to the overview and leaving the screen. For versions "MD3" and "TKP",
 * the word panel opens at once and quitting it leaves the screen.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CyclopediaPanel : MonoBehaviour
{
    public GameObject unitPanel;
    public GameObject wordPanel;
    public GameObject dialoguePanel;
    public GameObject paragraphPanel;
    public TextMeshProUGUI titelText;
    public TextMeshProUGUI onUnitText;
    public Button unitButton;
    public GameObject unitScrollViewl;
    public TextMeshProUGUI wordText;
    public TextMeshProUGUI diaText;
    public TextMeshProUGUI parText;

    public Sprite noWordSprite;
    public Sprite noDiaSprite;
    public Sprite noParSprite;

    public Sprite WordSprite;
    public Sprite DiaSprite;
    public Sprite ParSprite;

    /// <summary>
    /// The panel now showing; quit logic compares it by reference, and it is null while the screen
    /// is disabled.
    /// </summary>
    private GameObject currentObj;
    private List<Button> unitButtonList;
    private BookWordData.UnitWordStruct unitWordStruct;
    private AudioController audioController;
    /// <summary>
    /// Set when a sub-panel is requested, so the reported time also includes the roughly 0.52 s of
    /// bundle waits in LoadBook.
    /// </summary>
    private System.DateTime startTime;
    private System.DateTime endTime;
    /// <summary>
    /// Set to 3, 1 or 2 according to the sub-panel opened, and passed to GlobalSetTools.SetTime on
    /// quit.
    /// </summary>
    private int moduleId;


    void OnEnable()
    {
        CircleMamager.Get.ChangeCircle(CircleType.CYCOPEDIA);
        titelText.text = Tools.GetBookName(Data.courseObj.chosenversion, Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade, true);
        // Runs before InitUnit and InitUnitScrollViewl, both of which read Data.bookWordData.
        Data.LoadBookData(Data.courseObj.courseid, Data.courseObj.chosenversion, Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
        InitUnit();
        InitUnitScrollViewl();
        unitPanel.SetActive(true);
        currentObj = unitPanel;
        if (Data.courseObj.chosenversion == "MD3" || Data.courseObj.chosenversion == "TKP")
        {
            // This is the int overload, which opens the word panel (case 0), not the list toggle.
            onUnitButtonClicked(0);
        }
    }
    void OnDisable()
    {
        // Hides whichever panel was open, so the next enable starts from the overview.
        if (currentObj != null)
        {
            currentObj.SetActive(false);
        }
        currentObj = null;
    }
    void Start()
    {
        audioController = CoreEngine.Get.gameObject.GetComponent<AudioController>();
    }
    public void InitUnitScrollViewl()
    {
        if (unitButtonList == null)
        {
            unitButtonList = new List<Button>();
        }
        // Destroys the buttons from an earlier enable before rebuilding them.
        for (int i = 0; i < unitButtonList.Count; i++)
        {
            Destroy(unitButtonList[i].gameObject);
        }
        unitButtonList.Clear();
        for (int i = 0; i < Data.bookWordData.units.Count; i++)
        {
            Button button = Instantiate(unitButton, unitButton.transform.parent);
            unitButtonList.Add(button);
            // The name holds the unit index that the click handler parses back as the new
            // Data.currentUnit.
            button.gameObject.name = i.ToString();
            button.GetComponentInChildren<TextMeshProUGUI>().text = Data.bookWordData.units[i].unitname;
            button.onClick.AddListener(() =>
            {
                // Removes the highlight from the button of the old unit before Data.currentUnit
                // changes, so only the newly picked label keeps the highlight colour; the overview
                // is then refreshed and the list closed.
                unitButtonList[Data.currentUnit].GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.2f, 0.2f, 0.2f);
                Data.currentUnit = int.Parse(button.gameObject.name);
                button.GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.6235294f, 0.3176471f, 0.9254902f); ;
                InitUnit();
                unitScrollViewl.gameObject.SetActive(false);
            });
            // Highlights the unit that is already selected when the list is built.
            if (i == Data.currentUnit)
            {
                button.GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.6235294f, 0.3176471f, 0.9254902f); ;
            }
            button.gameObject.SetActive(true);
        }
        unitScrollViewl.gameObject.SetActive(false);
    }
    /// <summary>
    /// The parameterless overload only shows or hides the unit list; the int overload opens a
    /// sub-panel.
    /// </summary>
    public void onUnitButtonClicked()
    {
        unitScrollViewl.SetActive(!unitScrollViewl.activeSelf);
    }
    public void InitUnit()
    {
        unitWordStruct = Data.bookWordData.units[Data.currentUnit];
        onUnitText.text = unitWordStruct.unitname;
        wordText.text = unitWordStruct.words.Count.ToString();
        diaText.text = unitWordStruct.dialogueids.Count.ToString();
        parText.text = unitWordStruct.paragraphids.Count.ToString();
        Transform wordTransform = wordText.transform.parent;
        // With no items, the entry gets the placeholder sprite and its Button is disabled so it
        // cannot be opened. The same pattern follows for dialogues and paragraphs, and each count
        // text's parent needs a child named "Image".
        if (unitWordStruct.words.Count == 0)
        {
            wordTransform.transform.Find("Image").GetComponent<Image>().sprite = noWordSprite;
            wordTransform.GetComponent<Button>().enabled = false;
        }
        else
        {
            wordTransform.transform.Find("Image").GetComponent<Image>().sprite = WordSprite;
            wordTransform.GetComponent<Button>().enabled = true;
        }
        Transform diaTransform = diaText.transform.parent;
        if (unitWordStruct.dialogueids.Count == 0)
        {
            diaTransform.transform.Find("Image").GetComponent<Image>().sprite = noDiaSprite;
            diaTransform.GetComponent<Button>().enabled = false;
        }
        else
        {
            diaTransform.transform.Find("Image").GetComponent<Image>().sprite = DiaSprite;
            diaTransform.GetComponent<Button>().enabled = true;
        }
        Transform parTransform = parText.transform.parent;
        if (unitWordStruct.paragraphids.Count == 0)
        {
            parTransform.transform.Find("Image").GetComponent<Image>().sprite = noParSprite;
            parTransform.GetComponent<Button>().enabled = false;
        }
        else
        {
            parTransform.transform.Find("Image").GetComponent<Image>().sprite = ParSprite;
            parTransform.GetComponent<Button>().enabled = true;
        }
    }
    public void onUnitButtonClicked(int pNum)
    {
        // The word and paragraph panels hide this loading panel again in their own OnEnable.
        PageManager.Get.loadBookPanel.SetActive(true);
        startTime = System.DateTime.Now;
        StartCoroutine(LoadBook(pNum));
    }
    public IEnumerator LoadBook(int pNum)
    {
        yield return new WaitForSeconds(0.02f);
        //加载单词音频
        AssetbundleManager.LoadWordBundle();
        yield return new WaitForSeconds(0.5f);
        // The book bundle name is courseid_version_grade; for example, course 5, version MD3 and
        // grade 2 give "5_MD3_2".
        AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_"
            + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
        // 0 opens words, 1 dialogues and 2 paragraphs; any other value only loads the bundles and
        // changes no panel.
        switch (pNum)
        {
            case 0:
                currentObj = wordPanel;
                moduleId = 3;
                unitPanel.SetActive(false);
                wordPanel.SetActive(true);
                // Appends the unit and module to the title; onQuitButtonClicked rebuilds the plain
                // title from GetBookName.
                titelText.text = titelText.text + " - " + Data.bookWordData.units[Data.currentUnit].unitname + " - 单词";
                break;
            case 1:
                currentObj = dialoguePanel;
                moduleId = 1;
                unitPanel.SetActive(false);
                dialoguePanel.SetActive(true);
                titelText.text = titelText.text + " - " + Data.bookWordData.units[Data.currentUnit].unitname + " - 对话";
                break;
            case 2:
                currentObj = paragraphPanel;
                moduleId = 2;
                unitPanel.SetActive(false);
                paragraphPanel.SetActive(true);
                titelText.text = titelText.text + " - " + Data.bookWordData.units[Data.currentUnit].unitname + " - 文章";
                break;
            default:
                break;
        }
        // A prc_date below zero means no practice start has been stored yet, so the first
        // sub-panel opened during a task stamps it and later openings leave it.
        if (Director.isTask && Data.newTaskScoreObj.prc_date < 0)
        {
            Data.newTaskScoreObj.prc_date = int.Parse(Tools.GetTimeStamp(true));
        }
    }
    public void onQuitButtonClicked()
    {
        if (currentObj == unitPanel)
        {
            // When a start time is set, the score depends on the seconds since prc_date: 299 s
            // sends "50" and 300 s sends "100". Leaving the screen waits until the reply callback
            // runs.
            if (Director.isTask && Data.newTaskScoreObj.prc_date != -1)
            {
                PageManager.Get.loadingAniPanel.SetActive(true);
                var now = System.DateTime.Now;
                var temp = now - Tools.GetDateTime(Data.newTaskScoreObj.prc_date.ToString());
                StartCoroutine(WebTools.SendData(Constants.SetNewTaskScore,
                                            new Dictionary<string, string>()
                                            {
                        { "account",Data.loginData.data.account},
                        { "score",(int)temp.TotalSeconds >= 300?"100":"50"},
                        { "duration",((int)temp.TotalSeconds).ToString()},
                        { "taskId",Data.newTaskScoreObj.taskId},

                                            }, (str) =>
                                            {
                                                Debug.Log(str);
                                                PageManager.Get.loadingAniPanel.SetActive(false);
                                                PageManager.Get.onBackButtonClicked();
                                            }));
            }
            else
            {
                PageManager.Get.onBackButtonClicked();
            }
            
        }
        else if (currentObj == wordPanel || currentObj == dialoguePanel || currentObj == paragraphPanel)
        {
            // Returns from a sub-panel to the overview and restores the title that LoadBook
            // extended.
            currentObj.SetActive(false);
            unitPanel.SetActive(true);
            titelText.text = Tools.GetBookName(Data.courseObj.chosenversion, Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade, true);
            currentObj = unitPanel;
            // Errors in time reporting are swallowed so navigation still finishes. Only positive
            // durations are sent, and the unit is sent one-based as Data.currentUnit + 1.
            try
            {
                endTime = System.DateTime.Now;
                var timeSpan = endTime - startTime;
                var seconds = (int)timeSpan.TotalSeconds;
                if (seconds > 0)
                {
                    GlobalSetTools.Get.SetTime(moduleId, Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" +
                        Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade, Data.currentUnit + 1, (int)seconds);
                }
            }
            catch (System.Exception)
            {
            }
            // These versions opened the word panel automatically, so leaving it also leaves the
            // screen.
            if (Data.courseObj.chosenversion == "MD3" || Data.courseObj.chosenversion == "TKP")
            {
                PageManager.Get.onBackButtonClicked();
            }
        }
        // Stops any playing audio on every quit path.
        if (audioController)
        {
            audioController.Stop();
        }
    }

}
