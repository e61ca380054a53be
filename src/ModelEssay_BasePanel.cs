/*
 * Drives the reading stage, one sentence of the paragraph at a time, with Director.paragraphIdx as
 * the cursor. LoadQuestion highlights the current sentence and works out a recording length from
 * its text. The record button starts Chivox recording, and a timed pie calls onStopButtonClicked
 * when time runs out. Once scoring is done, Callback shows the scores, stores them per sentence in
 * the Director and recolours the sentence word by word. isClick locks the buttons while recording
 * or playback runs, and onNextButtonClicked moves on or ends the element.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using CP.ProChart;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ModelEssay_BasePanel : MonoBehaviour
{
    public Transform sentText;

    public GameObject wordBars;

    public Image scorePie;

    public GameObject recordButton;
    public GameObject stopButton;
    public GameObject modelButton;
    public GameObject replayButton;

    public GameObject scoreImage;
    public SkimTraninerEngCtrl skimTraniner;
    public GameObject nextButton;
    private TextMeshProUGUI scoreText;
    /// <summary>
    /// Current sentence with the \p and tab markers removed and line breaks turned into &amp;, so
    /// the text stays on one line for recording and word matching.
    /// </summary>
    string sentTextNow;

    private SpeakingScore_StarsCtrl[] barCharts;

    private AudioController audioController;

    private float recordTime;
    private bool isRcord;
    /// <summary>
    /// Set while recording, model audio or replay is running; it blocks other buttons and the next
    /// step.
    /// </summary>
    private bool isClick;
    private float recordSentTime;
    private List<string> sentences;

    public Scrollbar scrollbar;

    ParagraphData.ParagraphObj paragraph;

    string element;

    public void Init(ParagraphData.ParagraphObj pParagraph, string pElement)
    {
        paragraph = pParagraph;
        element = pElement;

        // Each time the panel opens, reading starts from the first sentence, including a title
        // sentence if the paragraph has one.
        Director.paragraphIdx = 0;
        scoreText = scorePie.GetComponentInChildren<TextMeshProUGUI>();

        barCharts = wordBars.GetComponentsInChildren<SpeakingScore_StarsCtrl>();
        audioController = CoreEngine.Get.gameObject.GetComponent<AudioController>();
        LoadQuestion();
    }

    /// <summary>
    /// recordTime counts only while recording, and replay later plays back for that long.
    /// </summary>
    public void Update()
    {
        if (isRcord)
        {
            recordTime += Time.deltaTime;
        }
    }

    private string[] vs;

    private void LoadQuestion()
    {

        nextButton.SetActive(false);
        recordTime = 0f;
        scoreImage.SetActive(false);
        sentTextNow = paragraph.sentences[Director.paragraphIdx].Replace(@"\p", "").Replace("\t", "").Replace("\n", "&");
        vs = sentTextNow.Split(' ');
        // The length is based on sentTextNow. onRecordButtonClicked later raises it to at least 10
        // seconds and passes it through the engine's limit.
        recordSentTime = Tools.GetLongRecordTime(sentTextNow, false);
        Debug.Log("[录音时间]"+ recordSentTime + " "  + vs.Length);
        sentences = new List<string>();
        foreach (string str in paragraph.sentences)
        {
            sentences.Add(str);
        }
        // The list is a fresh copy, so only the shown text gets the green tag. The original
        // sentence text stays inside the tag, so Callback's \t and \p checks still find the
        // markers.
        sentences[Director.paragraphIdx] = "<color=#22FF78>" + paragraph.sentences[Director.paragraphIdx] + "</color>";
        skimTraniner.InitTMP(sentences);



        LayoutRebuilder.ForceRebuildLayoutImmediate(sentText.transform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(sentText.transform.parent.GetComponent<RectTransform>());
        // The scrollbar follows progress, from 1 at the top downward; for example, sentence 2 of 8
        // gives 1 - 2/8 = 0.75.
        scrollbar.value = (1- (float)Director.paragraphIdx / paragraph.sentences.Count);
    }

    public void Callback()
    {
        barCharts[0].SetStar(Chivox.Accuracy);
        barCharts[1].SetStar(Chivox.Integrity);
        barCharts[2].SetStar(Chivox.FluencyOverall);
        scorePie.color = Tools.GetScoreColor(Chivox.WordGrade);
        scoreText.text = Tools.GetScoreLevel(Chivox.WordGrade, false);

        // detailKey is the current sentence with each scored word coloured by its score.
        string detailKey = PaEssayChange();

        // One entry per sentence index is created once and then overwritten, so re-recording a
        // sentence keeps only the latest scores.
        if (!Director.parAndDiaScoreDic.ContainsKey(Director.paragraphIdx))
        {
            Director.parAndDiaScoreDic.Add(Director.paragraphIdx, new ParAndDiaScoreData());
        }
        Director.parAndDiaScoreDic[Director.paragraphIdx].content = detailKey;
        Director.parAndDiaScoreDic[Director.paragraphIdx].FluencyOverall = Chivox.FluencyOverall;
        Director.parAndDiaScoreDic[Director.paragraphIdx].Integrity = Chivox.Integrity;
        Director.parAndDiaScoreDic[Director.paragraphIdx].Accuracy = Chivox.Accuracy;
        Director.parAndDiaScoreDic[Director.paragraphIdx].wordList = new List<WordBankData.WordBankObj.CharaObj>();
        Director.parAndDiaScoreDic[Director.paragraphIdx].wordList.AddRange(Chivox.Charalist);

        // The grade is stored under the sentence's index.
        Director.element.listSpeakingScore[(int)Director.paragraphIdx] = Chivox.WordGrade;

        scoreImage.SetActive(true);
        // The tab is added back after the coloured text and the \p before it, so the title and
        // paragraph layout keep their markers.
        if (sentences[Director.paragraphIdx].Contains("\t"))
        {
            detailKey += "\t";
        }
        if (sentences[Director.paragraphIdx].Contains(@"\p"))
        {
            detailKey = @"\p" + detailKey;
        }
        sentences[Director.paragraphIdx] = detailKey;
        skimTraniner.InitTMP(sentences);

        nextButton.gameObject.SetActive(true);
    }
    private string PaEssayChange()
    {
        StringBuilder stringBuilder = new StringBuilder();
        List<WordBankData.WordBankObj.CharaObj> charalist = new List<WordBankData.WordBankObj.CharaObj>();
        charalist.AddRange(Chivox.Charalist);
        for (int i = 0; i < sentTextNow.Length; i++)
        {
            if (charalist.Count != 0 && i + charalist[0].chara.Length <= sentTextNow.Length)
            {
                // The length check above keeps ToCharArray within the text.
                char[] chs = sentTextNow.ToCharArray(i, charalist[0].chara.Length);
                string sss = string.Join("", chs);
                if (sss.ToLower().Equals(charalist[0].chara.ToLower()))
                {
                    stringBuilder.Append(Tools.SetTextClor(sss, charalist[0].score));

                    // The loop's own i++ adds the last step, so the index lands just after the
                    // word.
                    i += charalist[0].chara.Length - 1;
                    charalist.RemoveAt(0);
                    continue;
                }
            }
            stringBuilder.Append(sentTextNow[i]);
        }
        // The & placeholders from LoadQuestion become line breaks again.
        return stringBuilder.ToString().Replace("&", "\n");
    }

    public void onRecordButtonClicked()
    {
        if (!isClick)
        {
            // With no microphone, a dialog whose confirm button only closes itself is shown, and
            // recording does not start.
            if (Microphone.devices.Length == 0)
            {
                CoreEngine.Get.ConfirmDialog("未检测到麦克风，请连接麦克风", () =>
                {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, () =>
                {

                }, false);
                return;
            }
            CoreEngine.Get.voiceModule.IsCalculating = true;
            recordButton.SetActive(false);
            stopButton.SetActive(true);
            recordTime = 0f;
            isRcord = true;
            isClick = true;
            // Estimates under 2 seconds are raised to 10. This stored value is reused on later
            // taps until LoadQuestion recomputes it.
            if (recordSentTime < 2)
            {
                recordSentTime = 10;
            }
            recordSentTime = Chivox.GetRecordTypeMaxTime(recordSentTime, AILayer.AiEngine.RecordType.PARAGRAPH);
            if (nextButton)
            {
                // The next button's mask graphic is shown during recording and hidden again in
                // onStopButtonClicked.
                nextButton.GetComponentInChildren<Mask>(true).showMaskGraphic = true;
            }
            // When the timer runs out it calls onStopButtonClicked, just as a manual stop would.
            RecordTools.SetTime(recordSentTime, stopButton.transform.parent.GetComponent<PieChart>(), onStopButtonClicked);

            Chivox.StartRecord(sentTextNow, AILayer.AiEngine.RecordType.PARAGRAPH, recordSentTime, null, false);
        }

    }

    public void onStopButtonClicked()
    {
        recordButton.SetActive(true);
        stopButton.SetActive(false);
        isRcord = false;
        isClick = false;
        if (nextButton)
        {
            nextButton.GetComponentInChildren<Mask>(true).showMaskGraphic = false;
        }
        RecordTools.StopTime(false);
        Chivox.StopRecord((AudioClip)null);
    }

    public void onModelButtonClicked()
    {
        if (!isClick)
        {
            // Courses whose version is not in the old-course list use the BBC audio list; both
            // load just the clip for the current sentence.
            if (!Constants.oldCouresrList.Contains(Data.courseObj.chosenversion))
            {
                audioController.PlaySound(audioController.loadBBCEssayAudioList(element, Director.paragraphIdx, Director.paragraphIdx + 1)[0]);
            }
            else
            {
                audioController.PlaySound(audioController.loadEssayAudioList(element, Director.paragraphIdx, Director.paragraphIdx + 1)[0]);
            }
            isClick = true;
            // The buttons stay locked for the clip's length, through CloseTime.
            float time = audioController.AudioSource.clip.length;
            StartCoroutine(CloseTime(time));

            RecordTools.SetTime(time, modelButton.transform.parent.GetComponent<PieChart>(), () =>
            {
            });
        }
    }
    public void onReplayButtonClicked()
    {
        // Replay needs a finished recording (recordTime > 0) and locks the buttons for that same
        // length.
        if (recordTime > 0 && !isClick && replayButton != null)
        {
            isClick = true;
            StartCoroutine(CloseTime(recordTime));
            RecordTools.SetTime(recordTime, replayButton.transform.parent.GetComponent<PieChart>(), () =>
            {
            });

            Chivox.StartPlayback();
        }

    }

    /// <summary>
    /// Unlocks the buttons after the given number of seconds.
    /// </summary>
    IEnumerator CloseTime(float time)
    {
        yield return new WaitForSeconds(time);
        isClick = false;
    }

    public void onNextButtonClicked()
    {
        if (isClick)
        {
            return;
        }
        Director.paragraphIdx++;
        // If sentences remain, the next one is loaded; after the last, the element is evaluated
        // and the Director moves on.
        if (Director.paragraphIdx < paragraph.sentences.Count)
        {
            Director.paragraphStartIdx = (int)Director.paragraphIdx;
            LoadQuestion();
            return;
        }
        Director.Evaluate(true, true);
        Director.NextElement();
    }


   
}
