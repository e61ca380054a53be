/*
 * Drives one question row of a word-check quiz, and question.type picks the behaviour. Types 0, 1
 * and 6 are option lists, 2 and 3 are typed answers with an audio prompt, 4 and 5 are spoken
 * answers recorded through the shared voice module. Init fills the row and wires listeners that
 * write question.answer and a score of 100 or 0 straight into the question object. ShowAnswer
 * later reads those same fields and colours the row to mark right and wrong parts. Hovering
 * selects the row by publishing its index to WordCheckerManager. Option clicks, hover selection,
 * recording and replay are all ignored while WordCheckerManager.isLookAnswer is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 单词小游戏题目 
/// </summary>
public class WordCheckerQuestionCtrl : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public Text indexText;
    public TMPro.TextMeshProUGUI scoreText;
    public Text questionText;
    public Transform optionPrefab;
    public Text answerText;
    public TMPro.TMP_InputField inputfiled;
    public AudioClip audioClip;
    public Button audioButton;
    public Button tipButton;
    /// <summary>
    /// The option and input listeners write answer and score into this object, and ShowAnswer reads
    /// them back.
    /// </summary>
    public WordCheckerData.WordQuestion question;
    private Transform selectOption;//选择的选项
    private Transform rightOption;//正确的选项
    /// <summary>
    /// Every option clone made by CreateOption; ShowAnswer strips their click listeners.
    /// </summary>
    private List<Transform> options = new List<Transform>();
    /// <summary>
    /// Zero-based row position; it is shown to the user as index + 1.
    /// </summary>
    private int index;
    /// <summary>
    /// While isPlaying is true, Update advances playTime to drain the audio button's fill; StopPlay
    /// resets both values.
    /// </summary>
    private bool isPlaying;
    private float playTime;
    /// <summary>
    /// Invoked on hover just before this row selects itself.
    /// </summary>
    public Action cancleSelectAction;
    #region 记录重复读相关
    public GameObject recordButton;
    public GameObject stopButton;
    public GameObject replayButton;
    public AudioClip replayClip;
    #endregion
    public WordCheckerCtrl wordCheckerCtrl;
    public GameObject scorePanel;
    public GameObject content;
    public GameObject iPAPanel;
    public Image scoreImage;
    /// <summary>
    /// These two lists hold each IPA bar's label and raw chara string in ipaList order; SetIpaBar
    /// clears and refills both.
    /// </summary>
    private List<Text> barXLabels = new List<Text>();
    private List<String> barXipas = new List<String>();

    void Start()
    {

    }

    void Update()
    {
        // The fill drains from 1 to 0 over the clip's length: 0.5 seconds into a 2-second clip it
        // is 0.75.
        if (isPlaying)
        {
            playTime += Time.deltaTime;
            audioButton.GetComponent<Image>().fillAmount = 1 - playTime / audioClip.length;
        }
    }

    public void Init(WordCheckerData.WordQuestion ques, int ind)
    {
        question = ques;
        // A null question leaves the row untouched, including its index.
        if (question != null)
        {
            // Numbering is one-based, so ind 0 shows as "1.".
            indexText.text = (ind + 1) + ".";
            index = ind;
            if (questionText)
            {
                questionText.text = question.content;
            }
            //选择题
            if (question.type == 0 || question.type == 1 || question.type == 6)
            {
                // Empty or whitespace-only content disables the tip button.
                if (question.content.Trim() == "")
                {
                    tipButton.interactable = false;
                }
                // The template stays hidden; only its clones are shown.
                optionPrefab.gameObject.SetActive(false);
                foreach (WordCheckerData.WordQuestion.Option item in question.options)
                {
                    CreateOption(item);
                }
                if(question.type == 6)
                {
                    // For type 6, the row's layout is rebuilt once all options exist.
                    Tools.UpdateLayout(GetComponent<RectTransform>());
                }
            }
            //填空题
            else if (question.type == 2 || question.type == 3)
            {
                if (question.content.Trim() == "")
                {
                    tipButton.interactable = false;
                }
                // The correct answer is filled in but stays hidden until ShowAnswer.
                answerText.text = question.right_Answer;
                answerText.gameObject.SetActive(false);
                // Listeners are cleared before adding, so calling Init again does not stack
                // duplicate handlers.
                audioButton.onClick.RemoveAllListeners();
                audioButton.onClick.AddListener(() =>
                {
                    // Clicks are ignored while AudioController reports that sound is playing.
                    if (!AudioController.Instance.isPlaying)
                    {
                        PlayAudioClip();
                    }
                });
                // The field is locked only if answer review is already on when Init runs.
                if (WordCheckerManager.isLookAnswer)
                {
                    inputfiled.interactable = false;
                }
                inputfiled.onEndEdit.RemoveAllListeners();
                // Grading happens when editing ends. The trimmed input and the trimmed right
                // answer both pass through Tools.RemoveSentensSymbol and are then compared
                // exactly, so case must match. A match stores right_Answer as the answer and
                // scores 100; anything else scores 0. Blank input leaves the answer and score
                // unchanged.
                inputfiled.onEndEdit.AddListener((string str) =>
                {
                    if (str.Trim() != "")
                    {
                        question.answer = str.Trim();
                        str = Tools.RemoveSentensSymbol(question.answer);
                        string compareAns = question.right_Answer.Trim();
                        compareAns = Tools.RemoveSentensSymbol(compareAns);
                        Debug.Log(str + "   " + compareAns);
                        if (str.Equals(compareAns))
                        {
                            question.score = 100;
                            question.answer = question.right_Answer;
                        }
                        else
                        {
                            question.score = 0;
                        }
                    }
                });
            }
            else if (question.type == 5)
            {
                questionText.text = question.content;
            }

        }

    }
    /// <summary>
    /// Clones optionPrefab for one option, fills in its id and content, names the clone after
    /// option.id and hooks its click.
    /// </summary>
    private void CreateOption(WordCheckerData.WordQuestion.Option option)
    {
        if (option != null)
        {
            Transform optionTF = GameObject.Instantiate(optionPrefab, optionPrefab.parent);
            optionTF.Find("index/Image/Text").GetComponent<Text>().text = option.id;
            optionTF.Find("index/Image/green").gameObject.SetActive(false);
            optionTF.Find("index/Image/red").gameObject.SetActive(false);
            // Two prefab layouts are supported: the content label sits either directly under the
            // clone or under GameObject/question.
            var question = optionTF.Find("question");
            if (question == null)
            {
                question = optionTF.Find("GameObject/question");
            }
            question.GetComponent<Text>().text = option.content;
            optionTF.gameObject.SetActive(true);
            optionTF.name = option.id;
            // Type 6 options keep the prefab's own background colour.
            if (this.question.type != 6)
            {
                optionTF.GetComponent<Image>().color = Color.white;
            }
            optionTF.GetComponent<Button>().onClick.RemoveAllListeners();
            // A click clears the previous choice's highlight (for type 6, also its background
            // image), records option.id as the answer, scores 100 if it equals right_Answer and 0
            // otherwise, then highlights the new choice.
            optionTF.GetComponent<Button>().onClick.AddListener(() =>
           {
               if (WordCheckerManager.isLookAnswer)
               {
                   return;
               }
               //取消选中
               if (selectOption != null)
               {
                   selectOption.Find("Image").gameObject.SetActive(false);
                   if (this.question.type == 6)
                   {
                       selectOption.GetComponent<Image>().enabled = false;
                   }
               }
               selectOption = optionTF;
               this.question.answer = option.id;
               if (option.id == this.question.right_Answer)
               {
                   this.question.score = 100;
               }
               else
               {
                   this.question.score = 0;
               }
               selectOption.Find("Image").gameObject.SetActive(true);
               if (this.question.type == 6)
               {
                   selectOption.GetComponent<Image>().enabled = true;
               }
           });
            // rightOption keeps the clone whose id equals right_Answer. If several match, the last
            // one wins; if none match, it stays null.
            if (option.id == this.question.right_Answer)
            {
                rightOption = optionTF;
            }
            options.Add(optionTF);

            // Restores an earlier choice as selectOption so ShowAnswer can mark it, without
            // turning its highlight on.
            if (this.question.answer != null && this.question.answer.Trim() != "" && this.question.answer == option.id)
            {
                selectOption = optionTF;
            }
        }
    }
    public void ShowAnswer()
    {
        //选择题
        if (question.type == 0 || question.type == 1 || question.type == 6)
        {
            //避免查看答案覆盖之前选择的选项
            if (options != null && options.Count > 0)
            {
                foreach (var item in options)
                {
                    item.GetComponent<Button>().onClick.RemoveAllListeners();
                }
            }


            if (selectOption != null)
            {
                selectOption.Find("Image").gameObject.SetActive(false);
                if (question.type == 6)
                {
                    selectOption.GetComponent<Image>().enabled = false;
                }

                // A correct choice turns the row number and question green and shows the green
                // marker on the chosen option.
                if (question.answer == question.right_Answer)
                {
                    indexText.text = "<color=#12D236>" + (index + 1) + ".</color>";
                    questionText.text = "<color=#12D236>"+questionText.text+"</color>";
                    selectOption.Find("index/Image/green").gameObject.SetActive(true);
                    selectOption.Find("index/Image/red").gameObject.SetActive(false);
                }
                else
                {
                    // A wrong choice wraps the option and question text in red colour tags. Each
                    // call adds another layer of tags around the existing text.
                    selectOption.Find("index/Image/Text").GetComponent<Text>().text = "<color=white>" + selectOption.Find("index/Image/Text").GetComponent<Text>().text + "</color>";
                    var question =selectOption.Find("question");
                    if (question == null)
                    {
                        question = selectOption.Find("GameObject/question");
                    }
                    question.GetComponent<Text>().text = "<color=#FE421A>" + question.GetComponent<Text>().text + "</color>";
                    indexText.text = "<color=#FE421A>" + (index + 1) + ".</color>";
                    questionText.text = "<color=#FE421A>" + questionText.text + "</color>";
                    selectOption.Find("index/Image/green").gameObject.SetActive(false);
                    selectOption.Find("index/Image/red").gameObject.SetActive(true);
                }
            }
            else
            {
                // A row with no choice is shown in red, just like a wrong one.
                indexText.text = "<color=#FE421A>" + (index + 1) + ".</color>";
                questionText.text = "<color=#FE421A>" + questionText.text + "</color>";
            }


            // The correct option is always marked green when it exists, whatever was chosen.
            if (rightOption != null)
            {
                rightOption.Find("index/Image/Text").GetComponent<Text>().text = "<color=white>" + rightOption.Find("index/Image/Text").GetComponent<Text>().text + "</color>";
                var question = rightOption.Find("question");
                if (question == null)
                {
                    question = rightOption.Find("GameObject/question");
                }
                question.GetComponent<Text>().text = "<color=#12D236>" + question.GetComponent<Text>().text + "</color>";
                rightOption.Find("index/Image/green").gameObject.SetActive(true);
                rightOption.Find("index/Image/red").gameObject.SetActive(false);
            }
        }
        //单词或句子填空
        else if (question.type == 2 || question.type == 3)
        {
            inputfiled.interactable = false;
            // A full score shows the whole right answer in green.
            if (question.score == 100)//全对
            {
                inputfiled.text = "<color=#12D236>" + question.right_Answer + "</color>";
            }
            else
            {
                //句子补全的按空格逐字核对
                if (question.type == 3)
                {
                    if (question.answer != null && question.answer != "")
                    {
                        // A whitespace-only answer returns from ShowAnswer early, so answerText is
                        // not revealed either.
                        if (question.answer.Trim() == "")
                        {
                            return;
                        }
                        inputfiled.text = "";
                        string[] ansList = question.answer.Split(' ');
                        string[] rights = question.right_Answer.Split(' ');
                        if (ansList.Length <= rights.Length)
                        {
                            for (int i = 0; i < rights.Length; i++)
                            {
                                if (i < ansList.Length)
                                {
                                    if (Tools.RemoveSentensSymbol(ansList[i]).Equals(Tools.RemoveSentensSymbol(rights[i])))
                                    {
                                        inputfiled.text += " " + ansList[i];
                                    }
                                    else
                                    {
                                        inputfiled.text += "<color=#FE421A> " + ansList[i] + "</color>";
                                    }
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < ansList.Length; i++)
                            {
                                if (i < rights.Length)
                                {
                                    if (Tools.RemoveSentensSymbol(ansList[i]).Equals(Tools.RemoveSentensSymbol(rights[i])))
                                    {
                                        inputfiled.text += " " + ansList[i];
                                    }
                                    else
                                    {
                                        inputfiled.text += "<color=#FE421A> " + ansList[i] + "</color>";
                                    }
                                }
                                else
                                {
                                    inputfiled.text += "<color=#FE421A> " + ansList[i] + "</color>";
                                }
                            }
                        }


                    }
                }
                else
                {
                    // A wrong type-2 answer is shown entirely in red.
                    inputfiled.text = "<color=#FE421A>" + question.answer + "</color>";
                }
            }
            answerText.gameObject.SetActive(true);
            answerText.text = "<color=#12D236>" + question.right_Answer + "</color>";
        }
        else if (question.type == 4)
        {
            scorePanel.SetActive(true);
            // Fill is the score out of 100, so 75 gives 0.75.
            scoreImage.fillAmount = (float)question.score / 100f;
            scoreImage.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = question.score.ToString();
            if (question.charalist != null)
            {
                SetIpaBar(question.charalist, content, barXLabels, barXipas, iPAPanel);
            }
        }
        else if (question.type == 5)
        {
            string paTextChange = null;
            // Without per-chara data, the whole content is shown in red.
            if (question.charalist != null)
            {
                paTextChange = PaEssayChange(question.charalist, question.content);
            }
            else
            {
                paTextChange = "<color=#ff0033>" + question.content + "</color>";
            }
            scoreText.text = Tools.SetTextClor(question.score.ToString(), (int)question.score);
            questionText.text = paTextChange;
        }
    }

    /// <summary>
    /// 把文字中的发音内容变色
    /// </summary>
    /// <param name="Charalist"></param>
    /// <param name="sentTextNow"></param>
    /// <returns></returns>
    private string PaEssayChange(List<WordBankData.WordBankObj.CharaObj> Charalist, string sentTextNow)
    {
        // Walks the text once and matches the chara items in order. At each position, if the next
        // unmatched chara starts there (ignoring case), it is appended coloured by its score
        // through Tools.SetTextClor. Otherwise the character is copied unchanged. For "Hi you"
        // with charas "hi" and "you", both words are coloured and the space is copied.
        StringBuilder stringBuildernow = new StringBuilder();
        // This is the caller's list, not a copy, so each match removes an item from
        // question.charalist itself.
        List<WordBankData.WordBankObj.CharaObj> charaList = Charalist;
        for (int i = 0; i < sentTextNow.Length; i++)
        {
            if (charaList.Count != 0 && i + charaList[0].chara.Length <= sentTextNow.Length)
            {
                char[] chars = sentTextNow.ToCharArray(i, charaList[0].chara.Length);
                string str = string.Join("", chars);
                if (str.ToLower().Equals(charaList[0].chara.ToLower()))
                {
                    stringBuildernow.Append(Tools.SetTextClor(str, charaList[0].score));
                    // Together with the loop's i++, this moves i just past the matched text.
                    i += charaList[0].chara.Length - 1;
                    charaList.RemoveAt(0);
                    continue;
                }
            }
            stringBuildernow.Append(sentTextNow[i]);
        }
        return stringBuildernow.ToString();
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hovering a row first runs cancleSelectAction, then selects this row.
        cancleSelectAction?.Invoke();
        Select();
    }
    public void OnPointerExit(PointerEventData eventData)
    {
    }
    //播放音乐
    private void PlayAudioClip()
    {
        // Focus moves to the input field while the prompt plays.
        inputfiled.Select();
        // The clip is loaded on first use: type 2 uses the word sound for right_Answer, and type 3
        // uses the book bundle asset named by content. If nothing loads, nothing plays.
        if (audioClip == null)
        {
            if (question.type == 2)
            {
                audioClip = AudioController.Instance.GetWordSound(question.right_Answer);
            }
            else if (question.type == 3)
            {
                audioClip = AssetbundleManager.BookBundle?.LoadAsset<AudioClip>(question.content);
            }
        }

        if (audioClip != null)
        {
            audioButton.GetComponent<Image>().fillAmount = 1;
            AudioController.Instance.PlaySound(audioClip);
            isPlaying = true;
            playTime = 0;
            // The coroutine waits for the clip's length and then calls StopPlay, which refills the
            // button and clears the playing state.
            StartCoroutine(WaitStopPlay());
        }
    }

    IEnumerator WaitStopPlay()
    {
        yield return new WaitForSeconds(audioClip.length);
        StopPlay();
    }

    private void StopPlay()
    {
        audioButton.GetComponent<Image>().fillAmount = 1;
        AudioController.Instance.Stop();
        isPlaying = false;
        playTime = 0;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }
    public void Select()
    {
        if (WordCheckerManager.isLookAnswer)
        {
            return;
        }
        transform.Find("selectImage").gameObject.SetActive(true);
        // The row's index goes to WordCheckerManager.questionIndex, and the catalogue, if present,
        // is refreshed.
        WordCheckerManager.questionIndex = index;
        BookGameCatalogueCtrl.Instance?.Refresh();
    }

    public void CancelSelect()
    {
        // Unlike Select, this runs even during answer review.
        transform.Find("selectImage").gameObject.SetActive(false);
        BookGameCatalogueCtrl.Instance?.Refresh();
    }

    /// <summary>
    /// 开始录音
    /// </summary>
    public void onRecordButtonClicked()
    {
        if (!CoreEngine.Get.voiceModule.isClick && !WordCheckerManager.isLookAnswer)
        {

            // This row's record and stop buttons are handed to the shared voice module, and the
            // row is set as wordCheckerCtrl.onQuestion before recording starts.
            CoreEngine.Get.voiceModule.recordButton = recordButton;
            CoreEngine.Get.voiceModule.stopButton = stopButton;
            wordCheckerCtrl.onQuestion = this;
            // Type 4 uses the default recording call. Type 5 records a paragraph with a limit from
            // Tools.GetRecordTime. Other types start nothing.
            if (question.type == 4)
            {
                Chivox.SentText = question.content;
                CoreEngine.Get.voiceModule.onRecordButtonClicked();
            }
            else if (question.type == 5)
            {
                Chivox.SentText = question.content;
                float recordTime = Tools.GetRecordTime(Chivox.SentText, false);
                Debug.Log(recordTime + " " + Chivox.SentText);
                CoreEngine.Get.voiceModule.onRecordButtonClicked(AILayer.AiEngine.RecordType.PARAGRAPH, Chivox.SentText, recordTime);
            }

        }
    }

    /// <summary>
    /// 停止录音
    /// </summary>
    public void onStopButtonClicked()
    {

        CoreEngine.Get.voiceModule.onStopButtonClicked();

    }

    public void OnReplayButtonClicked()
    {
        Debug.Log("按下");
        if (!CoreEngine.Get.voiceModule.isClick && !WordCheckerManager.isLookAnswer)
        {
            // Replay plays this row's replayClip through the voice module once the module is given
            // this row's replay button.
            CoreEngine.Get.voiceModule.replayButton = replayButton;
            CoreEngine.Get.voiceModule.OnReplayButtonClicked(replayClip);
        }
    }

    /// <summary>
    /// Builds one bar per phoneme under pContent from the iPAPanel template. Scrolling is turned
    /// off and the content is sized to 557.39 by 0. With 6 or more phonemes, horizontal scrolling
    /// and the ContentSizeFitter are turned back on.
    /// </summary>
    public void SetIpaBar(List<WordBankData.WordBankObj.CharaObj> ipaList, GameObject pContent, List<Text> barXLabels, List<String> barXipas, GameObject iPAPanel)
    {
        if (!pContent) { return; }
        // Expects the ScrollRect two levels above pContent.
        var scrollrect = pContent.transform.parent.parent.GetComponent<ScrollRect>();
        scrollrect.horizontal = false;
        pContent.GetComponent<ContentSizeFitter>().enabled = false;
        RectTransform contentRectTransform = pContent.GetComponent<RectTransform>();
        CoreEngine.Get.SetRectTransformDeltaSize(contentRectTransform, new Vector2(557.39f, 0));

        barXLabels.Clear();
        barXipas.Clear();

        if (ipaList.Count >= 6)//大于6个音素就左右滑动
        {
            scrollrect.horizontal = true;
            pContent.GetComponent<ContentSizeFitter>().enabled = true;
        }
        foreach (var charaObj in ipaList)
        {
            //IPA
            var chartData = new CP.ProChart.ChartData2D();
            // Slot 0 gets the phoneme score and slot 6 the remainder up to Constants.wordScoreMax.
            // With a maximum of 100, a score of 70 gives 70 and 30.
            chartData[0, 1] = charaObj.score;
            chartData[6, 1] = Constants.wordScoreMax - charaObj.score;
            GameObject instantiateBar = GameObject.Instantiate(iPAPanel);
            instantiateBar.gameObject.SetActive(true);
            instantiateBar.transform.SetParent(pContent.transform);
            instantiateBar.transform.localScale = Vector3.one;
            RectTransform instantiateBarRect = instantiateBar.GetComponent<RectTransform>();
            // After reparenting, the bar's position is reset and its anchored z is forced to 0.
            instantiateBarRect.position = new Vector3(0, 0, instantiateBarRect.position.z);
            instantiateBarRect.anchoredPosition3D = new Vector3(instantiateBarRect.anchoredPosition3D.x, instantiateBarRect.anchoredPosition3D.y, 0);
            var texts = instantiateBar.GetComponentInChildren<Text>();
            // A chara missing from ipaChart shows as itself.
            string ipaName = Constants.ipaChart.ContainsKey(charaObj.chara) ? Constants.ipaChart[charaObj.chara] : charaObj.chara;
            texts.text = ipaName;
            barXipas.Add(charaObj.chara);
            barXLabels.Add(texts);
            CP.ProChart.BarChart barChart = instantiateBar.GetComponentInChildren<CP.ProChart.BarChart>();
            barChart.Spacing = 0.1f;
            barChart.Thickness = 1f;
            barChart.SetValues(ref chartData);
        }
    }
}
