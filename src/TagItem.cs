/*
 * Holds one collapsible tag group of TaskItems. Init moves the items into taskPane and writes a
 * "name done/total" label. For the three tag names in unitStrList it sorts the items by unit and
 * builds one filter button per unit. When there are several units, an "all" button is placed
 * first. Clicking a filter highlights it through onTagButton and shows only matching items. Every
 * visibility change rebuilds this layout, then asks TaskPanel to rebuild its own. InitButton must
 * run before InitUnit so that buttons from an earlier Init are destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TagItem : MonoBehaviour
{
    public GameObject activeButton;
    public Button tagButton;
    public GameObject taskPane;
    public TextMeshProUGUI nameText;
    public Sprite sprite;
    public Sprite onSprite;
    /// <summary>
    /// Filter buttons cloned from tagButton. When an "all" button exists it is at index 0.
    /// </summary>
    private List<Button> buttonList;
    public string nameStr;

    private List<string> unitStrList = new List<string>()
    {
        "单词","口语","教材"
    };

    private List<TaskItem> pTaskItems;
    /// <summary>
    /// The currently highlighted button, or null before the first selection.
    /// </summary>
    private Button onButton = null;

    public void Init(string pNameStr, List<TaskItem> taskItems)
    {
        InitButton();
        nameStr = pNameStr;

        if (unitStrList.Contains(nameStr))
        {
            // OrderBy is stable, so items keep their order within a unit. Sorting puts equal units
            // next to each other. For example, units A,B,A become A,A,B, which yields exactly two
            // buttons, A and B.
            pTaskItems = taskItems.OrderBy(mo => mo.taskStructObj.unit).ToList();
            InitUnit();
        }
        else
        {
            pTaskItems = taskItems;
        }
        for (int i = 0; i < pTaskItems.Count; i++)
        {
            pTaskItems[i].transform.SetParent(taskPane.transform);
        }
        InitPlan();
    }

    private void InitUnit()
    {

        // This local shadows the nameStr field and tracks the unit of the previous item.
        string nameStr = "";
        foreach (var item in pTaskItems)
        {
            if (nameStr != item.taskStructObj.unit)
            {
                nameStr = item.taskStructObj.unit;
                Button pButton = Instantiate(tagButton, tagButton.transform.parent);
                pButton.GetComponentInChildren<TextMeshProUGUI>().text = nameStr;
                // The object name is set to the unit so that onUnitButtonClicked can match items
                // by pButton.name.
                pButton.gameObject.name = nameStr;
                pButton.gameObject.SetActive(true);
                pButton.onClick.RemoveAllListeners();
                pButton.onClick.AddListener(() => { onUnitButtonClicked(pButton); });
                buttonList.Add(pButton);
            }
        }

        // An "all" button is added only when there are at least two unit buttons. It is inserted
        // at index 0, which onAllUnitButtonClicked relies on.
        if(buttonList.Count > 1)
        {
            Button pButton = Instantiate(tagButton, tagButton.transform.parent);
            pButton.GetComponentInChildren<TextMeshProUGUI>().text = "全部";
            pButton.gameObject.name = "全部";
            pButton.transform.SetAsFirstSibling();
            pButton.gameObject.SetActive(true);
            pButton.onClick.RemoveAllListeners();
            pButton.onClick.AddListener(() => { onAllUnitButtonClicked(); });
            buttonList.Insert(0, pButton);
        }
        if (buttonList.Count > 0)
        {
            // This only highlights the first button; it does not filter any items.
            onTagButton(buttonList[0]);
        }
    }

    private void onUnitButtonClicked(Button pButton)
    {
        onTagButton(pButton);

        foreach (var item in pTaskItems)
        {
            // Items whose unit differs from the clicked button's name are hidden, and the rest are
            // shown.
            if (pButton.name != item.taskStructObj.unit)
            {
                item.gameObject.SetActive(false);
                continue;
            }
            item.gameObject.SetActive(true);
        }

        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>(), () =>
        {
            PageManager.Get.taskPanel.GetComponentInChildren<TaskPanel>().UpdateLayout();
        }));
    }

    private void onAllUnitButtonClicked()
    {
        onTagButton(buttonList[0]);

        foreach (var item in pTaskItems)
        {
            item.gameObject.SetActive(true);
        }

        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>(), () =>
        {
            PageManager.Get.taskPanel.GetComponentInChildren<TaskPanel>().UpdateLayout();
        }));
    }

    public void onTagButton(Button pButton)
    {
        if(onButton)
        {
            // Reselecting the current button returns early, so nothing is restyled.
            if(onButton == pButton)
            {
                return;
            }
            onButton.GetComponent<Image>().sprite = sprite;
            onButton.GetComponentInChildren<TextMeshProUGUI>().color = Color.black;
        }

        onButton = pButton;
        onButton.GetComponent<Image>().sprite = onSprite;
        onButton.GetComponentInChildren<TextMeshProUGUI>().color = Color.white;
    }

    public void onActiveButtonClicked()
    {
        // Flips the pane's current active state, using the header's arrow object.
        SetTaskPane(!taskPane.active, activeButton);
    }

    public void SetTaskPane(bool isActive,GameObject pButton)
    {
        taskPane.SetActive(isActive);
        // The unit button row is shown or hidden together with the pane.
        tagButton.transform.parent.gameObject.SetActive(isActive);
        if (isActive)
        {
            // The arrow gets one of two fixed rotations, chosen by isActive.
            pButton.transform.rotation = new Quaternion(0, 0, 0, pButton.transform.rotation.w);
        }
        else
        {
            pButton.transform.rotation = new Quaternion(0, 0, 180, pButton.transform.rotation.w);
        }
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>(),() =>
        {
            PageManager.Get.taskPanel.GetComponentInChildren<TaskPanel>().UpdateLayout();
        }));
    }

    private void InitButton()
    {
        if(buttonList == null)
        {
            buttonList = new List<Button>();
        }
        // Destroys buttons left over from a previous Init so that filters do not pile up.
        for (int i = 0; i < buttonList.Count; i++)
        {
            Destroy(buttonList[i].gameObject);
        }
        buttonList.Clear();
    }

    private void InitPlan()
    {
        int btId = 0;

        foreach (var item in pTaskItems)
        {
            // Items whose taskStructObj.code is 1 count as done. For example, 3 such items out of
            // 5 give the label "name 3/5".
            if (item.taskStructObj.code == 1)
            {
                btId++;
            }
        }

        nameText.text = nameStr + " " + btId + "/" + pTaskItems.Count;
    }
}
