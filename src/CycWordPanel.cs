/*
 * Builds the current unit's word cards, grouped into titled panes, and turns all cards together.
 * On enable, Init destroys earlier clones and looks up each word id with Data.FindMasterWord. For
 * version "MD3" it groups the found words by theme; for other versions it puts them all in one
 * group. It clones one pane from wordPane for each group and one CycWordItem for each word. Every
 * card gets the shared audioController and SetOnImage as its click callback, so clicking a card
 * hides the previously clicked card's bg. The picture and Chinese buttons turn only the cards
 * whose bol is on the other side, then swap the two button sprites.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class CycWordPanel : MonoBehaviour
{
    public CycWordItem wordItem;
    public GameObject wordPane;
    public Transform content;
    private List<GameObject> wordPaneList;
    private List<CycWordItem> cycWordItems;
    private AudioController audioController;
    public Image pictureButton;
    public Sprite pictureSprite;
    public Sprite onPictureSprite;
    public Image chineseButton;
    public Sprite chineseSprite;
    public Sprite onChineseSprite;
    public GameObject onImage;
    /// <summary>
    /// Maps a group title (the theme, or "") to its words in the order of the unit's id list.
    /// </summary>
    private Dictionary<string , List<WordData.WordObj>> wordDic;
    void Start()
    {
        
    }
    public void OnEnable()
    {
        // Fetched here because Unity runs OnEnable before Start.
        if (audioController == null)
        {
            audioController = CoreEngine.Get.gameObject.GetComponent<AudioController>();
        }
        PageManager.Get.loadBookPanel.SetActive(false);
        this.Init();
        pictureButton.sprite = onPictureSprite;
        chineseButton.sprite = chineseSprite;
        StartCoroutine(Tools.UpdateLayout(this.content.GetComponent<RectTransform>(), null));
    }
    public void SetOnImage(GameObject pObj)
    {
        // On the first click there may be no earlier object to hide.
        if (onImage)
        {
            onImage.SetActive(false);
        }
        onImage = pObj;
        onImage.SetActive(true);
    }
    public void Init()
    {
        if (cycWordItems == null)
        {
            cycWordItems = new List<CycWordItem>();
        }
        for (int i = 0; i < cycWordItems.Count; i++)
        {
            Destroy(cycWordItems[i].gameObject);
        }
        cycWordItems.Clear();
        if (wordPaneList == null)
        {
            wordPaneList = new List<GameObject>();
        }
        for (int i = 0; i < wordPaneList.Count; i++)
        {
            Destroy(wordPaneList[i].gameObject);
        }
        wordPaneList.Clear();
        this.wordDic = new Dictionary<string, List<WordData.WordObj>>();
        if (Data.courseObj.chosenversion == "MD3")
        {
            foreach (string parId in Data.bookWordData.units[Data.currentUnit].words)
            {
                var word = Data.FindMasterWord(parId);
                // Ids with no entry or no word text are skipped; an id listed twice produces two
                // cards.
                if (word != null && word.word != null)
                {
                    if (!this.wordDic.ContainsKey(word.theme))
                    {
                        this.wordDic.Add(word.theme, new List<WordData.WordObj>());
                    }
                    this.wordDic[word.theme].Add(word);
                }
                
            }
        }
        else
        {
            // For other versions every word goes under the "" key, and words the lookup cannot
            // find are skipped.
            this.wordDic.Add("", new List<WordData.WordObj>());
            foreach (string parId in Data.bookWordData.units[Data.currentUnit].words)
            {
                var word = Data.FindMasterWord(parId);
                if (word != null && word.word != null)
                {
                    this.wordDic[""].Add(word);
                }
            }
        }
        foreach (var ordId in this.wordDic.Keys)
        {
            // The pane is cloned next to its template. Child 0 must hold the title text and child
            // 1 must be the container for the cards.
            GameObject pObj = Instantiate(wordPane, wordPane.transform.parent);
            pObj.name = ordId;
            this.wordPaneList.Add(pObj);
            // For versions other than "MD3", the single group's key is "", so its title is only
            // the three spaces.
            pObj.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "   " + ordId;
            pObj.SetActive(true);
            foreach(var wo in wordDic[ordId])
            {
                CycWordItem pItem = Instantiate(wordItem, pObj.transform.GetChild(1));
                cycWordItems.Add(pItem);
                pItem.gameObject.name = wo.word;
                var sprite = Tools.LoadWordSprite(wo.word);
                string c = "";
                if (wo.c1 != "" && wo.c1 != " ")
                {
                    c += wo.c1.Replace(" ", "\u00A0");
                }
                if (wo.c2 != "" && wo.c2 != " ")
                {
                    c += "\n" + wo.c2.Replace(" ", "\u00A0");
                }
                if (wo.c3 != "" && wo.c3 != " ")
                {
                    c += "\n" + wo.c3.Replace(" ", "\u00A0");
                }
                pItem.Init(sprite, wo.word, c, audioController, SetOnImage);

                pItem.gameObject.SetActive(true);
            }
        }
    }
    public void onPictureButtonClicked()
    {
        // Turns back only the cards showing the other side (bol false); in BtnClick they take the
        // BD branch.
        for (int i = 0; i < cycWordItems.Count; i++)
        {
            if (!cycWordItems[i].bol)
            {
                cycWordItems[i].BtnClick();
            }
        }
        pictureButton.sprite = onPictureSprite;
        chineseButton.sprite = chineseSprite;
    }
    public void onChineseButtonClicked()
    {
        // Turns only the cards with bol true, which start BE.
        for (int i = 0; i < cycWordItems.Count; i++)
        {
            if (cycWordItems[i].bol)
            {
                cycWordItems[i].BtnClick();
            }
        }
        pictureButton.sprite = pictureSprite;
        chineseButton.sprite = onChineseSprite;
    }
}
