/*
 * Shows the sentences of one speaker at a time in a side panel, with previous/next browsing and
 * two selection buttons. ShowDialogue rebuilds the sentence items from
 * DialogueScoreCtrl.sentenceScoreInfos for RoleIndex, then sets name, portrait, selection look and
 * arrow state. Selecting here edits InterChangeModuleManager.nowSpeakers and reports the index
 * through SelectAction, the callback given by Init, so the role list can update. A static
 * _sentenceItem tracks the one sentence that is playing across all panels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectRole_RoleDialoguePanelCtrl : MonoBehaviour
{
    public DialogueObj dialogue;

    public Transform dialoguePrefab;

    List<GameObject> dialogueObjList = new List<GameObject>();

    public Image selectButtonImg_1;
    public Image selectButtonImg_2;

    public Sprite selectBtnImgGreenSprite;
    public Sprite selectBtnImgGraySprite;

    public Transform lastButtonTf;
    public Transform nextButtonTf;

    public Image headImage;
    public Text roleName;
    public Text countText;

    int RoleIndex;//当前角色的索引

    Action<int> SelectAction;

    #region 当前播放的句子
    static SentenceItemCtrl sentenceItem;
    /// <summary>
    /// Assigning stops the previously playing item first, so starting one sentence silences the
    /// last; assigning null just stops the current one.
    /// </summary>
    public static SentenceItemCtrl _sentenceItem
    {
        get
        {
            return sentenceItem;
        }
        set
        {
            if (sentenceItem != null)
            {
                Debug.Log("停止播放");
                sentenceItem.OnStopButtonClicked();
            }
            Debug.Log("播放");
            sentenceItem = value;
        }
    }

    #endregion

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Must run before ShowDialogue, which reads dialogue.speakers.
    /// </summary>
    public void Init(DialogueObj dia, Action<int> action)
    {
        dialogue = dia;
        SelectAction = action;
    }

    /// <summary>
    /// 展示选中的角色
    /// </summary>
    public void ShowDialogue(int roleIdx)
    {
        RoleIndex = roleIdx;

        // Old items are destroyed before new ones are made, and this also stops any playing
        // sentence.
        ClearDialogue();
        CreateDialogue();

        roleName.text = dialogue.speakers[roleIdx];
        headImage.sprite = LoadHeadSprite(dialogue.speakers[roleIdx]);

        Select(InterChangeModuleManager.nowSpeakers.Contains(roleIdx));

        SetButtonsState();
    }

    /// <summary>
    /// 展示对话
    /// </summary>
    void CreateDialogue()
    {
        dialoguePrefab.gameObject.SetActive(false);

        foreach (var item in DialogueScoreCtrl.sentenceScoreInfos)
        {
            if (item.speakerID == RoleIndex)
            {
                Transform dia = Instantiate(dialoguePrefab, dialoguePrefab.parent);
                dia.gameObject.SetActive(true);
                dia.GetComponent<SentenceItemCtrl>().Init(item);
                dialogueObjList.Add(dia.gameObject);
            }
        }

        // Shows this speaker's share of all sentences, e.g. 3 of 12 as "3/12" with the 3 colored.
        countText.text = "<color=#4A78FF>" + dialogueObjList.Count + "</color>/" + DialogueScoreCtrl.sentenceScoreInfos.Count;
    }

    /// <summary>
    /// 清楚展示的对话
    /// </summary>
    public void ClearDialogue()
    {
        if (dialogueObjList.Count > 0)
        {
            for (int i = 0; i < dialogueObjList.Count; i++)
            {
                Destroy(dialogueObjList[i]);
            }
            dialogueObjList.Clear();
        }

        _sentenceItem = null;
    }

    /// <summary>
    /// 获取角色头像
    /// </summary>
    /// <param name="speakName">角色名字</param>
    /// <returns></returns>
    Sprite LoadHeadSprite(string speakName)
    {
        Sprite headSprite;
        if (Data.courseObj.chosenversion == "BBC")
        {
            headSprite = Resources.Load<Sprite>("HeadPortrait/" + Data.courseObj.chosenversion.ToUpper() + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade + "/" + (Data.currentUnit + 1) + "/" + speakName);
        }
        else if (Data.courseObj.chosenversion == "PE3" && Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade > 6)
            headSprite = Resources.Load<Sprite>("HeadPortrait/PEP/" + speakName);
        else
            headSprite = Resources.Load<Sprite>("HeadPortrait/" + Data.courseObj.chosenversion.ToUpper() + "/" + speakName);

        if (headSprite == null)
            headSprite = Resources.Load<Sprite>("HeadPortrait/AllPurpose");

        return headSprite;
    }

    /// <summary>
    /// 改变选中状态的显示
    /// </summary>
    /// <param name="b">选中与否</param>
    public void Select(bool b)
    {
        // Two buttons show one state: button 1 by its green or gray sprite, button 2 by its
        // "_SelectButton" child; OnSelectButton reads them back to learn the state.
        selectButtonImg_1.sprite = b ? selectBtnImgGreenSprite : selectBtnImgGraySprite;
        selectButtonImg_2.transform.Find("_SelectButton").gameObject.SetActive(b);
    }

    #region 按钮
    /// <summary>
    /// 点击选择按钮
    /// </summary>
    /// <param name="buttonName">button1 左边的  button2 右边的</param>
    public void OnSelectButton(string buttonName)
    {
        // The clicked button's look gives the current state, e.g. a green button 1 means selected,
        // so the click deselects; any other name counts as unselected and selects.
        bool isSelected = false;
        switch (buttonName)
        {
            case "1":
                isSelected = selectButtonImg_1.sprite == selectBtnImgGreenSprite;

                break;
            case "2":
                isSelected = selectButtonImg_2.transform.Find("_SelectButton").gameObject.activeSelf;

                break;
        }

        Select(!isSelected);

        if (!isSelected)
        {
            if (!InterChangeModuleManager.nowSpeakers.Contains(RoleIndex))
                InterChangeModuleManager.nowSpeakers.Add(RoleIndex);
        }
        else
        {
            if (InterChangeModuleManager.nowSpeakers.Contains(RoleIndex))
                InterChangeModuleManager.nowSpeakers.Remove(RoleIndex);
        }

        // Lets the role list sync its item and count text with the change.
        SelectAction?.Invoke(RoleIndex);
    }

    /// <summary>
    /// 点击下一个角色的按钮
    /// </summary>
    public void OnNextButton()
    {
        // Clamped, not wrapped: with 4 speakers, Next at index 3 stays at 3, and Last at index 0
        // stays at 0.
        RoleIndex = Mathf.Min(RoleIndex + 1, dialogue.speakers.Count - 1);
        ShowDialogue(RoleIndex);
    }
    /// <summary>
    /// 点击上一个角色的按钮
    /// </summary>
    public void OnLastButton()
    {
        RoleIndex = Mathf.Max(0, RoleIndex - 1);
        ShowDialogue(RoleIndex);
    }
    #endregion

    /// <summary>
    /// 设置箭头按钮显示状态
    /// </summary>
    private void SetButtonsState()
    {
        // The "_LastButton" and "_NextButton" children are shown exactly at the first and the last
        // index, marking that end of the list.
        lastButtonTf.Find("_LastButton").gameObject.SetActive(RoleIndex == 0);
        nextButtonTf.Find("_NextButton").gameObject.SetActive(RoleIndex == dialogue.speakers.Count - 1);
    }

    private void OnDisable()
    {
        // Hiding the panel destroys its items and stops playback.
        ClearDialogue();
    }

}
