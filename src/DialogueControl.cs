/*
 * Handles the pause menu of the dialogue game. Pausing is refused while the voice module is busy,
 * and it stops audio and freezes time through Time.timeScale. Continue, Quit and Achieve all
 * restore the time scale and clear the pause flag. Quit and Achieve also reset the static
 * InterChangeModuleManager state before leaving through the Director.
 */
using static AILayer.AiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DialogueControl : MonoBehaviour
{
    [SerializeField]
    public GameObject pauseMenu;
    public static bool isPause;
    //评测页面和ChooseDialogue界面（直接进入点击的对话评测界面/选择对话界面）的切换按钮
    public GameObject scorePanel;
    void Start()
    {
        scorePanel.SetActive(false);
    }

    void Update()
    {
    }

    public void OnClickPauseBtn()
    {
        // Pausing is blocked while the voice module is busy, so a recording or evaluation is never
        // frozen halfway.
        if (CoreEngine.Get.voiceModule.isClick || CoreEngine.Get.voiceModule.IsCalculating)
            return;
        pauseMenu.SetActive(true);
        AudioController.Instance.Stop();
        isPause = true;
        Time.timeScale = 0.0f;
    }

    public void OnContinueBtn()
    {
        Time.timeScale = 1.0f;
        pauseMenu.SetActive(false);
        isPause = false;
    }

    public void OnQuitBtn()
    {
        // Time.timeScale is global, so it is restored before leaving; otherwise time-based updates
        // elsewhere would stay frozen.
        Time.timeScale = 1.0f;
        isPause = false;
        pauseMenu.SetActive(false);
        // The interchange state is static and outlives this scene, so it is cleared before the
        // next dialogue starts.
        InterChangeModuleManager.nowSpeakers.Clear();
        InterChangeModuleManager.nowLineIndex = 0;
        InterChangeModuleManager.readSpeakers.Clear();
        InterChangeModuleManager.dialogueTF = null;
        InterChangeModuleManager.readCount = 0;
        DialogueGame.Get.isInterChangeModule = false;
        Director.QuitGame();
    }
    public void OnAchieveBtn()
    {
        Time.timeScale = 1.0f;
        isPause = false;
        pauseMenu.SetActive(false);
        InterChangeModuleManager.nowSpeakers.Clear();
        InterChangeModuleManager.nowLineIndex = 0;
        InterChangeModuleManager.readSpeakers.Clear();
        InterChangeModuleManager.dialogueTF = null;
        InterChangeModuleManager.readCount = 0;
        DialogueGame.Get.isInterChangeModule = false;
        // Performs the same reset as quitting, but moves on to the next element instead of
        // exiting.
        Director.NextElement();
    }
}
