/*
 * Builds the grade report only once. The first Init clones the item template for each sentence
 * score; later calls just show the panel again and refresh its layout.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GradeReportCtrl : MonoBehaviour
{
    public Transform itemPrefab;
    public RectTransform rectTransform;
    private bool isHave;
    /// <summary>
    /// Refers to the same list object as DialogueScoreCtrl.sentenceScoreInfos; a later
    /// DialogueScoreCtrl.Init replaces that list but not this reference.
    /// </summary>
    public List<DialogueScoreCtrl. ScoreInfo> scoreInfos;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    private void OnEnable()
    {
        
    }

    public void Init()
    {
        gameObject.SetActive(true);
        if (!isHave)
        {
            // The template itself is hidden so that only its clones appear in the report.
            itemPrefab.gameObject.SetActive(false);
            scoreInfos = DialogueScoreCtrl.sentenceScoreInfos;
            foreach (DialogueScoreCtrl.ScoreInfo item in DialogueScoreCtrl.sentenceScoreInfos)
            {
                Component ci = Instantiate(itemPrefab, itemPrefab.parent);
                ci.gameObject.SetActive(true);
                ci.GetComponent<GradeReportItemCtrl>().Init(item);
            }
        }
        
        
        StartCoroutine(Tools.UpdateLayout(rectTransform));
        isHave = true;
    }
}
