/*
 * Runs the startup update screen. Each time the panel is enabled, it reloads local version data
 * and downloads the server's version file. It then checks three resources (word, AI and books) and
 * queues each one whose file is missing or whose version differs from the server's. Down downloads
 * that queue one item at a time, saving each new version as it finishes, and calls ChangePage once
 * the queue is empty. ChangePage loads the asset bundles and, after half a second, InitAilas
 * prepares the database and chains several server requests before switching to the main menu.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using UnityEngine.Networking;

public class APPLoadingPanel : MonoBehaviour
{
    public TextMeshProUGUI tittext;
    public TextMeshProUGUI text;
    public Slider slider;

    /// <summary>
    /// Names of resources still to download, filled in check order word, AI, books; Down always
    /// works on index 0 and removes it once that file is finished.
    /// </summary>
    List<string> downList;
    /// <summary>
    /// Maps each resource name to the directory its file is saved in; rebuilt by InitDic at the
    /// start of each DownLoad and read by Down.
    /// </summary>
    Dictionary<string, string> downLoadPathDic;

    // Start is called before the first frame update
    void Start()
    {

    }
    /// <summary>
    /// Truncates the 0 to 1 slider value to a whole percent, e.g. 0.567 becomes 56 and the label
    /// shows 56%.
    /// </summary>
    public void onSliderValueChange()
    {
        text.text = (int)(slider.value * 100) + "%";
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Runs on every activation, so reopening the panel repeats the whole version check from a
    /// reset slider.
    /// </summary>
    private void OnEnable()
    {
        Data.LoadVersionData();
        slider.value = 0;
        DownLoad();
    }

    /// <summary>
    /// 下载
    /// </summary>
    public void DownLoad()
    {
        tittext.text = "正在更新内容...";
        downList = new List<string>();
        // The path map must exist before any download starts, because Down looks up each queued
        // name in it.
        InitDic();

        // Fetches the server version json into persistentDataPath; everything below runs in the
        // completion callback of that coroutine.
        StartCoroutine(WebTools.DownLoadAssetsWithDependencies2Local(Constants.DownloadURL, Constants.fileVersionData + ".json", Application.persistentDataPath, () =>
        {
            // If the fetch did not set Data.isDownLoad, DownLoad starts over, resetting the queue,
            // and the comparison below is not reached.
            if (!Data.isDownLoad)
            {
                DownLoad();
            }
            else
            {
                Data.LoadServerVersionData();

                VersionDataObj wordObj = Data.FindVersion("word");

                // A resource is queued when its file is missing, or when its local version string
                // differs from the server's; e.g. local word 1.2 and server 1.3 queues word even
                // though word.ab exists.
                if (!File.Exists(Application.persistentDataPath + "/AI/word.ab"))
                {
                    downList.Add("word");
                }
                else if (wordObj.version != Data.serverVersionData.Findversion("word").version)
                {
                    downList.Add("word");
                }

                VersionDataObj ai_db_obj = Data.FindVersion("AI");

                // The AI database sits directly in persistentDataPath rather than in the AI
                // folder, matching the path InitDic gives for AI.
                if (!File.Exists(Application.persistentDataPath + "/AI.db"))
                {
                    downList.Add("AI");
                }
                else if (ai_db_obj.version != Data.serverVersionData.Findversion("AI").version)
                {
                    downList.Add("AI");
                }

                VersionDataObj booksObj = Data.FindVersion("books");

                if (!File.Exists(Application.persistentDataPath + "/AI/books.ab"))
                {
                    downList.Add("books");
                }
                else if (booksObj.version != Data.serverVersionData.Findversion("books").version)
                {
                    downList.Add("books");
                }

                // With nothing queued, no download happens and loading continues at once.
                if (downList.Count > 0)
                {
                    Down();
                }
                else
                {
                    ChangePage();
                }
            }
        }));
    }

    /// <summary>
    /// 切换页面
    /// </summary>
    public void ChangePage()
    {
        // The slider tweens to full over 0.5 s, and InitAilas is invoked after the same delay, so
        // it starts as the tween ends.
        slider.DOValue(1, 0.5f);
        tittext.text = "正在加载内容...";
        AssetbundleManager.Init();
        // Invoke finds the method by its name string, so renaming InitAilas requires changing this
        // string too.
        Invoke("InitAilas", 0.5f);
    }

    public void InitAilas()
    {
        // Database and data are set up first, then each server request starts only inside the
        // previous one's callback: key, then warrant id, then plan course.
        OperatingDB.Instance.CreateDataBase();
        Data.Init(false);

        StartCoroutine(Singleton<SingsoundEngineManager>.Instance.GetKey(() =>
        {
            StartCoroutine(Singleton<SingsoundEngineManager>.Instance.GetWarrantId(() =>
            {
                //获取用户计划课程
                StartCoroutine(WebTools.GetPlanCourse(() =>
                {
                    // Ensures the main menu gets a non-null shelf list even if the plan-course
                    // request left it unset.
                    if (Data.bookShelfList == null)
                    {
                        Data.bookShelfList = new List<TaskBookShelfData>();
                    }
                    // With the Essay card, the essay engine count is loaded first and the menu
                    // opens in its callback; otherwise the menu opens at once, in both cases with
                    // the arriving page animated.
                    if (Tools.isHasCard("Essay"))
                    {
                        StartCoroutine(Singleton<SingsoundEssayEvaluteManager>.Instance.LoadEngineCount(true, () =>
                        {
                            PageManager.Get.ChangePage(Constants.AppPage.MainMenu, false, true);
                        }));
                    }
                    else
                    {
                        PageManager.Get.ChangePage(Constants.AppPage.MainMenu, false, true);
                    }
                }, false));
            }));
        }));
    }

    /// <summary>
    /// Downloads one file with Jing.Net.Downloader, deleting any existing copy first and polling
    /// every 0.1 s; on error it starts itself again, and stopCallBake runs only after a success.
    /// </summary>
    IEnumerator Download(string AssetsHost, string AssetName, string saveLocalPath, System.Action stopCallBake)
    {
        string url = AssetsHost + "/" + AssetName;
        Debug.Log(url);
        string savePath = saveLocalPath + "/" + AssetName;

        FileInfo file = new FileInfo(savePath);
        if (!Directory.Exists(saveLocalPath))
        {
            Directory.CreateDirectory(saveLocalPath);
        }
        if (file.Exists)
        {
            file.Delete();
        }

        Jing.Net.Downloader _loader = new Jing.Net.Downloader(url, savePath, true);

        while (!_loader.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (_loader.error != null)
        {
            UnityEngine.Debug.LogFormat(AssetName + "下载出错：{0}", _loader.error);
            _loader.Dispose();
            StartCoroutine(Download(AssetsHost, AssetName, saveLocalPath, stopCallBake));
        }
        else
        {
            UnityEngine.Debug.Log("下载完成:" + AssetName);
            _loader.Dispose();
            stopCallBake();
        }
    }

    /// <summary>
    /// Downloads AssetName into saveLocalPath through a DownloadHandlerFileRange and moves the
    /// slider as bytes arrive. Any existing file is deleted first, so each attempt starts from zero
    /// bytes. On error a new attempt is started, and stopCallBake runs only after a pass without
    /// error.
    /// </summary>
    public IEnumerator DownloadPatchSupportResume(string AssetsHost, string AssetName, string saveLocalPath, System.Action stopCallBake)
    {
        slider.value = 0;
        string url = AssetsHost + "/" + AssetName;
        Debug.Log(url);

        FileInfo file = new FileInfo(saveLocalPath + "/" + AssetName);
        if (!Directory.Exists(saveLocalPath))
        {
            Directory.CreateDirectory(saveLocalPath);
        }
        if (file.Exists)
        {
            file.Delete();
        }

        bool isError = false;
        string filePath = Path.Combine(saveLocalPath, AssetName);
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            DownloadHandlerFileRange downloadHandler = new DownloadHandlerFileRange(filePath, request);
            request.downloadHandler = downloadHandler;

            downloadHandler.DownloadedSizeUpdateEvent += (data) =>
            {
                // Progress is bytes received divided by total size, e.g. 512000 of 2048000 gives
                // 0.25.
                float pro = (float)((float)data / (float)downloadHandler.FileSize);
                Debug.Log(data + " " + downloadHandler.FileSize + "   " + pro);
                slider.value = pro;
            };

            Debug.Log("[Download] SendWebRequest start");
            yield return request.SendWebRequest();
            Debug.Log(string.Format("[Download] SendWebRequest done {0} {1}", request.isDone, request.error));
            if (request.isHttpError)
            {
                Debug.Log(string.Format("[Download] isHttpError true: {0}", request.responseCode));
                // 表示剩余空间为0
                if (request.responseCode != 416)
                {
                    isError = true;
                }
            }
            else if (!string.IsNullOrEmpty(request.error))
            {
                Debug.Log("[Download] isNetworkError true: " + request.error);
                isError = true;
            }

            // The handler is disposed before the retry decision, so a new attempt gets a fresh
            // handler and file.
            downloadHandler.ManualDispose();

            if (isError)
            {
                StartCoroutine(DownloadPatchSupportResume(AssetsHost, AssetName, saveLocalPath, stopCallBake));
            }
            else
            {
                slider.value = 1;
                stopCallBake();
            }
        }
    }

    /// <summary>
    /// Handles the head of downList; Down is called again only from the completion callback, so
    /// downloads run strictly one at a time.
    /// </summary>
    public void Down()
    {
        if (downList.Count <= 0)
        {
            ChangePage();
            return;
        }

        // The local version object is taken before downloading so the callback can update it in
        // place.
        VersionDataObj bookSersion = Data.FindVersion(downList[0]);

        string fileName;

        // Files are the resource name plus .ab, except AI, which is a .db file.
        fileName = downList[0] + ".ab";
        if (downList[0] == "AI")
            fileName = downList[0] + ".db";

        StartCoroutine(DownloadPatchSupportResume(Constants.DownloadURL,fileName, downLoadPathDic[downList[0]], () =>
        {
            // The new version is saved only after the file is complete, so an unfinished download
            // still differs from the server on the next check and is queued again.
            bookSersion.version = Data.serverVersionData.Findversion(downList[0]).version;
            Data.SaveVersionData();
            downList.Remove(downList[0]);

            slider.value = (float)(4 - downList.Count) / (float)downList.Count;

            Down();
        }));
    }

    /// <summary>
    /// Keys must match the names queued in DownLoad, since Down reads this map with the indexer,
    /// which throws for a missing key.
    /// </summary>
    private void InitDic()
    {
        downLoadPathDic = new Dictionary<string, string>();
        downLoadPathDic.Add("word", Application.persistentDataPath + "/AI");
        downLoadPathDic.Add("AI", Application.persistentDataPath);
        downLoadPathDic.Add("books", Application.persistentDataPath + "/AI");
    }

}
