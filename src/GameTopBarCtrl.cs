/*
 * Controls the game top bar: title, timer and gold text, progress slider, pause menu and an answer
 * card panel. Init, which GameModule calls after instantiating the bar, connects the pause,
 * continue, quit and word pause buttons to the GameModule on the game controller object. InitCard
 * rebuilds the answer cards from three counts and writes the answered total into the card text and
 * card button.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameTopBarCtrl : MonoBehaviour
{
    public Text titleText;
    public Text timerText;
    public TextMeshProUGUI goldText;
    public Slider progressSlider;

    public Button pauseButton;
    public Button continueButton;
    public Button quitButton;
    public GameObject pauseMenu;

    public GameObject trampleImage;                 // 静态踩带打√√的图片
    public GameObject isTrampleImage;               // 动态踩带打√的图片
    public GameObject praiseImage;                  // 静态踩带打√√的图片
    public GameObject isPraiseImage;                // 动态炫彩的图片
    public TextMeshProUGUI teText;                  // √√、×的图片

    public GameObject cardButton;
    public TextMeshProUGUI cardText;
    public GameObject card;
    public Sprite[] cardButtonSpriteList;          // 修改button上的图片

    public GameObject wordPauseMenu;                // 答完15个单词，点击暂停按钮时弹出窗口
    public Button wordPauseYesButton;
    public Button wordPauseNoButton;

    /// <summary>
    /// Clones made by InitCard; the card template itself is not in this list and so is never
    /// destroyed.
    /// </summary>
    private List<GameObject> cardList;
    // Start is called before the first frame update
    void Start()
    {

    }

    public void Init()
    {
        var globalScript = GameObject.Find(Constants.objGameController).GetComponent<GameModule>();

        pauseButton.onClick.AddListener(globalScript.onPauseButtonClicked);
        continueButton.onClick.AddListener(globalScript.onContinueButtonClicked);
        quitButton.onClick.AddListener(globalScript.onQuitButtonClicked);
        // The word pause buttons are wired only when wordPauseYesButton is assigned.
        if (wordPauseYesButton)
        {
            wordPauseYesButton.onClick.AddListener(globalScript.onWordPaseYesButtonClicked);
            wordPauseNoButton.onClick.AddListener(globalScript.onWordPaseNoButtonClicked);
        }
    }

    public void InitCard(int allNum, int okNum, int noNum, int mistakesNum)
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

        // Cards are colored in order: the first okNum use sprite 0, the next mistakesNum use
        // sprite 1 and the next noNum use sprite 2; any later card keeps the template's sprite.
        // Example: allNum 10, okNum 3, mistakesNum 2 and noNum 1 give cards 1-3 sprite 0, cards
        // 4-5 sprite 1, card 6 sprite 2 and cards 7-10 unchanged.
        for (int i = 0; i < allNum; i++)
        {
            var obj = Instantiate(card, card.transform.parent);
            cardList.Add(obj);
            obj.GetComponentInChildren<TextMeshProUGUI>().text = (i + 1).ToString("00");
            //绿色
            if (i < okNum)
            {
                obj.GetComponentInChildren<TextMeshProUGUI>().color = new Color(1f, 1f, 1f);
                obj.GetComponent<Image>().sprite = cardButtonSpriteList[0];
            }
            //黄色
            else if (i >= okNum && i < okNum + mistakesNum)
            {
                obj.GetComponentInChildren<TextMeshProUGUI>().color = new Color(1f, 1f, 1f);
                obj.GetComponent<Image>().sprite = cardButtonSpriteList[1];
            }
            //灰色
            else if (i >= okNum + mistakesNum && i < okNum + mistakesNum + noNum)
            {
                obj.GetComponentInChildren<TextMeshProUGUI>().color = new Color(1f, 1f, 1f);
                obj.GetComponent<Image>().sprite = cardButtonSpriteList[2];
            }
            // The number label is written and then hidden.
            obj.GetComponentInChildren<TextMeshProUGUI>().gameObject.SetActive(false);
            obj.gameObject.SetActive(true);
        }
        // The answered count is okNum plus mistakesNum, so the example above shows 5/10.
        cardText.text = " 答题卡(<color=#4BC553>" + (okNum + mistakesNum) + "</color>/" + allNum + ")";
        cardButton.GetComponentInChildren<TextMeshProUGUI>().text = (okNum + mistakesNum) + "/" + allNum;
        cardButton.gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {

    }

    
    public void SetTitle(string pText)
    {
        titleText.text = pText;
    }

    public void ShowPauseMenu(bool pShow)
    {
        pauseMenu.SetActive(pShow);
    }
}
