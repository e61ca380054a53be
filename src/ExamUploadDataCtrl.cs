/*
 * Shows the state of an exam upload on one panel. SetUploadState activates the panel and shows the
 * uploading, failed or succeeded view for codes 0, 1 and 2. It binds the retry and look-answer
 * buttons to the supplied callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ExamUploadDataCtrl : MonoBehaviour
{
    public GameObject uploadingObj;
    public GameObject uploadErrorObj;
    public GameObject uploadSuccessObj;
    public Button reUploadButton;
    public Button lookAnswerButton;

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetUploadState(int code, Action reUpload = null, Action lookAnswer = null)
    {
        gameObject.SetActive(true);
        // Other codes only activate the panel and leave the three views as they were.
        switch (code)
        {
            case 0:
                uploadingObj.SetActive(true);
                uploadErrorObj.SetActive(false);
                uploadSuccessObj.SetActive(false);
                break;
            case 1:
                uploadingObj.SetActive(false);
                uploadErrorObj.SetActive(true);
                uploadSuccessObj.SetActive(false);
                // Listeners are cleared first so that repeated calls replace the handler rather
                // than add to it; a null callback leaves the button doing nothing.
                reUploadButton.onClick.RemoveAllListeners();
                reUploadButton.onClick.AddListener(() =>
                {
                    reUpload?.Invoke();
                });
                break;
            case 2:
                uploadingObj.SetActive(false);
                uploadErrorObj.SetActive(false);
                uploadSuccessObj.SetActive(true);
                lookAnswerButton.onClick.RemoveAllListeners();
                lookAnswerButton.onClick.AddListener(() =>
                {
                    lookAnswer?.Invoke();
                });
                break;
        }
    }
}
