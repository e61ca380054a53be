/*
 * A word tile for a word exercise: an UP tile shows the word itself, and a DOWN tile shows the
 * word's Chinese meanings, one per line. A click compares the tile's word with
 * basicWord3.element.index. On a match it copies the tile text into basicWord3.chineseText and
 * calls InitBasic; otherwise it swaps the background to the second sprite. The record, model and
 * replay handlers act only while the shared voice module's isClick is false, and each first hands
 * this tile's buttons to that module through ChangeButton.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BasicWordItem : MonoBehaviour
{
    public BasicWordItemType type;
    /// <summary>
    /// Index 0 is the normal background that Init sets; index 1 is shown after a click on a
    /// non-matching tile.
    /// </summary>
    public Sprite[] spriteList = new Sprite[2];
    public Button recordButton;
    public Button stopButton;
    public Button modelButton;
    public Button replayButton;
    public Image scoreImage;
    public GameObject buttonPane;
    public Button button;
    public Image bgImage;
    public TextMeshProUGUI text;
    public BasicWord3 basicWord3;
    public  string word;
    public bool isCliked;
    public AudioClip audioClip;
    public BasicWordItem basicWordItem;

    /// <summary>
    /// 初始化单词
    /// </summary>
    /// <param name="pWord"></param>
    public void Init(string pWord)
    {
        word = pWord;
        bgImage.sprite = spriteList[0];
        // onButtonClicked reacts only while this flag is true, and Init is the only place that
        // sets it.
        isCliked = true;
        switch (type)
        {
            case BasicWordItemType.UP:
                text.text = word;
                buttonPane.SetActive(false);
                break;
            case BasicWordItemType.DOWN:
                WordData.WordObj w = Data.FindMasterWord(word);
                string c = "";
                // Meanings that are empty or a single space are skipped. Spaces inside a meaning
                // become non-breaking spaces, so TextMeshPro wraps only between meanings: for
                // example, "n. apple" is shown as one unbroken line.
                if (w.c1 != "" && w.c1 != " ")
                {
                    c =  w.c1.Replace(" ", "\u00A0");
                }
                if (w.c2 != "" && w.c2 != " ")
                {
                    c += "\n" + w.c2.Replace(" ", "\u00A0");
                }
                if (w.c3 != "" && w.c3 != " ")
                {
                    c += "\n" + w.c3.Replace(" ", "\u00A0");
                }

                // Trim drops the leading "\n" that remains when c1 is skipped but c2 or c3 is
                // present.
                text.text = c.Trim();
                break;
        }
    }

    public void onButtonClicked()
    {
        if (isCliked)
        {
            if (word == basicWord3.element.index)
            {

                basicWord3.chineseText.text = text.text;
                basicWord3.InitBasic();
            }
            else
            {
                bgImage.sprite = spriteList[1];
                
            }    
        }
    }

    public void onRecordButtonClicked()
    {

        if (!CoreEngine.Get.voiceModule.isClick)
        {
            ChangeButton();
            Chivox.SentText = word;
            string[] words = word.Split(' ');

            // The time limit grows with the word count: "good morning" splits into 2 parts, so the
            // limit is 2 × spendTime.
            basicWord3.gameMaxTime = words.Length * Director.gameScoreDataStruct.spendTime;
            CoreEngine.Get.voiceModule.onRecordButtonClicked(AILayer.AiEngine.RecordType.WORD,word, basicWord3.gameMaxTime);
        }
    }

    public void onReplayButtonClicked()
    {
        if (!CoreEngine.Get.voiceModule.isClick)
        {
            if (audioClip)
            {
                ChangeButton();
                CoreEngine.Get.voiceModule.OnReplayButtonClicked(audioClip);
            }
        }
    }

    public void onStopButtonClicked()
    {
        CoreEngine.Get.voiceModule.onStopButtonClicked();
    }

    public void onModelButtonClicked()
    {
        if (!CoreEngine.Get.voiceModule.isClick)
        {
            ChangeButton();
            Chivox.SentText = word;
            CoreEngine.Get.voiceModule.onModelButtonClicked();
        }
    }

    /// <summary>
    /// 初始化按钮
    /// </summary>
    void ChangeButton()
    {
        // The voice module holds one shared set of button objects. It returns early when its
        // record button already refers to this tile's record button; otherwise it takes all four
        // of this tile's buttons.
        if(CoreEngine.Get.voiceModule.recordButton&& CoreEngine.Get.voiceModule.recordButton == recordButton)
        {
            return;
        }
        CoreEngine.Get.voiceModule.recordButton = recordButton.gameObject;
        CoreEngine.Get.voiceModule.replayButton = replayButton.gameObject;
        CoreEngine.Get.voiceModule.stopButton = stopButton.gameObject;
        CoreEngine.Get.voiceModule.modelButton = modelButton.gameObject;
    }

}
