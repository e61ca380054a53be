/*
 * Shows one score category: the score times ten as an integer label and as a slider fraction of
 * 100, e.g. 7.5 gives "75" and 0.75, then refreshes the layout.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreItem_EssayEvalute : MonoBehaviour
{
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI typeText;

    public Slider scoreSlider;

    public void Init(float pScore, string typeStr)
    {
        float score = pScore * 10;

        scoreText.text = ((int)score).ToString();

        scoreSlider.value = score / 100;

        typeText.text = typeStr;

        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }
}
