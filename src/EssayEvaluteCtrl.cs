/*
 * Drives the essay evaluation screen in two modes chosen by EssayEvaluteManager.isLookAnswer.
 * Writing mode counts down from the exam's estimated time and submits automatically at zero.
 * Answer mode shows the saved answer and hides the writing panes. Submitting sends the typed essay
 * to SingsoundEssayEvalute, decrements the engine count and, on success, stores the result through
 * EssayEvaluteManager.SetDSScore and shows the score pane. The essay can also be filled by OCR: an
 * image from a desktop file dialog, the gallery or the camera is encoded, sent to OCREngine_Ifly,
 * and the recognised words are joined into inputField.
 */
using SFB;
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EssayEvaluteCtrl : MonoBehaviour
{
   /// <summary>
   /// Display names for the dropdown built by InitDropdown, each paired with a code string; in this
   /// class only the keys are read.
   /// </summary>
   private Dictionary<string, string> keys = new Dictionary<string, string>()
    {
        { "自定义","0000"},
        { "小学","pri000000"},
        { "初中","jun000000"},
        { "高中","sen000000"},
        { "成人","adu000000"}
    };

   /// <summary>
   /// Punctuation tokens that SetinputField attaches to the previous word without a space.
   /// </summary>
   private List<string> keyList = new List<string>()
   {
       ",",".","!","?",":",";","\'","\""
   };

    public TextMeshProUGUI titleText;
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI timeTitleText;
    public TextMeshProUGUI essayText;
    public TextMeshProUGUI essayText_anwser;
    public TMP_InputField titleInput;

    public GameObject okBtn;

    public GameObject clearBlocker;

    public GameObject essayPane;
    public GameObject scorePane;
    public GameObject answerPane;

    public GameObject androidPane;

    public TMP_InputField inputField;

    public TMP_Dropdown typeDropdown_essay;

    /// <summary>
    /// Seconds remaining; Update counts it down.
    /// </summary>
    float allTime;

    private void Start()
    {
        // The time label and okBtn follow the mode: "用时" (time used) when viewing answers, "剩余时间"
        // (time remaining) otherwise.
        SetButton(EssayEvaluteManager.Get.isLookAnswer);
        clearBlocker.SetActive(false);
        androidPane.SetActive(false);
        if (!EssayEvaluteManager.Get.isLookAnswer)
        {
            allTime = EssayEvaluteManager.Get.ExamConstanData.estimatedTime;

            titleInput.text = Tools.GetExamTitle(EssayEvaluteManager.Get.ExamConstanData.single.title) + "\n\n";

            typeDropdown_essay.gameObject.SetActive(false);

        }
        else
        {
            essayPane.SetActive(false);
            scorePane.SetActive(false);

            // Answer mode builds fresh result data from the saved user answers instead of running
            // a new evaluation.
            EssayEvaluteManager.Get.essayEvaluteData = new EssayEvalute.EssayEvaluteData();

            EssayEvaluteManager.Get.essayEvaluteData.response = EssayEvaluteManager.Get.ExamConstanData.userEssayAnswers;
            
            essayText_anwser.text = Tools.GetExamTitle(EssayEvaluteManager.Get.ExamConstanData.single.title);
            StartCoroutine(Tools.UpdateLayout(essayText_anwser.transform.parent.GetComponent<RectTransform>()));
            answerPane.SetActive(true);
            timeTitleText.text = "";
            timeText.text = "";
        }

    }

    void InitDropdown()
    {
        typeDropdown_essay.options.Clear();
        foreach (var item in keys.Keys)
        {
            TMP_Dropdown.OptionData optionData = new TMP_Dropdown.OptionData();
            optionData.text = item;
            typeDropdown_essay.options.Add(optionData);
        }
        typeDropdown_essay.value = 0;
        typeDropdown_essay.captionText.text = typeDropdown_essay.options[0].text;
    }

    /// <summary>
    /// Example: allTime 125.4 shows "02:05". At 0 this calls OnSubmitButtonClicked, which sets
    /// isLookAnswer, so the early return prevents repeated submits.
    /// </summary>
    private void Update()
    {
        if (EssayEvaluteManager.Get.isLookAnswer)
            return;
        if (allTime > 0)
        {

            allTime -= Time.deltaTime;
            int time = (int)allTime;
            int time1 = time % 60;
            int time2 = time / 60;

            timeText.text = time2.ToString("00") + ":" +
                           time1.ToString("00");
        }
        else
        {
            OnSubmitButtonClicked();
        }
        
    }

    public void OnBackButtonClicked()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene("AppMain");
    }

    /// <summary>
    /// The blocker covers the UI until the request returns. spendtime is the estimated time minus
    /// what remains, e.g. 1800 - 600 = 1200. On success the engine count is decremented and
    /// reloaded before the scores appear; on failure a dialog shows the error code. isLookAnswer is
    /// set before the request, so the timer stops in either case.
    /// </summary>
    public void OnSubmitButtonClicked()
    {
        clearBlocker.SetActive(true);
        EssayEvaluteManager.Get.isLookAnswer = true;
        int spendtime = (int)(EssayEvaluteManager.Get.ExamConstanData.estimatedTime - allTime);

        SingsoundEssayEvalute.Get.StartDSRecorded(inputField.text.Trim(), EssayEvaluteManager.Get.ExamConstanData.topicID.ToString(),spendtime, (data) =>
        {
            Singleton<SingsoundEssayEvaluteManager>.Instance.EngineCount--;
          StartCoroutine(  Singleton<SingsoundEssayEvaluteManager>.Instance.LoadEngineCount(false,()=>
            {
                clearBlocker.SetActive(false);
                EssayEvaluteManager.Get.SetDSScore(data);
                essayPane.SetActive(false);
                scorePane.gameObject.SetActive(true);
                timeText.text = spendtime.ToString();
                SetButton(true);
            }));
        }, (str) =>
        {
            clearBlocker.SetActive(false);
            CoreEngine.Get.ConfirmDialog("评测失败，错误代码：" + str, () =>
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, () =>
            {
            });
        });
    }

    void SetButton(bool value)
    {
        timeTitleText.text = value ? "用时" : "剩余时间";
        okBtn.SetActive(value);
    }

    /// <summary>
    /// 获取题目
    /// </summary>
    public void OnButtonClicked()
    {
        // Refused when no evaluations remain; otherwise the download panel under Canvas loads the
        // essay topic by topicID.
        if (Singleton<SingsoundEssayEvaluteManager>.Instance.EngineCount <= 0)
        {
            CoreEngine.Get.ConfirmDialog("您的作文评测次数已用完", () =>
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, () =>
            {
            });
        }
        else
        {
            Exam_DownLoadAssetsCtrl downLoadAssetsCtrl = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
            downLoadAssetsCtrl.InitSlider();
            downLoadAssetsCtrl.gameObject.SetActive(true);
            downLoadAssetsCtrl.LoadEssayTitleExam(null, EssayEvaluteManager.Get.ExamConstanData.topicID.ToString());
        }
        
    }

    /// <summary>
    /// Asks for confirmation before OCR replaces non-empty input; an empty field goes straight to
    /// StartImage.
    /// </summary>
    public void SelectImage()
    {

        if (inputField.text != string.Empty)
        {
            CoreEngine.Get.ConfirmDialog("识别图片会清空当前输入的内容，是否继续？", () =>
            {
                StartImage();
                CoreEngine.Get.confirmDialog.SetActive(false);
            }, () =>
            {
                CoreEngine.Get.confirmDialog.SetActive(false);
            },true);
        }
        else
        {
            StartImage();
        }
        
       
    }

    /// <summary>
    /// Desktop path: one png, jpg or jpeg file is decoded, scaled to fit 512x512 and sent as JPEG
    /// at quality 100. A cancelled dialog or an undecodable file only logs.
    /// </summary>
    void StartImage()
    {

        ExtensionFilter[] extensions = new[] {
                new ExtensionFilter("Image Files", "png", "jpg", "jpeg" )};
        string[] paths = StandaloneFileBrowser.OpenFilePanel("选择一张图片", "", extensions, false);

        if (paths.Length > 0 && File.Exists(paths[0]))
        {
            byte[] bytes = File.ReadAllBytes(paths[0]);
            Texture2D texture = new Texture2D(2, 2);
            bool isImage = texture.LoadImage(bytes);
            if (isImage == false)
            {
                Debug.Log("无法加载图片。");
                return;
            }
            byte[] resizeBytes = ResizeTexture(texture, 512, 512).EncodeToJPG(100);
            OpenImage(resizeBytes);
        }
    }

    /// <summary>
    /// Mobile path: isFile chooses the gallery, otherwise the camera. Both close androidPane, load
    /// the image at a maximum size of 512 and send it as PNG; a null path or a failed load just
    /// returns.
    /// </summary>
    public void OnAndroidButton(bool isFile)
    {
        if (isFile)
        {
            NativeGallery.GetImageFromGallery((path) =>
            {
                androidPane.SetActive(false);
                if (path == null)
                    return;

                Texture2D texture2D = NativeGallery.LoadImageAtPath(path, 512, false, true, false);
                if (texture2D == null)
                {
                    Debug.Log("加载图片失败");
                    return;
                }

                byte[] resizeBytes = texture2D.EncodeToPNG();

                OpenImage(resizeBytes);
            }, "选择一张图片", "image/*");
        }
        else
        {
            NativeCamera.TakePicture((path) =>
            {
                androidPane.SetActive(false);
                Debug.Log("Image path: " + path);
                if (path != null)
                {
                    // Create a Texture2D from the captured image
                    Texture2D texture = NativeCamera.LoadImageAtPath(path, 512, false,true,false);
                    if (texture == null)
                    {
                        Debug.Log("Couldn't load texture from " + path);
                        return;
                    }
                    OpenImage(texture.EncodeToPNG());
                }
            },512,true);
        }
        
    }

    /// <summary>
    /// On success the OCR JSON is parsed into inputField; on failure a retry dialog shows the
    /// returned text.
    /// </summary>
    void OpenImage(byte[] vs)
    {
        StartCoroutine(OCREngine_Ifly.Get.Start(vs, (b, data) =>
        {
            if (b)
            {
                SetinputField(JsonUtility.FromJson<JsonClass_IflyOCR.Data_OCR>(data));
          
            }
            else
            {
                CoreEngine.Get.ConfirmDialog("识别失败，请重试\n" + data, () =>
                {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, () =>
                {
                });
            }
        }));
    }

    /// <summary>
    /// Joins words with spaces and ends each line with "\n". A punctuation token first trims the
    /// trailing whitespace, so "Hello", "," and "world" give "Hello, world".
    /// </summary>
    void SetinputField(JsonClass_IflyOCR.Data_OCR data)
    {
        string resultStr = string.Empty;
        foreach (var block in data.block)
        {
            foreach (var line in block.line)
            {
                foreach (var word in line.word)
                {
                    if (keyList.Contains(word.content))
                    {
                        resultStr = resultStr.TrimEnd();
                    }
                    resultStr += word.content+" ";
                }
                resultStr = resultStr.TrimEnd()+ "\n";
            }
        }
        Debug.Log(resultStr);
        inputField.text = resultStr;
    }
    /// <summary>
    /// 适应
    /// </summary>
    Texture2D ResizeTexture(Texture2D source, int maxWidth, int maxHeight)
    {
        // 获取原始宽度和高度
        int originalWidth = source.width;
        int originalHeight = source.height;

        // 计算缩放比例
        float widthRatio = (float)maxWidth / originalWidth;
        float heightRatio = (float)maxHeight / originalHeight;
        // Fits the image inside the box while keeping its aspect ratio and never enlarges it, e.g.
        // 2048x1024 gives min(0.25, 0.5) = 0.25, so 512x256, while 300x200 keeps a ratio of 1.
        float ratio = Mathf.Min(1f, Mathf.Min(widthRatio, heightRatio)); // 确保不会放大

        // 计算新的宽度和高度
        int newWidth = Mathf.RoundToInt(originalWidth * ratio);
        int newHeight = Mathf.RoundToInt(originalHeight * ratio);

        // 创建一个临时的RenderTexture，用于缩放
        RenderTexture rt = RenderTexture.GetTemporary(newWidth, newHeight);
        // ReadPixels copies from the active render target, so rt must be active before the copy;
        // it is cleared and released afterwards.
        RenderTexture.active = rt;

        // 使用Graphics.Blit缩放纹理
        Graphics.Blit(source, rt);

        // 创建一个新的Texture2D对象，大小为缩放后的尺寸
        Texture2D resizedTexture = new Texture2D(newWidth, newHeight, TextureFormat.RGB24, false);

        // 将RenderTexture的内容复制到新的Texture2D对象中
        resizedTexture.ReadPixels(new Rect(0f, 0f, newWidth, newHeight), 0, 0);
        resizedTexture.Apply();

        // 清除活动的RenderTexture
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rt);

        return resizedTexture;
    }
}
