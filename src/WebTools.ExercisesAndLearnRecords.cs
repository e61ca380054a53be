/*
 * Wraps the exercise, homework, wrong-answer, study-record and reading endpoints as static helpers
 * on the partial WebTools class, and most calls send the logged-in account from Data.loginData.
 * The IEnumerator methods are Unity coroutines: building a WWW with a form starts a POST, and
 * `yield return` suspends until it finishes. The reply is then read with LitJson for its code
 * field and mapped with JsonUtility into the typed result passed to the Action callback. A
 * transport error or an unexpected code gives false, plus null wherever the callback takes data;
 * the expected success code is 200 for some endpoints and 1 for others. The string-returning
 * methods only URL-encode a form and append it to a page address, and several methods read shared
 * state from Data, Director and the ExercisesManager singleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System;

public partial class WebTools
{

    /// <summary>
    /// 获取教材列表
    /// </summary>
    public static IEnumerator GetExercisesBook(int baseId, Action<bool, ExercisesBook> action = null)
    {

        // Only baseId is posted, with no account field. Constructing WWW with the form starts the
        // POST at once, so the later yield only waits for it to finish.
        WWWForm form = new WWWForm();
        form.AddField("baseId", baseId);
        WWW postData = new WWW(Constants.GetExercisesBookUrl, form);

        // form.data is the URL-encoded body, for example baseId=5. It is decoded back to text only
        // so the log line can show the request as a query string; the request itself was already
        // built from the form.
        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

        Debug.Log(postData.url + "?" + formDataString);

        // Suspends the coroutine until the download completes. Callers must run this through
        // StartCoroutine, or the callback never fires.
        yield return postData;

        // A non-null error means the request failed. It is logged to the console and through
        // LogManager.WebLog together with the form, and the callback receives false and no book.
        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log(postData.text);

            // The reply is parsed twice: LitJson reads only the code field, then JsonUtility maps
            // the whole text onto ExercisesBook. A reply with no code key, or a code that is not a
            // number, throws here, and the callback is never invoked.
            JsonData json = JsonMapper.ToObject(postData.text);
            int code = int.Parse(json["code"].ToString());
            if (code == 200)
            {
                Debug.Log("获取课本成功");
                ExercisesBook data = JsonUtility.FromJson<ExercisesBook>(postData.text);
                // baseId is copied from the argument onto the result, so the caller can tell which
                // base this book list belongs to, whatever the reply contains.
                data.baseId = baseId;
                action?.Invoke(true, data);
            }
            else
            {
                // On a non-200 code, WebLog records the numeric code rather than the body.
                LogManager.WebLog(postData.url, form, code.ToString());
                action?.Invoke(false, null);
            }
        }
    }


    /// <summary>
    /// 获取各模块存在习题的数据（例：该单元是否存在练习的题目）
    /// </summary>
    public static IEnumerator GetExercisesMoudule(string tree_id, Action<bool, ExercisesModule> action = null)
    {

        WWWForm form = new WWWForm();
        // The account is read from Data.loginData at call time, so login data must already be
        // loaded when this coroutine starts.
        form.AddField("account", Data.loginData.data.account);
        form.AddField("tree_id", tree_id);
        WWW postData = new WWW(Constants.GetExercisesMouduleUrl, form);

        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

        Debug.Log(postData.url + "?" + formDataString);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log(postData.text);
            


            JsonData json = JsonMapper.ToObject(postData.text);
            int code = int.Parse(json["code"].ToString());

            // This endpoint reports success with code 1, where GetExercisesBook expects 200.
            if (code == 1)
            {
                Debug.Log("获取各模块是否存在练习的题目成功");

                // Only the data subtree is re-serialized with ToJson and mapped onto
                // ExercisesModule. The result's fields therefore match keys inside data, not the
                // outer envelope.
                action?.Invoke(true, JsonUtility.FromJson<ExercisesModule>(json["data"].ToJson()));
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                action?.Invoke(false, null);
            }
        }
    }
    /// <summary>
    /// 获取知识点视频和PPT是否存在
    /// </summary>
    public static IEnumerator GetExercisesPPT(string tree_id, Action<bool> action = null)
    {

        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        // The tree_id argument is posted under the key nodeId, not tree_id as in the module call
        // above.
        form.AddField("nodeId", tree_id);
        WWW postData = new WWW(Constants.GetExercisesPPTUrl, form);

        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

        Debug.Log(postData.url + "?" + formDataString);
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



            JsonData json = JsonMapper.ToObject(postData.text);
            int code = int.Parse(json["code"].ToString());

            if (code == 200)
            {
                Debug.Log("获取各模块是否存在PPT和视频成功");

                // The parsed flags go onto the ExercisesManager singleton instead of into the
                // callback. A caller that gets true reads them from ExercisesManager.Knowledge; on
                // any failure the value stored earlier is left as it was.
                Singleton<ExercisesManager>.Instance.Knowledge = JsonUtility.FromJson<ExercisesModule_Knowledge>(json["data"].ToJson());

                action?.Invoke(true);
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                action?.Invoke(false);
            }
        }
    }

    /// <summary>
    /// 进入试卷页面地址
    /// </summary>
    public static string GetExercisesExamUrl(string tree_id, int mold)
    {
        // No request is sent here; the form serves only as a URL encoder. Its account, treeid and
        // mold fields are joined as key=value pairs with ampersands and appended directly to
        // GetExercisesExamUrl.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("treeid", tree_id);
        form.AddField("mold", mold);

        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

        Debug.Log("生成网页:" + Constants.GetExercisesExamUrl + formDataString);
        return Constants.GetExercisesExamUrl + formDataString;
    }

    /// <summary>
    /// 进入数学试卷网页
    /// </summary>
    public static string GetExercisesMATHExamUrl()
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);

        // Every field except account comes from the current selection held by ExercisesManager:
        // the subject, the textbook version and grade from GradeData, and the exam mold.
        form.AddField("subjectId", Singleton<ExercisesManager>.Instance.SubjectID);
        form.AddField("bookVerId", Singleton<ExercisesManager>.Instance.GradeData.bookVerId);
        form.AddField("gradeId", Singleton<ExercisesManager>.Instance.GradeData.gradeId);
        form.AddField("mold", Singleton<ExercisesManager>.Instance.ExamMold);
        // units is added only when ExamMold is 0. Mold 0 sends account, subjectId, bookVerId,
        // gradeId, mold and units; any other mold leaves units out.
        if(Singleton<ExercisesManager>.Instance.ExamMold == 0)
        {
            form.AddField("units", Singleton<ExercisesManager>.Instance.ExamUnits);
        }

        WWW postData = new WWW(Constants.GetSubjectExaminationDataUrl, form);

        // The encoded form, with units present or absent as chosen above, is what the returned
        // page address carries, appended to GetExercisesMathExamUrl.
        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

        Debug.Log("生成网页:" + Constants.GetExercisesMathExamUrl + formDataString);
        return Constants.GetExercisesMathExamUrl + formDataString;
    }

    /// <summary>
    /// AI中文高中
    /// </summary>
    public static string GetTelraDexUrl()
    {
        WWWForm form = new WWWForm();
        // The address carries a timestamp from Tools.GetTimeStamp(true), a fixed PC origin, the
        // account, and the password member passed through Tools.UserMd5.
        form.AddField("ts", Tools.GetTimeStamp(true));
        form.AddField("origin", "PC");
        form.AddField("account", Data.loginData.data.account);
        form.AddField("password", Tools.UserMd5(password));//加密过的字符串
        // Task fields are added only when Director.isTask is set and Data.newTaskScoreObj is
        // present; otherwise only the four base fields are sent. moduleId goes out under the key
        // taskName.
        if (Director.isTask && Data.newTaskScoreObj != null)
        {
            form.AddField("name", Data.newTaskScoreObj.wordCourseName);
            form.AddField("taskId", Data.newTaskScoreObj.taskId);
            form.AddField("taskName", Data.newTaskScoreObj.moduleId);
            form.AddField("unit", Data.newTaskScoreObj.unitName);
        }
        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

        // The encoded fields are appended straight to TelraDexUrl, and nothing is written to the
        // console.
        return Constants.TelraDexUrl + formDataString;
    }

    /// <summary>
    /// 重置课本单元学习状态
    /// </summary>
    public static IEnumerator SaveExercisesUnit(string tree_id, Action<bool, ExercisesModule> action = null)
    {

        // Posts the unit's tree_id to SaveExercisesUnitUrl. On code 1 it hands back the
        // ExercisesModule built from the reply's data, the same shape GetExercisesMoudule returns.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("tree_id", tree_id);
        WWW postData = new WWW(Constants.SaveExercisesUnitUrl, form);

        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

        Debug.Log(postData.url + "?" + formDataString);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log(postData.text);



            JsonData json = JsonMapper.ToObject(postData.text);
            int code = int.Parse(json["code"].ToString());

            if (code == 1)
            {
                Debug.Log("重置课本单元学习状态 成功");

                // As in the module query, only json["data"] is mapped, so the callback receives
                // the module flags from the server's reply to this post.
                action?.Invoke(true, JsonUtility.FromJson<ExercisesModule>(json["data"].ToJson()));
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                action?.Invoke(false, null);
            }
        }
    }

    /// <summary>
    /// 获取存在错题的科目
    /// </summary>
    public static IEnumerator GetWrongSubject(string b_ts, string e_ts, Action<bool, ListData<WrongSubjectData>> action)
    {
        // b_ts and e_ts are sent as given, with no check for empty values, and bound the time
        // window for the query.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("b_ts", b_ts);
        form.AddField("e_ts", e_ts);

        WWW postData = new WWW(Constants.GetExercisesWrongSubjectUrl, form);

        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

        Debug.Log(postData.url + "?" + formDataString);
        yield return postData;

        // From here on, failures are detected with IsNullOrEmpty, so an empty error string also
        // counts as success. Failures are logged only to the console, not through
        // LogManager.WebLog.
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取存在错题的科目失败：" + postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log("获取存在错题的科目: " + postData.text);
            JsonData json = JsonMapper.ToObject(postData.text);
            // code is read with ToJson here instead of ToString. For a numeric code both produce
            // the same digits, so int.Parse sees the same text.
            int code = int.Parse(json["code"].ToJson());
            if (code == 1)
            {
                Debug.Log("获取存在错题的科目成功");
                // The whole reply, envelope included, goes to JsonUtility, which fills ListData's
                // fields by name from the reply's top-level keys.
                action?.Invoke(true, JsonUtility.FromJson<ListData<WrongSubjectData>>(postData.text));
            }
            else
            {
                action?.Invoke(false, null);
            }
        }
    }

    /// <summary>
    /// 获取错题科目结构树
    /// </summary>
    public static IEnumerator GetWrongTopic(int SubjectID, string b_ts, string e_ts, Action<bool, ListData<WrongPharseData>> action)
    {
        // Same time window as GetWrongSubject, narrowed to one subject that is sent under the key
        // id.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("id", SubjectID);
        form.AddField("b_ts", b_ts);
        form.AddField("e_ts", e_ts);

        WWW postData = new WWW(Constants.GetWrongTopicUrl, form);

        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

        Debug.Log(postData.url + "?" + formDataString);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取错题科目结构树失败：" + postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log("获取错题科目结构树: " + postData.text);
            JsonData json = JsonMapper.ToObject(postData.text);
            int code = int.Parse(json["code"].ToJson());
            if (code == 1)
            {
                Debug.Log("获取错题科目结构树成功");
                // The tree comes back through the same ListData wrapper, mapped from the full
                // reply text.
                action?.Invoke(true, JsonUtility.FromJson<ListData<WrongPharseData>>(postData.text));
            }
            else
            {
                action?.Invoke(false, null);
            }
        }
    }

    /// <summary>
    /// 获取学习进度
    /// </summary>
    public static IEnumerator GetLearnProgress(int SubjectID, Action<bool, ListData<LearnProgressData>> action)
    {
        // Only the account and the subject id are posted; no time bounds apply to progress.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("id", SubjectID);

        WWW postData = new WWW(Constants.GetLearnProgressUrl, form);

        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

        Debug.Log(postData.url + "?" + formDataString);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取学习进度失败：" + postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log("获取学习进度: " + postData.text);
            JsonData json = JsonMapper.ToObject(postData.text);
            int code = int.Parse(json["code"].ToJson());
            if (code == 1)
            {
                Debug.Log("获取学习进度成功");
                // Success is code 1, and the full reply is mapped onto
                // ListData<LearnProgressData>.
                action?.Invoke(true, JsonUtility.FromJson<ListData<LearnProgressData>>(postData.text));
            }
            else
            {
                action?.Invoke(false, null);
            }
        }
    }

    /// <summary>
    /// 做题统计
    /// </summary>
    public static IEnumerator GetTopicCount(int SubjectID, Action<bool, ListData<TopicCountData>> action)
    {
        // Same request shape as GetLearnProgress, sent to the topic-count endpoint instead.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("id", SubjectID);

        WWW postData = new WWW(Constants.GetTopicCountUrl, form);

        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

        Debug.Log(postData.url + "?" + formDataString);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取做题统计失败：" + postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log("获取做题统计: " + postData.text);
            JsonData json = JsonMapper.ToObject(postData.text);
            int code = int.Parse(json["code"].ToJson());
            if (code == 1)
            {
                Debug.Log("获取做题统计成功");
                action?.Invoke(true, JsonUtility.FromJson<ListData<TopicCountData>>(postData.text));
            }
            else
            {
                action?.Invoke(false, null);
            }
        }
    }

    /// <summary>
    /// 获取薄弱知识点分析
    /// </summary>
    public static IEnumerator GetWeakKnowledge(int SubjectID, bool isKnowlege,Action<bool, ListData<WeakKnowledgeData>> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("id", SubjectID);

        // isKnowlege chooses the endpoint: true asks for the weak-knowledge analysis, false for
        // the grammar analysis. Both replies map onto the same ListData<WeakKnowledgeData>, and
        // the flag also picks the log wording.
        string url = isKnowlege ? Constants.GetWeakKnowledgeUrl : Constants.GetAnalysis_GrammarUrl;
        WWW postData = new WWW(url, form);

        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

        Debug.Log(postData.url + "?" + formDataString);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log((isKnowlege ? "获取薄弱知识点分析失败：" : "获取薄弱语法点分析失败：") + postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log((isKnowlege ? "获取薄弱知识点分析：" : "获取薄弱语法点分析：") + postData.text);
            JsonData json = JsonMapper.ToObject(postData.text);
            int code = int.Parse(json["code"].ToJson());
            if (code == 1)
            {
                Debug.Log(isKnowlege ? "获取薄弱知识点分析" : "获取薄弱语法点分析");
                action?.Invoke(true, JsonUtility.FromJson<ListData<WeakKnowledgeData>>(postData.text));
            }
            else
            {
                action?.Invoke(false, null);
            }
        }
    }

    /// <summary>
    /// 题目练习日期表
    /// </summary>
    public static IEnumerator GetStudyCalendar(int subjectid, Action<bool, ListData<StudyCalendarData>> action)
    {
        // Posts the account and the subject id; a successful reply is mapped from its top level
        // onto ListData<StudyCalendarData>.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("id", subjectid);

        WWW postData = new WWW(Constants.GetStudyCalendarUrl, form);

        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

        Debug.Log(postData.url + "?" + formDataString);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取题目练习日期表失败：" + postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log("题目练习日期表: " + postData.text);
            JsonData json = JsonMapper.ToObject(postData.text);
            int code = int.Parse(json["code"].ToJson());
            if (code == 1)
            {
                action?.Invoke(true, JsonUtility.FromJson<ListData<StudyCalendarData>>(postData.text));
            }
            else
            {
                action?.Invoke(false, null);
            }
        }
    }


    /// <summary>
    /// 某日题目练习数据
    /// </summary>
    public static IEnumerator GetTodaytopics(int ts, int subjectid, Action<bool, TodayTopicsData> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        // ts is sent only when it is non-negative. Passing -1 leaves the field out, while 0 is
        // still sent as a value.
        if (ts >= 0)
        {
            form.AddField("ts", ts);
        }  
        form.AddField("id", subjectid);
        
        WWW postData = new WWW(Constants.GetTodaytopicsUrl, form);

        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

        Debug.Log(postData.url + "?" + formDataString);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取某日题目练习数据失败：" + postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log("某日题目练习数据: " + postData.text);
            JsonData json = JsonMapper.ToObject(postData.text);
            int code = int.Parse(json["code"].ToJson());
            if (code == 1)
            {
                // Only data is mapped, into a single TodayTopicsData object rather than a list.
                action?.Invoke(true, JsonUtility.FromJson<TodayTopicsData>(json["data"].ToJson()));
            }
            else
            {
                action?.Invoke(false, null);
            }
        }
    }

    /// <summary>
    /// 获取作业列表
    /// </summary>
    public static IEnumerator GetExercisesHomeworkList(Action<bool, ListData<ExaminationPaperData>> action)
    {

        // action has no default and is called directly instead of through ?.Invoke, so the caller
        // must supply one. This method also writes no request log before the yield.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        WWW postData = new WWW(Constants.GetExercisesHomeworkListUrl, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log("获取作业列表失败" + postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action(false, null);
        }
        else
        {
            Debug.Log("获取作业列表：" + postData.text);

            JsonData json = JsonMapper.ToObject(postData.text);
            // Success here is code 1, and a failed code is also recorded through
            // LogManager.WebLog.
            int code = int.Parse(json["code"].ToString());
            if (code == 1)
            {
                action(true, JsonUtility.FromJson<ListData<ExaminationPaperData>>(postData.text));
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                action(false, null);
            }
        }
    }
    /// <summary>
    /// 获取作业试卷记录
    /// </summary>
    public static IEnumerator GetExercisesHomeworkRecordList(string b_ts="",string e_ts="",Action<bool, ListData<HomeworkRecordData>> action = null)
    {

        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        // Each time bound is sent only when it is non-null and has at least one character; with
        // the default arguments only the account is posted.
        if (b_ts != null && b_ts.Length > 0)
        {
            form.AddField("b_ts", b_ts);
        }
        if (e_ts != null && e_ts.Length > 0)
        {
            form.AddField("e_ts", e_ts);
        }

        // The URL-encoded body is rebuilt from form.data purely for the log line below.
        WWW postData = new WWW(Constants.GetExercisesHomeworkRecordListUrl, form);
        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);


        Debug.Log(postData.url + "?" + formDataString);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取作业试卷记录失败：" + postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log("获取作业试卷记录: " + postData.text);
            JsonData json = JsonMapper.ToObject(postData.text);
            int code = int.Parse(json["code"].ToJson());
            if (code == 1)
            {
                Debug.Log("获取作业试卷记录成功");
                action?.Invoke(true, JsonUtility.FromJson<ListData<HomeworkRecordData>>(postData.text));
            }
            else
            {
                action?.Invoke(false, null);
            }
        }
    }

    /// <summary>
    /// 获取作业题目划分
    /// </summary>
    public static IEnumerator GetExercisesHomeworkType(string b_ts = "", string e_ts = "", Action<bool, HomeworkTypeData> action = null)
    {
        // Takes the same optional window as the record list. A successful reply's data object maps
        // onto one HomeworkTypeData.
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

        WWW postData = new WWW(Constants.GetExercisesHomeworkTypeUrl, form);

        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

        Debug.Log(postData.url + "?" + formDataString);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取作业题目划分失败：" + postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log("获取作业题目划分 : " + postData.text);
            JsonData json = JsonMapper.ToObject(postData.text);
            int code = int.Parse(json["code"].ToJson());
            if (code == 1)
            {
                Debug.Log("获取作业题目划分成功");
                action?.Invoke(true, JsonUtility.FromJson<HomeworkTypeData>(json["data"].ToJson()));
            }
            else
            {
                action?.Invoke(false, null);
            }
        }
    }

    /// <summary>
    /// 获取作业知识点
    /// </summary>
    public static IEnumerator GetExercisesHomeworkKnowledge(int subjectId,string b_ts = "", string e_ts = "", Action<bool, HomeworkTypeData> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        // A non-negative subjectId adds the subjectId field and switches to the
        // subject-examination endpoint. A negative one keeps the homework endpoint and sends no
        // subject field.
        if(subjectId >= 0)
        {
            form.AddField("subjectId", subjectId);
        }
        if (b_ts != null && b_ts.Length > 0)
        {
            form.AddField("b_ts", b_ts);
        }
        if (e_ts != null && e_ts.Length > 0)
        {
            form.AddField("e_ts", e_ts);
        }

        string url = subjectId >= 0 ? Constants.GetSubjectExaminationKnowledgeUrl : Constants.GetExercisesHomeworkKnowledgeUrl;

        WWW postData = new WWW(url, form);


        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);
        Debug.Log(postData.url + "?" + formDataString);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取作业知识点失败：" + postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log("获取作业题目划分 : " + postData.text);
            JsonData json = JsonMapper.ToObject(postData.text);
            int code = int.Parse(json["code"].ToJson());
            // The expected code follows the endpoint choice: subjectId 3 goes to the subject URL
            // and needs 200, while subjectId -1 goes to the homework URL and needs 1. Both map
            // data onto HomeworkTypeData.
            if (code == (subjectId >= 0?200:1))
            {
                Debug.Log("获取作业知识点成功");
                action?.Invoke(true, JsonUtility.FromJson<HomeworkTypeData>(json["data"].ToJson()));
            }
            else
            {
                action?.Invoke(false, null);
            }
        }
    }

    /// <summary>
    /// 错题查看页面
    /// </summary>
    public static string GetWrongHtml(string subjectID, string treeid, string b_ts, string e_ts,bool isSub)
    {
        // Builds the wrong-answer page address. A question mark is inserted between
        // GetWrongHtmlUrl and the encoded fields.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);

        // isSub decides which single identifier is sent. True sends subjectID as subject_id and
        // ignores treeid; false sends treeid and ignores subjectID.
        if (isSub)
        {
            form.AddField("subject_id", subjectID);
        }
        else
        {
            form.AddField("treeid", treeid);
        }

        // The time bounds are always added here, unlike the homework queries, which skip empty
        // ones.
        form.AddField("b_ts", b_ts);
        form.AddField("e_ts", e_ts);


        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

        Debug.Log("生成网页:" + Constants.GetWrongHtmlUrl + "?" + formDataString);
        return Constants.GetWrongHtmlUrl + "?" + formDataString;
    }


    /// <summary>
    /// 获取作业题目得分统计 subjectId 科目id 非必填
    /// </summary>
    public static IEnumerator GetExercisesHomeworkScore(int subjectId, string b_ts = "", string e_ts = "", Action < bool, HomeworkTypeData> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        // This mirrors GetExercisesHomeworkKnowledge. subjectId >= 0 sends the id, targets the
        // subject topic-score endpoint and expects code 200; a negative id uses the homework score
        // endpoint and expects code 1.
        if (subjectId >= 0)
        {
            form.AddField("subjectId", subjectId);
        }
        if (b_ts != null && b_ts.Length > 0)
        {
            form.AddField("b_ts", b_ts);
        }
        if (e_ts != null && e_ts.Length > 0)
        {
            form.AddField("e_ts", e_ts);
        }

        string url = subjectId >= 0 ? Constants.GetSubjectExaminationTopicScoreUrl : Constants.GetExercisesHomeworkScoreUrl;

        WWW postData = new WWW(url, form);

        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

        Debug.Log(postData.url + "?" + formDataString);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取作业得分统计失败：" + postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            Debug.Log("获取得分统计 : " + postData.text);
            JsonData json = JsonMapper.ToObject(postData.text);
            int code = int.Parse(json["code"].ToJson());
            if (code == (subjectId >= 0 ? 200 : 1))
            {
                Debug.Log("获取作业得分统计成功");
                // Either endpoint's data object is mapped onto HomeworkTypeData, the same type the
                // knowledge query returns.
                action?.Invoke(true, JsonUtility.FromJson<HomeworkTypeData>(json["data"].ToJson()));
            }
            else
            {
                action?.Invoke(false, null);
            }
        }
    }


    /// <summary>
    /// 获取阅读年级信息
    /// </summary>
    public static IEnumerator GetClozeGardeList(Action<bool, ListData<ClozePharseData>, ReadingTypeData> action = null, Data.CourseExam isCloze = Data.CourseExam.Cloze)
    {
        WWWForm form = new WWWForm();
        // The account is the only field posted; the reading kind in isCloze decides only the
        // endpoint.
        form.AddField("account", Data.loginData.data.account);


        string url = Constants.GetClozeGardeListUrl;


        // Cloze, and any value not listed here, keeps the cloze grade-list URL. ReadCQ and Essay
        // switch to their own lists.
        switch (isCloze)
        {
            case Data.CourseExam.ReadCQ:
                url = Constants.GetReadCQGardeListUrl;
                break;
            case Data.CourseExam.Essay:
                url = Constants.GetEssayGardeListUrl;
                break;
        }

        WWW postData = new WWW(url, form);
       
        // The query string is written by hand instead of decoded from form.data, because account
        // is the form's only field.
        Debug.Log(postData.url + "?account=" + Data.loginData.data.account);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取完形填空年级列表数据失败：" + postData.error);
            action?.Invoke(false, null,null);
        }
        else
        {
            Debug.Log("获取完形填空年级列表数据: " + postData.text);
            JsonData json = JsonMapper.ToObject(postData.text);
            int code = int.Parse(json["code"].ToJson());
            // This endpoint reports success with code 200.
            if (code == 200)
            {
                Debug.Log("获取完形填空年级列表数据成功");
                ReadingTypeData rtn2 = null;
                // For ReadCQ and Essay the same reply text is also mapped onto ReadingTypeData and
                // passed as the third argument. For cloze that argument stays null, so callers
                // must check it before use.
                if (isCloze == Data.CourseExam.ReadCQ || isCloze == Data.CourseExam.Essay)
                {
                    rtn2 = JsonUtility.FromJson<ReadingTypeData>(postData.text);

                }
                // The grade list itself is mapped from the whole reply for every reading kind.
                action?.Invoke(true, JsonUtility.FromJson<ListData<ClozePharseData>>(postData.text),rtn2);
            }
            else
            {
                action?.Invoke(false, null,null);
            }
        }
    }

    /// <summary>
    /// 保存阅读年级id
    /// </summary>
    public static IEnumerator SaveClozeGarde(int gradeId, Action<bool> action = null,string typeStr = "")
    {
        // Unlike GetClozeGardeList, this reads the reading kind from the global Data.courseExam,
        // so that value must already hold the current kind when the coroutine starts.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("gradeId", gradeId);



        string url = Constants.SaveClozeGardeUrl;


        // ReadCQ and Essay also send typeStr as titleType and use their own save URLs. Cloze posts
        // only account and gradeId.
        switch (Data.courseExam)
        {
            case Data.CourseExam.ReadCQ:
                url = Constants.SaveReadCQGardeUrl;
                form.AddField("titleType", typeStr);
                break;
            case Data.CourseExam.Essay:
                url = Constants.SaveEssayGardeListUrl;
                form.AddField("titleType", typeStr);
                break;
        }

                

        WWW postData = new WWW(url, form);

        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);
        Debug.Log(postData.url + "?" + formDataString);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("保存完形填空年级列表失败：" + postData.error);
            action?.Invoke(false);
        }
        else
        {
            Debug.Log("保存完形填空年级数据: " + postData.text);
            JsonData json = JsonMapper.ToObject(postData.text);
            int code = int.Parse(json["code"].ToJson());
            // Success is code 200, and the callback gets only a flag, with no payload.
            if (code == 200)
            {
                Debug.Log("保存完形填空年级数据成功");
                action?.Invoke(true);
            }
            else
            {
                action?.Invoke(false);
            }
        }
    }

    /// <summary>
    /// 保存阅读题目成绩
    /// </summary>
    public static IEnumerator SaveClozeTitleScore(int spendTime, int score, int topicID, string answers, Action<bool> action = null)
    {
        // Posts one answered topic: time spent, score, topic id and the answers string exactly as
        // passed in.
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("spendTime", spendTime);
        form.AddField("score", score);
        form.AddField("topicID", topicID);
        form.AddField("answers", answers);
        // mold records the context: 0 inside a task (Director.isTask), 1 otherwise.
        if (Director.isTask)
        {
            form.AddField("mold", 0);
        }
        else
        {
            form.AddField("mold", 1);
        }


        string url = Constants.SaveClozeTitleScoreUrl;

        // Only ReadCQ has its own score endpoint. Every other Data.courseExam value, Essay
        // included, posts to the cloze score URL.
        switch (Data.courseExam)
        {
            case Data.CourseExam.ReadCQ:
                url = Constants.SaveReadCQTitleScoreUrl;
                break;
        }

        WWW postData = new WWW(url, form);

        byte[] dataBytes = form.data;
        string formDataString = System.Text.Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);
        Debug.Log(postData.url + "?" + formDataString);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("保存完形填空成绩失败：" + postData.error);
            action?.Invoke(false);
        }
        else
        {
            Debug.Log("保存完形填空成绩: " + postData.text);
            JsonData json = JsonMapper.ToObject(postData.text);
            int code = int.Parse(json["code"].ToJson());
            // Success is code 200. Either way the callback receives only the flag, and the log
            // wording names cloze whatever the reading kind.
            if (code == 200)
            {
                Debug.Log("保存完形填空成绩成功");
                action?.Invoke(true);
            }
            else
            {
                action?.Invoke(false);
            }
        }
    }

}
