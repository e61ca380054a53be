/*
 * Drives the role-selection screen of a dialogue: Init builds one role item per speaker of the
 * DialogueObj and hands the same SelectRoleEvent callback to every item and to the role dialogue
 * panel. Selection lives in the shared InterChangeModuleManager.nowSpeakers collection of speaker
 * indices. Items and the panel add or remove indices there, and this class reads its count to
 * drive the all-select label, the OK button and the selected-count text. Init must run before the
 * object is enabled, since OnEnable reads dialogueObj. Confirming opens the interchange panel with
 * the same dialogue and hides this screen.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectRoleCtrl : MonoBehaviour
{
    /// <summary>
    /// One instantiated item per speaker, in speaker order; a non-empty list marks Init as done.
    /// </summary>
    public List<GameObject> roleObjs = new List<GameObject>();
    public Transform roleItemPrefab;
    public RectTransform rect;
    public GameObject interChangePanel;
    DialogueObj dialogueObj;

    public TextMeshProUGUI allText;
    bool isAllSelected;

    public Button okButton;
    public Sprite greenSprite;
    public Sprite graySprite;

    public SelectRole_RoleDialoguePanelCtrl roleDialoguePanelCtrl;

    public TextMeshProUGUI selectCountText;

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
        // On every enable the layout is rebuilt and the OK button goes back to its gray, disabled
        // look, while the count text still reflects whatever is already in nowSpeakers.
        StartCoroutine(Tools.UpdateLayout(rect));

        okButton.interactable = false;
        okButton.image.sprite = graySprite;
        okButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "<color=#999999>确定</color>";
        selectCountText.text = "开始(已选中" + InterChangeModuleManager.nowSpeakers.Count + "/" + dialogueObj.speakers.Count + ")";
    }

    /// <summary>
    /// 初始化全部角色
    /// </summary>
    public void Init(DialogueObj dialogue)
    {
        // Guard makes Init run once; later calls keep the first dialogue and its items.
        if (roleObjs.Count != 0)
            return;

        roleItemPrefab.gameObject.SetActive(false);
        dialogueObj = dialogue;

        for (int i = 0; i < dialogueObj.speakers.Count; i++)
        {
            Transform roleItem = Instantiate(roleItemPrefab, roleItemPrefab.parent);
            roleItem.gameObject.SetActive(true);
            // The loop index is the speaker ID, so item i stands for dialogueObj.speakers[i].
            roleItem.GetComponent<SelectRole_RoleCtrl>().Init(DialogueScoreCtrl.sentenceScoreInfos, i, dialogueObj.speakers[i], SelectRoleEvent);
            roleObjs.Add(roleItem.gameObject);
        }

        roleDialoguePanelCtrl.Init(dialogueObj, SelectRoleEvent);

    }

    /// <summary>
    /// 点击角色的回调
    /// </summary>
    /// <param name="idx">角色索引</param>
    void SelectRoleEvent(int idx)
    {
        // Runs after a panel or item changed nowSpeakers: it finds the item whose ID is idx and
        // makes its mark match membership, e.g. idx 2 present in nowSpeakers marks item 2 as
        // selected.
        if (roleObjs.Count > 0)
        {
            foreach (var item in roleObjs)
            {
                if (item.GetComponent<SelectRole_RoleCtrl>().GetSpeakerID() == idx)
                {
                    item.GetComponent<SelectRole_RoleCtrl>().Selected(InterChangeModuleManager.nowSpeakers.Contains(idx));
                    break;
                }
            }
        }
        selectCountText.text = "开始(已选中" + InterChangeModuleManager.nowSpeakers.Count + "/" + dialogueObj.speakers.Count + ")";
    }

    #region 按钮
    /// <summary>
    /// 点击确定
    /// </summary>
    public void OnOkButtonClicked()
    {
        if (InterChangeModuleManager.nowSpeakers.Count <= 0)
            return;

        interChangePanel.SetActive(true);
        DialogueGame.Get.isInterChangeModule = true;
        interChangePanel.GetComponent<InterChangeModuleCtrl>().Init(dialogueObj);
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 点击全选
    /// </summary>
    public void OnAllSelectButtonClicked()
    {
        // Selected on each item also adds or removes its ID in nowSpeakers, so after this loop the
        // set holds all of the items' IDs or none of them.
        isAllSelected = !isAllSelected;

        foreach (var item in roleObjs)
        {
            item.GetComponent<SelectRole_RoleCtrl>().Selected(isAllSelected);
        }

        if (isAllSelected)
        {
            allText.text = "<color=#25E000>全选</color>";
            okButton.interactable = true;
            okButton.image.sprite = greenSprite;
            okButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "确定";
        }
        else
        {
            allText.text = "全选";
            okButton.interactable = false;
            okButton.image.sprite = graySprite;
            okButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "<color=#999999>确定</color>";
        }

        selectCountText.text = "开始(已选中" + InterChangeModuleManager.nowSpeakers.Count + "/" + dialogueObj.speakers.Count + ")";

        // When toggled on, this goes straight on into the interchange panel; when toggled off, the
        // guard there stops it as long as nowSpeakers is empty.
        OnOkButtonClicked();
    }

    public void OnSelectButtonClicked()
    {
        // Full selection means every item's ID is in nowSpeakers, e.g. 3 of 3, while the OK button
        // only needs at least one.
        if (InterChangeModuleManager.nowSpeakers.Count == roleObjs.Count)
            isAllSelected = true;
        else
            isAllSelected = false;

        if (isAllSelected)
        {
            allText.text = "<color=#25E000>全选</color>";
        }
        else
        {
            allText.text = "全选";
        }
        if (InterChangeModuleManager.nowSpeakers.Count != 0)
        {
            okButton.interactable = true;
            okButton.image.sprite = greenSprite;
            okButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "确定";
        }
        else
        {
            okButton.interactable = false;
            okButton.image.sprite = graySprite;
            okButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "<color=#999999>确定</color>";
        }

        selectCountText.text = "开始(已选中" + InterChangeModuleManager.nowSpeakers.Count + "/" + dialogueObj.speakers.Count + ")";
    }

    #endregion

    private void OnDisable()
    {
        Debug.Log("隐藏选角页面");
    }
}
