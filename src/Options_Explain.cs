/*
 * Fills the lettered option labels of a choice layout and hides the C row when C is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
/// <summary>
/// 
/// </summary>
public class Options_Explain : MonoBehaviour
{
    public TextMeshProUGUI A;
    public TextMeshProUGUI B;
    public TextMeshProUGUI C;
    public TextMeshProUGUI D;

    public void Init(string a, string b, string c, string d,bool isColor = false)
    {
        if (isColor)
        {
            InitColor();
        }
        A.text = "A." + a;
        B.text = "B." + b;
        C.text = "C." + c;

        // The Unity null check lets a layout with no D label assigned skip it.
        if (D)
        {
            D.text = "D." + d;
        }

        if (c == null || c == "")
        {
            // The label's grandparent is the whole option row.
            C.transform.parent.parent.gameObject.SetActive(false);
        }
        else
        {
            C.transform.parent.parent.gameObject.SetActive(true);
        }

        // Rebuilds now so the row heights match the new texts in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }

    void InitColor()
    {
        foreach (var item in GetComponentsInChildren<Button>())
        {
            item.GetComponent<Image>().color = new Color(0, 0, 0);
        }
    }
}
