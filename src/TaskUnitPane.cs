/*
 * Groups a set of task items under collapsible unit headings. Init sorts the items by unit, clones
 * a heading and a container for each distinct unit, and moves each item into its unit's container.
 * Clicking a heading toggles its container and rebuilds the layout of this pane and of the task
 * panel.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TaskUnitPane : MonoBehaviour
{
    public GameObject textObj;
    public GameObject taskObj;
    private List<TaskItem> pTaskItems;

    private List<GameObject> textObjs;
    private List<GameObject> taskObjs;

    public void Init(List<TaskItem> taskItems)
    {
        InitObj();
        InitList();

        // Sorting makes equal units adjacent, so one pass that opens a new heading whenever the
        // unit changes gives one heading per unit. E.g. units B, A, B become A, B, B and produce
        // two headings.
        pTaskItems = (from mo in taskItems orderby mo.taskStructObj.unit select mo).ToList();

        string unit = "";
        Transform trans = null;
        foreach (var item in pTaskItems)
        {
            if (unit != item.taskStructObj.unit)
            {
                unit = item.taskStructObj.unit;
                GameObject textobj = Instantiate(textObj, this.transform);
                textObjs.Add(textobj);
                textobj.SetActive(true);
                textobj.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = unit;
                
                trans = Instantiate(taskObj, this.transform).transform;
                trans.gameObject.SetActive(true);
                taskObjs.Add(trans.gameObject);
                SetButton(textobj, trans.gameObject);

                // The check covers the whole item list, not just this unit, so when it holds,
                // every container is toggled closed right after it is created.
                if (Tools.isTaskOver(pTaskItems))
                {
                    onButttonClicked(textobj.GetComponentInChildren<Button>(), trans.gameObject);
                }
            }
            // Items are moved into the current unit's container, not cloned.
            item.transform.SetParent(trans);
        }

        StartCoroutine(Tools.UpdateLayout(this.GetComponent<RectTransform>()));
    }

    private void SetButton(GameObject pTextObj, GameObject pTaskObj)
    {
        var button = pTextObj.GetComponentInChildren<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            onButttonClicked(button, pTaskObj);
        });
    }

    private void onButttonClicked(Button button, GameObject pTaskObj)
    {
        // The button's rotation marks whether the container is open or closed.
        pTaskObj.SetActive(!pTaskObj.activeSelf);
        if (pTaskObj.activeSelf)
        {
            button.transform.rotation = new Quaternion(0, 0, 0, button.transform.rotation.w);
        }
        else
        {
            button.transform.rotation = new Quaternion(0, 0, 180, button.transform.rotation.w);
        }
        StartCoroutine(Tools.UpdateLayout(this.GetComponent<RectTransform>(), () =>
        {
            PageManager.Get.taskPanel.GetComponentInChildren<TaskPanel>().UpdateLayout();
        }));
    }

    private void InitObj()
    {
        textObj.SetActive(false);
        taskObj.SetActive(false);
    }

    /// <summary>
    /// Destroys the heading and container clones from an earlier Init; both lists are created on
    /// first use.
    /// </summary>
    private void InitList()
    {
        if (textObjs == null)
        {
            textObjs = new List<GameObject>();
        }
        for (int i = 0; i < textObjs.Count; i++)
        {
            Destroy(textObjs[i]);
        }
        textObjs.Clear();
        if (taskObjs == null)
        {
            taskObjs = new List<GameObject>();
        }
        for (int i = 0; i < taskObjs.Count; i++)
        {
            Destroy(taskObjs[i]);
        }
        taskObjs.Clear();
    }
}
