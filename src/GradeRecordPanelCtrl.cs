/*
 * Lists past exam records and opens a chosen one for answer review. On enable it fetches records
 * for the mode held in the static modelCode. The look button stays disabled until the list reports
 * a selection, and two top-panel buttons are hidden until OnBackButton restores them.
 * OnLookButtonClicked downloads the selected paper, passes it to ExamNormalManager and loads
 * ExamScene.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class GradeRecordPanelCtrl : MonoBehaviour
{
    public ExamRecordsData recordsData;
    public ExamRecordCtrl recordCtrl;
    public Button lookButton;
    /// <summary>
    /// Static, so whatever value is set before the panel is enabled is shared by every instance and
    /// drives both the fetch and the look check.
    /// </summary>
    public static int modelCode;
    public GameObject examPanelObj;

    // Start is called before the first frame update
    void Start()
    {
    }

    private void OnEnable()
    {
        Init(modelCode);
        lookButton.interactable = false;
        lookButton.transform.Find("Image").gameObject.SetActive(true);
        // Assigned rather than added, so each enable replaces the earlier handler. The look
        // button's "Image" child is visible exactly while the button is disabled.
        recordCtrl.toggleCallBack = (b) =>
        {
            if (b)
            {
                lookButton.interactable = true;
                lookButton.transform.Find("Image").gameObject.SetActive(false);
            }
            else
            {
                lookButton.interactable = false;
                lookButton.transform.Find("Image").gameObject.SetActive(true);
            }
        };
        // GameObject.Find returns only active objects, so Canvas/BG/TopPanel must be active here
        // and in OnBackButton.
        GameObject.Find("Canvas/BG/TopPanel").GetComponent<TopPanleCtrl>().examButtonRect.gameObject.SetActive(false);
        GameObject.Find("Canvas/BG/TopPanel").GetComponent<TopPanleCtrl>().simulationButtonRect.gameObject.SetActive(false);
    }
    // Update is called once per frame
    void Update()
    {
    }

    public void Init(int index)
    {
        StartCoroutine(
            WebTools.GetHistoryExamRecord(
                index,
                (str, b) =>
                {
                    Debug.Log("获取历史记录: " + str);
                    // On a false flag only the log runs, and the list keeps whatever it showed
                    // before.
                    if (b)
                    {
                        recordsData = JsonUtility.FromJson<ExamRecordsData>(str);
                        recordCtrl.Init(recordsData,index);
                    }
                }
            )
        );
    }

    /// <summary>
    /// 查看按钮
    /// </summary>
    public void OnLookButtonClicked()
    {
        if (recordCtrl.GetSelectedItem() != null)
        {
            // In mode 0 an untaken paper shows a tip and stops here; in other modes untaken papers
            // can be opened as well.
            if (!recordCtrl.GetSelectedItem().GetIsTest()&& modelCode==0)
            {
                TipPanelInstance.Instance?.SetContent("系统提示", "还未做过该试卷，请考试后在查看。", () =>
                  {
                      TipPanelInstance.Instance.HideTipPanel();
                  }, () =>
                  {
                  });
                return;
            }

            ExamManagerBase.Instance.isLookAnswer = true;
            StartCoroutine(WebTools.GetTestedPaper(recordCtrl.GetSelectedItem().GetRecordData().paper_id, (str, b) =>
            {
                if (b)
                {
                    ExamNormalManager.Get.paperName = recordCtrl.GetSelectedItem().GetRecordData().paper_name;
                    // The scene changes only when LoadTestedPaper returns true; both failure paths
                    // show a tip and stay on this panel.
                    if (ExamNormalManager.Get.LoadTestedPaper(str))
                    {
                        SceneManager.LoadScene("ExamScene");
                    }
                    else
                    {
                        Debug.Log("请重试");
                        TipPanelInstance.Instance?.SetContent("系统提示", "初始化试卷失败，请重试。", () =>
                          {
                              TipPanelInstance.Instance.HideTipPanel();
                          }, () =>
                          {
                          });
                    }
                }
                else
                {
                    Debug.Log("请重试: " + str);
                    TipPanelInstance.Instance?.SetContent("系统提示", "获取试卷信息失败，请重试。", () =>
                      {
                          TipPanelInstance.Instance.HideTipPanel();
                      }, () =>
                      {
                      });
                }
            }));
        }
    }

    public void OnBackButton()
    {
        gameObject.SetActive(false);
        GameObject.Find("Canvas/BG/TopPanel").GetComponent<TopPanleCtrl>().examButtonRect.gameObject.SetActive(true);
        GameObject.Find("Canvas/BG/TopPanel").GetComponent<TopPanleCtrl>().simulationButtonRect.gameObject.SetActive(true);
        // After restoring the two buttons, switches the top panel back to its exam tab.
        GameObject.Find("Canvas/BG/TopPanel").GetComponent<TopPanleCtrl>().onExamButtonClicked();
    }

}
