/*
 * A crossword clue button showing a word's translation. A click checks whether its num equals the
 * shared static Clicknum and reports the result to CrossWordGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CrossWord;

public class CwordTran : MonoBehaviour
{
    public CrossWord.CWord word;
    public int num;
    /// <summary>
    /// Shared by all instances: the number currently chosen; NumBar child Clicknum - 1 is its
    /// button.
    /// </summary>
    public static int Clicknum;
    public Transform Numbar;
    public Text text;
    public Button Btn;
    /// <summary>
    /// Shared count of correct matches across all instances.
    /// </summary>
    public static int allNum;
    public bool isgame = true;

    /// <summary>
    /// Resets whenever the button is shown: white text, badge child 0 hidden but holding num, and
    /// interactivity taken from isgame.
    /// </summary>
    void OnEnable()
    {
        text.text = word.Tran;
        text.color = Color.white;
        Btn.transform.GetChild(0).gameObject.SetActive(false);
        Btn.transform.GetChild(0).GetComponentInChildren<Text>(true).text = num.ToString();
        Btn.interactable = isgame;
        Numbar = CrossWordGame.Get.NumBar;
    }

    public void BtnClick()
    {
        if (num == Clicknum)
        {
            Btn.transform.GetChild(0).gameObject.SetActive(true);
            Btn.interactable = false;
            text.color = Color.green;
            // NumBar children are zero-based, so number 3 disables child 2.
            Numbar.GetChild(Clicknum - 1).GetComponent<Button>().interactable = false;
            allNum++;
            CrossWordGame.Get.onCorrectAnswer();
        }
        else
        {
            StartCoroutine(Wrong());
            CrossWordGame.Get.onWrongAnswer();
        }
    }

    /// <summary>
    /// Shows child 1 for 1.5 s and keeps the button disabled meanwhile, so repeat clicks cannot
    /// fire.
    /// </summary>
    IEnumerator Wrong()
    {
        Btn.transform.GetChild(1).gameObject.SetActive(true);
        Btn.interactable = false;
        yield return new WaitForSeconds(1.5f);
        Btn.transform.GetChild(1).gameObject.SetActive(false);
        Btn.interactable = true;
    }
}
