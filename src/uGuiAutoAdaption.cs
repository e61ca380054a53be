using UnityEngine;

/// <summary>
/// Fits a world-space canvas to the view of its orthographic camera, so the 1920x1080 design
/// covers the screen whatever its size.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class uGuiAutoAdaption : MonoBehaviour
{
    /// <summary>
    /// Stretch fills the view on both axes; Width and Height keep the aspect and fit one axis.
    /// </summary>
    public enum AdaptionType
    {
        Stretch,
        Width,
        Height
    }

    public Camera uiCamera;
    public AdaptionType adaptionType = AdaptionType.Stretch;
    /// <summary>
    /// The design size of the UI.
    /// </summary>
    public Vector2 designSize = new Vector2(1920, 1080);

    private int screenWidth;
    private int screenHeight;

    /// <summary>
    /// Sizes the canvas to the design size and scales it so that it spans the camera's view.
    /// </summary>
    public void ExecAdaption()
    {
        if (uiCamera == null)
            return;
        screenWidth = Screen.width;
        screenHeight = Screen.height;

        float viewHeight = uiCamera.orthographicSize * 2;
        float viewWidth = viewHeight * screenWidth / screenHeight;
        float scaleX = viewWidth / designSize.x;
        float scaleY = viewHeight / designSize.y;
        switch (adaptionType)
        {
            case AdaptionType.Width:
                scaleY = scaleX;
                break;
            case AdaptionType.Height:
                scaleX = scaleY;
                break;
        }

        var rect = (RectTransform)transform;
        rect.sizeDelta = designSize;
        rect.localScale = new Vector3(scaleX, scaleY, 1);
    }

    /// <summary>
    /// The fit is made again when the screen size changes.
    /// </summary>
    void Update()
    {
        if (Screen.width != screenWidth || Screen.height != screenHeight)
            ExecAdaption();
    }
}
