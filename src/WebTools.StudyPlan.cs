/*
 * These coroutines post the logged-in account, taken from Data.loginData, to study-plan, exam and
 * score endpoints, then read the reply's "code" with LitJson. Results reach callers through
 * callbacks, through static Data fields, or both. GetPlanCourse fills Data.taskCourseList and
 * Data.bookShelfList, and SetBookShelf later posts Data.bookShelfList back. The unit-exam methods
 * read the task id from Data.newTaskScoreObj, so that object must be set before they run. Some
 * methods use UnityWebRequest and others use WWW, but each is an IEnumerator that Unity runs with
 * StartCoroutine. The file also holds a public-IP lookup and an audio download helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using DG.Tweening;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class WebTools
{
    /// <summary>
    /// isNext changes two things: the request goes to the reset endpoint, and only the course list
    /// is replaced while the bookshelf is kept. The callback takes no arguments and runs on every
    /// path, so callers find out what changed only by reading Data.
    /// </summary>
    public static IEnumerator GetPlanCourse(System.Action action, bool isNext = false)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        string url = Constants.GetPlanCourseUrl;
        if (isNext)
        {
            url = Constants.NewTaskResetUrl;
        }
        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, form))
        {
            yield return webRequest.SendWebRequest();

            // On a transport error the callback still runs, and Data.taskCourseList and
            // Data.bookShelfList keep whatever values they held before.
            if (webRequest.error != null)
            {
                Debug.Log(webRequest.url);
                Debug.LogError(webRequest.error);
                action?.Invoke();
            }
            else
            {
                Debug.Log(webRequest.downloadHandler.text);
                JsonData jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);
                int code = int.Parse(jsonData["code"].ToString());
                
                // Both 200 and 201 count as success here. Any other code skips the assignments but
                // still reaches the callback at the end.
                if (code == 200 || code == 201)
                {
                    // The same "data" node is deserialized twice with JsonUtility into two
                    // different wrapper types, and each wrapper contributes one of its fields.
                    Data.taskCourseList = JsonUtility.FromJson<TaskCourseWebData>(jsonData["data"].ToJson()).course;
                    if (!isNext)
                    {
                        Data.bookShelfList = JsonUtility.FromJson<TaskBookShelfWeb>(jsonData["data"].ToJson()).bookshelf;
                    }
                }
                
                action?.Invoke();
            }
        }
    }
    
    
    
    /// <summary>
    /// Wraps Data.bookShelfList in SetTaskBookShelfWeb and posts it as the "books" field. The
    /// callback gets true only for code 200.
    /// </summary>
    public static IEnumerator SetBookShelf(Action<bool> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        // The second argument, true, makes JsonUtility pretty-print the JSON.
        string content = JsonUtility.ToJson(new SetTaskBookShelfWeb(){ data = Data.bookShelfList }
            , true);
        form.AddField("books", content);
        using (UnityWebRequest webRequest = UnityWebRequest.Post(Constants.SetBookShelfUrl, form))
        {
            yield return webRequest.SendWebRequest();

            if (webRequest.error != null)
            {
                Debug.Log(webRequest.url);
                Debug.LogError(webRequest.error);
                action?.Invoke(false);
            }
            else
            {
                Debug.Log(webRequest.downloadHandler.text);
                // Only 200 is accepted here. A 201 that GetPlanCourse treats as success counts as
                // failure in this method.
                if (int.Parse(JsonMapper.ToObject(webRequest.downloadHandler.text)["code"].ToString()) == 200)
                {
                    Debug.Log("保存成功");
                    action?.Invoke(true);
                }
                else
                {
                    action?.Invoke(false);
                }
            }
        }
    }


    /// <summary>
    /// 登录系统开放获取考试数据
    /// </summary>
    /// <param name="courseId"></param>
    /// <param name="unitName"></param>
    public static IEnumerator GetNewTaskExaminationData(string courseId,
        string gradeId,
        string unitName,
        Action<string, bool> action = null)
    {
        // Posts course, grade and unit to SetPlanCourseUrl. The callback receives either the
        // converted exam JSON with true, or with false a message or the numeric code as a string.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("courseId", courseId);
        form.AddField("gradeId", gradeId);
        form.AddField("unitName", unitName);
        // Yielding a WWW object suspends the coroutine until the download has finished.
        WWW postData = new WWW(Constants.SetPlanCourseUrl, form);

        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            // Failures are passed to LogManager.WebLog along with the URL, the form and the error
            // text.
            LogManager.WebLog(postData.url, form, postData.error);
            action("网络错误", false);
        }
        else
        {
            Debug.Log(postData.text);
            var vJsonData = LitJson.JsonMapper.ToObject(postData.text);
            int code = int.Parse(vJsonData["code"].ToString());
            if (code == 200)
            {
                // The "data" node goes to Tools.NewTaskStartExamDataToExaminationData. The
                // unit-exam path below uses a different converter,
                // Tools.NewTaskExamDataToExaminationData.
                action(Tools.NewTaskStartExamDataToExaminationData(vJsonData["data"].ToJson()), true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                action(code.ToString(), false);
            }
        }
    }

    /// <summary>
    /// 保存登录成绩
    /// </summary>
    /// <param name="pExaminationScoreData"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator SaveNewTaskExaminationScore(ExaminationScoreData pExaminationScoreData, System.Action action = null, System.Action errAction = null)
    {
        // Sends the score data's did as "id", spendTime as "duration" and the newTaskDetails
        // answers. Network errors and non-200 codes both run errAction, and only code 200 runs
        // action.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("id", pExaminationScoreData.did);
        form.AddField("score", pExaminationScoreData.score.ToString());
        form.AddField("duration", pExaminationScoreData.spendTime);
        // JsonUtility writes only the fields Unity can serialize, and prints them indented.
        string newTaskDetaisString = JsonUtility.ToJson(pExaminationScoreData.newTaskDetails, true);
        form.AddField("answers", newTaskDetaisString);
        WWW postData = new WWW(Constants.SetPlanCourseScoreUrl, form);

        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            errAction?.Invoke();
        }
        else
        {
            Debug.Log(postData.text);
            var vJsonData = LitJson.JsonMapper.ToObject(postData.text);
            int code = int.Parse(vJsonData["code"].ToString());
            if (code == 200)
            {
                Debug.Log("成绩保存成功");
                action?.Invoke();
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                errAction?.Invoke();
            }
        }
    }

    /// <summary>
    /// Reports no outcome to the caller; success or failure shows up only in the log.
    /// </summary>
    public static IEnumerator SetPlanConfig(int planType, Action action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("planType", planType);
        using (UnityWebRequest webRequest = UnityWebRequest.Post(Constants.SetPlanConfigUrl, form))
        {
            yield return webRequest.SendWebRequest();

            if (webRequest.error != null)
            {
                Debug.Log(webRequest.url);
                Debug.LogError(webRequest.error);
            }
            else
            {
                Debug.Log(webRequest.downloadHandler.text);
                if (int.Parse(JsonMapper.ToObject(webRequest.downloadHandler.text)["code"].ToString()) == 200)
                {
                    Debug.Log("保存成功");
                }
            }
        }
        // Runs after the using block has disposed the request, on success, on error and on any
        // code alike.
        action?.Invoke();
    }
    
    /// <summary>
    /// On code 200 the callback gets true and the text of data.openStatus. Transport errors and any
    /// other code give false and null.
    /// </summary>
    public static IEnumerator GetCheckCourse(Action<bool, string> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        using (UnityWebRequest webRequest = UnityWebRequest.Post(Constants.GetCheckCourse, form))
        {
            yield return webRequest.SendWebRequest();

            if (webRequest.error != null)
            {
                Debug.Log(webRequest.url);
                Debug.LogError(webRequest.error);
                action?.Invoke(false, null);
            }
            else
            {
                Debug.Log(webRequest.downloadHandler.text);
                var jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);
                if (int.Parse(jsonData["code"].ToString()) == 200)
                {
                    // ToString on a LitJson node returns its value as text, so the caller parses
                    // openStatus itself.
                    action?.Invoke(true, jsonData["data"]["openStatus"].ToString());
                }
                else
                {
                    action?.Invoke(false, null);
                }
            }
        }
    }
    
    /// <summary>
    /// The flag passed to the callback means only that the HTTP request went through. The server's
    /// code is passed back as a string for the caller to interpret.
    /// </summary>
    public static IEnumerator SetCheckCourse(Action<bool, string> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("password", Tools.UserMd5(password));
        using (UnityWebRequest webRequest = UnityWebRequest.Post(Constants.SetCheckCourse, form))
        {
            yield return webRequest.SendWebRequest();

            if (webRequest.error != null)
            {
                Debug.Log(webRequest.url);
                Debug.LogError(webRequest.error);
                action?.Invoke(false, null);
            }
            else
            {
                Debug.Log(webRequest.downloadHandler.text);
                var jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);
                action?.Invoke(true, jsonData["code"].ToString());
            }
        }
    }
    

    #region 新任务单元闯关
    
    /// <summary>
    /// 新任务单元闯关考试
    /// </summary>
    /// <param name="action"></param>
    public static IEnumerator GetNewTaskUnitExaminationData(Action<string, bool> action = null)
    {
        // Reads the task id from Data.newTaskScoreObj, so that object must already be filled in
        // when this starts.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("taskId", Data.newTaskScoreObj.taskId);
        WWW postData = new WWW(Constants.GetNewTaskUnitExam, form);

        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action("网络错误", false);
        }
        else
        {
            Debug.Log(postData.text);
            var vJsonData = LitJson.JsonMapper.ToObject(postData.text);
            int code = int.Parse(vJsonData["code"].ToString());
            if (code == 200)
            {
                // Passes the "data" node through Tools.NewTaskExamDataToExaminationData before
                // handing it to the callback.
                action(Tools.NewTaskExamDataToExaminationData(vJsonData["data"].ToJson()), true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                action(code.ToString(), false);
            }
        }
    }

    /// <summary>
    /// 保存登录成绩
    /// </summary>
    /// <param name="pExaminationScoreData"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator SetNewTaskUnitExaminationScore(ExaminationScoreData pExaminationScoreData, System.Action action = null, System.Action errAction = null)
    {
        // Like SaveNewTaskExaminationScore, except that the task id comes from Data and the
        // details are posted as "result" rather than "answers".
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("taskId", Data.newTaskScoreObj.taskId);
        form.AddField("score", pExaminationScoreData.score.ToString());
        form.AddField("duration", pExaminationScoreData.spendTime);
        // Newtonsoft is used here instead of JsonUtility. It serializes public properties and
        // dictionaries, which JsonUtility skips, and indents the output.
        string newTaskDetaisString = JsonConvert.SerializeObject(pExaminationScoreData.newTaskUnitDetails, Formatting.Indented);
        form.AddField("result", newTaskDetaisString);
        WWW postData = new WWW(Constants.SetNewTaskUnitExam, form);

        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            errAction?.Invoke();
        }
        else
        {
            Debug.Log(postData.text);
            var vJsonData = LitJson.JsonMapper.ToObject(postData.text);
            int code = int.Parse(vJsonData["code"].ToString());
            if (code == 200)
            {
                Debug.Log("成绩保存成功");
                action?.Invoke();
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                errAction?.Invoke();
            }
        }
    }


    #endregion

    
    /// <summary>
    /// 查询公网IP地址
    /// </summary>
    /// <returns></returns>
    public static IEnumerator QueryIPCoroutine(Action<bool> action)
    {
        // When Tools.GetExtranetIp returns an empty string, the callback gets false and no request
        // is sent.
        string ip = Tools.GetExtranetIp();
        if (ip == string.Empty)
        {
            action(false);
        }
        else
        {
            // The body is built by hand as the "ip=" key followed by the address. It is not
            // encoded as a form.
            string bodyData = $"ip={ip}";
            Debug.Log(bodyData);
            // The request is created with an empty body and then given a raw UTF-8 upload handler.
            // That is why the form content type is set explicitly below.
            UnityWebRequest request = UnityWebRequest.Post(Constants.QueryIPUrl, "");
            byte[] convertedPostData = System.Text.Encoding.UTF8.GetBytes(bodyData);
            request.uploadHandler = new UploadHandlerRaw(convertedPostData);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded; charset=UTF-8");
            // The service reads its key from an "APPCODE " prefix placed in the Authorization
            // header.
            request.SetRequestHeader("Authorization", "APPCODE " + Constants.QueryIPCode);

            yield return request.SendWebRequest();

            if (request.error != null)
            {
                Debug.LogError("请求失败: " + request.error);
                Debug.LogError("返回内容: " + request.downloadHandler.text);
                action(false);
            }
            else
            {
                
                Debug.Log("状态码: " + request.responseCode);
                Debug.Log("响应: " + request.downloadHandler.text);
                // Unlike the other methods, success here depends on the HTTP status code, not on a
                // "code" field in the JSON.
                if (request.responseCode == 200)
                {
                    // Only the "data" node is kept. It is deserialized into Data.queryvData for
                    // other code to read.
                    Data.queryvData = JsonUtility.FromJson<QueryvData>(JsonMapper.ToObject(request.downloadHandler.text)["data"].ToJson());
                    action(true);
                }
                else
                {
                    action(false);
                }
            }
        }
    }

    /// <summary>
    /// 生成试卷并获取试卷数据
    /// </summary>
    public static IEnumerator GetNormalExaminationData(Action<string, bool> action, string paperID, int pattern)
    {
        // Sends the paper id and account as UTF-8, along with the pattern and Application.version
        // as "sfVer". The 203 branch below reports the app version as too low for the paper.
        WWWForm form = new WWWForm();
        form.AddField("paper_info", paperID, System.Text.Encoding.UTF8);
        form.AddField("account", Data.loginData.data.account, System.Text.Encoding.UTF8);
        form.AddField("pattern", pattern);
        form.AddField("sfVer", Application.version);
        WWW postData = new WWW(Constants.GetNormalPaperURL, form);

        yield return postData;

        if (postData.error != null)
        {
            Debug.Log("[网络错误]" + postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action?.Invoke("网络错误", false);
        }
        else
        {
            Debug.Log("[试卷生成，试卷数据]-->" + postData.text);
            // Only the last line of the response is parsed, so text printed before the JSON line
            // is ignored. For example, "notice\n{...}" parses just "{...}".
            string[] lines = postData.text.Split('\n');
            JsonData vJsonData = JsonMapper.ToObject(lines[lines.Length - 1]);
            // The code is compared as the node's JSON text. A numeric 200 becomes "200", but a
            // code sent as a JSON string would keep its quotes and match no case.
            string code = vJsonData["code"].ToJson();
            switch (code)
            {
                case "200":
                    Debug.Log("生成试卷成功");
                    action(vJsonData["data"]["paper"].ToJson(), true);
                    break;
                case "203":
                    Debug.Log("版本过低不能支持该试卷");
                    // For 203 the callback is not called immediately. It runs only when the user
                    // confirms the tip panel, which also hides loadBookPanel if the active scene
                    // is AppMain.
                    TipPanelInstance.Instance?.SetContent("系统提示", "当前软件版本过低，不支持该试卷，请升级后尝试", () =>
                    {
                        TipPanelInstance.Instance.HideTipPanel();
                        action?.Invoke("版本过低不能支持该试卷", false);
                        if (SceneManager.GetActiveScene().name.Equals("AppMain"))
                        {
                            PageManager.Get.loadBookPanel.SetActive(false);
                        }
                    }, null, true, false);
                    break;
                case "400":
                    action("没有该试卷", false);
                    break;
                case "401":
                    action("签名验证失败", false);
                    break;
                case "500":
                    action("试卷生成失败", false);
                    break;
            }
            // Every non-200 code is logged here, including codes not listed above. Those unlisted
            // codes never call the callback.
            if (code != "200")
            {
                LogManager.WebLog(postData.url, form, code);
            }
        }
    }

    #region 下载声音
    public static IEnumerator GetAudioClip(string url, string clipName, Action<AudioClip, string> action)
    {
        // The download is polled once per frame until isDone is true.
        WWW www = new WWW(url);
        string audioType = url;
        // The extension is taken from after the last dot and lowercased, so "…/clip.MP3" becomes
        // "mp3".
        audioType = audioType.Substring(audioType.LastIndexOf(".") + 1).ToLower();

        while (!www.isDone)
        {
            yield return null;
        }

        if (www.error != null)
        {
            Debug.Log(www.error);
        }
        else
        {
            //按扩展名创建音频片段
            AudioType type = audioType == "mp3" ? AudioType.MPEG : audioType == "ogg" ? AudioType.OGGVORBIS : AudioType.WAV;
            // The arguments make a 2D clip that is fully loaded rather than streamed. Any
            // extension other than mp3 or ogg is decoded as WAV.
            AudioClip clip = www.GetAudioClip(false, false, type);
            clip.name = clipName;


            // The callback gets the clip, named after clipName, and the URL. On a download error
            // the message is only logged and the callback is not called.
            action(clip, www.url);
        }
    }
    #endregion

}
