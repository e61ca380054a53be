/*
 * One dialogue bubble: Init shows the speaker on the highlighted sprite with no sentence, and
 * SetText fills the sentence, switches to the plain sprite and refreshes its own layout, then its
 * parent's.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SentencePrefab_RedingGame : MonoBehaviour
{
    public TextMeshProUGUI sentenceText, nameText;
    public Image bgImage;
    public Sprite sprite, onSprite;

    public void Init(string pName)
    {
        bgImage.sprite = onSprite;
        nameText.text = pName;
        StartCoroutine(Tools.UpdateLayout(transform.parent.GetComponent<RectTransform>(), null));
    }

    public void SetText(string pSentence)
    {
        sentenceText.text = pSentence;
        bgImage.sprite = sprite;
        StartCoroutine(Tools.UpdateLayout(transform.GetComponent<RectTransform>(), () =>
        {
            StartCoroutine(Tools.UpdateLayout(transform.parent.GetComponent<RectTransform>(), null));
        }));
    }
}
