/*
 * Sends an image to a handwriting recognition web API and reports the outcome through a callback.
 * The Start coroutine Base64-encodes the image and signs the request with Tools.UserMd5 over the
 * API key, the current Unix time in seconds and the Base64 parameter string. It then posts the
 * image as a URL-encoded body. The callback gets true and the JSON of "data" when code is 0, false
 * and the code for any other code, and false with an empty string when the request fails. Get
 * creates one shared instance on first use.
 */
using System;
using System.Collections;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class OCREngine_Ifly
{
	private static OCREngine_Ifly _instance;

	public static OCREngine_Ifly Get
	{
		get
		{
			if (_instance == null)
			{
				_instance = new OCREngine_Ifly();
			}
			return _instance;
		}
		set
		{
			_instance = value;
		}
	}

	private string x_appid = "YOUR_APP_ID";

	private string api_key = "YOUR_API_KEY";

	private string url = "https://webapi.xfyun.cn/v1/service/v1/ocr/handwriting";

	private string param = "{\"language\":\"cn|en\",\"location\":\"false\"}";

	public IEnumerator Start(byte[] imageData, Action<bool, string> action = null)
	{
		string fileBase = Convert.ToBase64String(imageData);
		WWWForm postData = new WWWForm();
		postData.AddField("image", fileBase);
		string curParamBase = Convert.ToBase64String(Encoding.UTF8.GetBytes(param));
		TimeSpan timeVar = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
		string currTime = Convert.ToInt64(timeVar.TotalSeconds).ToString();
		string checkSum = Tools.UserMd5(string.Format("{0}{1}{2}", api_key, currTime, curParamBase));
		UnityWebRequest uwr = UnityWebRequest.Post(url, postData);
		uwr.SetRequestHeader("X-Appid", x_appid);
		uwr.SetRequestHeader("X-CurTime", currTime);
		uwr.SetRequestHeader("X-Param", curParamBase);
		uwr.SetRequestHeader("X-CheckSum", checkSum);
		// This raw upload handler replaces the WWWForm body, so the image is sent as the text
		// image=<escaped Base64>.
		uwr.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes("image=" + UnityWebRequest.EscapeURL(fileBase)));
		uwr.downloadHandler = new DownloadHandlerBuffer();
		yield return uwr.SendWebRequest();
		Debug.Log("识别结果JSON: " + uwr.downloadHandler.text);
		if (uwr.result == UnityWebRequest.Result.Success)
		{
			JsonData result = JsonMapper.ToObject(uwr.downloadHandler.text);
			int code = int.Parse(result["code"].ToString());
			if (code == 0)
			{
				if (action != null)
				{
					action(true, result["data"].ToJson());
				}
			}
			else if (action != null)
			{
				action(arg1: false, arg2: code.ToString());
			}
		}
		else
		{
			Debug.Log(uwr.error);
			if (action != null)
			{
				action(arg1: false, arg2: "");
			}
		}
	}
}
