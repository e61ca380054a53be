/*
 * Coroutines that post form requests to the game's web endpoints. They cover exam scores and
 * charts, mistake lists and papers, single-word translation, the mistake-word book, basic-book
 * exams and scores, account logout, the AI session login and exit, and the exercise course list.
 * Each one builds a WWWForm, usually starting with the account from Data.loginData, and yields on
 * a WWW request. A transport error is logged through LogManager.WebLog and reported as failure.
 * Otherwise the body is parsed with LitJson or JsonUtility, its status code is checked, and the
 * result goes to the caller's callback. State is shared through Data statics, the ExercisesManager
 * singleton and loginId, which Login_AI sets and SaveOut sends, so Login_AI must succeed before
 * SaveOut.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using DG.Tweening;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class WebTools
{
    /// <summary>
    /// Posts account and pid. On a 200 code, the whole body is deserialized into the wrapper type
    /// and its data object is passed on with true. A transport error or any other code gives (null,
    /// false). The status is read first with LitJson; int.Parse throws if "code" is not digits, and
    /// the coroutine then ends without calling the callback.
    /// </summary>
    public static IEnumerator GetExaminationScorePanelAllScore(System.Action<ExaminationScorePanelAllScoreWebDataObj, bool> action,string pid)
    {

        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("pid", pid);

        WWW postData = new WWW(Constants.GetExaminationScorePanelAllScoreURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action(null,false);
            yield break;
        }
        Debug.Log(postData.text);

        var getcode = JsonMapper.ToObject(postData.text);
        var code = int.Parse(getcode["code"].ToString());
        if (code == 200)
        {
            // JsonUtility fills only fields that match the wrapper type's serializable members;
            // extra keys in the body are ignored.
            ExaminationScorePanelAllScoreWebData data = JsonUtility.FromJson<ExaminationScorePanelAllScoreWebData>(postData.text);
            action(data.data, true);           
        }
        else
        {
            LogManager.WebLog(postData.url, form, code.ToString());
            action(null, false);
        }

    }

    /// <summary>
    /// Sends pid, mold and days along with the account. On a 200 code an empty list is reported as
    /// (null, false), so callers get the same signal for "no points" as for a failed request. For
    /// example, a reply with data [] goes to the failure path.
    /// </summary>
    public static IEnumerator GetExaminationScorePanelChart(System.Action<List<ExaminationScorePanelChartWebDataObj>, bool> action, string pid,string mold,int days)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("pid", pid);
        form.AddField("mold", mold);
        form.AddField("days", days);

        WWW postData = new WWW(Constants.GetExaminationScorePanelChartURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action(null, false);
            yield break;
        }
        Debug.Log(postData.text);

        var getcode = JsonMapper.ToObject(postData.text);
        var code = int.Parse(getcode["code"].ToString());
        if (code == 200)
        {
            ExaminationScorePanelChartWebData data = JsonUtility.FromJson<ExaminationScorePanelChartWebData>(postData.text);
            // Only a non-empty list counts as success.
            if (data.data.Count > 0)
            {
                action(data.data, true);
            }
            else
            {
                action(null, false);
            }
        }
        else
        {
            LogManager.WebLog(postData.url, form, code.ToString());
            action(null, false);
        }
    }

    /// <summary>
    /// Requests one page of exam mistakes; page defaults to 0 when omitted. As with the chart call,
    /// a 200 reply with an empty list is reported as (null, false).
    /// </summary>
    public static IEnumerator GetExaminatioMistakesList(System.Action<List<ExaminationMistakesWebData>, bool> action, int page = 0)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("page", page);

        WWW postData = new WWW(Constants.GetExaminatioMistakesListURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action(null, false);
            yield break;
        }
        Debug.Log(postData.text);

        var getcode = JsonMapper.ToObject(postData.text);
        var code = int.Parse(getcode["code"].ToString());
        if (code == 200)
        {
            ExaminationMistakesListWebData data = JsonUtility.FromJson<ExaminationMistakesListWebData>(postData.text);
            if (data.data.Count > 0)
            {
                action(data.data, true);
            }
            else
            {
                action(null, false);
            }
        }
        else
        {
            LogManager.WebLog(postData.url, form, code.ToString());
            action(null, false);
        }
    }

    /// <summary>
    /// Builds the result by hand instead of mapping the whole body. esTime and tCounts are parsed
    /// as ints from data, and paperID is kept as text. Any of these parses can throw if the server
    /// sends non-integer text.
    /// </summary>
    public static IEnumerator GetExaminatioMistakesTime(System.Action<ExaminatioMistakesTimeWebData, bool> action, int titleNum)
    {
        Debug.Log(titleNum);

        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("titleNum", titleNum);
        WWW postData = new WWW(Constants.GetExaminatioMistakesTimeURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action(null, false);
            yield break;
        }
        Debug.Log(postData.text);

        JsonData jd = JsonMapper.ToObject(postData.text);
        var code = int.Parse(jd["code"].ToString());
        if (code == 200)
        {
            // The three fields are copied one by one; any other keys under data are not carried
            // over.
            ExaminatioMistakesTimeWebData data = new ExaminatioMistakesTimeWebData();
            data.esTime = int.Parse(jd["data"]["esTime"].ToString());
            data.tCounts = int.Parse(jd["data"]["tCounts"].ToString());
            data.paperID = jd["data"]["paperID"].ToString();
            action(data, true);
        }
        else
        {
            LogManager.WebLog(postData.url, form, code.ToString());
            action(null, false);
        }
    }

    /// <summary>
    /// recordID is sent as paperID. The callback always gets a string. On success it is the data
    /// section re-serialized as indented JSON. On a transport error it is a fixed literal message,
    /// and on any other code it is the code as text, so the bool is the only reliable success flag.
    /// </summary>
    public static IEnumerator GetExaminationMistakesData(string recordID, System.Action<string, bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("paperID", recordID);
        WWW postData = new WWW(Constants.GetExaminatioMistakesExamURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action("网络错误", false);
            yield break;
        }
        Debug.Log(postData.text);

        // Here the status comes from the typed wrapper's string code field, so a body that lacks
        // it leaves code null and int.Parse throws.
        ExaminationWebData examData = JsonUtility.FromJson<ExaminationWebData>(postData.text);
        var code = int.Parse(examData.code);
        if (code == 200)
        {
            // Re-serializing with JsonUtility keeps only the fields the data type declares, so the
            // callback's JSON can differ from the raw body.
            action(JsonUtility.ToJson(examData.data, true), true);
        }
        else
        {
            LogManager.WebLog(postData.url, form, code.ToString());
            action(code.ToString(), false);
        }
    }

    /// <summary>
    /// Same result contract as GetExaminationMistakesData, but recordID goes out as pid together
    /// with mold.
    /// </summary>
    public static IEnumerator GetExaminationTitleExamData(string recordID,string mold, System.Action<string, bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("mold", mold);
        form.AddField("pid", recordID);

        WWW postData = new WWW(Constants.GetExaminatioTitleExamURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action("网络错误", false);
            yield break;
        }
        Debug.Log(postData.text);

        ExaminationWebData examData = JsonUtility.FromJson<ExaminationWebData>(postData.text);
        var code = int.Parse(examData.code);
        if (code == 200)
        {
            action(JsonUtility.ToJson(examData.data, true), true);
        }
        else
        {
            LogManager.WebLog(postData.url, form, code.ToString());
            action(code.ToString(), false);
        }
    }


    /// <summary>
    /// Request parameters come from the ExercisesManager singleton, which must already hold the
    /// subject, grade data and exam mold. The units field is added only for mold 0. With ExamMold 0
    /// the form carries units; with any other mold it is left out entirely.
    /// </summary>
    public static IEnumerator GetSubjectExaminationData(System.Action<string, bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("subjectId", Singleton<ExercisesManager>.Instance.SubjectID);
        form.AddField("bookVerId", Singleton<ExercisesManager>.Instance.GradeData.bookVerId);
        form.AddField("gradeId", Singleton<ExercisesManager>.Instance.GradeData.gradeId);
        form.AddField("mold", Singleton<ExercisesManager>.Instance.ExamMold);
        if(Singleton<ExercisesManager>.Instance.ExamMold == 0)
        {
            form.AddField("units", Singleton<ExercisesManager>.Instance.ExamUnits);
        }

        WWW postData = new WWW(Constants.GetSubjectExaminationDataUrl, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action("网络错误", false);
            yield break;
        }
        Debug.Log(postData.text);

        // Success passes indented JSON of the data section; failure passes either a fixed literal
        // message or the numeric code as text.
        ExaminationWebData examData = JsonUtility.FromJson<ExaminationWebData>(postData.text);
        var code = int.Parse(examData.code);
        if (code == 200)
        {            
            action(JsonUtility.ToJson(examData.data,true), true);
        }
        else
        {
            LogManager.WebLog(postData.url, form, code.ToString());
            action(code.ToString(),false);
        }
    }
    /// <summary>
    /// Sends the same subject, grade, mold and units fields as GetSubjectExaminationData, read
    /// again from the singleton, so that state must not change between fetching and saving. Both
    /// callbacks are optional. errAction runs on a transport error and on any code other than 200;
    /// action runs only on 200.
    /// </summary>
    public static IEnumerator SaveSubjectExaminationScore(ExaminationScoreData pExaminationScoreData, System.Action action = null, System.Action errAction = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("subjectId", Singleton<ExercisesManager>.Instance.SubjectID);
        form.AddField("bookVerId", Singleton<ExercisesManager>.Instance.GradeData.bookVerId);
        form.AddField("gradeId", Singleton<ExercisesManager>.Instance.GradeData.gradeId);
        form.AddField("mold", Singleton<ExercisesManager>.Instance.ExamMold);
        if (Singleton<ExercisesManager>.Instance.ExamMold == 0)
        {
            form.AddField("units", Singleton<ExercisesManager>.Instance.ExamUnits);
        }
        form.AddField("account", Data.loginData.data.account);
        // score is sent as its ToString text, so its format follows the current culture's number
        // formatting if it is a float.
        form.AddField("score", pExaminationScoreData.score.ToString());
        form.AddField("spendTime", pExaminationScoreData.spendTime);
        // The per-question details travel as one indented JSON string in testResult.
        string scoreDetail = JsonUtility.ToJson(pExaminationScoreData.subjectdetails, true);
        form.AddField("testResult", scoreDetail);
        Debug.Log("成绩上传："+ scoreDetail+"---");

        WWW postData = new WWW(Constants.SaveSubjectExaminationScoreUrl, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            errAction?.Invoke();
            yield break;
        }
        Debug.Log(postData.text);

        JsonData jd = JsonMapper.ToObject(postData.text);
        var code = int.Parse(jd["code"].ToString());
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
    /// <summary>
    /// Sends only rid, with no account. On success the returned list is wrapped in a new
    /// ExaminationData as its tp field; every other field of that object keeps its default. The
    /// wrapper is then serialized, so callers get the same string contract as the exam-data calls.
    /// </summary>
    public static IEnumerator GetExaminationScoreData(int rid, System.Action<string, bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("rid", rid);

        WWW postData = new WWW(Constants.GetSubjectExaminationScoreDataUrl, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action("网络错误", false);
            yield break;
        }
        Debug.Log(postData.text);

        ExaminationWebScoreData examScoreData = JsonUtility.FromJson<ExaminationWebScoreData>(postData.text);
        var code = int.Parse(examScoreData.code);
        if (code == 200)
        {
            
            ExaminationData data = new ExaminationData();
            data.tp = examScoreData.data;
            action(JsonUtility.ToJson(data, true), true);
        }
        else
        {
            LogManager.WebLog(postData.url, form, code.ToString());
            action(code.ToString(), false);
        }
    }
    /// <summary>
    /// Posts one word to a fixed translation endpoint and maps the reply into a Wtr_WordData. The
    /// name is always the input word; sense, audio and phonetics come from nested data.result.basic
    /// and data.audio.
    /// </summary>
    public static IEnumerator LoadWord(string word, System.Action<Wtr_WordData, bool> action)
    {
        Debug.Log("开始加载！");
        WWWForm form = new WWWForm();
        form.AddField("word", word);
        WWW postData = new WWW("https://translate.example/ai/ailive/word/translation", form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action(null, false);
            yield break;
        }
        Debug.Log(postData.text);

        JsonData jd = JsonMapper.ToObject(postData.text);
        // The code is compared as LitJson output text. A numeric 200 serializes to "200" and
        // matches, while a string "200" serializes with quotes and does not.
        var code = jd["code"].ToJson();
        if (code == "200")
        {
            Wtr_WordData wordData = new Wtr_WordData();
            wordData.name = word;
            StringBuilder st = new StringBuilder();
            // Key presence is tested by searching the serialized basic object for the key name as
            // a substring, rather than by a key lookup.
            if (jd["data"]["result"]["basic"].ToJson().Contains("explains"))
            {
                // Each explanation is appended with a trailing newline, and Trim then drops the
                // last one. For example, ["n. cat", "v. catch"] becomes "n. cat\nv. catch".
                for (int i = 0; i < jd["data"]["result"]["basic"]["explains"].Count; i++)
                {
                    string description = jd["data"]["result"]["basic"]["explains"][i].ToString();
                    st.Append($"{description}\n");
                }
            }

            wordData.sense = st.ToString().Trim();
            wordData.uk = jd["data"]["audio"]["uk"].ToString();
            wordData.us = jd["data"]["audio"]["us"].ToString();
            // If either accent's audio link is empty, both uk and us are replaced by the single
            // speak link, even when one of them was present.
            if (wordData.uk == "" || wordData.us == "")
            {
                wordData.uk = jd["data"]["audio"]["speak"].ToString();
                wordData.us = jd["data"]["audio"]["speak"].ToString();
            }
            // Phonetics are set only when the key appears; otherwise dj and kk keep their default
            // values.
            if (jd["data"]["result"]["basic"].ToJson().Contains("uk-phonetic"))
            {
                wordData.dj = jd["data"]["result"]["basic"]["uk-phonetic"].ToString();
            }
            if (jd["data"]["result"]["basic"].ToJson().Contains("us-phonetic"))
            {
                wordData.kk = jd["data"]["result"]["basic"]["us-phonetic"].ToString();
            }
            Debug.Log("Word:" + wordData.name + "--" + wordData.sense + "--" + wordData.uk + "--" + wordData.us + "--" + wordData.dj + "--" + wordData.kk);
            action(wordData, true);
        }
        else
        {
            Debug.Log("发生错误！");
            Debug.Log(code);
            LogManager.WebLog(postData.url, form, $"{code}");
            action(null, false);
        }
    }
    /// <summary>
    /// Fetches one page of the mistake-word book. The callback's argument order is (success, data),
    /// the reverse of most methods here. Failure passes (false, null).
    /// </summary>
    public static IEnumerator GetWb_List(int pPage, System.Action<bool, MistakesWordData> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("page", pPage);

        WWW postData = new WWW(Constants.wb_listURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action(false, null);
            yield break;
        }
        Debug.Log(postData.text);

        var getcode = JsonMapper.ToObject(postData.text);
        var code = int.Parse(getcode["code"].ToString());
        if (code == 200)
        {
            MistakesWordWebData data = JsonUtility.FromJson<MistakesWordWebData>(postData.text);
            action(true, data.data);
        }
        else
        {
            LogManager.WebLog(postData.url, form, code.ToString());
            action(false, null);
        }
    }

    /// <summary>
    /// Adds a word with its mold to the mistake-word book. It has no callback, so failures are only
    /// logged and callers cannot react to them.
    /// </summary>
    public static IEnumerator SaveMistakesWord(string pWord, int pMold)
    {
        WWWForm form = new WWWForm();
        string timeStamp = Tools.GetTimeStamp(true);
        form.AddField("account", Data.loginData.data.account);
        form.AddField("word", pWord);
        form.AddField("mold", pMold);

        WWW postData = new WWW(Constants.wb_addURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            yield break;
        }
        Debug.Log(postData.text);

        var getcode = JsonMapper.ToObject(postData.text);
        var code = int.Parse(getcode["code"].ToString());
        if (code != 200)
        {
            LogManager.WebLog(postData.url, form, code.ToString());
        }
    }

    /// <summary>
    /// Requests a practice paper built from the mistake-word book. num is the question count and
    /// grade comes from the login data. On 200 the deserialized paper object is passed on with
    /// true, otherwise (null, false).
    /// </summary>
    public static IEnumerator GetExaminatioMistakesWordTime(System.Action<MistakesWordPaperData, bool> action, int titleNum)
    {
        Debug.Log(titleNum);

        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("num", titleNum);
        form.AddField("grade", Data.loginData.data.grade);
        WWW postData = new WWW(Constants.wb_generate_paperURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action(null, false);
            yield break;
        }
        Debug.Log(postData.text);

        var getcode = JsonMapper.ToObject(postData.text);
        var code = int.Parse(getcode["code"].ToString());
        if (code == 200)
        {
            MistakesWordPaperWebData data = JsonUtility.FromJson<MistakesWordPaperWebData>(postData.text);
            action(data.data, true);
        }
        else
        {
            LogManager.WebLog(postData.url, form, code.ToString());
            action(null, false);
        }
    }

    /// <summary>
    /// Removes a word from the mistake-word book. Like SaveMistakesWord it reports nothing back; a
    /// non-200 code is only logged.
    /// </summary>
    public static IEnumerator DelMistakesWord(string pWord)
    {
        WWWForm form = new WWWForm();
        string timeStamp = Tools.GetTimeStamp(true);
        form.AddField("account", Data.loginData.data.account);
        form.AddField("word", pWord);

        WWW postData = new WWW(Constants.wb_delURL, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            yield break;
        }
        Debug.Log(postData.text);

        var getcode = JsonMapper.ToObject(postData.text);
        var code = int.Parse(getcode["code"].ToString());
        if (code != 200)
        {
            LogManager.WebLog(postData.url, form, code.ToString());
        }
    }

    /// <summary>
    /// Any positive pNum delays the request by one second, while 0 or less sends at once. The form
    /// carries no fields. Here the status is the wrapper's int code, read without LitJson.
    /// </summary>
    public static IEnumerator GetBasicBookList(int pNum,System.Action<List<BasicBookData>, bool> action = null)
    {
        if(pNum > 0)
        {
            yield return new WaitForSeconds(1);
        }
        WWWForm form = new WWWForm();

        WWW postData = new WWW(Constants.GetBasicBookListUrl, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action(null, false);
            yield break;
        }
        Debug.Log(postData.text);

        BasicBookDataWeb basicBookData = JsonUtility.FromJson<BasicBookDataWeb>(postData.text);
        var code = basicBookData.code;
        if (code == 200)
        {
            action(basicBookData.data, true);
        }
        else
        {
            LogManager.WebLog(postData.url, form, code.ToString());
            action(null, false);
        }
    }

    /// <summary>
    /// Reads the selection from Data.openBasicBook and Data.openBasicBookUnit, so both must be set
    /// before this runs. It sends no account and returns the exam as indented JSON, using the same
    /// string contract as the other exam-data calls.
    /// </summary>
    public static IEnumerator GetBasicBookExamData(System.Action<string, bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("vid", Data.openBasicBook.vid);
        form.AddField("gid", Data.openBasicBookUnit.gid);
        form.AddField("unit", Data.openBasicBookUnit.unit);

        WWW postData = new WWW(Constants.GetBasicBookExamUrl, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action("网络错误", false);
            yield break;
        }
        Debug.Log(postData.text);

        ExaminationWebData examData = JsonUtility.FromJson<ExaminationWebData>(postData.text);
        var code = int.Parse(examData.code);
        if (code == 200)
        {
            action(JsonUtility.ToJson(examData.data, true), true);
        }
        else
        {
            LogManager.WebLog(postData.url, form, code.ToString());
            action(code.ToString(), false);
        }
    }

    /// <summary>
    /// Returns two unit scores, part2Score and part3Score, as ints. On a transport error or any
    /// non-200 code, both are -1 with false, so -1 marks "unknown" rather than a real score.
    /// </summary>
    public static IEnumerator GetBasicBookUnitScore(System.Action<int,int,bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("vid", Data.openBasicBook.vid);
        form.AddField("gid", Data.openBasicBookUnit.gid);
        form.AddField("unit", Data.openBasicBookUnit.unit);

        WWW postData = new WWW(Constants.GetBasicBookUnitScoreUrl, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action(-1,-1, false);
            yield break;
        }
        Debug.Log(postData.text);

        JsonData jd = JsonMapper.ToObject(postData.text);
        var code = int.Parse(jd["code"].ToString());
        if (code == 200)
        {
            action(int.Parse(jd["data"]["part2Score"].ToString()), int.Parse(jd["data"]["part3Score"].ToString()), true);
        }
        else
        {
            LogManager.WebLog(postData.url, form, code.ToString());
            action(-1, -1, false);
        }
    }

    /// <summary>
    /// Saves one part's score for the open basic-book unit. It combines the caller's values with
    /// the current Data.openBasicBook, Data.openBasicBookUnit and Data.taskScoreObj, which must all
    /// be set. errAction runs on a transport error or a non-200 code.
    /// </summary>
    public static IEnumerator SaveBasicBookExamScore(int pPart,float pScore,int spend_time, ExaminationScoreDetail pDetails, System.Action action = null, System.Action errAction = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("part", pPart);
        form.AddField("score", pScore.ToString());
        form.AddField("vid", Data.openBasicBook.vid);
        form.AddField("gid", Data.openBasicBookUnit.gid);
        form.AddField("unit", Data.openBasicBookUnit.unit);
        form.AddField("spend_time", spend_time);
        form.AddField("book_name", Data.taskScoreObj.book_name);
        form.AddField("book_id", Data.taskScoreObj.book_id);
        form.AddField("grade", Data.taskScoreObj.grade);
        form.AddField("plan_unit", Data.taskScoreObj.unit);
        // A non-negative task id is sent as its number text, and a negative one as an empty
        // string. For example, id 7 sends "7" and id -1 sends "".
        if (Data.taskScoreObj.id >= 0)
        {
            form.AddField("id", Data.taskScoreObj.id.ToString());
        }
        else
        {
            form.AddField("id", "");
        }
        form.AddField("uniqueID", Data.taskScoreObj.uniqueID);

        // Question details are sent as one indented JSON string.
        var strDetails = JsonUtility.ToJson(pDetails, true);
        form.AddField("details", strDetails);
        Debug.Log($"成绩上传：{strDetails}---用时{spend_time}");

        WWW postData = new WWW(Constants.SaveBasicBookExamScoreUrl, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            errAction?.Invoke();
            yield break;
        }
        Debug.Log(postData.text);

        JsonData jd = JsonMapper.ToObject(postData.text);
        var code = int.Parse(jd["code"].ToString());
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

    /// <summary>
    /// Requests emphasis material for the open unit, filtered by pWords. On success the callback
    /// gets the raw data object and a merged exam JSON. On failure it gets null with either a fixed
    /// literal message or the code text.
    /// </summary>
    public static IEnumerator GetBasicBookEmphasisData(string pWords,System.Action<BasicBookEmphasisData,string, bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("vid", Data.openBasicBook.vid);
        form.AddField("gid", Data.openBasicBookUnit.gid);
        form.AddField("unit", Data.openBasicBookUnit.unit);
        form.AddField("words", pWords);

        WWW postData = new WWW(Constants.GetBasicBookEmphasisUrl, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action(null,"网络错误", false);
            yield break;
        }
        Debug.Log(postData.text);

        BasicBookEmphasisDataWeb examData = JsonUtility.FromJson<BasicBookEmphasisDataWeb>(postData.text);
        var code = examData.code;
        if (code == 200)
        {
            // Builds one ExaminationData with word-paper items first and grammar-paper items
            // after, so the merged list keeps that order. Either list may be null and is then
            // skipped. With 3 word items and 2 grammar items, tp holds 5 items, the word items at
            // indices 0 to 2.
            ExaminationData eData = new ExaminationData();
            eData.tp = new List<ExaminationPaperDate>();
            eData.esTime = examData.data.esTime;
            if (examData.data.wordPaper != null)
            {
                foreach (ExaminationPaperDate ep in examData.data.wordPaper)
                {
                    eData.tp.Add(ep);
                }
            }
            if (examData.data.gmPaper != null)
            {
                foreach (ExaminationPaperDate gp in examData.data.gmPaper)
                {
                    eData.tp.Add(gp);
                }
            }

            action(examData.data, JsonUtility.ToJson(eData,true), true);
        }
        else
        {
            LogManager.WebLog(postData.url, form, code.ToString());
            action(null,code.ToString(), false);
        }
    }

    /// <summary>
    /// Authenticates with a safekey: the Tools.UserMd5 hash of Constants.TKsecretid followed by the
    /// timestamp, with the same timestamp also sent in the clear. Success here is errorinfo.errorid
    /// equal to 1, not a 200 code. The callback gets an empty string on success and the errorid
    /// text on failure.
    /// </summary>
    public static IEnumerator LogOutAccount(System.Action<string,bool> action = null)
    {

        WWWForm form = new WWWForm();
        string timeStamp = Tools.GetTimeStamp(true);
        form.AddField("safekey", Tools.UserMd5(Constants.TKsecretid + timeStamp));
        form.AddField("timestamp", timeStamp);
        form.AddField("account", Data.loginData.data.account);

        WWW postData = new WWW(Constants.LogoutAccoutUrl, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action("网络错误", false);
            yield break;
        }
        Debug.Log(postData.text);

        // The body can carry text lines before the JSON, so only the part after the last newline
        // is parsed. For example, "notice\n{...}" parses "{...}".
        var parsedText = postData.text.Split('\n');
        var onlyJson = parsedText[parsedText.Length - 1];//取json
        var getcode = JsonMapper.ToObject(onlyJson);
        var code = int.Parse(getcode["errorinfo"]["errorid"].ToString());
        if (code == 1)
        {
            action("",true);
            
        }
        else
        {
            LogManager.WebLog(postData.url, form, code.ToString());
            action(code.ToString(),false);
        }
    }

    /// <summary>
    /// Ends the AI session by sending the loginId stored by Login_AI with the account and a
    /// timestamp. The reply is mapped onto BasicBookEmphasisDataWeb only to read its int code. On
    /// 200, "Out_AI" is written through LogManager.Log. The callback is optional.
    /// </summary>
    public static IEnumerator SaveOut(System.Action<bool> action = null)
    {
        WWWForm form = new WWWForm();

        form.AddField("account", Data.loginData.data.account);
        form.AddField("ts", Tools.GetTimeStamp(true));
        form.AddField("id", loginId);
        WWW postData = new WWW(Constants.SaveOutUrl, form);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action?.Invoke(false);
            yield break;
        }
        Debug.Log(postData.text);
        var code = JsonUtility.FromJson<BasicBookEmphasisDataWeb>(postData.text).code;
        if (code == 200)
        {
            LogManager.Log("Out_AI");
            action?.Invoke(true);
        }
        else
        {
            LogManager.WebLog(postData.url, form, code.ToString());
            action?.Invoke(false);
        }


    }

    /// <summary>
    /// Starts the AI session. As with GetBasicBookList, a positive pNum adds a one-second delay
    /// first. On 200 the returned data.id is stored in loginId for a later SaveOut. A failure
    /// leaves loginId unchanged.
    /// </summary>
    public static IEnumerator Login_AI(int pNum, System.Action<bool> action = null)
    {
        if (pNum > 0)
        {
            yield return new WaitForSeconds(1);
        }
        WWWForm form = new WWWForm();

        form.AddField("account", Data.loginData.data.account);
        form.AddField("ts", Tools.GetTimeStamp(true));
        WWW postData = new WWW(Constants.LoginUrl_AI, form);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action(false);
            yield break;
        }
        Debug.Log(postData.text);
        var getcode = JsonMapper.ToObject(postData.text);
        var code = int.Parse(getcode["code"].ToString());
        if (code == 200)
        {
            // This assignment is the only place in these methods that sets loginId.
            loginId = int.Parse(getcode["data"]["id"].ToString());
            action(true);
        }
        else
        {
            LogManager.WebLog(postData.url, form, code.ToString());
            action(false);
        }
    }

    /// <summary>
    /// Rebuilds Data.exercisesCourseList from the reply. The status code is not checked, so a reply
    /// without a data array makes the loop throw. The callback always receives (true, null) and
    /// callers read the list from Data.
    /// </summary>
    public static IEnumerator GetExercisesCourse(System.Action<bool, ListData<ExercisesSubject>> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        WWW postData = new WWW(Constants.GetExercisesCourseUrl, form);
        Debug.Log(postData.url+ "?account="+ Data.loginData.data.account);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            action(false, null);
            yield break;
        }
        Debug.Log("获取完成");
        // Waits 0.1 seconds after the download before parsing.
        yield return new WaitForSeconds(0.1f);
        JsonData jd = JsonMapper.ToObject(postData.text);
        // The list is replaced, not appended to, so each call discards the previous contents.
        Data.exercisesCourseList = new List<ExercisesSubject>();
        for (int i = 0; i < jd["data"].Count; i++)
        {
            int id = int.Parse(jd["data"][i]["id"].ToString());
            Debug.Log("id:" + id);
            // Entries whose id is not a value of Constants.Subject are dropped.
            if(System.Enum.IsDefined(typeof(Constants.Subject), id))
            {
                // The Card subject is inserted at the front if Data.cardObj is non-null, or
                // otherwise if Data.IsExitsSubject accepts it. Other subjects are appended in
                // reply order only when Data.IsExitsSubject accepts them. With reply ids [Math,
                // Card], both accepted, the list becomes [Card, Math].
                if(id == (int)Constants.Subject.Card)
                {
                    if (Data.cardObj != null)
                    {
                        Data.exercisesCourseList.Insert(0, JsonUtility.FromJson<ExercisesSubject>(jd["data"][i].ToJson()));
                    }
                    else
                    {
                        if (Data.IsExitsSubject((Constants.Subject)id))
                        {
                            Data.exercisesCourseList.Insert(0, JsonUtility.FromJson<ExercisesSubject>(jd["data"][i].ToJson()));
                        }
                    }
                }
                else
                {
                    if (Data.IsExitsSubject((Constants.Subject)id))
                    {
                        Data.exercisesCourseList.Add(JsonUtility.FromJson<ExercisesSubject>(jd["data"][i].ToJson()));
                    }
                }
            }

        }
        action?.Invoke(true, null);

    }
}
