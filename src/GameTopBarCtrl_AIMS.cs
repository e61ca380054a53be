/*
 * A top bar variant that finds its own title, menus and buttons by path under the top bar object
 * in Awake. It connects pause, continue, restart and quit to the GameBase on the game controller
 * object. GetTitle returns the course id and the trimmed title joined by an underscore, or an
 * empty string when no title text was found.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameTopBarCtrl_AIMS : MonoBehaviour
{
    Text titleText;

    Button pauseButton;
    Button continueButton;
    Button restartButton;
    Button quitButton;
    Button errorButton;

    GameObject pauseMenu;
    GameObject errorMenu;
    // Start is called before the first frame update
    void Start()
    {

    }

    void Awake()
    {
        var globalScript = GameObject.Find(Constants.objGameController).GetComponent<GameBase>();

        // GameObject.Find returns only active objects, so each of these has to be active when
        // Awake runs.
        titleText = GameObject.Find(Constants.objGameTopBar + "/TitleText").GetComponent<Text>();
        
        pauseMenu = GameObject.Find(Constants.objGameTopBar + "/PauseMenu");
        errorMenu = GameObject.Find(Constants.objGameTopBar + "/ErrorMenu");

        pauseButton = GameObject.Find(Constants.objGameTopBar + "/PauseButton").GetComponent<Button>();
        continueButton = GameObject.Find(Constants.objGameTopBar + "/PauseMenu/ContinueButton").GetComponent<Button>();
        restartButton = GameObject.Find(Constants.objGameTopBar + "/PauseMenu/RestartButton").GetComponent<Button>();
        quitButton = GameObject.Find(Constants.objGameTopBar + "/PauseMenu/QuitButton").GetComponent<Button>();
        errorButton = GameObject.Find(Constants.objGameTopBar + "/PauseMenu/ErrorButton").GetComponent<Button>();


        pauseButton.onClick.AddListener(globalScript.onPauseButtonClicked);
        continueButton.onClick.AddListener(globalScript.onContinueButtonClicked);
        restartButton.onClick.AddListener(globalScript.onRestartButtonClicked);
        quitButton.onClick.AddListener(globalScript.onQuitButtonClicked);
        // The error button starts hidden and, once shown elsewhere, opens errorMenu when clicked.
        errorButton?.gameObject.SetActive(false);
        errorButton.onClick.AddListener(() => { errorMenu.SetActive(true); });
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetTitle(string pText)
    {
        titleText.text = pText;
    }

    public string GetTitle()
    {
        if (titleText!=null)
        {
            return Data.courseObj.courseid+"_"+titleText.text.Trim();
        }
        return "";
    }

    public void ShowPauseMenu(bool pShow)
    {
        pauseMenu.SetActive(pShow);
    }
}
