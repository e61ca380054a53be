using ICSharpCode.SharpZipLib.Zip;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// 网络工具
/// </summary>
public partial class WebTools
{
    //用户头像Texture
    public static Texture2D UserPortrait;
    public static RawImage rawImage;
    public static string password;
    static int loginId;
    #region 解压缩先声离线语音包

    /// <summary>
    /// Coroutine that keeps the offline package under Constants.path_SSound_eval in step with the
    /// server's version file. It downloads and extracts the zip when the eval folder is missing.
    /// action runs once at the end on every path, including when isAiEngine is set, when downloads
    /// fail and when extraction fails. Callers can therefore chain startup steps on it, but they
    /// cannot tell success from the callback.
    /// </summary>
    public static IEnumerator LoadAndUnzip(Action action = null)
    {
        // When isAiEngine is true, no folder, version file or package is touched and control goes
        // straight to action.
        if (!Constants.isAiEngine)
        {
            // The saved version file holds the server's raw reply bytes, and its whole text is
            // what gets compared below. It is never parsed into a version number.
            FileInfo versionFile = new FileInfo(Constants.path_SSound_eval + "/SSound_Version.json");
            if (!Directory.Exists(Constants.path_SSound_eval))
            {
                Debug.Log("创建先声离线包文件夹");
                Directory.CreateDirectory(Constants.path_SSound_eval);
            }

            WWW wWW;
            // First run with no local version file: the server copy is fetched and saved without
            // any comparison. Whether the package is then downloaded depends only on whether eval
            // already exists.
            if (!versionFile.Exists)
            {
                wWW = new UnityEngine.WWW(Constants.Url_SSound_Version);
                yield return wWW;
                if (wWW.error != null)
                {
                    Debug.Log(wWW.error);
                }
                else
                {
                    // The file is written only when the fetch succeeded. After a network error no
                    // file exists, so the next run takes this first-run branch again.
                    Stream stream = versionFile.Create();
                    stream.Write(wWW.bytes, 0, wWW.bytes.Length);
                    stream.Flush();
                    stream.Close();
                    stream.Dispose();
                }
            }
            else
            {
                // A version file exists, so the server copy is fetched again to decide whether the
                // installed package is stale.
                wWW = new UnityEngine.WWW(Constants.Url_SSound_Version);
                yield return wWW;
                if (wWW.error == null)
                {
                    // The local file is read through WWW as well, so both sides are compared as
                    // text from the same kind of object.
                    WWW wWW2 = new UnityEngine.WWW(Constants.path_SSound_eval + "/SSound_Version.json");
                    yield return wWW2;
                    // An ordinal string comparison, so any difference in the text, even
                    // whitespace, counts as a new version. The new bytes replace the saved file,
                    // and the eval folder is removed.
                    if (!wWW.text.Equals(wWW2.text))
                    {
                        versionFile.Delete();
                        Stream stream2 = versionFile.Create();
                        stream2.Write(wWW.bytes, 0, wWW.bytes.Length);
                        stream2.Flush();
                        stream2.Close();
                        stream2.Dispose();
                        Debug.Log("需要更新先声离线包！");
                        if (Directory.Exists(Constants.path_SSound_eval + "/eval"))
                        {
                            // Removing eval is what forces the download step below to run in this
                            // same pass.
                            Directory.Delete(Constants.path_SSound_eval + "/eval", recursive: true);
                        }
                    }
                }
                else
                {
                    // When the server can't be reached, the saved version and the existing eval
                    // folder are left as they are, so a previously installed package stays in
                    // place.
                    Debug.Log(wWW.error);
                }
            }

            // The eval folder's presence is the only sign that the package is installed, so the
            // zip must contain an eval folder at its root for this check to pass next time.
            if (!Directory.Exists(Constants.path_SSound_eval + "/eval"))
            {
                Debug.Log("正在下载先声离线包");
                wWW = new UnityEngine.WWW(Constants.Url_SSound_zip);
                yield return wWW;
                if (wWW.error != null)
                {
                    Debug.Log(wWW.error);
                }
                else
                {
                    byte[] bytes = wWW.bytes;
                    Debug.Log("离线包下载完毕");
                    // The zip is written to disk first because extraction goes through the
                    // path-based UnzipFile overload.
                    File.WriteAllBytes(Constants.path_SSound_eval + "/SSound.zip", bytes);
                    // If extraction reports failure, any partly extracted eval folder is removed.
                    // Eval is then missing again, so the next run retries the download even though
                    // the version file already holds the new version.
                    if (!UnzipFile(Constants.path_SSound_eval + "/SSound.zip", Constants.path_SSound_eval)
                        && Directory.Exists(Constants.path_SSound_eval + "/eval"))
                    {
                        Directory.Delete(Constants.path_SSound_eval + "/eval", recursive: true);
                    }
                    // The temporary zip is removed whether extraction succeeded or not.
                    new FileInfo(Constants.path_SSound_eval + "/SSound.zip").Delete();
                }
            }

            Debug.Log("先声离线包检测完毕！");
        }
        action?.Invoke();
    }

