/*
 * A Button that shows or hides a highlight object; Reset, run in the editor, picks the first child
 * as that object.
 */
using UnityEngine;
using UnityEngine.UI;

public class TagButton : UnityEngine.UI.Button
{
    [SerializeField] bool isSelect = false;
    [SerializeField] public GameObject select;

    public MyBase panel;
    protected void Reset()
    {
        select = transform.GetChild(0).gameObject;
    }

    public void SelectTag()
    {
        select.SetActive(true);
    }


    public void CancleSelectTag()
    {
        select.SetActive(false);
    }
}
