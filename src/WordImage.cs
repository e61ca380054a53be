/*
 * List entry for one word. Set looks the word up, fills in the word, IPA and c1 texts and
 * collapses the entry. Each click then toggles between collapsed (IPA and c1 hidden) and expanded,
 * rebuilding the entry and parent layouts.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WordImage : MonoBehaviour
{
    public TextMeshProUGUI wordText;
    public TextMeshProUGUI ipaText;
    public TextMeshProUGUI c1Text;
    public Sprite sprite;
    public Sprite onSprite;
    public Image buttonImage;
    public bool isOn;
    /// <summary>
    /// Set clears isOn and then calls onButtonClicked. That applies the collapsed state and flips
    /// isOn to true, so the first user click expands the entry.
    /// </summary>
    public void Set(string pWord)
    {
        var wordObj = Data.FindMasterWord(pWord);
        wordText.text = pWord;
        ipaText.text = wordObj.IPA;
        c1Text.text = wordObj.c1;
        isOn = false;
        onButtonClicked();
    }

    public void onButtonClicked()
    {
        if (isOn)
        {
            buttonImage.sprite = onSprite;
            ipaText.gameObject.SetActive(true);
            c1Text.gameObject.SetActive(true);
        }
        else
        {
            buttonImage.sprite = sprite;
            ipaText.gameObject.SetActive(false);
            c1Text.gameObject.SetActive(false);
        }
        // Both the entry and its parent are rebuilt so the list height follows the shown or hidden
        // texts.
        LayoutRebuilder.ForceRebuildLayoutImmediate(gameObject.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
        // After the flip, isOn holds the state the next click will apply, not the current one.
        isOn = !isOn;
    }
}