    /// <summary>
    /// 解压缩zip文件
    /// </summary>
    /// <param name="_filePathName"></param>
    /// <param name="_outputPath"></param>
    /// <param name="_password"></param>
    /// <returns></returns>
    static bool UnzipFile(string _filePathName, string _outputPath, string _password = null)
    {
        // Path-based entry point. It returns false for a null or empty path or output folder, or
        // when opening or extracting throws. Otherwise it returns whatever the stream overload
        // returns.
        if (string.IsNullOrEmpty(_filePathName) || string.IsNullOrEmpty(_outputPath)) { return false; }

        try
        {
            return UnzipFile(File.OpenRead(_filePathName), _outputPath, _password);
        }
        catch (System.Exception e)
        {
            Debug.LogError("[ZipUtility.UnzipFile]: " + e);
            return false;
        }
    }

    /// <summary>
    /// Extracts every entry of a zip stream into _outputPath, creating folders as needed. It
    /// returns false on the first file that fails to write, and files already extracted stay on
    /// disk. Entries with an empty name, or that resolve outside the output folder, are skipped and
    /// logged without failing the call.
    /// </summary>
    static bool UnzipFile(Stream _inputStream, string _outputPath, string _password = null)
    {
        if (_inputStream == null || string.IsNullOrEmpty(_outputPath)) { return false; }

        if (!Directory.Exists(_outputPath))
        {
            Directory.CreateDirectory(_outputPath);
        }

        // The root is made absolute and given a trailing separator so that the prefix test below
        // matches whole folder names. For example, root "/d/eval" would also prefix "/d/evalX/a",
        // but "/d/eval/" does not.
        string rootPath = Path.GetFullPath(_outputPath);
        if (!rootPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
        {
            rootPath += Path.DirectorySeparatorChar;
        }

        ZipEntry zipEntry = null;
        using (var zipInputStream = new ZipInputStream(_inputStream))
        {
            // The password is applied only when it is non-empty, so encrypted entries need one to
            // be passed in.
            if (!string.IsNullOrEmpty(_password))
                zipInputStream.Password = _password;
            // GetNextEntry moves the stream to the next entry's data. The Read loop below then
            // sees only that entry's bytes.
            while ((zipEntry = zipInputStream.GetNextEntry()) != null)
            {
                if (string.IsNullOrEmpty(zipEntry.Name))
                {
                    continue;
                }

                // GetFullPath resolves "..". An entry named "../x.txt" under "/d/out" becomes
                // "/d/x.txt", which fails the prefix test and is skipped.
                string tempFilePathName = Path.GetFullPath(Path.Combine(_outputPath, zipEntry.Name));
                if (!tempFilePathName.StartsWith(rootPath, StringComparison.Ordinal))
                {
                    Debug.LogError("[ZipUtility.UnzipFile]: entry outside output folder: " + zipEntry.Name);
                    continue;
                }

                // Directory entries only create folders. Files also create their parent folder
                // below, because a zip may list files without separate directory entries.
                if (zipEntry.IsDirectory)
                {
                    Directory.CreateDirectory(tempFilePathName);
                }
                else
                {
                    try
                    {
                        // File.Create overwrites an existing file of the same name, so
                        // re-extracting over an old package replaces its files.
                        Directory.CreateDirectory(Path.GetDirectoryName(tempFilePathName));
                        using (var fileStream = File.Create(tempFilePathName))
                        {
                            // Copies in 1024-byte chunks. Read returns 0 at the end of the current
                            // entry, which ends the loop.
                            var bytes = new byte[1024];
                            while (true)
                            {
                                var size = zipInputStream.Read(bytes, 0, bytes.Length);
                                if (size > 0)
                                {
                                    fileStream.Write(bytes, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError("[ZipUtility.UnzipFile]: " + e);
                        // The first write failure stops the whole extraction, and later entries
                        // are not processed.
                        return false;
                    }
                }
            }
        }
        // Also reached when some entries were skipped for an empty name or a path outside the
        // folder.
        return true;
    }
    #endregion

    #region 用户登录

    /// <summary>
    /// 发送Post请求，使用 UnityWebRequest
    /// </summary>
    public static IEnumerator LoginSendPost(string _account, string _password, Action<string> fAction = null, Action sAction = null)
    {  
        // safekey is the MD5 of the secret id followed by the timestamp. UpdatePortrait and
        // UpdateUserCardTime sign their requests the same way, and the timestamp is sent alongside
        // so the server can rebuild the key.
        string timestamp = Tools.GetTimeStamp();
        string safekey = Tools.UserMd5(Constants.TKsecretid + timestamp);
        // The Unity device id is posted with the credentials so each login names the machine it
        // came from.
        string deviceid = SystemInfo.deviceUniqueIdentifier;
        WWWForm form = new WWWForm();
        form.AddField("safekey", safekey, Encoding.UTF8);
        form.AddField("timestamp", timestamp, Encoding.UTF8);
        form.AddField("account", _account, Encoding.UTF8);
        form.AddField("password", _password, Encoding.UTF8);
        form.AddField("deviceid", deviceid, Encoding.UTF8);
        WWW postData = new UnityEngine.WWW(Constants.LoginURL, form);
        yield return postData;
        // On a transport error only fAction runs, with a network-problem message. sAction is not
        // called.
        if (postData.error != null)
        {
            Debug.Log(postData.error);
            fAction?.Invoke("网络问题");
        }
        else
        {
            Debug.Log("[登录数据]-->" + postData.text);
            // The reply may carry extra lines before the status. Only the last newline-separated
            // line is parsed, and errorinfo.errorid is read from it.
            string[] strs = postData.text.Split('\n');
            int id = int.Parse(JsonMapper.ToObject(strs[strs.Length - 1])["errorinfo"]["errorid"].ToString());
            
            // On errorid 1, the full reply text, not just the last line, goes to
            // Data.LoadLoginData before sAction runs. Codes 11 and 21 give fAction a message, and
            // 12 and 22 give it an empty string. Any other code calls neither callback.
            if (id == 1)
            {
                Debug.Log("Login OK.");
                Data.LoadLoginData(postData.text);
                sAction?.Invoke();
            }
            else if (id==11)
            {                
                fAction?.Invoke("程序问题 11 参数不全");
            }
            else if (id == 12)
            {
                fAction?.Invoke("");              
            }
            else if (id == 21)
            {
                fAction?.Invoke("账号或密码错误");

            }
            else if (id == 22)
            {
                fAction?.Invoke("");    
            }
        }
    }

    /// <summary>
    /// 从服务器拿到用户头像
    /// </summary>
    public static void SetPortrait()
    {
        // The avatar URL comes from the login data. The loop spins until the request is done, then
        // either logs the error through LogManager.WebLog and returns with UserPortrait unchanged,
        // or breaks out so the texture is stored.
        WWW www = new WWW(Data.loginData.data.avatar);
        while (true)
        {
            if (www.isDone)
            {
                if (www.error == null)
                {
                    break;
                }
                LogManager.WebLog(www.url, null, www.error);
                return;
            }
        }
        Debug.Log("获取头像");
        UserPortrait = www.texture;
    }
    #endregion

    #region 下载图片，保存到本地

    /// <summary>
    /// 通过URL下载Texture2D
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static Texture2D GetHeadTexture(string url)
    {
        // Waits synchronously for the download, then returns the texture, or null after logging
        // when the request reported an error.
        WWW www = new WWW(url);
        do
        {

        } while (!www.isDone);
        if (www.error != null)
        {
            Debug.Log("[网络错误]");
            return null;
        }
        else
        {
            return www.texture;
        }
    }

    /// <summary>
    /// 通过URL下载Texture2D
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static Sprite DownLoadSpriteByUrl(string url)
    {
        // Same synchronous wait as GetHeadTexture. On error it also records the URL through
        // LogManager.WebLog and returns null.
        WWW www = new WWW(url);
        do
        {

        } while (!www.isDone);
        if (www.error != null)
        {
            LogManager.WebLog(www.url, null, www.error);
            Debug.Log("[网络错误]");
            return null;
        }
        else
        {            
            // The sprite covers the whole texture and pivots on its center. A 256x128 texture
            // gives Rect(0,0,256,128) and pivot (0.5,0.5).
            return Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));           
        }
    }
    #endregion

    #region 更新用户头像

    /// <summary>
    /// 更新用户头像
    /// </summary>
    /// <param name="avatar"></param>
    /// <returns></returns>
    public static int UpdatePortrait(Byte[] avatar)
    {
        // The result stays -1 unless the reply's errorinfo.errorid is 1, which sets it to 0.
        // Transport errors, codes 11 and 12, and every other code all return -1.
        int result = -1;
        //时间戳
        string timestamp = Tools.GetTimeStamp();
        //Sign密文        
        string safekey = Tools.UserMd5(Constants.TKsecretid + timestamp);
        //发送信息
        WWWForm form = new WWWForm();
        form.AddField("safekey", safekey, Encoding.UTF8);
        form.AddField("timestamp", timestamp, Encoding.UTF8);
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        // The image bytes go as a binary field, which makes WWWForm send the form as multipart.
        form.AddBinaryData("avatar", avatar);
        WWW www = new WWW(Constants.UpdatePortrait, form);
        //等待应答
        do
        {

        } while (!www.isDone);
        if (www.error != null)
        {
            Debug.Log("网络错误");
        }
        else
        {
            int id = int.Parse(JsonMapper.ToObject(www.text)["errorinfo"]["errorid"].ToString());
            if (id == 1)
            {
                Debug.Log(www.text);
                PortraitData json = JsonUtility.FromJson<PortraitData>(www.text);
                result = 0;
            }
            else if (id == 11 || id == 12)
            {
                Debug.Log("11");
            }
        }
        return result;
    }
    #endregion

    #region 数据更新
    /// <summary>
    /// 更新用户剩余登录试用时间
    /// </summary>
    /// <param name="userCardTime"></param>
    /// <param name="stopCallBake"></param>
    /// <param name="errerCalbake"></param>
    /// <returns></returns>
    public static IEnumerator UpdateUserCardTime(int userCardTime, Action stopCallBake,Action errerCalbake = null)
    {
        string timestamp = Tools.GetTimeStamp();
        string key;
        // Card choice: the current cardObj's id when one is set. Otherwise it is the first key in
        // CardDic whose value is true, in the dictionary's enumeration order. If CardDic is empty
        // or has no true value, Constants.CardList[0] is used.
        if (Data.cardObj == null)
        {
            key = Constants.CardList[0];
            foreach (var item in Data.CardDic.Keys)
            {
                if (Data.CardDic[item])
                {
                    key = item;
                    break;
                }
            }
        }
        else
        {
            key = Data.cardObj.id;
        }
      
        string safekey = Tools.UserMd5(Constants.TKsecretid + timestamp);
        WWWForm form = new WWWForm();
        form.AddField("safekey", safekey, Encoding.UTF8);
        form.AddField("timestamp", timestamp, Encoding.UTF8);
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("card", key, Encoding.UTF8);
        // The time is posted as an integer field, so its unit is whatever the caller passes in
        // userCardTime.
        form.AddField("time", userCardTime);

        #region testLog
        // The encoded body is decoded as UTF-8 only to write it to the time log.
        byte[] postData = form.data;
        string resultZh = Encoding.UTF8.GetString(postData, 0, postData.Length);
        LogManager.Log("[TimeLog]"+ resultZh);
        #endregion
        WWW postData1 = new UnityEngine.WWW(Constants.UpdateUserCardTime, form);
        yield return postData1;
        // Transport errors and any errorid other than 1 both log through WebLog with the form and
        // then call errerCalbake.
        if (postData1.error != null)
        {
            LogManager.WebLog(postData1.url, form, postData1.error);
            Debug.Log(postData1.error);
            errerCalbake?.Invoke();
        }
        else
        {
            Debug.Log(postData1.text);
            int id = int.Parse(JsonMapper.ToObject(postData1.text)["errorinfo"]["errorid"].ToString());

            if (id == 1)
            {
                // stopCallBake is invoked without a null check, so callers must pass one.
                stopCallBake.Invoke();
                LogManager.Log("userCardTime：" + userCardTime);
            }
            else
            {
                LogManager.WebLog(postData1.url, form, id.ToString());
                errerCalbake?.Invoke();
            }
        }
    }

    /// <summary>
    /// 更新用户先声剩余时机
    /// </summary>
    /// <param name="userTimes"></param>
    /// <param name="stopCallBake"></param>
    /// <param name="errerCalbake"></param>
    /// <returns></returns>
    public static IEnumerator UpdateUserAiEngine(int userTimes, Action stopCallBake, Action errerCalbake = null)
    {
        //时间戳
        string timestamp = Tools.GetTimeStamp();
        //Sign密文        
        string sign = Tools.UserMd5(timestamp + Constants.ExamSecret);

        WWWForm form = new WWWForm();
        form.AddField("sign", sign, Encoding.UTF8);
        // The timestamp is posted as an int, so int.Parse throws unless Tools.GetTimeStamp returns
        // a plain integer within int range.
        form.AddField("timestamp", int.Parse(timestamp));
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("times", userTimes);


        WWW postData = new UnityEngine.WWW(Constants.UpdateAiEngineTimes, form);
        yield return postData;
        if (postData.error != null)
        {
            LogManager.WebLog(postData.url, form, postData.error);

            Debug.Log(postData.error);
            errerCalbake?.Invoke();
        }
        else
        {
            Debug.Log(postData.text);
            // Success here is a top-level "code" of 200, not errorinfo.errorid 1 as in the login
            // and card-time replies.
            int code = int.Parse(JsonMapper.ToObject(postData.text)["code"].ToString());

            if (code == 200)
            {
                // stopCallBake is invoked directly, so it must not be null.
                stopCallBake.Invoke();
                LogManager.Log("AIEngine：" + userTimes);
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                errerCalbake?.Invoke();
            }
        }
    }
    #endregion

    #region 获取试卷

    /// <summary>
    /// 获取常规试卷
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetNormalPaper(string paperID, int pattern, Action<string, bool> action = null)
    {
        // The form is unsigned and carries only the account, the paper id and the pattern.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("paper_id", paperID, Encoding.UTF8);
        form.AddField("pattern", pattern);

        WWW postData = new UnityEngine.WWW(Constants.GetNormalPaperURL, form);
        yield return postData;
        if (postData.error != null)
        {
            action?.Invoke(postData.error, false);
        }
        else
        {
            string[] strs = postData.text.Split('\n');
          
            //states在返回串的最末端
            JsonData Rdata = JsonMapper.ToObject(strs[strs.Length-1]);
            int code = int.Parse(Rdata["code"].ToString());

            // Code 200 passes the "data" object as JSON text with true. Codes 300, 400, 401 and
            // 500 pass a message with false. Any code not listed here calls no callback.
            if (code == 200)
            {
                action?.Invoke(Rdata["data"].ToJson(), true);
            }
            else if (code == 300)
            {
                action?.Invoke("今日训练试卷数量已达上限", false);
            }
            else if (code == 400)
            {
                action?.Invoke("试卷不存在", false);
            }
            else if (code == 401)
            {
                action?.Invoke("签名认证失败", false);
            }
            else if (code == 500)
            {
                action?.Invoke("生成试卷失败", false);
            }
            else if(code == 203)
            {
                // Code 203 shows a dialog whose confirm button hides it and quits the application.
                // If no tip panel instance exists, no dialog appears, but the callback below still
                // runs.
                TipPanelInstance.Instance?.SetContent("系统提示", "当前软件版本过低，不支持该试卷，请升级后尝试", () =>
                {
                    TipPanelInstance.Instance.HideTipPanel();
                    Application.Quit();
                });
                // The caller receives the literal "503" for this 203 case.
                action?.Invoke("503", false);
            }
        }
    }

    /// <summary>
    /// 保存考试结果
    /// </summary>
    /// <param name="scoreData"></param>
    /// <param name="pattern">模式：0-自由练习 1-模拟考试 2-真题训练</param>
    /// <param name="action"></param>
    /// <param name="errAction"></param>
    /// <returns></returns>
    public static IEnumerator SaveExam(SaveExamScoreData scoreData, int pattern, Action action = null, Action errAction = null)
    {
        // The score data is serialized pretty-printed by JsonUtility and posted whole as the
        // "paper_grade" field.
        string json = JsonUtility.ToJson(scoreData,true);
        Debug.Log("<color=red>[paper_grade]---->></color>" + json);
        Debug.Log("<color=green>[pattern]---->></color>" + pattern);
        Tools.GetTimeStamp();

        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("paper_grade", json, Encoding.UTF8);
        form.AddField("pattern", pattern);

        WWW postData = new UnityEngine.WWW(Constants.SaveExamURL, form);
        yield return postData;
        if (postData.error != null)
        {
            LogManager.WebLog(postData.url, form, postData.error);

            Debug.Log("[网络错误]" + postData.error);
            errAction?.Invoke();
        }
        else
        {
            Debug.Log("[考试结果保存]-->" + postData.text);
            string[] strs = postData.text.Split('\n');

            //states在返回串的最末端
            string code = JsonMapper.ToObject(strs[strs.Length - 1])["code"].ToJson();
            switch (code)
            {
                case "200":
                    Debug.Log("考试结果保存成功");
                    action?.Invoke();
                    break;
                // Code 201, already uploaded, is treated as success and calls action. Because it
                // is not "200", it is still written to WebLog below.
                case "201":
                    Debug.Log("试卷已经上传，请勿重复上传");
                    action?.Invoke();
                    break;
                case "400":
                    Debug.Log("参数错误或者参数格式错误");
                    errAction?.Invoke();
                    break;
                case "401":
                    Debug.Log("签名验证失败");
                    errAction?.Invoke();
                    break;
                case "402":
                    Debug.Log("数据格式错误");
                    errAction?.Invoke();
                    break;
                case "500":
                    Debug.Log("程序响应错误");
                    errAction?.Invoke();
                    break;
            }
            // Every non-200 code is logged, including 201 and codes that matched no case and so
            // called neither callback.
            if (!code.Equals("200"))
            {
                LogManager.WebLog(postData.url, form, code);
            }
        }
    }

    /// <summary>
    /// 保存口语音频
    /// </summary>
    /// <param name="userAudio"></param>
    /// <param name="titleID"></param>
    /// <param name="pattern"></param>
    /// <param name="serial"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator SaveSpoken(byte[] userAudio, string titleID, int pattern, string serial, Action<string, bool> action = null)
    {
        Debug.Log("pattern:" + pattern);
        Debug.Log("serial:" + serial);
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("title_id", titleID, Encoding.UTF8);
        form.AddField("pattern", pattern);
        form.AddField("serial", serial, Encoding.UTF8);
        // Attaching the audio bytes makes the form multipart. The other fields identify the
        // account, question, pattern and serial for the server.
        form.AddBinaryData("audio", userAudio);

        WWW postData = new UnityEngine.WWW(Constants.SaveSpokenAudioURL, form);
        yield return postData;
        if (postData.error != null)
        {
            LogManager.WebLog(postData.url, form, postData.error);

            action?.Invoke("[网络错误]-->" + postData.error, false);
        }
        else
        {
            Debug.Log("[上传口语分数]-->" + postData.text);
            
            string[] strs = postData.text.Split('\n');

            //states在返回串的最末端
            JsonData backData = JsonMapper.ToObject(strs[strs.Length - 1]);
            int code = int.Parse(backData["code"].ToString());

            switch (code)
            {
                case 200:
                    Debug.Log("保存成功");
                    // The link is passed as JSON text, so a string value arrives with its
                    // surrounding quotes.
                    action?.Invoke(backData["data"]["audio_link"].ToJson(), true);
                    break;
                case 400:
                    Debug.Log("缺失参数");
                    action?.Invoke("400", false);
                    break;
                case 401:
                    Debug.Log("验签错误");
                    action?.Invoke("401", false);
                    break;
                case 501:
                    Debug.Log("IO错误");
                    action?.Invoke("501", false);
                    break;
                // Unlisted codes call no callback, but they are still logged by the check below.
                default:
                    break;
            }
            if (code != 200)
            {
                LogManager.WebLog(postData.url, form, code.ToString());
            }
        }
    }

    /// <summary>
    /// 获取试卷相似度
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetPaperSimilarity(Action<string> sucAction = null, Action failAction = null)
    {
        WWWForm form = new WWWForm();
        // The version sent is Constants.Version_Server, not Application.version as in
        // GetSimulationExamPaper.
        form.AddField("sfVer", Constants.Version_Server);

        WWW postData = new UnityEngine.WWW(Constants.GetPaperSimilarityURL, form);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log("[获取相似度失败]" + postData.error);
            failAction?.Invoke();
        }
        else
        {            
            // The whole reply, not its last line, is parsed, and on 200 the full text goes to
            // sucAction. Other codes only log; failAction runs only for transport errors.
            int code = int.Parse(JsonMapper.ToObject(postData.text)["code"].ToString());
            if (code == 200)
            {
                Debug.Log("[获取相似度成功]: " + postData.text);
                sucAction?.Invoke(postData.text);
            }
            else
            {
                Debug.Log("验签错误！");
                Debug.Log(postData.text);
            }
        }
    }

    /// <summary>
    /// 获取锻炼模式现存试卷
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetISExistsExercisePaper(string type,int pattern,Action<string, bool> sucAction = null, Action failAction = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account,Encoding.UTF8);
        form.AddField("paper_type", type, Encoding.UTF8);
        form.AddField("pattern", pattern);

        WWW postData = new UnityEngine.WWW(Constants.GetIsExistsExercisePaperURL, form);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log("获取锻炼模式试卷失败" + postData.error);
            failAction?.Invoke();
        }
        else
        {
            string[] strs = postData.text.Split('\n');

            //states在返回串的最末端
            JsonData backData = JsonMapper.ToObject(strs[strs.Length - 1]);
            int code = int.Parse(backData["code"].ToString());
            if(code == 200)
            {
                // Here the bool means that a saved paper exists rather than that the call
                // succeeded. An empty "data" object yields ("", false), and otherwise data.paper
                // is passed as JSON with true.
                if(backData["data"].ToJson() == "{}")
                {
                    sucAction?.Invoke("",false);
                }
                else
                {
                    sucAction?.Invoke(backData["data"]["paper"].ToJson(),true);
                }              

            }
            else if(code ==400)
            {
                Debug.Log("参数不合法");
            }
            else
            {
                Debug.Log("签名认证失败");
            }
        }
    }

