/*
 * Changes the mouse cursor to the Cursor/Cursor1 texture from Resources while the pointer is over
 * this element, and restores the default cursor on exit. It also fires optional enter and exit
 * delegates. OnDisable runs the same exit steps, so disabling the element while it is hovered does
 * not leave the custom cursor showing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ImageEnterAndExitCtrl : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public DelegateManager.SimpleDelegate onPointerEnterDelegate;
    public DelegateManager.SimpleDelegate onPointerExitDelegate;

    Texture2D texture;

    private void Start()
    {
        if (texture == null)
        {
            texture = Resources.Load<Texture2D>("Cursor/Cursor1");
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (onPointerEnterDelegate != null)
        {
            onPointerEnterDelegate();
        }
        //鼠标悬停自定义样式
        Cursor.SetCursor(texture, Vector2.zero, CursorMode.Auto);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (onPointerExitDelegate != null)
        {
            onPointerExitDelegate();
        }
        // A null texture restores the system default cursor. The hotspot is the texture's top-left
        // corner.
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }

    private void OnDisable()
    {
        if (onPointerExitDelegate != null)
        {
            onPointerExitDelegate();
        }
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }

}
