/*
 * Builds the word-tile exercise from a fixed sentence the way DialogueReading.InitWord does, but
 * without grading: clicking a tile moves it between the bottom and top panels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestSentence : MonoBehaviour
{
    public VerticalPanel verticalPanel;
    public TopVerticalPanel topVertical;
    public Transform parent;
    private Dictionary<int, string> lineDic;
    // Start is called before the first frame update
    void Start()
    {
        string sentence =
            "My project is all about donuts. I talk about the history of donuts. I will make ten different kinds of donuts. And people can taste them all.";
        // Splitting on spaces keeps punctuation on its word, so "donuts." becomes a tile of its
        // own.
        var lines1 = sentence.Split(' ');
        List<string> list = new List<string>();
        foreach(var item in lines1) {
            list.Add(item);
        }

        lineDic = GameModule.GetRandomList(list);

        verticalPanel.Init();
        topVertical.Init(true);
        foreach (var item in lineDic) {
            WordItem_ReadingGame wordItem = Instantiate(verticalPanel.wordItem, parent);
            wordItem.gameObject.SetActive(true);
            wordItem.Init(item.Key,item.Value);
            // Each tile joins the bottom panel only after its layout update, once its width is
            // known.
            StartCoroutine(Tools.UpdateLayout(wordItem.GetComponent<RectTransform>(), () => {
                verticalPanel.AddWordItem(wordItem);
            }));
            wordItem.button.onClick.AddListener(() =>
            {
                if (wordItem.wordItemObj.isTop)
                {
                    topVertical.DeleteWordItem(wordItem.wordItemObj);
                }
                else
                {
                    topVertical.AddWordItem(wordItem.wordItemObj);
                }
                wordItem.wordItemObj.isTop = !wordItem.wordItemObj.isTop;
            });
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