    /// <summary>
    /// 获取历史考试记录
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetHistoryExamRecord(int pattern, Action<string,bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("pattern", pattern);
        WWW postData = new UnityEngine.WWW(Constants.GetExamRecordURL, form);
        yield return postData;
        if(postData.error != null)
        {
            action?.Invoke(postData.error,false);
        }
        else
        {
            string[] strs = postData.text.Split('\n');

            //states在返回串的最末端
            JsonData backData = JsonMapper.ToObject(strs[strs.Length - 1]);
            int code = int.Parse(backData["code"].ToString());

            // Code 200 passes "data" as JSON. Codes 400 and 401 and transport errors pass a
            // message with false, and any other code calls nothing.
            if(code == 200)
            {
                action?.Invoke(backData["data"].ToJson(),true);                
            }
            else if(code == 400)
            {
                action?.Invoke("参数不合法", false);
            }
            else if(code == 401)
            {
                action?.Invoke("验签失败", false);
            }
        }
    }

    /// <summary>
    /// 获取模拟考试试卷
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetSimulationExamPaper(string paperID, int pattern, Action<string, bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        // The paper id travels in a field named "paper_info", unlike the "paper_id" field used by
        // the other paper requests.
        form.AddField("paper_info", paperID, Encoding.UTF8);
        form.AddField("pattern", pattern);
        // The version sent is Application.version, so the server can answer 203 when the installed
        // build is too old.
        form.AddField("sfVer", Application.version);

        WWW postData = new UnityEngine.WWW(Constants.GetSimulationPaperURL, form);
        yield return postData;
        if (postData.error != null)
        {
            action?.Invoke(postData.error, false);
        }
        else
        {
            Debug.Log(postData.text);
            string[] strs = postData.text.Split('\n');

            //states在返回串的最末端
            JsonData backData = JsonMapper.ToObject(strs[strs.Length - 1]);
            int code = int.Parse(backData["code"].ToString());
            if(code == 200)
            {
                action?.Invoke(backData["data"]["paper"].ToJson(),true);
            }
            else if(code == 300)
            {
                action?.Invoke("生成试卷已达到今日最大数量", false);
            }
            else if (code == 400)
            {
                action?.Invoke("试卷不存在", false);
            }
            else if (code == 401)
            {
                action?.Invoke("签名认证失败", false);
            }
            else if(code == 500)
            {
                action?.Invoke("生成试卷失败", false);
            }
            else if (code == 203)
            {
                // Unlike the 203 case in GetNormalPaper, this dialog only hides itself when
                // confirmed, and the application keeps running.
                TipPanelInstance.Instance?.SetContent("系统提示", "当前软件版本过低，不支持该试卷，请升级后尝试", () => { TipPanelInstance.Instance.HideTipPanel(); });
                action?.Invoke("版本过低不能支持该试卷", false);
            }
        }
    }

