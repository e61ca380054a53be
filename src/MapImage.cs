/*
 * Lets the user drag a UI image around inside a canvas, keeping the grabbed point under the
 * pointer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapImage : MonoBehaviour,IPointerDownHandler,IDragHandler,IPointerUpHandler,IEndDragHandler
{
    public RectTransform canvas;

    private RectTransform imgRect;

    private Vector2 offset = Vector3.zero;

    private void Start()
    {
        imgRect = GetComponent<RectTransform>();
    }

    //按下时计算位置
    public  void OnPointerDown(PointerEventData eventData)
    {
        var screenPos = eventData.position;

        Vector2 localPos = new Vector2();
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle
            (canvas, screenPos, eventData.enterEventCamera, out localPos))
        {
            // Offset from the pointer to the image anchor. An anchor at (100, 0) with the pointer
            // at (30, 20) gives (70, -20), and dragging the pointer to (50, 20) then moves the
            // anchor to (120, 0).
            offset = imgRect.anchoredPosition -  localPos;
        }
        else
        {
            // If conversion fails localPos stays zero, so the offset is the anchor position
            // itself.
            offset = imgRect.anchoredPosition -  localPos;
        }
    }

    //拖拽时更改位置
    public  void OnDrag(PointerEventData eventData)
    {
        var screenPos = eventData.position;

        Vector2 localPos = new Vector2();
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle
            (canvas, screenPos, eventData.enterEventCamera, out localPos))
        {
            imgRect.anchoredPosition = offset + localPos;
        }


    }

    //抬起时清除位置差值
    public  void OnPointerUp(PointerEventData eventData)
    {
        offset = Vector2.zero;
    }

    //拖拽结束清除位置差值
    public  void OnEndDrag(PointerEventData eventData)
    {
        offset = Vector2.zero;
    }

}
