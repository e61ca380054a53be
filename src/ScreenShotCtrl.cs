/*
 * Shows the current paragraph as a title and body, and saves a PNG capture of a chosen screen
 * area. DoScreenshot hides the buttons and the global UI and works out the area's pixel rectangle.
 * After the frame renders, it reads the pixels into a PNG and opens the native save dialog through
 * LocalDialog. It writes the chosen file, shows a tip for five seconds and restores the hidden UI.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ScreenShotCtrl : MonoBehaviour
{
    OpenFileName openFileName;
    private Rect targetRect;
    public RectTransform screenShotArea;
    public Transform tipTransform;
    public Button printfButton;
    public Button cancleButton;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI paragraphText;
    // Start is called before the first frame update
    void Start()
    {

        if(tipTransform != null)
        {
            tipTransform.gameObject.SetActive(false);
        }

        ParagraphData.ParagraphObj paragraph = Data.runData.paragraphDict[Director.element.index];
        string paragraphStr = string.Empty;
        // A sentence with a tab becomes the title, and a later one replaces an earlier one. The
        // other sentences get doubled newlines, and each \p becomes a blank line plus a five-space
        // indent; for example, "A\pB" becomes "A\n\n     B".
        foreach (string sentence in paragraph.sentences)
        {
            if (sentence.Contains("\t"))
            {
                this.titleText.text = sentence.Replace("\t", "");
            }
            else
            {
                paragraphStr += sentence.Replace("\n", "\n\n").Replace(@"\p", "\n\n     ");
            }
        }
        this.paragraphText.text = paragraphStr;

        StartCoroutine(Tools.UpdateLayout(this.paragraphText.transform.parent.GetComponent<RectTransform>()));
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void DoScreenshot()
    {
        // Hidden so they are not in the capture; OpenDirectory shows them again.
        this.printfButton.gameObject.SetActive(false);
        this.cancleButton.gameObject.SetActive(false);
        UnityUISingletonDontDes<GlobalSet>.Instance.Close();

        OnShowTexture(this.screenShotArea);

        
    }

    /// <summary>
    /// 显示截图
    /// </summary>
    public void OnShowTexture(RectTransform rect)
    {
        Vector3 screenP = RectTransformUtility.WorldToScreenPoint(Camera.main, rect.gameObject.transform.position);

        CanvasScaler cs = GameObject.Find("Canvas").GetComponent<Canvas>().GetComponent<CanvasScaler>();
        // The scale comes from width alone. Example: a reference width of 1920 on a 960 px screen
        // gives 0.5.
        float scaleFactor = Screen.width / cs.referenceResolution.x;

        // Moves from the pivot to the bottom-left corner. Example: an 800×600 area with pivot
        // (0.5, 0.5) at screen (480, 270) and scale 0.5 gives x 280, y 120, width 400, height 300.
        // sizeDelta matches the real size only when the area's anchors sit at one point.
        float posX = screenP.x - rect.sizeDelta.x * rect.pivot.x * scaleFactor;
        float posY = screenP.y - rect.sizeDelta.y * rect.pivot.y * scaleFactor;
        targetRect = new Rect(posX, posY, rect.sizeDelta.x * scaleFactor, rect.sizeDelta.y * scaleFactor);

        Debug.Log($"x:{ targetRect.x }, y:{ targetRect.y }, width:{ targetRect.width }, height:{ targetRect.height }");

        StartCoroutine(UploadPNG());
    }

    private Vector2 RectTransformToScreenSpace(RectTransform rectTransform)
    {
        Rect rect = rectTransform.rect;
        Vector2 size = rectTransform.sizeDelta;

        rect.x += rectTransform.offsetMin.x * size.x;
        rect.y += rectTransform.offsetMin.y * size.y;
        rect.width += rectTransform.offsetMax.x* size.x;
        rect.height += rectTransform.offsetMax.y * size.y;

        Vector2 scrCoord = Camera.main.WorldToScreenPoint(rectTransform.position);
        scrCoord.x -= rect.width / 2.0f;
        scrCoord.y -= rect.height / 2.0f;

        return scrCoord;
    }

    IEnumerator UploadPNG()
    {
        // Waits until the frame has rendered without the hidden UI. ReadPixels uses a bottom-left
        // origin, which matches the computed rectangle.
        yield return new WaitForEndOfFrame();

        Texture2D mTexture2D = new Texture2D((int)targetRect.width, (int)targetRect.height, TextureFormat.RGB24, false);
        mTexture2D.ReadPixels(new Rect((int)targetRect.x, (int)targetRect.y, (int)targetRect.width, (int)targetRect.height), 0, 0);
        mTexture2D.Apply();
        byte[] bytes = mTexture2D.EncodeToPNG();

        OpenDirectory("png", bytes);
    }

    public void OpenDirectory(string type, byte[] bytes)
    {
        openFileName = new OpenFileName();
        openFileName.structSize = Marshal.SizeOf(openFileName);
        // The dialog filter is a display name, a "\0" separator, then the pattern.
        openFileName.filter = "文件(*." + type + ")" + "\0*." + type + "";
        // The buffer lengths set the longest path and title the dialog can return.
        openFileName.file = new string(new char[256]);
        openFileName.maxFile = openFileName.file.Length;
        openFileName.fileTitle = new string(new char[64]);
        openFileName.maxFileTitle = openFileName.fileTitle.Length;
        openFileName.initialDir = Application.streamingAssetsPath.Replace('/', '\\');//默认路径
        openFileName.title = "选择文件夹";
        openFileName.flags = 0x00000008 | 0x00080000 | 0x00000800;

        if (LocalDialog.GetSFN(openFileName))
        {
            Debug.Log(openFileName.file);
            // The extension is appended to whatever path the dialog returned.
            File.WriteAllBytes((openFileName.file) + "." + type, bytes);
        }
        if(tipTransform != null)//保存成功 打开提示tip
        {
            // The tip shows whenever the file field is not blank after trimming.
            if(openFileName.file.Trim() != "")
            {
                tipTransform.gameObject.SetActive(true);
                tipTransform.Find("Text").GetComponent<TextMeshProUGUI>().text = "图片已经保存至：" + openFileName.file;

                StartCoroutine(HideTip());
            }
            
        }
        // Runs whether or not anything was saved, so the UI always comes back.
        this.printfButton.gameObject.SetActive(true);
        this.cancleButton.gameObject.SetActive(true);
        UnityUISingletonDontDes<GlobalSet>.Instance.Show();
    }

    private IEnumerator HideTip()
    {
        yield return new WaitForSeconds(5);
        tipTransform.gameObject.SetActive(false);
    }
}