    /// <summary>
    /// 获取历史考试的模拟试卷记录
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetHistorySimulationPaper(string paperID, Action<string, bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("paper_id", paperID, Encoding.UTF8);

        WWW postData = new UnityEngine.WWW(Constants.GetHistorySimulationPaperURL, form);
        yield return postData;
        if(postData.error != null)
        {
            action?.Invoke("获取历史模拟试卷失败：" + postData.error, false);
        }
        else
        {
            string[] strs = postData.text.Split('\n');

            //states在返回串的最末端
            JsonData backData = JsonMapper.ToObject(strs[strs.Length - 1]);
            int code = int.Parse(backData["code"].ToString());

            if (code == 200)
            {
                action?.Invoke(backData["data"]["paper"].ToJson(),true);
            }
            else if(code == 201)
            {
                action?.Invoke("获取历史模拟试卷失败：没有该试卷", false);
            }
            else if (code == 401)
            {
                action?.Invoke("获取历史模拟试卷失败：验签失败", false);
            }        
        }
    }
    
    /// <summary>
    /// 获取试卷列表中考试过的试卷
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetTestedPaper(string pID,Action<string, bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("paper_id", pID, Encoding.UTF8);
        WWW postData = new UnityEngine.WWW(Constants.GetTestedPaperURL, form);

        yield return postData;
        if (postData.error != null)
        {
            action?.Invoke("获取考试过的试卷失败："+ postData.error, false);
        }
        else
        {
            string[] strs = postData.text.Split('\n');

            //states在返回串的最末端
            JsonData backData = JsonMapper.ToObject(strs[strs.Length - 1]);
            int code = int.Parse(backData["code"].ToString());
            // Only 200 and 401 are handled. Any other code leaves the callback uncalled.
            if (code == 200)
            {
                action?.Invoke(backData["data"].ToJson(), true);
            }          
            else if (code == 401)
            {
                action?.Invoke("获取考试过的试卷失败：验签失败", false);
            }
        }
    }
    #endregion

