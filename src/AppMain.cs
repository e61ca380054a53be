/*
 * Sets up the main menu scene. On load it lays out the UI canvas for a world-space orthographic
 * camera. It then reads the static flags that earlier scenes left on Director and Data, opens the
 * matching PageManager page, and clears each flag it uses. When no flag is set, it runs
 * first-launch setup and hooks CallBack to scene loads, so later scenes get the same canvas
 * layout. AppMain.Get finds the component in the scene on demand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AppMain : MonoBehaviour
{
    public GameObject mainGroup;
    public GameObject confirmDialog;
    public Text confirmText;
    public GameObject confirmCancelButton;
    /// <summary>
    /// Filled in by Get. Nothing else in this class assigns it.
    /// </summary>
    private static  AppMain   instance;
    
    
    private List<string> sceneList = new List<string>()
    {
        "AppMain"
    };
    
    private void Awake()
    {
        // -1 lets the platform use its default frame rate instead of capping it here.
        Application.targetFrameRate = -1;
        Debug.Log(Screen.width + " " + Screen.height);
        SetCanvas();

        // Forces 1920x1080 full screen only before login and only when windowed. A logged-in
        // session keeps the current window.
        if (!Director.IsLogin && !Screen.fullScreen)
        {
            Screen.SetResolution(1920, 1080, true);
        }
    }
     
    private void Start()
    {
        // The answer-review flag is cleared on every return to this scene, before any branch runs.
        ExaminationManagerBase.Instance.isLookAnswer = false;
        // Branches are checked in priority order: task, then grammar, PK, in-game, subject, and
        // finally first launch. When several flags are set, the earliest one wins, and each branch
        // shows mainGroup before opening a page.
        if (Director.isTask)
        {
            // Clears the game and exam flags but leaves isTask itself set.
            Director.inGame = false;
            Director.inExam = false;
            Director.inBasicBook = false;
            Director.inExamination = false;
            Director.inColoz = false;
            Director.isNewTask = false;
            mainGroup.SetActive(true);
            PageManager.Get.ChangePage(Constants.AppPage.Task, false, true);
        }
         else if (Director.inGrammar)
        {
            mainGroup.SetActive(true);
            Director.inGrammar = false;
            PageManager.Get.ChangePage(Constants.AppPage.MainMenu, false, true);
            // The grammar panel is shown after the switch to the main menu, on top of that page.
            onGrammarButtonClicked();
        }
        else if (Director.isPK)
        {
            mainGroup.SetActive(true);
            Director.isPK = false;
            PageManager.Get.ChangePage(Constants.AppPage.MainMenu, false, true);
        }

        else if (Director.inGame)
        {
            mainGroup.SetActive(true);
            // Inside a game return, the sub-flag picks the page, and each sub-branch clears the
            // flag it used along with inGame.
            if (Director.inExam)
            {
                PageManager.Get.ChangePage(Constants.AppPage.Examination, false, true);
                Director.inExam = false;
                Director.inGame = false;
            }
            else if (Director.inExamination)
            {
                // A subject exam returns to the mistakes list when either score flag is set, and
                // to the exercise list otherwise. A non-subject exam returns to the main menu only
                // when Data.isMain is set.
                if (Director.isSubject)
                {
                    if (Data.isExaminationScore || Data.isSubjectExaminationScore)
                    {
                        PageManager.Get.ChangePage(Constants.AppPage.ExercisesMistakes, false, true);
                    }
                    else
                    {
                        PageManager.Get.ChangePage(Constants.AppPage.Exercises, false, true);
                    }
                }
                else
                {
                    if (Data.isMain)
                    {
                        PageManager.Get.ChangePage(Constants.AppPage.MainMenu, false, true);
                    }
                    else
                    {
                        PageManager.Get.ChangePage(Constants.AppPage.Examination, false, true);
                    }

                    // isMain is used once and reset, so the next non-subject exam goes to
                    // Examination unless the flag is set again.
                    Data.isMain = false;
                }

                Director.inExamination = false;
                Director.inGame = false;
                Data.isSubjectExamination = false;
            }
            else if (Director.inExaminationMistakes)
            {
                PageManager.Get.ChangePage(Constants.AppPage.ExaminationMistakes, false, true);
                Director.inExaminationMistakes = false;
                Director.inGame = false;
            }
            else if (Director.inColoz)
            {
                PageManager.Get.ChangePage(Constants.AppPage.CourseBook, false, true);
                Director.inColoz = false;
                Director.inGame = false;
            }
            else if (Director.inColozForm)
            {
                PageManager.Get.ChangePage(Constants.AppPage.Cloze, false, true);
                Director.inColozForm = false;
                Director.inGame = false;
            }
            else if (Director.inEssayForm)
            {
                PageManager.Get.ChangePage(Constants.AppPage.Essay, false, true);
                Director.inEssayForm = false;
                Director.inGame = false;
            }
            else
            {
                Director.inGame = false;
                if (Director.inExam || Director.inPK)
                {
                    PageManager.Get.ChangePage(Constants.AppPage.MainMenu, false, true);
                    Director.inExam = false;
                    Director.inPK = false;
                }
                else
                {
                    // Both cases open the Unit page. Only the first also clears inBasicBook.
                    if (Director.inBasicBook || Data.openBasicBookUnit != null)
                    {
                        Director.inBasicBook = false;
                        PageManager.Get.ChangePage(Constants.AppPage.Unit, false, true);
                    }
                    else
                    {
                        PageManager.Get.ChangePage(Constants.AppPage.Unit, false, true);
                    }

                    // PreviousPage is set after ChangePage: Course for course grades, Books for
                    // any other grade type.
                    if (Data.gradeType == Constants.GradeType.Course)
                    {
                        PageManager.Get.PreviousPage = Constants.AppPage.Course;
                    }
                    else
                    {
                        PageManager.Get.PreviousPage = Constants.AppPage.Books;
                    }
                }
            }
        }
        else if (Director.isSubject)
        {
            mainGroup.SetActive(true);
            Data.isSubjectExamination = false;
            // Subject return without inGame: ExercisesManager's IsMistakes picks the mistakes list
            // or the exercise list.
            if (Singleton<ExercisesManager>.Instance.IsMistakes)
            {
                PageManager.Get.ChangePage(Constants.AppPage.ExercisesMistakes, false, true);
            }
            else
            {
                PageManager.Get.ChangePage(Constants.AppPage.Exercises, false, true);
            }
        }
        else
        {
            // First launch. mainGroup stays hidden and a QuitManager is attached to the scene
            // object named Savelog, which must exist. UI animation and saved login info are then
            // loaded, and CallBack is subscribed to sceneLoaded only on this path.
            mainGroup.SetActive(false);
            var quitManager = GameObject.Find("Savelog");
            quitManager.AddComponent<QuitManager>();
            Universal.UIAnimation.UIAnimation.InitUDE();
            LoginTools.Get.LoadPlayerLoginInfo();
            SceneManager.sceneLoaded += CallBack;
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Re-applies the canvas layout to each newly loaded scene. AppMain is skipped because Awake
    /// already handles it; during PK only TelraDexScene is handled.
    /// </summary>
    public void CallBack(Scene scene, LoadSceneMode sceneType)
    {
        Debug.Log(scene.name + "is load complete!");
        if (scene.name.Equals("AppMain"))
        {
            return;
        }

        if (Director.isPK && !scene.name.Equals("TelraDexScene"))
        {
            return;
        }

        SetCanvas();
    }

    /// <summary>
    /// Prepares the scene's Canvas and the BlackCard overlay for Stretch adaption under
    /// Camera.main. If Canvas has no uGuiAutoAdaption, the scene counts as unprepared: the
    /// component is added and the BlackCard prefab is instantiated. Otherwise the existing
    /// BlackCard is found by name, so a second call in one scene creates no copy. This needs a
    /// GameObject named Canvas and a main camera. A Canvas that already carries the component needs
    /// a BlackCard object alongside it.
    /// </summary>
    public void SetCanvas()
    {
        var canvasObj = GameObject.Find("Canvas");
        var canvas = canvasObj.GetComponent<uGuiAutoAdaption>();
        uGuiAutoAdaption blackCard;
        if (canvas == null)
        {
            canvas = canvasObj.AddComponent<uGuiAutoAdaption>();
            var blackCardPrefab = (GameObject) Instantiate(Resources.Load(Constants.pathPrefabRes +
                                                                          "BlackCard", typeof(GameObject)));
            blackCard = blackCardPrefab.GetComponent<uGuiAutoAdaption>();
            blackCard.gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
        }
        else
        {
            blackCard = GameObject.Find("BlackCard")
                .GetComponent<uGuiAutoAdaption>();
        }

        Camera.main.orthographic = true;

        canvas.uiCamera = Camera.main;
        canvas.adaptionType = uGuiAutoAdaption.AdaptionType.Stretch;

        var canvasCtr = canvasObj.GetComponent<Canvas>();
        canvasCtr.renderMode = RenderMode.WorldSpace;
        canvasCtr.worldCamera = Camera.main;
        // Puts the canvas at the world origin, on the same axis as the camera placed at z = -10
        // below.
        canvasObj.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 0f, 0f);
        var mainCameraTrans = Camera.main.transform;
        mainCameraTrans.position = new Vector3(0, 0, -10);
        mainCameraTrans.rotation = new Quaternion(0, 0, 0, 0);
        mainCameraTrans.localScale = new Vector3(0, 0, 0);
        blackCard.uiCamera = Camera.main;
        blackCard.adaptionType = uGuiAutoAdaption.AdaptionType.Stretch;

        // ExecAdaption runs last, after uiCamera and adaptionType are assigned on both components.
        canvas.ExecAdaption();
        blackCard.ExecAdaption();
    }

    public static AppMain Get
    {
        get
        {
            // The lookup runs only while the cache is null. If no AppMain is in the scene, null is
            // returned and the search repeats on the next call.
            if (instance == null)
            {
                instance = FindObjectOfType<AppMain>();
            }
            return instance;
        }
    } 

    public void onSetButtonClicked()
    {
        PageManager.Get.ChangePage(Constants.AppPage.SETTING, false, false);
    }

    public void onGrammarButtonClicked()
    {
        PageManager.Get.grammarPanel.SetActive(true);
    }

    /// <summary>
    /// Application.Quit has no effect in the editor.
    /// </summary>
    public void OnAILASFailButtonClicked()
    {
        Application.Quit();
    }
}
