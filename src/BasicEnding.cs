/*
 * Builds the end-of-session results screen and reports the session to the server. Start first
 * ranks the run's elements by score and realigns the per-element mode list. InitScore then creates
 * one result row per word, dialogue line or paragraph sentence, computes the headline score,
 * orders the speaking rows and queues uploads. The plan-time report later in Start reads the
 * timeScore total that InitScore leaves behind, so InitScore must run first. Uploads are WebTools
 * coroutines started here and not awaited. The static bsaicWord slot is shared with the result
 * rows to track the row whose audio last started.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using System;
using CP.ProChart;

public class BasicEnding : MonoBehaviour
{
	public SpeakingScore_StarsCtrl mainScore_StarsCtrl;
	public TextMeshProUGUI mainScoreText;

	/// <summary>
	/// Nine result panes, one per element type and mode; InitScore activates a pane only when it
	/// places a row in it.
	/// </summary>
	public GameObject speakWordPane;
	public GameObject listtenWordPane;
	public GameObject readWordPane;

	public GameObject speakDialoguePane;
	public GameObject listtenDialoguePane;
	public GameObject readDialoguePane;

	public GameObject speakParagraphPane;
	public GameObject listtenParagraphPane;
	public GameObject readParagraphPane;

	/// <summary>
	/// Row prefabs: wordObj for reading and listening words, speakWordObj for speaking words,
	/// sentenceObj for every dialogue line and paragraph sentence.
	/// </summary>
	public BsaicWordItem wordObj;
	public BsaicWordItem speakWordObj;
	public BsaicWordItem sentenceObj;

	public GameObject printObj;

	/// <summary>
	/// Row whose model or replay audio was last started; BsaicWordItem.SetButton reads it to
	/// restore that row's play buttons and then replaces it.
	/// </summary>
	public static BsaicWordItem bsaicWord;
	/// <summary>
	/// Course id, chosen version and chosen grade joined by underscores; set in Start and sent with
	/// the gold, plan-time and paragraph reports.
	/// </summary>
	private string bookName;

	void Start()
	{
		// Gold earned this session is the gap between the mastery total and Director.gold, e.g.
		// 130 - 100 uploads 30; a zero or negative gap uploads nothing.
		int gold = Data.mastery.gold - Director.gold;
		// The gold key is the element type name, plus an underscore and the game name when one is
		// set.
		string key = Director.element.type.ToString();
		if (Director.gameName != "") key += "_" + Director.gameName;
		bookName = Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade;
		GoldData goldStruct = new GoldData(key, bookName, Data.currentUnit.ToString(), Director.gameType.ToString());
		if (gold > 0)
		{
			StartCoroutine(WebTools.SetGold(gold, goldStruct));
		}
		// ToList snapshots the pre-ranking order, because the ranked list replaces elementList and
		// the realignment below needs each element's old position.
		var elementsBeforeRank = Data.runTaskData.elementList.ToList();
		Data.runTaskData.elementList = Data.RankElementListByScore(Data.runTaskData.elementList);
		if (Director.gameType == GameType.Total)
		{
			// Keep gameTypeList aligned with the ranked element order.
			GameType[] rankedTypes = new GameType[elementsBeforeRank.Count];
			for (int k = 0; k < rankedTypes.Length; k++)
			{
				// Looks up each ranked element's old position to fetch its mode: with old order
				// A,B,C and modes Reading,Listening,Speaking, the ranking C,A,B yields
				// Speaking,Reading,Listening. The temporary array keeps any source slot from being
				// overwritten before it is read.
				rankedTypes[k] = Director.gameTypeList[elementsBeforeRank.IndexOf(Data.runTaskData.elementList[k])];
			}
			for (int k = 0; k < rankedTypes.Length; k++)
			{
				Director.gameTypeList[k] = rankedTypes[k];
			}
		}
		// InitScore runs after ranking so rows appear in ranked order and gameTypeList[i] matches
		// element i; it also sets timeScore, which is used further down.
		InitScore();
		InitGameScore();
		// Game plans are removed for every element type except Word.
		if (Director.element.type != ElementType.Word)
		{
			StartCoroutine(WebTools.DelGamePlan(Director.element.index, Director.gameName));
		}
		// Cleared only after the plan deletion, which still needed the name.
		Director.gameName = "";
		// 保存错词
		if (Director.wordMistakeList != null && Director.wordMistakeList.Count > 0)
		{
			string word = "";
			// Mistake type code by mode: Reading 2, Listening 3, Speaking 1; Total keeps the
			// default 1.
			int type = 1;
			switch (Director.gameType)
			{
				case GameType.Reading:
					type = 2;
					break;
				case GameType.Listening:
					type = 3;
					break;
				case GameType.Speaking:
					type = 1;
					break;
				case GameType.Total:
					break;
			}
			// Joins the mistaken element indexes with underscores: indexes 7 and 12 give 7_12_,
			// which the trim turns into 7_12.
			foreach (var item in Director.wordMistakeList)
			{
				word = word + item.index + "_";
			}
			word = word.TrimEnd('_');
			// The list is emptied before the upload starts; the coroutine receives only the joined
			// string.
			Director.wordMistakeList.Clear();
			StartCoroutine(WebTools.SaveMistakesWord(word, type));
		}
		// 保存练习的详情信息
		if (Data.wordSpeakingList.Count > 0)
		{
			// Uploads this session's per-word speaking details; OnDisable clears the list
			// afterwards.
			WordBankData wordBank = new WordBankData();
			wordBank.wordbank = Data.wordSpeakingList;
			StartCoroutine(WebTools.SaveSpeakingWordScore(wordBank, null));
		}

		// Starts a layout refresh of the container holding the panes, after InitScore has filled
		// them.
		StartCoroutine(Tools.UpdateLayout(listtenWordPane.transform.parent.GetComponent<RectTransform>(), null));

		{
			// The plan-time report is sent only while the times manager flags a timed or
			// audio-timed session and the mode is Listening or Speaking.
			if (Singleton<SpeakListenTimesManager>.Instance.isTime || Singleton<SpeakListenTimesManager>.Instance.isAudioTime)
			{
				if (Director.gameType == GameType.Listening || Director.gameType == GameType.Speaking)
				{
					int score = 0;
					string rate = "";
					if (Data.runTaskData.elementList[0].type == ElementType.Word)
					{
						// Averages over practised words only. timeScore sums scores of elements
						// found in wordNumDic, so a positive sum implies a nonzero count; e.g. 255
						// over 3 words rounds to 85.
						if (timeScore > 0)
						{
							score = (int)Math.Round(timeScore / Director.wordNumDic.Count);
						}
						// The rate is practised words over all words in the run, e.g. 3/10.
						rate = Director.wordNumDic.Count + "/" + Data.runTaskData.elementList.Count;
					}
					else
					{
						// Start index 0 takes the element's stored score for the mode; any other
						// start passes paragraphStartIdx and paragraphIdx to
						// Tools.GetElementIdxScore.
						if (Director.paragraphStartIdx == 0)
						{
							if (Director.gameType == GameType.Listening)
							{
								score = (int)Data.runTaskData.elementList[0].listeningScore;
							}
							else if (Director.gameType == GameType.Speaking)
							{
								score = (int)Data.runTaskData.elementList[0].speakingScore;
							}
						}
						else
						{
							score = Tools.GetElementIdxScore(Data.runTaskData.elementList[0], Director.gameType, Director.paragraphStartIdx, Director.paragraphIdx);
						}
						rate = Data.runTaskData.elementList[0].listReadingScore.Count + "/" + Data.runTaskData.elementList[0].listReadingScore.Count;
					}
					// Elapsed time is rounded to whole seconds; the module id is built from the
					// mode, the first element's type and bookName.
					StartCoroutine(WebTools.SaveSpeakListenTimes(Tools.GetBookModuleId(Director.gameType, Data.runTaskData.elementList[0].type, bookName), bookName, Data.currentUnit.ToString(), score, rate, Singleton<SpeakListenTimesManager>.Instance.idx, (int)Math.Round(Singleton<SpeakListenTimesManager>.Instance.time), null));
				}
			}
		}
		// The print control is shown only for version MD3.
		printObj.SetActive(Data.courseObj.chosenversion == "MD3");

	}

	/// <summary>
	/// Sum of listening or speaking scores of the words held in wordNumDic; written by InitScore
	/// and read by the plan-time report in Start.
	/// </summary>
	float timeScore;

	/// <summary>
	/// Lays out one row per scored unit and derives two figures. The first is the average element
	/// score, used for stars and uploads. The second is the share of units at or above
	/// Constants.AllScoreHigh, which replaces the headline text when any unit exists. It then
	/// orders speaking rows, records elements in the book plan, uploads each element and sends the
	/// task and paragraph reports.
	/// </summary>
	private void InitScore()
	{
		float totalScore = 0;
		int i = 0;
		GameType gameType;
		// Units counted for the percentage are one per word and one per dialogue line or paragraph
		// sentence; AllScoreHighNum counts those at or above AllScoreHigh.
		int AllScoreHighNum = 0;
		int AllScoreNum = 0;
		foreach (ElementData element in Data.runTaskData.elementList)
		{
			BsaicWordItem item = null;
			// In Total mode each element carries its own mode from gameTypeList, with index i
			// matching the element's position.
			if (Director.gameType == GameType.Total)
			{
				gameType = Director.gameTypeList[i];
			}
			else
			{
				gameType = Director.gameType;
			}
			switch (element.type)
			{
				case ElementType.Word:
					{
						AllScoreNum++;
						switch (gameType)
						{
							case GameType.Reading:
								item = Instantiate(wordObj, readWordPane.transform);
								readWordPane.SetActive(true);
								totalScore = totalScore + element.readingScore;
								if (element.readingScore >= Constants.AllScoreHigh)
								{
									AllScoreHighNum++;
								}
								item.Init("", element.index, gameType, element.readingScore, element);
								break;
							case GameType.Listening:
								item = Instantiate(wordObj, listtenWordPane.transform);
								listtenWordPane.SetActive(true);
								totalScore = totalScore + element.listeningScore;
								if (element.listeningScore >= Constants.AllScoreHigh)
								{
									AllScoreHighNum++;
								}
								item.Init("", element.index, gameType, element.listeningScore, element);
								break;
							case GameType.Speaking:
								item = Instantiate(speakWordObj, speakWordPane.transform);
								speakWordPane.SetActive(true);
								totalScore = totalScore + element.speakingScore;
								if (element.speakingScore >= Constants.AllScoreHigh)
								{
									AllScoreHighNum++;
								}
								item.Init("", element.index, gameType, element.speakingScore, element);
								break;
						}
						item.gameObject.SetActive(true);
						break;
					}
				case ElementType.Dialogue:
					{
						// A dialogue element needs an entry in dialogueDict and score lists at
						// least as long as its lines.
						DialogueObj dialogueObj = Data.runData.dialogueDict[element.index];
						AllScoreNum += dialogueObj.lines.Count;
						switch (gameType)
						{
							case GameType.Reading:
								for (int j = 0; j < dialogueObj.lines.Count; j++)
								{
									item = Instantiate(sentenceObj, readDialoguePane.transform);
									// The label is the speaker looked up by the line's s index,
									// followed by a colon; line breaks are stripped from the text.
									item.Init(dialogueObj.speakers[dialogueObj.lines[j].s] + " : ", dialogueObj.lines[j].line.Replace("\n", ""), gameType, element.listReadingScore[j], element, j);
									if (element.listReadingScore[j] >= Constants.AllScoreHigh)
									{
										AllScoreHighNum++;
									}
									readDialoguePane.SetActive(true);
									item.gameObject.SetActive(true);
								}
								totalScore = totalScore + element.readingScore;
								break;
							case GameType.Listening:
								for (int j = 0; j < dialogueObj.lines.Count; j++)
								{
									item = Instantiate(sentenceObj, listtenDialoguePane.transform);
									item.Init(dialogueObj.speakers[dialogueObj.lines[j].s] + " : ", dialogueObj.lines[j].line.Replace("\n", ""), gameType, element.listListeningScore[j], element, j);
									if (element.listListeningScore[j] >= Constants.AllScoreHigh)
									{
										AllScoreHighNum++;
									}
									listtenDialoguePane.SetActive(true);
									item.gameObject.SetActive(true);
								}
								totalScore = totalScore + element.listeningScore;
								break;
							case GameType.Speaking:
								float ttNum = 0.0f;
								for (int j = 0; j < dialogueObj.lines.Count; j++)
								{
									ttNum += element.listSpeakingScore[j];
									item = Instantiate(sentenceObj, speakDialoguePane.transform);
									item.Init(dialogueObj.speakers[dialogueObj.lines[j].s] + " : ", dialogueObj.lines[j].line.Replace("\n", ""), gameType, element.listSpeakingScore[j], element, j);
									if (element.listSpeakingScore[j] >= Constants.AllScoreHigh)
									{
										AllScoreHighNum++;
									}
									speakDialoguePane.SetActive(true);
									item.gameObject.SetActive(true);
								}
								// Speaking dialogues add the mean of their line scores truncated
								// to an int, e.g. lines scoring 80 and 91 add 85, instead of the
								// element's stored score.
								totalScore = totalScore + (int)(ttNum / dialogueObj.lines.Count);
								break;
						}
						break;
					}
				case ElementType.Paragraph:
					{
						ParagraphData.ParagraphObj paragraphObj = Data.runData.paragraphDict[element.index];
						AllScoreNum += paragraphObj.sentences.Count;
						switch (gameType)
						{
							case GameType.Reading:
								for (int j = 0; j < paragraphObj.sentences.Count; j++)
								{
									item = Instantiate(sentenceObj, readParagraphPane.transform);
									// Tabs, line breaks and the literal backslash-p marker are
									// stripped before display.
									item.Init("", paragraphObj.sentences[j].Replace("\t", "").Replace("\n", "").Replace("\\p", ""), gameType, element.listReadingScore[j], element, j);
									if (element.listReadingScore[j] >= Constants.AllScoreHigh)
									{
										AllScoreHighNum++;
									}
									readParagraphPane.SetActive(true);
									item.gameObject.SetActive(true);
								}
								totalScore = totalScore + element.readingScore;
								break;
							case GameType.Listening:
								for (int j = 0; j < paragraphObj.sentences.Count; j++)
								{
									item = Instantiate(sentenceObj, listtenParagraphPane.transform);
									item.Init("", paragraphObj.sentences[j].Replace("\t", "").Replace("\n", "").Replace("\\p", ""), gameType, element.listListeningScore[j], element, j);
									if (element.listListeningScore[j] >= Constants.AllScoreHigh)
									{
										AllScoreHighNum++;
									}
									listtenParagraphPane.SetActive(true);
									item.gameObject.SetActive(true);
								}
								totalScore = totalScore + element.listeningScore;
								break;
							case GameType.Speaking:
								for (int j = 0; j < paragraphObj.sentences.Count; j++)
								{
									item = Instantiate(sentenceObj, speakParagraphPane.transform);
									item.Init("", paragraphObj.sentences[j].Replace("\t", "").Replace("\n", "").Replace("\\p", ""), gameType, element.listSpeakingScore[j], element, j);
									if (element.listSpeakingScore[j] >= Constants.AllScoreHigh)
									{
										AllScoreHighNum++;
									}
									speakParagraphPane.SetActive(true);
									item.gameObject.SetActive(true);
								}
								totalScore = totalScore + element.speakingScore;
								break;
						}
						break;
					}
			}
			i++;
		}
		float avarageScore = 0;
		if (totalScore > 0)
		{
			// Average over all elements, e.g. 90, 70 and 80 give 80; the totalScore guard also
			// skips the division for an empty list.
			avarageScore = totalScore / Data.runTaskData.elementList.Count;
		}
		// Provisional headline from the average; it is overwritten with a percentage below when
		// AllScoreNum is nonzero.
		mainScoreText.text = Tools.GetScoreLevel(avarageScore, Director.gameType == GameType.Speaking);
		mainScore_StarsCtrl.SetStar(avarageScore);

		// Speaking word rows are reordered lowest score first, placed from sibling slot 1 onward.
		if (speakWordPane.activeSelf)
		{
			BsaicWordItem[] children = speakWordPane.GetComponentsInChildren<BsaicWordItem>();
			List<BsaicWordItem> items = new List<BsaicWordItem>();
			foreach (BsaicWordItem item in children)
			{
				items.Add(item);
			}
			items = items.OrderBy(mo => mo.score).ToList();

			for (int j = 0; j < items.Count; j++)
			{
				items[j].transform.SetSiblingIndex(j + 1);
			}
		}

		// Same lowest-first ordering for speaking dialogue lines.
		if (speakDialoguePane.activeSelf)
		{
			BsaicWordItem[] children = speakDialoguePane.GetComponentsInChildren<BsaicWordItem>();
			List<BsaicWordItem> items = new List<BsaicWordItem>();
			foreach (BsaicWordItem item in children)
			{
				items.Add(item);
			}
			items = items.OrderBy(mo => mo.score).ToList();

			for (int j = 0; j < items.Count; j++)
			{
				items[j].transform.SetSiblingIndex(j + 1);
			}
		}

		// Same lowest-first ordering for speaking paragraph sentences.
		if (speakParagraphPane.activeSelf)
		{
			BsaicWordItem[] children = speakParagraphPane.GetComponentsInChildren<BsaicWordItem>();
			List<BsaicWordItem> items = new List<BsaicWordItem>();
			foreach (BsaicWordItem item in children)
			{
				items.Add(item);
			}
			items = items.OrderBy(mo => mo.score).ToList();

			for (int j = 0; j < items.Count; j++)
			{
				items[j].transform.SetSiblingIndex(j + 1);
			}
		}
		// num staggers uploads: the nth upload, counted from 0, is delayed n * 0.1 s, so the third
		// waits 0.2 s.
		int num = 0;
		timeScore = 0;
		foreach (var item in Data.runTaskData.elementList)
		{
			// Outside Total mode, each element index is added once to the unit's plan group for
			// its type and the current mode.
			if (Director.gameType != GameType.Total && !Data.bookPlanObj.units[Data.currentUnit].GroupList(item.type, Director.gameType).elementList.Contains(item.index))
			{
				Data.bookPlanObj.units[Data.currentUnit].GroupList(item.type, Director.gameType).elementList.Add(item.index);
			}
			if (item.type != ElementType.Word)
			{
				float time = num * 0.1f;
				StartCoroutine(WebTools.UpdataElement(item, time));
				num++;
			}
			else
			{
				// Words are uploaded and counted in timeScore only when wordNumDic holds them;
				// other types are uploaded unconditionally.
				if (Director.wordNumDic.ContainsKey(item.index))
				{
					float time = num * 0.1f;
					StartCoroutine(WebTools.UpdataElement(item, time));
					num++;
					if (Director.gameType == GameType.Listening)
					{
						timeScore = timeScore + item.listeningScore;
					}
					else if (Director.gameType == GameType.Speaking)
					{
						timeScore = timeScore + item.speakingScore;
					}
				}
			}
		}

		// Removes duplicates from the plan group of the first element's type and the current mode;
		// this needs a non-empty element list.
		Data.bookPlanObj.units[Data.currentUnit].GroupList(Data.runTaskData.elementList[0].type, Director.gameType).elementList = Data.bookPlanObj.units[Data.currentUnit].GroupList(Data.runTaskData.elementList[0].type, Director.gameType).elementList.Distinct().ToList();

		// The book plan is refreshed and uploaded only outside Total mode.
		if (Director.gameType != GameType.Total)
		{
			Data.RefreshBookPlan();
			StartCoroutine(WebTools.UpdataGetBookPlan(Data.bookPlanData, 0.5f));
		}

		if (AllScoreNum != 0)
		{
			// Percentage of high-scoring units, e.g. 7 of 10 gives 70%.
			int avatarScoreInt = (int)System.Math.Round(((float)AllScoreHighNum / (float)AllScoreNum) * 100f);
			if (avatarScoreInt > 100)
			{
				avarageScore = 100;
			}
			mainScoreText.text = avatarScoreInt + "%";
		}

		Debug.Log(avarageScore);
		{
			// MD3 and TKP send a paragraph report with the seconds since Director.startTime and
			// the per-sentence JSON from GetSetCourseParagraphData.
			if (Data.courseObj.chosenversion == "MD3" || Data.courseObj.chosenversion == "TKP")
			{
				TimeSpan ts = DateTime.Now - Director.startTime;
				string url = Constants.SetCourseParagraph;
				Dictionary<string, string> dictionary = new Dictionary<string, string>()
				{
					{ "account", Data.loginData.data.account },
					{ "bookId", bookName },
					{ "unitId", Data.bookWordData.units[Data.currentUnit].unitname },
					{ "pid", Data.runTaskData.elementList[0].index },
					{ "score", avarageScore.ToString() },
					{ "spendTime", ((int)ts.TotalSeconds).ToString() },
					{ "data", GetSetCourseParagraphData() },
				};
				StartCoroutine(WebTools.SendData(url, dictionary, (string str) => { Debug.Log(str); }));
			}

			// The task report stores the average, the seconds since prc_date, the high/all rate
			// and, for word runs, the practised word count. When taskScoreObj exists under MD3,
			// the method returns here and the newTaskScoreObj report below is not sent.
			if (Data.taskScoreObj != null)
			{
				if (Data.courseObj.chosenversion == "MD3")
				{
					return;
				}
				Data.taskScoreObj.score = avarageScore;
				TimeSpan ts = System.DateTime.Now - Tools.GetDateTime(Data.taskScoreObj.prc_date.ToString());
				Data.taskScoreObj.spend_time = (int)ts.TotalSeconds;
				Data.taskScoreObj.rate = AllScoreHighNum + "/" + AllScoreNum;
				if (Data.runTaskData.elementList[0].type == ElementType.Word)
				{
					Data.taskScoreObj.count = Director.wordNumDic.Count;
				}
				StartCoroutine(WebTools.SaveTaskData(null));
			}

			if (Data.newTaskScoreObj != null)
			{
				// The new-task score is the average truncated to an int, sent with the seconds
				// since its own prc_date.
				TimeSpan ts = System.DateTime.Now - Tools.GetDateTime(Data.newTaskScoreObj.prc_date.ToString());
				string url = Constants.SetNewTaskScore;
				Dictionary<string, string> dictionary = new Dictionary<string, string>()
				{
					{ "account", Data.loginData.data.account },
					{ "score", ((int)avarageScore).ToString() },
					{ "duration", ((int)ts.TotalSeconds).ToString() },
					{ "taskId", Data.newTaskScoreObj.taskId },
				};
				StartCoroutine(WebTools.SendData(url, dictionary, (string str) => { Debug.Log(str); }));
			}
		}
	}

	/// <summary>
	/// Uploads each stored game score whose name appears in this session's gameNameList.
	/// </summary>
	void InitGameScore()
	{
		foreach (GameScoreDataStruct data in Data.gameScoreDataList)
		{
			if (Director.gameNameList.Contains(data.gameName))
			{
				StartCoroutine(WebTools.SaveGameScoreTime(data, null));
			}
		}
	}
	public void onNextButtonClicked()
	{
		SceneManager.LoadScene("AppMain");
	}

	public void onNevigateButtonClicked()
	{
		// Scrolls the navigator to the first child of its content.
		ScrollViewNevigation.Get.Nevigate(ScrollViewNevigation.Get.content.GetChild(0).GetComponent<RectTransform>());
	}

	/// <summary>
	/// Clears the speaking word list so the next session starts from an empty list.
	/// </summary>
	void OnDisable()
	{
		Data.wordSpeakingList.Clear();
	}

	/// <summary>
	/// Serializes one entry per sentence index in parAndDiaScoreDic: the index, the speaking score
	/// at that index in Director.element, fluency, accuracy, integrity and per-character scores.
	/// Director.element's score list must be longer than the largest key. Returns indented JSON.
	/// </summary>
	public string GetSetCourseParagraphData()
	{
		ListData<CourseParagraphData> resultObj = new ListData<CourseParagraphData>();
		resultObj.data = new List<CourseParagraphData>();
		foreach (KeyValuePair<int, ParAndDiaScoreData> item in Director.parAndDiaScoreDic)
		{
			CourseParagraphData data = new CourseParagraphData();
			data.index = item.Key;
			data.score = (int)Director.element.listSpeakingScore[item.Key];
			data.fluency = item.Value.FluencyOverall;
			data.accuracy = item.Value.Accuracy;
			data.integrity = item.Value.Integrity;
			data.words = new List<CourseParagraphData.CourseWordData>();
			foreach (var c in item.Value.wordList)
			{
				data.words.Add(new CourseParagraphData.CourseWordData(c.chara, c.score));
			}
			resultObj.data.Add(data);
		}
		string str = JsonUtility.ToJson(resultObj, true);
		Debug.Log(str);
		return str;
	}
}
