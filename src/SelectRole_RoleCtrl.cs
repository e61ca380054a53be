/*
 * Controls one speaker entry in the role list: Init fills in the name, a sentence count and a head
 * portrait, and the item then mirrors whether its speaker ID is in the shared
 * InterChangeModuleManager.nowSpeakers collection. Toggling by click and setting by Selected both
 * update that collection, with a Contains guard against adding an ID twice. OnShowContent opens
 * the role dialogue panel on this speaker without changing the selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectRole_RoleCtrl : MonoBehaviour
{
    public Image roleImage;
    public Text roleName;
    public Text countText;

    public GameObject selectObj;

    public Transform sentenceItemPrefab;

    List<GameObject> sentenceObj = new List<GameObject>();
    /// <summary>
    /// Stays -1 until Init sets the real speaker index.
    /// </summary>
    int speakerID = -1;

    public SelectRole_RoleDialoguePanelCtrl roleDialoguePanelCtrl;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnEnable()
    {
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));

        // A speaker listed in readSpeakers is shown as finished and taken out of the selection
        // each time the item is enabled.
        if (InterChangeModuleManager.readSpeakers.Contains(speakerID))
        {
            countText.text = "<color=#F19320>已完成</color>";
            Selected(false);
        }
    }


    /// <summary>
    /// 初始化某个角色和初始状态
    /// </summary>
    /// <param name="scoreInfos">剧情中的句子</param>
    /// <param name="sID">角色ID</param>
    public void Init(List<DialogueScoreCtrl.ScoreInfo> scoreInfos, int sID, string speakName, Action<int> action = null)
    {
        if (sentenceObj.Count != 0)
            return;

        speakerID = sID;

        roleName.text = speakName;

        sentenceItemPrefab.gameObject.SetActive(false);

        #region 获取某个角色的句子数目
        int count = 0;
        // Counts this speaker's sentences against all sentences, e.g. 4 of 10 gives "4/10".
        for (int i = 0; i < scoreInfos.Count; i++)
        {
            if (scoreInfos[i].speakerID == sID)
            {
                count++;
            }
        }
        countText.text = count + "/" + scoreInfos.Count;

        #endregion

        Sprite headSprite;

        // The portrait folder depends on the course version: BBC uses version, grade and one-based
        // unit, e.g. grade 3 with currentUnit 0 gives "HeadPortrait/BBC3/1/" plus the name. PE3
        // above grade 6 uses the PEP folder, and other versions use the upper-cased version name.
        if (Data.courseObj.chosenversion == "BBC")
        {
            headSprite = Resources.Load<Sprite>("HeadPortrait/" + Data.courseObj.chosenversion.ToUpper() + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade + "/" + (Data.currentUnit + 1) + "/" + speakName);
        }
        else if (Data.courseObj.chosenversion == "PE3" && Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade > 6)
            headSprite = Resources.Load<Sprite>("HeadPortrait/PEP/" + speakName);
        else
            headSprite = Resources.Load<Sprite>("HeadPortrait/" + Data.courseObj.chosenversion.ToUpper() + "/" + speakName);

        // A missing portrait falls back to the generic AllPurpose sprite.
        if (headSprite == null)
            headSprite = Resources.Load<Sprite>("HeadPortrait/AllPurpose");

        roleImage.sprite = headSprite;

        selectObj.SetActive(false);
    }

    /// <summary>
    /// 获取角色的ID
    /// </summary>
    /// <returns></returns>
    public int GetSpeakerID()
    {
        return speakerID;
    }

    #region 按钮
    /// <summary>
    /// 点击角色按钮
    /// </summary>
    public void OnSelectButtonClicked()
    {
        selectObj.SetActive(!selectObj.activeSelf);

        // The new active state decides membership: a shown mark adds the ID, a hidden one removes
        // it.
        if (selectObj.activeSelf)
        {
            if (!InterChangeModuleManager.nowSpeakers.Contains(speakerID))
                InterChangeModuleManager.nowSpeakers.Add(speakerID);
        }
        else
        {
            if (InterChangeModuleManager.nowSpeakers.Contains(speakerID))
                InterChangeModuleManager.nowSpeakers.Remove(speakerID);
        }
    }
    /// <summary>
    /// 让角色改变状态
    /// </summary>
    /// <param name="b">true 选中 false 不选中</param>
    public void Selected(bool b)
    {
        // Sets the state outright instead of flipping it, so repeated calls with the same value
        // leave nowSpeakers unchanged.
        selectObj.SetActive(b);

        if (selectObj.activeSelf)
        {
            if (!InterChangeModuleManager.nowSpeakers.Contains(speakerID))
                InterChangeModuleManager.nowSpeakers.Add(speakerID);
        }
        else
        {
            if (InterChangeModuleManager.nowSpeakers.Contains(speakerID))
                InterChangeModuleManager.nowSpeakers.Remove(speakerID);
        }
    }
    /// <summary>
    /// 单机选中形象之后显示形象的对话(不影响选择状态)
    /// </summary>
    public void OnShowContent()
    {
        roleDialoguePanelCtrl.gameObject.SetActive(true);
        roleDialoguePanelCtrl.ShowDialogue(speakerID);
    }

    /// <summary>
    /// 获取是否选中
    /// </summary>
    /// <returns></returns>
    public bool IsSelected()
    {
        return selectObj.activeSelf ? true : false;
    }

    #endregion
}
