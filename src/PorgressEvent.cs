using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 学习进度悬浮提示
/// </summary>
public class PorgressEvent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    /// <summary>
    /// 提示窗口
    /// </summary>
    public GameObject winObj;

    public GameObject obj;

    public Canvas canvas;

    /// <summary>
    /// 是否是知识点进度
    /// </summary>
    public bool isKnowlege;

    private TextMeshProUGUI allText;
    private TextMeshProUGUI trueText;
    private TextMeshProUGUI falseText;

    /// <summary>
    /// 进度数据
    /// </summary>
    private LearnProgressData learnProgressData;

    /// <summary>
    /// Tooltip text is filled only after Init has supplied data. The three text fields are looked
    /// up once, by child name, the first time the pointer enters.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (learnProgressData == null)
        {
            return;
        }
        if (!winObj.activeSelf)
        {
            winObj.SetActive(true);
        }
        if (allText == null)
        {
            allText = winObj.transform.Find("AllText").GetComponent<TextMeshProUGUI>();
            trueText = winObj.transform.Find("TrueText").GetComponent<TextMeshProUGUI>();
            falseText = winObj.transform.Find("FalseText").GetComponent<TextMeshProUGUI>();
        }
        if (isKnowlege)
        {
            allText.text = "全部知识点：" + learnProgressData.total1;
            trueText.text = "已学知识点：" + learnProgressData.already1;
            // The unlearned count is derived. For example, a total of 20 with 12 already learned
            // shows 8.
            falseText.text = "未学知识点：" + (learnProgressData.total1 - learnProgressData.already1);
            return;
        }
        // A zero grammar total shows "/" for all three lines instead of 0 counts.
        allText.text = "全部语法点：" + (learnProgressData.total2 == 0 ? "/" : learnProgressData.total2.ToString());
        trueText.text = "已学语法点：" + (learnProgressData.total2 == 0 ? "/" : learnProgressData.already2.ToString());
        falseText.text = "未学语法点：" + (learnProgressData.total2 == 0 ? "/" : (learnProgressData.total2 - learnProgressData.already2).ToString());
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (winObj.activeSelf)
        {
            winObj.SetActive(false);
        }
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    /// <param name="learnProgressData"></param>
    public void Init(LearnProgressData learnProgressData)
    {
        this.learnProgressData = learnProgressData;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }
}
