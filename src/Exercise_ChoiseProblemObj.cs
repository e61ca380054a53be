/*
 * One serialized multiple-choice question: text, options A to D, the correct answer, and the
 * learner's latest and first answers, which stay empty until set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
/// <summary>
/// 
/// 题目
/// 
/// </summary>
[System.Serializable]
public class Exercise_ChoiseProblemObj
{
    public string id;
    public string question = "";
    public string A = "";
    public string B = "";
    public string C = "";
    public string D = "";
    public string answer;
    public string types;
    public string selfAnswer = "";
    public string firstAnswer = "";
}
