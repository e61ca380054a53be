/*
 * Drag-and-drop for word tiles. Pressing lifts a tile onto the canvas, dragging makes it follow
 * the mouse, and releasing drops it into a slot (ItemBoxCtrl), swaps it with another tile, or
 * leaves it on the canvas. After a drop, the affected SentenceCtrl's isCorrect is set from whether
 * its sentenceid equals the tile id. The static fields are shared by all tiles: ItemBoxCtrl reads
 * isDrag, and dragUI remembers the last tile pressed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragUI : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public static bool isEnableMove = true;
    public static bool isDrag = false;
    public int id;
    Button button;
    public static Transform canvas;
    /// <summary>
    /// The tile's parent before the current drag; it is only updated on release, so during a drag
    /// it still names where the tile came from.
    /// </summary>
    public Transform thisParent;
    /// <summary>
    /// The last tile pressed; its raycast blocking and scale are restored when another tile is
    /// pressed.
    /// </summary>
    static Transform dragUI = null;
    public string soundid;
    public SentenceCtrl sentctrl;
    void Start()
    {
        // Found by name; every tile is reparented to this canvas while it is dragged.
        canvas = GameObject.Find("Canvas").transform;

        thisParent = transform.parent;
        if (GetComponent<CanvasGroup>() == null)
        {
            this.gameObject.AddComponent<CanvasGroup>();
        }
        sentctrl = transform.parent.GetComponent<SentenceCtrl>();
        // A tile that starts in its own slot marks that slot correct.
        if (sentctrl != null)
        {
            if (sentctrl.sentenceid == id)
            {
                sentctrl.isCorrect = true;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    private Vector3 thisPos;
    public void OnDrag(PointerEventData eventData)
    {
        isDrag = true;
        GetComponent<RectTransform>().pivot.Set(0, 0);
        // The tile follows the mouse only inside a 1920 by 1080 pixel area; outside it, the tile
        // stays at its last position.
        if (Input.mousePosition.x > 0 && Input.mousePosition.x < 1920 && Input.mousePosition.y > 0 && Input.mousePosition.y < 1080)
        {
            transform.position = Input.mousePosition;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {

        if (dragUI != null)
        {
            dragUI.GetComponent<CanvasGroup>().blocksRaycasts = true;
            dragUI.localScale = Vector3.one;
        }
        // When soundid is set, the tile's sound is played through the PlaySound message on the
        // CoreEngine object.
        if (soundid != null && soundid.Length > 0)
        {
            GameObject.Find("CoreEngine").SendMessage("PlaySound", LoadAudioSources.LoadAudio(soundid));
        }
        Debug.Log(eventData.pointerCurrentRaycast.gameObject.name);
        transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        // Reparenting to the canvas keeps the world position. Turning off blocksRaycasts lets the
        // raycast on release hit the target underneath instead of the tile itself.
        transform.SetParent(canvas, true);
        transform.GetComponent<CanvasGroup>().blocksRaycasts = false;
        thisPos = transform.position;
        dragUI = this.transform;

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.localScale = Vector3.one;
        if (eventData.pointerCurrentRaycast.gameObject != null)
        {
            Debug.Log(eventData.pointerCurrentRaycast.gameObject);
            // Dropped on a slot: the tile becomes the slot's child, and the enclosing SentenceCtrl
            // is marked by id.
            if (eventData.pointerCurrentRaycast.gameObject.GetComponent<ItemBoxCtrl>() != null)
            {
                transform.SetParent(eventData.pointerCurrentRaycast.gameObject.transform);
                thisParent = eventData.pointerCurrentRaycast.gameObject.transform;
                SentenceCtrl sentenceCtrl = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<SentenceCtrl>();
                if (sentenceCtrl != null)
                {
                    if (sentenceCtrl.sentenceid == id)
                    {
                        sentenceCtrl.isCorrect = true;
                    }
                    else
                    {
                        sentenceCtrl.isCorrect = false;
                    }
                }
            }
            else
            {

                // Dropped on another tile, the two swap: this tile takes the other's parent, and
                // the other moves into this tile's old parent, back at the saved press position
                // when that parent's name lacks Box.
                DragUI dragUI = eventData.pointerCurrentRaycast.gameObject.GetComponent<DragUI>();
                if (dragUI != null)
                {
                    transform.SetParent(dragUI.transform.parent);
                    if (thisParent != null)
                    {
                        dragUI.transform.SetParent(thisParent);
                        if (!thisParent.name.Contains("Box"))
                        {
                            dragUI.transform.position = thisPos;
                        }

                        dragUI.thisParent = this.thisParent;
                        eventData.pointerCurrentRaycast.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
                        SentenceCtrl sentenceCtrl = thisParent.GetComponent<SentenceCtrl>();
                        if (sentenceCtrl != null)
                        {
                            if (sentenceCtrl.sentenceid == dragUI.id)
                            {
                                sentenceCtrl.isCorrect = true;
                            }
                            else
                            {
                                sentenceCtrl.isCorrect = false;
                            }
                        }
                    }
                    thisParent = dragUI.transform.parent;

                }
                else
                {
                    // Dropped anywhere else, the tile stays loose on the canvas.
                    transform.SetParent(canvas);
                    thisParent = canvas;
                }
            }

        }
        isDrag = false;
        transform.GetComponent<CanvasGroup>().blocksRaycasts = true;
        // Whatever the branch, thisParent ends as the tile's actual parent.
        thisParent = transform.parent;
    }
}
