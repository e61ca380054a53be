/*
 * Lists the weak words collected by DialogueScoreCtrl.AddWordScoreInfo, with one clone of the
 * template per word.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScorePage_WordCtrl : MonoBehaviour
{
    public Transform wordItemPrefab;

    void Start()
    {
    }

    void Update()
    {
    }

    private void OnEnable()
    {
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }

    public void Init()
    {
        wordItemPrefab.gameObject.SetActive(false);
        // With no weak words the panel hides itself and stops here.
        if (DialogueScoreCtrl.wordScoreInfos == null || DialogueScoreCtrl.wordScoreInfos.Count == 0)
        {
            gameObject.SetActive(false);
            return;
        }
        foreach (DialogueScoreCtrl.ScoreInfo scoreInfo in DialogueScoreCtrl.wordScoreInfos)
        {

            Component gi = Instantiate(wordItemPrefab, wordItemPrefab.parent);
            gi.GetComponent<WordItemCtrl>().Init(scoreInfo);
            gi.gameObject.SetActive(true);


        }
        // The layout pass runs only while the panel is active; otherwise OnEnable runs it when the
        // panel is shown.
        if (gameObject.activeSelf)
        {
            StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
        }
    }


}
