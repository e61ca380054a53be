/*
 * Plain data on a word object: the word, its number, its text label and a top flag.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WordItemObj_RedingGame:MonoBehaviour
{
    public string word;
    public int num;
    public TextMeshProUGUI text;
    public bool isTop;


}
