/*
 * Acts as either a slot or an option in the ordering exercise: Init decides which by whether a
 * name field is assigned, and onButtonClicked lets a filled slot be emptied and report back to the
 * exercise.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SentenceItem_Sort : MonoBehaviour
{
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI sentenceText;
    public int idx;

    private DialougeSort_Reading dialougeSort_Reading;
    public Color color;
    public bool isClick;
    public string sentence;
    public void Init(string name, string pSentence, DialougeSort_Reading pDialougeSort_Reading)
    {
        // With a name field the item is a slot that shows the speaker and starts blank; without
        // one it shows the sentence as an option.
        if (nameText)
        {
            nameText.text = name;
            sentenceText.text = " ";
        }
        else
        {
            sentenceText.text = pSentence;
        }
        sentence = pSentence;
        dialougeSort_Reading = pDialougeSort_Reading;
        color = sentenceText.color;
        isClick = false;
    }

    public void onButtonClicked()
    {
        // Only an item with isClick set reacts; clearing it sets isClick false so GetItem can
        // reuse this slot, and the exercise then frees the option at idx.
        if (isClick)
        {
            sentenceText.text = " ";
            StartCoroutine(Tools.UpdateLayout(transform.parent.GetComponent<RectTransform>()));
            isClick = !isClick;
            dialougeSort_Reading.onLeftButtonClick(this);
        }
    }
}