    #region 获取音频
    /// <summary>
    /// 字节数组上传本地音频
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static IEnumerator UpdateAudioClip(byte[] bytes)
    {
        UpLoadAudioData upLoadAudioData = new UpLoadAudioData();
        upLoadAudioData.answers = new List<byte[]>();
        upLoadAudioData.answers.Add(bytes);
        upLoadAudioData.answers.Add(bytes);
        upLoadAudioData.answers.Add(bytes);

        WWWForm form = new WWWForm();

        WWW postData = new UnityEngine.WWW("192.168.1.115/exam/save_grade/", form);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log("上传音频失败" + postData.error);
        }
        else
        {
            Debug.Log("上传音频成功");
        }
    }

    /// <summary>
    /// 从URL下载音乐
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static IEnumerator DownLoadAudioClip(string url,Action<AudioClip> suAction = null, Action failAction = null)
    {
        Debug.Log("[audio url]-->" + url);
        WWW postData = new WWW(url);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log("下载音频出现网络问题");
            failAction?.Invoke();
        }
        else
        {
            // On success the clip is built from the downloaded bytes and handed to suAction.
            // failAction runs only on a transport error.
            AudioClip audioClip = postData.GetAudioClip();
            suAction?.Invoke(audioClip);
        }
    }

    /// <summary>
    /// 从URL下载音乐
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static IEnumerator LoadMp3ByWWW(string url,string clipName, Action<AudioClip,string> action)
    {
        WWW www = new WWW(url);
        // Yielding the WWW itself waits until it is done, so this loop body normally runs once.
        while (!www.isDone)
        {
            yield return www;
        }
        // The clip is requested as 2D and not streamed, before the error check. The callback runs
        // on both paths with the same arguments, so a failure shows only in the logs.
        AudioClip audio = www.GetAudioClip(false, false);
        if (www.error != null)
        {
            LogManager.WebLog(www.url, null, www.error);
            Debug.Log(www.error + "音频下载出错");
            action?.Invoke(audio,clipName);
            yield break;
        }
        Debug.Log(url + "音频请求成功");
        action?.Invoke(audio, clipName);        
    }
    #endregion

    #region 获取用户各个题型得分率
    public static IEnumerator GetPracticeDegree(Action<string, bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        WWW postData = new UnityEngine.WWW(Constants.GetPracticeDegreeURL, form);
        yield return postData;
        if (postData.error != null)
        {
            LogManager.WebLog(postData.url, form, postData.error);

            Debug.Log("获取用户题型得分率失败：" + postData.error);
        }
        else
        {
            string[] strs = postData.text.Split('\n');

            //states在返回串的最末端
            JsonData backData = JsonMapper.ToObject(strs[strs.Length - 1]);

            int code = int.Parse(backData["code"].ToString());
            if (code == 200)
            {
                // On 200 the whole status object is passed, not just its "data" member. Transport
                // errors only log and call no callback.
                action?.Invoke(backData.ToJson(), true);
            }
            else if(code == 401)
            {
                LogManager.WebLog(postData.url, form, code.ToString());

                action?.Invoke("获取用户题型得分率失败：验签失败", false);
            }
        }
    }
    #endregion

    #region 单词掌握度

    public static IEnumerator GetElementList()
    {
        string timestamp = Tools.GetTimeStamp();
        string name = Data.loginData.data.account;
        // A third signature scheme: MD5 of the timestamp, the account name and ARK, in that order,
        // posted as "security" along with the timestamp and username.
        string security = Tools.UserMd5(timestamp + name + Constants.ARK);
        WWWForm form = new WWWForm();
        form.AddField("security", security, Encoding.UTF8);
        form.AddField("timestamp", timestamp, Encoding.UTF8);
        form.AddField("username", Data.loginData.data.account, Encoding.UTF8);
        Debug.Log("timestamp: " + timestamp + "security: " + security + "username " + name);
        WWW postData = new UnityEngine.WWW(Constants.GetElementURl, form);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log("网络错误");
            LogManager.WebLog(postData.url, form, postData.error);
        }
        else
        {
            Debug.Log(postData.text);
            // JsonUtility parses the full reply, and code is compared as the string "200", so
            // ElementListData.code must deserialize as text.
            ElementListData elementListData = JsonUtility.FromJson<ElementListData>(postData.text);
            if (elementListData.code == "200")
            {
                // On success the server list replaces the local mastery list and is saved through
                // Data.SaveMasteryData.
                Data.mastery.elementlist = elementListData.data.elementList;
                Data.SaveMasteryData();
                Debug.Log("[mesteryData]-->" + elementListData.data.elementList.Count);
                Debug.Log(Data.mastery.elementlist.Count);
            }
            else
            {
                LogManager.WebLog(postData.url, form, elementListData.code);

                // On a non-200 code the local list is replaced by an empty one without saving. A
                // transport error leaves the list untouched.
                Data.mastery.elementlist = new List<ElementData>();
                Debug.Log("end");
            }
            Debug.Log(Data.mastery.elementlist.Count);
        }
    }

    public static IEnumerator UpdataElement(ElementData elementData, float time)
    {
        string timestamp = Tools.GetTimeStamp();
        string name = Data.loginData.data.account;
        // Signed the same way as GetElementList. The timestamp is taken here, before the delay
        // below.
        string security = Tools.UserMd5(timestamp + name + Constants.ARK);
        string json = JsonUtility.ToJson(elementData, true);
        Debug.Log(json);
        WWWForm form = new WWWForm();
        form.AddField("security", security, Encoding.UTF8);
        form.AddField("timestamp", timestamp, Encoding.UTF8);
        form.AddField("username", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("info", json, Encoding.UTF8);

        // Creating the WWW starts the request immediately. The wait below therefore delays only
        // when the reply is handled, not when the update is sent.
        WWW postData = new UnityEngine.WWW(Constants.UpdateElementURl, form);
        yield return new WaitForSeconds(time);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log("网络错误");
            LogManager.WebLog(postData.url, form, postData.error);
        }
        else
        {
            Debug.Log(postData.text);
            // Any code other than 200 is logged with the form that was sent. No callback exists,
            // so callers learn nothing about the outcome.
            int errorID = int.Parse(JsonMapper.ToObject(postData.text)["code"].ToString());
            if (errorID == 200)
            {
                Debug.Log("上传成功");
            }
            else
            {
                LogManager.WebLog(postData.url, form, errorID.ToString());
            }
        }
    }

    #endregion
}
