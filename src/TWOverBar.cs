/*
 * Round result overlay: DataInit shows the local team's bar, and Win or Close show the matching
 * image. Update hides the overlay after 1.5 s and runs the callback that TWTool.Bout stored in
 * _action.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;

public class TWOverBar : MonoBehaviour
{
    public GameObject BlueBar;
    public GameObject RedBar;
    public GameObject Image_Win;
    public GameObject Image_Close;
    GameObject SelfBar;
    public System.Action _action;
    public void DataInit()
    {
        if (TWData.IsTeam(TeamType.blue))
            SelfBar = BlueBar;
        else
            SelfBar = RedBar;
        SelfBar.SetActive(true);
    }


    public void Win()
    {
        gameObject.SetActive(true);
        Image_Close.SetActive(false);
        Image_Win.SetActive(true);
    }
    public void Close()
    {
        gameObject.SetActive(true);
        Image_Win.SetActive(false);
        Image_Close.SetActive(true);
    }

    /// <summary>
    /// The countdown runs only while the overlay is active, and it resets to 1.5 each time it
    /// fires.
    /// </summary>
    float s = 1.5f;
    void Update()
    {
        s -= Time.deltaTime;
        if (s <= 0)
        {
            s = 1.5f;
            _action?.Invoke();
            gameObject.SetActive(false);
        }
    }
}
