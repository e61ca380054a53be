using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls a vertical scroll view so that one of its items comes into view at the top.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollViewNevigation : MonoBehaviour
{
    private static ScrollViewNevigation instance;
    /// <summary>
    /// The scroll view of the active scene.
    /// </summary>
    public static ScrollViewNevigation Get
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<ScrollViewNevigation>();
            return instance;
        }
    }

    public RectTransform content;
    public RectTransform viewport;

    private ScrollRect scrollRect;

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
        if (content == null)
            content = scrollRect.content;
        if (viewport == null)
            viewport = scrollRect.viewport != null ? scrollRect.viewport : (RectTransform)transform;
    }

    /// <summary>
    /// Sets the scroll position so the item's top edge meets the view's top edge, as far as the
    /// content can scroll.
    /// </summary>
    public void Nevigate(RectTransform item)
    {
        if (scrollRect == null)
            Awake();
        float scrollable = content.rect.height - viewport.rect.height;
        if (scrollable <= 0)
        {
            scrollRect.verticalNormalizedPosition = 1;
            return;
        }
        float itemTop = content.InverseTransformPoint(item.position).y + item.rect.yMax;
        float offset = content.rect.yMax - itemTop;
        scrollRect.verticalNormalizedPosition = 1 - Mathf.Clamp01(offset / scrollable);
    }
}
