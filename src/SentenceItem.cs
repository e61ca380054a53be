/*
 * Shows a sentence in whichever of a Text or TextMeshPro label is assigned, then rebuilds each
 * listed RectTransform immediately so sizes match the new text this frame.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SentenceItem : MonoBehaviour {
    public GameObject numImage;
    public Text numText;
    public Text sentenceText;
    public TextMeshProUGUI sentenceText_Pro;
    public RectTransform[] rectTransforms;
    public Image image;
    public void SetItemText(string sentence, Action stopCallBake=null) {
        if (sentenceText) {
            sentenceText.text = sentence;
        }

        if (sentenceText_Pro) {
            sentenceText_Pro.text = sentence;
        }

        foreach (var item in rectTransforms) {
             LayoutRebuilder.ForceRebuildLayoutImmediate(item);
        }

        // The optional callback runs after the rebuild.
        if(stopCallBake != null) {
            stopCallBake();
        }
    }
}
