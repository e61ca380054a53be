/*
 * Records microphone audio and streams it over a WebSocket to a speech-to-text service, then
 * passes the assembled transcript to a caller's callback. StartRecorded opens the socket through
 * StartWebSocket, which signs the URL with GetUrl, connects, starts the Feed coroutine and then
 * loops receiving replies. Feed reads new samples from the clip that Microphone.Start fills,
 * converts them to 16-bit PCM with GetAudioData, and sends the first frame with ssb and later
 * frames with FeedData. Each reply goes to onMessage, which keeps partial results in _segments
 * through AddSegment and joins them when the final status arrives. A new start is refused while
 * the previous socket is still open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;

public class ASTEngine_Ifly : MonoBehaviour
{
	/// <summary>
	/// Shape of each JSON reply: a nonzero code is an error, and data.status 1 marks an interim
	/// result while 2 marks the last one.
	/// </summary>
	[Serializable]
	public class IseNewResponseData
	{
		public int code;

		public string message;

		public string sid;

		public ResPonseData data;
	}

	[Serializable]
	public class ResPonseData
	{
		public int status;

		public ResultData result;
	}

	/// <summary>
	/// One recognition result: sn is its sequence number, and when pgs is "rpl" the range rg names
	/// earlier sequence numbers that it replaces.
	/// </summary>
	[Serializable]
	public class ResultData
	{
		public int sn;

		public bool ls;

		public string pgs;

		public List<int> rg;

		public List<Result_WsData> ws;
	}

	/// <summary>
	/// AddSegment appends the w of every cw entry of every ws item, not only the first candidate.
	/// </summary>
	[Serializable]
	public class Result_WsData
	{
		public int bg;

		public List<Result_Ws_CWData> cw;
	}

	[Serializable]
	public class Result_Ws_CWData
	{
		public int sc;

		public string w;
	}

	// The service's host; the setting PROGRAM_WEBSOCKET_REDIRECT (a ws:// base address) points it elsewhere.
	private static string hostUrl => (Environment.GetEnvironmentVariable("PROGRAM_WEBSOCKET_REDIRECT") ?? "wss://iat-api.xfyun.cn") + "/v2/iat";

	private const string apiId = "YOUR_APP_ID";

	private const string apiSecret = "YOUR_API_SECRET";

	private const string apiKey = "YOUR_API_KEY";

	private const string language = "zh_cn";

	private const string domain = "iat";

	private const string accent = "mandarin";

	private const string format = "audio/L16;rate=16000";

	private const string encoding = "raw";

	private const string dwa = "wpgs";

	private const int vad_eos = 1500;

	private AudioClip RecordedClip;

	private ClientWebSocket WebSocket;

	public Action<string> CallBack;

	public Action errorCallBack;

	private AudioSource _audioRecorder;

	public static ASTEngine_Ifly Get;

	private StringBuilder _json;

	/// <summary>
	/// Latest interim reply, cleared at each start.
	/// </summary>
	private IseNewResponseData _last;

	/// <summary>
	/// Transcript pieces keyed by result sn; the sorted keys put the pieces in sequence order when
	/// they are joined.
	/// </summary>
	private SortedDictionary<int, string> _segments = new SortedDictionary<int, string>();

	private string status;

	private int m_valuePartCount;

	private int m_audioLength;

	private string m_currentRecorderSign;

	private string[] m_audioData;

	private int m_getDataLength;

	private void Awake()
	{
		Get = this;
		_audioRecorder = base.gameObject.GetComponent<AudioSource>();
	}

	public AudioClip GetAudioClip()
	{
		if (RecordedClip != null)
		{
			UnityEngine.Debug.Log("录音不为空");
		}
		return RecordedClip;
	}

	/// <summary>
	/// If the previous socket is still open, only errAction runs. Otherwise the callbacks are
	/// stored before the socket is started, because replies are handled as soon as the connection
	/// is up.
	/// </summary>
	public void StartRecorded(Action<string> action, Action errAction)
	{
		if (WebSocket != null && WebSocket.State == WebSocketState.Open)
		{
			UnityEngine.Debug.LogWarning("开始语音识别失败！，等待上次识别连接结束");
			if (errAction != null)
			{
				errAction();
			}
		}
		else
		{
			// num works out to 60, the maximum recording length in seconds, so at 16000 Hz the
			// clip holds 960000 samples.
			int num = (int)Math.Round(Convert.ToDouble(60.ToString()), 0);
			UnityEngine.Debug.Log(num);
			_last = null;
			_segments.Clear();
			errorCallBack = errAction;
			CallBack = action;
			StartWebSocket();
			// StartWebSocket returns to this point at its first await, so the clip exists before
			// Feed, which reads RecordedClip, is started after the connection completes.
			RecordedClip = Microphone.Start(null, false, num, 16000);
		}
	}

	public void Stop()
	{
		StartCoroutine(StopRecorded());
	}

	public void StartPlayback()
	{
		_audioRecorder.Stop();
		_audioRecorder.clip = RecordedClip;
		_audioRecorder.Play();
	}

	public void StopPlayback()
	{
		_audioRecorder.Stop();
	}

	/// <summary>
	/// Ending the microphone stops Feed's position from advancing, so Feed sends its final frame;
	/// this coroutine then waits until the socket is no longer open.
	/// </summary>
	private IEnumerator StopRecorded()
	{
		Microphone.End(null);
		yield return new WaitUntil(() => WebSocket.State != WebSocketState.Open);
		UnityEngine.Debug.Log("识别结束，停止录音");
	}

	/// <summary>
	/// Builds the signed URL: an HMAC-SHA256 keyed by apiSecret over the host, the RFC 1123 date
	/// and the request line, wrapped with apiKey into an authorization string that is Base64
	/// encoded and added to the query with the date and host.
	/// </summary>
	private string GetUrl(string hostUrl, string apiKey, string apiSecret)
	{
		Uri uri = new Uri(hostUrl);
		TimeSpan timeSpan = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
		string stringValue;
		StringBuilder stringBuilder;
		string text;
		using (HMACSHA256 hMACSHA = new HMACSHA256(Encoding.UTF8.GetBytes(apiSecret)))
		{
			DateTime now = DateTime.UtcNow;
			now = now.ToUniversalTime();
			// The same date string is signed and sent in the query, so both must use this one
			// value.
			stringValue = now.ToString(CultureInfo.CurrentCulture.DateTimeFormat.RFC1123Pattern, new CultureInfo("en-us"));
			// The three lines joined by "\n" follow the order "host date request-line" named in
			// the authorization string.
			stringBuilder = new StringBuilder("host: ").Append(uri.Host).Append("\n").Append("date: ")
				.Append(stringValue)
				.Append("\n")
				.Append("GET ")
				.Append(uri.LocalPath)
				.Append(" HTTP/1.1");
			text = Convert.ToBase64String(hMACSHA.ComputeHash(Encoding.UTF8.GetBytes(stringBuilder.ToString())));
		}
		string s = string.Format("hmac username=\"{0}\", algorithm=\"{1}\", headers=\"{2}\", signature=\"{3}\"", apiKey, "hmac-sha256", "host date request-line", text);
		hostUrl = hostUrl + "?authorization=" + Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(s))) + "&date=" + stringValue + "&host=" + uri.Host;
		return hostUrl;
	}

	/// <summary>
	/// This is async void, so exceptions from connecting or receiving are not returned to the
	/// caller. The using block disposes the socket once the receive loop ends.
	/// </summary>
	private async void StartWebSocket(bool isMicrophone = true)
	{
		using (WebSocket = new ClientWebSocket())
		{
			CancellationToken ct = default(CancellationToken);
			Uri uri = new Uri(GetUrl(hostUrl, apiKey, apiSecret));
			await WebSocket.ConnectAsync(uri, ct);
			UnityEngine.Debug.Log("连接成功");
			if (isMicrophone)
			{
				StartCoroutine(Feed(WebSocket));
			}
			else
			{
				StartCoroutine(onOpen(ConvertClipToBytes(RecordedClip), WebSocket));
			}
			while (WebSocket.State == WebSocketState.Open)
			{
				// Each receive reads at most 4096 bytes; fragments are joined until the end of the
				// message.
				byte[] result = new byte[4096];
				List<byte> list = new List<byte>();
				WebSocketReceiveResult received;
				do
				{
					received = await WebSocket.ReceiveAsync(new ArraySegment<byte>(result), ct);
					for (int i = 0; i < received.Count; i++)
					{
						list.Add(result[i]);
					}
				}
				while (!received.EndOfMessage);
				string jsonStr = Encoding.UTF8.GetString(list.ToArray());
				UnityEngine.Debug.Log("接收消息：" + jsonStr);
				// An empty message ends the method, which leaves the using block and disposes the
				// socket.
				if (string.IsNullOrEmpty(jsonStr))
				{
					return;
				}
				onMessage(jsonStr);
			}
		}
	}

	/// <summary>
	/// Sends a whole PCM buffer in 1280-byte frames every 0.01 s: status 0 first, then 1, and once
	/// 2560 bytes or fewer remain, the entire remainder goes as one status 2 frame. Example: 3000
	/// bytes go out as 1280 with status 0, then 1720 with status 2. A buffer of 2560 bytes or fewer
	/// goes out as a single status 2 frame.
	/// </summary>
	private IEnumerator onOpen(byte[] data, ClientWebSocket socket)
	{
		int frameSize = 1280;
		int pcmCount = 0;
		int status = 0;
		yield return new WaitForSeconds(0.01f);
		byte[] arr = data;
		if (arr == null)
		{
			yield break;
		}
		int pcmSize = arr.Length;
		while (true)
		{
			if (pcmSize <= 2 * frameSize)
			{
				frameSize = pcmSize;
				status = 2;
			}
			// Reached on the pass after the status 2 frame, when pcmSize is 0 and frameSize has
			// taken that value.
			if (frameSize <= 0)
			{
				break;
			}
			byte[] array = new byte[frameSize];
			Array.Copy(arr, pcmCount, array, 0, frameSize);
			pcmCount += frameSize;
			pcmSize -= frameSize;
			switch (status)
			{
			case 0:
				FeedData(array, status, socket);
				status = 1;
				break;
			case 1:
			case 2:
				FeedData(array, status, socket);
				break;
			}
			yield return new WaitForSeconds(0.01f);
		}
	}

	/// <summary>
	/// Sends one frame shaped as {"data":{...}}, without the common and business parts that ssb
	/// adds. Null audio becomes an empty string. Nothing is sent unless the socket is open, and
	/// SendAsync is not awaited.
	/// </summary>
	private void FeedData(byte[] audio, int status, ClientWebSocket socket)
	{
		if (socket.State == WebSocketState.Open)
		{
			string audioText = ((audio == null) ? "" : Convert.ToBase64String(audio));
			JsonClass_IflyAST.Data data = new JsonClass_IflyAST.Data();
			data.status = status;
			data.format = "audio/L16;rate=16000";
			data.encoding = "raw";
			data.audio = audioText;
			string message = "{\"data\":" + JsonConvert.SerializeObject(data) + "}";
			UnityEngine.Debug.Log("发送消息:" + message);
			socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, default(CancellationToken));
		}
	}

	/// <summary>
	/// Builds the opening frame from the app id, the business settings and status-0 audio; these
	/// literals repeat the class constants.
	/// </summary>
	private void ssb(ClientWebSocket socket, string audio)
	{
		JsonClass_IflyAST.Root root = new JsonClass_IflyAST.Root();
		root.common = new JsonClass_IflyAST.Common
		{
			app_id = apiId
		};
		root.business = new JsonClass_IflyAST.Business
		{
			language = "zh_cn",
			domain = "iat",
			accent = "mandarin",
			dwa = "wpgs",
			vad_eos = 1500
		};
		root.data = new JsonClass_IflyAST.Data
		{
			status = 0,
			format = "audio/L16;rate=16000",
			encoding = "raw",
			audio = audio
		};
		JsonClass_IflyAST.Root root2 = root;
		string obj = JsonConvert.SerializeObject(root2);
		socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(obj)), WebSocketMessageType.Text, true, default(CancellationToken));
	}

	/// <summary>
	/// Streams the recording as it grows. Every 0.04 s of real time it sends the samples between
	/// lastPosition and the microphone's current position. It stops when the position stops
	/// advancing, reaches the clip's end or the socket closes, then sends an empty status 2 frame
	/// and ends the microphone.
	/// </summary>
	private IEnumerator Feed(ClientWebSocket socket)
	{
		// Waits until the first samples arrive and GetPosition has moved past 0.
		yield return new WaitWhile(() => Microphone.GetPosition(null) <= 0);
		yield return new WaitForSeconds(0.01f);
		float t = 0f;
		int position = Microphone.GetPosition(null);
		int status = 0;
		int lastPosition = 0;
		while (position < RecordedClip.samples && socket.State == WebSocketState.Open)
		{
			t += 0.04f;
			yield return new WaitForSecondsRealtime(0.04f);
			if (Microphone.IsRecording(null))
			{
				position = Microphone.GetPosition(null);
			}
			UnityEngine.Debug.Log("录音时长：" + t + "position=" + position + ",lastPosition=" + lastPosition);
			// After Microphone.End, position is no longer refreshed, so this is reached once
			// lastPosition catches up with the last known position.
			if (position <= lastPosition)
			{
				UnityEngine.Debug.LogWarning("字节流发送完毕！强制结束！");
				break;
			}
			// At 16000 Hz, 0.04 s yields 640 new samples (1280 bytes), so the cap matches the
			// recording rate; any surplus is sent on later steps.
			int num = ((position - lastPosition <= 640) ? (position - lastPosition) : 640);
			byte[] audioData = GetAudioData(lastPosition, num, RecordedClip);
			// Only the first frame goes through ssb with the common and business settings; later
			// frames carry data alone.
			if (status == 0)
			{
				ssb(socket, (audioData == null) ? "" : Convert.ToBase64String(audioData));
			}
			else
			{
				FeedData(audioData, status, socket);
			}
			lastPosition += num;
			status = 1;
		}
		FeedData(null, 2, socket);
		Microphone.End(null);
	}

	/// <summary>
	/// Reads length samples starting at star and turns each float in [-1, 1] into a 16-bit value,
	/// two bytes per sample in BitConverter's byte order. For example, 0.5 × 32767 truncates to
	/// 16383.
	/// </summary>
	public static byte[] GetAudioData(int star, int length, AudioClip recordedClip)
	{
		float[] samples = new float[length];
		recordedClip.GetData(samples, star);
		byte[] pcm = new byte[samples.Length * 2];
		for (int i = 0; i < samples.Length; i++)
		{
			byte[] bytes = BitConverter.GetBytes((short)(samples[i] * short.MaxValue));
			pcm[i * 2] = bytes[0];
			pcm[i * 2 + 1] = bytes[1];
		}
		return pcm;
	}

	/// <summary>
	/// A nonzero code ends the session: the socket is disposed, a dialog shows the code and
	/// errorCallBack runs. With code 0, the result is stored. On status 2, the segments are joined
	/// and passed to CallBack. Parse errors are only logged.
	/// </summary>
	private void onMessage(string json)
	{
		UnityEngine.Debug.Log(json);
		try
		{
			IseNewResponseData iseNewResponseData = JsonConvert.DeserializeObject<IseNewResponseData>(json);
			if (iseNewResponseData.code != 0)
			{
				status = iseNewResponseData.code.ToString();
				onEnd();
				WebSocket.Dispose();
				UnityEngine.Debug.Log("错误码：" + iseNewResponseData.code);
				CoreEngine.Get.ConfirmDialog("识别失败，错误代码：" + iseNewResponseData.code, delegate
				{
					CoreEngine.Get.confirmDialog.SetActive(false);
				}, delegate
				{
				});
				errorCallBack();
			}
			else
			{
				// Every result is kept as a segment by its sn; the transcript is built from all
				// kept segments when status 2 arrives.
				AddSegment(iseNewResponseData.data.result);
				if (iseNewResponseData.data.status == 1)
				{
					_last = iseNewResponseData;
					return;
				}
				if (iseNewResponseData.data.status == 2)
				{
					status = iseNewResponseData.data.status.ToString();
					onEnd();
					WebSocket.Dispose();
					_json = new StringBuilder();
					foreach (string segment in _segments.Values)
					{
						_json.Append(segment);
					}
					UnityEngine.Debug.Log(_json.ToString());
					if (CallBack != null)
					{
						CallBack(_json.ToString());
					}
				}
			}
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.Log(ex.Message);
		}
		if (string.Empty == json)
		{
			status = "";
			onEnd();
			WebSocket.Dispose();
			errorCallBack();
		}
	}

	private void onEnd()
	{
	}

	/// <summary>
	/// For an "rpl" result, removes segments rg[0] through rg[1] inclusive, then stores this result
	/// under its own sn. Example: with segments 1, 2 and 3 kept, a result with sn 4 and rg [2, 3]
	/// leaves 1 and 4.
	/// </summary>
	private void AddSegment(ResultData result)
	{
		if (result == null || result.ws == null)
		{
			return;
		}
		if (result.pgs == "rpl" && result.rg != null && result.rg.Count == 2)
		{
			for (int i = result.rg[0]; i <= result.rg[1]; i++)
			{
				_segments.Remove(i);
			}
		}
		StringBuilder sb = new StringBuilder();
		foreach (Result_WsData item in result.ws)
		{
			foreach (Result_Ws_CWData item2 in item.cw)
			{
				sb.Append(item2.w);
			}
		}
		// A repeated sn overwrites the earlier text.
		_segments[result.sn] = sb.ToString();
	}

	/// <summary>
	/// Converts the whole clip to 16-bit PCM the same way as GetAudioData; this buffer feeds onOpen
	/// when StartWebSocket is called with isMicrophone false.
	/// </summary>
	private byte[] ConvertClipToBytes(AudioClip clip)
	{
		float[] samples = new float[clip.samples];
		clip.GetData(samples, 0);
		short[] values = new short[samples.Length];
		byte[] pcm = new byte[samples.Length * 2];
		for (int i = 0; i < samples.Length; i++)
		{
			values[i] = (short)(samples[i] * short.MaxValue);
			BitConverter.GetBytes(values[i]).CopyTo(pcm, i * 2);
		}
		return pcm;
	}
}
