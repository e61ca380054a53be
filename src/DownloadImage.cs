/*
 * Shows a progress dialog that downloads one bundle or a list of bundles in sequence, or deletes
 * them. DownAb sets the minNum/maxNum counters (and BookList for a list) and calls Down, which
 * shows the dialog and starts DownloadPatchSupportResume; on success stopCallBake saves the server
 * version, advances minNum and either calls Down for the next name or shows the finished state. A
 * failed download shows a retry dialog, hides this object and stops the sequence. The DeleteAb
 * coroutines remove lowercased .ab files with short pauses so their progress stays visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Jing.Net;
using TMPro;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class DownloadImage : MonoBehaviour
{
    public Slider planImage;
    public TextMeshProUGUI hintText;
    public TextMeshProUGUI planText;

    public GameObject endButton;
    private WWW downloadOperation;
    private bool isDownload;
    /// <summary>
    /// Index of the current bundle in the sequence; maxNum is the total.
    /// </summary>
    private int minNum;

    private int maxNum;
    private List<string> BookList;

    private void Update()
    {
        // Only the WWW-based method sets downloadOperation; the resumable download reports
        // progress through its handler event instead.
        if (downloadOperation != null && !downloadOperation.isDone)
        {
            planImage.value = downloadOperation.progress;
            planText.text = (int) (downloadOperation.progress * 100) + "%";
        }
    }


    public void Down(string pName)
    {
        // A call while a download is in progress is ignored.
        if (isDownload) return;
        isDownload = true;
        // Example: the second of three bundles shows "(2/3)".
        hintText.text = "正在下载(" + (minNum + 1) + "/" + maxNum + ")";
        planText.text = "0%";
        planImage.value = 0;
        endButton.SetActive(false);
        gameObject.SetActive(true);

        // The version record is fetched before the download so the completion step can update it.
        VersionDataObj bookSersion = Data.FindVersion(pName);
        StartCoroutine(DownloadPatchSupportResume(
            Constants.DownloadURL, pName + ".ab", Data.filePath, delegate(bool b)
            {
                // The callback's flag is true on failure.
                if (b)
                {
                    CoreEngine.Get.ConfirmDialog("下载出错，请重试", () =>
                    {
                        CoreEngine.Get.confirmDialog.SetActive(false);
                    }, delegate { });
                    gameObject.SetActive(false);
                    isDownload = false;
                }
                else
                {
                    stopCallBake(pName, bookSersion);
                }
            }
        ));
    }

    private void stopCallBake(string pName, VersionDataObj bookSersion)
    {
        bookSersion.version = Data.serverVersionData.Findversion(pName).version;
        Data.SaveVersionData();
        planText.text = "100%";
        planImage.value = 1;
        // Cleared before the next Down so its isDownload guard lets it start.
        isDownload = false;

        if (AssetbundleManager.BookName != null && AssetbundleManager.BookName != "" &&
            Tools.ToLower(AssetbundleManager.BookName).Equals(pName))
        {
            AssetbundleManager.BookName = "";
        }

        // For three names: after the first, minNum becomes 1 and Down(BookList[1]) runs; after the
        // third it becomes 3 and the finished state shows. DownAb(string) sets maxNum to 1, so it
        // finishes without reading BookList.
        if (maxNum <= ++minNum)
        {
            hintText.text = "已下载";
            endButton.SetActive(true);
        }
        else
        {
            Down(BookList[minNum]);
        }
    }

    public void DownAb(string pName)
    {
        minNum = 0;
        maxNum = 1;
        Down(pName);
    }

    /// <summary>
    /// 删除Ab包
    /// </summary>
    /// <returns></returns>
    public IEnumerator DeleteAb(List<string> nameList)
    {
        // pNum counts deleted files and also indexes nameList, so it follows the loop item.
        var pNum = 0;
        hintText.text = "正在删除(" + (pNum + 1) + "/" + nameList.Count + ")";
        planText.text = "0%";
        planImage.value = 0;
        endButton.SetActive(false);
        foreach (var info in nameList)
        {
            // Each file waits 0.2 seconds so the progress can be seen.
            yield return new WaitForSeconds(0.2f);
            var fileInfo = new FileInfo(Data.filePath + "/" + Tools.ToLower(nameList[pNum]) + ".ab");
            if (fileInfo.Exists)
            {
                fileInfo.Delete();
            }

            hintText.text = "正在删除(" + ++pNum + "/" + nameList.Count + ")";
            // Example: the second of four names gives 0.5 and "50%". An empty list skips the loop
            // and goes straight to the finished state.
            var value = (float) pNum / nameList.Count;
            planText.text = (int) (value * 100) + "%";
            planImage.value = value;
        }

        planText.text = "100%";
        planImage.value = 1;
        yield return new WaitForSeconds(0.2f);
        hintText.text = "已删除";
        endButton.SetActive(true);
    }
    
    /// <summary>
    /// 删除Ab包
    /// </summary>
    /// <returns></returns>
    public IEnumerator DeleteAb(string pName,Action action = null)
    {
        hintText.text = "正在删除...";
        planText.text = "0%";
        planImage.value = 0;
        endButton.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        var fileInfo = new FileInfo(Data.filePath + "/" + Tools.ToLower(pName) + ".ab");
        if (fileInfo.Exists)
        {
            fileInfo.Delete();
        }

        planText.text = "100%";
        planImage.value = 1;
        yield return new WaitForSeconds(0.2f);
        hintText.text = "已删除";
        endButton.SetActive(true);
        // The optional callback runs after the finished state is shown.
        action?.Invoke();
    }

    public void DownAb(List<string> nameList)
    {
        minNum = 0;
        maxNum = nameList.Count;
        BookList = nameList;
        Down(BookList[minNum]);
    }

    /// <summary>
    /// 编辑器下载AB包
    /// </summary>
    /// <param name="AssetsHost"></param>
    /// <param name="AssetName"></param>
    /// <param name="saveLocalPath"></param>
    /// <param name="stopCallBake"></param>
    /// <returns></returns>
    public IEnumerator DownLoadAssetsWithDependencies2Local(string AssetsHost, string AssetName,
        string saveLocalPath, Action stopCallBake)
    {
        //获取服务器AB包的路径
        var uri = AssetsHost + "/" + AssetName;
        Debug.Log(uri);
        //加载服务器AB包的依赖
        downloadOperation = new WWW(uri);
        // A failed request leaves the local file untouched and does not report completion.
        yield return downloadOperation;
        if (!string.IsNullOrEmpty(downloadOperation.error))
        {
            Debug.LogFormat("下载出错：{0}", downloadOperation.error);
            downloadOperation.Dispose();
            downloadOperation = null;
            yield break;
        }
        // Creates the folder if needed, deletes any older copy, then writes the whole downloaded
        // body in one call.
        var fileInfo = new FileInfo(saveLocalPath + "/" + AssetName);
        if (!Directory.Exists(saveLocalPath))
        {
            Directory.CreateDirectory(saveLocalPath);
        }

        Debug.Log("下载完成");
        //先将数据转存到内存 然后 再存储到 SD卡上面;
        if (fileInfo.Exists)
        {
            fileInfo.Delete();
        }

        {
            Stream fileStream = fileInfo.Create();
            fileStream.Write(downloadOperation.bytes, 0, downloadOperation.bytes.Length);
            fileStream.Flush();
            fileStream.Close();
            fileStream.Dispose();
        }
        // The WWW is released and the field set to null so Update stops reading it, before
        // unloading unused assets and forcing a collection.
        downloadOperation.Dispose();
        downloadOperation = null;
        Resources.UnloadUnusedAssets();
        GC.Collect();
        Debug.Log("成功保存到本地~");
        stopCallBake();
    }


        /// <summary>
    /// 编辑器下载AB包
    /// </summary>
    /// <param name="AssetsHost"></param>
    /// <param name="AssetName"></param>
    /// <param name="saveLocalPath"></param>
    /// <param name="stopCallBake"></param>
    /// <returns></returns>
    private IEnumerator Download(string AssetsHost, string AssetName,
        string saveLocalPath, Action stopCallBake)
    {
        // The permission request does not wait for the user's answer before the file is touched.
        if (!Permission.HasUserAuthorizedPermission(Permission.ExternalStorageWrite))
        {
            Permission.RequestUserPermission(Permission.ExternalStorageWrite);
        }

        //获取服务器AB包的路径
        var uri = AssetsHost + "/" + AssetName;
        var filePath = saveLocalPath + "/" + AssetName;


        var fileInfo = new FileInfo(filePath);
        if (!Directory.Exists(saveLocalPath))
        {
            Directory.CreateDirectory(saveLocalPath);
        }

        // Any older copy is deleted before the Downloader starts writing to the same path.
        if (fileInfo.Exists)
        {
            fileInfo.Delete();
        }


        _loader = new Downloader(uri, filePath, true);
        //等待下载完成
        while (!_loader.isDone)
        {
            //下载过程中进度条要跑起来啊（a。a）,显示百分比
            planText.text = $"{(int) (_loader.progress * 100)}%";
            planImage.value = _loader.progress;
            yield return new WaitForEndOfFrame();
        }

        //错误
        if (_loader.error != null)
        {
            Debug.LogFormat("下载出错：{0}", _loader.error);
        }
        else
        {
            Debug.Log("下载完成");
        }

        //清理工作
        _loader.Dispose();
        _loader = null;
        // Runs on success and on error alike; an error is only logged.
        stopCallBake();
    }

    private Downloader _loader;

    /// <param name="AssetsHost"></param>
    /// <param name="AssetName"></param>
    /// <param name="saveLocalPath"></param>
    /// <param name="stopCallBake"></param>
    /// <returns></returns>
    public IEnumerator DownloadPatchSupportResume(string AssetsHost, string AssetName, string saveLocalPath,
        Action<bool> stopCallBake)
    {
        //获取服务器AB包的路径
        var uri = AssetsHost + "/" + AssetName;
        
        Debug.Log(uri);
        
        // Any existing copy is deleted first, so the range handler always starts from an empty
        // file.
        var filePath = saveLocalPath + "/" + AssetName;
        var fileInfo = new FileInfo(filePath);
        if (!Directory.Exists(saveLocalPath))
        {
            Directory.CreateDirectory(saveLocalPath);
        }

        if (fileInfo.Exists)
        {
            fileInfo.Delete();
        }

        bool isError = false;
        var bookPath = Path.Combine(saveLocalPath, AssetName);
        using (var request = UnityWebRequest.Get(uri))
        {
            var downloadHandler = new DownloadHandlerFileRange(bookPath, request);
            request.downloadHandler = downloadHandler;
            downloadHandler.DownloadedSizeUpdateEvent += (data) =>
            {
                // Example: 2,500,000 bytes of a 10,000,000-byte file gives 0.25, shown as "25%".
                var t = (float) ((float) data / downloadHandler.FileSize);
                Debug.Log(data + " " + downloadHandler.FileSize + "   " + t);
                planText.text = $"{(int) (t * 100)}%";
                planImage.value = t;
            };
            Debug.Log("[Download] SendWebRequest start");
            yield return request.SendWebRequest();
            Debug.Log($"[Download] SendWebRequest done {request.isDone} {request.error}");
            // An HTTP error code other than 416 marks failure; a non-empty error without an HTTP
            // error is treated as a network failure.
            if (request.isHttpError)
            {
                Debug.Log($"[Download] isHttpError true: {request.responseCode}");
                //416 表示文件已经下载完成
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

            downloadHandler.ManualDispose();
            // On failure the partial file is deleted, so no incomplete bundle is left under the
            // bundle's name.
            if (isError)
            {
                Debug.Log("下载报错");
                fileInfo = new FileInfo(filePath);
                if (fileInfo.Exists)
                {
                    Debug.Log("删除错误文件");
                    fileInfo.Delete();
                }
            }

            // Called exactly once, with true on failure and false on success.
            stopCallBake(isError);
        }
    }
}
