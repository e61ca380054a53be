/*
 * A list entry for one unit activity. It shows its label, artwork and progress fill, and launches
 * the matching activity when clicked. InitUi sets the images and reads the stored plan fraction
 * from Data. UnitGrasp counts mastered items against the unit's total and draws the mastery ring.
 * onButtonClicked either starts the onButtonClick coroutine, which loads bundles and dispatches on
 * powerbadgesNum to a Director entry point, or hands extend units back to unitPanel. Most of the
 * state it reads and writes lives in the static Data, Director and PageManager singletons, so it
 * assumes a course, a unit and book data are already selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using static Data;

public class UnitItem : MonoBehaviour
{
    public UnitPanel unitPanel;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI typeText;
    public TextMeshProUGUI numText;
    /// <summary>
    /// planImage shows the stored plan fraction through fillAmount, and rateImage shows the mastery
    /// ratio computed in UnitGrasp; both images' parents are toggled as containers.
    /// </summary>
    public Image bgImage, planImage, rateImage;
    public TextMeshProUGUI scoreText;
    public Image scoreImage;
    [SerializeField]
    private TextMeshProUGUI rateText;
    public UnitType unitType;
    /// <summary>
    /// Activity selector. Values 0 to 2 are word, dialogue and paragraph; the coroutine also
    /// handles 3 to 10, and 7 is the online-video case that skips bundle loading.
    /// </summary>
    public int powerbadgesNum;
    public GameType gameType;
    public string schedule;
    public int is_end;
    /// <summary>
    /// Dialogue, paragraph or video id; null or empty means the whole unit rather than one item.
    /// </summary>
    public string diaId;
    public bool isBefor;
    public bool isExtend;
    public MEQData meqData;
    [HideInInspector]
    public int planNum;
    [HideInInspector]
    public int bookNum;

    /// <summary>
    /// Indexed by unitType's hash code, so this order has to line up with the UnitType values, and
    /// any value past the last entry would throw.
    /// </summary>
    private List<string> typeName = new List<string>() { "PRETEST", "WORD SPEAKING", "WORD LISTENING", "WORD READING", "DIALOGUE SPEAKING", "DIALOGUE LISTENING", "DIALOGUE READING", "PASSAGE SPEAKING", "PASSAGE READING", "PASSAGE LISTENING", "EVALUATION", "DIALOGUE", "INTERACTIVEVIDEO", "QUESTIONTRAINGING" };

    public void InitUi()
    {
        typeText.text = typeName[unitType.GetHashCode()];
        // An item with no numText uses the "Units_1" art with "_1"/plain suffixes; one with
        // numText uses "Units" with "_3"/"_2".
        if (!numText)
        {
            bgImage.sprite = Resources.Load<Sprite>("Units_1/" + unitType.ToString() + "_1");
            planImage.sprite = Resources.Load<Sprite>("Units_1/" + unitType.ToString());
        }
        else
        {
            bgImage.sprite = Resources.Load<Sprite>("Units/" + unitType.ToString() + "_3");
            planImage.sprite = Resources.Load<Sprite>("Units/" + unitType.ToString() + "_2");
        }
        // Word is the fallback, so any powerbadgesNum outside 0 to 2 reads the plan as a word
        // plan.
        ElementType eleType = ElementType.Word;
        switch (powerbadgesNum)
        {
            case 0:
                Debug.Log("单词");
                eleType = ElementType.Word;
                break;
            case 1:
                Debug.Log("对话");
                eleType = ElementType.Dialogue;
                break;
            case 2:
                Debug.Log("文章");
                eleType = ElementType.Paragraph;
                break;
        }
        // If the lookup throws, the fill is shown empty and Data.NewBookPlan is called, so a unit
        // with no plan record still displays.
        try
        {
            if (diaId==null||diaId=="")
            {
                planImage.fillAmount = Data.FindUnitPlan(gameType, eleType);
            }
            else
            {
                planImage.fillAmount = Data.FindUnitPlan(gameType, eleType, diaId);
            }
            
        }
        catch (Exception)
        {
            planImage.fillAmount = 0;
            Data.NewBookPlan();
        }
        
    }

    /// <summary>
    /// When numText is set, the item always loads and launches. Otherwise an extend item with a
    /// non-word badge opens the extend list instead of loading anything.
    /// </summary>
    public void onButtonClicked()
    {
        if (numText)
        {
            PageManager.Get.loadBookPanel.SetActive(true);
            StartCoroutine(onButtonClick());
        }
        else if (isExtend)
        {
            if (powerbadgesNum == 0)
            {
                PageManager.Get.loadBookPanel.SetActive(true);
                Director.isExtend = true;
                StartCoroutine(onButtonClick());
            }
            else
            {
                // The badge and game type are published to Data before InitExtend, which reads
                // from Data rather than from this item.
                Data.powerbadgesNum = powerbadgesNum;
                Data.gameType = gameType;
                unitPanel.InitExtend();
            }
        }
        else
        {
            PageManager.Get.loadBookPanel.SetActive(true);
            StartCoroutine(onButtonClick());
        }

    }

    /// <summary>
    /// The fixed waits between the bundle loads and the dispatch give the word and book bundles
    /// time to load. The book bundle name joins course id, chosen version and chosen grade with
    /// underscores, so "c1", "v2", "g3" gives "c1_v2_g3".
    /// </summary>
    IEnumerator onButtonClick()
    {
        if (powerbadgesNum != 7)
        {
            AssetbundleManager.LoadWordBundle();
            yield return new WaitForSeconds(0.5f);
            AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
            yield return new WaitForSeconds(0.05f);
            Director.gameType = gameType;
        }

        switch (powerbadgesNum)
        {
            case 0:
                Debug.Log("单词");
                Data.InitTaskScoreData(0, unitType);
                Director.StartRun(Data.currentUnit, true);
                break;
            case 1:
                Debug.Log("对话");
                if (Data.courseObj.chosenversion != "BBC")
                {
                    // A listening dialogue on a non-BBC version needs keyboard input. Without it a
                    // confirm dialog appears and the loading panel is hidden, so nothing starts.
                    if (gameType == GameType.Listening&&!Director.keyboardEnter)
                    {
                        CoreEngine.Get.ConfirmDialog("练习此环节需要在设置页面打开键盘输入", () => { CoreEngine.Get.confirmDialog.SetActive(false); }, () => { return; }, false);
                        PageManager.Get.loadBookPanel.SetActive(false);
                    }
                    else
                    {
                        if (diaId != "" && diaId != null)
                        {
                            if (!isExtend)
                            {
                                // The dialogue's position in the unit is passed 1-based, so the
                                // third id gives 3. An id not in the list gives IndexOf -1 plus 1,
                                // that is 0. Extend items skip score setup.
                                Data.InitTaskScoreData(0, unitType, Data.bookWordData.units[Data.currentUnit].dialogueids.IndexOf(diaId) + 1);
                            }
                        }
                        else
                        {
                            Data.InitTaskScoreData(0, unitType, 1);
                        }
                        Director.StartRun(Data.currentUnit, false, false, true, false, diaId);
                    }
                }
                else
                {
                    // BBC dialogues always take this path with mode 1, whatever the game type or
                    // keyboard setting.
                    Data.InitTaskScoreData(1, unitType, Data.bookWordData.units[Data.currentUnit].dialogueids.IndexOf(diaId) + 1);
                    Director.StartBBCRun(diaId);
                }
                break;
            case 2:
                Debug.Log("文章");
                if (diaId != "" && diaId != null)
                {
                    if (!isExtend)
                    {
                        Data.InitTaskScoreData(0, unitType, Data.bookWordData.units[Data.currentUnit].paragraphids.IndexOf(diaId) + 1);
                    }
                }
                else
                {
                    Data.InitTaskScoreData(0, unitType, 1);
                }
                Director.StartRun(Data.currentUnit, false, true, false, false, diaId);
                break;
            case 3:
                Debug.Log("体检");
                // The check stores isBefor globally and passes Director the word list, the single
                // book-bundle name, and random words and sentences.
                Data.isBefore = isBefor;
                Data.InitTaskScoreData(0, unitType);
                List<string> str1 = Data.GetWordCheckerList();
                List<string> str2 = new List<string>();
                str2.Add(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                Director.InitWordCheckerData(str1, str2, Data.GetRandomWords(), Data.GetBookRandomSentencen(), true);
                break;
            case 4:
                Debug.Log("语法测验");
                Data.isGERExam = true;
                Data.isBefore = isBefor;
                Data.InitExplainScoreData(isBefor);
                Data.InitTaskScoreData(1, unitType);
                Director.InitGerExam();
                break;
            case 5:
                Debug.Log("语法学习");
                // When schedule is set, grammar study opens only if is_end is 1. Otherwise the
                // panel's hint is shown and loading is hidden.
                if (schedule != "" && schedule != null)
                {
                    if (is_end == 1)
                    {
                        ExplainManager.startPage = "1";
                        Director.InitGer();
                    }
                    else
                    {
                        unitPanel.hintObj.SetActive(true);
                        PageManager.Get.loadBookPanel.SetActive(false);
                    }
                }
                else
                {
                    ExplainManager.startPage = "1";
                    Director.InitGer();
                }
                break;
            case 6:
                Debug.Log("语法练习");
                // Practice shares InitGerExam with case 4, but clears the exam flag and always
                // initialises explanation scores with true.
                Data.isGERExam = false;
                Data.InitExplainScoreData(true);
                Data.InitTaskScoreData(1, unitType);
                Director.InitGerExam();
                break;
            case 7:
                Debug.Log("在线视频");
                Singleton<VideoManager>.Instance.name = diaId;
                if (Data.courseObj.chosenversion == "NCV")
                {
                    // The NCV version titles the video with the displayed name instead of the id.
                    Singleton<VideoManager>.Instance.name = nameText.text;
                }
                // EscapeURL encodes spaces as "+", which the Replace turns into "%20", so an id
                // "Unit 1" becomes "Unit%201.mp4". A literal plus is already "%2B" and is left as
                // it is.
                Singleton<VideoManager>.Instance.url = Constants.Video + Data.courseObj.chosenversion + "Video/" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade + "/" + UnityWebRequest.EscapeURL(diaId).Replace("+", "%20") + ".mp4";
                Debug.Log(Singleton<VideoManager>.Instance.url);
                Director.InitNcv();
                break;
            case 8:
                Debug.Log("范文");
                // Essays always run as speaking, overriding the gameType set before the switch.
                Director.gameType = GameType.Speaking;
                Director.StartEssayRun(Data.currentUnit, false, true, false, false, diaId);
                break;
            case 9:
                Debug.Log("文章");
                Director.StartRun(Data.currentUnit, false, true);
                break;
            case 10:
                Debug.Log("PPT");
                Data.onMEQData = meqData;
                Director.InitPPT();
                break;
        }
    }

    /// <summary>
    /// Counts mastered items for word, dialogue and paragraph badges only; other badges leave the
    /// counters as they are and only hit the ring logic below.
    /// </summary>
    public void UnitGrasp()
    {
        // The check mark container starts hidden and is shown again only at full mastery.
        scoreImage.transform.parent.gameObject.SetActive(false);
        switch (powerbadgesNum)
        {
            case 0:
                // Words count one each; dialogues and paragraphs count their lines or sentences,
                // with the mastered count coming from Director.FindGraspNum.
                bookNum = Data.bookWordData.units[Data.currentUnit].words.Count;
                foreach (string s in Data.bookWordData.units[Data.currentUnit].words)    //运用foreach遍历发放每个数组元素
                {
                    if (Director.FindWordGraspNum(s,gameType))
                    {
                        planNum++;
                    }
                } 
                rateText.text = "掌握量：" + planNum + "/" + bookNum;
                break;
            case 1:
                if (diaId == null || diaId == "")
                {
                    foreach (string idName in Data.bookWordData.units[Data.currentUnit].dialogueids)    //运用foreach遍历发放每个数组元素
                    {
                        DialogueObj dialogueObj = Data.FindDialogue(idName);
                        bookNum += dialogueObj.lines.Count;
                        planNum += Director.FindGraspNum(idName, ElementType.Dialogue, gameType);
                    }
                }
                else
                {
                    DialogueObj dialogueObj = Data.FindDialogue(diaId);
                    bookNum += dialogueObj.lines.Count;
                    planNum += Director.FindGraspNum(diaId, ElementType.Dialogue, gameType);
                }
                rateText.text = "掌握量：" + planNum + "/" + bookNum;
                break;
            case 2:
                if (diaId == null || diaId == "")
                {
                    foreach (string idName in Data.bookWordData.units[Data.currentUnit].paragraphids)    //运用foreach遍历发放每个数组元素
                    {
                        ParagraphData.ParagraphObj paragraphObj = Data.FindParagraphData(idName);
                        bookNum += paragraphObj.sentences.Count;
                        planNum += Director.FindGraspNum(idName, ElementType.Paragraph, gameType);
                    }
                }
                else
                {
                    ParagraphData.ParagraphObj paragraphObj = Data.FindParagraphData(diaId);
                    bookNum += paragraphObj.sentences.Count;
                    planNum += Director.FindGraspNum(diaId, ElementType.Paragraph, gameType);
                }
                rateText.text = "掌握量：" + planNum + "/" + bookNum;
                break;
        }
        // With a zero total the ring stays unchanged and the counter text stays as set above.
        if (bookNum != 0)
        {
            float plan = (float)planNum / (float)bookNum;
            // Nothing mastered and no stored plan progress means the counter text is cleared and
            // the ring stays hidden.
            if (plan <= 0 && planImage.fillAmount<=0)
            {
                rateText.text = "";
                return;
            }
            scoreText.text = "";
            // The ratio is capped at 1, so 12 of 10 shows a full ring and the check mark.
            if (plan >= 1)
            {
                plan = 1;
                scoreText.text = "√";
                scoreImage.transform.parent.gameObject.SetActive(true);
            }
            rateImage.transform.parent.gameObject.SetActive(true);
            // The colour comes from the percentage, so 6 of 10 passes 60.
            scoreImage.color = Tools.GetScoreColor(plan * 100);
            rateImage.fillAmount = plan;
        }

    }
}
