/*
 * Hides its own object in the first Update after the pointer leaves it; re-entering before that
 * frame cancels the pending hide.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BarClose : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    bool istrue = false;
    public void OnPointerEnter(PointerEventData eventData)
    {
        istrue = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        istrue = true;
    }
    private void Update()
    {
        if (istrue)
        {
            istrue = false;
            transform.gameObject.SetActive(false);
        }
    }
}
