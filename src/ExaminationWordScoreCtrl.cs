/*
 * When the panel is enabled, it asks ExaminationManager.Get.CalculateWordScore for the words to
 * list, plus a second list filled through the ref argument. It shows the count and one text copy
 * per listed word. The listed words are sent, joined with underscores, to
 * WebTools.DelMistakesWord, and the second list goes to WebTools.SaveMistakesWord with the
 * argument 4.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ExaminationWordScoreCtrl : MonoBehaviour
{
    public TextMeshProUGUI numText;
    public TextMeshProUGUI surplusWordText;
    public TextMeshProUGUI wordText;
    public Button lookScoreButton;

    private List<GameObject> wordTextList;
    List<string> wordList;
    List<string> errorWordList;
    private void OnEnable()
    {
        // A fresh list is created on each enable and filled through ref, so words from an earlier
        // showing never carry over.
        errorWordList = new List<string>();
        wordList = ExaminationManager.Get.CalculateWordScore(ref errorWordList);

        numText.text = wordList.Count + "<size=32><#333333>个</color></size>";
        surplusWordText.text = $"本次消灭生词\n<#FF0000>继续加油！</color>";

        if (wordTextList == null)
        {
            wordTextList = new List<GameObject>();
        }
        // Copies from the previous enable are destroyed before new ones are made. The hidden
        // template itself is kept.
        for (int i = 0; i < wordTextList.Count; i++)
        {
            Destroy(wordTextList[i]);
        }
        wordTextList.Clear();


        wordText.gameObject.SetActive(false);


        foreach (var item in wordList)
        {
            TextMeshProUGUI tempText = Instantiate(wordText, wordText.transform.parent);
            tempText.gameObject.SetActive(true);
            wordTextList.Add(tempText.gameObject);
            tempText.text = item;
        }
        StartCoroutine(Tools.UpdateLayout(wordText.transform.parent.GetComponent<RectTransform>()));

        // Each request is skipped when its list is empty. For example, ["cat","dog"] is sent as
        // "cat_dog" once the trailing underscore is trimmed.
        if (wordList.Count > 0)
        {
            string tempstr = "";
            foreach (var item in wordList)
            {
                tempstr += item + "_";
            }
            StartCoroutine(WebTools.DelMistakesWord(tempstr.TrimEnd(new char[] { '_' })));
        }
        if (errorWordList.Count > 0)
        {
            string tempstr = "";
            foreach (var item in errorWordList)
            {
                tempstr += item + "_";
            }
            StartCoroutine(WebTools.SaveMistakesWord(tempstr.TrimEnd(new char[] { '_' }), 4));
        }

    }



}
