/*
 * Extends the UI Button so that, after the base click handling, a click plays an optional clip
 * through the shared AudioController when both exist.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

[AddComponentMenu("UI/ButtonEx", 30)]
public class ButtonEx : Button
{
    [SerializeField] private AudioClip buttonClip;

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        if (buttonClip != null && AudioController.Instance != null)
        {
           AudioController. Instance.PlayByClip(buttonClip);
        }
    }
}
