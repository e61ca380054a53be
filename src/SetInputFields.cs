/*
 * Turns a space-separated sentence into rows of UI objects where some words become input fields to
 * fill in. The sentence mode picks one random non-punctuation word out of every five, and the word
 * mode shows every word as a field and then SetOnInputField leaves one in five open. Each call
 * destroys the rows made by the previous call, which are tracked in tTransforms. Every blank's
 * GameObject name holds its expected answer, and callers compare typed text against it. The
 * layouts are rebuilt at once after building so the sizes are right in the same frame.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs inputField, text, tra (a holder for text plus field) and inputs (a row) are cloned
/// and activated, so they can stay inactive in the scene.
/// </summary>
public class SetInputFields : MonoBehaviour
{
    public InputField inputField;
    public Text text;
    public Transform tra;
    public Transform inputs;
    [Tooltip("需要添加单词进来的列表")]
    public List<InputField> inputFields;
    [Tooltip("随机需要填写的列表")]
    public List<InputField> onInputFields;
    [Tooltip("需要填写的单词")]
    public List<string> words;

    [Tooltip("实例化出来的物体列表")]
    public List<Transform> tTransforms;
    /// <summary>
    /// Tokens that are exactly one of these are never chosen as blanks in the sentence mode.
    /// </summary>
    private List<string> symbolList = new List<string> { "...", "-", "—", "(", ")", "{", "}", "[", "]", "@", "<", ">", "\"", ",", ".", "?", "!", ":", ";", "/", "$", "%", "¥", "°C", "CO₂" };
    /// <summary>
    /// Parent layout that is rebuilt together with this object's own RectTransform after every
    /// change.
    /// </summary>
    public RectTransform rectInputFields;
    private RectTransform rectTransform;

    public void Awake()
    {
        // Cached for the forced layout rebuilds; both build methods and onInputChange need Awake
        // to have run first.
        rectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// 解析课文（输入框 + 课文）
    /// </summary>
    /// <param name="pStr"></param>
    public void SetTextAndInputFields(string pStr)
    {
        // Rows from the previous call are destroyed before new ones are made, so repeated calls
        // don't stack sentences.
        if (tTransforms == null)
        {
            tTransforms = new List<Transform>();
        }
        //销毁数组里的物体
        for (int i = 0; i < tTransforms.Count; i++)
        {
            Destroy(tTransforms[i].gameObject);
        }
        tTransforms.Clear();
        // Splitting on single spaces, so a double space yields an empty token, which is never
        // chosen as a blank.
        string[] pStrs = pStr.Split(' ');
        int infoLength;
        // Number of blanks wanted is the number of words divided by five, rounded up: 12 words
        // give 3 groups.
        if (pStrs.Length % 5 == 0)
        {
            infoLength = pStrs.Length / 5;
        }
        else
        {
            infoLength = (pStrs.Length / 5) + 1;
        }
        onInputFields = new List<InputField>();
        var list = new List<int>();
        int j = 0;
        for (int i = 0; i < infoLength; i++)
        {
            // Group i covers indices [i*5, (i+1)*5), cut at the word count. Random.Range with ints
            // excludes the upper bound, so the pick stays inside the group.
            int iT = (i + 1) * 5;
            if (iT > pStrs.Length)
            {
                iT = pStrs.Length;
            }
            var rInt = UnityEngine.Random.Range(i * 5, iT);
            if (pStrs[rInt] != "" && pStrs[rInt] != null)
            {
                // A token that is a listed symbol, or is empty once punctuation and "°C" are
                // stripped, is rejected. i-- then retries the same group with a new random pick.
                if (symbolList.Contains(pStrs[rInt]) || Regex.Replace(pStrs[rInt], "[\",.?!:;/$%¥]", "").Replace("°C", "") == "")
                {
                    i--;
                }
                else
                {
                    list.Add(rInt);
                }
            }
            else
            {
                i--;
            }
            // j counts every attempt, so after 101 attempts the loop stops even if a group of only
            // symbols keeps failing, and list may then hold fewer picks than groups.
            j++;
            if (j > 100)
            {
                break;
            }
        }
        // Mutable copy of the tokens; the build loop below reads from it by index, and those
        // indices match the picks in list.
        var newPstrs = new List<string>();
        foreach (var item in pStrs)
        {
            newPstrs.Add(item);
        }
        foreach (var item in list)
        {
            var itemStr = newPstrs[item];
            var str = Regex.Replace(itemStr, "[\",.?!:;/$%¥]", "");
            str = str.Replace("°C", "");
            var strs = itemStr.Replace(str, " ").Split(' ');
            Debug.Log(strs.Length);
            int iiii = 0;
            foreach (var item1 in strs)
            {
                if (item1 == "")
                {
                    iiii++;
                }
            }
        }//检查
        // maxNum roughly counts characters on the current row; at 35 or more, a new row with a
        // fresh Text is started before placing the next word.
        int maxNum = 0;
        var targetTra = Instantiate(inputs, transform);
        tTransforms.Add(targetTra);
        targetTra.gameObject.SetActive(true);
        var curTex = Instantiate(text, targetTra);
        curTex.gameObject.SetActive(true); int ii = 0;
        foreach (var item in newPstrs)
        {
            if (maxNum >= 35)
            {
                targetTra = Instantiate(inputs, transform);
                tTransforms.Add(targetTra);
                targetTra.gameObject.SetActive(true);
                curTex = Instantiate(text, targetTra);
                curTex.gameObject.SetActive(true);
                maxNum = 0;
            }
            // Each word adds its length plus one for the space, and a blank adds another 6 for the
            // field's width.
            maxNum += item.Length + 1;
            if (list.Contains(ii))
            {
                maxNum += 6;
                // str is the bare word. Replacing it with a space in the token and splitting
                // leaves the punctuation around it. "dinner?" gives ["", "?"], "(word)" gives
                // ["(", ")"], and "ice-cream" (dash not stripped) gives ["", ""].
                var str = Regex.Replace(item, "[\",.?!:;/$%¥]", "");
                str = str.Replace("°C", "");
                var strs = item.Replace(str, " ").Split(' ');
                Debug.Log(strs.Length);
                int iiii = 0;
                foreach (var item1 in strs)
                {
                    if (item1 == "")
                    {
                        iiii++;
                    }
                }
                // A single part means str was not found in the token, e.g. "a.m." strips to "am".
                // The whole token then becomes one field named with the token itself.
                if (strs.Length < 2)
                {
                    Debug.Log(item + " " + str);
                    var iF = Instantiate(inputField, targetTra);
                    iF.gameObject.name = item;
                    iF.gameObject.SetActive(true);
                    onInputFields.Add(iF);
                }
                else
                {
                    // iiii is the number of empty parts. 0 means punctuation on both sides (text,
                    // field, text in one holder), 1 means punctuation on one side, and 2 means a
                    // bare word placed straight in the row.
                    switch (iiii)
                    {
                        case 0:
                            Debug.Log(strs[0] + str + strs[1]);
                            var tra = Instantiate(this.tra, targetTra);
                            tra.gameObject.SetActive(true);
                            Debug.Log(strs[0] + str + strs[1]);
                            var tex = Instantiate(text, tra);
                            tex.text = strs[0];
                            tex.gameObject.SetActive(true);
                            var iF = Instantiate(inputField, tra);
                            iF.gameObject.name = str;
                            iF.gameObject.SetActive(true);
                            onInputFields.Add(iF);
                            tex = Instantiate(text, tra);
                            tex.text = strs[1];
                            tex.gameObject.SetActive(true);
                            break;
                        case 1:
                            tra = Instantiate(this.tra, targetTra);
                            tra.gameObject.SetActive(true);
                            if (strs[0] == "")
                            {
                                Debug.Log(str + strs[1]);
                                iF = Instantiate(inputField, tra);
                                iF.gameObject.name = str;
                                iF.gameObject.SetActive(true);
                                onInputFields.Add(iF);
                                tex = Instantiate(text, tra);
                                tex.text = strs[1];
                                tex.gameObject.SetActive(true);
                            }
                            else
                            {
                                Debug.Log(strs[0] + str);
                                tex = Instantiate(text, tra);
                                tex.text = strs[0];
                                tex.gameObject.SetActive(true);
                                iF = Instantiate(inputField, tra);
                                iF.gameObject.name = str;
                                iF.gameObject.SetActive(true);
                                onInputFields.Add(iF);
                            }
                            break;
                        case 2:
                            iF = Instantiate(inputField, targetTra);
                            iF.gameObject.name = str;
                            iF.gameObject.SetActive(true);
                            onInputFields.Add(iF);
                            break;
                        default:
                            break;
                    }
                }
                // After a blank, a fresh Text is started so the words that follow appear after the
                // field and not before it.
                curTex = Instantiate(text, targetTra);
                curTex.gameObject.SetActive(true);
            }
            else
            {
                // Words that aren't blanks are appended to the current Text, which is why each
                // Text begins with a space.
                curTex.text += " " + item;
            }
            ii++;
        }
        // Rebuilding at once lets rows and the parent take their new sizes now rather than at the
        // next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectInputFields);
    }

    /// <summary>
    /// 解析单词（输入框Item 一行 逢某词随机一个需要填写的）
    /// </summary>
    /// <param name="pStr"></param>
    public void SetInputField(string pStr, int maxNum = 5)
    {
        // Word mode: every token becomes a field, text or holder. Rows hold up to maxNum items,
        // and SetOnInputField then decides which fields stay open.
        if (tTransforms == null)
        {
            tTransforms = new List<Transform>();
        }
        //销毁数组里的物体
        for (int i = 0; i < tTransforms.Count; i++)
        {
            Destroy(tTransforms[i].gameObject);
        }
        tTransforms.Clear();
        // Both lists are rebuilt on each call; words gets every stripped token in order, including
        // ones that produce no UI.
        inputFields = new List<InputField>(); words = new List<string>();
        string[] pStrs = pStr.Split(' ');
        var targetTra = Instantiate(inputs, transform);
        tTransforms.Add(targetTra);
        targetTra.gameObject.SetActive(true);
        // num counts items on the current row. When it passes maxNum, a new row starts and num
        // becomes 1 for the item being placed.
        int num = 0;
        for (int i = 0; i < pStrs.Length; i++)
        {
            var itemStr = pStrs[i];
            num++;
            if (num > maxNum)
            {
                num = 0;
                num++;
                targetTra = Instantiate(inputs, transform);
                tTransforms.Add(targetTra);
                targetTra.gameObject.SetActive(true);
            }
            // Only " , . ? ! are stripped in this mode, so a dash or a colon stays part of str.
            var str = Regex.Replace(itemStr, "[\",.?!]", "");
            words.Add(str);
            try
            {
                // String.Replace throws when str is empty, e.g. for a token that is only "?". That
                // token then goes to the catch, which creates nothing unless str holds a dash.
                var strs = itemStr.Replace(str, " ").Split(' ');
                Debug.Log(strs.Length);
                int iiii = 0;
                foreach (var item in strs)
                {
                    if (item == "")
                    {
                        iiii++;
                    }
                }
                switch (iiii)
                {
                    case 0:
                        var tra = Instantiate(this.tra, targetTra);
                        tra.gameObject.SetActive(true);
                        Debug.Log(strs[0] + str + strs[1]);
                        var tex = Instantiate(text, tra);
                        tex.text = strs[0];
                        tex.gameObject.SetActive(true);
                        var iF = Instantiate(inputField, tra);
                        iF.gameObject.name = str;
                        iF.gameObject.SetActive(true);
                        inputFields.Add(iF);
                        tex = Instantiate(text, tra);
                        tex.text = strs[1];
                        tex.gameObject.SetActive(true);
                        break;
                    case 1:
                        tra = Instantiate(this.tra, targetTra);
                        tra.gameObject.SetActive(true);
                        if (strs[0] == "")
                        {
                            //first
                            Debug.Log(str + strs[1]);
                            iF = Instantiate(inputField, tra);
                            iF.gameObject.name = str;
                            iF.gameObject.SetActive(true);
                            inputFields.Add(iF);
                            tex = Instantiate(text, tra);
                            tex.text = strs[1];
                            tex.gameObject.SetActive(true);
                        }
                        else
                        {
                            //last
                            Debug.Log(strs[0] + str);
                            tex = Instantiate(text, tra);
                            tex.text = strs[0];
                            tex.gameObject.SetActive(true);
                            iF = Instantiate(inputField, tra);
                            iF.gameObject.name = str;
                            iF.gameObject.SetActive(true);
                            inputFields.Add(iF);
                        }
                        break;
                    case 2:
                        //symbol
                        Debug.Log(str);
                        // A one-character dash token is shown as plain text, and num is decreased
                        // so it does not use up one of the row's maxNum slots.
                        if (str.Trim().Length == 1)
                        {
                            if (str.Contains("-") || str.Contains("—"))
                            {
                                tex = Instantiate(text, targetTra);
                                tex.text = str.Trim();
                                tex.gameObject.SetActive(true);
                                if (num > 0)
                                {
                                    num--;
                                }
                            }
                            else
                            {
                                iF = Instantiate(inputField, targetTra);
                                iF.gameObject.name = str;
                                iF.gameObject.SetActive(true);
                                inputFields.Add(iF);
                            }
                        }
                        else
                        {
                            // Any longer symbol-free word, e.g. "ice-cream", becomes a field
                            // placed straight in the row.
                            iF = Instantiate(inputField, targetTra);
                            iF.gameObject.name = str;
                            iF.gameObject.SetActive(true);
                            inputFields.Add(iF);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                if (str.Contains("-") || str.Contains("—"))
                {
                    if (num > 0)
                    {
                        num--;
                    }
                    var tex = Instantiate(text, targetTra);
                    tex.text = str.Trim();
                    tex.gameObject.SetActive(true);
                }
            }

        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectInputFields);
        // Must run after the loop, since it chooses among the inputFields just built.
        SetOnInputField();
    }

    /// <summary>
    /// Keeps one random field out of every group of five open in onInputFields, and fills each
    /// other field with its answer, locks it and tints it. With 12 fields the groups are [0,5),
    /// [5,10) and [10,12). With no fields, nothing is chosen.
    /// </summary>
    public void SetOnInputField()
    {
        int infoLength;
        if (inputFields.Count % 5 == 0)
        {
            infoLength = inputFields.Count / 5;
        }
        else
        {
            infoLength = (inputFields.Count / 5) + 1;
        }
        onInputFields = new List<InputField>();
        List<int> list = new List<int>();
        for (int i = 0; i < infoLength; i++)
        {
            int iT = (i + 1) * 5;
            if (iT > inputFields.Count)
            {
                iT = inputFields.Count;
            }
            var rInt = UnityEngine.Random.Range(i * 5, iT);
            list.Add(rInt);
        }

        for (int i = 0; i < inputFields.Count; i++)
        {
            if (list.Contains(i))
            {
                onInputFields.Add(inputFields[i]);
            }
            else
            {
                // The GameObject name holds the expected word, so copying it into text shows the
                // solved answer.
                inputFields[i].text = inputFields[i].gameObject.name;
                inputFields[i].transition = Selectable.Transition.None;
                inputFields[i].interactable = false;
                inputFields[i].GetComponent<Image>().color = new Color(0.6933962f, 0.9235048f, 0f);
                LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
                LayoutRebuilder.ForceRebuildLayoutImmediate(rectInputFields);
            }
        }
    }
    //当输入框改变布局变化时重建布局
    public void onInputChange()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectInputFields);
    }
}
