/*
 * Lets a UI panel be dragged by the pointer inside its parent RectTransform. A press records the
 * panel's starting local position and the pointer's position in the parent's local space, then
 * brings the panel to the front. Each drag event moves the panel by the pointer's offset from that
 * press point, optionally locked to one axis, and then clamps it between minPosition and
 * maxPosition. ResetPos puts the panel back where it was at Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class Drag_panel : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Bounds in the parent's local space that ClampToWindow keeps the panel's x and y within; z is
    /// not clamped.
    /// </summary>
    [SerializeField]
    private Vector3 minPosition = new Vector3(-615f, -470f, 0f);

    [SerializeField]
    private Vector3 maxPosition = new Vector3(615f, 470f, 0f);

    private Vector2 defaultPos;

    private Vector2 originalLocalPointerPosition;
    private Vector3 originalPanelLocalPosition;
    private RectTransform panelRectTransform;
    private RectTransform parentRectTransform;

    private bool tempBool;
    [SerializeField]
    private bool isHorizontal;
    [SerializeField]
    private bool isVertical;

    // Start is called before the first frame update
    void Start()
    {
        // Stored as a Vector2, so ResetPos restores x and y and sets z to 0.
        defaultPos = transform.localPosition;

        panelRectTransform = transform as RectTransform;
        parentRectTransform = panelRectTransform.parent as RectTransform;
    }

    public void OnPointerDown(PointerEventData data)
    {
        // Looked up again on every press, so the drag follows the current parent even if the panel
        // was moved to another parent after Start.
        panelRectTransform = transform as RectTransform;
        parentRectTransform = panelRectTransform.parent as RectTransform;

        originalPanelLocalPosition = panelRectTransform.localPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, data.position, data.pressEventCamera, out originalLocalPointerPosition);

        //panel移动到屏幕最上层
        transform.SetAsLastSibling();
    }

    public void OnDrag(PointerEventData data)
    {
        // Example: panel at (100, 0), pressed at (50, 20), pointer now at (80, -10) gives an
        // offset of (30, -30) and a free-drag position of (130, -30) before clamping.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, data.position, data.pressEventCamera, out Vector2 localPointerPosition))
        {
            Vector3 offsetToOriginal = localPointerPosition - originalLocalPointerPosition;

            // isVertical keeps x fixed and isHorizontal keeps y fixed; with both set, neither axis
            // follows the pointer.
            if (!isVertical && !isHorizontal)
            {
                panelRectTransform.localPosition = originalPanelLocalPosition + offsetToOriginal;
            }
            else
            {
                var x = panelRectTransform.localPosition.x;
                var y = panelRectTransform.localPosition.y;
                var z = panelRectTransform.localPosition.z;
                if (!isVertical)
                {
                    x = originalPanelLocalPosition.x + offsetToOriginal.x;
                }
                if (!isHorizontal)
                {
                    y = originalPanelLocalPosition.y + offsetToOriginal.y;
                }
                panelRectTransform.localPosition = new Vector3(x, y, z);
            }
        }
        // Runs even when the pointer can't be mapped into the parent, so the panel is pulled back
        // within bounds on every drag event.
        ClampToWindow();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }
    private void ClampToWindow()
    {
        Vector3 pos = panelRectTransform.localPosition;

        // Only the axes the drag may change are clamped, e.g. x = 700 with maxPosition.x = 615
        // becomes 615.
        if (!isVertical)
        {
            pos.x = Mathf.Clamp(panelRectTransform.localPosition.x, minPosition.x, maxPosition.x);
        }
        if (!isHorizontal)
        {
            pos.y = Mathf.Clamp(panelRectTransform.localPosition.y, minPosition.y, maxPosition.y);
        }
        panelRectTransform.localPosition = pos;
    }

    public void ResetPos()
    {
        // panelRectTransform is first set in Start, so a call before Start does nothing.
        if (panelRectTransform != null)
        {
            panelRectTransform.localPosition = defaultPos;
        }
    }
}
