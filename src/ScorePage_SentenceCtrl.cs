/*
 * Lists the weak sentences on the score page. Init clones the item template for every sentence
 * scoring below Constants.starScoreTwo, which includes unread lines at 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScorePage_SentenceCtrl : MonoBehaviour
{
    public Transform sentenceItemPrefab;
    void Start()
    {
    }

    void Update()
    {
    }

    private void OnEnable()
    {
        // Init skips the layout pass while the panel is inactive, so enabling the panel runs it.
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }

    public void Init()
    {

        sentenceItemPrefab.gameObject.SetActive(false);
        foreach (DialogueScoreCtrl.ScoreInfo scoreInfo in DialogueScoreCtrl.sentenceScoreInfos)
        {
            if (scoreInfo.score < Constants.starScoreTwo)
            {
                Component gi = Instantiate(sentenceItemPrefab, sentenceItemPrefab.parent);
                gi.GetComponent<SentenceItemCtrl>().Init(scoreInfo);
                gi.gameObject.SetActive(true);

            }
        }
        if (gameObject.activeSelf)
        {
            StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
        }
    }

   
}
