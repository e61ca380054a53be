/*
 * A card that shows a word's sprite and either the word, with optional IPA, or the word's first
 * Chinese meaning. It plays the word's audio when clicked, through the AudioController found on
 * the game controller object in Start.
 */
using UnityEngine;

using UnityEngine.UI;
using TMPro;

public class WordCard : MonoBehaviour
{
    AudioController audioController;
    public Image cardImage;
    public TextMeshProUGUI cardText;
    string word;

    public TextMeshProUGUI ipaText;

    private void Start()
    {
        // audioController stays null until Start runs, so PlayWordSound needs Start to have run
        // first.
        GameObject aa = GameObject.Find(Constants.objGameController);
        audioController = aa.GetComponent<AudioController>();
    }

    private void Update()
    {

    }

    public void LoadWord(string pWord)
    {
        word = pWord;
        cardImage.sprite = Tools.LoadWordSprite(word);
        // When no text field is assigned, it falls back to the first TextMeshProUGUI among the
        // card's children.
        if(cardText == null)
        {
            cardText = GetComponentInChildren<TextMeshProUGUI>();
        }
        cardText.text = word;
        if(ipaText)
            ipaText.text = Data.FindMasterWord(word).IPA;
    
        TextVisible(true);
    }

    public void LoadWordChinese(string pWord)
    {
        word = pWord;
        // The Chinese variant also renames the text object after the word and shows only meaning
        // c1.
        cardText.gameObject.name = word;
        cardText.text = Data.FindMasterWord(word).c1;
        TextVisible(true);
    }

    public void TextVisible(bool pVisible)
    {
        cardText.transform.gameObject.SetActive(pVisible);
    }

    public void PlayWordSound()
    {
        audioController.PlayWordSound(word);
    }

    public void onCardClick()
    {
        PlayWordSound();
    }
}
