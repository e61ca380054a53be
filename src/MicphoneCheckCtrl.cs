/*
 * A UIWidget dialog for checking the microphone: Show sets or hides its title, and StartRecord
 * begins a recording through UseMicrophone that stops on its own after five seconds.
 */
using UnityEngine;
using System.Collections;
using DevionGames.UIWidgets;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(AudioListener))]
public class MicphoneCheckCtrl : UIWidget
{
    [Header("Reference")]
    public Text title;
    public bool autoClose = true;

    bool isRecording = false;
    void Start()
    {
    }

    private void Update()
    {
    }

    public virtual void Show(string title)
    {
        if (this.title != null)
        {
            // A null or empty title hides the title object instead of showing blank text.
            if (!string.IsNullOrEmpty(title))
            {
                this.title.text = title;
                this.title.gameObject.SetActive(true);
            }
            else
            {
                this.title.gameObject.SetActive(false);
            }
        }
        isRecording = false;
        base.Show();
    }

    public void StartRecord() 
    {

        Debug.Log("开始录音");
        UseMicrophone.Instance.Init();
        isRecording = true;
        StartCoroutine(RecordCoroutines());
    }

    IEnumerator RecordCoroutines() 
    {
        // A recording always lasts five seconds from StartRecord.
        yield return new WaitForSeconds(5);
        isRecording = false;
        UseMicrophone.Instance.StopRecord();
    }
}
