/*
 * Drives one row of the results screen. Init stores the text, score and element. For Speaking it
 * fills a score badge, optional fluency, accuracy and integrity stars and, for words with phoneme
 * data, one bar per phoneme; other modes colour the text by score band. The play buttons start
 * model audio or the recorded replay. Each click first calls SetButton, which restores the
 * previously playing row's buttons and records this row in BasicEnding.bsaicWord; a delayed
 * SetButton resets them after the clip length.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CP.ProChart;
using TMPro;

public class BsaicWordItem : MonoBehaviour
{
	public TextMeshProUGUI wordText;
	public GameObject modelPlayButtonObj;
	public GameObject modelStopButtonObj;
	public GameObject replayPlayButtonObj;
	public GameObject replayStopButtonObj;
	public GameObject scoreImage;
	public SpeakingScore_StarsCtrl fluency;
	public SpeakingScore_StarsCtrl accuracy;
	public SpeakingScore_StarsCtrl integrity;
	public GameObject scorePanel;
	public GameObject content;
	public GameObject iPAPanel;

	/// <summary>
	/// Labels and raw charas of the last SetIpaBar call, cleared at its start.
	/// </summary>
	private List<Text> barXLabels = new List<Text>();
	private List<string> barXipas = new List<string>();
	private string word;
	/// <summary>
	/// 对话，段落 的索引
	/// </summary>
	private int Idx;
	private ElementData elementData;

	/// <summary>
	/// Row score, read by BasicEnding to order the speaking rows.
	/// </summary>
	public float score;

	/// <summary>
	/// tIdx is the line or sentence index for dialogues and paragraphs; word rows pass nothing and
	/// use 0, which is also the key they look up in parAndDiaScoreDic.
	/// </summary>
	public void Init(string pSpeake, string tWord, GameType gameType, float pScore, ElementData tElementData, int tIdx = 0)
	{
		word = tWord;
		score = pScore;
		elementData = tElementData;
		Idx = tIdx;
		if (gameType == GameType.Speaking)
		{
			wordText.text = pSpeake + word;
			Text tScoreText = scoreImage.GetComponentInChildren<Text>();
			tScoreText.resizeTextForBestFit = true;
			tScoreText.resizeTextMaxSize = 30;
			tScoreText.text = Tools.GetScoreLevel(pScore, true); ;
			replayPlayButtonObj.transform.parent.gameObject.SetActive(false);
			// The badge colour uses the same bands as the text colour, with the score truncated to
			// int first.
			SetTextClor(scoreImage.GetComponent<Image>(), (int)pScore);

			if (Director.parAndDiaScoreDic.ContainsKey(Idx))
			{
				if (Director.parAndDiaScoreDic[Idx] != null)
				{
					// A stored result replaces the text with its content. Stars are set only when
					// the prefab has a fluency control; accuracy and integrity are then used
					// alongside it.
					wordText.text = pSpeake + Director.parAndDiaScoreDic[Idx].content;
					if (fluency != null)
					{
						fluency.SetStar(Director.parAndDiaScoreDic[Idx].FluencyOverall);
						accuracy.SetStar(Director.parAndDiaScoreDic[Idx].Accuracy);
						integrity.SetStar(Director.parAndDiaScoreDic[Idx].Integrity);
					}
				}
			}
			else
			{
				Debug.Log("[no]" + Idx);
			}
			{
				if (elementData.type == ElementType.Word)
				{
					// Word rows show the phoneme panel only when the student's word record has a
					// non-empty ipaList.
					var datas = Data.FindStudentWord(elementData.index);
					if (datas.ipaList != null && datas.ipaList.Count > 0)
					{
						scorePanel.SetActive(true);
						{
							SetIpaBar(datas.ipaList, content, barXLabels, barXipas, iPAPanel);
						}

					}
				}
			}
		}
		else
		{
			wordText.text = SetTextClor(pSpeake + word, (int)pScore);
			replayPlayButtonObj.transform.parent.gameObject.SetActive(false);
			scoreImage.SetActive(false);
			fluency?.transform.parent.gameObject.SetActive(false);
		}
	}
	void Start()
	{
		// Version MD3 hides the model-audio buttons.
		if (Data.courseObj.chosenversion == "MD3")
		{
			modelPlayButtonObj.transform.parent.gameObject.SetActive(false);
		}
	}

	void Update()
	{
	}

	/// <summary>
	/// Wraps the text in a rich-text colour tag by band: at or above wordScoreHigh, below
	/// wordScoreLow, or in between. A score of -1 returns the text unchanged.
	/// </summary>
	public string SetTextClor(string str, int score)
	{
		if (score == -1)
		{
			return str;
		}
		else if (score >= Constants.wordScoreHigh)
		{
			return "<color=#33ff33>" + str + "</color>";
		}
		else if (score < Constants.wordScoreLow)
		{
			return "<color=#ff0033>" + str + "</color>";
		}
		else
		{
			return "<color=#ff6600>" + str + "</color>";
		}
	}

	/// <summary>
	/// Image overload with the same bands but without the -1 case.
	/// </summary>
	public void SetTextClor(Image tImage, int score)
	{
		if (score >= Constants.wordScoreHigh)
		{
			tImage.color = new Color(0.2f, 1f, 0.2f);
		}
		else if (score < Constants.wordScoreLow)
		{
			tImage.color = new Color(1f, 0f, 0.2f);
		}
		else
		{
			tImage.color = new Color(1f, 0.4f, 0f);
		}
	}

	public void onModelPlayButtonClicked()
	{
		SetButton();
		modelPlayButtonObj.SetActive(false);
		switch (elementData.type)
		{
			case ElementType.Word:
				AudioController.Instance.PlayWordSound(word);
				break;
			case ElementType.Dialogue:
				// Versions outside oldCouresrList load audio through loadBBCEssayAudio and listed
				// ones through loadEssayAudio, both keyed by element index and line.
				if (!Constants.oldCouresrList.Contains(Data.courseObj.chosenversion))
				{
					AudioController.Instance.loadBBCEssayAudio(elementData.index, Idx);
				}
				else
				{
					AudioController.Instance.loadEssayAudio(elementData.index, Idx);
				}
				break;
			case ElementType.Paragraph:
				if (!Constants.oldCouresrList.Contains(Data.courseObj.chosenversion))
				{
					AudioController.Instance.loadBBCEssayAudio(elementData.index, Idx);
				}
				else
				{
					AudioController.Instance.loadEssayAudio(elementData.index, Idx);
				}
				break;
		}
		// Schedules SetButton after the current clip's length so the buttons reset when playback
		// ends.
		Invoke("SetButton", AudioController.Instance.GetClip().length);
	}

	public void onModelStopButtonClicked()
	{
		modelPlayButtonObj.SetActive(true);
		AudioController.Instance.Stop();
	}

	public void onReplayPlayButtonClicked()
	{
		SetButton();
		replayPlayButtonObj.SetActive(false);
		Debug.Log(elementData.type);
		switch (elementData.type)
		{
			case ElementType.Word:
				AudioController.Instance.PlaySound(Director.wordAudioDic[elementData.index]);
				break;
			case ElementType.Dialogue:
				Debug.Log("对话：" + Idx);
				// A missing recording returns before SetButton is scheduled.
				if (Director.parAndDiaAudioDic[elementData.index][Idx] == null)
				{
					Debug.Log("录音为null");
					return;
				}
				AudioController.Instance.PlaySound(Director.parAndDiaAudioDic[elementData.index][Idx]);
				break;
			case ElementType.Paragraph:
				if (Director.parAndDiaAudioDic[elementData.index][Idx] == null)
				{
					Debug.Log("录音为null");
					return;
				}
				AudioController.Instance.PlaySound(Director.parAndDiaAudioDic[elementData.index][Idx]);
				break;
		}

		Invoke("SetButton", AudioController.Instance.GetClip().length);
	}

	/// <summary>
	/// Restores the previous row's play buttons when its stop button is showing and play is hidden,
	/// then makes this row the current one. When called again after a clip, it resets this row the
	/// same way.
	/// </summary>
	void SetButton()
	{
		if (BasicEnding.bsaicWord != null)
		{
			if (BasicEnding.bsaicWord.modelStopButtonObj.active && !BasicEnding.bsaicWord.modelPlayButtonObj.active)
			{
				BasicEnding.bsaicWord.modelPlayButtonObj.SetActive(true);
			}
			if (BasicEnding.bsaicWord.replayStopButtonObj.active && !BasicEnding.bsaicWord.replayPlayButtonObj.active)
			{
				BasicEnding.bsaicWord.replayPlayButtonObj.SetActive(true);
			}
		}
		BasicEnding.bsaicWord = this;
	}

	public void onRePlayStopButtonClicked()
	{
		replayPlayButtonObj.SetActive(true);
		AudioController.Instance.Stop();
	}

	/// <summary>
	/// Rebuilds the phoneme bars in pContent. With fewer than 6 entries the content is fixed width
	/// without horizontal scrolling; 6 or more turn on the size fitter and scrolling.
	/// </summary>
	public void SetIpaBar(List<WordBankData.WordBankObj.CharaObj> ipaList, GameObject pContent, List<Text> barXLabels, List<string> barXipas, GameObject iPAPanel)
	{
		if (!pContent)
		{
			return;
		}
		ScrollRect scrollRect = pContent.transform.parent.parent.GetComponent<ScrollRect>();
		scrollRect.horizontal = false;
		pContent.GetComponent<ContentSizeFitter>().enabled = false;
		RectTransform rectTransform = pContent.GetComponent<RectTransform>();
		CoreEngine.Get.SetRectTransformDeltaSize(rectTransform, new Vector2(557.39f, 0));
		barXLabels.Clear();
		barXipas.Clear();
		if (ipaList.Count >= 6)
		{
			scrollRect.horizontal = true;
			pContent.GetComponent<ContentSizeFitter>().enabled = true;
		}
		foreach (var item in ipaList)
		{
			var graphValue = new ChartData2D();
			// Each bar holds the score and the remainder up to wordScoreMax, e.g. 70 and 30 when
			// the maximum is 100.
			graphValue[0, 1] = item.score;
			graphValue[6, 1] = Constants.wordScoreMax - item.score;
			var iPAPanelItem = Instantiate(iPAPanel);
			iPAPanelItem.gameObject.SetActive(true);
			iPAPanelItem.transform.SetParent(pContent.transform);
			iPAPanelItem.transform.localScale = Vector3.one;
			RectTransform iPAPanelRect = iPAPanelItem.GetComponent<RectTransform>();
			// Resets position and z after parenting so the panel sits flat in the layout.
			iPAPanelRect.position = new Vector3(0, 0, iPAPanelRect.position.z);
			iPAPanelRect.anchoredPosition3D
			= new Vector3(iPAPanelRect.anchoredPosition3D.x, iPAPanelRect.anchoredPosition3D.y, 0);
			Text barXLabel = iPAPanelItem.GetComponentInChildren<Text>();
			// A chara missing from ipaChart shows as itself.
			string tChara = Constants.ipaChart.ContainsKey(item.chara) ? Constants.ipaChart[item.chara] : item.chara;
			barXLabel.text = tChara;
			barXipas.Add(item.chara);
			barXLabels.Add(barXLabel);

			var bar = iPAPanelItem.GetComponentInChildren<BarChart>();
			bar.Spacing = 0.1f;
			bar.Thickness = 1;
			bar.SetValues(ref graphValue);
		}
	}
}
