/*
 * Open sets the hint text and shows the parent object, and Close hides that parent, so the whole
 * container is shown or hidden together.
 */
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TWWait : MonoBehaviour
{
    public TextMeshProUGUI Text;
    public void Close()
    {
        transform.parent.gameObject.SetActive(false);
    }
    public void Open(string hint)
    {
        Text.text = hint;
        transform.parent.gameObject.SetActive(true);
    }
}
