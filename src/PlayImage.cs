/*
 * Plays a timed reveal: after one second it shows READY, SET and GO one second apart, then one
 * word of clozeRandom.wordList every half second, and one second after the last word it hides
 * itself and calls ImageCallback. Each new label is inserted as the first sibling. The previous
 * label is emptied with its size fitter turned off, so it keeps its width as a blank box. Six
 * words take 4 + 6 × 0.5 + 1 = 8 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayImage : MonoBehaviour
{
    public List<GameObject> gameObjects;
    public GameObject image;
    public DialogueReading clozeRandom;
    GameObject tImage;

    private void OnEnable()
    {
        // As the last sibling, the overlay draws above the rest of its parent's children.
        transform.SetAsLastSibling();
        if (gameObjects == null)
        {
            gameObjects = new List<GameObject>();
        }
        // Labels from an earlier run are destroyed, so each enable starts empty.
        for (int i = 0; i < gameObjects.Count; i++)
        {
            Destroy(gameObjects[i]);
        }
        gameObjects.Clear();
        StartCoroutine("StarGame");
    }

    /// <summary>
    /// Clears isPlay on clozeRandom whenever the overlay is hidden, including at the end of Game.
    /// </summary>
    private void OnDisable()
    {
        clozeRandom.isPlay = false;
    }

    IEnumerator StarGame()
    {
        yield return new WaitForSeconds(1f);
        tImage = Instantiate(image, transform);

        gameObjects.Add(tImage);
        tImage.transform.SetAsFirstSibling();
        // A green label with white text marks the current step.
        tImage.GetComponent<Image>().color = new Color(74f/255f, 213f/255f, 128f/255f);;
        Text tText = tImage.GetComponentInChildren<Text>();
        tText.color = new Color(1f, 1f, 1f);
        tText.text = "     READY    ";
        LayoutRebuilder.ForceRebuildLayoutImmediate(tImage.GetComponent<RectTransform>());
        yield return new WaitForSeconds(1f);
        // Turning the fitter off before clearing the text keeps the old label at its text width;
        // it is then turned white with black text.
        tImage.GetComponent<ContentSizeFitter>().enabled = false;
        tImage.GetComponentInChildren<Text>().text = "";
        tImage.GetComponent<Image>().color = new Color(1f, 1f, 1f);
        tText.color = new Color(0, 0, 0);

        tImage = Instantiate(image, transform);
        gameObjects.Add(tImage);
        tImage.transform.SetAsFirstSibling();
        tImage.GetComponent<Image>().color = new Color(74f/255f, 213f/255f, 128f/255f);
        tText = tImage.GetComponentInChildren<Text>();
        tText.color = new Color(1f, 1f, 1f);
        tText.text = "    SET    ";
        LayoutRebuilder.ForceRebuildLayoutImmediate(tImage.GetComponent<RectTransform>());


        yield return new WaitForSeconds(1f);
        tImage.GetComponent<ContentSizeFitter>().enabled = false;
        tImage.GetComponentInChildren<Text>().text = "";
        tImage.GetComponent<Image>().color = new Color(1f, 1f, 1f);
        tText.color = new Color(0, 0, 0);

        tImage = Instantiate(image, transform);
        gameObjects.Add(tImage);
        tImage.transform.SetAsFirstSibling();
        tImage.GetComponent<Image>().color = new Color(74f / 255f, 213f / 255f, 128f / 255f);
        tText = tImage.GetComponentInChildren<Text>();
        tText.color = new Color(1f, 1f, 1f);
        tText.text = "    GO    ";
        LayoutRebuilder.ForceRebuildLayoutImmediate(tImage.GetComponent<RectTransform>());
        yield return new WaitForSeconds(1f);
        tImage.GetComponent<Image>().color = new Color(1f, 1f, 1f);
        tText.color = new Color(0, 0, 0);
        StartCoroutine("Game");
    }

    IEnumerator Game()
    {
        for (int i = 0; i < clozeRandom.wordList.Count; i++)
        {
            tImage.GetComponent<ContentSizeFitter>().enabled = false;
            tImage.GetComponentInChildren<Text>().text = "";
            // Every word gets a new label; the first pass also blanks the GO label the same way.
            tImage = Instantiate(image, transform);
            gameObjects.Add(tImage);
            tImage.transform.SetAsFirstSibling();
            tImage.GetComponentInChildren<Text>().text ="  "+ clozeRandom.wordList[i]+" ";
            LayoutRebuilder.ForceRebuildLayoutImmediate(tImage.GetComponent<RectTransform>());
            yield return new WaitForSeconds(0.5f);
        }
        yield return new WaitForSeconds(1f);
        // Deactivating runs OnDisable at once, so isPlay is already false when ImageCallback runs.
        this.gameObject.SetActive(false);
        clozeRandom.ImageCallback();
    }

    void Update()
    {
        
    }
}
