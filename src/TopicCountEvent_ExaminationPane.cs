/*
 * Hover tooltip: entering shows winObj with the name set by Init, and exiting hides it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TopicCountEvent_ExaminationPane : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    public GameObject winObj;//需要显示文本的窗口;
    public GameObject obj;//需要显示文本的窗口;
    public Canvas canvas;
    private TextMeshProUGUI allText;
    private string topicName;
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!winObj.activeSelf)
        {
            winObj.SetActive(true);
        }
        // The text component is looked up on the first hover and cached.
        if (allText==null)
        {
            allText=winObj.GetComponentInChildren<TextMeshProUGUI>();
        }
        allText.text=topicName;
        // Rebuilds the layout at once so the window fits the new text within the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(winObj.GetComponent<RectTransform>());
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (winObj.activeSelf)
        {
            winObj.SetActive(false);
        }
    }

    public void Init(string pName)
    {
        topicName=pName;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }
}
