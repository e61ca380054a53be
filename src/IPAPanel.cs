/*
 * Plays the articulation video for one IPA symbol, with an optional webcam view for comparison.
 * OnEnable reads the symbol code from Tools.loadedFilename, loads the clip, and fills the title
 * and description. It also asks the tutorial panel whether to show itself. Disabling the panel
 * stops the video.
 */
using UnityEngine;
using UnityEngine.UI;

public class IPAPanel : MonoBehaviour
{
    public UnitVideo ipaVideo;
    public GameObject videoMaskImage;
    public Button playButton;
    public GameObject cameraRawParent;
    public CameraCtrl cameraRaw;
    public Text ipaTitle;
    public Text explainText;
    public GameObject rotateButton;
    public GameObject CameraSlider;
    public TutorialPanel tutorialPanel;
    string ipaCode;
    public Image loopButton;

    void Start()
    {
        videoMaskImage.SetActive(false);
        playButton.gameObject.SetActive(true);
        playButton.onClick.RemoveAllListeners();
        playButton.onClick.AddListener(() =>
        {
            ipaVideo.PlayVideo();
        });
    }


    // Update is called once per frame
    void Update()
    {
    }

    void OnEnable()
    {
        tutorialPanel.ShowTutorialPanel();
        // IpaCtrl.onIpaButtonClicked stores the chosen code here before activating this panel.
        ipaCode = Tools.loadedFilename;
        Debug.Log(ipaCode);
        string tempPath = Constants.pathVideoLiveIPAFromResource + ipaCode;
        ipaVideo.LoadClip(tempPath);

        ipaTitle.text = "[" + Constants.ipaChart[ipaCode] + "]";

        explainText.text = Data.GetIPADescription(ipaCode);
    }

    public void SwitchToWebcam()
    {
        // The first press shows the camera, rotate button and slider; later presses cycle through
        // the camera devices.
        if (cameraRawParent.gameObject.activeSelf)
        {
            cameraRaw.SwitchDevices();
        }
        else
        {
            cameraRawParent.gameObject.SetActive(true);
            rotateButton.SetActive(true);
            CameraSlider.SetActive(true);
        }
    }
    public void OnLoopButtonClicked()
    {
        // The sprite is chosen from the state before the flip, so it shows the mode that results.
        if (ipaVideo.player.isLooping)
            loopButton.sprite = Resources.Load<Sprite>("Games/App/AICameraButton-05");
        else
        {
            loopButton.sprite = Resources.Load<Sprite>("Games/App/AICameraButton-06");
        }

        ipaVideo.player.isLooping = !ipaVideo.player.isLooping;
    }
    void OnDisable()
    {
        ipaVideo.StopVideo();
    }

    public void OnQuitbuttoncCilck()
    {
        this.gameObject.SetActive(false);
    }
}
