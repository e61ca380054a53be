/*
 * Fills one sentence row with a head sprite, a name and a sentence, and plays that sentence's
 * audio when its button is pressed. Init stores the id and sentence index that onButtonClicked
 * later passes to the audio loader, and starts SetUi to settle the nested layout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class CycSentenceItme : MonoBehaviour
{
    public Image headImage;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI sentenceText;
    private string id;
    private int num = 0;
    private AudioController audioController;
    public void Init(Sprite headSprite, string name, string sentence, string id, int num, AudioController audioController)
    {
        headImage.sprite = headSprite;
        nameText.text = name;
        sentenceText.text = sentence;
        this.id = id;
        this.num = num;
        this.audioController = audioController;
        StartCoroutine(SetUi());
    }
    public IEnumerator SetUi()
    {
        // Rebuilds from the text outward through three parent levels, waiting 0.02 s between
        // steps, so that each level is sized after the child inside it.
        LayoutRebuilder.ForceRebuildLayoutImmediate(sentenceText.transform.GetComponent<RectTransform>());
        yield return new WaitForSeconds(0.02f);
        LayoutRebuilder.ForceRebuildLayoutImmediate(sentenceText.transform.parent.GetComponent<RectTransform>());
        yield return new WaitForSeconds(0.02f);
        LayoutRebuilder.ForceRebuildLayoutImmediate(sentenceText.transform.parent.parent.GetComponent<RectTransform>());
        yield return new WaitForSeconds(0.02f);
        LayoutRebuilder.ForceRebuildLayoutImmediate(sentenceText.transform.parent.parent.parent.GetComponent<RectTransform>());
    }
    public void onButtonClicked()
    {
        // Uses the same version test as the paragraph panel and requests the clip range num to
        // num+1.
        if (!Constants.oldCouresrList.Contains(Data.courseObj.chosenversion))
        {
            audioController.PlaySound(audioController.loadBBCEssayAudioList(id, num, num + 1)[0]);
        }
        else
        {
            audioController.PlaySound(audioController.loadEssayAudioList(id, num, num + 1)[0]);
        }
    }
}
