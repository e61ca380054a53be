/*
 * Static store for speech-evaluation state shared across scenes. It holds the text last sent for
 * recording, the record type, character lists, per-sentence scores, and score values set by other
 * code. Recording and playback calls go to SingsoundEngine.Get. Several sentences are joined with
 * "|" into one recording text, and SetSentRec later picks one back out of the stored list by
 * index.
 */
using System.Collections.Generic;
using AILayer;
using UnityEngine;

public class Chivox
{
	private static string _sentText;
	private static AiEngine.RecordType _recordType;
	private static List<WordBankData.WordBankObj.CharaObj> _charalist = new List<WordBankData.WordBankObj.CharaObj>();
	private static List<WordBankData.WordBankObj.CharaObj> _ipaCharalist = new List<WordBankData.WordBankObj.CharaObj>();
	private static Dictionary<string, int> _sensscoreList = new Dictionary<string, int>();
	private static int _wordGrade;
	private static int _fluencyOverall;
	private static int _integrity;
	private static int _accuracy;
	private static string _sentRec;
	private static int _sentIdx;
	private static List<string> sentences;
	private static string _result;
	private static string _audioUrl;
	public static string refText;
	private static string _id;
	public static string warrantId = "";
	private static bool _isWin = false;

	public static string SentText
	{
		get => _sentText;
		set => _sentText = value;
	}

	public static List<WordBankData.WordBankObj.CharaObj> Charalist
	{
		get => _charalist;
		set => _charalist = value;
	}

	public static Dictionary<string, int> SensScoreList
	{
		get => _sensscoreList;
		set => _sensscoreList = value;
	}

	public static int WordGrade
	{
		get => _wordGrade;
		set => _wordGrade = value;
	}

	public static int FluencyOverall
	{
		get => _fluencyOverall;
		set
		{
			// Scales by 1.4, truncates and caps at 100. Example: 62 becomes 86, and 80 becomes
			// 100.
			_fluencyOverall = (int) (value * 1.4F);
			if (_fluencyOverall > 100)
			{
				_fluencyOverall = 100;
			}
		}
	}

	public static int Integrity
	{
		get => _integrity;
		set => _integrity = value;
	}

	public static int Accuracy
	{
		get => _accuracy;
		set => _accuracy = value;
	}

	public static string SentRec
	{
		get => _sentRec;
		set => _sentRec = value;
	}

	public static int SentIdx
	{
		get => _sentIdx;
		set => _sentIdx = value;
	}

	public static string Result
	{
		get => _result;
		set => _result = value;
	}

	public static string AudioUrl
	{
		get => _audioUrl;
		set
		{
			_audioUrl = value;
			// Removes the ":8002" port text, then adds an https scheme prefix and an .mp3 suffix.
			// The value must not be null, since Contains is called on it.
			if (_audioUrl.Contains(":8002"))
			{
				_audioUrl = _audioUrl.Replace(":8002", "");
			}
			_audioUrl = "https://" + _audioUrl + ".mp3";
			Debug.Log("[audio url]-->"+_audioUrl);
		}
	}

	public static string ID
	{
		get => _id;
		set => _id = value;
	}


	public static List<WordBankData.WordBankObj.CharaObj> IpaCharalist
	{
		get => _ipaCharalist;
		set => _ipaCharalist = value;
	}

	public static void StartRecord(string pText, AiEngine.RecordType pRecordType, float pRrcordTime = 2.0f,
		System.Action action = null, bool isWin = false)
	{
		_sentText = pText;
		_recordType = pRecordType;
		// Only the text and record type are kept here. The time (pRrcordTime, two seconds by
		// default) and the callback go to the engine.
		SingsoundEngine.Get.StartRecorded(pText, pRecordType, pRrcordTime, action);
	}

	public static void StopRecord(AudioClip audioClip = null)
	{
		 SingsoundEngine.Get.Stop();
	}
    /// <summary>
    /// Passes _sentText, last set by StartRecord, to the engine's StartRecorded with the given type
    /// and clip. The clip overload of ChooseSentenceRecord does not update _sentText.
    /// </summary>
    public static void StopRecord(AiEngine.RecordType recordType,AudioClip audioClip = null)
    {
        SingsoundEngine.Get.StartRecorded(_sentText, recordType, audioClip);
    }

