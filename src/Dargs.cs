/*
 * Each frame moves _DargBody to the mouse, projecting the screen point onto its own rect plane
 * with the main camera.
 */
using UnityEngine;

public class Dargs : MonoBehaviour
{
    public Transform _DargBody;
    private Vector3 _pos;

    void Start()
    {

    }

    void Update()
    {
        RectTransformUtility.ScreenPointToWorldPointInRectangle(_DargBody.GetComponent<RectTransform>(), Input.mousePosition, Camera.main, out _pos);
        _DargBody.GetComponent<RectTransform>().position = _pos;
    }
}
