/*
 * Spoken sub-question view on ExamChoiseProblemBase. Init clears the scores and answer text and
 * shows a disabled play button only in answer review. OnEnable, for an answered sub-question,
 * shows the recognised text or the right answer, then downloads the recording named in
 * selfAnswer[0]. It wires playback to this view's button, with the score, in review mode, or to
 * the shared voice module's replay button otherwise. SetSpokenAnswerText and SetTestScore let
 * callers add answer text, a new clip and test scores.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExamSpokenChoiseProblemBase : ExamChoiseProblemBase
{
    public Text scoreText;

    public Button playButton;

    /// <summary>
    /// The play and replay handlers in OnEnable read this field when clicked, not when they are
    /// added.
    /// </summary>
    protected AudioClip clip;

    public Text titleScoreText;
    public Text chivoxScoreText;
    public Text realityScoreText;

    public override void Init(ChoiseProblem choise, int ind)
    {
        base.Init(choise, ind);
        this.scoreText.text = "";
        this.titleScoreText.gameObject.SetActive(false);
        this.chivoxScoreText.gameObject.SetActive(false);
        this.realityScoreText.gameObject.SetActive(false);
        if (ExamManagerBase.Instance.isLookAnswer)
        {
            this.playButton.gameObject.SetActive(true);
        }
        else
        {
            this.playButton.gameObject.SetActive(false);
        }
        // The button starts non-interactable with its "Image" child shown; OnEnable flips both
        // once the recording has loaded in review mode.
        this.playButton.interactable = false;
        this.playButton.transform.Find("Image").gameObject.SetActive(true);
        this.answerText.text = "";
    }

    protected virtual void OnEnable()
    {
        // Runs only for a sub-question that is done and whose first answer entry, the recording
        // reference, is non-blank.
        if (this.choiseProblem != null && this.choiseProblem.isDo && this.choiseProblem.selfAnswer != null && this.choiseProblem.selfAnswer.Count > 0 && this.choiseProblem.selfAnswer[0].Trim() != "")
        {
            // With two or more entries, those from index 1 on become one line each: [ref, "hello",
            // "world"] gives "hello\nworld\n". With only the reference, the first right answer (or
            // the title if there is none) is shown in red.
            if (this.choiseProblem.selfAnswer.Count >= 2)
            {
                string str = string.Empty;
                for (int i = 1; i < this.choiseProblem.selfAnswer.Count; i++)
                {
                    str = str + this.choiseProblem.selfAnswer[i] + "\n";
                }
                this.SetSpokenAnswerText(str);
            }
            else
            {
                this.SetSpokenAnswerText("<color=red>" + ((this.choiseProblem.right_answers != null && this.choiseProblem.right_answers.Count > 0) ? this.choiseProblem.right_answers[0] : this.choiseProblem.title) + "</color>");
            }
            if (this.choiseProblem.selfAnswer[0].Trim() != "")
            {
                // The download is saved under a temporary name built from the current indices and
                // deleted once the clip has loaded.
                StartCoroutine(WebTools.LoadMp3ByWWW(this.choiseProblem.selfAnswer[0], "temp_down_" + ExamNormalManager.Get.GetTopicIndex() + "_" + ExamNormalManager.Get.GetProblemIndex() + "_" + ExamNormalManager.Get.GetChoiseProblemIndex() + ".mp3", (audioclip, path) =>
                 {
                     this.clip = audioclip;
                     if (ExamManagerBase.Instance.isLookAnswer)
                     {
                         this.playButton.gameObject.SetActive(true);
                         this.playButton.interactable = true;
                         this.playButton.transform.Find("Image").gameObject.SetActive(false);
                         // Listeners are cleared first, so enabling the view again does not add
                         // duplicate handlers.
                         this.playButton.onClick.RemoveAllListeners();
                         this.playButton.onClick.AddListener(() =>
                         {
                             AudioController.Instance.PlaySound(clip);
                         });
                         if (this.choiseProblem.user_score != null && this.choiseProblem.user_score.Count > 0)
                         {
                             this.scoreText.text = this.choiseProblem.user_score[0].ToString() + "分";
                         }
                     }
                     else
                     {
                         // Outside review mode, playback uses the shared voice module's replay
                         // button instead of this view's own.
                         CoreEngine.Get.voiceModule.replayButton.transform.parent.gameObject.SetActive(true);
                         CoreEngine.Get.voiceModule.replayButton.GetComponent<Button>().onClick.RemoveAllListeners();
                         CoreEngine.Get.voiceModule.replayButton.GetComponent<Button>().onClick.AddListener(() =>
                         {
                             CoreEngine.Get.voiceModule.OnReplayButtonClicked(clip);
                         });
                     }
                     if (File.Exists(path))
                     {
                         File.Delete(path);
                     }
                 })
                 );
            }
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
    }

    public override void SetSpokenAnswerText(string answer, AudioClip audioClip = null)
    {
        base.SetSpokenAnswerText(answer, audioClip);
        if (ExamManagerBase.Instance.isLookAnswer)
        {
            if (this.answerText != null)
            {
                this.answerText.gameObject.SetActive(true);
                this.answerText.text = answer;
            }
        }

        // The replay handler plays the clip passed to this call, which is also stored in clip.
        if (audioClip != null)
        {
            this.clip = audioClip;
            CoreEngine.Get.voiceModule.replayButton.transform.parent.gameObject.SetActive(true);
            CoreEngine.Get.voiceModule.replayButton.GetComponent<Button>().onClick.RemoveAllListeners();
            CoreEngine.Get.voiceModule.replayButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                
                CoreEngine.Get.voiceModule.OnReplayButtonClicked(audioClip);
            });
        }
    }

    /// <summary>
    /// The three scores are shown only when Data.isTest is set; the third also appears truncated to
    /// an int, so 7.8 shows as "7.8(取整为: 7)".
    /// </summary>
    public void SetTestScore(float score1, float score2, float score3)
    {
        if (Data.isTest)
        {
            this.titleScoreText.gameObject.SetActive(true);
            this.titleScoreText.text = "题目分数： " + score1;
            this.chivoxScoreText.gameObject.SetActive(true);
            this.chivoxScoreText.text = "测评分数： " + score2;
            this.realityScoreText.gameObject.SetActive(true);
            this.realityScoreText.text = "实际得分： " + score3 + "(取整为: " + (int)score3 + ")";
        }
        else
        {
            this.titleScoreText.gameObject.SetActive(false);
            this.chivoxScoreText.gameObject.SetActive(false);
            this.realityScoreText.gameObject.SetActive(false);
        }
    }
}
