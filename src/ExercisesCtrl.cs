/*
 * Opens an exercise page in an embedded ZenFulcrum browser and shows elapsed time as mm:ss. Start
 * chooses the URL from Singleton<ExercisesManager> by Mold. Mold 3 uses the knowledge item's ppt
 * link and turns on time reporting. Mold 5 opens a math page, either from a record id or as a new
 * exam. Any other value builds a URL from comma-joined tree ids. On quit, a timed session reports
 * its seconds and start timestamp through WebTools and quits only if that succeeds. OnDestroy
 * stops and hides the browser, and also clears Rid for Mold 5.
 */
using ZenFulcrum.EmbeddedBrowser;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Threading.Tasks;

public class ExercisesCtrl : MonoBehaviour
{
    public TextMeshProUGUI titText;
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI urlText;
    private RectTransform urlImage;
    private float time;

    bool isTime;
    public GameObject browserImage;

    string beginTimeStamp;

    void Awake()
    {
        // Awake runs before Start, so browser is already set when Start loads the URL.
        urlImage = browserImage.gameObject.GetComponent<RectTransform>();

        InitBrowser();
    }

    async void Start()
    {
        isTime = false;
        string treeids = "";
        titText.text = "";
        string jumpUrl;
        if (Singleton<ExercisesManager>.Instance.Mold == 3)//蒙题
        {
            isTime = true;
            beginTimeStamp = Tools.GetTimeStamp(true);

            jumpUrl = Singleton<ExercisesManager>.Instance.Knowledge.ppt.link;
        }
        else if (Singleton<ExercisesManager>.Instance.Mold == 5)//数学
        { 
            // A non-empty Rid opens an existing record. OnDestroy clears Rid for Mold 5, so the
            // next visit starts a new exam unless Rid is set again.
            if(Singleton<ExercisesManager>.Instance.Rid!=string.Empty)//从答题记录跳转过去
            {
                jumpUrl = Constants.GetExercisesMathRecordUrl + "rid=" + Singleton<ExercisesManager>.Instance.Rid;
            }
            else//做新题
            {
                jumpUrl = WebTools.GetExercisesMATHExamUrl();
            }
        }
        else
        {
            if (!Singleton<ExercisesManager>.Instance.IsMistakes)
            {
                // With IsOne set, a single unit id is used and its name is shown as the title.
                // Otherwise all keys of TreeViewItem_UnitDic are joined; for example, keys 12 and
                // 15 give "12,15".
                if (Singleton<ExercisesManager>.Instance.IsOne)
                {
                    treeids = Singleton<ExercisesManager>.Instance.TreeViewItem_Unit.ToString();
                    titText.text = Singleton<ExercisesManager>.Instance.TreeViewItem_UnitName;
                }
                else
                {
                    foreach (var item in Singleton<ExercisesManager>.Instance.TreeViewItem_UnitDic.Keys)
                    {
                        treeids += item + ",";

                    }
                    treeids = treeids.TrimEnd(',');
                }
            }
            else
            {
                // The mistakes path takes its ids from Tree_id_mistakes and leaves the title
                // empty.
                foreach (var item in Singleton<ExercisesManager>.Instance.Tree_id_mistakes)
                {
                    treeids += item + ",";

                }
                treeids = treeids.TrimEnd(',');
            }
            jumpUrl = WebTools.GetExercisesExamUrl(treeids, Singleton<ExercisesManager>.Instance.Mold);
        }

        // The final URL is shown on screen only when Constants.isBastUrl is true.
        if (Constants.isBastUrl)
        {
            urlText.text = jumpUrl;
        }

        await ShowUrlAsync(jumpUrl);

        // The clock restarts after the load has been requested, so any time counted by earlier
        // frames is discarded.
        time = 0;
    }

    //时间
    private void Update()
    {
        time += Time.deltaTime;
        // For example, a time of 125.7 gives min 2 and second 5, shown as "02:05". Minutes are not
        // capped at 59.
        int second = (int)time % 60;
        int min = (int)time / 60;
        timeText.text = min.ToString("00") + ":" + second.ToString("00");

    }
    public Browser Browser
    {
        get { return browser; }
    }

    private Browser browser;

    private void InitBrowser()
    {
        browserImage.GetComponentInChildren<RawImage>().gameObject.AddComponent<PointerUIGUI>();
        browser = browserImage.GetComponentInChildren<Browser>();
        browser.onConsoleMessage += (message, source) =>
        {
            // Every console message from the page sets the zoom again: 1 when Mold is 3, and 0 for
            // any other Mold.
            if(Singleton<ExercisesManager>.Instance.Mold!=3)
            {
                browser.Zoom = 0;
            }
            else
            {
                browser.Zoom = 1;
            }
           
            Debug.Log("回调" + browser.Zoom);
        };
    }

    /// <summary>
    /// 关闭网页
    /// </summary>
    public void CloseBrowser()
    {
        Browser.Stop();

        browserImage.SetActive(false);

        Debug.Log("关闭网页：" + Browser.Url);
    }

    /// <summary>
    /// Contains no await, so it runs synchronously and returns an already completed Task.
    /// </summary>
    public async Task ShowUrlAsync(string Url)
    {
        Debug.Log("加载网页：" + Url);
        browserImage.SetActive(true);
        Browser.LoadURL(Url, true);
        Debug.Log("已加载网页：" + Browser.Url);
    }

    private void OnDestroy()
    {
        // Any exception from clearing Rid or closing the browser is logged and swallowed, so
        // destruction continues.
        try
        {
            if (Singleton<ExercisesManager>.Instance.Mold == 5)
            {
                Singleton<ExercisesManager>.Instance.Rid = string.Empty;
            }
            CloseBrowser();
        }
        catch (Exception e)
        {
            Debug.Log("关闭网页报错：" + e);
        }
    }

    public void onQuitButtonClicked()
    {
        if (isTime)
        {
            // Sends the elapsed whole seconds and the Start timestamp to the PPT time URL. On
            // false, a dialog appears whose confirm action only hides it, and the user stays on
            // the page.
            StartCoroutine(WebTools.UpdateExercisesVideoAndPPTTime((int)time, beginTimeStamp, Constants.SaveExercisesPPTTimeUrl, (bool b) =>
            {

                if (b)
                {
                    Director.QuitGame();
                }
                else
                {
                    CoreEngine.Get.ConfirmDialog("退出失败，请重试", () =>
                    {
                        CoreEngine.Get.confirmDialog.SetActive(false);
                    }, () =>
                    {
                    }, false);
                }

            }));
        }
        else
        {
            Director.QuitGame();
        }
    }

}
