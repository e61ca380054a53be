/*
 * Shows a live webcam feed on this object's RawImage. Enabling the object starts the static
 * WebCamTexture. Disabling it stops the feed, restores the original texture and drops the
 * reference, so the next start builds a new texture and reloads the device list. Rotate and zoom
 * act only while isVideo is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CameraCtrl : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares it; null means no feed has been built since the last stop.
    /// </summary>
    private static WebCamTexture frontCam;
    private WebCamDevice[] devices;
    /// <summary>
    /// Position in devices, which SwitchDevices advances.
    /// </summary>
    private int deviceId;

    private Texture origTexture;
    private bool isVideo;
    private RectTransform rectTransform;
    private float rotationZ;

    public GameObject cameraRawParent;
    public Image WebcamButton;
    public Image RotateButton;
    public Slider cameraSlider;
    public GameObject errorText;
    public GameObject rotateButton;
    public GameObject CameraSlider;
    public TutorialPanel tutorialPanel;
    public GameObject cameraMaskImage;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        rotationZ = 0;
    }
    // Update is called once per frame
    void Update()
    {
    }
    void OnEnable()
    {
        StartWebcam();
    }
    void OnDisable()
    {
        StopWebcam();
        CameraSlider.SetActive(false);
    }
    public void SwitchToWebcam()
    {
        // Toggling the object runs OnEnable or OnDisable, which start or stop the feed.
        if (frontCam == null || !frontCam.isPlaying)
        {
            this.gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
    public void SwitchDevices()
    {
        // With two devices, id 0 becomes 1 and switches the feed; id 1 becomes 2, which resets to
        // 0 and hides the camera parent instead.
        deviceId++;
        if (deviceId < devices.Length)
        {
            frontCam.Stop();
            frontCam.deviceName = devices[deviceId].name;
            GetComponent<RawImage>().texture = frontCam;
            frontCam.Play();
        }
        else
        {
            deviceId = 0;
            cameraRawParent.SetActive(false);
        }
    }
    /// <summary>
    /// Zoom per slider unit. With scale 1 and the slider at 0.6, onCameraSliderValueChanged scales
    /// to 1.6.
    /// </summary>
    public float scale = 1;
    // 启动

    public void StartWebcam()
    {

        if (frontCam == null)
        {
            frontCam = new WebCamTexture();
            // The original texture is captured only on the first start after a stop, so StopWebcam
            // can put it back.
            origTexture = GetComponent<RawImage>().texture;
            devices = WebCamTexture.devices;
            deviceId = 0;
        }

        // With no device, the mask image covers the view and no feed starts.
        if (devices.Length > 0)
        {
            frontCam.deviceName = devices[deviceId].name;
            GetComponent<RawImage>().texture = frontCam;
            frontCam.Play();

            RotateButton.sprite = Resources.Load<Sprite>("Games/App/AICameraButton-04");
            // 初始化 Slider
            cameraSlider.value = 0f;

            isVideo = true;
            cameraMaskImage.SetActive(false);
        }
        else
        {
            cameraMaskImage.SetActive(true);
        }
        WebcamButton.sprite = Resources.Load<Sprite>("Games/App/AICameraButton-02");
    }

    public void StopWebcam()
    {
        // Setting frontCam to null after stopping makes the next StartWebcam build a new texture.
        frontCam.Stop();
        GetComponent<RawImage>().texture = origTexture;
        frontCam = null;
        WebcamButton.sprite = Resources.Load<Sprite>("Games/App/AICameraButton-01");

        RotateButton.sprite = Resources.Load<Sprite>("Games/App/AICameraButton-03");

        errorText.SetActive(false);
        isVideo = false;
    }

    public void TakePhoto()
    {
        // Pausing freezes the current frame on screen; nothing is saved here.
        frontCam.Pause();
    }

    public void onRotateButtonClicked()
    {
        if (isVideo)
        {
            rotationZ += 90;
            // Rotation cycles 0, 90, 180, 270 and then back to 0.
            if (rotationZ >= 360)
                rotationZ = 0;

            Vector3 temp = new Vector3(0, 0, rotationZ);
            rectTransform.rotation = Quaternion.Euler(temp);

        }
    }

    public void onCameraSliderValueChanged()
    {
        if (isVideo)
        {
            float tempScale = 1 + scale * cameraSlider.value;
            rectTransform.localScale = new Vector3(tempScale, tempScale, 1);
        }
    }

    public void Enlargement()
    {
        // The slider moves in steps of 0.2, and each step applies the new zoom at once.
        if (cameraSlider.value < 1)
        {
            cameraSlider.value += 0.2f;
            onCameraSliderValueChanged();
        }

    }

    public void Shrink()
    {
        if (cameraSlider.value > 0.2)
        {
            cameraSlider.value -= 0.2f;
            onCameraSliderValueChanged();
        }

    }

}
