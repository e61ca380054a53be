/*
 * Runs a portrait-capture panel. Enabling it resets the buttons and shows any portrait already
 * held in WebTools.UserPortrait. DoOpenCamera asks for webcam permission and streams the first
 * camera into image_userIcon. The OK button turns screenShotArea into a rectangle of screen
 * pixels, and UploadPNG copies that region of the rendered frame, stops the camera, stores the
 * texture and uploads its PNG bytes, then sets the buttons and tip text from the result. Capture
 * uses webCam, so the camera must have been opened first. OpenDirectory, a separate helper, writes
 * bytes to a path picked in a native file dialog.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class HeadportraitPanelCtrl : MonoBehaviour
{
    /// <summary>
    /// Null until OpenCamera finds a device; it is stopped when the user gives up or after a
    /// capture.
    /// </summary>
    WebCamTexture webCam;
    public RawImage userImage;
    public RawImage image_userIcon;
    public TextMeshProUGUI tipText;
    public GameObject takePhotoButtonObj;
    public GameObject okButtonObj;
    public GameObject exitButtonObj;
    public GameObject waitButtonObj;
    public RectTransform screenShotArea;

    private OpenFileName openFileName;

    /// <summary>
    /// Screen-pixel rectangle set by OnShowTexture and read by UploadPNG in the same capture.
    /// </summary>
    Rect targetRect;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Returns to the pre-camera state: the preview is hidden, take-photo and give-up are shown,
    /// and OK and exit are hidden. A stored portrait is shown again, so reopening the panel keeps
    /// the last photo.
    /// </summary>
    private void OnEnable()
    {
        image_userIcon.transform.parent.gameObject.SetActive(false);
        takePhotoButtonObj.SetActive(true);
        okButtonObj.SetActive(false);
        exitButtonObj.SetActive(false);
        waitButtonObj.SetActive(true);
        if (WebTools.UserPortrait != null)
        {
            userImage.texture = WebTools.UserPortrait;
        }
    }

    public void DoOpenCamera()
    {
        StartCoroutine(OpenCamera());
    }

    /// <summary>
    /// 放弃拍照按钮触发
    /// </summary>
    public void OnWaitButtonClicked()
    {
        // Deactivating and then reactivating mainGroup makes Unity run OnDisable and OnEnable on
        // its active components before this panel closes.
        AppMain.Get.mainGroup.SetActive(false);
        AppMain.Get.mainGroup.SetActive(true);

        // webCam is null if the camera was never opened, so it is only stopped when it exists and
        // is playing.
        if (webCam != null && webCam.isPlaying)
        {
            webCam.Stop();
        }
        PageManager.Get.HeadportraitPanel.SetActive(false);
    }

    /// <summary>
    /// 开始拍照按钮触发
    /// </summary>
    public void OkButtonClicked()
    {
        OnShowTexture(screenShotArea);
    }

    IEnumerator OpenCamera()
    {
        // The yield waits for the permission prompt to finish. If access is denied nothing else
        // happens and the panel keeps its pre-camera state.
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
        if(Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            WebCamDevice[] devices = WebCamTexture.devices;
            if(devices.Length == 0)
            {
                // With no camera, confirming the dialog goes back to the main menu and closes the
                // dialog, while the second callback does nothing.
                CoreEngine.Get.ConfirmDialog("检测到没有摄像头，请检查设备。", delegate {
                    AppMain.Get.mainGroup.SetActive(true);
                    PageManager.Get.ChangePage(Constants.AppPage.MainMenu, false, false);
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, delegate 
                {
                    
                }, false);
            }
            else
            {
                image_userIcon.transform.parent.gameObject.SetActive(true);
                tipText.text = "";
                takePhotoButtonObj.SetActive(false);
                okButtonObj.SetActive(true);

                // Asks the first device for screen-sized frames at 12 fps. The device may deliver
                // a different size.
                webCam = new WebCamTexture(devices[0].name, Screen.width, Screen.height, 12);
                image_userIcon.texture = webCam;
                webCam.Play();
            }
        }
    }

    public void OnShowTexture(RectTransform rect)
    {
        // The area's pivot becomes screen pixels, and offset scales canvas units by width alone.
        // Example: a reference width of 1920 on a 960-wide screen gives 0.5, so a 400-unit area
        // with pivot 0.5 at screen x 480 starts at 480 - 400*0.5*0.5 = 380 and is 200 pixels wide.
        var pivot = RectTransformUtility.WorldToScreenPoint(Camera.main, rect.gameObject.transform.position);
        var scaler = GameObject.Find("Canvas").GetComponent<Canvas>().GetComponent<CanvasScaler>();
        var offset = Screen.width / scaler.referenceResolution.x;

        float x = pivot.x - rect.sizeDelta.x * rect.pivot.x * offset;
        float y = pivot.y - rect.sizeDelta.y * rect.pivot.y * offset;
        targetRect = new Rect(x, y, rect.sizeDelta.x * offset, rect.sizeDelta.y * offset);
        Debug.Log($"x:{targetRect.x}, y:{targetRect.y}, width:{targetRect.width}, height:{targetRect.height}");
        StartCoroutine(UploadPNG());
    }

    IEnumerator UploadPNG()
    {
        // The mask overlay is hidden so it is not captured. WaitForEndOfFrame lets ReadPixels read
        // the finished frame.
        image_userIcon.transform.parent.Find("mask").gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();

        var tex = new Texture2D((int)targetRect.width, (int)targetRect.height, TextureFormat.RGB24, false);
        // ReadPixels copies from the current render target with its origin at the bottom left,
        // which matches the screen coordinates from WorldToScreenPoint. The float rectangle is
        // truncated to whole pixels.
        tex.ReadPixels(new Rect((int)targetRect.x, (int)targetRect.y, (int)targetRect.width, (int)targetRect.height), 0, 0);
        tex.Apply();

        webCam.Stop();

        image_userIcon.transform.parent.Find("mask").gameObject.SetActive(true);
        var bytes = tex.EncodeToPNG();
        // The stored portrait is replaced before the upload result is known.
        WebTools.UserPortrait = tex;

        // A result of 0 counts as success. Any other value shows the retry message and turns
        // take-photo back on.
        if(WebTools.UpdatePortrait(bytes) == 0)
        {
            image_userIcon.transform.parent.gameObject.SetActive(false);
            userImage.texture = WebTools.UserPortrait;
            tipText.text = "<color=green>已完成拍照</color>";
            exitButtonObj.SetActive(true);
            takePhotoButtonObj.SetActive(false);
            okButtonObj.SetActive(false);
            waitButtonObj.SetActive(false);
        }
        else
        {
            tipText.text = "<color=red>上传失败，请重新拍照</color>";
            takePhotoButtonObj.SetActive(true);
            image_userIcon.transform.parent.gameObject.SetActive(false);
            okButtonObj.SetActive(false);
            exitButtonObj.SetActive(true);
        }
    }

    public void OpenDirectory(string type, byte[] bytes)
    {
        // The file and fileTitle buffers are 256 and 64 characters long, and their lengths go into
        // maxFile and maxFileTitle as capacities. The filter holds a description and a pattern
        // separated by a null character.
        openFileName = new OpenFileName();
        openFileName.structSize = Marshal.SizeOf(openFileName);
        openFileName.filter = "文件(*." + type + ")\0*." + type + "";
        openFileName.file = new string(new char[256]);
        openFileName.maxFile = openFileName.file.Length;
        openFileName.fileTitle = new string(new char[64]);
        openFileName.maxFileTitle = openFileName.fileTitle.Length;
        openFileName.initialDir = Application.streamingAssetsPath.Replace('/', '\\');//默认路径  
        openFileName.title = "选择文件夹";
        openFileName.flags = 0x00080000 | 0x00000800 | 0x00000008;
        if (LocalDialog.GetSFN(openFileName))
        {
            Debug.Log(openFileName.file);
            // The chosen path is written with "." and type appended, and an existing file there is
            // overwritten.
            File.WriteAllBytes(openFileName.file + "." + type, bytes);
        }
    }

    IEnumerator GetTexture2d()
    {
        yield return new WaitForEndOfFrame();

        var imageLefTop = image_userIcon.GetComponent<RectTransform>();
        var imageLeftBottom = new Vector2(imageLefTop.anchorMin.x * Screen.width, imageLefTop.anchorMin.y * Screen.height);
        var imageTopRight = new Vector2(imageLefTop.anchorMax.x * Screen.width, imageLefTop.anchorMax.y * Screen.height);




        Texture2D texture2d = new Texture2D((int)(imageTopRight.x-imageLeftBottom.x), (int)(imageTopRight.y - imageLeftBottom.y));

        texture2d.ReadPixels(new Rect(imageLeftBottom.x, imageLeftBottom.y, (int)((imageTopRight.x - imageLeftBottom.x)),(int)( imageTopRight.y - imageLeftBottom.y)), 0, 0, false);
        texture2d.Apply();

        image_userIcon.texture = texture2d;
        byte[] pngbyte = texture2d.EncodeToPNG();
        File.WriteAllBytes(Application.dataPath + "/StreamingAssets/shexiang/" + Time.time + ".jpg", pngbyte);
        webCam.Pause();
    }
}
