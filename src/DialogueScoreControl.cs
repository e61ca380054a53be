/*
 * Shows the dialogue's overall result. It averages the per-line scores kept in DialogueScoreCtrl's
 * four static lists, then writes each average both as whole-point text and as stars.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DialogueScoreControl : MonoBehaviour
{
    public SpeakingScore_StarsCtrl wordGradeStars;
    public SpeakingScore_StarsCtrl accuracyStars;
    public SpeakingScore_StarsCtrl fluencyOverallStars;
    public SpeakingScore_StarsCtrl integrityStars;
    public TextMeshProUGUI gradeText;
    public TextMeshProUGUI accuracyText;
    public TextMeshProUGUI fluencyText;
    public TextMeshProUGUI integrityText;

    /// <summary>
    /// DialogueScoreCtrl.Init must have filled the lists first. An empty list gives a float 0/0
    /// below, which yields NaN rather than an exception.
    /// </summary>
    public void SetStars()
    {
        float grade = 0;
        float accuracy = 0;
        float fyg = 0;
        float integrity = 0;
        foreach (float item in DialogueScoreCtrl.wordGrade)
        {
            grade += item;
        }
        foreach (float item in DialogueScoreCtrl.accuracy)
        {
            accuracy += item;
        }
        foreach (float item in DialogueScoreCtrl.fluencyOverall)
        {
            fyg += item;
        }
        foreach (float item in DialogueScoreCtrl.integrity)
        {
            integrity += item;
        }
        // Lines that were never scored keep the 0 that Init gave them and still count in the
        // average; e.g. scores 80, 90 and one unread line give 170/3 = 56.67.
        grade /= DialogueScoreCtrl.wordGrade.Count;
        accuracy /= DialogueScoreCtrl.accuracy.Count;
        fyg /= DialogueScoreCtrl.fluencyOverall.Count;
        integrity /= DialogueScoreCtrl.integrity.Count;

        // The int cast truncates, so 56.67 shows as 56分, while the stars receive the unrounded
        // average.
        gradeText.text = (int)grade + "分";
        accuracyText.text = (int)accuracy + "分";
        fluencyText.text = (int)fyg + "分";
        integrityText.text = (int)integrity + "分";

        wordGradeStars.SetStar(grade);
        accuracyStars.SetStar(accuracy);
        fluencyOverallStars.SetStar(fyg);
        integrityStars.SetStar(integrity);
    }
}
