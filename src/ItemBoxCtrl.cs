/*
 * A drop slot for DragUI tiles. It caches its tile child at start, and its pointer enter and exit
 * methods record in shared statics the slot a drag entered or left, storing null when no drag is
 * active.
 */
using UnityEngine;

public class ItemBoxCtrl : MonoBehaviour
{
    public static Transform beginTransform;
    public static Transform endTransform;
    public static Transform itemTransform;
    public bool isEmpty;
    public Transform childItem;
    void Start()
    {
        childItem = GetComponentInChildren<DragUI>() != null ? GetComponentInChildren<DragUI>().transform : null;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PointerEnter()
    {
        endTransform = DragUI.isDrag ? this.transform : null;
        Debug.Log("end");
    }

    public void PointExit()
    {
        beginTransform = DragUI.isDrag ? this.transform : null;
        endTransform = null;
    }
}
