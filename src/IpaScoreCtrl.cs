/*
 * Shows each IPA code's average score as the label of a matching button among this object's
 * grandchildren. On enable it builds, once, a map from code to the grandchild named after that
 * code. It then recomputes the averages and writes each score into the Text of that code's button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class IpaScoreCtrl : MonoBehaviour
{
    Dictionary<string, GameObject> ipaButtonDict;

    // Update is called once per frame
    void Update()
    {

    }
    private void OnEnable()
    {
        // The map is built only on the first enable, so codes that appear in the student's scores
        // later never get a button.
        if (ipaButtonDict == null)
            CreateIpaButtonDict();
        CalculateIpaColors();
    }
    public void CalculateIpaColors()
    {
        Data.CalculateAverageIpaScores();

        foreach (var item in Data.student.ipaScores)
        {
            if (ipaButtonDict.ContainsKey(item.code))
            {
                var img = ipaButtonDict[item.code].GetComponent<Image>();
                // GetComponentInChildren also checks the button itself, so the Image found here
                // can be the button's own Image before the Text search below it.
                var txt = ipaButtonDict[item.code].GetComponentInChildren<Image>().GetComponentInChildren<Text>();
                if (txt == null)
                {
                    Debug.Log(item.code);
                }
                else
                {
                    txt.text = item.score.ToString();
                }
            }
        }
    }

    private void CreateIpaButtonDict()
    {
        ipaButtonDict = new Dictionary<string, GameObject>();
        foreach (var item in Data.student.ipaScores)
        {
            foreach (Transform item1 in transform)
            {
                // Only one level below each direct child is searched, and the first child holding
                // a match wins.
                Transform transform = item1.Find(item.code);

                if (transform != null)
                {
                    GameObject target = transform.gameObject;
                    ipaButtonDict.Add(item.code, target);
                    break; // ÕÒµ½×÷ÓÃÓò¾ÍÖ±½ÓÌø³ö²ãÊýÑ­»·£¬²»ÔÙÑ°ÕÒ
                }
            }
        }
    }
}
