/*
 * Shows a sentence one character at a time, each fading from full to zero alpha. It then hides the
 * sentence and enables the input so the player types it from memory. Awake stores the instance
 * reached through Get. When the last character's fade ends, action runs, and Jude compares the
 * input with the sentence by letters only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class PWTool : MonoBehaviour
{
    private static  PWTool instance;
    //单词淡入的句子
    public TextMeshProUGUI Que;//问题显示框
    /// <summary>
    /// Que's color as "#RRGGBB". Ani appends a two-digit alpha, so white runs from "#FFFFFFff" down
    /// to "#FFFFFF00".
    /// </summary>
    string str_color;
    private bool isShow;//是否正在显示
    private string str_Que;//原问题
    public GameObject Stopper;//屏蔽键盘
    public TMP_InputField Input;//输入框
    public TextMeshProUGUI Te;
    private string[] str;
    public static PWTool Get//动态单例
    {
        get
        {
            return instance;
        }
    }
    private int s = 0;
    /// <summary>
    /// Sentences across every paragraph of the running task, summed once and cached in s while
    /// non-zero.
    /// </summary>
    private int AllQue
    {
        get
        {
            if (s == 0)
            {
                for (int i = 0; i < Data.runTaskData.elementList.Count; i++)
                {
                    s += Data.runData.paragraphDict[Data.runTaskData.elementList[i].index].sentences.Count;
                }
            }
            return s;
        }
    }
    public Action action;
    private void Awake()
    {
        instance=this;
        str_color = "#" + Mathf.RoundToInt(Que.color.r * 255).ToString("X2") + Mathf.RoundToInt(Que.color.g * 255).ToString("X2") + Mathf.RoundToInt(Que.color.b * 255).ToString("X2");
    }
    public void QueShow()
    {
        // Each character is its own entry so its color tag can change on its own.
        str=new string[str_Que.Length];
        for(int i=0;i<str_Que.Length;i++)
        {
            str[i]=str_Que[i].ToString();
        }
        isShow = true;
        StartCoroutine(QueAni());
    }
    IEnumerator QueAni()
    {
        Stopper.SetActive(true);
        Input.interactable = false; 
        Que.gameObject.SetActive(true);
        // The keyboard is blocked and the input disabled. After half a second, one fade starts per
        // character, 0.08 s apart.
        yield return new WaitForSeconds(0.5f);
        for (int i=0;i< str.Length;i++)
        {
            if (i != str.Length - 1)
            {
                StartCoroutine(Ani(i, false));
            }
            else
            {
                StartCoroutine(Ani(i, true));
            }
            yield return new WaitForSeconds(0.08f);
        }
    }
    IEnumerator Ani(int s,bool isover)
    {
        string s1 = str[s];
        // Each fade has 256 steps of at least 0.005 s each, so it lasts at least about 1.3 s. Only
        // the last fade restores input and runs action.
        for (int i = 255; i >= 0; i--)
        {
            str[s]=("<color=" + str_color + i.ToString("x2") + ">" + s1 + "</color>");
            yield return new WaitForSeconds(0.005f);
        }
        if (isover)
        {
            isShow = false;
            Que.gameObject.SetActive(false);
            Que.text = str_Que;
            Input.interactable = true;
            Stopper.SetActive(false);
            Input.Select();
            action?.Invoke();
        }
    }
    private void Update()
    {
        if(isShow)
        {
            // While fading, the shown text is rebuilt each frame from the current tags.
            Que.text =String.Join("",str);
        }
    }
    /// <summary>
    /// 载入下一个问题
    /// </summary>
    /// <returns>次序</returns>
    public float LoadQue(string que)
    {       
        // Removes literal \p markers, tabs and newlines before display and comparison.
        str_Que= que.Trim().Replace("\\p","").Replace("\t", "").Replace("\n", ""); 
        Te.text = (Director.paragraphIdx+1) + "/" + AllQue;
        Input.text = "";
        // Fraction reached: sentence index 2 of 10 gives 0.3.
        return ((float)(Director.paragraphIdx + 1)) / AllQue;//返回次序
    }

    public bool Jude()
    {
        // Spacing and punctuation are ignored, but case still counts.
        if (DisSen(Input.text).Equals(DisSen(str_Que)))
        {
            return true;
        }
        else
        {
            return false;
        }

    }
    private string DisSen(string str)
    {
        str = Regex.Replace(str, "[^a-zA-Z]", "");
        return str;
    }
}
