/*
 * Sorts a day's task items into named tag groups and creates one TagItem clone per non-empty
 * group. Items from the first list are grouped by unit type through four type lists, while every
 * item of the second and third lists goes into a single group per list. InitTag then filters the
 * clones by a category number looked up in tagTypeDic. Init must run before InitTag, because the
 * clone list is created in InitList.
 */
using System.Collections.Generic;
using UnityEngine;
using static DayItem;

public class TaskTagPane : MonoBehaviour
{
    public TagItem tagItem;
    private List<TagItem> tagItemList;

    /// <summary>
    /// These four lists share no unit type, so a first-list item lands in at most one group; an
    /// item whose type is in none of them gets no tag.
    /// </summary>
    List<UnitType> taskType1 = new List<UnitType>() { UnitType.WORDLISTENING, UnitType.WORDREADING };
    List<UnitType> taskType2 = new List<UnitType>() { UnitType.WORDSPEAKING, UnitType.PASSAGESPEAKING, UnitType.DIALOGUESPEAKING };
    List<UnitType> taskType3 = new List<UnitType>() { UnitType.NANISCALEGRAMMAR };
    List<UnitType> taskType4 = new List<UnitType>() { UnitType.PASSAGELISTENING, UnitType.PASSAGEREADING, UnitType.DIALOGUELISTENING, UnitType.DIALOGUEREADING };
    /// <summary>
    /// Category number per tag name, used by InitTag: the four unit-type tags share 1, the
    /// second-list tag is 2 and the third-list tag is 3.
    /// </summary>
    Dictionary<string, int> tagTypeDic = new Dictionary<string, int>() { { "单词", 1 }, { "口语", 1 }, { "语法", 1 }, { "教材", 1 }, { "试题", 2 }, { "补充", 3 } };

    /// <summary>
    /// Maps a tag name to its items. It is rebuilt on every Init, so a tag exists only if at least
    /// one item was added under it.
    /// </summary>
    private Dictionary<string, List<TaskItem>> tagDic;

    public void Init(List<TaskItem> pTaskItems1, List<TaskItem> pTaskItems2, List<TaskItem> pTaskItems3)
    {
        tagDic = new Dictionary<string, List<TaskItem>>();

        // Null or empty lists are skipped and add no group.
        if (pTaskItems1 != null && pTaskItems1.Count > 0)
        {
            foreach (var item in pTaskItems1)
            {
                if (taskType1.Contains(item.unitType))
                {
                    if (tagDic.ContainsKey("单词"))
                    {
                        tagDic["单词"].Add(item);
                    }
                    else
                    {
                        tagDic.Add("单词", new List<TaskItem>());
                        tagDic["单词"].Add(item);
                    }
                }

                if (taskType2.Contains(item.unitType))
                {
                    if (tagDic.ContainsKey("口语"))
                    {
                        tagDic["口语"].Add(item);
                    }
                    else
                    {
                        tagDic.Add("口语", new List<TaskItem>());
                        tagDic["口语"].Add(item);
                    }
                }

                if (taskType3.Contains(item.unitType))
                {
                    if (tagDic.ContainsKey("语法"))
                    {
                        tagDic["语法"].Add(item);
                    }
                    else
                    {
                        tagDic.Add("语法", new List<TaskItem>());
                        tagDic["语法"].Add(item);
                    }
                }

                if (taskType4.Contains(item.unitType))
                {
                    if (tagDic.ContainsKey("教材"))
                    {
                        tagDic["教材"].Add(item);
                    }
                    else
                    {
                        tagDic.Add("教材", new List<TaskItem>());
                        tagDic["教材"].Add(item);
                    }
                }
            }
        }

        if (pTaskItems2 != null && pTaskItems2.Count > 0)
        {
            foreach (var item in pTaskItems2)
            {
                if (tagDic.ContainsKey("试题"))
                {
                    tagDic["试题"].Add(item);
                }
                else
                {
                    tagDic.Add("试题", new List<TaskItem>());
                    tagDic["试题"].Add(item);
                }
            }
        }

        if (pTaskItems3 != null && pTaskItems3.Count > 0)
        {
            foreach (var item in pTaskItems3)
            {
                if (tagDic.ContainsKey("补充"))
                {
                    tagDic["补充"].Add(item);
                }
                else
                {
                    tagDic.Add("补充", new List<TaskItem>());
                    tagDic["补充"].Add(item);
                }
            }
        }

        // The template is hidden, and any clones from an earlier Init are destroyed before new
        // ones are made.
        tagItem.gameObject.SetActive(false);
        InitList();
        foreach (var item in tagDic.Keys)
        {
            TagItem titTagItem = Instantiate(tagItem, tagItem.transform.parent);
            titTagItem.gameObject.SetActive(true);
            titTagItem.Init(item, tagDic[item]);
            tagItemList.Add(titTagItem);
        }
        // Every clone except the first gets onActiveButtonClicked called once; with a single tag
        // nothing is called.
        if (tagItemList.Count > 1)
        {
            for (int b = 1; b < tagItemList.Count; b++)
            {
                tagItemList[b].onActiveButtonClicked();
            }
        }
    }

    /// <summary>
    /// 0 shows every tag; any other number shows only the tags whose category equals it. E.g. 1
    /// shows the four unit-type tags and hides the others.
    /// </summary>
    public void InitTag(int pNum)
    {
        if (pNum == 0)
        {
            foreach (var item in tagItemList)
            {
                item.gameObject.SetActive(true);
            }
        }
        else
        {
            foreach (TagItem obj in tagItemList)
            {
                if (tagTypeDic[obj.nameStr] == pNum)
                {
                    obj.gameObject.SetActive(true);
                }
                else
                {
                    obj.gameObject.SetActive(false);
                }
            }
        }
        // After this pane's layout is rebuilt, the task panel's list is rebuilt too, so its height
        // follows the change.
        StartCoroutine(Tools.UpdateLayout(this.GetComponent<RectTransform>(), () =>
        {
            PageManager.Get.taskPanel.GetComponentInChildren<TaskPanel>().UpdateLayout();
        }));
    }

    /// <summary>
    /// Creates the list on first use; otherwise destroys the previous clones and empties it.
    /// </summary>
    private void InitList()
    {
        if (tagItemList == null)
        {
            tagItemList = new List<TagItem>();
        }
        for (int i = 0; i < tagItemList.Count; i++)
        {
            Destroy(tagItemList[i].gameObject);
        }
        tagItemList.Clear();
    }
}
