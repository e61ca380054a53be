/*
 * Zoom and reset buttons for whichever grammar map matches the grade when the panel is enabled.
 */
using UnityEngine;

public class MapPanel : MonoBehaviour
{
    /// <summary>
    /// One scale shared by both maps and kept across enables, stepped by 0.2 roughly between 0.6
    /// and 1.4; from 1, two presses reach 1.4 or 0.6.
    /// </summary>
    Vector3 imgNormalScale = new Vector3(1, 1, 1);

    public RectTransform imgRect;

    public RectTransform primaryimgRect;

    private RectTransform onImgRect;

    // Use this for initialization
    void Start()
    {
    }

    private void OnEnable()
    {
        if (Data.gradeType == Constants.GradeType.PrimarySchool)
        {
            onImgRect = primaryimgRect;
        }
        else
        {
            onImgRect = imgRect;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void onResetButtonClicked()
    {
        // Moves the anchor back to the origin only; the zoom level is kept.
        onImgRect.anchoredPosition = new Vector2(0, 0);
    }

    public void onMagnifyButtonClicked()
    {
        if (imgNormalScale.x < 1.4)
        {
            imgNormalScale = new Vector3(imgNormalScale.x + 0.2f, imgNormalScale.y + 0.2f, 1);

            onImgRect.localScale = imgNormalScale;
        }
    }

    public void onLessenButtonClicked()
    {
        if (imgNormalScale.x > 0.6)
        {
            imgNormalScale = new Vector3(imgNormalScale.x - 0.2f, imgNormalScale.y - 0.2f, 1);
            onImgRect.localScale = imgNormalScale;
        }
    }
}
