/*
 * Shows the error panel and appends each message on a new line; messages accumulate until the text
 * is changed elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorPanelCtrl : MonoBehaviour
{
    public Text errorText;

    public void ShowError(string pErrorMessage)
    {
        gameObject.SetActive(true);
        errorText.text = errorText.text + "\n" + pErrorMessage;


        Debug.Log(pErrorMessage);
    }

    public void onErrorButtonClicked()
    {
        gameObject.SetActive(false);
    }
}
