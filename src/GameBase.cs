using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of the lesson games that run on the game controller object: it keeps the score and the
/// number of spoken attempts of the run, and serves the top bar's pause, continue, restart and
/// quit buttons.
/// </summary>
public class GameBase : MonoBehaviour
{
    /// <summary>
    /// The score of this run.
    /// </summary>
    public static int hScore;
    /// <summary>
    /// How often the learner has spoken in this run.
    /// </summary>
    public static int speakCount;
    /// <summary>
    /// The id of the game, the key of its record in the unit's session data.
    /// </summary>
    public static string gameID = "";

    protected GameTopBarCtrl_AIMS gameTopBar;
    protected bool isPaused;
    /// <summary>
    /// The index of the current word in the lesson's word list; -1 before the first.
    /// </summary>
    protected int wordIdx = -1;

    public virtual void Start()
    {
        Time.timeScale = 1;
        gameTopBar = FindObjectOfType<GameTopBarCtrl_AIMS>();
    }

    /// <summary>
    /// A new run: the score and the count start at 0.
    /// </summary>
    public virtual void StartGame()
    {
        hScore = 0;
        speakCount = 0;
        isPaused = false;
    }

    /// <summary>
    /// A speech result has arrived.
    /// </summary>
    public virtual void Callback()
    {
        speakCount++;
    }

    /// <summary>
    /// The run is over: its score is recorded for the unit's game, and the score panel of the scene
    /// shows it, or the game is left where the scene has none.
    /// </summary>
    public virtual void onWinGame()
    {
        isPaused = true;
        // The run's score joins the game's record of the unit (version_grade_unit), whose best the score panel shows.
        Data.AddGameScoreToSessionData(Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade + "_" + Director.currentIPAUnit,
            new SessionData.UnitData.RecordGame { gameid = gameID, highscore = hScore });
        var scorePanel = FindObjectOfType<GameScorePanelCtrl>(true);
        if (scorePanel != null)
            scorePanel.gameObject.SetActive(true);
        else
            Director.QuitGame();
    }

    /// <summary>
    /// Moves on to the next word of the lesson, round to the first after the last.
    /// </summary>
    protected string LoadNextWord()
    {
        var words = Data.gameData.wordlist;
        if (words == null || words.Count == 0)
            return "";
        wordIdx = (wordIdx + 1) % words.Count;
        return words[wordIdx].word;
    }

    /// <summary>
    /// The example sentence of the current word, or the word where it has none.
    /// </summary>
    protected string LoadWordSentence()
    {
        if (wordIdx < 0)
            LoadNextWord();
        string word = Data.gameData.wordlist[wordIdx].word;
        WordData.WordObj wordObj = Data.FindMasterWord(word);
        return wordObj != null && !string.IsNullOrEmpty(wordObj.s1) ? wordObj.s1 : word;
    }

    /// <summary>
    /// A sentence of the lesson's paragraph of that position, or the whole paragraph when the
    /// sentence index is outside it.
    /// </summary>
    protected string LoadParagraph(int pParagraphId, int pSentenceId)
    {
        ParagraphData.ParagraphObj paragraph = Data.gameData.paragraphdict.Values.ElementAtOrDefault(pParagraphId);
        if (paragraph == null)
            return "";
        if (pSentenceId >= 0 && pSentenceId < paragraph.sentences.Count)
            return paragraph.sentences[pSentenceId];
        return string.Join(" ", paragraph.sentences);
    }

    /// <summary>
    /// Up to the given number of the lesson's other words, in a random order.
    /// </summary>
    protected List<string> GetRandomWords(int pWordTotal, string pCorrectAnswer = "")
    {
        List<string> words = Data.gameData.wordlist.Select(w => w.word).Where(w => w != pCorrectAnswer).Distinct().ToList();
        return GameModule.GetRandomList(words).Values.Take(pWordTotal).ToList();
    }

    public virtual void onPauseButtonClicked()
    {
        isPaused = true;
        Time.timeScale = 0;
        gameTopBar?.ShowPauseMenu(true);
    }

    public virtual void onContinueButtonClicked()
    {
        isPaused = false;
        Time.timeScale = 1;
        gameTopBar?.ShowPauseMenu(false);
    }

    public virtual void onRestartButtonClicked()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public virtual void onQuitButtonClicked()
    {
        Time.timeScale = 1;
        Director.QuitGame();
    }
}
