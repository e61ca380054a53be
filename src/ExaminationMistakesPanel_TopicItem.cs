/*
 * Fills one mistake row from either an exam topic or a grammar mistake record, setting the title,
 * the type and a rich text answer history. Each Init stores its data, resets the record text and
 * sets the arrow rotation from whether the title is shown.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExaminationMistakesPanel_TopicItem : MonoBehaviour
{

    [SerializeField] public TextMeshProUGUI titText;
    [SerializeField] public TextMeshProUGUI allText;
    [SerializeField] public TextMeshProUGUI typeText;
    [SerializeField] public TextMeshProUGUI recordText;
    [SerializeField] public Transform imageTrm;
    [SerializeField] public Button button;

    private bool isAll;
    public ExaminationTopicDate examinationTopicDate;
    public Grammar_MistakesRecordWebData mistakesRecordWebData;

    public void Init(ExaminationTopicDate pExaminationTopicDate)
    {
        examinationTopicDate = pExaminationTopicDate;
        recordText.text = "";
        isAll = false;
        InitImage();
        var title = "";
        // Type 0 takes the single question's title and type 1 the complex one's. Any other type
        // leaves the title empty.
        if (examinationTopicDate.type == 0)
        {
            title = Tools.GetExamTitle(examinationTopicDate.single.title);
        }
        else if (examinationTopicDate.type == 1)
        {
            title = Tools.GetExamTitle(examinationTopicDate.complex.title);
        }
        titText.text = title;
        typeText.text = examinationTopicDate.typeSub;
        button.onClick.AddListener(() =>
        {
        });

        // Each record line is a green check when result is 1 and a red cross otherwise, followed
        // by the answers and the date. For example, results 1 then 0 give one green line and one
        // red line.
        if (pExaminationTopicDate.record != null && pExaminationTopicDate.record.Count > 0)
        {
            recordText.text = "     答题记录：\n";
            foreach (var item in pExaminationTopicDate.record)
            {
                //答题对错
                recordText.text += "     " + (item.result == 1 ? "<color=green>√ " : "<color=red>× ") +
                    //答案
                    GetRecord(item.userAnswers) + " " +
                    item.date + "</color>\n";
            }
        }
    }

    public void Init(Grammar_MistakesRecordWebData pExaminationTopicDate)
    {
        mistakesRecordWebData = pExaminationTopicDate;
        isAll = false;
        InitImage();
        recordText.text = "";
        titText.text = pExaminationTopicDate.title.QUESTION;
        typeText.text = pExaminationTopicDate.title.TYPE;
        button.onClick.AddListener(() =>
        {
        });

        if (pExaminationTopicDate.record != null && pExaminationTopicDate.record.Count > 0)
        {
            recordText.text = "     答题记录：\n";
            foreach (var item in pExaminationTopicDate.record)
            {
                // Here userAnswers is a single string, and an empty one shows the placeholder
                // instead.
                recordText.text += "     " + (item.result == 1 ? "<color=green>√ " : "<color=red>× ") +
                                   (item.userAnswers == "" ? "无" : item.userAnswers) + " " +
                                   item.date + "</color>\n";
            }
        }
    }

    /// <summary>
    /// Rotates the arrow 180 degrees while titText is active and back to 0 otherwise.
    /// </summary>
    private void InitImage()
    {
        if (titText.gameObject.activeSelf)
        {
            imageTrm.localEulerAngles = new Vector3(0, 0, 180);
        }
        else
        {
            imageTrm.localEulerAngles = new Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// Joins the answers with single spaces and trims the trailing one, so A and C give "A C". An
    /// empty list or one holding only blanks gives the placeholder.
    /// </summary>
    private string GetRecord(List<string> vs)
    {
        var result = string.Empty;
        foreach (var item in vs)
        {
            result += item + " ";
        }
        result = result.Trim();
        if (result == string.Empty)
        {
            result = "无";
        }
        return result;
    }
}
