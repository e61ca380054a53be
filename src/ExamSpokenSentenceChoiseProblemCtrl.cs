/*
 * Choice view for sentence read-aloud items. The init, enable, pointer and answer-text overrides
 * all forward unchanged to ExamSpokenChoiseProblemBase, so display and interaction come from the
 * base.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExamSpokenSentenceChoiseProblemCtrl : ExamSpokenChoiseProblemBase
{
    public override void Init(ChoiseProblem choise, int ind)
    {
        base.Init(choise, ind);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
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
    }
}
