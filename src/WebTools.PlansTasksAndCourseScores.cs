/*
 * Static coroutines that talk to the game's backend: each builds a form, usually keyed by
 * Data.loginData.data.account, sends it with Unity's WWW, and waits for the response. Each then
 * either stores parsed data into shared static fields of Data or reports the outcome through a
 * callback. Nothing is sent until the enumerator is iterated, so each method must be run as a
 * Unity coroutine. Transport errors and non-success codes go to LogManager.WebLog with the URL and
 * form. Responses are parsed either with JsonUtility into typed wrappers or with LitJson into a
 * tree whose code field is read as an integer, and several calls sign requests with an MD5 of a
 * timestamp.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;

using LitJson;
using Newtonsoft.Json;


public partial class WebTools
{

	/// <summary>
	/// 获取精读计划数据
	/// </summary>
	/// <returns></returns>
	public static IEnumerator GetBookPlanData()
	{
		string account = Data.loginData.data.account;

		WWWForm form = new WWWForm();
		// The account comes from the login data, so this must run after login has filled
		// Data.loginData; a null anywhere in that chain throws before any request is sent.
		form.AddField("account", Data.loginData.data.account, System.Text.Encoding.UTF8);

		// Passing a form makes WWW send a POST to the book plan URL.
		WWW postData = new WWW(Constants.GetBookPlanURl, form);

		// Yielding the WWW suspends the coroutine until the download finishes, so the code below
		// always sees a completed response.
		yield return postData;
		// On a transport error Data.bookPlanData is left untouched, so callers keep whatever plan
		// they had before.
		if (postData.error != null)
        {
			Debug.Log("网络错误");
			LogManager.WebLog(postData.url, form, postData.error);
		} else {
			Debug.Log(postData.text);
			// BookPlanlistData holds code as a string, hence the comparison with "200" instead of
			// an integer.
			var n = JsonUtility.FromJson<BookPlanlistData>(postData.text);
			if(n.code == "200")
            {
				Data.bookPlanData = new BookPlanData();
				Data.bookPlanData = n.data;
				// The server may omit books; an empty list is substituted so later code can
				// iterate without a null check.
				if (Data.bookPlanData.books == null)
				{
					Data.bookPlanData.books = new List<BookPlanObj>();
				}
			}
            else
            {
				// Any non-200 code resets the plan to an empty one with an empty books list, so
				// after a completed request consumers never see a plan without its list.
				LogManager.WebLog(postData.url, form, n.code);
				Data.bookPlanData = new BookPlanData();
				Data.bookPlanData.books = new List<BookPlanObj>();
				Debug.Log("end");
			}
			
		}
	}

	/// <summary>
	/// 更新精读计划
	/// </summary>
	/// <param name="bookPlan"></param>
	/// <returns></returns>
	public static IEnumerator UpdataGetBookPlan(BookPlanData bookPlan, float time)
	{
		string account = Data.loginData.data.account;

		// The whole plan is sent as pretty-printed JSON in the books field, so only the fields
		// JsonUtility serializes from BookPlanData reach the server.
		string jsonbook = JsonUtility.ToJson(bookPlan, true);
		Debug.Log(jsonbook);

		WWWForm form = new WWWForm();
		form.AddField("account", Data.loginData.data.account, System.Text.Encoding.UTF8);
		form.AddField("books", jsonbook, System.Text.Encoding.UTF8);

		WWW postData = new WWW(Constants.UpdateBookPlanURl, form);

		// The WWW object starts its request when constructed, so this wait of time seconds delays
		// only when the result is examined, not when the request is sent.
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

			var jsonData = LitJson.JsonMapper.ToObject(postData.text);
			// int.Parse throws if the code value is not an integer string, which ends the
			// coroutine without logging anything.
			int code = int.Parse(jsonData["code"].ToString());

			if (code == 200)
			{
				Debug.Log("上传成功");
			}
			else
			{
				// Only the code is logged; nothing is retried and the caller receives no signal
				// for either outcome.
				LogManager.WebLog(postData.url, form, code.ToString());
			}
		}
	}

	/// <summary>
	/// 下载Assets
	/// </summary>
	/// <param name="AssetsHost"></param>
	/// <param name="AssetName"></param>
	/// <param name="saveLocalPath"></param>
	/// <param name="stopCallBake"></param>
	/// <returns></returns>
	public static IEnumerator DownLoadAssetsWithDependencies2Local(string AssetsHost, string AssetName, string saveLocalPath,System.Action stopCallBake)
	{
		// Remote and local paths are both joined with a forward slash, e.g. AssetsHost "bundles"
		// and AssetName "ui.pack" give "bundles/ui.pack"; the same AssetName becomes the file name
		// under saveLocalPath.
		string fullPath = AssetsHost + @"/" + AssetName;
		Debug.Log(fullPath);

		WWW wwwAsset = new WWW(fullPath);
		// isDownLoad is cleared before waiting and set only on success, so code polling it reads
		// false during the download and after a failure.
		Data.isDownLoad = false;
		yield return wwwAsset;
		if (wwwAsset.error != null)
		{
			Debug.Log(wwwAsset.error);
			LogManager.WebLog(wwwAsset.url, null, wwwAsset.error);
		}
		else
		{
			Data.isDownLoad = true;

			Debug.Log(wwwAsset.text);
			FileInfo fileInfo = new FileInfo(saveLocalPath + @"/" + AssetName);
			Debug.Log("下载完成");
			// Any existing file of that name is removed before a fresh file is created and filled
			// with the downloaded bytes.
			if (fileInfo.Exists)
			{
				fileInfo.Delete();
			}

			// The full body is written in one call, then flushed and closed; the saveLocalPath
			// directory must already exist or FileInfo.Create throws.
			Stream stream = fileInfo.Create();
			stream.Write(wwwAsset.bytes, 0, wwwAsset.bytes.Length);
			stream.Flush();
			stream.Close();
			stream.Dispose();
			wwwAsset.Dispose();
			Debug.Log("成功保存到本地~");
		}
		// stopCallBake runs after both success and failure, so the caller always resumes; it is
		// invoked without a null check and must not be null.
		stopCallBake.Invoke();

	}

	/// <summary>
	/// 获取金币
	/// </summary>
	/// <returns></returns>
	public static IEnumerator GetGold(System.Action CallBake)
	{
		string account = Data.loginData.data.account;

		WWWForm form = new WWWForm();
		form.AddField("account", account);

		WWW postData = new WWW(Constants.GetGoldUrl, form);

		yield return postData;
		if (postData.error != null)
		{
			Debug.Log(postData.error);
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{

			Debug.Log("[获取金币]" + postData.text);
			var jsonData = JsonMapper.ToObject(postData.text);

			// No response code is checked: the gold count is read straight from data.gold_num, and
			// if that value is not an integer string int.Parse throws before CallBake runs.
			Data.mastery.gold = int.Parse(jsonData["data"]["gold_num"].ToString());

			// CallBake fires only after a completed request, once Data.mastery.gold holds the new
			// value; after a network error it never runs.
			CallBake.Invoke();
			Debug.Log("[金币数量]" + Data.mastery.gold);
		}

	}

	/// <summary>
	/// 设置金币
	/// </summary>
	/// <param name="goldNum">金币数</param>
	/// <param name="desc">金币说明</param>
	/// <returns></returns>
	public static IEnumerator SetGold(int goldNum, GoldData desc)
	{
		//做签名
		string timestamp = Tools.GetTimeStamp(true);
		string account = Data.loginData.data.account;
		// The signature is Tools.UserMd5 of the timestamp followed by a fixed string, so the
		// server needs the same timestamp, which is why it is sent as well.
		string sign = Tools.UserMd5(timestamp + "YOUR_SIGN_SALT");
		string jsonDesc = JsonUtility.ToJson(desc, true);
		Debug.Log("金币上传:" + goldNum + "  " + jsonDesc);

		WWWForm form = new WWWForm();
		form.AddField("account", account);
		form.AddField("gold", goldNum);
		form.AddField("client_type", 1);
		// The timestamp string is converted to int here, so GetTimeStamp(true) must return digits
		// that fit in a 32-bit int or int.Parse throws.
		form.AddField("timestamp", int.Parse(timestamp));
		form.AddField("sign", sign);
		form.AddField("desc", jsonDesc);

		WWW postData = new WWW(Constants.UpdateGoldUrl, form);

		yield return postData;

		if (postData.error != null)
		{
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{
			// The response is only printed; no code is checked and no caller is told the outcome.
			Debug.Log(postData.text);
		}

	}



	/// <summary>
	/// 设置任务
	/// </summary>
	/// <param name="taskInfo"></param>
	/// <returns></returns>
	public static IEnumerator SetTask(string taskInfo, System.Action stopCallBake)
	{
		string account = Data.loginData.data.account;

		WWWForm form = new WWWForm();
		form.AddField("account", account, System.Text.Encoding.UTF8);
		// taskInfo is sent verbatim, so its format is the caller's responsibility; GetTask reads a
		// taskInfo field back into Data.taskStr.
		form.AddField("taskInfo", taskInfo, System.Text.Encoding.UTF8);

		WWW postData = new WWW(Constants.SetTaskUrl, form);

		yield return postData;
		if (postData.error != null)
		{
			Debug.Log(postData.error);
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{

			Debug.Log(postData.text);
			// stopCallBake is called whenever the request completes without a transport error,
			// regardless of the server code, and must not be null.
			stopCallBake.Invoke();
		}
	}




	/// <summary>
	/// 获取任务
	/// </summary>
	/// <returns></returns>
	public static IEnumerator GetTask()
	{
		string account = Data.loginData.data.account;

		WWWForm form = new WWWForm();
		form.AddField("account", account, System.Text.Encoding.UTF8);

		WWW postData = new WWW(Constants.GetTaskUrl, form);

		// GetTask has no callback; completion is known only when the coroutine itself ends and
		// Data.taskStr has been updated.
		yield return postData;
		if (postData.error != null)
		{
			Debug.Log(postData.error);
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{

			Debug.Log("[获取任务]" + postData.text);
			var jsonData = LitJson.JsonMapper.ToObject(postData.text);
			int code = int.Parse(jsonData["code"].ToString());
			if (code == 200)
			{
				// taskInfo is stored as the string form of its JsonData node; a non-200 code sets
				// Data.taskStr to null, while a network error leaves the previous value in place.
				Data.taskStr = jsonData["data"]["taskInfo"].ToString();
			}
			else
			{
				LogManager.WebLog(postData.url, form, code.ToString());
				Data.taskStr = null;
			}

		}

	}



	/// <summary>
	/// 增加单词检测器数据
	/// </summary>
	/// <param name="t"></param>
	/// <param name="action"></param>
	/// <returns></returns>
	public static IEnumerator SendCheckerData<T>(T t,Action<string,bool> action =null)
	{

		string timestamp = Tools.GetTimeStamp(true);
		// Same signing scheme as SetGold, MD5 of the timestamp plus a fixed string, but here the
		// timestamp is sent as a string.
		string sign = Tools.UserMd5(timestamp + "YOUR_SIGN_SALT");

		// T is serialized with JsonUtility, so it must be a type JsonUtility can handle; its
		// serialized fields become the testData JSON.
		string jsonBook = JsonUtility.ToJson(t, true);

		WWWForm form = new WWWForm();
		form.AddField("account", Data.loginData.data.account, System.Text.Encoding.UTF8);
		form.AddField("testData", jsonBook, System.Text.Encoding.UTF8);
		form.AddField("timestamp", timestamp, System.Text.Encoding.UTF8);
		form.AddField("sign", sign, System.Text.Encoding.UTF8);

		WWW postData = new WWW(Constants.SaveCheckerData, form);

		yield return postData;
		if (postData.error != null)
		{
			Debug.Log("网络错误");
			LogManager.WebLog(postData.url, form, postData.error);
			// action is optional; every outcome that reaches it passes a message and a success
			// flag.
			action?.Invoke("网络错误", false);
		}
		else
		{
			Debug.Log(postData.text);

			var jsonData = LitJson.JsonMapper.ToObject(postData.text);
			int code = int.Parse(jsonData["code"].ToString());

			// Only codes 200, 402, 405 and 500 reach the callback; any other code, e.g. 403, is
			// logged below but the callback never runs, so callers should not assume it always
			// fires.
			if (code == 200)
			{
				Debug.Log("上传成功");
				action?.Invoke("上传成功", true);
			}
			else if (code == 402)
			{
				Debug.Log("数据不合法");
				action?.Invoke("数据不合法", false);
			}
			else if (code == 405)
			{
				Debug.Log("字段格式错误");
				action?.Invoke("字段格式错误", false);
			}
			else if (code == 500)
			{
				Debug.Log("上传失败");
				action?.Invoke("上传失败", false);
			}

			// All non-200 codes are logged, including those already reported through the callback.
			if (code != 200)
			{
				LogManager.WebLog(postData.url, form, code.ToString());
			}
		}
	}

	/// <summary>
	/// 获取单词检测器数据
	/// </summary>
	public static IEnumerator GetCheckerData()
	{
		string account = Data.loginData.data.account;
		string timestamp = Tools.GetTimeStamp(true);
		string sign = Tools.UserMd5(timestamp + "YOUR_SIGN_SALT");

		WWWForm form = new WWWForm();

		form.AddField("account", Data.loginData.data.account, System.Text.Encoding.UTF8);
		form.AddField("sign", sign, System.Text.Encoding.UTF8);
		form.AddField("timestamp", timestamp, System.Text.Encoding.UTF8);

		WWW postData = new WWW(Constants.GetCheckerData, form);
		Debug.Log("开始获取");
		yield return postData;
		if (postData.error != null)
		{
			Debug.Log("网络错误");
			Debug.Log(postData.error);
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{
			Debug.Log(postData.text);
			WordCheckerDataWeb n = JsonUtility.FromJson<WordCheckerDataWeb>(postData.text);

			// code is a string in WordCheckerDataWeb; on 200 the detail list replaces
			// Data.wordCheckerDataList, falling back to an empty list when the server sends none.
			if (n.code=="200")
			{
				Data.wordCheckerDataList = n.data.detail;
				if (Data.wordCheckerDataList == null)
				{
					Data.wordCheckerDataList = new List<WordCheckerData>();
				}
				Debug.Log("结束获取");
			}
			else
			{
				LogManager.WebLog(postData.url, form, n.code);
				// Any other code leaves an empty list, whereas a network error keeps the old list.
				Data.wordCheckerDataList = new List<WordCheckerData>();
				Debug.Log("end");
			}

		}
	}


	/// <summary>
	/// 获取游戏版本
	/// </summary>
	/// <param name="action"></param>
	/// <returns></returns>
	public static IEnumerator GetVersion(Action<string, string, bool> action = null)
	{
		// No form is passed, so WWW issues a GET request.
		WWW postData = new WWW(Constants.GetVersionURL);

		yield return postData;
		if (postData.error != null)
		{
			LogManager.WebLog(postData.url, null, postData.error);
			action?.Invoke("查询失败，网络错误", "", false);
		}
		else
		{
			Debug.Log(postData.text);
			LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(postData.text);
			int code = int.Parse(jsonData["code"].ToString());
			if (code == 200)
			{
				Debug.Log("查询成功");
				// ToJson returns JSON text, so a version stored as the JSON string 1.2 arrives
				// with its quotation marks included, while a numeric value arrives bare; callers
				// comparing versions must expect that form.
				string resultStr = jsonData["data"]["version"]["version"].ToJson();
				string miniVer = jsonData["data"]["version"]["miniVer"].ToJson();

				// Success passes version, miniVer and true; both failure paths pass a message, an
				// empty minimum version and false.
				action?.Invoke(resultStr, miniVer, true);
			}
			else
			{
				LogManager.WebLog(postData.url, null, code.ToString());
				action?.Invoke("查询失败", "", false);
			}
		}
	}

	/// <summary>
	/// 查询课程分数
	/// </summary>
	/// <param name="pGrade">课程等级</param>
	/// <param name="pMold">课程类型</param>
	/// <param name="action"></param>
	/// <returns></returns>
	public static IEnumerator GetCourseScore(string pGrade,string pMold,Action<ExplainScoreWebData> action = null)
	{


		WWWForm form = new WWWForm();
		form.AddField("account", Data.loginData.data.account, System.Text.Encoding.UTF8);
		form.AddField("grade", pGrade, System.Text.Encoding.UTF8);
		form.AddField("mold", pMold, System.Text.Encoding.UTF8);

		WWW postData = new WWW(Constants.GetCourseScoreURL, form);

		yield return postData;
		if (postData.error != null)
		{
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{
			Debug.Log(postData.text);

			ExplainScoreWebData n = JsonUtility.FromJson<ExplainScoreWebData>(postData.text);
			// n.code is a string parsed to int here, so a non-numeric code throws.
			int code = int.Parse(n.code);
			if (code==200)
			{
				Debug.Log("查询成功");
				// The callback receives the whole parsed wrapper and runs only on 200; network
				// errors and other codes produce no callback.
				action?.Invoke(n);
			}
			else
			{
				LogManager.WebLog(postData.url, form, code.ToString());
			}

		}
	}



	/// <summary>
	/// 传输课程分数
	/// </summary>
	/// <param name="explainScoreData"></param>
	/// <param name="isVideo"></param>
	/// <param name="action"></param>
	/// <returns></returns>
	public static IEnumerator UpdateCourseScore(ExplainScoreData explainScoreData, bool isVideo, Action action = null)
	{

		WWWForm form = new WWWForm();
		form.AddField("account", Data.loginData.data.account, System.Text.Encoding.UTF8);
		// Every field comes from explainScoreData; the score is sent as its ToString text, and the
		// other fields use the AddField overload for their type.
		form.AddField("grade", explainScoreData.grade, System.Text.Encoding.UTF8);
		form.AddField("mold", explainScoreData.mold, System.Text.Encoding.UTF8);
		form.AddField("b_ts", explainScoreData.b_ts);
		form.AddField("e_ts", explainScoreData.e_ts);
		form.AddField("spend_time", explainScoreData.spend_time);
		form.AddField("score", explainScoreData.score.ToString(), System.Text.Encoding.UTF8);
		form.AddField("schedule", explainScoreData.schedule, System.Text.Encoding.UTF8);
		form.AddField("rate", explainScoreData.rate, System.Text.Encoding.UTF8);
		form.AddField("is_end", explainScoreData.is_end);

		WWW postData;
		// isVideo selects the video or the topic score endpoint; the form is identical for both.
		if (isVideo)
		{
			postData = new WWW(Constants.UpdateVideoScoreURL, form);
		}
		else
		{
			postData = new WWW(Constants.UpdateTopicScoreURL, form);
		}


		yield return postData;
		if (postData.error != null)
		{
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{
			Debug.Log(postData.text);


			var jsonData = LitJson.JsonMapper.ToObject(postData.text);
			int code = int.Parse(jsonData["code"].ToString());

			if (code == 200)
			{
				Debug.Log("上传成功");
				// action runs only on code 200; failures are logged without notifying the caller.
				action?.Invoke();
			}
			else
			{
				LogManager.WebLog(postData.url, form, code.ToString());
			}
		}
	}



	/// <summary>
	/// 传输课程考试分数
	/// </summary>
	/// <param name="t"></param>
	/// <param name="action"></param>
	/// <returns></returns>
	public static IEnumerator SendCourseExamScore<T>(T t, Action<string, bool> action = null)
	{

		// Only answers come from t; every other field is read from the shared
		// Data.explainScoreData, which must hold the current exam before this call.
		var jsonData = JsonUtility.ToJson(t, true);

		WWWForm form = new WWWForm();
		form.AddField("account", Data.loginData.data.account);
		form.AddField("grade", Data.explainScoreData.grade);
		form.AddField("mold", Data.explainScoreData.mold);
		form.AddField("b_ts", Data.explainScoreData.b_ts);
		form.AddField("e_ts", Data.explainScoreData.e_ts);
		form.AddField("spend_time", Data.explainScoreData.spend_time);
		form.AddField("score", Data.explainScoreData.score.ToString());
		form.AddField("genre", Data.explainScoreData.genre);
		form.AddField("answers", jsonData);

		WWW postData =new WWW(Constants.UpdateCourseExamScoreURL, form);

		yield return postData;
		if (postData.error != null)
		{
			Debug.Log("网络错误");
			LogManager.WebLog(postData.url, form, postData.error);
			action?.Invoke("网络错误", false);
		}
		else
		{
			Debug.Log(postData.text);

			int code = int.Parse(LitJson.JsonMapper.ToObject(postData.text)["code"].ToString());

			// Codes 200, 201 and 202 map to callback messages; any other code reaches no branch,
			// so the callback does not run, though the code is still logged below.
			if (code == 200)
			{
				Debug.Log("上传成功");
				action?.Invoke("上传成功", true);
			}
			else if (code == 201)
			{
				Debug.Log("参数缺失");
				action?.Invoke("参数缺失", false);
			}
			else if (code == 202)
			{
				Debug.Log("参数为空");
				action?.Invoke("参数为空", false);
			}

			if (code != 200)
			{
				LogManager.WebLog(postData.url, form, code.ToString());
			}
		}
	}

	/// <summary>
	/// 更新用户上课次数
	/// </summary>
	/// <param name="action"></param>
	/// <param name="count"></param>
	/// <returns></returns>
	public static IEnumerator UpdateChivoxTime(Action<bool> action, int count = 1)
	{
		string timestamp = Tools.GetTimeStamp(true);
		// Here the signature is MD5 of Constants.TKsecretid followed by the timestamp, the reverse
		// order from the other signed calls, and it is sent as safekey.
		string sign = Tools.UserMd5(Constants.TKsecretid + timestamp);

		WWWForm form = new WWWForm();
		form.AddField("safekey", sign, System.Text.Encoding.UTF8);
		form.AddField("timestamp", timestamp, System.Text.Encoding.UTF8);
		form.AddField("account", Data.loginData.data.account, System.Text.Encoding.UTF8);
		form.AddField("card", "AI_DEMO", System.Text.Encoding.UTF8);
		form.AddField("count", count);

		WWW postData = new WWW(Constants.UpdateUserCardCount, form);
		yield return postData;
		if (postData.error != null)
		{
			// Network errors here go only to Debug.Log and are not passed to LogManager.
			Debug.Log("更新用户上课次数：" + postData.error);
			action?.Invoke(false);
		}
		else
		{
			Debug.Log(postData.text);
			var jsonData = LitJson.JsonMapper.ToObject(postData.text);
			// This endpoint reports status in errorinfo.errorid instead of code: 1 means success,
			// 11 and 12 have their own messages, and every other value falls to the final branch.
			int code = int.Parse(jsonData["errorinfo"]["errorid"].ToString());
			if (code == 1)
			{
				Debug.Log("程序正常执行");
				action?.Invoke(true);
				// The remaining count is stored as the server's countremain minus one, e.g. 5
				// becomes 4; the callback above runs before this assignment, so a handler reading
				// Data.cardObj.countremain inside it sees the previous value.
				Data.cardObj.countremain = int.Parse(jsonData["data"]["countremain"].ToString()) - 1;
			}
			else if (code == 11)
			{
				 Debug.Log("参数不全或错误");
				action?.Invoke(false);
			}
			else if (code == 12)
			{
				Debug.Log("无权限（安全认证没有通过）");
				action?.Invoke(false);
			}
			else
			{
				Debug.Log("更新用户上课次数失败：" + code);
				action?.Invoke(false);
			}
		}
	}

	/// <summary>
	/// 保存驰声使用记录
	/// </summary>
	/// <param name="recordid"></param>
	/// <param name="action"></param>
	/// <returns></returns>
	public static IEnumerator SaveCallRecord(string recordid, Action<bool> action)
	{
		// The timestamp is sent as an int, so it must parse within 32-bit range.
		int timestamp = int.Parse(Tools.GetTimeStamp(true));

		WWWForm form = new WWWForm();
		form.AddField("account", Data.loginData.data.account, System.Text.Encoding.UTF8);
		form.AddField("recordid", recordid, System.Text.Encoding.UTF8);
		form.AddField("timestamp", timestamp);

		WWW postData = new WWW(Constants.SaveCallRecord, form);
		yield return postData;
		if (postData.error != null)
		{
			Debug.Log("保存驰声使用记录失败");
			// The callback receives false for both transport and server failures, and true only
			// for code 200.
			action?.Invoke(false);
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{
			Debug.Log(postData.text);
			var jsonData = LitJson.JsonMapper.ToObject(postData.text);
			int code = int.Parse(jsonData["code"].ToString());
			if (code == 200)
			{
				Debug.Log("保存成功");
				action?.Invoke(true);
			}
			else
			{
				Debug.Log("保存失败");
				action?.Invoke(false);
				LogManager.WebLog(postData.url, form, code.ToString());
			}
		}
	}

	/// <summary>
	/// 记录用户登录时间
	/// </summary>
	/// <param name="action"></param>
	/// <returns></returns>
	public static IEnumerator SaveLoginTime(Action<bool> action)
	{
		// Same shape as SaveCallRecord: the account plus an integer timestamp, with the outcome
		// reported through action.
		int timestamp = int.Parse(Tools.GetTimeStamp(true));

		WWWForm form = new WWWForm();
		form.AddField("account", Data.loginData.data.account, System.Text.Encoding.UTF8);
		form.AddField("timestamp", timestamp);

		WWW postData = new WWW(Constants.SaveLoginTime, form);
		yield return postData;
		if (postData.error != null)
		{
			Debug.Log("记录用户登录信息失败");
			action?.Invoke(false);
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{
			Debug.Log(postData.text);
			var jsonData = LitJson.JsonMapper.ToObject(postData.text);
			int code = int.Parse(jsonData["code"].ToString());
			if (code == 200)
			{
				Debug.Log("记录用户登录信息成功");
				action?.Invoke(true);
			}
			else
			{
				Debug.Log("记录用户登录信息失败");
				LogManager.WebLog(postData.url, form, code.ToString());
				action?.Invoke(false);
			}
		}
	}

	/// <summary>
	/// 记录用户登出信息
	/// </summary>
	/// <param name="action"></param>
	/// <returns></returns>
	public static IEnumerator SaveLogoutTime(Action<bool> action)
	{
		// Mirrors SaveLoginTime against the logout endpoint, with the same success and failure
		// handling.
		int timestamp = int.Parse(Tools.GetTimeStamp(true));

		WWWForm form = new WWWForm();
		form.AddField("account", Data.loginData.data.account, System.Text.Encoding.UTF8);
		form.AddField("timestamp", timestamp);

		WWW postData = new WWW(Constants.SaveLogoutTime, form);
		yield return postData;
		if (postData.error != null)
		{
			Debug.Log("记录用户登出信息失败");
			action?.Invoke(false);
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{
			Debug.Log(postData.text);
			var jsonData = LitJson.JsonMapper.ToObject(postData.text);
			int code = int.Parse(jsonData["code"].ToString());
			if (code == 200)
			{
				Debug.Log("记录用户登出信息成功");
				action?.Invoke(true);
			}
			else
			{
				Debug.Log("记录用户登出信息失败");
				LogManager.WebLog(postData.url, form, code.ToString());
				action?.Invoke(false);
			}
		}
	}


	#region 进入复习
	// 获取做打卡过的任务ID数据
	public static IEnumerator GetTaskData(Action<bool> action)
	{

		WWWForm form = new WWWForm();

		form.AddField("account", Data.loginData.data.account);

		WWW postData = new WWW(Constants.GetPlanUrl, form);

		yield return postData;
		if (postData.error != null)
		{
			action?.Invoke(false);
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{
			Debug.Log(postData.text);
			var n = JsonUtility.FromJson<TaskWebData>(postData.text);
			int code = n.code;
			if (code == 200)
			{
				// Data.taskData is replaced only on 200; 204 reports false without logging, unlike
				// other codes, which are logged.
				Data.taskData = n.data;
				action?.Invoke(true);
			}
			else if (code == 204)
			{
				action?.Invoke(false);
			}
			else
			{
				LogManager.WebLog(postData.url, form, code.ToString());
				action?.Invoke(false);
			}
		}
	}

	// 任务打卡上传接口
	public static IEnumerator SaveTaskData(Action CallBake = null)
	{

		string account = Data.loginData.data.account;

		WWWForm form = new WWWForm();
		form.AddField("account", account);
		// All fields are taken from the shared Data.taskScoreObj, which must describe the finished
		// task before this coroutine starts.
		form.AddField("module", Data.taskScoreObj.module);
		form.AddField("prc_date", Data.taskScoreObj.prc_date);
		form.AddField("spend_time", Data.taskScoreObj.spend_time);
		form.AddField("book_name", Data.taskScoreObj.book_name);
		form.AddField("book_id", Data.taskScoreObj.book_id);
		form.AddField("unit", Data.taskScoreObj.unit);
		form.AddField("grade", Data.taskScoreObj.grade);
		form.AddField("score",Data.taskScoreObj.score.ToString());
		form.AddField("mold", Data.taskScoreObj.mold);
		form.AddField("rate", Data.taskScoreObj.rate);
		form.AddField("count", Data.taskScoreObj.count);
		form.AddField("dialogue_index", Data.taskScoreObj.dialogue_index);
		//id不等于-1，用原来id 上传，等于-1用""
		if (Data.taskScoreObj.id<0)
		{
			// Any negative id, not only -1, is sent as an empty string; a non-negative id such as
			// 12 is sent as "12".
			form.AddField("id", "");
		}
		else
		{
			form.AddField("id", Data.taskScoreObj.id.ToString());
		}
		form.AddField("uniqueID", Data.taskScoreObj.uniqueID);

		WWW postData = new WWW(Constants.SavePlanUrl, form);

		yield return postData;
		if (postData.error != null)
		{
			Debug.Log(postData.error);
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{


			int code = int.Parse(LitJson.JsonMapper.ToObject(postData.text)["code"].ToString());

			if (code == 200)
			{
				Debug.Log("任务上传成功");
			}
			else
			{
				LogManager.WebLog(postData.url, form, code.ToString());
			}

			// CallBake runs for every parsed response, success or not, but never after a network
			// error.
			CallBake?.Invoke();
		}
	}

	// 任务复习上传接口
	public static IEnumerator SaveTaskExamData(TaskExamData TaskExamData, Action CallBake = null)
	{

		// The whole TaskExamData is sent as one JSON string in the reviewData field.
		var jsonBook = JsonUtility.ToJson(TaskExamData, true);

		string account = Data.loginData.data.account;

		WWWForm form = new WWWForm();
		form.AddField("account", account);
		form.AddField("reviewData", jsonBook);


		WWW postData = new WWW(Constants.SaveTaskExamUrl, form);

		yield return postData;
		if (postData.error != null)
		{
			Debug.Log(postData.error);
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{

			int code = int.Parse(LitJson.JsonMapper.ToObject(postData.text)["code"].ToString());

			if (code == 200)
			{
				Debug.Log("任务复习上传成功");
			}
			else
			{
				LogManager.WebLog(postData.url, form, code.ToString());
			}

			CallBake?.Invoke();
		}
	}

	// 获取复习数据
	public static IEnumerator GetTaskExamData(Action<bool> action)
	{

		WWWForm form = new WWWForm();

		form.AddField("account", Data.loginData.data.account);

		WWW postData = new WWW(Constants.GetTaskExamUrl, form);

		yield return postData;
		if (postData.error != null)
		{
			action?.Invoke(false);
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{
			Debug.Log(postData.text);
			var n = JsonUtility.FromJson<TaskWebExamData>(postData.text);
			int code = n.code;
			// Only code 200 replaces Data.taskExamData; every other code, 204 included, reports
			// false and nothing is logged.
			if (code == 200)
			{
				Data.taskExamData = n.data;
				action?.Invoke(true);
			}
			else if (code == 204)
			{
				action?.Invoke(false);
			}
			else
			{
				action?.Invoke(false);
			}
		}
	}
	#endregion




	#region 语法课程 

	/// <summary>
	/// 语法课程考试记录上传接口
	/// </summary>
	/// <param name="CallBake"></param>
	/// <returns></returns>
	public static IEnumerator SaveGrammarExamData(Action CallBake = null)
	{
		// details are serialized separately to JSON; the other fields are read from
		// ExplainManager.exercise_GrammarScoreData, which must be set before this call.
		var jsonDetails = JsonUtility.ToJson(ExplainManager.exercise_GrammarScoreData.details, true);

		Debug.Log(jsonDetails);

		string account = Data.loginData.data.account;

		// mold is 1 for the primary school grade type and 2 for every other grade type;
		// GetGrammarExamId applies the same rule.
		int mold = 2;
		if (Data.gradeType==Constants.GradeType.PrimarySchool)
		{
			mold = 1;
		}

		WWWForm form = new WWWForm();
		form.AddField("account", account);
		form.AddField("beginDate", ExplainManager.exercise_GrammarScoreData.beginDate);
		form.AddField("points", ExplainManager.exercise_GrammarScoreData.points);
		form.AddField("spendTime", ExplainManager.exercise_GrammarScoreData.spendTime);
		form.AddField("score", ExplainManager.exercise_GrammarScoreData.score.ToString());
		form.AddField("score", ExplainManager.exercise_GrammarScoreData.score.ToString());
		form.AddField("details", jsonDetails);
		form.AddField("mold", mold);

		WWW postData = new WWW(Constants.SaveGrammarExamUrl, form);

		yield return postData;
		if (postData.error != null)
		{
			Debug.Log(postData.error);
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{


			int code = int.Parse(LitJson.JsonMapper.ToObject(postData.text)["code"].ToString());

			if (code == 200)
			{
				Debug.Log("上传成功");
			}
			else
			{
				LogManager.WebLog(postData.url, form, code.ToString());
			}

			// CallBake runs whenever a response is parsed, even for non-200 codes, but not after a
			// network error.
			CallBake?.Invoke();
		}
	}

	/// <summary>
	/// 获取考试记录
	/// </summary>
	/// <param name="CallBake"></param>
	/// <returns></returns>
	public static IEnumerator GetGrammarExamId(Action CallBake = null)
	{

		WWWForm form = new WWWForm();
		int mold = 2;
		if (Data.gradeType == Constants.GradeType.PrimarySchool)
		{
			mold = 1;
		}
		form.AddField("account", Data.loginData.data.account);
		form.AddField("mold",mold);

		WWW postData = new WWW(Constants.GetGrammarExamIDUrl, form);

		yield return postData;
		if (postData.error != null)
		{
			Debug.Log(postData.error);
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{

			Debug.Log(postData.text);
			var n = JsonUtility.FromJson<GrammarExamScorWebData>(postData.text);
			int code = n.code;
			if (code == 200)
			{
				// On 200 GPList replaces Data.grammarExamData and on 204 it becomes an empty list,
				// both invoking CallBake; other codes and network errors do not invoke it.
				Data.grammarExamData = n.data.GPList;
				CallBake?.Invoke();
			}
			else if (code == 204)
			{
				Data.grammarExamData = new List<GrammarExamScoreObj>();
				CallBake?.Invoke();
			}
			else
			{
				LogManager.WebLog(postData.url, form, code.ToString());
			} 
			
		}
	}

	#endregion

	#region 课程视频点赞或踩

	/// <summary>
	/// 视频点赞或踩
	/// </summary>
	/// <param name="VideoName"></param>
	/// <param name="isPraise">true 点赞，false 踩</param>
	/// <param name="CallBake"></param>
	/// <returns></returns>
	public static IEnumerator PraiseOrTrampleVideo(string VideoName,bool isPraise, Action CallBake = null)
	{

		WWWForm form = new WWWForm();
		form.AddField("account", Data.loginData.data.account);
		form.AddField("vid", VideoName);

		string URL;
		// isPraise picks the up or down endpoint; the form is the same for both.
		if (isPraise)
		{
			URL = Constants.GrammarUpVideoUrl;
		}
		else
		{
			URL = Constants.GrammarDownVideoUrl;
		}

		WWW postData = new WWW(URL, form);

		yield return postData;
		if (postData.error != null)
		{
			Debug.Log(postData.error);
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{


			int code = int.Parse(LitJson.JsonMapper.ToObject(postData.text)["code"].ToString());

			// Codes 200 and 203 both invoke CallBake, so the caller proceeds whether the vote was
			// new or already recorded; other codes are only logged.
			if (code == 200)
			{
				//点赞或踩 成功
				CallBake?.Invoke();
			}
			else if (code == 203)
			{
				//已经点赞或踩
				CallBake?.Invoke();
			}
			else
			{
				LogManager.WebLog(postData.url, form, code.ToString());
			}
		}
	}


	/// <summary>
	/// 获取视频赞和踩的详情
	/// </summary>
	/// <param name="VideoName"></param>
	/// <param name="action"></param>
	/// <returns></returns>
	public static IEnumerator GetVideoDetails(string VideoName, Action<int> action)
	{

		WWWForm form = new WWWForm();

		form.AddField("account", Data.loginData.data.account);
		form.AddField("vid", VideoName);

		WWW postData = new WWW(Constants.GetGrammarVideoUrl, form);

		yield return postData;
		if (postData.error != null)
		{
			Debug.Log(postData.error);
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{
			Debug.Log(postData.text);
			
			var n = JsonUtility.FromJson<GrammarVideoData>(postData.text);
			int code = n.code;
			if (code == 200)
			{
				// Only the first entry of gVideoList is examined; up is checked before down, so
				// the result is 1 if up is set, otherwise 2 if down is set, otherwise 0.
				if (n.data.gVideoList[0].per.up)
				{
					action?.Invoke(1);
				}
				else if (n.data.gVideoList[0].per.down)
				{
					action?.Invoke(2);
				}
				else {
					action?.Invoke(0);
				}
			}
			else if (code == 204)
			{
				action?.Invoke(0);
			} 
			
		}
	}


	/// <summary>
	/// 保存当前视频时间
	/// </summary>
	/// <param name="VideoName"></param>
	/// <param name="action"></param>
	/// <returns></returns>
	public static IEnumerator SaveVideoTime(string VideoName,int timestamp,int duration, Action action = null)
	{
		Debug.Log(VideoName + " " + timestamp+ " " + duration);

		WWWForm form = new WWWForm();

		form.AddField("account", Data.loginData.data.account);
		form.AddField("vid", VideoName);
		// The timestamp parameter is sent as beginDate, alongside the duration, for the given
		// video.
		form.AddField("beginDate", timestamp);
		form.AddField("duration", duration);

		WWW postData = new WWW(Constants.SaveGrammarVideoTimeUrl, form);

		yield return postData;
		if (postData.error != null)
		{
			Debug.Log(postData.error);
			LogManager.WebLog(postData.url, form, postData.error);
		}
		else
		{
			Debug.Log(postData.text);

			var jsonData = LitJson.JsonMapper.ToObject(postData.text);
			int code = int.Parse(jsonData["code"].ToString());

			if (code == 200)
			{
				Debug.Log("上传视频时间成功");
			}
            else
            {
				LogManager.WebLog(postData.url, form, code.ToString());
			}
		}
	}


    #endregion
}
