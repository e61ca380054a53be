/*
 * Scene version of the word score report: it sets the stars, pie chart and weak-IPA buttons, and
 * routes restart, next and quit to the Director.
 */
using CP.ProChart;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameScoreScene : MonoBehaviour
{
    public Text finalTime;
    public StarCtrl starCtrl;
    public PieChart scorePie;
    public Text scoreText;
    public IpaCtrl ipaCtrl;
    public Text resultText;
    int score;
    public GameObject wordResult;
    public GameObject paragraphResult;
    // Start is called before the first frame update
    void Start()
    {
        wordResult.SetActive(true);
        finalTime.text = "单词结果报告";

        score = Director.TallyGameScore();
        starCtrl.SetStars(score);
        Tools.SetPieChart(scorePie, scoreText, score, Constants.wordScoreMax);
        ipaCtrl.SetIPA(Data.GetWeakIpaList());

        // Shows only the unit's word total, taken from Data.gameData.wordlist.
        resultText.text = "单元单词量：" + Data.gameData.wordlist.Count.ToString();

    }

    // Update is called once per frame
    void Update()
    {
    }
    public void onRestartGameClicked()
    {
        // Clears the shared game-name list before reopening the same unit.
        GameScorePanelCtrl.GameName.Clear();
        Director.OpenUnit(Data.gameData.unitindex);
    }

    public void onNextLevelClicked()
    {
        onQuitGameClicked();
    }

    public void onQuitGameClicked()
    {
        Director.QuitGame();
    }

    public void PlayOk()
    {
        SceneManager.LoadScene(Constants.SceneMain);
    }
}
