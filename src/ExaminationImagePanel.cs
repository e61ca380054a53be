/*
 * Shows one sprite enlarged. Init sizes the image rect to the texture's pixel size, resets the
 * scale to 1, centers the image and puts the panel on top. Buttons and the scroll wheel change the
 * scale in steps of 0.2, with the wheel only working while the pointer is over the image, which
 * the child enter/exit hooks report through isEnter. Escape hides the panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 试卷图片查看器
/// </summary>
public class ExaminationImagePanel : MonoBehaviour
{
    /// <summary>
    /// 图片控件
    /// </summary>
    public Image image;

    /// <summary>
    /// 大图Rect
    /// </summary>
    public RectTransform onImgRect;

    /// <summary>
    /// 图片正常大小
    /// </summary>
    private Vector3 imgNormalScale = new Vector3(1, 1, 1);

    /// <summary>
    /// 是否进入了面板范围
    /// </summary>
    public bool isEnter;

    #region 生命周期函数方法
    private void Start()
    {
        GetComponentInChildren<ImageEnterAndExitCtrl>().onPointerEnterDelegate = () =>
        {
            isEnter = true;
        };
        GetComponentInChildren<ImageEnterAndExitCtrl>().onPointerExitDelegate = () =>
        {
            isEnter = false;
        };
    }

    /// <summary>
    /// 初始化图片面板
    /// </summary>
    /// <param name="sprite"></param>
    public void Init(Sprite sprite)
    {
        // Reopening the same sprite while the panel is visible keeps the current zoom and
        // position.
        if (gameObject.activeSelf && image.sprite == sprite)
        {
            return;
        }
        
        // The scale field and the rect are reset together, because later zoom steps build on the
        // field.
        onImgRect.localScale = imgNormalScale = new Vector3(1, 1, 1);
        transform.SetAsLastSibling();
        image.sprite = sprite;
        //根据数据设置图片大小
        onImgRect.sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);
        onResetButtonClicked();
    }


    void Update()
    {
        if(Input.GetKey(KeyCode.Escape)){
            gameObject.SetActive(false);
        }
        // Scrolling down shrinks and scrolling up enlarges; shrinking is allowed only while the
        // scale is above 0.6, and enlarging only while it is below 3.
        if (isEnter && Input.GetAxis("Mouse ScrollWheel") < 0 && imgNormalScale.x > 0.6)
        {
            imgNormalScale = new Vector3(imgNormalScale.x - 0.2f, imgNormalScale.y - 0.2f, 1);
            onImgRect.localScale = imgNormalScale;
        }

        if (isEnter && Input.GetAxis("Mouse ScrollWheel") > 0 && imgNormalScale.x < 3)
        {
            imgNormalScale = new Vector3(imgNormalScale.x + 0.2f, imgNormalScale.y + 0.2f, 1);
            onImgRect.localScale = imgNormalScale;
        }
    }
    #endregion


    #region 按钮响应方法
    /// <summary>
    /// 点击复位按钮
    /// </summary>
    public void onResetButtonClicked()
    {
        // Moves the image back to the center without changing its zoom.
        onImgRect.anchoredPosition = new Vector2(0, 0);
    }


    /// <summary>
    /// 点击放大按钮
    /// </summary>
    public void onMagnifyButtonClicked()
    {
        // Uses the same 0.2 step and upper bound of 3 as the scroll wheel; starting from 1, four
        // clicks give about 1.8.
        if (imgNormalScale.x < 3)
        {
            imgNormalScale = new Vector3(imgNormalScale.x + 0.2f, imgNormalScale.y + 0.2f, 1);
            onImgRect.localScale = imgNormalScale;
        }
    }


    /// <summary>
    /// 点击缩小按钮
    /// </summary>
    public void onLessenButtonClicked()
    {
        // Uses the same 0.2 step and 0.6 guard as scrolling down.
        if (imgNormalScale.x > 0.6)
        {
            imgNormalScale = new Vector3(imgNormalScale.x - 0.2f, imgNormalScale.y - 0.2f, 1);
            onImgRect.localScale = imgNormalScale;
        }
    }
    #endregion
}
