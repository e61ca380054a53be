/*
 * Static coroutines that post forms to server endpoints and hand the parsed replies to caller
 * callbacks, covering cloze and ReadCQ questions and records, essays, spoken-word scores, regions,
 * user checks, practice records, course books, study time and SMS codes. Most methods build a
 * WWWForm carrying the account from Data.loginData, pick a URL from Constants, yield until the
 * request finishes, then read the integer "code" of the LitJson-parsed reply and treat 200 as
 * success. Where Data.courseExam is ReadCQ, the cloze methods switch to the ReadCQ endpoints. Some
 * methods write shared static state (Data.courseBookSectionList, Data.taskConfig, the
 * SpeakListenTimesManager singleton). UpdateCourseVideoTime reads Data.openCourseBookSection and
 * its index, so those must be set before it runs, while NowSenData and SetBookTime block their
 * caller until the request completes.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public partial class WebTools
{
    #region 获取完形填空题目
    /// <summary>
    /// Fetches one cloze or ReadCQ question and repackages it as a whole ExaminationData JSON
    /// string, so the caller gets the same shape as a multi-paper exam. The callback receives that
    /// JSON with true, or a fixed text or the numeric code as text with false. grade_id is added
    /// only when it is non-null.
    /// </summary>
    public static IEnumerator GetClozeTitle(Action<string,bool> action = null, string grade_id = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        if (grade_id != null)
            form.AddField("grade_id", grade_id);
        string url = Constants.GetClozeTitleUrl;
        // Only ReadCQ changes the endpoint; every other Data.courseExam value keeps the cloze URL
        // assigned just above.
        switch (Data.courseExam)
        {
            case Data.CourseExam.ReadCQ:
                url = Constants.GetReadCQTitleUrl;
                break;
        }
        WWW postData = new WWW(url, form);
        // Suspends the coroutine until the request completes, whether it succeeded or failed;
        // error and text are meaningful only after this point.
        yield return postData;

        // A transport-level failure is reported with a fixed message and false, and the server's
        // own code is never looked at on this path.
        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action("网络错误", false);
        }
        else
        {
            Debug.Log("获取完形填空题目" + postData.text);
            JsonData jsonData = JsonMapper.ToObject(postData.text);
            // The reply must be an object with a numeric "code"; ToJson on a number yields its
            // digits, so 200 round-trips through "200" back to 200.
            int code = int.Parse(jsonData["code"].ToJson());
            if (code == 200)
            {
                // The "data" member is re-serialized by LitJson and then mapped by Unity's
                // JsonUtility onto a single ExaminationTopicDate.
                ExaminationTopicDate data = JsonUtility.FromJson<ExaminationTopicDate>(jsonData["data"].ToJson());
                // Wraps the one topic: if its estimatedTime is 600, the result has esTime 600 and
                // a tp list holding one paper whose topic list contains only this topic.
                ExaminationData examinationData = new ExaminationData();
                examinationData.tp= new List<ExaminationPaperDate>();
                examinationData.esTime = data.estimatedTime;
                examinationData.tp.Add(new ExaminationPaperDate());
                examinationData.tp[0].topic = new List<ExaminationTopicDate>() { data };
                // The callback gets pretty-printed JSON text (second argument true), not the
                // object, so the caller must parse it again.
                action(JsonUtility.ToJson(examinationData, true), true);
            }
            else
            {
                // Non-200 codes are logged with the URL and form, then passed on as text, e.g. a
                // code of 500 reaches the callback as "500" with false.
                LogManager.WebLog(postData.url, form, code.ToString());
                action(code.ToString(), false);
            }
        }
    }
    #endregion

    #region 获取作文题目
    /// <summary>
    /// Chooses the endpoint from which ids are given: neither uses the title URL, id alone the
    /// record URL, and titleid the record-title URL even when id is also set, in which case both
    /// fields are still sent. Unlike the cloze fetches, the callback gets the raw "data" JSON
    /// unchanged.
    /// </summary>
    public static IEnumerator GetEssayTitle(string id = null,string titleid = null, Action<string, bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        string url = Constants.GetEssayTitleUrl;
        if (id!=null)
        {
            form.AddField("id", id);
            url = Constants.GetEssayRecordUrl;
        }
        if (titleid!=null)
        {
            form.AddField("titleid", titleid);
            url = Constants.GetEssayRecordTitleUrl;
        }
        
        WWW postData = new WWW(url, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action("网络错误", false);
        }
        else
        {
            Debug.Log("获取题目" + postData.text);
            JsonData jsonData = JsonMapper.ToObject(postData.text);
            int code = int.Parse(jsonData["code"].ToJson());
            if (code == 200)
            {
                action(jsonData["data"].ToJson(), true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                action(code.ToString(), false);
            }
        }
    }
    #endregion

    #region 获取完形填空题目(从考试记录)
    /// <summary>
    /// Overload keyed by an int titleid, which keeps it apart from the string grade_id overload; it
    /// uses the exam-record endpoints but wraps the reply exactly as the first GetClozeTitle does.
    /// </summary>
    public static IEnumerator GetClozeTitle(int titleid, Action<string, bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("titleid", titleid);
        string url = Constants.GetClozeRecordExamUrl;
        switch (Data.courseExam)
        {
            case Data.CourseExam.ReadCQ:
                url = Constants.GetReadCQRecordExamUrl;
                break;
        }
        WWW postData = new WWW(url, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action("网络错误", false);
        }
        else
        {
            Debug.Log("获取完形填空题目" + postData.text);
            JsonData jsonData = JsonMapper.ToObject(postData.text);
            int code = int.Parse(jsonData["code"].ToJson());
            if (code == 200)
            {
                ExaminationTopicDate data = JsonUtility.FromJson<ExaminationTopicDate>(jsonData["data"].ToJson());
                ExaminationData examinationData = new ExaminationData();
                examinationData.tp = new List<ExaminationPaperDate>();
                examinationData.esTime = data.estimatedTime;
                examinationData.tp.Add(new ExaminationPaperDate());
                examinationData.tp[0].topic = new List<ExaminationTopicDate>() { data };
                action(JsonUtility.ToJson(examinationData, true), true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                action(code.ToString(), false);
            }
        }
    }
    #endregion

    #region 获取完形填空题目(从做题记录)
    /// <summary>
    /// Same wrapping again, keyed by a record id, with one addition: the supplied timeText is
    /// stored in self_time so the returned JSON carries it alongside esTime.
    /// </summary>
    public static IEnumerator GetClozeRecordTitle(int id,string timeText, Action<string, bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("id", id);
        string url = Constants.GetClozeRecordTitleUrl;
        switch (Data.courseExam)
        {
            case Data.CourseExam.ReadCQ:
                url = Constants.GetReadCQRecordTitleUrl;
                break;
        }
        WWW postData = new WWW(url, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action("网络错误", false);
        }
        else
        {
            Debug.Log("获取完形填空题目" + postData.text);
            JsonData jsonData = JsonMapper.ToObject(postData.text);
            int code = int.Parse(jsonData["code"].ToJson());
            if (code == 200)
            {
                ExaminationTopicDate data = JsonUtility.FromJson<ExaminationTopicDate>(jsonData["data"].ToJson());
                ExaminationData examinationData = new ExaminationData();
                examinationData.tp = new List<ExaminationPaperDate>();
                examinationData.esTime = data.estimatedTime;
                examinationData.tp.Add(new ExaminationPaperDate());
                examinationData.tp[0].topic = new List<ExaminationTopicDate>() { data };
                // Only this variant fills self_time; the other two cloze fetches leave it at its
                // default.
                examinationData.self_time = timeText;
                action(JsonUtility.ToJson(examinationData, true), true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                action(code.ToString(), false);
            }
        }
    }
    #endregion

    #region 获取完形填空做题记录
    /// <summary>
    /// Fetches the list of cloze or ReadCQ records. The callback gets (true, list) on code 200, and
    /// (false, null) on a transport error or any other code; action may be null because every call
    /// goes through ?.Invoke.
    /// </summary>
    public static IEnumerator GetClozeRecord(Action<bool, ListData<ClozeRecordData>> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);

        string url = Constants.GetClozeRecordUrl;
        switch (Data.courseExam)
        {
            case Data.CourseExam.ReadCQ:
                url = Constants.GetReadCQRecordUrl;
                break;
        }
        WWW postData = new WWW(url, form);

        // Decodes the encoded form body as UTF-8 only for the log line, which shows the request
        // like a query string such as url?account=...; the request is already built, so nothing
        // sent changes.
        byte[] b = form.data;
        string t = Encoding.UTF8.GetString(b, 0, b.Length);
        Debug.Log(postData.url + "?" + t);
        yield return postData;
        // IsNullOrEmpty is used here, while the fetches above test only for null, so here an empty
        // error string is also treated as success.
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取完形填空做题记录失败：" + postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log("获取完形填空做题记录: " + postData.text);
            JsonData jsonData = JsonMapper.ToObject(postData.text);
            int code = int.Parse(jsonData["code"].ToJson());
            if (code == 200)
            {
                Debug.Log("获取完形填空做题记录成功");
                // The whole reply, not just its data member, is mapped onto ListData, so
                // ListData's fields must match the reply's top-level members; LitJson is used
                // above only to read the code.
                action?.Invoke(true, JsonUtility.FromJson<ListData<ClozeRecordData>>(postData.text));
            }
            else
            {
                action?.Invoke(false, null);
            }
        }
    }
    #endregion

    #region 获取完形填空做题数据
    /// <summary>
    /// Fetches cloze statistics for the account; on code 200 only the "data" member is mapped onto
    /// ClozeFormData, otherwise the callback gets (false, null).
    /// </summary>
    public static IEnumerator GetClozeRecordForm(Action<bool, ClozeFormData> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);

        string url = Constants.GetClozeRecordFormUrl;
        switch (Data.courseExam)
        {
            case Data.CourseExam.ReadCQ:
                url = Constants.GetReadCQRecordFormUrl;
                break;
        }

        WWW postData = new WWW(url, form);

        byte[] b = form.data;
        string t = Encoding.UTF8.GetString(b, 0, b.Length);
        Debug.Log(postData.url + "?" + t);

        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取完形填空做题数据失败：" + postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log("获取完形填空做题数据: " + postData.text);
            JsonData jsonData = JsonMapper.ToObject(postData.text);
            int code = int.Parse(jsonData["code"].ToJson());
            if (code == 200)
            {
                Debug.Log("获取完形填空做题数据成功");
                action?.Invoke(true, JsonUtility.FromJson<ClozeFormData>(jsonData["data"].ToJson()));
            }
            else
            {
                action?.Invoke(false, null);
            }
        }
    }
    #endregion

    #region 获取单词口语数据
    //获取数据
    public static IEnumerator GetSpeakingWordScore(Action<bool, ListData<WordBankData.WordBankObj>> action = null)
    {
        // Sends only the account; on code 200 the reply's top-level members are mapped onto a
        // ListData of WordBankObj, mirroring GetClozeRecord.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);

        WWW postData = new WWW(Constants.GetSpeakingWordScoreUrl, form);
        byte[] b = form.data;
        string t = Encoding.UTF8.GetString(b, 0, b.Length);
        Debug.Log(postData.url + "?" + t);

        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取单词口语失败：" + postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log("获取单词口语: " + postData.text);
            JsonData jsonData = JsonMapper.ToObject(postData.text);
            int code = int.Parse(jsonData["code"].ToJson());
            if (code == 200)
            {
                Debug.Log("获取单词口语成功");
                action?.Invoke(true, JsonUtility.FromJson<ListData<WordBankData.WordBankObj>>(postData.text));
            }
            else
            {
                action?.Invoke(false, null);
            }
        }
    }
    //存储数据
    public static IEnumerator SaveSpeakingWordScore(WordBankData wordBankData, Action<bool> action = null)
    {
        // wordBankData and its wordbank list must be non-null, because the count is read for
        // logging before any request is created; the whole object travels as one pretty-printed
        // JSON string in the "words" field.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("words", JsonUtility.ToJson(wordBankData, true));
        Debug.Log($"上传单词数量：{wordBankData.wordbank.Count}");

        WWW postData = new WWW(Constants.SaveSpeakingWordScoreUrl, form);
        byte[] b = form.data;
        string t = Encoding.UTF8.GetString(b, 0, b.Length);
        Debug.Log(postData.url + "?" + t);
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("保存单词口语失败：" + postData.error);
            action?.Invoke(false);
        }
        else
        {
            Debug.Log("保存单词口语: " + postData.text);
            JsonData jsonData = JsonMapper.ToObject(postData.text);
            int code = int.Parse(jsonData["code"].ToJson());
            if (code == 200)
            {
                Debug.Log("保存单词口语成功");
                // Only success is reported; nothing from the reply body reaches the caller.
                action?.Invoke(true);
            }
            else
            {
                action?.Invoke(false);
            }
        }
    }
    #endregion
    /// <summary>
    /// Plain GET with no form and no account; the reply must be a top-level JSON array, one element
    /// per region entry.
    /// </summary>
    public static IEnumerator GetPcasCodeData(Action<bool,List<PcasCodeData>> action)
    {
        WWW postData = new WWW(Constants.GetPcasCodeUrl);
        Debug.Log(postData.url);
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取地区失败：" + postData.error);
            action?.Invoke(false,null);
        }
        else
        {
            Debug.Log("获取地区: " + postData.text);
            JsonData archives = JsonMapper.ToObject(postData.text);

            List<PcasCodeData> pcasCodeData = new List<PcasCodeData>();
            // Each element is re-serialized by LitJson and mapped by JsonUtility; an empty array
            // gives an empty list that is still reported with true.
            for (int i = 0; i < archives.Count; i++)
            {
                pcasCodeData.Add(JsonUtility.FromJson<PcasCodeData>(JsonMapper.ToJson(archives[i])));
            }
            // The callback runs 0.2 seconds after parsing finishes, one frame-independent delay on
            // the success path only.
            yield return new WaitForSeconds(0.2f);
            action?.Invoke(true, pcasCodeData);
        }
    }

    /// <summary>
    /// Sends the account with software "AI" and reports (ok, isQuit). With code 200 and data.status
    /// 0, ok is true and isQuit is PC != 1, so PC 1 gives (true, false) and PC 0 gives (true,
    /// true). Any other status or code, or a transport error, gives (false, false).
    /// </summary>
    public static IEnumerator GetCheckUser(Action<bool,bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("software", "AI");

        WWW postData = new WWW(Constants.GetCheckUserUrl, form);
        byte[] b = form.data;
        string t = Encoding.UTF8.GetString(b, 0, b.Length);
        Debug.Log(postData.url + "?" + t);
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取用户是否完善信息失败：" + postData.error);
            action?.Invoke(false,false);
        }
        else
        {
            Debug.Log("获取用户是否完善信息：" + postData.text);
            JsonData jsonData = JsonMapper.ToObject(postData.text);
            // ToString is used here instead of ToJson; for a numeric member both give the same
            // digits.
            int code = int.Parse(jsonData["code"].ToString());
            if (code==200)
            {
                int status = int.Parse(jsonData["data"]["status"].ToString());
                if (status==0)
                {
                    bool isQuit = true;
                    // PC is read from the top level of the reply, not from inside data.
                    int isPC = int.Parse(jsonData["PC"].ToString());
                    if (isPC==1)
                        isQuit = false;
                    else
                        isQuit = true;
                    // Only this successful path waits 0.2 seconds before the callback; the failure
                    // paths report at once.
                    yield return new WaitForSeconds(0.2f);
                    action?.Invoke(true, isQuit);
                }
                else
                {
                    action?.Invoke(false, false);
                }
            }
            else
            {
                action?.Invoke(false, false);
            }
        }
    }
    #region 获取专项练习考试记录数据
    /// <summary>
    /// Date bounds are sent only when non-null and non-empty; with the "" defaults,
    /// GetSubjectExaminationScore(3) sends just the account and subjectId 3. On code 200 the whole
    /// reply is mapped onto a ListData of records.
    /// </summary>
    public static IEnumerator GetSubjectExaminationScore(int subjectId,string b_ts ="",string e_ts = "", Action<bool, ListData<SubjectExaminationRecordData>> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        if (b_ts!=null && b_ts.Length>0)
        {
            form.AddField("b_ts", b_ts);
        }
        if (e_ts != null && e_ts.Length > 0)
        {
            form.AddField("e_ts", e_ts);
        }
        form.AddField("subjectId", subjectId);

        WWW postData = new WWW(Constants.GetSubjectExaminationScoreUrl, form);
        byte[] b = form.data;
        string t = Encoding.UTF8.GetString(b, 0, b.Length);
        Debug.Log(postData.url + "?" + t);
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取测试记录失败：" + postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log("获取测试记录 : " + postData.text);
            JsonData jsonData = JsonMapper.ToObject(postData.text);
            int code = int.Parse(jsonData["code"].ToJson());
            if (code == 200)
            {
                Debug.Log("获取测试记录成功");
                action?.Invoke(true, JsonUtility.FromJson<ListData<SubjectExaminationRecordData>>(postData.text));
            }
            else
            {
                action?.Invoke(false, null);
            }
        }
    }
    #endregion
    #region 获取专项练习题目来源

    /// <summary>
    /// Same optional b_ts and e_ts rules and subjectId as GetSubjectExaminationScore, but with
    /// another endpoint and a different record type in the returned ListData.
    /// </summary>
    public static IEnumerator GetSubjectExaminationTitle(int subjectId, string b_ts = "", string e_ts = "", Action<bool, ListData<SubjectExaminationTitltData>> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        if (b_ts != null && b_ts.Length > 0)
        {
            form.AddField("b_ts", b_ts);
        }
        if (e_ts != null && e_ts.Length > 0)
        {
            form.AddField("e_ts", e_ts);
        }
        form.AddField("subjectId", subjectId);

        WWW postData = new WWW(Constants.GetSubjectExaminationTitleUrl, form);
        byte[] b = form.data;
        string t = Encoding.UTF8.GetString(b, 0, b.Length);
        Debug.Log(postData.url + "?" + t);
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取题目分布来源失败：" + postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log("获取题目分布来源 : " + postData.text);
            JsonData jsonData = JsonMapper.ToObject(postData.text);
            int code = int.Parse(jsonData["code"].ToJson());
            if (code == 200)
            {
                Debug.Log("题目分布来源 ");
                action?.Invoke(true, JsonUtility.FromJson<ListData<SubjectExaminationTitltData>>(postData.text));
            }
            else
            {
                action?.Invoke(false, null);
            }
        }
    }
    #endregion
    #region 课程获取章节
    /// <summary>
    /// Sends only cid, with no account. On code 200 it overwrites Data.courseBookSectionList with
    /// the reply's data, and the callback just signals success; a failed call leaves the previous
    /// list in place.
    /// </summary>
    public static IEnumerator GetCourseBookSection(int cID, Action<bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("cid", cID);

        WWW postData = new WWW(Constants.GetCourseSectionURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action?.Invoke(false);
        }
        else
        {
            Debug.Log(postData.text);
            int code = int.Parse(JsonMapper.ToObject(postData.text)["code"].ToString());
            if (code == 200)
            {
                Data.courseBookSectionList = JsonUtility.FromJson<CourseBookWebSection>(postData.text).data;
                action?.Invoke(true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                action?.Invoke(false);
            }
        }
    }
    #endregion

    #region 获取课程描述
    /// <summary>
    /// cID is posted under the field name "sid"; the description list is handed straight to the
    /// callback rather than stored, with null on any failure.
    /// </summary>
    public static IEnumerator GetCourseBookDesc(int cID, Action<List<CourseBookDesc>, bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("sid", cID);

        WWW postData = new WWW(Constants.GetCourseDescURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action?.Invoke(null, false);
        }
        else
        {
            Debug.Log(postData.text);
            int code = int.Parse(JsonMapper.ToObject(postData.text)["code"].ToString());
            if (code == 200)
            {
                CourseBookWebDesc data = JsonUtility.FromJson<CourseBookWebDesc>(postData.text);
                action?.Invoke(data.data, true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                action?.Invoke(null, false);
            }
        }
    }
    #endregion

    #region 更新课程视频观看时间
    /// <summary>
    /// Builds its form from shared state: Data.openCourseBookSection, Data.openCourseBookSectionIdx
    /// and Data.openCourseBookDesc must be set and the index in range, otherwise the form throws
    /// before any request is sent.
    /// </summary>
    public static IEnumerator UpdateCourseVideoTime(int pTime, Action<bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("duration", pTime);
        form.AddField("sid", Data.openCourseBookSection.section[Data.openCourseBookSectionIdx].sid);
        // The video id is derived by Tools.GetCourseVideoId from the open description's id rather
        // than passed in.
        form.AddField("vid", Tools.GetCourseVideoId(Data.openCourseBookDesc.id));
        WWW postData = new WWW(Constants.UpdateCourseVideoTimeURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action?.Invoke(false);
        }
        else
        {
            Debug.Log(postData.text);
            int code = int.Parse(JsonMapper.ToObject(postData.text)["code"].ToString());
            if (code == 200)
            {
                action?.Invoke(true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                action?.Invoke(false);
            }
        }
    }
    #endregion

    #region 口语听力训练时长统计
    /// <summary>
    /// moduleId "1" sends only account, moduleId, times and spendTime; any other value also adds
    /// courseId, unit, score and rate. For example, "1" with score 80 sends no score at all.
    /// </summary>
    public static IEnumerator SaveSpeakListenTimes(string moduleId, string courseId, string unit, int score, string rate, int times, int spendTime, Action<bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("moduleId", moduleId);
        if (moduleId != "1")
        {
            form.AddField("courseId", courseId);
            form.AddField("unit", unit);
            form.AddField("score", score);
            form.AddField("rate", rate);
        }

        form.AddField("times", times);
        form.AddField("spendTime", spendTime);


        WWW postData = new WWW(Constants.SaveSpeakListenTimesUrl, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action?.Invoke(false);
        }
        else
        {
            Debug.Log(postData.text);
            int code = int.Parse(JsonMapper.ToObject(postData.text)["code"].ToString());
            if (code == 200)
            {
                // After a successful save, the SpeakListenTimesManager flags are cleared and
                // InitTime is called; on failure they are left unchanged.
                Singleton<SpeakListenTimesManager>.Instance.isTime = false;
                Singleton<SpeakListenTimesManager>.Instance.isAudioTime = false;
                Singleton<SpeakListenTimesManager>.Instance.InitTime();
                action?.Invoke(true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                action?.Invoke(false);
            }
        }
    }
    #endregion

    #region 查看用户学习记录
    /// <summary>
    /// The callback gets (true, tiku, textbook) from the data member, or (false, 0, 0) on failure,
    /// so a real zero count is told apart from failure only by the bool.
    /// </summary>
    public static IEnumerator GetCheckStudyRecord(Action<bool,int,int> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);

        WWW postData = new WWW(Constants.GetCheckStudyRecordUrl, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action?.Invoke(false,0,0);
        }
        else
        {
            Debug.Log(postData.text);
            JsonData jsonData = JsonMapper.ToObject(postData.text);
            int code = int.Parse(jsonData["code"].ToString());
            if (code == 200)
            {
                action?.Invoke(true,int.Parse(jsonData["data"]["tiku"].ToString()), int.Parse(jsonData["data"]["textbook"].ToString()));
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                action?.Invoke(false,0,0);
            }
        }
    }
    #endregion

    #region 获取最后做题记录
    /// <summary>
    /// On code 200 the data member is logged and mapped onto ExercisesLastRecordData; failures give
    /// (false, null).
    /// </summary>
    public static IEnumerator GetLastRecord(Action<bool,ExercisesLastRecordData> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);

        WWW postData = new WWW(Constants.GetLastRecordUrl, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action?.Invoke(false,null);
        }
        else
        {
            Debug.Log(postData.text);
            JsonData jsonData = JsonMapper.ToObject(postData.text);
            int code = int.Parse(jsonData["code"].ToString());
            if (code == 200)
            {
                Debug.Log(jsonData["data"].ToJson());
                action?.Invoke(true, JsonUtility.FromJson<ExercisesLastRecordData>(jsonData["data"].ToJson()));
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                action?.Invoke(false,null);
            }
        }
    }
    #endregion
    #region 获取验证码
    /// <summary>
    /// Sends no account. The safekey is Tools.UserMd5 of Constants.TKsecretid concatenated with the
    /// timestamp, and that same timestamp string is sent alongside it, both encoded as UTF-8.
    /// </summary>
    public static IEnumerator GetCode(string Phone, Action<bool, string> action = null)
    {
        WWWForm form = new WWWForm();
        var timestamp = Tools.GetTimeStamp(true);
        form.AddField("safekey", Tools.UserMd5(Constants.TKsecretid + timestamp), Encoding.UTF8);
        form.AddField("timestamp", timestamp, Encoding.UTF8);
        form.AddField("phone", Phone);

        WWW postData = new WWW(Constants.GetCodeURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log("获取验证码：" + postData.error);
            action?.Invoke(false, "网络错误");
        }
        else
        {
            Debug.Log(postData.text);
            // Only the last newline-separated line of the reply is parsed. errorinfo.errorid 1 is
            // success, while 21 and any other value are failures, each passing its own message to
            // the callback.
            string[] text = postData.text.Split('\n');
            int code = int.Parse(JsonMapper.ToObject(text[text.Length - 1])["errorinfo"]["errorid"].ToString());
            if (code == 1)
            {
                Debug.Log("获取成功");
                action?.Invoke(true, "获取成功");
            }
            else if (code == 21)
            {
                Debug.Log("签名错误");
                action?.Invoke(false, "发送短信时间要间隔120秒 ");
            }
            else
            {
                Debug.Log("登陆控制：" + code);
                action?.Invoke(false, "出现未知错误");
            }
        }
    }
    #endregion

    #region 上传视频播放结束时间
    /// <summary>
    /// Posts to the URL the caller supplies, with nodeId taken from the ExercisesManager
    /// singleton's TreeViewItem_Unit, the seconds in sec and the start stamp in beginTs.
    /// </summary>
    public static IEnumerator UpdateExercisesVideoAndPPTTime(int pTime, string beginTs, string URL, Action<bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("nodeId", Singleton<ExercisesManager>.Instance.TreeViewItem_Unit);
        form.AddField("sec", pTime);
        form.AddField("beginTs", beginTs);

        WWW postData = new WWW(URL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action?.Invoke(false);
        }
        else
        {
            Debug.Log(postData.text);
            int code = int.Parse(JsonMapper.ToObject(postData.text)["code"].ToString());
            if (code == 200)
            {
                action?.Invoke(true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                action?.Invoke(false);
            }
        }
    }
    #endregion

    #region 发送网络数据
    /// <summary>
    /// Generic coroutine poster: each dictionary pair becomes a form field, and the callback
    /// receives the raw reply body with no code check, or "" on error, so data must be non-null.
    /// </summary>
    public static IEnumerator SendData(string url, Dictionary<string, string> data, Action<string> action)
    {
        WWWForm from = new WWWForm();
        foreach (KeyValuePair<string, string> item in data)
        {
            from.AddField(item.Key, item.Value);
        }

        UnityWebRequest webRequest = UnityWebRequest.Post(url, from);
        yield return webRequest.SendWebRequest();
        if (!string.IsNullOrEmpty(webRequest.error))
        {
            Debug.Log("Error:" + url);
            Debug.Log("Error:" + webRequest.error);
            action?.Invoke("");
        }
        else
        {
            action?.Invoke(webRequest.downloadHandler.text);
        }

    }
    #endregion

    #region 发送网络数据
    /// <summary>
    /// Synchronous variant: after sending, it spins until isDone, so the callback runs before the
    /// method returns and on the calling thread. Every key and value is logged, and fields are
    /// encoded as UTF-8.
    /// </summary>
    public static void NowSenData(string url, Dictionary<string, string> data, Action<string> action)
    {
        WWWForm from = new WWWForm();
        foreach (KeyValuePair<string, string> item in data)
        {
            Debug.Log("key:[" + item.Key + "]value:[" + item.Value + "]");
            from.AddField(item.Key, item.Value, Encoding.UTF8);
        }
        UnityWebRequest webRequest = UnityWebRequest.Post(url, from);
        webRequest.SendWebRequest();
        while (!webRequest.isDone)
        {
        }
        if (webRequest.error != null)
        {
            Debug.LogError(url);
            Debug.LogError(webRequest.error);
            if (action != null)
                action("");
        }
        else
        {
            action?.Invoke(webRequest.downloadHandler.text);
        }

    }
    #endregion

    #region 设置答题时间
    /// <summary>
    /// Same steps as NowSenData: a UTF-8 form from the dictionary, a spin until done, then the body
    /// or "" to the callback.
    /// </summary>
    public static void SetBookTime(string url, Dictionary<string, string> data, Action<string> action)
    {
        WWWForm from = new WWWForm();
        foreach (KeyValuePair<string, string> item in data)
        {
            Debug.Log("key:[" + item.Key + "]value:[" + item.Value + "]");
            from.AddField(item.Key, item.Value, Encoding.UTF8);
        }
        UnityWebRequest webRequest = UnityWebRequest.Post(url, from);
        webRequest.SendWebRequest();
        while (!webRequest.isDone)
        {
        }
        if (webRequest.error != null)
        {
            Debug.LogError(url);
            Debug.LogError(webRequest.error);
            if (action != null)
                action("");
        }
        else
        {
            action?.Invoke(webRequest.downloadHandler.text);
        }
    }
    #endregion
    #region 获取学生计划配置

    /// <summary>
    /// The callback takes no arguments and runs exactly once, on success and failure alike;
    /// Data.taskConfig is set from data.planType only when the code is 200, so callers read
    /// Data.taskConfig after the callback and cannot tell a failure from an unchanged value.
    /// </summary>
    public static IEnumerator GetPlanConfig(Action action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);

        UnityWebRequest webRequest = UnityWebRequest.Post(Constants.GetPlanConfigUrl, form);
        yield return webRequest.SendWebRequest();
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
            if (code == 200)
            {
                Data.taskConfig = int.Parse(jsonData["data"]["planType"].ToString());
            }
            action?.Invoke();
            
        }

    }
    #endregion
}
