/*
 * Sorts TaskItems into four collapsible sections by unitType. Each section pairs header
 * textObjs[i] with body taskObjs[i], so both arrays need at least four entries. Sections 0, 1 and
 * 3 pass their items to TaskUnitPane.Init. Section 2 reparents its items directly, and its body is
 * toggled closed when Tools.isTaskOver returns true. A header button toggles its body, rebuilds
 * this layout, then asks TaskPanel to rebuild its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TaskBookPane : MonoBehaviour
{
    public GameObject[] textObjs;
    public GameObject[] taskObjs;

    private List<TaskItem> taskItems1;
    private List<TaskItem> taskItems2;
    private List<TaskItem> taskItems3;
    private List<TaskItem> taskItems4;

    /// <summary>
    /// The four type lists share no values, so each item lands in at most one section. Items whose
    /// type is in none of them are left out.
    /// </summary>
    private List<UnitType> taskType1 = new List<UnitType>()
    {
        UnitType.WORDLISTENING,UnitType.WORDREADING
    };
    private List<UnitType> taskType2 = new List<UnitType>()
    {
        UnitType.WORDSPEAKING,UnitType.PASSAGESPEAKING,UnitType.DIALOGUESPEAKING
    };
    private List<UnitType> taskType3 = new List<UnitType>()
    {
        UnitType.NANISCALEGRAMMAR
    };
    private List<UnitType> taskType4 = new List<UnitType>()
    {
        UnitType.PASSAGELISTENING,UnitType.PASSAGEREADING,UnitType.DIALOGUELISTENING,UnitType.DIALOGUEREADING
    };

    public void Init(List<TaskItem> taskItems)
    {
        // Hides every section and starts empty lists, so a second Init does not keep earlier
        // items.
        InitObj();
        InitList();
        foreach (var item in taskItems)
        {
            if(taskType1.Contains(item.unitType))
            {
                taskItems1.Add(item);
            }
            if (taskType2.Contains(item.unitType))
            {
                taskItems2.Add(item);
            }
            if (taskType3.Contains(item.unitType))
            {
                taskItems3.Add(item);
            }
            if (taskType4.Contains(item.unitType))
            {
                taskItems4.Add(item);
            }
        }

        if (taskItems1.Count > 0)
        {
            textObjs[0].SetActive(true);
            taskObjs[0].SetActive(true);
            taskObjs[0].GetComponent<TaskUnitPane>().Init(taskItems1);
            SetButton(textObjs[0], taskObjs[0]);
        }
        if (taskItems2.Count > 0)
        {
            textObjs[1].SetActive(true);
            taskObjs[1].SetActive(true);
            taskObjs[1].GetComponent<TaskUnitPane>().Init(taskItems2);
            SetButton(textObjs[1], taskObjs[1]);
        }
        if (taskItems3.Count > 0)
        {
            textObjs[2].SetActive(true);
            taskObjs[2].SetActive(true);
            for (int i = 0; i < taskItems3.Count; i++)
            {
                taskItems3[i].transform.SetParent(taskObjs[2].transform);
            }
            SetButton(textObjs[2], taskObjs[2]);
            // The body was just activated, so this toggle hides it and rotates the arrow.
            if (Tools.isTaskOver(taskItems3))
            {
                onButttonClicked(textObjs[2].GetComponentInChildren<Button>(), taskObjs[2]);
            }
        }
        if (taskItems4.Count > 0)
        {
            textObjs[3].SetActive(true);
            taskObjs[3].SetActive(true);
            taskObjs[3].GetComponent<TaskUnitPane>().Init(taskItems4);
            SetButton(textObjs[3], taskObjs[3]);
        }

        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>(),null));
    }

    private void SetButton(GameObject pTextObj, GameObject pTaskObj)
    {
        Button button = pTextObj.GetComponentInChildren<Button>();
        // Clearing listeners first keeps one handler per header across repeated Init calls.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(()=> { onButttonClicked(button, pTaskObj); });
    }

    private void onButttonClicked(Button button, GameObject pTaskObj)
    {
        // The new activeSelf decides which of the two fixed rotations the header button gets.
        pTaskObj.SetActive(!pTaskObj.activeSelf);
        if (pTaskObj.activeSelf)
        {
            button.transform.rotation = new Quaternion(0, 0, 0, button.transform.rotation.w);
        }
        else
        {
            button.transform.rotation = new Quaternion(0, 0, 180, button.transform.rotation.w);
        }
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>(),()=> 
        {
            PageManager.Get.taskPanel.GetComponentInChildren<TaskPanel>().UpdateLayout();
        }));
    }

    private void InitObj()
    {
        for (int i = 0; i < textObjs.Length; i++)
        {
            textObjs[i].SetActive(false);
        }
        for (int i = 0; i < taskObjs.Length; i++)
        {
            taskObjs[i].SetActive(false);
        }
    }

    private void InitList()
    {
        taskItems1 = new List<TaskItem>();
        taskItems2 = new List<TaskItem>();
        taskItems3 = new List<TaskItem>();
        taskItems4 = new List<TaskItem>();
    }
}