	public static void StartPlayback()
	{
		SingsoundEngine.Get.StartPlayback();
	}

	public static void StopPlayback()
	{
		SingsoundEngine.Get.StopPlayback();
	}
	public static AudioClip GetAudioClip()
	{
       return SingsoundEngine.Get.GetAudioClip();
	}

	/// <summary>
	/// Joins the sentences with "|", so ["a", "b", "c"] becomes "a|b|c", recorded as LIMITED with
	/// the default time. An empty list returns before anything is stored. The list is kept for
	/// SetSentRec.
	/// </summary>
	public static void ChooseSentenceRecord(List<string> pSentences)
	{
		if (pSentences.Count <= 0)
			return;
		sentences = pSentences;
		string sentence = null;
		for (var i = 0; i < pSentences.Count; i++)
		{
			if (i < pSentences.Count - 1)
			{
				sentence += pSentences[i] + "|";
			}
			else
			{
				sentence += pSentences[i];
			}
		}

		StartRecord(sentence, AiEngine.RecordType.LIMITED);
	}

    public static void ChooseSentenceRecord(List<string> pSentences, float time, System.Action action = null, bool isWin = false)
	{
		if (pSentences.Count <= 0)
			return;
		sentences = pSentences;
		string sentence = null;
		for (var i = 0; i < pSentences.Count; i++)
		{
			if (i < pSentences.Count - 1)
			{
				sentence += pSentences[i] + "|";
			}
			else
			{
				sentence += pSentences[i];
			}
		}

		StartRecord(sentence, AiEngine.RecordType.LIMITED, time, action, isWin);
	}
    public static void ChooseSentenceRecord(List<string> pSentences,AiEngine.RecordType recordType, AudioClip clip)
    {
        if (pSentences.Count <= 0)
            return;
        sentences = pSentences;
        string sentence = null;
        for (var i = 0; i < pSentences.Count; i++)
        {
            if (i < pSentences.Count - 1)
            {
                sentence += pSentences[i] + "|";
            }
            else
            {
                sentence += pSentences[i];
            }
        }

        // Calls the engine directly, so _sentText and _recordType keep their earlier values.
        SingsoundEngine.Get.StartRecorded(sentence, recordType, clip);
    }

	public static int ChooseSentence()
	{
		return _sentIdx;
	}

	/// <summary>
	/// _sentIdx is always set. _sentRec changes only when a list is stored and num is below its
	/// count, so an out-of-range index leaves the previous sentence in place.
	/// </summary>
	public static void SetSentRec(int num)
	{
		if (sentences != null)
		{
			if (num < sentences.Count)
			{
				_sentRec = sentences[num];
			}
		}
		_sentIdx = num;
	}

	/// <summary>
	/// 根据类型取得允许的是最长音频时长，超出该类型的部分不计算语音评测分数
	/// </summary>
	/// <param name="pTime"></param>
	/// <param name="pRecordType"></param>
	/// <returns></returns>
	public static float GetRecordTypeMaxTime(float pTime, AiEngine.RecordType pRecordType)
	{
		// Types not listed pass through unchanged. Example: 45 seconds becomes 39 as SENTENCE,
		// stays 45 as PARAGRAPH, and becomes 19 as WORD.
		var tempTime = pTime;
		switch (pRecordType)
		{

			case AiEngine.RecordType.WORD:
			{
				if (tempTime > 19)
				{
					tempTime = 19;
				}
				
				break;
			}
			case AiEngine.RecordType.SENTENCE:
			{
				if (tempTime > 39)
				{
					tempTime = 39;
				}
				
				break;
			}
			case AiEngine.RecordType.LIMITED:
			{
				if (tempTime > 39)
				{
					tempTime = 39;
				}
				
				break;
			}
			case AiEngine.RecordType.PARAGRAPH:
			{
				if (tempTime > 179)
				{
					tempTime = 179;
				}
				
				break;
			}
		}

		return tempTime;
	}
}
