/*
 * Plays a zoom effect on an area. ShowArea swaps the map and UI cameras for a dedicated
 * orthographic camera, pans and zooms it to a target and back. Then it restores the normal cameras
 * and runs the callback.
 */
using UnityEngine;
using DG.Tweening;
/// <summary>
/// 摄像机控制类
/// </summary>
public class TWCamera : MonoBehaviour
{
    /// <summary>
    /// 背景摄像机
    /// </summary>
    public GameObject mapcam;
    /// <summary>
    /// UI摄像机
    /// </summary>
    public GameObject UIcam;
    /// <summary>
    /// 冲击摄像机
    /// </summary>
    public Camera cam;
    /// <summary>
    /// 飞机位置
    /// </summary>
    public Transform t1;



    private void OnEnable()
    {
    }

    /// <summary>
    /// 获得区域摄像头
    /// </summary>
    /// <param name="pos1"></param>
    /// <param name="action"></param>
    public void ShowArea(Transform pos1,System.Action action=null)
    {
        mapcam.SetActive(false);
        UIcam.SetActive(false);
        // Each call starts from size 5 at (0,1,0), and both sequences return there.
        cam.orthographicSize = 5;
        cam.transform.position = Vector3.up;
        cam.gameObject.SetActive(true);
        Sequence sequence = DOTween.Sequence();
        Sequence move = DOTween.Sequence();
        // The zoom and the move run in parallel, each 2 s out and 2 s back. The move's callback
        // fires after about 4 s, deactivates this component's object, re-enables the map and UI
        // cameras, and invokes the action.
        sequence.Append(cam.DOOrthoSize(1.5f, 2f));
        sequence.Append(cam.DOOrthoSize(5f, 2f));
        move.Append(cam.transform.DOMove(pos1.position, 2f));
        move.Append(cam.transform.DOMove(Vector3.up, 2f));
        move.AppendCallback(() =>
        {
            gameObject.SetActive(false);
            mapcam.SetActive(true);
            UIcam.SetActive(true);
            action?.Invoke();
        });

    }
}
