/*
 * Drives one task row in a task panel. Init fills the row's labels, background sprite, time and
 * score from a TaskStructObj, and SetUnitType maps the row's tag, book name and mold2 to a
 * UnitType. SetAB then decides whether the row shows a download button or an update button for the
 * book's local .ab file. A tap goes through onButtonClicked, which runs its gate checks, shows the
 * loading panel and starts the onButtonClick coroutine; that coroutine writes shared static state
 * on Data, Director, ExplainManager and ExaminationManager, then opens the module for the unit
 * type. Downloads report progress into planText and planImage and hand a bool error flag back to
 * SetAB's callbacks. Init must run before any tap, because unitType, dayItem and bookName are only
 * set there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Jing.Net;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.Networking;
using UnityEngine.UI;

public class TaskItem : MonoBehaviour
{
    
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI rateText;
    public TextMeshProUGUI tagText;
    public Image tagImage;
    public Image bgImage;
    public Image timeImage;
    public Image rateImage;
    public Sprite timeSprite;
    public Sprite timeOkSprite;
    public Button DownloadButton;
    public Button UpdateButton;
    public GameObject todayImage;
    public GameObject noTodayImage;
    /// <summary>
    /// Source record for this row, assigned in Init; every display, download and launch decision
    /// reads its tag, book_id, unit, mold, mold2 and dialogue_index.
    /// </summary>
    public TaskStructObj taskStructObj;
    /// <summary>
    /// Chosen by SetUnitType; it picks the background sprite, the card check in ClassOK and the
    /// case that runs in onButtonClick. A tag that no SetUnitType branch handles leaves the
    /// previous value.
    /// </summary>
    public UnitType unitType;
    public TaskPanel taskPanel;
    /// <summary>
    /// Seconds, either the estimated or the spent time depending on which branch Init or
    /// SetUnitType takes; the label shows it divided by 60.
    /// </summary>
    public int time;
    /// <summary>
    /// Set by Init or InitisToday; onButtonClicked refuses to open the task while it is false.
    /// </summary>
    private bool isToday = false;

    /// <summary>
    /// Download progress bar, fed values from 0 to 1 by Update and by the download coroutines.
    /// </summary>
    public Slider planImage;
    public GameObject endButton;
    public TextMeshProUGUI planText;
    public TextMeshProUGUI hintText;
    public GameObject downImage;
    /// <summary>
    /// Stops a second download from starting when the button is tapped again; each download
    /// callback resets it, on success and on error.
    /// </summary>
    private bool isDownload;
    /// <summary>
    /// Group that holds this row; onButtonClicked reads its first row, and InitTaskScoreData takes
    /// the task id from its taskObj, so it must be set before a tap.
    /// </summary>
    private DayItem dayItem;
    /// <summary>
    /// Set only on the 纳米级 path of SetUnitType; it names the bundle for SetAB and is parsed again
    /// by the NANISCALEGRAMMAR case.
    /// </summary>
    private string bookName;

    private void Start()
    {
        
    }

    /// <summary>
    /// Mirrors the WWW started by DownLoadAssetsWithDependencies2Local, and only while that request
    /// is still running. A progress of 0.437 shows 43% because the int cast truncates.
    /// </summary>
    void Update()
    {
        if (downloadOperation!=null && !downloadOperation.isDone)
        {
            planImage.value = downloadOperation.progress;
            planText.text = (int)(downloadOperation.progress * 100) + "%";
        }
    }

    /// <summary>
    /// SetUnitType runs first because it sets unitType, which InitSprite later uses to build the
    /// sprite path, and it can also set the time and score widgets for 智能复习 rows, which the block
    /// below skips. For other tags, code 0 hides the score badge and shows the estimated time. Any
    /// other code shows the spent time plus a score or a mastery rate. For example, 150 seconds
    /// displays as "2.5min".
    /// </summary>
    internal void Init(TaskStructObj item,DayItem pDayItem, bool pIsToday,bool isRecord=false)
    {
        taskStructObj = item;
        dayItem = pDayItem;
        isToday = pIsToday;
        SetUnitType();
        if(taskStructObj.tag != "智能复习")
        {
            if (item.code == 0)
            {
                // The badge container is two levels above scoreText, and its Image parent carries
                // the score colour.
                scoreText.transform.parent.parent.gameObject.SetActive(false);
                timeImage.sprite = timeSprite;
                time = taskStructObj.estimated_time;
                timeText.text = (item.estimated_time / 60.0).ToString("f1") + "min";
            }
            else
            {
                // 教材掌握 rows and 国际播报员 course rows show a mastery fraction through InitRate; every
                // other row shows a whole-number score tinted by Tools.GetScoreColor.
                if (taskStructObj.tag == "教材掌握")
                {    
                        InitRate();
                        
                }
                else if (taskStructObj.tag == "课程" && taskStructObj.book_name == "国际播报员")
                {
                    InitRate();
                }
                else
                {
                    // The cast to int truncates the score, so 87.9 displays as "87".
                    scoreText.text = ((int)taskStructObj.score) + "";
                    scoreText.transform.parent.GetComponent<Image>().color = Tools.GetScoreColor(taskStructObj.score);
                    scoreText.transform.parent.parent.gameObject.SetActive(true);
                }
           
                timeImage.sprite = timeOkSprite;
                timeText.text = (item.spend_time / 60.0).ToString("f1") + "min"; 
                time = item.spend_time;
            }
        }
        InitSprite(isToday,isRecord);
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }

    /// <summary>
    /// Parses rate as "a/b" after trimming. With "3/4", per is 0.75: the badge is hidden, the rate
    /// bar fills to 0.75 and the label reads 掌握量：3/4. With "5/4", per is clamped to 1, so the badge
    /// shows √, tinted as a score of 100. When b is 0, per stays 0 and the badge is hidden. A null
    /// or empty rate falls back to the numeric score and does not change the badge's visibility.
    /// </summary>
    void InitRate()
    {
        if (taskStructObj.rate != null && (taskStructObj.rate!=""))
        {
            string[] r = taskStructObj.rate.Trim().Split('/');
            
            int a = int.Parse(r[0]);
            int b = int.Parse(r[1]);
            scoreText.text = "";
            var per = 0f;
            // Guards the division, so a zero total gives 0 progress rather than a float infinity
            // or NaN.
            if (b > 0)
            {
                per =(float)a/b;
            }
            if (per >= 1)
            {
                per = 1;
                scoreText.text = "√";
                scoreText.transform.parent.GetComponent<Image>().color = Tools.GetScoreColor(per * 100);
            }
            else
            {
                scoreText.transform.parent.parent.gameObject.SetActive(false);                                         
            }
            rateText.text = "掌握量：" + a + "/" + b;
            rateImage.fillAmount = per;
            // The rate bar's container is shown only when a rate string was present.
            rateImage.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            scoreText.text = ((int)taskStructObj.score) + "";
            scoreText.transform.parent.GetComponent<Image>().color = Tools.GetScoreColor(taskStructObj.score);
        }
    }

    /// <summary>
    /// Branches on the tag, then on book_name or book_id, to set unitType, the title and the tag
    /// label. The branches that reach SetAB also decide the download or update button state for
    /// this row.
    /// </summary>
    void SetUnitType()
    {
        if(taskStructObj.tag == "教材掌握")
        {    
            // Three fixed 教材掌握 books map straight to their own unit types and never call SetAB.
            if (taskStructObj.book_name == "26字母正音")
            {
                unitType = UnitType.LETTERS;
                nameText.text = taskStructObj.book_name;
                tagText.text = "课内基础";

            }
            else if (taskStructObj.book_name == "发音全球通")
            {
                unitType = UnitType.IPA;
                nameText.text = taskStructObj.book_name;
                tagText.text = "课内基础";

            }
            else if (taskStructObj.book_name == "国际音标示范")
            {
                unitType = UnitType.IPAVIDEO;
                nameText.text = taskStructObj.book_name;
                tagText.text = "课内基础";
            }
            else
            {
                // mold2 must match a TaskMold member name exactly, or Enum.Parse throws. The cast
                // to UnitType keeps the member's underlying integer, so the TaskMold number
                // chooses the UnitType.
                TaskMold taskMold = (TaskMold) Enum.Parse(typeof(TaskMold), taskStructObj.mold2);
                unitType = (UnitType)taskMold;

                string dialogueIndex = "";
                // A non-negative dialogue_index appends the first three characters of mold to the
                // title, so mold needs at least three characters in that case.
                if (taskStructObj.dialogue_index >= 0)
                {
                    dialogueIndex = " " + taskStructObj.mold.Substring(0, 3);
                }
                // Book ids containing PDF use the 级 suffix, the others 年级. For example, grade "3"
                // with unit "Unit 1" gives "3年级Unit 1" followed by a newline and the optional mold
                // prefix.
                if (taskStructObj.book_id.Contains("PDF"))
                {
                    nameText.text = taskStructObj.grade +"级" + taskStructObj.unit +"\n" + dialogueIndex;
                }
                else
                {
                    nameText.text = taskStructObj.grade + "年级" + taskStructObj.unit +"\n" + dialogueIndex;
                }



                // The label defaults to the TaskMold member name; the two members below are
                // relabelled.
                tagText.text = taskMold.ToString();
                if (taskMold == TaskMold.重点提炼)
                {
                    tagText.text = "培优测试";
                }
                if (taskMold == TaskMold.综合测验)
                {
                    tagText.text = "单元测试";
                }
                // The bundle for these rows is named after the whole book_id.
                SetAB(taskStructObj.book_id);


            }
        }
        else if (taskStructObj.tag == "课程")
        {
            // 完形填空 rows get CLOZE and skip SetAB, so their download and update buttons keep
            // whatever state they already had.
            if (!taskStructObj.book_name.Equals("完形填空"))
            {
                if (!taskStructObj.book_id.Contains("纳米级"))
                {
                    TaskMold taskMold = (TaskMold) Enum.Parse(typeof(TaskMold), taskStructObj.mold2);
                    unitType = (UnitType) taskMold;
                    
                    // Only 语法 and 国际播报员 set the title and tag label here; other course books keep
                    // the labels the row already had.
                    if (taskStructObj.book_name == "语法")
                    {
                        nameText.text = taskStructObj.mold2 + "\n" + taskStructObj.unit;
                        tagText.text = "<#046E00>" + taskStructObj.book_name + "</color>";
                    }
                    else if (taskStructObj.book_name == "国际播报员")
                    {
                        string dialogueIndex = "";
                        if (taskStructObj.dialogue_index >= 0)
                        {
                            dialogueIndex = " " + taskStructObj.mold.Substring(0, 3);
                        }

                        nameText.text = "第" + taskStructObj.grade + "册" + taskStructObj.unit +
                                        "\n" + dialogueIndex;
                        tagText.text = "<#820000>" + taskStructObj.book_name + "</color>";
                    }

                    SetAB(taskStructObj.book_id);
                }
                else
                {
                    // Book ids containing 纳米级 take the bundle name from
                    // Data.FindMsarerGrammarName, looked up by unit; a book_id containing 小学
                    // selects the Primary grade list, anything else JuniorHigh.
                    nameText.text = taskStructObj.book_id + " " + taskStructObj.mold2;
                    tagText.text = "<#956700>纳米级语法</color>";
                    unitType = UnitType.NANISCALEGRAMMAR;
                    if (taskStructObj.book_id.Contains("小学"))
                    {
                        bookName = Data.FindMsarerGrammarName(taskStructObj.unit, Constants.GradeType.Primary);
                    }
                    else
                    {
                        bookName = Data.FindMsarerGrammarName(taskStructObj.unit, Constants.GradeType.JuniorHigh);
                    }

                    // The resolved grammar name, not book_id, names the .ab file. The same field
                    // later feeds the NANISCALEGRAMMAR launch.
                    SetAB(bookName);
                }
            }
            else
            {
                unitType = UnitType.CLOZE;

                nameText.text = taskStructObj.unit;
                tagText.text = "<#820000>" + taskStructObj.book_name + "</color>";
            }
            
        }
        else if (taskStructObj.tag == "智能复习")
        {
            unitType = UnitType.REVIEW;
            tagText.text = "<#530192>" + taskStructObj.tag + "</color>";
            
            // A 智能复习 row counts as unfinished while spend_time is zero or negative. Unfinished
            // rows show the estimated time; finished rows show a level text from
            // Tools.GetScoreLevel and the spent time.
            if (taskStructObj.spend_time<=0)
            {
                scoreText.transform.parent.parent.gameObject.SetActive(false);
                timeImage.sprite = timeSprite;
                time = taskStructObj.estimated_time;
                timeText.text = (taskStructObj.estimated_time / 60.0).ToString("f1") + "min";
            }
            else
            {
                scoreText.text = Tools.GetScoreLevel(taskStructObj.score,false);
                scoreText.transform.parent.parent.gameObject.SetActive(true);
                scoreText.transform.parent.GetComponent<Image>().color = Tools.GetScoreColor(taskStructObj.score);
                timeImage.sprite = timeOkSprite;
                timeText.text = (taskStructObj.spend_time / 60.0).ToString("f1") + "min"; 
                time = taskStructObj.spend_time;

            }

        }
        else if (taskStructObj.tag == "模拟考场")
        {
            unitType = UnitType.EXAM;
            
            // A null or empty unit with a dashed book name puts the first segment on its own line
            // and joins the rest with no dash. For example, "A-B-C" becomes "A" then a newline
            // then "BC". A non-empty unit shows the name unchanged.
            if ((taskStructObj.unit == "" || taskStructObj.unit == null))
            {
                if(taskStructObj.book_name.Contains("-")){
                    string[] nameData = taskStructObj.book_name.Split('-');
                    nameText.text = nameData[0]+"\n";
                    for(int i=1;i<nameData.Length;i++){
                        nameText.text = nameText.text+ nameData[i];
                    }
                }else{
                    nameText.text = taskStructObj.book_name;
                }
            }
            else
            {
                nameText.text = taskStructObj.book_name;
            }
            tagText.text = "<#530192>" + taskStructObj.tag + "</color>";

        }
        else if (taskStructObj.tag == "智阅读")
        {

            unitType = UnitType.WITREAD;

            // 智阅读 rows show the grade string as the title; the WITREAD launch and ClassOK later
            // read its fourth character.
            nameText.text = taskStructObj.grade;
            tagText.text = "<#046E00>" + taskStructObj.tag + "</color>";
        }
        else if (taskStructObj.tag == "单词教练")
        {
            unitType = UnitType.WORDCOACH;

            nameText.text = taskStructObj.unit+"-"+taskStructObj.mold;
            tagText.text = taskStructObj.tag;
        }
    }

    /// <summary>
    /// Looks for Data.filePath/&lt;lowercased name&gt;.ab. If the file is missing, only the
    /// download button is shown. If it exists and the local version differs from the server's, only
    /// the update button is shown. If it exists and the versions match, both are hidden.
    /// RemoveAllListeners runs before each AddListener so that re-running SetAB on the same row
    /// does not stack several download handlers on one button.
    /// </summary>
    void SetAB(string tBookName)
    {
        string lowerName = Tools.ToLower(tBookName);
        string ABPath = Data.filePath + "/" + lowerName + ".ab";
        FileInfo fileInfo = new FileInfo(ABPath);
        if (!fileInfo.Exists)
        {
            string bookName = Tools.ToLower(lowerName);
            // Captured by the click handler, which writes the server's version into it once the
            // download succeeds.
            VersionDataObj bookSersion = Data.FindVersion(bookName);
            DownloadButton.onClick.RemoveAllListeners();
            DownloadButton.onClick.AddListener(() =>
            {
                if (!isDownload)
                {
                    isDownload = true;
                    hintText.text = "正在下载...";
                    planText.text = "0%";
                    planImage.value = 0;
                    downImage.SetActive(true);
                    endButton.SetActive(false);
                    downImage.SetActive(true);
                     string downloadPath = Data.filePath ;

                // The callback's bool is true on failure, matching the isError value that
                // DownloadPatchSupportResume passes.
                StartCoroutine(DownloadPatchSupportResume(Constants.DownloadURL, bookName + ".ab", downloadPath,
                        (bool b) =>
                        {
                            if (b)
                            {
                                isDownload = false;
                                // On failure, isDownload is reset so the user can tap again, and
                                // the button stays visible.
                                CoreEngine.Get.ConfirmDialog("下载出错，请重试", () => { CoreEngine.Get.confirmDialog.SetActive(false); }, () => { }, false);
                            }
                            else
                            {
                                // Copies the server's version into the local record and saves it,
                                // so the next SetAB finds matching versions and hides the update
                                // button.
                                bookSersion.version = Data.serverVersionData.Findversion(bookName).version;
                                Data.SaveVersionData();
                                planText.text = "100%";
                                planImage.value = 1f;
                                isDownload = false;
                                hintText.text = "已下载";
                                endButton.SetActive(true);
                                DownloadButton.gameObject.SetActive(false);
                                // Other rows with the same book_id also lose their buttons,
                                // because they point at the file just downloaded.
                                upDateAB();
                                // If AssetbundleManager still records this bundle name, the record
                                // is cleared. Both names are compared in lower case.
                                if (AssetbundleManager.BookName!=null &&AssetbundleManager.BookName != "" &&
                                    Tools.ToLower(AssetbundleManager.BookName).Equals(bookName))
                                {
                                    AssetbundleManager.BookName = "";
                                }
                            }
                            
                        }));
                }
            });
            DownloadButton.gameObject.SetActive(true);
            return;
        }else
        {
            DownloadButton.gameObject.SetActive(false);
            string bookName = Tools.ToLower(lowerName);
            VersionDataObj bookSersion = Data.FindVersion(bookName);
            // Compares the version strings for this bundle name in the local and server version
            // data; any difference counts as an update.
            if (bookSersion.version !=  Data.serverVersionData.Findversion(bookName).version)
            {
                UpdateButton.onClick.RemoveAllListeners();
                UpdateButton.onClick.AddListener(() =>
                {
                    if (!isDownload)
                    {
                        isDownload = true;
                        planText.text = "0%";
                        hintText.text = "正在下载...";
                        planImage.value = 0;
                        downImage.SetActive(true);
                        endButton.SetActive(false);
                        downImage.SetActive(true);
                        string downloadPath = Data.filePath;
                        StartCoroutine(DownloadPatchSupportResume(Constants.DownloadURL, bookName + ".ab", downloadPath,
                            (bool b) =>
                            {
                                if (b)
                                {
                                    isDownload = false;
                                    // Re-running SetAB after a failed update lets it re-check the
                                    // file. DownloadPatchSupportResume deletes the old file before
                                    // the request and deletes the partial file on error, so the
                                    // re-check finds no file and switches the row to its download
                                    // button.
                                    SetAB(bookName);
                                    CoreEngine.Get.ConfirmDialog("下载出错，请重试", () => { CoreEngine.Get.confirmDialog.SetActive(false); }, () => { }, false);
                                }
                                else
                                {
                                    bookSersion.version = Data.serverVersionData.Findversion(bookName).version;
                                    Data.SaveVersionData();
                                    planText.text = "100%";
                                    hintText.text = "已下载";
                                    planImage.value = 1f;
                                    isDownload = false;
                                    endButton.SetActive(true);
                                    UpdateButton.gameObject.SetActive(false);
                                    upDateAB();
                                    if (AssetbundleManager.BookName!=null && AssetbundleManager.BookName != "" &&
                                        Tools.ToLower(AssetbundleManager.BookName).Equals(bookName))
                                    {
                                        AssetbundleManager.BookName = "";
                                    }
                                }
                                
                            }));
                    }
                });
                UpdateButton.gameObject.SetActive(true);
                return;
            }
        }
        
        // Reached only when the file exists and the versions match, so both buttons end up hidden.
        UpdateButton.gameObject.SetActive(false);
    }

	/// <summary>
	/// Walks every row of every day in taskPanel and hides both buttons on rows whose book_id
	/// equals this row's. It matches on book_id, not on the bundle name that was downloaded.
	/// </summary>
	void upDateAB(){
		foreach(DayItem e in taskPanel.dayItems){
			foreach(TaskItem t in e.taskItems){
				if(t!=this){
					if(t.taskStructObj.book_id == taskStructObj.book_id){
						t.UpdateButton.gameObject.SetActive(false);
						t.DownloadButton.gameObject.SetActive(false);
					}
				}
			}
		}
	}

    /// <summary>
    /// Estimates seconds for the row's unit from local book data. Word modes give 10 per word, so
    /// 12 words gives 120. Dialogue and passage modes multiply Data.FingBookTime by the number of
    /// lines or sentences, using a 1-based dialogue_index. Any other type gives FingBookTime × 10 +
    /// 200. The result stays 0 when the unit is not found, or when a dialogue or passage row has
    /// dialogue_index 0 or less.
    /// </summary>
    int GetBookTime()
    {
        var book = Data.LoadBookData(taskStructObj.book_id);
        var time = 0;
        var index = book.units.IndexOf(book.FindUnit(taskStructObj.unit));
        if (index>=0)
        {
            if (unitType == UnitType.WORDLISTENING ||
                unitType == UnitType.WORDREADING || unitType == UnitType.WORDSPEAKING)
            {
                time = 10*book.units[index].words.Count;
            }else if (unitType == UnitType.DIALOGUELISTENING||
               unitType == UnitType.DIALOGUEREADING || unitType == UnitType.DIALOGUESPEAKING)        
        {
            if (taskStructObj.dialogue_index > 0)
            {
                // dialogue_index is 1-based, so index 1 reads dialogueids[0].
                var dialogue = Data.FindDialogue(book.units[index].dialogueids[taskStructObj.dialogue_index - 1]);
                time = (int) Data.FingBookTime(taskStructObj.book_id)  * dialogue.lines.Count;
            }
        }else if (unitType == UnitType.PASSAGELISTENING ||
                     unitType == UnitType.PASSAGEREADING || unitType == UnitType.PASSAGESPEAKING)
       {
           if (taskStructObj.dialogue_index > 0)
           {
                var paragraph = Data.FindParagraphData(book.units[index].paragraphids[taskStructObj.dialogue_index - 1]);
                time = (int) Data.FingBookTime(taskStructObj.book_id)  * paragraph.sentences.Count;
           }
        }else
         {
             time = (int) Data.FingBookTime(taskStructObj.book_id)  * 10+200;
         }
        }
        return time;
    }
    
    /// <summary>
    /// The background is loaded from Resources at "Units/" plus the enum name, for example
    /// "Units/WORDSPEAKING", since dialogueIndex stays empty. isCode shows either the today marker
    /// or the not-today marker, and isRecord toggles the tag image.
    /// </summary>
    void InitSprite(bool isCode,bool isRecord)
    {

        string dialogueIndex = "";

        bgImage.sprite = Resources.Load<Sprite >("Units/" + unitType + dialogueIndex);
        tagImage.gameObject.SetActive(isRecord);
        todayImage.SetActive(isCode);
        noTodayImage.SetActive(!isCode);

    }

    /// <summary>
    /// Lets the panel move the today flag to another row after Init without rebuilding that row.
    /// </summary>
    public void InitisToday(bool pIsToday)
    {
        isToday = pIsToday;
        todayImage.SetActive(isToday);
        noTodayImage.SetActive(!isToday);
    }
    
    
    
    /// <summary>
    /// Checks run in a fixed order, and each failure shows a one-button dialog and returns before
    /// the loading panel appears. The checks are: the row is today's, ClassOK grants access, a
    /// pending 智能复习 in the same day comes first, a finished 智能复习 is not reopened, and the book file
    /// is downloaded.
    /// </summary>
    public void onButtonClicked()
    {
        if (!isToday)
        {
            CoreEngine.Get.ConfirmDialog("请先完成上面的任务", () =>
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, () => { }, false);
            return;
        }

        if (!ClassOK())
        {
            CoreEngine.Get.ConfirmDialog("此课程未开通，或课程卡已过期", () =>
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, () => { }, false);
            return;
        }

        if (taskStructObj.tag != "智能复习")
        {
            // dayItem is tested through Unity's object bool, so a missing or destroyed DayItem
            // skips this check.
            if (dayItem)
            {
                // Only the first row of the day is inspected, so a 智能复习 row blocks the others only
                // when it sits at index 0 with spend_time exactly 0.
                if (dayItem.taskItems[0].taskStructObj.tag == "智能复习" && dayItem.taskItems[0].taskStructObj.spend_time == 0)
                {
                    CoreEngine.Get.ConfirmDialog("请先完成智能复习", () =>
                    {
                        CoreEngine.Get.confirmDialog.SetActive(false);
                    }, () => { }, false);
                    return;
                }
            }
          
            
        }
        else
        {

            if (taskStructObj.spend_time>0)
            {
                CoreEngine.Get.ConfirmDialog("该模块已经完成", () =>
                {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, () => { }, false);
                return;
            }
            
        }

        // The visible download button stands in for a missing .ab file. Rows whose SetUnitType
        // path never calls SetAB leave the button as it was, so for them this check depends on
        // that button's existing state.
        if(DownloadButton.gameObject.activeSelf){
						CoreEngine.Get.ConfirmDialog("当前课本未下载，请前往点击下载按钮下载", () =>
						{
							CoreEngine.Get.confirmDialog.SetActive(false);
						}, () => { }, false);
            return;
        }

        //设置加载界面

        PageManager.Get.loadBookPanel.SetActive(true);
        StartCoroutine(onButtonClick());
        
    }

    /// <summary>
    /// Loads the word bundle and waits half a second. It then builds the score record, marks
    /// Director.isTask, and dispatches on unitType. Most book-based cases share one pattern:
    /// ChangBook switches the course, version and grade from book_id; the bundle
    /// "courseid_version_grade" is loaded; a 0.05 s wait follows; and Data.currentUnit is found
    /// from the unit name.
    /// </summary>
    IEnumerator onButtonClick()
    {
        //单词拼读表加载

        AssetbundleManager.LoadWordBundle();

        yield return new WaitForSeconds(0.5f);
       
        InitTaskScoreData();
        Director.isTask = true;
        switch (unitType)
        {
           // 预测

            case UnitType.PRETEST:
                ChangBook();
                AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" +
                                                  Data.courseObj.chosenversion+"_"+Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                        
                yield return new WaitForSeconds(0.05f);
                // IndexOf gives -1 when FindUnit finds no unit matching the name.
                Data.currentUnit = Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(taskStructObj.unit));
                // The same PRETEST type serves two tags. 教材掌握 starts a word checker over the
                // current book, while 课程 starts the GER exam with isBefore true and
                // InitExplainScoreData(true).
                if (taskStructObj.tag=="教材掌握")
                {
                    Data.isBefore = false;
                    List<string> cList =
                        Data.GetWordCheckerList();
                    List<string> bList = new List<string>();
                    bList.Add(Data.courseObj.courseid + "_" +
                              Data.courseObj.chosenversion+"_"+Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                        
                    Director.InitWordCheckerData(cList, bList, Data.GetRandomWords(), Data.GetBookRandomSentencen(),true);
                        
                }
                else if (taskStructObj.tag == "课程")
                {
                    Data.isGERExam = true;
                    Data.isBefore = true;
                    Data.InitExplainScoreData(true);
                    Director.InitGerExam();
                }
              
                break;
            //单词跟读
            case UnitType.WORDSPEAKING:
                ChangBook();
                AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" +
                                                  Data.courseObj.chosenversion+"_"+Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                        
                yield return new WaitForSeconds(0.05f);
				Director.gameType = GameType.Speaking;
                Data.currentUnit =
                    Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(taskStructObj.unit));
                // Without a dialogue or paragraph id, InitPlanData loads the unit-level plan for
                // this game and element type.
                InitPlanData(Director.gameType,ElementType.Word);
                Director.StartRun(Data.currentUnit);
                        
                break;
            //单词听写
            case UnitType.WORDLISTENING:
                ChangBook();
                AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" +
                                                  Data.courseObj.chosenversion+"_"+Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                        
                yield return new WaitForSeconds(0.05f);
                        
				Director.gameType = GameType.Listening;
                Data.currentUnit =
                    Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(taskStructObj.unit));
                
                InitPlanData(Director.gameType, ElementType.Word);                       
                Director.StartRun(Data.currentUnit);
                    
                break;
            //单词阅读
            case UnitType.WORDREADING:
                ChangBook();
                AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" +
                                                  Data.courseObj.chosenversion+"_"+Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                        
                yield return new WaitForSeconds(0.05f);
                        
				Director.gameType = GameType.Reading;
                Data.currentUnit =
                    Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(taskStructObj.unit));
                
                InitPlanData(Director.gameType, ElementType.Word);              
                Director.StartRun(Data.currentUnit);
                   
                break;
            //#        对话跟读
            case UnitType.DIALOGUESPEAKING:
                ChangBook();
                AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" +
                                                  Data.courseObj.chosenversion+"_"+Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                        
                yield return new WaitForSeconds(0.05f);
                        
				Director.gameType = GameType.Speaking;
                Data.currentUnit =
                    Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(taskStructObj.unit));
                string  did ="";

                // dialogue_index is 1-based; 0 or less leaves did empty, so the plan lookup falls
                // back to the unit level.
                if (taskStructObj.dialogue_index > 0)
                {
                    did = Data.bookWordData.units[Data.currentUnit].dialogueids[
                        taskStructObj.dialogue_index - 1];
                }
                InitPlanData(Director.gameType, ElementType.Dialogue,did);
				// BBC courses run dialogue speaking through Director.StartBBCRun with only the
				// dialogue id; the other versions use StartRun.
				if (Data.courseObj.chosenversion != "BBC")
				{

					// Dialogue modes pass false, false, true, false before the id. The passage
					// modes below pass false, true, false, false, so the true value sits in a
					// different slot for each element type.
					Director.StartRun(Data.currentUnit,false,false,true,false, did);
				}
				else
				{
					Director.StartBBCRun(did);
				}
                break;
            //#        对话听写        
            case UnitType.DIALOGUELISTENING:
                ChangBook();
                AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" +
                                                  Data.courseObj.chosenversion+"_"+Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                        
                yield return new WaitForSeconds(0.05f);
                        
				Director.gameType = GameType.Listening;
                Data.currentUnit =
                    Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(taskStructObj.unit));
                did ="";

                if (taskStructObj.dialogue_index > 0)
                {
                    did = Data.bookWordData.units[Data.currentUnit].dialogueids[
                        taskStructObj.dialogue_index - 1];
                }
                        
                InitPlanData(Director.gameType, ElementType.Dialogue, did);
                        
                Director.StartRun(Data.currentUnit,false,false,true,false,did);
                break;
            //#        对话阅读    
            case UnitType.DIALOGUEREADING:
                ChangBook();
                AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" +
                                                  Data.courseObj.chosenversion+"_"+Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                        
                yield return new WaitForSeconds(0.05f);
                        
				Director.gameType = GameType.Reading;
                Data.currentUnit =
                    Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(taskStructObj.unit));
                did = "";

                if (taskStructObj.dialogue_index > 0)
                {
                    did = Data.bookWordData.units[Data.currentUnit].dialogueids[
                        taskStructObj.dialogue_index - 1];
                }
                        
                InitPlanData(Director.gameType, ElementType.Dialogue, did);
                        
                Director.StartRun(Data.currentUnit,false,false,true,false,did);

                break;
            //#        篇章跟读
            case UnitType.PASSAGESPEAKING:
                ChangBook();
                AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" +
                                                  Data.courseObj.chosenversion+"_"+Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                        
                yield return new WaitForSeconds(0.05f);
                        
				Director.gameType = GameType.Speaking;
                Data.currentUnit =
                    Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(taskStructObj.unit));
                string pid = "";

                if (taskStructObj.dialogue_index > 0)
                {
                    // Passages take their id from paragraphids, with the same 1-based
                    // dialogue_index.
                    pid = Data.bookWordData.units[Data.currentUnit].paragraphids[
                        taskStructObj.dialogue_index - 1];
                }
                        
                InitPlanData(Director.gameType, ElementType.Paragraph, pid);
                        
                Director.StartRun(Data.currentUnit,false,true,false,false,pid);

                break;
            //#        篇章阅读          
            case UnitType.PASSAGEREADING:
                ChangBook();
                AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" +
                                                  Data.courseObj.chosenversion+"_"+Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                        
                yield return new WaitForSeconds(0.05f);
                        
				Director.gameType = GameType.Reading;
                Data.currentUnit =
                    Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(taskStructObj.unit));
                pid = "";

                if (taskStructObj.dialogue_index > 0)
                {
                    pid = Data.bookWordData.units[Data.currentUnit].paragraphids[
                        taskStructObj.dialogue_index - 1];
                }
                        
                InitPlanData(Director.gameType, ElementType.Paragraph, pid);
                        
                Director.StartRun(Data.currentUnit,false,true,false,false,pid);

                break;
            //#        篇章听力          
            case UnitType.PASSAGELISTENING:
                ChangBook();
                AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" +
                                                  Data.courseObj.chosenversion+"_"+Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                        
                yield return new WaitForSeconds(0.05f);
                        
				Director.gameType = GameType.Listening;
                Data.currentUnit =
                    Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(taskStructObj.unit));
                pid = "";

                if (taskStructObj.dialogue_index > 0)
                {
                    pid = Data.bookWordData.units[Data.currentUnit].paragraphids[
                        taskStructObj.dialogue_index - 1];
                }
                Debug.Log(pid);    
                InitPlanData(Director.gameType, ElementType.Paragraph, pid);
                        
                Director.StartRun(Data.currentUnit,false,true,false,false,pid);
                break;
//评测                    
            case UnitType.EVALUATION:
                ChangBook();
                AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" +
                                                  Data.courseObj.chosenversion+"_"+Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                        
                yield return new WaitForSeconds(0.05f);
                Data.currentUnit = Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(taskStructObj.unit));
                // EVALUATION follows PRETEST, except that the 课程 branch sets isBefore to false and
                // calls InitExplainScoreData(false).
                if (taskStructObj.tag=="教材掌握")
                {
                    Data.isBefore = false;
                    List<string> cList =
                        Data.GetWordCheckerList();
                    List<string> bList = new List<string>();
                    bList.Add(Data.courseObj.courseid + "_" +
                              Data.courseObj.chosenversion+"_"+Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                        
                    Director.InitWordCheckerData(cList, bList, Data.GetRandomWords(), Data.GetBookRandomSentencen(),true);
                        
                }
                else if (taskStructObj.tag == "课程")
                {
                    Data.isGERExam = true;
                    Data.isBefore = false;
                    Data.InitExplainScoreData(false);
                    Director.InitGerExam();
                }
              
                break;
            //#        互动课堂
            case UnitType.INTERACTIVEVIDEO:
                ChangBook();
                AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" +
                                                  Data.courseObj.chosenversion+"_"+Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                        
                yield return new WaitForSeconds(0.05f);
                
                Data.currentUnit = Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(taskStructObj.unit));
                
                // Interactive lessons always start from page "1".
                ExplainManager.startPage = "1";
                        
                        
                Director.InitGer();
                break;
            // Unlike the other book cases, this one loads no bundle and has no wait before it
            // reads Data.bookWordData. It also sets isGERExam to false before starting the exam
            // flow.
            case UnitType.QUESTIONTRAINGING:
                ChangBook();
                Data.isGERExam = false;
                Data.currentUnit = Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(taskStructObj.unit));

                
                Data.InitExplainScoreData(true);
                Director.InitGerExam();
                break;
            case UnitType.REVIEW:
               
                // Takes the first 25 words, plus a second range starting at index 24, so index 24
                // appears in both lists; the list needs at least 29 entries for GetRange to
                // succeed. The book list holds only the 智能复习 tag and no sentences are passed.
                Director.InitWordCheckerData(Data.taskExamData.wordList.GetRange(0,25),new List<string>(){"智能复习"},Data.taskExamData.wordList.GetRange(24,5),new List<SentenceData>(),false);
                break;
          //#        试卷
            case UnitType.EXAM:
                // Uses the DownLoadImage object under Canvas to fetch the paper; it must exist in
                // the scene.
                Exam_DownLoadAssetsCtrl downLoadAssetsCtrl2 =GameObject.Find("Canvas").transform.Find("DownLoadImage")
                    .GetComponent<Exam_DownLoadAssetsCtrl>();
                downLoadAssetsCtrl2.InitSlider();
                downLoadAssetsCtrl2.gameObject.SetActive(true);
                // An empty unit loads the paper by book_id with Director.inExam set. Otherwise a
                // placeholder paper record with did "-1" and the book name is installed before the
                // download. Both failure callbacks hide the loading panel, show 试卷不存在 and clear
                // Director.isTask.
                if (taskStructObj.unit == "" || taskStructObj.unit == null)
                {
                    ExamManagerBase.Instance.isLookAnswer = false;
                    Director.inExam = true;
                    downLoadAssetsCtrl2.LoadPaper(taskStructObj.book_id,1, () =>
                    {
                        PageManager.Get.loadBookPanel.SetActive(false);
                        CoreEngine.Get.ConfirmDialog("试卷不存在", () =>
                        {
                            CoreEngine.Get.confirmDialog.SetActive(false);
                        }, () => { }, false);
                        Director.isTask = false;
                        Director.inExam = false;
                    });
                  
                    
                }
                else
                {
                    ExaminationPaperData examData = new ExaminationPaperData();
                    examData.did = "-1";
                    examData.tpName = taskStructObj.book_name;
                    ExaminationManager.Get.examinationPaperData = examData;
                    downLoadAssetsCtrl2.LoadExamInationPaper(taskStructObj.book_id,false,null,() =>
                    {
                        PageManager.Get.loadBookPanel.SetActive(false);
                        CoreEngine.Get.ConfirmDialog("试卷不存在", () =>
                        {
                            CoreEngine.Get.confirmDialog.SetActive(false);
                        }, () => { }, false);
                        Director.isTask = false;
                    });
                }
                break;
            //#智阅读
            case UnitType.WITREAD:
                PageManager.Get.loadBookPanel.SetActive(false);
                PageManager.Get.ChangePage(Constants.AppPage.WitRead);
                var witReadMainBar = PageManager.Get.witRead.GetComponentInChildren<WitRMainBar>();
                // The fourth character of grade must be a digit; for example, a grade whose fourth
                // character is '2' selects 2 on the 智阅读 bar.
                var grade = taskStructObj.grade[3];
                witReadMainBar.SelectCSE(int.Parse(grade.ToString()));
                break;
            case UnitType.WORDCOACH:
                // Opens the address in the external browser and hides the loading panel straight
                // away, since nothing inside the app loads.
                Application.OpenURL(new WWW("https://telradex.example/").url);
                PageManager.Get.loadBookPanel.SetActive(false);
                break;
            //#纳米级语法
            case UnitType.NANISCALEGRAMMAR:
                // bookName starts with GM, or PGM for 小学 books, and the next two characters give
                // the 1-based chapter; "GM05" reads grammar[4]. The loop finds mold either as a
                // sub entry name or inside a sub's sub2 list and records 1-based, two-digit
                // positions. If mold is the second sub2 item of the third sub, grammarName becomes
                // GM05-03-02.
                string index1String = "";
                string index2String = "";
                int index1 = 1;
                string grammarTagBefore = "GM";
                Data.gradeType = Constants.GradeType.JuniorHigh;
                if (taskStructObj.book_id.Contains("小学"))
                {
                    grammarTagBefore = "PGM";
                    Data.gradeType = Constants.GradeType.Primary;
                }

                string fileIndex1String = bookName.Substring(grammarTagBefore.Length, 2);
                Data.grammarData = Data.LoadMsarerGrammarList(Data.gradeType);
                foreach (var subObj in Data.grammarData.grammar[int.Parse(fileIndex1String)-1].sub)
                {
                    if (subObj.name == taskStructObj.mold)
                    {
                        index1String = index1.ToString("00");
                        // A match on the sub name itself leaves index2String empty, so grammarName
                        // has only two parts.
                        break;
                    }

                    int index2 = 1;
                    foreach (var sub2String in subObj.sub2)
                    {
                        if (sub2String == taskStructObj.mold)
                        {
                            index1String = index1.ToString("00");
                            index2String = index2.ToString("00");
                            break;
                        }
                        index2++;
                    }

                    // index1 is advanced after the sub2 search, but index1String was already
                    // captured before the increment, so it keeps the matching position.
                    index1++;
                    if (index2String != "")
                    {
                        break;
                    }

                }

                ExplainManager.startPage = "1";

                if (index2String == "")
                {
                    ExplainManager.grammarName = grammarTagBefore + fileIndex1String + "-" + index1String;
                    ExplainManager.grammarTag = Data.grammarData.grammar[int.Parse(fileIndex1String)-1].sub[int.Parse(index1String)-1].name;
                }
                else
                {
                    ExplainManager.grammarName = grammarTagBefore + fileIndex1String + "-" + index1String + "-" + index2String;
                    ExplainManager.grammarTag = Data.grammarData.grammar[int.Parse(fileIndex1String)-1].sub[int.Parse(index1String)-1].sub2[int.Parse(index2String)-1];
                }
                PageManager.Get.loadBookPanel.SetActive(true);

                // The bundle is loaded by the grammar file name taken from SetUnitType, not by
                // book_id.
                AssetbundleManager.LoadBookBundle(bookName);
                
                Director.InitGeammar();
                break;
            //#单元检测
            case UnitType.UNITTESTING:

                ChangBook();
                Data.currentUnit = Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(taskStructObj.unit));
                // Selects the basic book for the current grade type, version and grade, then takes
                // its unit at the same index as the word-book unit, so both books must order their
                // units alike.
                Data.openBasicBook =
                    Data.FindBasicBook((int) Data.gradeType, Data.courseObj.chosenversion,
                        Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                Data.openBasicBookUnit = Data.openBasicBook.unit[Data.currentUnit];

                Exam_DownLoadAssetsCtrl downLoadAssetsCtrl3 =GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
                downLoadAssetsCtrl3.InitSlider();
                downLoadAssetsCtrl3.gameObject.SetActive(true);
                        
                ExaminationManager.Get.examinationPaperData = new ExaminationPaperData();
                ExaminationManager.Get.examinationPaperData.tpName = taskStructObj.book_name +" "+taskStructObj.unit + " 单元测试";
                // The record is cleared so the exam opens as a new attempt for this paper.
                ExaminationManager.Get.examinationRecordData = null;
                downLoadAssetsCtrl3.LoadBasicBookExam();
                break;
          //#培优测试
            case UnitType.KEYPOTINT:
                ChangBook();
                        
                Data.currentUnit = Data.bookWordData.units.IndexOf(Data.bookWordData.FindUnit(taskStructObj.unit));
                                
                Data.openBasicBook = Data.FindBasicBook((int)Data.gradeType,Data.courseObj.chosenversion,Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
                Data.openBasicBookUnit = Data.openBasicBook.unit[Data.currentUnit];
                        
                Exam_DownLoadAssetsCtrl downLoadAssetsCtrl4 =GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
                downLoadAssetsCtrl4.InitSlider();
                downLoadAssetsCtrl4.gameObject.SetActive(true);
                        
                ExaminationManager.Get.examinationPaperData = new ExaminationPaperData();
                ExaminationManager.Get.examinationPaperData.tpName = taskStructObj.book_name +" "+taskStructObj.unit + " 培优测试";
                ExaminationManager.Get.examinationRecordData = null;
                        
                // The unit's words are joined with underscores for the download request; for
                // example, cat and dog become "cat_dog".
                BookWordData.UnitWordStruct tmpUnit = Data.bookWordData.units[Data.currentUnit];
                string words = "";
                foreach (var word in tmpUnit.words)
                {
                    words = words + word + "_";
                }

                words = words.TrimEnd('_');
                downLoadAssetsCtrl4.LoadBasicBookEmphasis(words);
                break;
            //#完形填空
            case UnitType.CLOZE:
                Exam_DownLoadAssetsCtrl downLoadAssetsCtrl5 =GameObject.Find("Canvas").transform.Find("DownLoadImage")
                    .GetComponent<Exam_DownLoadAssetsCtrl>();
                downLoadAssetsCtrl5.InitSlider();
                downLoadAssetsCtrl5.gameObject.SetActive(true);
                // book_id + "" turns a null id into an empty string before the call.
                downLoadAssetsCtrl5.LoadClozeTitleExamInBookid(taskStructObj.book_id+"", () =>
                {
                    PageManager.Get.loadBookPanel.SetActive(false);
                    CoreEngine.Get.ConfirmDialog("当前年级没有完形填空题目", () =>
                    {
                        CoreEngine.Get.confirmDialog.SetActive(false);
                    }, () => { }, false);
                    Director.isTask = false;
                });
                break;
            case UnitType.LETTERS:
                
                // Letter practice always opens unit 0 of the SCHOOL/ABC book data.
                Data.LoadAIMSBookData("SCHOOL","ABC",0);
                Director.OpenUnit(0);
                break;
            //发音全球通
            case UnitType.IPA:
                PageManager.Get.loadBookPanel.SetActive(false);
                // Both IPA types open the same page; only Director.isIpaVideo tells them apart.
                Director.isIpaVideo = false;
                PageManager.Get.ChangePage(Constants.AppPage.IPA);
                break;
            case UnitType.IPAVIDEO:
                PageManager.Get.loadBookPanel.SetActive(false);
                Director.isIpaVideo = true;
                PageManager.Get.ChangePage(Constants.AppPage.IPA);
                break;
        }
    }

    /// <summary>
    /// When Data.cardObj is set, every task is allowed. Otherwise access comes from Data.CardDic,
    /// keyed by entries of Constants.CardList, and the entry used depends on the unit type. Types
    /// or tags without a branch here keep the default false, so those tasks are refused.
    /// </summary>
    bool ClassOK()
    {
        var result = false;
        if (Data.cardObj == null)
        {
            switch (unitType)
            {
                // 预测

                case UnitType.PRETEST:
                    if (taskStructObj.tag == "教材掌握")
                    {
                        // The tag decides the card for PRETEST and EVALUATION: 教材掌握 needs entry 1,
                        // while 课程 accepts entry 3 or entry 4.
                        result = Data.CardDic[Constants.CardList[1]];
                    }
                    else if (taskStructObj.tag == "课程")
                    {
                        result = Data.CardDic[Constants.CardList[3]] ||
                                 Data.CardDic[Constants.CardList[4]]; 
                    }
                    break;
                //单词跟读
                case UnitType.WORDSPEAKING:
                    result = Data.CardDic[Constants.CardList[1]];
                    break;
                //单词听写
                case UnitType.WORDLISTENING:
                    result = Data.CardDic[Constants.CardList[1]];
                    break;
                //单词阅读
                case UnitType.WORDREADING:
                    result = Data.CardDic[Constants.CardList[1]];
                    break;
                //#        对话跟读
                case UnitType.DIALOGUESPEAKING:
                    // BBC dialogue speaking needs card entry 2 instead of entry 1.
                    if (Data.courseObj.chosenversion != "BBC")
                    {
                        result = Data.CardDic[Constants.CardList[1]];
                    }
                    else
                    {
                        result = Data.CardDic[Constants.CardList[2]];
                    }
                    
                    break;
                //#        对话听写        
                case UnitType.DIALOGUELISTENING:
                    result = Data.CardDic[Constants.CardList[1]];
                    break;
                //#        对话阅读    
                case UnitType.DIALOGUEREADING:
                    result = Data.CardDic[Constants.CardList[1]];

                    break;
                //#        篇章跟读
                case UnitType.PASSAGESPEAKING:
                    result = Data.CardDic[Constants.CardList[1]];
                    break;
                //#        篇章阅读          
                case UnitType.PASSAGEREADING:
                    result = Data.CardDic[Constants.CardList[1]];

                    break;
                //#        篇章听力          
                case UnitType.PASSAGELISTENING:
                    result = Data.CardDic[Constants.CardList[1]];
                    break;
                //评测                    
                case UnitType.EVALUATION:
                    if (taskStructObj.tag == "教材掌握")
                    {
                        result = Data.CardDic[Constants.CardList[1]];
                    }
                    else if (taskStructObj.tag == "课程")
                    {
                        result = Data.CardDic[Constants.CardList[3]] ||
                                 Data.CardDic[Constants.CardList[4]];
                    }
                    break;
                //#        互动课堂
                case UnitType.INTERACTIVEVIDEO:
                    result = Data.CardDic[Constants.CardList[3]] ||
                             Data.CardDic[Constants.CardList[4]];
                    break;
                case UnitType.QUESTIONTRAINGING:
                    result = Data.CardDic[Constants.CardList[3]] ||
                             Data.CardDic[Constants.CardList[4]];
                    break;
                case UnitType.REVIEW:
                    result = true;
                    break;
                case UnitType.EXAM:
                    
                    result = Data.CardDic[Constants.CardList[5]];
                    break;
                //#智阅读
                case UnitType.WITREAD:
                    // Reads the same fourth grade character as the launch: digit 1 needs entry 0,
                    // 2 needs entry 6 and 3 needs entry 7. Any other digit leaves result false.
                    switch (int.Parse(taskStructObj.grade[3].ToString()))
                    {
                        case 1:
                            result = Data.CardDic[Constants.CardList[0]];
                            break;
                        case 2:
                            result = Data.CardDic[Constants.CardList[6]];
                            break;
                        case 3:
                            result = Data.CardDic[Constants.CardList[7]];
                            break;
                    }
                   
                    break;
                case UnitType.WORDCOACH:
                    result = true;
                    break;
                //#纳米级语法
                case UnitType.NANISCALEGRAMMAR:
                    // Primary 纳米级 books need entry 3, all others entry 4.
                    if (taskStructObj.book_id.Contains("小学"))
                    {
                        result=Data.CardDic[Constants.CardList[3]];
                    }
                    else
                    {
                        result=Data.CardDic[Constants.CardList[4]];
                    }
                    break;
                //#单元检测
                case UnitType.UNITTESTING:
                    result=Data.CardDic[Constants.CardList[1]];
                    break;
                //#培优测试
                case UnitType.KEYPOTINT:
                    result=Data.CardDic[Constants.CardList[1]];
                    break;
              
            }
        }
        else
        {
            result = true;
        }
        return result;        
    }

    /// <summary>
    /// book_id must have at least three underscore parts: course, version and grade number. For
    /// "c1_BBC_2", course c1 is loaded, version BBC gives a provisional Course grade type, and
    /// grade 2 is chosen. The provisional grade type is in effect while RefreshVersion and
    /// ChangeGrade run; the line after them replaces it with the type GetBookGradeType returns. The
    /// book data and plan are then loaded for the course, version and grade now chosen, so the
    /// version must change before the grade.
    /// </summary>
    void ChangBook()
    {
        var chooseIdData = (taskStructObj.book_id).Split('_');
        Data.LoadCourse(chooseIdData[0]);
        Tools.ChangeVersion(chooseIdData[1]);
        if (chooseIdData[1] == "BBC")
        {
            Data.gradeType = Constants.GradeType.Course;
        }
        else
        {
            Data.gradeType = Constants.GradeType.Primary;
        }
        Data.RefreshVersion();
        Tools.ChangeGrade(int.Parse(chooseIdData[2]));
        Data.gradeType = (Constants.GradeType) Data.GetBookGradeType(chooseIdData[1],chooseIdData[2]);
        Data.LoadBookData(Data.courseObj.courseid, Data.courseObj.chosenversion, Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
        Data.FindBookPlan(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion+"_"+Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
    }

    void InitTaskScoreData()
    {

        // Starts a new score record for this run from the row's fields; rate starts empty. The id
        // comes from dayItem.taskObj, so dayItem must be set. newTaskScoreObj is cleared so no
        // result from a previous run carries over.
        Data.taskScoreObj = new TaskScoreObj
        {
            module = taskStructObj.tag,
            prc_date = int.Parse(Tools.GetTimeStamp(true)),
            book_name = taskStructObj.book_name,
            book_id = taskStructObj.book_id,
            unit = taskStructObj.unit,
            grade = taskStructObj.grade,
            mold = taskStructObj.mold,
            dialogue_index = taskStructObj.dialogue_index,
            rate = "",
            id = dayItem.taskObj.id,
            uniqueID = taskStructObj.uniqueID
        };
        Data.newTaskScoreObj = null;
    }

    /// <summary>
    /// Set only by DownLoadAssetsWithDependencies2Local; Update polls it for progress.
    /// </summary>
    private WWW downloadOperation;
    
    /// <summary>
    /// Waits for the WWW to finish, creates the folder if needed, replaces any existing file with
    /// the downloaded bytes and then calls the callback. The callback takes no arguments, so the
    /// caller cannot tell a failure apart from success.
    /// </summary>
    public IEnumerator DownLoadAssetsWithDependencies2Local(string AssetsHost, string AssetName, string saveLocalPath,Action stopCallBake)
    {
        var filePath = AssetsHost + "/" + AssetName;
        
        Debug.Log(filePath);
        
        downloadOperation = new WWW(filePath);

        yield return downloadOperation;

        FileInfo file = new FileInfo(saveLocalPath + "/" + AssetName);
        if (!Directory.Exists(saveLocalPath))
            Directory.CreateDirectory(saveLocalPath);
        Debug.Log("下载完成");
        if (file.Exists)
            file.Delete();
        Stream sm = file.Create();
        sm.Write(downloadOperation.bytes, 0, downloadOperation.bytes.Length);
        sm.Flush();
        sm.Close();
        sm.Dispose();
        Debug.Log("成功保存到本地~");
        stopCallBake();
    }

    /// <summary>
    /// The Downloader from Jing.Net that Download polls every frame; it is disposed and cleared
    /// when the download ends.
    /// </summary>
    private Downloader _loader;
    
    /// <summary>
    /// Deletes any existing file, then starts a Downloader and copies its progress into the bar
    /// once per frame until isDone. An error is only logged; the callback runs either way and takes
    /// no arguments.
    /// </summary>
    IEnumerator Download(string AssetsHost, string AssetName, string saveLocalPath, System.Action stopCallBake)
    {
        if (!Permission.HasUserAuthorizedPermission(Permission.ExternalStorageWrite))
        {
             Permission.RequestUserPermission(Permission.ExternalStorageWrite);
        }
       
        var filePath = AssetsHost + "/" + AssetName;

        var fileName = saveLocalPath + "/" + AssetName ;
        FileInfo file = new FileInfo(fileName);
        if (!Directory.Exists(saveLocalPath))
            Directory.CreateDirectory(saveLocalPath);
        if (file.Exists)
            file.Delete();

        _loader = new Downloader(filePath,fileName);


        while (!_loader.isDone)
        {
            planText.text = string.Format("{0}%", (int) (_loader.progress * 100));
            planImage.value = _loader.progress;
            yield return new WaitForEndOfFrame();
        }
        

        if (_loader.error != null)
        Debug.LogFormat("下载出错：{0}", _loader.error);
        else
            Debug.Log("下载完成");

        _loader.Dispose();
        _loader = null;
        
        stopCallBake();
    }
    
    /// <summary>
    /// Used by both SetAB buttons. Any existing file at the target path is deleted first, so
    /// DownloadHandlerFileRange starts from an empty file. Progress is the byte count received
    /// divided by FileSize: 512000 of 2048000 gives 0.25, shown as 25%. HTTP 416 is not counted as
    /// an error; any other HTTP error, or any non-empty request error, is. On error the partial
    /// file is deleted. The callback receives true on error and false on success.
    /// </summary>
    public IEnumerator DownloadPatchSupportResume(string AssetsHost, string AssetName, string saveLocalPath, Action<bool> stopCallBake)
    {
        string url = AssetsHost + "/" + AssetName;
        Debug.Log(url);
        string filePath = saveLocalPath + "/" + AssetName;
        FileInfo file = new FileInfo(filePath);
        if (!Directory.Exists(saveLocalPath))
            Directory.CreateDirectory(saveLocalPath);
        if (file.Exists)
            file.Delete();
        bool isError = false;
        var saveFilePath = Path.Combine(saveLocalPath, AssetName);
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            DownloadHandlerFileRange downloadHandler = new DownloadHandlerFileRange(saveFilePath, request);
            request.downloadHandler = downloadHandler;
            downloadHandler.DownloadedSizeUpdateEvent += (data) =>
            {
                // If FileSize is still zero, the float division gives infinity or NaN, and that
                // value goes to the label and slider.
                var v = (float)data/downloadHandler.FileSize;
                Debug.Log(data+" "+downloadHandler.FileSize+"   "+v);
                planText.text = string.Format("{0}%", (int) (v * 100));
                planImage.value = v;
            };
            Debug.Log("[Download] SendWebRequest start");
            yield return request.SendWebRequest();
            Debug.Log($"[Download] SendWebRequest done {request.isDone} {request.error}");
            if (request.isHttpError)
            {
                Debug.Log($"[Download] isHttpError true: {request.responseCode}");
                //code=416表示下载的文件字节范围不对
                if (request.responseCode == 416)
                {
                }
                else
                {
                    isError = true;
                }
            }
            else if (!string.IsNullOrEmpty(request.error))
            {
                Debug.Log("[Download] isNetworkError true: " + request.error);
                isError = true;
            }
            // The handler is released before the error branch deletes the file, and before the
            // caller reacts to the result.
            downloadHandler.ManualDispose();

            if (isError)
            {
                Debug.Log("下载报错");
                file = new FileInfo(filePath);
                if (file.Exists)
                {
                    Debug.Log("删除错误文件");
                    file.Delete();                    
                }
              
            }
            
            stopCallBake(isError);
        }
    }
    
    /// <summary>
    /// An empty or null id loads the unit-level plan, otherwise the plan for that dialogue or
    /// paragraph. If either lookup throws, a new book plan is created, so the task can still start.
    /// </summary>
    void InitPlanData(GameType gameType, ElementType elementType,string diaId = "")
    {
        try
        {
            if (diaId == null || diaId == "")
            { 
                Data.FindUnitPlan(gameType,elementType);
                    
            }
            else
            {
                Data.FindUnitPlan(gameType,elementType,diaId);
            }     
        }
        catch (Exception e)
        {
            
            Data.NewBookPlan();
            
        }
        
    }
}
