/*
 * Shows one sentence with a play/stop pair and a radial progress image. Playing registers the item
 * as SelectRole_RoleDialoguePanelCtrl._sentenceItem, so any other playing sentence is stopped
 * first, and Update counts the clip length down and stops at zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class SentenceItemCtrl : MonoBehaviour
{
    public Text text;
    public GameObject playButtonObj;
    public GameObject stopButtonObj;
    public AudioClip audioClip;
    public Image playSche;//播放进度图片

    bool isPlaying = false;

    float playTime;//播放时间长度
    float audiolength;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (isPlaying)
        {
            playTime -= Time.deltaTime;
            // Fill falls from 1 to 0, e.g. a 2 s clip after 0.5 s shows 1.5 / 2 = 0.75.
            playSche.fillAmount = playTime / audiolength;
            if (playTime <= 0)
                OnStopButtonClicked();
        }
    }

    private void OnEnable()
    {
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }

    public void Init(DialogueScoreCtrl.ScoreInfo si)
    {
        // Colored text wins when it is not blank; otherwise newlines, tabs and literal "\p" marks
        // are removed from the plain content.
        if (si.content_color != null && si.content_color.Trim() != "")
            text.text = si.content_color;
        else
            text.text = si.content.Replace("\n", "").Replace("\t", "").Replace("\\p", "");
        audioClip = si.audioClip;
        playSche.GetComponent<Image>().enabled = false;
    }

    #region 按钮

    //点击播放按钮
    public void OnPlayButtonClicked()
    {
        if(audioClip != null)
        {
            // Replaying the same item first runs its own stop through the setter, then starts
            // again.
            SelectRole_RoleDialoguePanelCtrl._sentenceItem = this;

            AudioController.Instance.PlaySound(audioClip);
            stopButtonObj.SetActive(true);
            isPlaying = true;
            playSche.fillAmount = 1;
            playSche.GetComponent<Image>().enabled = true;
            playTime = audioClip.length;
            audiolength = audioClip.length;
        }
        
    }

    //点击停止按钮
    public void OnStopButtonClicked()
    {
        AudioController.Instance.Stop();
        stopButtonObj.SetActive(false);
        isPlaying = false;
        playSche.GetComponent<Image>().enabled = false;
    }

    #endregion
}
