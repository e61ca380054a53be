/*
 * Writes the four scores of one sentence into their text fields and also puts the word grade on a
 * slider.
 */
using UnityEngine;
using UnityEngine.UI;
public class SentenceScore : MonoBehaviour
{
    public Text accuracyScoreText;

    public Text integrityScoreText;

    public Text fluencyScoreText;

    public Text wordGradeText;
    public Slider wordGradeSlider;

    public void SetScoreText(int wordGrade, int accuracy, int integrity, int fluency)
    {
        // The slider clamps the grade to its own minimum and maximum.
        wordGradeSlider.value = wordGrade;
        wordGradeText.text = wordGrade.ToString();
        accuracyScoreText.text = accuracy.ToString();
        integrityScoreText.text = integrity.ToString();
        fluencyScoreText.text = fluency.ToString();
    }
}
