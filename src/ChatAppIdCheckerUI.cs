/*
 * Because of ExecuteInEditMode, Update runs in the editor as well as in play mode, and each frame
 * it checks whether the PhotonServerSettings chat AppId is empty, then shows a red warning or
 * clears the text.
 */
using UnityEngine; 
using UnityEngine.UI;

/// <summary>
/// Uses Editor only event OnValidate to check if AppId setting is set and then informs the user.
/// </summary>
[ExecuteInEditMode]
public class ChatAppIdCheckerUI : MonoBehaviour
{
    public Text Description;


    public void Update()
    {
        if (string.IsNullOrEmpty(Photon.Pun.PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat))
        {
            // Description is optional; without it the check still runs but nothing is shown.
            if (this.Description != null)
            {
                this.Description.text = "<Color=Red>WARNING:</Color>\nPlease setup a Chat AppId in the PhotonServerSettings file.";
            }
        }
        else
        {
            if (this.Description != null)
            {
                this.Description.text = string.Empty;
            }
        }
    }
}
