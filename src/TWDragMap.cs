/*
 * Lets the player drag the map with the pointer. When a drag begins, the Maja transform is placed
 * at the mouse and the map is reparented under it, so moving Maja carries the map at a fixed
 * offset. Each drag step moves Maja to the mouse, clamped to limits that TWGame.JudePos derives
 * from the current zoom. The map returns to Canvas when the drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TWDragMap : MonoBehaviour,IDragHandler,IBeginDragHandler,IEndDragHandler
{
    public Transform Map;
    public Transform Maja;
    public Transform Canvas;

    private bool IsDrag;
    private Vector3 offset;
    private float X_Max,X_Min ,Y_Max ,Y_Min ;
    private Vector3 pos;
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (IsDrag)
            return;
        offset = Map.localPosition;
        Maja.localPosition = Input.mousePosition;
        Map.SetParent(Maja);
        // offset becomes the map's position relative to the mouse. JudePos subtracts it so the
        // clamp applies to the map's own position.
        offset -= Input.mousePosition;
        IsDrag = true;
        TWGame.Get.JudePos(ref X_Max, ref X_Min, ref Y_Max, ref Y_Min, offset);
    }
    public void OnDrag(PointerEventData eventData)
    {
        pos = Input.mousePosition;
        if (pos.x > X_Max)
        { pos = new Vector3(X_Max, pos.y); }
        else if (pos.x < X_Min)
        { pos = new Vector3(X_Min, pos.y); }
        if (pos.y > Y_Max)
        { pos = new Vector3(pos.x, Y_Max); }
        else if (pos.y < Y_Min)
        { pos = new Vector3(pos.x, Y_Min); }
        Maja.localPosition =pos;
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        Map.SetParent(Canvas);
        IsDrag = false;
    }
}
