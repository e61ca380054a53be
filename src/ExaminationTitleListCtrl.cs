/*
 * Rebuilds a question title from a list of fragments. Consecutive text fragments are merged into
 * one copy of the text template. Each fragment containing <img> becomes a copy of the image
 * template, with its sprite built by Tools.Base64StringToSprite. The templates stay hidden, and
 * every copy is tracked in gameObjects so the next Init destroys them before building again.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ExaminationTitleListCtrl : MonoBehaviour
{
    public TextMeshProUGUI titText;
    public Image image;

    private List<GameObject> gameObjects;
    public void Init(List<string> title)
    {
        titText.gameObject.SetActive(false);
        image.gameObject.SetActive(false);
        if (gameObjects == null)
        {
            gameObjects = new List<GameObject>();
        }
        for (int i = 0; i < gameObjects.Count; i++)
        {
            Destroy(gameObjects[i]);
        }
        gameObjects.Clear();


        string tempstr = "";
        // A text copy is created in advance. It is filled when an image fragment or the end of the
        // list closes the current run of text.
        TextMeshProUGUI tempText = Instantiate(titText, titText.transform.parent);
        foreach (var item in title)
        {
            if (!item.Contains("<img>"))
            {
                // <br/> becomes a newline and paragraph tags are dropped. A fragment that
                // contained either paragraph tag also gets a trailing newline. For example,
                // "<p>Hello</p>" adds "Hello\n".
                tempstr += item.Replace("<br/>", "\n").Replace("<p>", "").Replace("</p>", "");
                if (item.Contains("<p>") || item.Contains("</p>"))
                {
                    tempstr += "\n";
                }
            }
            else
            {
                // Pending text is flushed before the image so the original order is kept. A fresh
                // text copy is then started for any text that follows.
                if (tempstr != "")
                {
                    tempText.text = tempstr;
                    tempText.gameObject.SetActive(true);
                    gameObjects.Add(tempText.gameObject);

                    tempstr = "";
                    tempText = Instantiate(titText, titText.transform.parent);
                }

                var tempImage = Instantiate(image, image.transform.parent);
                tempImage.sprite = Tools.Base64StringToSprite(item);
                tempImage.gameObject.SetActive(true);
                gameObjects.Add(tempImage.gameObject);
            }
        }

        if (tempstr != "")
        {
            tempText.text = tempstr;
            tempText.gameObject.SetActive(true);
            gameObjects.Add(tempText.gameObject);

            tempstr = "";
        }
        else
        {
            // Reached when no text followed the last image or the list was empty. In that case the
            // spare pre-made copy is removed.
            Destroy(tempText.gameObject);
        }

        Tools.UpdateLayout(titText.transform.parent.GetComponent<RectTransform>());
    }
}
