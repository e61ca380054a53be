/*
 * On click, sends the voice module the text of the first Text found under this bar's parent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class IPABarClicked : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        CoreEngine.Get.voiceModule.OnSelectClicked(transform.parent.GetComponentInChildren<Text>().text);
    }
}
