/*
 * Hover feedback for a button. On pointer enter it can swap the button's own Image for a child
 * named Image, recolor a child TextMeshPro label white, and tween the scale to changeScaleNum over
 * 0.2 seconds. Pointer exit reverses both, with a black label and scale 1.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class ButtonInteractCtrl : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private float changeScaleNum = 1.2f;

    [SerializeField]
    private string buttonName;

    [SerializeField]
    private bool changeImage;
    [SerializeField]
    private bool changeScale;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (changeImage)
        {
            ChangeImage(true, "#FFFFFF");
        }
        if (changeScale)
        {
            ChangeScale(new Vector2(changeScaleNum, changeScaleNum));
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (changeImage)
        {
            ChangeImage(false, "#000000");
        }
        if (changeScale)
        {
            ChangeScale(new Vector2(1f, 1f));
        }
    }
    void Start()
    {
    }

    void Update()
    {
    }
    private void ChangeImage(bool isIn, string TextColor)
    {
        // Rebuilds the label from buttonName inside a color tag on every call, replacing any text
        // set elsewhere. Children named Image and Text must exist.
        gameObject.GetComponent<Image>().enabled = !isIn;
        transform.Find("Image").gameObject.SetActive(isIn);
        transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "<color=" + TextColor + ">" + buttonName + "</color>";
    }
    private void ChangeScale(Vector2 targetScale)
    {
      var  sequence = DOTween.Sequence();
        sequence.Append(gameObject.GetComponent<RectTransform>().DOScale(targetScale,.2f));
    }
}
