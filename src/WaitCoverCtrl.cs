/*
 * Cover shown while an evaluation runs: enabling it resets the text and the dialog, and repeated
 * clicks open a confirm dialog that can close the cover.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitCoverCtrl : MonoBehaviour
{
    public GameObject waitText;
    public GameObject confirmDialog;

    private int _timesClicked;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnEnable()
    {
        waitText.SetActive(true);
        waitText.GetComponent<Text>().text = "评测中...";
        confirmDialog.SetActive(false);
        // Moving it to the last sibling makes it draw above the other UI under the same parent.
        transform.SetAsLastSibling();
    }

    public void onCutClicked()
    {
        waitText.SetActive(false);
        confirmDialog.SetActive(false);
        _timesClicked = 0;
        gameObject.SetActive(false);

    }

    public void onWaitClicked()
    {
        confirmDialog.SetActive(false);
    }

    public void onClicked()
    {
        _timesClicked++;
        // The seventh click opens the dialog and the count starts again from zero.
        if (_timesClicked > 6)
        {
            confirmDialog.SetActive(true);
            _timesClicked = 0;
        }
    }

}
