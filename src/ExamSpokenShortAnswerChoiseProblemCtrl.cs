/*
 * Choice view for spoken short-answer items. Every override forwards its arguments unchanged to
 * ExamSpokenChoiseProblemBase, so enabling, click and hover handling, and answer-text display all
 * come from the base class.
 */
using Newtonsoft.Json;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExamSpokenShortAnswerChoiseProblemCtrl : ExamSpokenChoiseProblemBase
{
    public override void Init(ChoiseProblem choise, int ind)
    {
        base.Init(choise, ind);
    }
    protected override void OnEnable()
    {
        base.OnEnable();
    }

    /// <summary>
    /// 点击事件
    /// </summary>
    /// <param name="eventData"></param>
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
