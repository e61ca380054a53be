/*
 * Profile page. On enable it fills in the portrait, name, account, gold, card entries and the 1–12
 * level dropdown, and selects the first tab. It also shows the loading panel, then loads the word
 * bundle half a second later and hides the panel again. Update rewrites the run-time label every
 * frame. A dropdown change is confirmed through a dialog before the level is saved over the web.
 * Quitting removes the stored login account and password and returns to the login page.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;

public class MePanel : MonoBehaviour
{
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI eNameText;
    public TextMeshProUGUI idText;
    public RawImage rawImage;
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI goldText;
    public GameObject cardObj;
    public TextMeshProUGUI vipTimeText;
    public TextMeshProUGUI vipTimeEndText;
    public Button[] changeButtons;
    public GameObject[] panes;

    public TMP_Dropdown dropdown;


    // Start is called before the first frame update
    void Start()
    {

    }

    /// <summary>
    /// Holds the card clones made by InitCard so they can be destroyed before the next rebuild.
    /// </summary>
    List<GameObject> cardList;
    void InitList()
    {
        if (cardList == null)
        {
            cardList = new List<GameObject>();
        }
        for (int i = 0; i < cardList.Count; i++)
        {
            Destroy(cardList[i]);
        }
        cardList.Clear();
    }
    /// <summary>
    /// Clears old clones, then adds one card for Data.cardObj if present, then one for each
    /// distinct key in Constants.CardsList that the login data has a card for. vipTimeEndText is
    /// overwritten per card, so it ends up showing the last card written.
    /// </summary>
    void InitCard()
    {
        InitList();
        if (Data.cardObj != null)
        {
            if (Data.cardObj != null)
            {
                var cardItem = Instantiate(cardObj, cardObj.transform.parent);
                cardItem.SetActive(true);
                var datetime = Tools.GetDateTime(Data.cardObj.endtime);
                cardItem.transform.Find("NameText").GetComponent<TextMeshProUGUI>().text = "AI智学系统一卡通";
                // Month and day are zero-padded, so March 5 shows as "03" and "05".
                cardItem.transform.Find("TimeText").GetComponent<TextMeshProUGUI>().text =
                    "截止时间：" + datetime.Year + "-" + datetime.Month.ToString("00") + "-" + datetime.Day.ToString("00");
                vipTimeEndText.text =
                    "软件剩余时间：" + Data.cardObj.timeleft / 3600 + "小时" + (Data.cardObj.timeleft % 3600 / 60).ToString("00")
                    + "分钟" + (Data.cardObj.timeleft % 60).ToString("00") + "秒";
                cardList.Add(cardItem);
            }
        }

        // Removes repeated keys so a key listed twice in CardsList yields only one card.
        List<string> list = new List<string>();
        foreach (string key in Constants.CardsList)
        {
            if (!list.Contains(key))
            {
                list.Add(key);
            }
        }
        foreach (string key in list)
        {
            if (Data.loginData.data.Card(key) != null)
            {
                var cardItem = Instantiate(cardObj, cardObj.transform.parent);
                cardItem.SetActive(true);
                var datetime = Tools.GetDateTime(Data.loginData.data.Card(key).endtime);
                cardItem.transform.Find("NameText").GetComponent<TextMeshProUGUI>().text = Constants.CardNameDic[key];
                cardItem.transform.Find("TimeText").GetComponent<TextMeshProUGUI>().text =
                    "截止时间：" + datetime.Year + "-" + datetime.Month.ToString("00") + "-" + datetime.Day.ToString("00");
                vipTimeEndText.text =
                    "软件剩余时间：" + Data.loginData.data.Card(key).timeleft / 3600 + "小时" + (Data.loginData.data.Card(key).timeleft % 3600 / 60).ToString("00")
                    + "分钟" + (Data.loginData.data.Card(key).timeleft % 60).ToString("00") + "秒";
                cardList.Add(cardItem);
            }
        }
        // Appended after all cards. If there were no cards, it is appended to whatever text the
        // label already held.
        vipTimeEndText.text += "\n口语剩余次数：" + Singleton<SingsoundEngineManager>.Instance.EngineCount;
        // Forces the parent layout to account for the newly added clones.
        Tools.UpdateLayout(cardObj.transform.parent.GetComponent<RectTransform>(), null);
    }

    void InitDropdown()
    {
        dropdown.options.Clear();
        for (int i = 1; i <= 12; i++)
        {
            var item = new TMP_Dropdown.OptionData();
            item.text = i.ToString();
            dropdown.options.Add(item);
        }
        // Option index is level minus one, so level 5 selects index 4. The caption is then set
        // explicitly so OnDropdownValueChanged sees no difference and shows no prompt.
        dropdown.value = Data.gameLevel - 1;
        dropdown.captionText.text = Data.gameLevel.ToString();
    }

    public void OnDropdownValueChanged()
    {
        // Compares caption text, not dropdown.value, with the current level.
        if (dropdown.captionText.text != Data.gameLevel.ToString())
        {
            CoreEngine.Get.ConfirmDialog("确认要更改为" + dropdown.captionText.text + "吗？",
                () =>
                {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                    // The caption is parsed as the new level. Once the save completes, the caption
                    // is reset from Data.gameLevel and the score list is rebuilt.
                    StartCoroutine(WebTools.SaveLevel(int.Parse(dropdown.captionText.text), () =>
                    {
                        dropdown.captionText.text = Data.gameLevel.ToString();
                        Data.InitGameScoreList();
                    }));
                },
                () =>
                {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                    // Cancel puts the caption back to the current level.
                    dropdown.captionText.text = Data.gameLevel.ToString();
                }, true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        TimeUpdate();
    }

    private void OnEnable()
    {
        rawImage.texture = WebTools.UserPortrait;
        nameText.text = Data.loginData.data.username;
        idText.text = Data.loginData.data.account;
        InitCard();
        InitDropdown();
        CircleMamager.Get.ChangeCircle(CircleType.ME);
        // lastNum survives between enables, so whichever tab was open before is hidden here.
        OnChangeButtonClicked(0);
        goldText.text = Data.mastery.gold.ToString();
        PageManager.Get.loadBookPanel.SetActive(true);
        // LoadBundle runs half a second later and turns off the loading panel that was switched on
        // above.
        Invoke("LoadBundle", 0.5f);
    }

    /// <summary>
    /// A value of -1 means no tab is selected yet, so the first OnChangeButtonClicked hides
    /// nothing.
    /// </summary>
    int lastNum = -1;
    /// <summary>
    /// panes and changeButtons are indexed in parallel, so num must be valid in both. The selected
    /// tab shows its image with dark text (0.2), and the previous one hides its image and greys its
    /// text (0.6).
    /// </summary>
    public void OnChangeButtonClicked(int num)
    {
        if (lastNum >= 0)
        {
            panes[lastNum].SetActive(false);
            changeButtons[lastNum].GetComponentInChildren<Image>().enabled = false;
            changeButtons[lastNum].GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.6f, 0.6f, 0.6f);
        }
        panes[num].SetActive(true);
        changeButtons[num].GetComponentInChildren<Image>().enabled = true;
        changeButtons[num].GetComponentInChildren<TextMeshProUGUI>().color = new Color(0.2f, 0.2f, 0.2f);
        lastNum = num;
    }
    public void OnChangePortraitButtonClicked()
    {
        PageManager.Get.HeadportraitPanel.SetActive(true);
    }

    public void LoadBundle()
    {
        AssetbundleManager.LoadWordBundle();
        PageManager.Get.loadBookPanel.SetActive(false);
    }

    void TimeUpdate()
    {
        // runTime is truncated to whole seconds before formatting.
        timeText.text = Tools.sec_to_hms((int)Data.runTime);
    }

    public void onQuitButtonClicked()
    {
        if (PlayerPrefs.HasKey(Constants.ppLoginAccount))
        {
            PlayerPrefs.DeleteKey(Constants.ppLoginAccount);
        }
        if (PlayerPrefs.HasKey(Constants.ppLoginPassword))
        {
            PlayerPrefs.DeleteKey(Constants.ppLoginPassword);
        }
        PageManager.Get.ChangePage(Constants.AppPage.Login, false, false);
    }

    public void onPrivacyButtonClicked()
    {
        PageManager.Get.ChangePage(Constants.AppPage.Privacy, false, false);
    }
}
