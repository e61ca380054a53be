/*
 * A word tile. Init stores the word and number on the tile and its linked word object, shows the
 * word, clears the top flag and gives the tile one of four colours at random.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WordItem_ReadingGame :MonoBehaviour
{
    public string word;
    public int num;
    public Button button;
    public WordItemObj_RedingGame wordItemObj;
    public ContentSizeFitter contentSize;
    public Image image;
    private List<Color> colors=new List<Color>()
    {
        new Color(0.9647059f,0.1411765f,0.5529412f),
        new Color(0.07450981f,0.8235294f,0.427451f),
        new Color(0.9607843f,0.4352941f,0.1490196f),
        new Color(0.04313726f,0.772549f,0.8235294f)
    };
    public void Init(int pNum,string pWord)
    {
        wordItemObj.word = word = pWord;
        wordItemObj.num = num = pNum;
        wordItemObj.text.text = word;
        wordItemObj.isTop = false;
        // Random.Range with int arguments excludes the upper bound, so the index runs from 0 to 3.
        int randomNum = UnityEngine.Random.Range(0, colors.Count);
        image.color = colors[randomNum];
    }

  
}
