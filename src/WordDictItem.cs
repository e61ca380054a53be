/*
 * One row of the word list. It shows a word, its score followed by "/", the number of times it was
 * spoken, and a score bar. A click passes the word to Data.FindMasterWord.
 */
using CP.ProChart;
using UnityEngine;
using UnityEngine.UI;

public class WordDictItem : ListItemBase
{
    public Text wordText;
    public Text scoreText;
    public Text timesSpokenText;
    public Image wordIcon;
    public BarChart wordBarChart;
    string word;
    ChartData2D barChartValues;
    public WordBankData.WordBankObj wordData;

    // Start is called before the first frame update
    void Start()
    {
    }

    public void Init()
    {
    }

    public void SetItemData(WordBankData.WordBankObj itemData, int itemIndex)
    {
        wordData = itemData;
        // mItemDataIndex is inherited from ListItemBase.
        mItemDataIndex = itemIndex;

        word = itemData.word;
        wordText.text = word;

        scoreText.text = itemData.score.ToString() + "/";
        timesSpokenText.text = itemData.saidtimes.ToString();
        Tools.SetWordScoreBar(wordBarChart, itemData.score);
    }

    /// <summary>
    /// This overload does not update word or mItemDataIndex, so clicks keep using the earlier word.
    /// </summary>
    public void SetItemData(WordBankData.WordBankObj itemData)
    {
        wordData = itemData;

        scoreText.text = itemData.score.ToString() + "/";
        timesSpokenText.text = itemData.saidtimes.ToString();
        Tools.SetWordScoreBar(wordBarChart, itemData.score);
    }

    public void OnItemClicked()
    {
        Data.FindMasterWord(word);
    }

}
