/*
 * One sentence button in the model-essay sort. It stays usable while isClick is true; a click
 * greys it and notifies the pane, and onRightButtonClick restores the colour saved in Init.
 */
using TMPro;
using UnityEngine;

public class SentenceItem_ModelEssaySort : MonoBehaviour
{
    public TextMeshProUGUI sentenceText;
    public int idx;
    private ModelEssay_SortPane modelEssay;
    public Color color;
    public bool isClick;
    public string sentence;

    public void Init(int pIdx, string pSentence,ModelEssay_SortPane pModelEssay)
    {
        sentenceText.text = pSentence;
        sentence = pSentence;
        idx = pIdx;
        modelEssay = pModelEssay;

        color = sentenceText.color;
        isClick = true;
    }

    public void onButtonClicked()
    {
        // The guard makes a second click do nothing until the item is restored.
        if (isClick)
        {
            isClick = !isClick;
            sentenceText.color = new Color(0.6f, 0.6f, 0.6f);
            modelEssay.onLeftButtonClick(this);
        }
    }

    public void onRightButtonClick()
    {
        if (isClick)
        {
            return;
        }
        isClick = true;
        sentenceText.color = color;
    }
}
