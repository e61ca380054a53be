/*
 * Lays out a reading passage from a list of lines. A line containing a tab becomes the title, with
 * tabs removed and the title shown, so with several such lines the last one wins. All other lines
 * are joined with two trailing spaces, and each literal "\p" becomes a newline plus an indent.
 * Init fills legacy Text; InitTMP fills TextMeshPro.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using System;

public class SkimTraninerEngCtrl : MonoBehaviour
{
    public Text essayText;
    public Text titText;

    public TextMeshProUGUI essayText_TMP;
    public TextMeshProUGUI titText_TMP;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void Init(List<string> essay)
    {       
        string essayTxt= "";
        essayText.text = "";
        foreach (string str in essay)
        {          
            // With no tabbed line, the title keeps its previous text and active state.
            if (str.Contains("\t"))
            {
                titText.text = str.Replace("\t", "");
                titText.gameObject.SetActive(true);
            }
            else
            {               
                essayTxt += str+"  ";
            }
        }
        essayText.text = essayTxt.Replace("\\p", "\n     ");
    }
    public void InitTMP(List<string> essay)
    {
        string essayTxt = "";
        essayText_TMP.text = "";
        foreach (string str in essay)
        {
            if (str.Contains("\t"))
            {
                titText_TMP.text = str.Replace("\t", "");
                titText_TMP.gameObject.SetActive(true);
            }
            else
            {
                essayTxt += str + "  ";
            }
        }
        essayText_TMP.text = essayTxt.Replace("\\p", "\n     ");
    }

}
