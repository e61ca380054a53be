/*
 * Builds a strip of thumbnail buttons from a hidden template button and shows the chosen picture
 * in a large image. Sprite names come from `Data.onMEQData.id` by counting its last four digits
 * upward `Data.onMEQData.Count` times. Each name is loaded from the book asset bundle. Clicking a
 * thumbnail swaps the large image to that thumbnail's sprite, and the title comes from the same
 * data entry.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PPTGame : MonoBehaviour {

    public Button button;
    public Image onImage;
    public TextMeshProUGUI titText;
    private List<Button> buttonList;

    // Use this for initialization
    void Start () {

        if (buttonList == null)
        {
            buttonList = new List<Button>();
        }
        // Destroys any clones left from an earlier run; on the first run the list is empty and
        // nothing is destroyed.
        for (int i = 0; i < buttonList.Count; i++)
        {
            Destroy(buttonList[i].gameObject);
        }
        buttonList.Clear();
        // The template stays hidden so that only the clones made below show in the strip.
        button.gameObject.SetActive(false);
        List<string> names = GetListID(Data.onMEQData.id, Data.onMEQData.Count);
        foreach (string Name in names)
        {
            Button button2 = Instantiate(button, button.transform.parent);
            Sprite sprite = AssetbundleManager.BookBundle.LoadAsset<Sprite>(Name);
            button2.GetComponent<Image>().sprite = sprite;
            button2.gameObject.SetActive(true);
            buttonList.Add(button2);
            // `sprite` is declared inside the loop, so each listener captures its own sprite and
            // not the last one loaded.
            button2.onClick.AddListener(delegate
            {
                onImage.sprite = sprite;
            });
        }

        // When Count is zero the name list is empty and `names[0]` throws.
        onImage.sprite = AssetbundleManager.BookBundle.LoadAsset<Sprite>(names[0]);

        titText.text = Data.onMEQData.videoname;
        StartCoroutine(Tools.UpdateLayout(button.transform.parent.GetComponent<RectTransform>()));
    }

    // Update is called once per frame
    void Update () {
		
	}

    /// <summary>
    /// Example: id "pic0007" with Count 3 gives "pic0007", "pic0008" and "pic0009". The last four
    /// characters of id must parse as an int. The "0000" format pads to at least four digits, so
    /// 9999 + 1 becomes the five digits "10000".
    /// </summary>
    private List<string> GetListID(string id,int Count)
    {
        string str = id.Remove(id.Length - 4);
        List<string> list = new List<string>();
        for (int i = 0; i < Count; i++)
        {
            string name;
            int oo = (int.Parse(id.Substring(id.Length - 4)) + i);
            name = str + oo.ToString("0000");
            Debug.Log(name);
            list.Add(name);
        }
        return list;
    }

    public void onQuitButtonClicked()
    {
        Director.QuitGame();
    }
}
