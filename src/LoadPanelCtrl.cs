/*
 * Drives the loading screen that brings local resources up to the server's versions before the
 * PKMain scene opens. DownLoad fetches the version file, then a chain runs the word bundle, the AI
 * database and finally ChangePage. Each step compares the local version entry with the server's,
 * downloads only on a mismatch and saves the new version before moving on. The isWord and isAI
 * flags gate ChangePage. All steps share the progress image: downloads write real progress into
 * it, skipped steps animate it for one second, and Update mirrors it as a percentage.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadPanelCtrl : MonoBehaviour
{
    public Image progressImage = default;
    public Text updateTipText = default;
    public TextMeshProUGUI progressText;

    /// <summary>
    /// Completion flags for the resource steps; ChangePage goes on only once isWord and isAI are
    /// both true.
    /// </summary>
    bool isWord = false;
    bool isAI = false;
    bool isBook = false;

    /// <summary>
    /// Handles of running downloads, kept so the next step in the chain can stop the previous one.
    /// </summary>
    Coroutine wordCoroutine = null;
    Coroutine aiDBCoroutine = null;

    void OnEnable()
    {
        progressImage.fillAmount = 0;
        progressText.text = "";
        updateTipText.text = "正在检查资源，请稍等...";

        // OnEnable marks both steps complete and calls ChangePage at once, so enabling the panel
        // unzips and enters the game without running the DownLoad chain.
        Data.LoadVersionData();
        isAI = true;
        isWord = true;
        ChangePage();
    }

    private void Start()
    {
    }
    private void Update()
    {
        if (progressImage.gameObject.activeSelf)
        {
            // Rounds the fill to a whole percent; for example, a fill of 0.456 becomes 45.6 and is
            // shown as 46%.
            progressText.text = ( progressImage.fillAmount * 100f).ToString("0") + "%";
        }
        else
        {
            progressText.text = "";
        }
    }

    void SetProgressInfo(float progress) 
    {
    }

    /// <summary>
    /// Fakes progress for a step that needs no download: it resets the bar, tweens it to full over
    /// one second with DOTween, then runs the action, so the next step starts only after the
    /// animation ends.
    /// </summary>
    void SetProgressInfo(Action action)
    {
        progressImage.fillAmount = 0;
        var t = DOTween.Sequence();
        t.Append(progressImage.DOFillAmount(1, 1));
        t.AppendCallback(() =>
        {
            action?.Invoke();
        });
    }

    #region 下载

    public void DownLoad() 
    {
        updateTipText.text = "正在检查资源文件，请稍等...";
        // 先检测所下全部的ab
        StartCoroutine(WebTools.DownLoadAssetsWithDependencies2Local(Constants.DownloadURL, Constants.fileVersionData + ".json", Application.streamingAssetsPath, () =>
        {
            // Data.isDownLoad is set outside this class; while it is false, the whole check starts
            // again, with no limit on attempts.
            if (Data.isDownLoad == false)
            {
                DownLoad();
                return;
            }
            // The flags are cleared here so ChangePage cannot go on until the word and AI steps
            // have each finished again.
            isWord = false;
            isAI = false;
            isBook = false;
            // The server version data must be loaded from the freshly downloaded file before any
            // Findversion comparison below.
            Data.LoadServerVersionData();
            var wordsSersion = Data.FindVersion("word");

            // Versions are compared for equality only, so any difference, older or newer, starts a
            // download.
            if (wordsSersion.version!= Data.serverVersionData.Findversion("word").version)
            {
                updateTipText.text = "正在更新资源，请稍等...";
                wordCoroutine = StartCoroutine(DownLoadAssetsWithDependencies2LocalWord(Constants.DownloadURL, "word.ab", Application.persistentDataPath + "/AI", () =>
                {
                    // The local entry is updated and saved only after the file is written, so an
                    // interrupted download keeps the old version and is retried on the next check.
                    wordsSersion.version = Data.serverVersionData.Findversion("word").version;
                    Data.SaveVersionData();
                    isWord = true;
                    DownLoadAIDB();
                }));
            }
            else
            {
                updateTipText.text = "正在更新资源，请稍等...";
                isWord = true;
                wordCoroutine = null;
                SetProgressInfo(() => 
                {
                    DownLoadAIDB();
                });
            }
        }));
    }


    public void DownLoadAIDB() 
    {
        progressImage.fillAmount = 0;
        // Stops the word coroutine if one was recorded; the skip path set it to null, so nothing
        // is stopped then.
        if (wordCoroutine != null)
        {
            StopCoroutine(wordCoroutine);
        }

        var aiSersion = Data.FindVersion("AI");
        if (aiSersion.version != Data.serverVersionData.Findversion("AI").version)
        {
            // The AI database is saved under streamingAssetsPath, while the bundles go under
            // persistentDataPath/AI.
            aiDBCoroutine = StartCoroutine(DownLoadAssetsWithDependencies2Local(Constants.DownloadURL, "AI.db", Application.streamingAssetsPath, () =>
            {
                aiSersion.version = Data.serverVersionData.Findversion("AI").version;
                Data.SaveVersionData();
                isAI = true;
                ChangePage();
            }));
        }
        else 
        {
            isAI = true;
            aiDBCoroutine = null;
            SetProgressInfo(() => 
            {
                ChangePage();
            });
        }
    }

    /// <summary>
    /// Follows the same compare, download and save pattern for books.ab; AssetbundleManager.Init
    /// runs on both paths once the bundle is in place.
    /// </summary>
    public void DownLoadBookAB() 
    {
        progressImage.fillAmount = 0;
        if (aiDBCoroutine != null)
        {
            StopCoroutine(aiDBCoroutine);
        }

        var bookSersion = Data.FindVersion("books");
        if (bookSersion.version != Data.serverVersionData.Findversion("books").version)
        {
            StartCoroutine(DownLoadAssetsWithDependencies2LocalWord(Constants.DownloadURL, "books.ab", Application.persistentDataPath + "/AI", () =>
            {
                bookSersion.version = Data.serverVersionData.Findversion("books").version;
                Data.SaveVersionData();
                AssetbundleManager.Init();
                isBook = true;
                ChangePage();
            }));
        }
        else
        {
            AssetbundleManager.Init();
            isBook = true;
            SetProgressInfo(() =>
            {
                ChangePage();
            });
        }
    }

    /// <summary>
    /// 下载服务器资源
    /// </summary>
    /// <returns></returns>
    public IEnumerator DownLoadAssetsWithDependencies2Local(string AssetsHost, string AssetName, string saveLocalPath, Action stopCallBake)
    {
        string url = AssetsHost + "/" + AssetName;

        Debug.Log(url);

        // The WWW request is polled every frame, and its progress, from 0 to 1, goes straight into
        // fillAmount.
        var wwwAsset = new WWW(url);
        // 检查资源下载是否已经结束
        while (!wwwAsset.isDone)
        {
            progressImage.fillAmount = wwwAsset.progress;
            // 异步文件下载 给progressor传进度，最大为1
            yield return 1;
        }
        yield return wwwAsset;

        // 检查是否下载失败
        if (wwwAsset.error != null)
        {
            Debug.Log(wwwAsset.error);
            // On any error, a new copy of this coroutine starts with the same arguments and this
            // one ends. Downloads therefore retry until they succeed, and the callback fires only
            // from a successful run.
            StartCoroutine(DownLoadAssetsWithDependencies2Local(AssetsHost, AssetName, saveLocalPath, stopCallBake));
            yield break;
        }

        Debug.Log(wwwAsset.text);

        FileInfo t = new FileInfo(saveLocalPath + "/" + AssetName);
        if (!Directory.Exists(saveLocalPath))
        {
            Directory.CreateDirectory(saveLocalPath);
        }

        Debug.Log("下载完成");

        // An existing file is truncated and deleted before the rewrite; failures here are only
        // logged, and the write below still runs.
        if (t.Exists)
        {
            try
            {
                File.Create(saveLocalPath + "/" + AssetName).Close();
                t.Delete();
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        // FileInfo.Create creates or overwrites the file, and the whole response body is written
        // in one call.
        Stream sw = t.Create();
        sw.Write(wwwAsset.bytes, 0, wwwAsset.bytes.Length);
        sw.Flush();//清除缓存，确保文件的完整性
        sw.Close();
        sw.Dispose();

        Debug.Log("成功保存到本地~");
        // The callback runs one second after the file is saved.
        yield return new WaitForSeconds(1);
        stopCallBake.Invoke();
    }



    public IEnumerator DownLoadAssetsWithDependencies2LocalWord(string AssetsHost, string AssetName, string saveLocalPath, Action stopCallBake)
    {
        string url = AssetsHost + "/" + AssetName;

        Debug.Log(url);

        var wwwAsset = new WWW(url);
        // 检查资源下载是否已经结束
        while (!wwwAsset.isDone)
        {
            progressImage.fillAmount = wwwAsset.progress;
            // 异步文件下载 给progressor传进度，最大为1
            yield return 1;
        }
        yield return wwwAsset;

        // Unlike the other download routine, this one makes the progress bar's parent visible and
        // sets the fill to 1 once the file is saved.
        progressImage.transform.parent.gameObject.SetActive(true);
        // 检查是否下载失败
        if (wwwAsset.error != null)
        {
            Debug.Log(wwwAsset.error);
            StartCoroutine(DownLoadAssetsWithDependencies2LocalWord(AssetsHost, AssetName, saveLocalPath, stopCallBake));
            yield break;
        }

        Debug.Log(wwwAsset.text);

        FileInfo t = new FileInfo(saveLocalPath + "/" + AssetName);
        if (!Directory.Exists(saveLocalPath))
        {
            Directory.CreateDirectory(saveLocalPath);
        }

        Debug.Log("下载完成");

        if (t.Exists)
        {
            t.Delete();
        }

        Stream sw = t.Create();
        sw.Write(wwwAsset.bytes, 0, wwwAsset.bytes.Length);
        sw.Flush();//清除缓存，确保文件的完整性
        sw.Close();
        sw.Dispose();

        progressImage.fillAmount = 1;

        Debug.Log("成功保存到本地~");
        yield return new WaitForSeconds(1);
        stopCallBake.Invoke();
    }


    #endregion

    #region 跳转
    /// <summary>
    /// 切换界面
    /// </summary>
    public void ChangePage() 
    {
        // Both the word and AI steps must have finished; any earlier call has no effect, so
        // whichever step completes last triggers the scene change.
        if (isAI && isWord)
        {
            // After WebTools.LoadAndUnzip calls back, the bar is hidden, the asset bundles and
            // Data are initialised and PKMain is loaded; the tip text and log run after LoadScene
            // is requested.
            StartCoroutine(WebTools.LoadAndUnzip(() =>
            {
                progressImage.transform.parent.gameObject.SetActive(false);
                AssetbundleManager.Init();
                Data.Init(true);
                updateTipText.text = "下载完成，准备进入游戏";
                SceneManager.LoadScene("PKMain");
                Debug.Log("<color=green>下载完成</color>");
            }));
        }
    }
    #endregion
}
