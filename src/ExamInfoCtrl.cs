using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// 考试部分公用视图控件
/// </summary>
public class ExamInfoCtrl : MonoBehaviour
{
    private static ExamInfoCtrl instance;
    public static ExamInfoCtrl Instance { get => instance; set => instance = value; }

    // 时间控件
    public TextMeshProUGUI timeTitText;
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI timeTitText1;
    public TextMeshProUGUI timeText1;

    // 进度条控件
    public TextMeshProUGUI scheduleText;
    public Image scheduleImage;

    void Awake()
    {
        // The last ExamInfoCtrl to wake becomes the shared instance, so only one should be alive
        // in a scene.
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 展示用时
    /// </summary>
    /// <param name="strTime"></param>
    public void SetClozeTime(string strTime)
    {
        // Replaces the title as well as the value, unlike SetTime, which keeps whatever title is
        // already shown.
        timeTitText.text = "实际用时";
        timeText.text = strTime;
    }

    public void SetClozeText(string timeTitText, string timeText)
    {
        // These parameters shadow the field names, so this. is needed to reach the second pair of
        // text fields.
        this.timeTitText1.text = timeTitText;
        this.timeText1.text = timeText;
    }

    /// <summary>
    /// 结束时展示时间
    /// </summary>
    /// <param name="strTime"></param>
    public void SetEndTime(string strTime)
    {
        timeTitText.text = "用时";
        timeText.text = strTime;
    }

    /// <summary>
    /// 展示时间
    /// </summary>
    /// <param name="strTime"></param>
    public void SetTime(string strTime)
    {
        timeText.text = strTime;
    }

    /// <summary>
    /// 设置进度条
    /// </summary>
    /// <param name="doCount"></param>
    /// <param name="allCount"></param>
    public void SetSchedule(int doCount, int allCount)
    {
        scheduleText.text = doCount + "/" + allCount;
        // With allCount 0 the division gives NaN or infinity rather than throwing; with 3 of 12
        // done the fill is 0.25.
        scheduleImage.fillAmount = (float)doCount / (float)allCount;
    }
}
