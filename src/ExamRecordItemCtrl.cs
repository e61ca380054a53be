/*
 * Shows one exam record as a row in a list. Init stores the record and the paper JSON, then either
 * fills the row through SetContent or marks it as not started on a gray background. SetContent
 * compares the first attempt (begin) with the latest attempt (end). It colors each score green or
 * red against a 60% pass mark and picks arrow sprites for changes in score and time. Other code
 * reads the row back through GetRecordData, GetIsTest and GetPaperJson.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Expects child objects named "Image" beside examIDText, nowScoreText and nowUseTimeText, and an
/// Image component on this object itself. Transform.Find returns null when such a child is missing,
/// and the calls after it then throw.
/// </summary>
public class ExamRecordItemCtrl : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Text examIDText;
    public TextMeshProUGUI typeText;
    public TextMeshProUGUI firstBeginTimeText;
    public TextMeshProUGUI firstUseTimeText;
    public TextMeshProUGUI firstScoreText;
    public TextMeshProUGUI nowBeginTimeText;
    public TextMeshProUGUI nowUseTimeText;
    public TextMeshProUGUI nowScoreText;

    public Sprite redBgSprite;
    public Sprite greenBgSprite;
    public Sprite grayBgSprite;

    public Sprite redCircleSprite;
    public Sprite greenCircleSprite;
    public Sprite redDownSprite;
    public Sprite greenUpSprite;

    public Transform tipTransform;
    public ExamRecordsData.RecordData recordData;
    /// <summary>
    /// Handed in by Init and only returned by GetPaperJson; this class never parses it.
    /// </summary>
    private string newPaperJson;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// With model 1 every record counts as taken; with any other value only is_test == 1 does.
    /// Taken rows move to the top with SetAsFirstSibling, so among them the one initialized last
    /// ends up first. Untaken rows go to the bottom. A null record leaves the row untouched.
    /// </summary>
    public void Init(ExamRecordsData.RecordData rd,string newJson,int model)
    {
        newPaperJson = newJson;
        recordData = rd;
        if (recordData != null)
        {
            examIDText.text = recordData.paper_name;
            typeText.text = recordData.paper_type;
            nowUseTimeText.transform.parent.Find("Image").gameObject.SetActive(false);

            if (model == 1)
            {
                transform.SetAsFirstSibling();
                SetContent();
            }
            else
            {
                if (recordData.is_test == 1)
                {
                    transform.SetAsFirstSibling();
                    SetContent();
                }
                else
                {
                    // Untaken path: every result text is cleared except the "not started" label,
                    // and the status circle and both arrows are hidden.
                    transform.SetAsLastSibling();
                    examIDText.transform.parent.Find("Image").gameObject.SetActive(false);
                    transform.GetComponent<Image>().sprite = grayBgSprite;
                    firstBeginTimeText.text = "未开始";
                    firstScoreText.text = "";
                    firstUseTimeText.text = "";
                    nowBeginTimeText.text = "";
                    nowScoreText.text = "";
                    nowScoreText.transform.parent.Find("Image").gameObject.SetActive(false);
                    nowUseTimeText.text = "";
                    nowUseTimeText.transform.parent.Find("Image").gameObject.SetActive(false);
                }
               
            }
            
        }
    }

    /// <summary>
    /// recordData.begin must be set, because it is read without a check; end may be null.
    /// </summary>
    public void SetContent()
    {
        firstBeginTimeText.text = recordData.begin.test_date;
        nowBeginTimeText.text = recordData.end?.test_date;
        firstUseTimeText.text = recordData.begin.use_time;
        nowUseTimeText.text = recordData.end?.use_time;
        // The pass mark is 60% of the total. With paper_total_score 120 the limit is 72, so 72
        // shows a green "72/120" and 71 a red one. The circle chosen here is replaced by the end
        // score's color whenever an end attempt exists.
        if (recordData.begin.test_score >= recordData.paper_total_score * 0.6)
        {
            firstScoreText.text = "<color=green>" + recordData.begin.test_score + "</color>/" + recordData.paper_total_score;
            examIDText.transform.parent.Find("Image").GetComponent<Image>().sprite = greenCircleSprite;

        }
        else
        {
            firstScoreText.text = "<color=red>" + recordData.begin.test_score + "</color>/" + recordData.paper_total_score;
            examIDText.transform.parent.Find("Image").GetComponent<Image>().sprite = redCircleSprite;

        }
        // An end attempt counts only if it exists and its date is neither null nor whitespace.
        // Otherwise the "now" texts set above are cleared again and their arrows hidden.
        if (recordData.end != null && recordData.end.test_date != null && recordData.end.test_date.Trim() != "")
        {
            // Equal scores get the red down arrow, since only a strict increase shows green.
            if (recordData.end.test_score > recordData.begin.test_score)
            {
                nowScoreText.transform.parent.Find("Image").GetComponent<Image>().sprite = greenUpSprite;

            }
            else
            {
                nowScoreText.transform.parent.Find("Image").GetComponent<Image>().sprite = redDownSprite;

            }
            if (recordData.end.test_score >= recordData.paper_total_score * 0.6)
            {
                nowScoreText.text = "<color=green>" + recordData.end.test_score + "</color>/" + recordData.paper_total_score;
                examIDText.transform.parent.Find("Image").GetComponent<Image>().sprite = greenCircleSprite;

            }
            else
            {
                nowScoreText.text = "<color=red>" + recordData.end.test_score + "</color>/" + recordData.paper_total_score;
                examIDText.transform.parent.Find("Image").GetComponent<Image>().sprite = redCircleSprite;

            }

            nowBeginTimeText.text = recordData.end.test_date;
            nowUseTimeText.text = recordData.end.use_time;
            // use_time values are compared as strings with CompareTo, not parsed as durations. A
            // smaller string, such as "08:30" against "09:10", shows the green up arrow, a larger
            // one the red down arrow, and equal strings hide the arrow.
            if (recordData.end.use_time.CompareTo(recordData.begin.use_time) < 0)
            {
                nowUseTimeText.transform.parent.Find("Image").GetComponent<Image>().sprite = greenUpSprite;

            }
            else if (recordData.end.use_time.CompareTo(recordData.begin.use_time) > 0)
            {
                nowUseTimeText.transform.parent.Find("Image").GetComponent<Image>().sprite = redDownSprite;

            }
            else
            {
                nowUseTimeText.transform.parent.Find("Image").gameObject.SetActive(false);

            }
        }
        else
        {
            nowBeginTimeText.text = "";
            nowScoreText.text = "";
            nowScoreText.transform.parent.Find("Image").gameObject.SetActive(false);
            nowUseTimeText.text = "";
            nowUseTimeText.transform.parent.Find("Image").gameObject.SetActive(false);
        }
    }

    public ExamRecordsData.RecordData GetRecordData()
    {
        return recordData;
    }

    public bool GetIsTest()
    {
        if (recordData.is_test == 1)
        {
            return true;
        }
        return false;
    }

    public string GetPaperJson()
    {
        return newPaperJson;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Coroutine that waits two seconds and converts the mouse position into the local space of
    /// tipTransform's parent using Camera.main. It then shows the tip 70 units below that point.
    /// </summary>
    System.Collections.IEnumerator ShowTip()
    {
        yield return new WaitForSeconds(2);
        Vector2 localpos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(tipTransform.parent.GetComponent<RectTransform>(), Input.mousePosition, Camera.main, out localpos);

        tipTransform.localPosition = new Vector2(localpos.x, localpos.y - 70);
        tipTransform.gameObject.SetActive(true);
    }
}
