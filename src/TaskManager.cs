/*
 * Chooses which task view to show each time the object is enabled. If a course list is already
 * loaded, the book pane is shown; otherwise one of two plan panes is shown, chosen by the shared
 * Data.taskConfig value (2 or 1). The button flips that value, redraws the panes at once, then
 * stores the new choice through WebTools.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaskManager : MonoBehaviour
{
    public GameObject taskPane;
    public GameObject newTaskPane;
    public GameObject bookPane;
    public GameObject loadingPane;

    public Button button;

    private void OnEnable()
    {
        CircleMamager.Get.ChangeCircle(CircleType.TASK);
        newTaskPane.SetActive(false);
        taskPane.SetActive(false);
        bookPane.SetActive(false);
        button.gameObject.SetActive(false);
        // A null or empty course list falls through to the plan panes.
        if (Data.taskCourseList != null &&  Data.taskCourseList.Count > 0)
        {
            bookPane.SetActive(true);
        }
        else
        {
            loadingPane.SetActive(true);
            // A negative value means no config is held yet. 2 is stored as the default before the
            // request, and InitPane reads Data.taskConfig only once the request's callback runs.
            if (Data.taskConfig < 0)
            {
                Data.taskConfig = 2;
                StartCoroutine(WebTools.GetPlanConfig(() =>
                {
                    InitPane(Data.taskConfig);
                }));
            }
            else
            {
                InitPane(Data.taskConfig);
            }
        }
    }

    private void Start()
    {
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            // Any value other than 2, including 1, switches to 2; only 2 switches to 1.
            if (Data.taskConfig == 2)
            {
                Data.taskConfig = 1;
            }
            else
            {
                Data.taskConfig = 2;
            }
            InitPane(Data.taskConfig);
            // The panes are already redrawn above, so the new view does not wait on this request.
            StartCoroutine(WebTools.SetPlanConfig(Data.taskConfig, () =>
            {
                 
            }));
        });
    }

    private void InitPane(int config)
    {
        button.gameObject.SetActive(true);
        // Values other than 1 or 2 leave both plan panes as they were and only show the button.
        if (config == 2)
        {
            taskPane.SetActive(true);
            newTaskPane.SetActive(false);
            button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "开启AI学习计划"; ;
        }
        else if (config == 1)
        {
            taskPane.SetActive(false);
            newTaskPane.SetActive(true);
            button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "开启校内学习计划"; ;
        }
    }

    public void SetCoursePane()
    {
        newTaskPane.SetActive(false);
        taskPane.SetActive(false);
        bookPane.SetActive(true);
        button.gameObject.SetActive(false);
    }
}
