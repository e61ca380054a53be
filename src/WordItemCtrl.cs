/*
 * List entry for one word: Init shows the colored content when present and keeps the plain
 * content, which the text button passes to the WordInfoCtrl panel's Init to open its details.
 */
using TMPro;
using UnityEngine;

public class WordItemCtrl : MonoBehaviour
{
    public TextMeshProUGUI wordText;
    public GameObject playButtonObj;
    public GameObject stopButtonObj;
    public GameObject collectImageObj;

    public WordInfoCtrl wordInfoCtrl;

    string word;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    #region 外部函数
    public void Init(DialogueScoreCtrl.ScoreInfo si)
    {
        if (si.content_color.Trim() != "")
            wordText.text = si.content_color;
        else
            wordText.text = si.content;
        // The plain content, not the colored text, is kept as the lookup key.
        word = si.content;
    }
    #endregion

    #region 按钮
    //点击播放按钮
    public void OnPlayButtonClicked()
    {
        playButtonObj.SetActive(false);
    }

    //点击停止按钮
    public void OnStopButtonClicked()
    {
        playButtonObj.SetActive(true);
        // Stops whatever AudioController is playing, not only this word.
        AudioController.Instance.Stop();
    }

    //点击收藏按钮
    public void OnCollectButtonClicked()
    {
        collectImageObj.SetActive(!collectImageObj.activeSelf);
        if (collectImageObj.activeSelf)
            Debug.Log("收藏");
        else
            Debug.Log("取消收藏");
    }

    //点击词语切换到另一个页面
    public void OnTextButtonClicked()
    {
        wordInfoCtrl.Init(word);
    }
    #endregion
}
