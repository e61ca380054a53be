/*
 * Shows one line's score badge. The panel hides itself at start and appears when SetScoreUI
 * colours the badge, labels its level and sets three rows of stars.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogueSpeakingScoreCtrl_0 : MonoBehaviour
{
    public Image scoreImage;
    public SpeakingScore_StarsCtrl fluencyStarsCtrl;
    public SpeakingScore_StarsCtrl accuracyStarsCtrl;
    public SpeakingScore_StarsCtrl integrityStarsCtrl;

    private void Start()
    {
        gameObject.SetActive(false);
    }

    private void Update()
    {
    }

    public void SetScoreUI(float score, float _fs, float _as, float _is)
    {
        gameObject.SetActive(true);
        scoreImage.color = Tools.GetScoreColor(score);
        scoreImage.transform.Find("ScoreLevel").GetComponent<Text>().text = Tools.GetScoreLevel(score, true);
        // A sub-score of exactly -1 hides its star row, although SetStar is still called with that
        // -1.
        fluencyStarsCtrl.gameObject.SetActive(_fs != -1);
        fluencyStarsCtrl.SetStar(_fs);
        accuracyStarsCtrl.gameObject.SetActive(_as != -1);
        accuracyStarsCtrl.SetStar(_as);
        integrityStarsCtrl.gameObject.SetActive(_is != -1);
        integrityStarsCtrl.SetStar(_is);
    }
}
