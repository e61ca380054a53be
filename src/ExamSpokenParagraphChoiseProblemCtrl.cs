/*
 * Shows a paragraph read-aloud sub-question. It reuses the base choice view, clears the index
 * label and prefixes the question with the item id. It also copies the scored spoken answer into
 * its own answer label. The enable and pointer overrides only forward to the base.
 */
using Newtonsoft.Json;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExamSpokenParagraphChoiseProblemCtrl : ExamSpokenChoiseProblemBase
{
    protected override void OnEnable()
    {
        base.OnEnable();
    }
    
    public override void Init(ChoiseProblem choise, int ind)
    {
        base.Init(choise, ind);
        if (indexText != null)
        {
            indexText.text = "";
        }
        
        // A blank or whitespace-only title leaves the question panel as the base set it. For
        // example, id 3 with title "Read\\naloud" shows "3. Read" and "aloud" on two lines.
        if (choise.title != null && choise.title.Trim() != "")
        {
            questionTextPro.transform.parent.gameObject.SetActive(true);
            questionTextPro.text = choise.id + ". "+choise.title.Replace("\\n", "\n");
        }

        if (titleImage.gameObject.activeSelf)
        {
            titleImage.SetNativeSize();
        }
    }
    
    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
    }
    
    public override void SetSpokenAnswerText(string answer, AudioClip audioClip = null)
    {
        base.SetSpokenAnswerText(answer, audioClip);
        answerText.text = answer;
    }
    
}
