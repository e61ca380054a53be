/*
 * One row of the grade report. It shows a sentence's coloured text and score with stars, and plays
 * the learner's own recording through AudioController while a stop button is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class GradeReportItemCtrl : MonoBehaviour
{
    public Text sentenceText;
    public SpeakingScore_StarsCtrl starsCtrl;
    public GameObject stopBtnObj;
    private AudioClip selfAudioClip;
    public Button playButton;
    public Text debugText;
    void Start()
    {
    }

    void Update()
    {
    }

    private void OnEnable()
    {
      
    }

    public void Init(DialogueScoreCtrl.ScoreInfo si)
    {
        // A row with no coloured text is relabelled as unread, which replaces the scored label set
        // on the line above.
        sentenceText.text = si.content_color + "  (" + si.score + "分）";
        if (si.content_color == null || si.content_color.Trim() == "")
        {
            sentenceText.text = si.content + "  （未读）";
        }
        starsCtrl.SetStar(si.score);
        // The play button is enabled only when a recording exists for this line.
        playButton.interactable = false;
        if (si.selfAudioClip != null)
        {
            playButton.interactable = true;
            selfAudioClip = si.selfAudioClip;
        }
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }

    public IEnumerator SendGet(string url, System.Action action = null)
    {
        // Downloads an MP3 from the URL. On success it replaces the row's clip and runs the
        // callback; on error nothing changes and the callback is not run.
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            selfAudioClip = www.GetAudioClip(true, true, AudioType.MPEG);
            if (action != null)
                action();
        }
    }

    public void OnPlayButtonClicked()
    {
        // Any sound that is already playing is stopped first, so only one clip plays at a time.
        AudioController.Instance.Stop();
        stopBtnObj.SetActive(false);
        if (selfAudioClip == null)
        {
            return;
        }
        AudioController.Instance.PlaySound(selfAudioClip);
        stopBtnObj.SetActive(true);
        // The stop button is hidden once the clip's length has elapsed; an earlier manual stop
        // hides it sooner.
        StartCoroutine(AutoStopPlay(selfAudioClip.length));
    }

    private IEnumerator AutoStopPlay(float ti)
    {
        yield return new WaitForSeconds(ti);
        stopBtnObj.SetActive(false);
    }

    public void OnStopButtonClicked()
    {
        AudioController.Instance.Stop();
        stopBtnObj.SetActive(false);
    }
}
