/*
 * Drives the practice flow as a static holder of run state: entry methods prepare Data for a unit,
 * book, essay, grammar, exam or video and load the matching Unity scene, and the run methods walk
 * Data.runTaskData.elementList one element at a time. For a skill run, StartRun resets the shared
 * indexes and collections, LoadGameName chooses a game scene for the current element and LoadGame
 * opens it. Evaluate, SpeakEvaluate and GameEvaluate adjust scores, gold and game statistics, and
 * NextElement advances questionIdx or paragraphIdx and then loads the next game or ends with
 * StopRun, which saves results and opens the ending scene. These steps share static fields such as
 * element, questionIdx, paragraphIdx, wordGameName and wordNumDic, so in Reading, Listening and
 * Speaking modes wordGameName must be set before LoadGame runs, while Total mode picks scenes at
 * random and logs the chosen skill in gameTypeList. The remaining methods average stored scores
 * per unit or count mastered items.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using Random = UnityEngine.Random;
using AILayer;

/// <summary>
/// Every member is static, so one run's state lives process-wide and outlasts scene loads; each run
/// starter has to reset what the previous run left behind.
/// </summary>
public class Director
{
    /// <summary>
    /// Skill mode of the current run. Reading, Listening and Speaking choose score fields and game
    /// lists by that skill; Total draws a skill per element, and Evaluate then reads it from
    /// gameTypeList.
    /// </summary>
    public static GameType gameType;
    public static int unitType;
    public static bool inMe;
    //是否开启打字输入
    public static bool keyboardEnter = true;
    //是否为扩展模式
    public static bool isExtend =false;
    /// <summary>
    /// 是否登录
    /// </summary>
    private static bool isLogin = false;
    /// <summary>
    /// Writing the property also pushes the new value to the GlobalSet singleton; the
    /// null-conditional call skips that when no instance exists, but the flag still changes.
    /// </summary>
    public static bool IsLogin
    {
        get { return isLogin; }
        set
        {
            isLogin = value;
            UnityUISingletonDontDes<GlobalSet>.Instance?.SetLogin(isLogin);
        }
    }
    /// <summary>
    /// 是否为课后任务
    /// </summary>
    public static bool isTask = false;
    /// <summary>
    /// 是否为新的课后任务
    /// </summary>
    public static bool isNewTask = false;
    public static bool isPK = false;
    /// <summary> 是否为单元形式进入 </summary>
    public static bool isSubject=false;
    /// <summary>
    /// Set by StopRun to the name of the scene that was active when the run ended, read before
    /// BasicEnding is requested.
    /// </summary>
    public static string gameName = "";
    //游戏选择方式的单词游戏类
    private static readonly List<string> WordListeningGames = new List<string>() {
        "WordCard","WordCard3_Listening","WordCard4_Listening"
    };
    /// <summary>
    /// Each of these lists names the candidate game scenes for one element type and skill.
    /// LoadGameName narrows a list to the candidate with the lowest stored game score, and
    /// LoadGame's Total branch draws from them at random. LoadGameName assigns the word, paragraph
    /// and dialogue-speaking lists to its local variable by reference, so adding names to that
    /// local list in those branches would change the shared lists.
    /// </summary>
    private static readonly List<string> WordReadingGames = new List<string>() {
        "WordCard8_Reading","WordCard9_Reading"
    };
    private static readonly List<string> WordSpeakingGames = new List<string>() {
        "BasicWord3","BasicWord"
    };

    //游戏选择方式的短文学习游戏类
    private static readonly List<string> ParagraphListeningGames = new List<string>() {
        "TestListening","ParagraphListening"
    };
    private static readonly List<string> ParagraphReadingGames = new List<string>() {
        "ParagraphReadSort1","ParagraphReadSort","EssayMisspell"
    };
    private static readonly List<string> ParagraphSpeakingGames = new List<string>() {
        "BasicSent","ParagraphSpeaking"
    };

    //游戏选择方式的对话学习游戏类
    private static readonly List<string> DialogueListeningGames = new List<string>() {
        "DialogueListenWrite"
    };
    private static readonly List<string> DialogueReadingGames = new List<string>() {
        "DialougeSort_Reading"
    };
    private static readonly List<string> DialogueSpeakingGames = new List<string>() {
        "Dialogue","DialougeSpeaking"
    };
    /// <summary>
    /// 进入IPA模块的单元index
    /// </summary>
    public static int currentIPAUnit = -1;
    private static int gameindex;
    /// <summary>
    /// Snapshot of Data.mastery.gold taken when a run starts; Evaluate and SpeakEvaluate add to
    /// Data.mastery.gold, not to this copy.
    /// </summary>
    public static int gold;
    public static bool inGame;
    //普本考试系统更改
    public static bool inExam;
    //开始测试
    public static bool inExamination;
    //错题回顾
    public static bool inExaminationMistakes;
    public static bool inBasicBook;
    //上传词库
    public static bool inColoz;
    //打开分级阅读
    public static bool inColozForm;
    //打开作文
    public static bool inEssayForm;
    //可视化课程复习
    public static bool inCourse;
    public static bool inPK;
    public static bool inGrammar;
    public static bool isTaskTag;
    public static bool isIpaVideo;
    /// <summary>
    /// Element being played. LoadGame re-reads it from elementList at questionIdx on every call,
    /// StartEssayRun sets it directly, and Evaluate, SpeakEvaluate, NextElement and StopRun all act
    /// on it.
    /// </summary>
    public static ElementData element;
    public static GameModule game;
    /// <summary>
    /// Skill drawn for the current paragraph in Total mode; it is set only at the paragraph's first
    /// sentence, so every sentence of that paragraph uses the same skill.
    /// </summary>
    public static GameType paragraphGameType;
    /// <summary>
    /// In Total mode, the skill drawn for each element, appended by LoadGame in load order.
    /// Evaluate reads it at questionIdx, so entries line up with elements only while each element
    /// adds exactly one entry.
    /// </summary>
    public static List<GameType> gameTypeList;
    /// <summary>
    /// Position of the current element in Data.runTaskData.elementList; QuestionIdx exposes it
    /// read-only, so only this class moves it.
    /// </summary>
    private static int questionIdx;
    /// <summary>
    /// Starts the AI chat for a unit: new word game data is created, the spoken-word list is
    /// emptied, currentIPAUnit records the unit and AIChatDataMgr.Init runs, all before the scene
    /// is requested.
    /// </summary>
    public static void OpenUnit(int pUnitIndex)
    {
        inGame = true;
        Data.StartNewWordGameData(pUnitIndex);
        Data.wordSpeakingList.Clear();
        currentIPAUnit = pUnitIndex;

        AIChatDataMgr.Init();

        SceneManager.LoadScene(Constants.SceneAiChat);
    }
    /// <summary>
    /// Number of word game scenes loaded since a game was last chosen; LoadGame raises it, and once
    /// it passes 2 NextElement rewinds to the first word and calls LoadGameName for a new game.
    /// </summary>
    private static int gameIdx;
    /// <summary>
    /// Count of word evaluations in the whole run, raised by both Evaluate and SpeakEvaluate.
    /// </summary>
    public static int gameAllWordIdx;
    /// <summary>
    /// Recordings of the current paragraph, one appended per SpeakEvaluate call; LoadGame starts a
    /// new list at sentence 0.
    /// </summary>
    public static List<AudioClip> parAudioList;
    /// <summary>
    /// Latest recording for each word index; a new attempt replaces the previous clip.
    /// </summary>
    public static Dictionary<string, AudioClip> wordAudioDic;
    public static Dictionary<string, List<AudioClip>> parAndDiaAudioDic;
    /// <summary>
    /// Sentence index inside the current paragraph element; NextElement steps it and sets it back
    /// to 0 after the last sentence.
    /// </summary>
    public static int paragraphIdx;
    /// <summary>
    /// Sentence at which the paragraph was entered: 0 for a fresh run, or the saved plan index when
    /// a run is resumed.
    /// </summary>
    public static int paragraphStartIdx;
    /// <summary>
    /// Set by InitWordCheckerData to 10 per word, so 12 words give 120.
    /// </summary>
    public static float limitTime = 0;
    public static int QuestionIdx
    {
        get
        {
            return questionIdx;
        }
    }
    public static Dictionary<int, ParAndDiaScoreData> parAndDiaScoreDic;
    /// <summary>
    /// Number of evaluations of each word index in this run; NextElement drops a word from the
    /// queue once this passes 2 while its score is still below mastery.
    /// </summary>
    public static Dictionary<string, int> wordNumDic;
    /// <summary>
    /// Words taken out of elementList by NextElement; StopRun puts them back before saving, so the
    /// saved run still holds them.
    /// </summary>
    public static List<ElementData> wordMistakeList;
    /// <summary>
    /// Distinct game scene names used in this run, in order of first use.
    /// </summary>
    public static List<string> gameNameList;
    /// <summary>
    /// Score record of the game in use, looked up by name in Data.gameScoreDataList; GameEvaluate
    /// updates its running averages.
    /// </summary>
    public static GameScoreDataStruct gameScoreDataStruct;
    /// <summary>
    /// Saved progress chosen when the player agrees to continue; while it is set, LoadGameName
    /// reuses its game instead of choosing one.
    /// </summary>
    public static GamePlanData gamePlanData;
    /// <summary>
    /// Scene that LoadGame opens in Reading, Listening and Speaking modes; set by LoadGameName,
    /// LoadTKGameName or StartBBCRun.
    /// </summary>
    private static string wordGameName;
    /// <summary>
    /// Moment StartRun or StartEssayRun began.
    /// </summary>
    public static DateTime startTime;
    public static Constants.AppPage lastMistakesPage;
    /// <summary>
    /// Opens the Explain scene. Outside an after-class task it first creates task score data with
    /// the interactive-video unit type and -1; explain score data is set up in both cases.
    /// </summary>
    public static void InitGer()
    {
        inGame = true;
        if (!isTask)
        {
            Data.InitTaskScoreData(1, UnitType.INTERACTIVEVIDEO,-1);
        }
        Data.InitExplainScoreData(true);
        SceneManager.LoadScene("Explain");
    }
    public static void InitNcv()
    {
        inGame = true;
        SceneManager.LoadScene("VideoGame");
    }
    public static void InitPPT()
    {
        inGame = true;
        SceneManager.LoadScene("PPTGame");
    }
    /// <summary>
    /// Builds GER exercise data for the player's grade, clamped to the range of the chosen book,
    /// then opens either WordChecker or Exercise_Explain.
    /// </summary>
    public static void InitGerExam()
    {
        inGame = true;
        int grade = Tools.GetGrade(Data.loginData.data.grade);
        // A book grade below 7 limits the player's grade to 3 through 6, any other book to 7
        // through 9. With a book grade of 5, a player grade of 2 becomes 3 and a grade of 8
        // becomes 6.
        if (Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade < 7)
        {
            if (grade < 3) { grade = 3; }
            if (grade > 6) { grade = 6; }
        }
        else
        {
            if (grade < 7) { grade = 7; }
            if (grade > 9) { grade = 9; }
        }

        Debug.Log(Data.loginData.data.grade + "" + grade);
        Data.CreateRunGERData(grade+"");
        
        // When Data.isGERExam is set, the checker gets a single name built as
        // courseid_version_grade from the chosen book together with Data.choiseProblemList;
        // otherwise Exercise_Explain opens.
        if (Data.isGERExam)
        {
            var name = new List<string>();
            name.Add(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_"
                + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
            WordCheckerManager.InitExpain(name, Data.choiseProblemList);
            SceneManager.LoadScene("WordChecker");
        }
        else
        {
            SceneManager.LoadScene("Exercise_Explain");

        }
    }
    /// <summary>
    /// Sets inGrammar and loads the Grammar scene; outside a task it first creates grammar score
    /// data for the grammar picked out of ExplainManager.grammarName.
    /// </summary>
    public static void InitGeammar()
    {
        inGrammar = true;
        if (!isTask)
        {
            // The grammar number is two digits inside grammarName, read at offset 3 for primary
            // grades and offset 2 otherwise; it is one-based, so 1 is subtracted to index
            // Data.grammarData.grammar, and digits 05 select entry 4. int.Parse throws when those
            // two characters are not digits, and Substring throws when the name is too short.
            if (Data.gradeType == Constants.GradeType.Primary)
            {
                Data.InitTaskGraScoreData((int)Data.gradeType, Data.grammarData.grammar[int.Parse(ExplainManager.grammarName.Substring(3, 2)) - 1].name,ExplainManager.grammarTag);
            }
            else
            {
                Data.InitTaskGraScoreData((int)Data.gradeType, Data.grammarData.grammar[int.Parse(ExplainManager.grammarName.Substring(2, 2)) - 1].name, ExplainManager.grammarTag);
            }
           
        }
        SceneManager.LoadScene("Grammar");
    }
    /// <summary>
    /// Prepares grammar exercise scores, passing false to ExplainManager.InitGrammarScoreData, and
    /// opens Exercise_Grammar.
    /// </summary>
    public static void InitGeammarExam(string tag)
    {
        
        ExplainManager.InitGrammarScoreData(false);
        SceneManager.LoadScene("Exercise_Grammar");
    }
    /// <summary>
    /// Hands the word, book, speaking-word and sentence lists to WordCheckerManager and opens
    /// WordChecker; pInGame lets a caller open the checker without marking a game in progress.
    /// </summary>
    public static void InitWordCheckerData(List<string> words, List<string> books, List<string> speakwords, List<SentenceData> sentences, bool pInGame = true)
    {

        Director.inGame = pInGame;
        // Time budget grows by 10 per word: 12 words give 120, an empty list gives 0.
        limitTime = words.Count * 10;
        WordCheckerManager.Init(words, books, speakwords,sentences);
        Debug.Log("loadScene: WordChecker");
        SceneManager.LoadScene("WordChecker");
    }

    /// <summary>
    /// Starts a run from a dictionary id. When Data.CreateRunBBCData reports content, it resets the
    /// run's indexes and collections and goes straight to LoadGame with the fixed Dialogue game;
    /// otherwise it only logs. gameindex is reset either way.
    /// </summary>
    public static void StartBBCRun(string DicId)
    {
        bool isReal = Data.CreateRunBBCData(DicId);

        if (isReal)
        {
            gold = Data.mastery.gold;
            inGame = true;
            questionIdx = 0;
            paragraphIdx = 0;
            gameTypeList = new List<GameType>();
            wordAudioDic = new Dictionary<string, AudioClip>();
            parAndDiaAudioDic = new Dictionary<string, List<AudioClip>>();
            parAndDiaScoreDic = new Dictionary<int, ParAndDiaScoreData>();
            wordNumDic = new Dictionary<string, int>();
            wordMistakeList = new List<ElementData>();
            gameNameList = new List<string>();
            // The book plan is created only when missing and is reused by later runs.
            if (Data.bookPlanObj == null)
            {
                Data.InitBookPlan();
            }
            // LoadGameName is not called on this path, so this name is what LoadGame opens, and
            // the matching score record is what GameEvaluate will update.
            wordGameName = "Dialogue";
            gameScoreDataStruct = Data.gameScoreDataList.Find(e => e.gameName == wordGameName);
            if (!gameNameList.Contains(wordGameName))
            {
                gameNameList.Add(wordGameName);
            }
            // Timing is reset and the general timer flag switched on before the first game loads.
            SpeakListenTimesManager.Instance.InitTime();
            SpeakListenTimesManager.Instance.isTime = true;
            LoadGame();
        }
        else
        {
            Debug.Log("Pack has no content!");
        }
        gameindex = 0;

    }

    //创建跑
    public static void StartRun(int pUnitIndex, bool hasWord = true, bool hasParagraph = true, bool hasDialogue = true, bool hasProblem = true, string pID = "")
    {
        // Entry for a unit run. Total mode builds exam data and goes straight to LoadGame, which
        // draws a skill and game per element. Other modes build run data for the chosen parts, may
        // stop early through LoadWordScore, reset every per-run field, and then either offer to
        // resume saved paragraph or dialogue progress or choose a game with LoadGameName before
        // LoadGame.
        Data.wordSpeakingList.Clear();
        startTime = DateTime.Now;
        // This branch resets questionIdx, paragraphIdx and the collections but leaves gameIdx,
        // paragraphStartIdx, gameNameList and gamePlanData as they are.
        if (gameType == GameType.Total)
        {
            bool isReal = Data.CreateUnitExamData(pUnitIndex, hasWord, hasParagraph, hasDialogue, hasProblem);
            if (isReal)
            {
                gold = Data.mastery.gold;
                inGame = true;
                questionIdx = 0;
                paragraphIdx = 0;
                gameTypeList = new List<GameType>();
                wordAudioDic = new Dictionary<string, AudioClip>();
                parAndDiaAudioDic = new Dictionary<string, List<AudioClip>>();
                parAndDiaScoreDic = new Dictionary<int, ParAndDiaScoreData>();
                wordNumDic = new Dictionary<string, int>();
                wordMistakeList = new List<ElementData>();
                //初始化一个单元列表
                Data.currentUnit = pUnitIndex;
                Debug.Log("[pUnitIndex]:" + pUnitIndex);
                LoadGame();
            }
            else
            {
                Debug.Log("Pack has no content!");
            }
        }
        else
        {
            // pID goes to Data.CreateRunData as a named argument; a non-empty pID also marks the
            // run as extended below.
            bool isReal = Data.CreateRunData(pUnitIndex, hasWord, hasParagraph, hasDialogue, hasProblem,false,pID:pID);
            if (isReal)
            {
                // With words included, LoadWordScore may find the first word already mastered and
                // show a restart prompt; StartRun then returns before touching run state, and the
                // prompt's confirm path calls StartRun again.
                if (hasWord)
                {
                    if (LoadWordScore())
                    {
                        return;
                    }
                }
                gold = Data.mastery.gold;
                inGame = true;
                questionIdx = 0;
                paragraphIdx = 0;
                paragraphStartIdx = 0;
                gameIdx = 0;
                gameAllWordIdx = 0;

                gameTypeList = new List<GameType>();
                wordAudioDic = new Dictionary<string, AudioClip>();
                parAndDiaAudioDic = new Dictionary<string, List<AudioClip>>();
                parAndDiaScoreDic = new Dictionary<int, ParAndDiaScoreData>();
                wordNumDic = new Dictionary<string, int>();
                wordMistakeList = new List<ElementData>();
                gameNameList = new List<string>();
                gamePlanData = null;
                //初始化一个单元列表
                Data.currentUnit = pUnitIndex;
                Debug.Log("[pUnitIndex]:" + pUnitIndex);
                if (Data.bookPlanObj == null)
                {
                    Data.InitBookPlan();
                }
                // Nothing in this class sets isExtend back to false.
                if (pID != "") { isExtend = true;  }
                
                SpeakListenTimesManager.Instance.InitTime();
                // Listening runs time audio through isAudioTime; every other mode uses isTime.
                if (gameType == GameType.Listening)
                {
                    SpeakListenTimesManager.Instance.isAudioTime = true;
                }
                else
                {
                    SpeakListenTimesManager.Instance.isTime = true;
                }
                // Resume is offered only when paragraphs or dialogues are in the run and a saved
                // plan exists for the first element's id and this skill. StartRun returns right
                // after showing the dialog, so the game is loaded from its callbacks and gameindex
                // is not reset on this path.
                if ((hasParagraph || hasDialogue) && isPlan(Data.runTaskData.elementList[questionIdx].index, gameType))
                {
                    CoreEngine.Get.ConfirmDialog("是否继续上次练习",
                        () =>
                        {
                            // Confirming restores the plan before LoadGameName so that it takes
                            // the saved game: paragraphIdx and paragraphStartIdx start at the
                            // saved sentence, a recording list is made here because LoadGame only
                            // makes one at sentence 0, and InitGamePlanEleData copies the saved
                            // sentence scores onto the element.
                            gamePlanData = Data.gamePlanDataList.Find(e => e.titleID == Data.runTaskData.elementList[questionIdx].index && Constants.gameType[e.gameName] == gameType);
                            paragraphIdx = gamePlanData.Idx;
                            paragraphStartIdx = gamePlanData.Idx;
                            parAudioList = new List<AudioClip>();
                            InitGamePlanEleData();
                            LoadGameName();
                            LoadGame();
                            CoreEngine.Get.confirmDialog.SetActive(false);
                        },
                        () =>
                        {
                            // Declining leaves gamePlanData null, so the run starts at sentence 0
                            // with a game chosen by score.
                            LoadGameName();
                            LoadGame();
                            CoreEngine.Get.confirmDialog.SetActive(false);
                        });
                    return;
                }
                else
                {
                    LoadGameName();
                    LoadGame();
                }

            }
            else
            {
                Debug.Log("Pack has no content!");
            }
        }
        gameindex = 0;
    }
    //创建跑
    public static void StartEssayRun(int pUnitIndex, bool hasWord = true, bool hasParagraph = true, bool hasDialogue = true, bool hasProblem = true, string pID = "")
    {
        // Sets up a run like StartRun's non-Total branch, including the LoadWordScore early exit,
        // but chooses no game: it stores the first element in element and opens the ModelEssay
        // scene. isExtend and the timers are left as they are.
        Data.wordSpeakingList.Clear();
        startTime = DateTime.Now;
        bool isReal = Data.CreateRunData(pUnitIndex, hasWord, hasParagraph, hasDialogue, hasProblem, false,pID);
        if (isReal)
        {
            if (hasWord)
            {
                if (LoadWordScore())
                {
                    return;
                }
            }
            gold = Data.mastery.gold;
            inGame = true;
            questionIdx = 0;
            paragraphIdx = 0;
            paragraphStartIdx = 0;
            gameIdx = 0;
            gameAllWordIdx = 0;

            gameTypeList = new List<GameType>();
            wordAudioDic = new Dictionary<string, AudioClip>();
            parAndDiaAudioDic = new Dictionary<string, List<AudioClip>>();
            parAndDiaScoreDic = new Dictionary<int, ParAndDiaScoreData>();
            wordNumDic = new Dictionary<string, int>();
            wordMistakeList = new List<ElementData>();
            gameNameList = new List<string>();
            gamePlanData = null;
            //初始化一个单元列表
            Data.currentUnit = pUnitIndex;
            Debug.Log("[pUnitIndex]:" + pUnitIndex);
            element = Data.runTaskData.elementList[questionIdx];
            SceneManager.LoadScene("ModelEssay");
        }
        else
        {
            Debug.Log("Pack has no content!");
        }
        gameindex = 0;
    }

    //后面一切的游戏跑都在这里
    public static void NextElement()
    {
        // Advances the run after a game. A word evaluated more than twice that is still below
        // AllScoreHigh for the current skill moves to wordMistakeList and leaves the queue;
        // questionIdx drops by one so the increment below lands on the element that slid into its
        // slot. With queue A, B, C at index 1, B is removed, the index goes to 0 and back to 1,
        // now pointing at C.
        if (element.type == ElementType.Word && wordNumDic.ContainsKey(element.index) && wordNumDic[element.index] > 2)
        {
            float score = 0;
            switch (gameType)
            {
                case GameType.Reading:
                    score = element.readingScore;
                    break;
                case GameType.Listening:
                    score = element.listeningScore;
                    break;
                case GameType.Speaking:
                    score = element.speakingScore;
                    break;
            }
            if (score < Constants.AllScoreHigh)
            {
                wordMistakeList.Add(element);
                Data.runTaskData.elementList.Remove(element);
                Debug.Log(element.index);
                questionIdx--;
            }
        }
        // A paragraph is played one sentence per game: paragraphIdx walks its sentences in
        // Data.runData.paragraphDict and questionIdx only advances after the last one. With 4
        // sentences, indexes 0 to 3 are played and the next element starts at sentence 0.
        if (element.type == ElementType.Paragraph)
        {
            if(paragraphIdx < Data.runData.paragraphDict[element.index].sentences.Count - 1)
            {
                paragraphIdx++;
            }
            else
            {
                paragraphIdx = 0;
                questionIdx++;
            }
        }
        else
        {
            questionIdx++;
        }
        // Word runs, except in Total mode, never end here. They loop, reordering by score, until
        // LoadGame finds the front word mastered and calls StopRun.
        if (element.type == ElementType.Word && gameType != GameType.Total)
        {
            // After three word game loads since the last choice, the queue is reranked from the
            // start and LoadGameName picks a game afresh for the new first word; merely reaching
            // the end of the queue rewinds and reranks but keeps the same game.
            if (gameIdx > 2)
            {
                questionIdx = 0;
                gameIdx = 0;
                Data.runTaskData.elementList = Data.RankElementListByScore(Data.runTaskData.elementList,false);
                LoadGameName();
            }
            else if (questionIdx >= Data.runTaskData.elementList.Count)
            {
                questionIdx = 0;
                Data.runTaskData.elementList = Data.RankElementListByScore(Data.runTaskData.elementList,false);
            }
            LoadGame();
        }
        else
        {
            // Outside word loops, the run ends once questionIdx passes the last element.
            if (questionIdx >= Data.runTaskData.elementList.Count)
            {
                StopRun();
            }
            else
            {
                LoadGame();
            }
            
        }
    }

    //第一个词检测通过的直接跳出
    private static bool LoadWordScore()
    {
        // Looks only at the first element's score for the current skill. At or above AllScoreHigh,
        // the book-loading panel is hidden, a restart prompt appears and true is returned so the
        // caller stops setting up the run. Total mode leaves score at 0.
        float score = 0;
        bool isOpen = false;
        switch (gameType)
        {
            case GameType.Reading:
                score = Data.runTaskData.elementList[0].readingScore;
                break;
            case GameType.Listening:
                score = Data.runTaskData.elementList[0].listeningScore;
                break;
            case GameType.Speaking:
                score = Data.runTaskData.elementList[0].speakingScore;
                break;
            case GameType.Total:
                break;
        }
        if (score >= Constants.AllScoreHigh)
        {
            PageManager.Get.loadBookPanel.SetActive(false);
            CoreEngine.Get.ConfirmDialog("该模块已全部掌握,是否要重新练习？",
                () => {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                    PageManager.Get.loadBookPanel.SetActive(true);
                    // Confirming lowers every element's score for the current skill to
                    // AllScoreHigh - 1, just below mastery, so the restarted run passes
                    // LoadWordScore and LoadGame does not stop at once; the restart includes words
                    // only. Total mode changes nothing in this loop.
                    for (int i = 0; i < Data.runTaskData.elementList.Count; i++)
                    {
                        switch (gameType) {
                            case GameType.Total:
                                break;
                            case GameType.Reading:
                                Data.runTaskData.elementList[i].readingScore = Constants.AllScoreHigh - 1;
                                break;
                            case GameType.Listening:
                                Data.runTaskData.elementList[i].listeningScore = Constants.AllScoreHigh - 1;
                                break;
                            case GameType.Speaking:
                                Data.runTaskData.elementList[i].speakingScore = Constants.AllScoreHigh - 1;
                                break;
                        }
                    }
                    StartRun(Data.currentUnit, true, false, false, false);
                },
                () => {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                });
            isOpen = true;
        }
        return isOpen;
    }
    //加载游戏场景名称
    private static void LoadGameName()
    {
        #region TK
        // For the TKP version every skill except Listening takes a fixed game from LoadTKGameName,
        // so TKP reaches the lists below only for Listening.
        if (Data.courseObj.chosenversion == "TKP" && gameType != GameType.Listening)
        {
            element = Data.runTaskData.elementList[questionIdx];
            LoadTKGameName();
            return;
        }
        #endregion
        // With no saved plan, candidates come from the lists above by element type and skill;
        // other types, or Total mode, give an empty list and leave wordGameName and
        // gameScoreDataStruct as they were.
        if (gamePlanData == null)
        {
            List<string> sceneNameList = new List<string>();
            element = Data.runTaskData.elementList[questionIdx];
            switch (element.type)
            {
                case ElementType.Word:
                    switch (gameType)
                    {
                        case GameType.Reading:
                            sceneNameList = WordReadingGames;
                            break;
                        case GameType.Listening:
                            sceneNameList = WordListeningGames;
                            // TKP Listening words use a narrower fixed pair of games.
                            if(Data.courseObj.chosenversion == "TKP")
                            {
                                sceneNameList = new List<string>() { "WordCard", "WordCard4_Listening" };
                            }
                            break;
                        case GameType.Speaking:
                            sceneNameList = WordSpeakingGames;
                            break;
                        default:
                            sceneNameList = new List<string>();
                            break;
                    }
                    break;
                case ElementType.Paragraph:
                    switch (gameType)
                    {
                        case GameType.Reading:
                            sceneNameList = ParagraphReadingGames;
                            break;
                        case GameType.Listening:
                             sceneNameList = ParagraphListeningGames;
                            break;
                        case GameType.Speaking:
                            sceneNameList = ParagraphSpeakingGames;
                            break;
                        default:
                            sceneNameList = new List<string>();
                            break;
                    }
                    break;
                case ElementType.Dialogue:
                    switch (gameType)
                    {
                        case GameType.Reading:
                            // Dialogue reading and listening copy into the local list instead of
                            // assigning the shared one, so adding DialogueReading for gradeType 0
                            // leaves DialogueReadingGames unchanged.
                            sceneNameList.AddRange(DialogueReadingGames);
                            if ((int)Data.gradeType == 0)
                            {
                                Debug.Log("小学");
                                sceneNameList.Add("DialogueReading");
                            }
                            break;
                        case GameType.Listening:
                            sceneNameList.AddRange(DialogueListeningGames);
                            if ((int)Data.gradeType == 0)
                            {
                                Debug.Log("小学");
                            }
                            break;
                        case GameType.Speaking:
                            sceneNameList = DialogueSpeakingGames;
                            break;
                        default:
                            sceneNameList = new List<string>();
                            break;
                    }
                    break;
                default:
                    sceneNameList = new List<string>();
                    break;
            }
            foreach (string item in sceneNameList)
            {
                Debug.Log("游戏场景：" + item);
            }
            // Data.gameScoreDataList is replaced by a copy sorted by gameScore ascending, and the
            // first record whose name is a candidate wins, so the lowest-scored game is played
            // next; OrderBy is stable, so ties keep their earlier order. Games in
            // Constants.WriteGameList are skipped while keyboardEnter is false. If nothing
            // matches, the previous game stays selected.
            Data.gameScoreDataList = Data.gameScoreDataList.OrderBy(mo => mo.gameScore).ToList();
            foreach (GameScoreDataStruct item in Data.gameScoreDataList)
            {
                if (sceneNameList.Contains(item.gameName))
                {
                    if (keyboardEnter || !Constants.WriteGameList.Contains(item.gameName))
                    {
                        wordGameName = item.gameName;
                        gameScoreDataStruct = item;
                        if (!gameNameList.Contains(wordGameName))
                        {
                            gameNameList.Add(wordGameName);
                        }
                        break;
                    }
                }
            }
        }
        else
        {
            // A resumed plan dictates the game; its score record is found by name, and List.Find
            // yields the type's default when no record matches.
            wordGameName = gamePlanData.gameName;
            gameScoreDataStruct = Data.gameScoreDataList.Find(e => e.gameName == wordGameName);
            if (!gameNameList.Contains(wordGameName))
            {
                gameNameList.Add(wordGameName);
            }
        }
    }
    //加载游戏场景名称 融合课程
    private static void LoadTKGameName()
    {
        // Maps the element to a fixed game for the TKP version. Paragraphs get BasicSent and also
        // switch the shared gameType to Speaking, which stays in force for the rest of the run and
        // for anything that reads gameType later. Words in Total mode and dialogues keep the
        // previous wordGameName.
        switch (element.type)
        {
            case ElementType.Word:
                switch (gameType)
                {
                    case GameType.Reading:
                        wordGameName = "WordCard8_Reading";
                        break;
                    case GameType.Listening:
                        wordGameName = "WordCard4_Listening";
                        break;
                    case GameType.Speaking:
                        wordGameName = "BasicWord";
                        break;
                }
                break;
            case ElementType.Paragraph:
                wordGameName = "BasicSent";
                gameType = GameType.Speaking;
                break;

        }


        gameScoreDataStruct = Data.gameScoreDataList.Find(e => e.gameName == wordGameName);
        if (!gameNameList.Contains(wordGameName))
        {
            gameNameList.Add(wordGameName);
        }
    }
    //加载游戏
    private static void LoadGame()
    {
        // Opens the scene for the element at questionIdx. In Reading, Listening and Speaking modes
        // it opens wordGameName, so LoadGameName, LoadTKGameName or StartBBCRun must have set it
        // first.
        Debug.Log("LoadGame:" + wordGameName);
        element = Data.runTaskData.elementList[questionIdx];
        int randomNum = 0;
        Debug.Log(element.type);
        switch (element.type)
        {
            case ElementType.Word:
                switch (gameType)
                {
                    case GameType.Reading:
                        // A word already at AllScoreHigh is not played: at index 0 the run ends;
                        // elsewhere the queue is reranked and the method calls itself once from
                        // index 0, where it either stops or plays the new first word. gameIdx
                        // counts only scenes actually loaded.
                        if (element.readingScore >= Constants.AllScoreHigh)
                        {
                            if (questionIdx == 0)
                            {
                                StopRun();
                            }
                            else
                            {
                                questionIdx = 0;
                                Data.runTaskData.elementList = Data.RankElementListByScore(Data.runTaskData.elementList,false);
                                LoadGame();
                            }
                        }
                        else
                        {
                            gameIdx++;
                            SceneManager.LoadScene(wordGameName);
                        }
                        break;
                    case GameType.Listening:
                        if (element.listeningScore >= Constants.AllScoreHigh)
                        {
                            if (questionIdx == 0)
                            {
                                StopRun();
                            }
                            else
                            {
                                questionIdx = 0;
                                Data.runTaskData.elementList = Data.RankElementListByScore(Data.runTaskData.elementList,false);
                                LoadGame();
                            }
                        }
                        else
                        {
                            gameIdx++;
                            SceneManager.LoadScene(wordGameName);
                        }
                        break;
                    case GameType.Speaking:
                        if (element.speakingScore >= Constants.AllScoreHigh)
                        {
                            if (questionIdx == 0)
                            {
                                StopRun();
                            }
                            else
                            {
                                questionIdx = 0;
                                Data.runTaskData.elementList = Data.RankElementListByScore(Data.runTaskData.elementList,false);
                                LoadGame();
                            }
                        }
                        else
                        {
                            gameIdx++;
                            SceneManager.LoadScene(wordGameName);
                        }
                        break;
                    case GameType.Total:
                        // Random.Range with int bounds excludes the upper bound, so 0, 1 or 2
                        // selects reading, listening or speaking, and that skill is appended to
                        // gameTypeList for Evaluate.
                        randomNum = Random.Range(0, 3);
                        switch (randomNum)
                        {
                            case 0:
                                randomNum = Random.Range(0, WordReadingGames.Count);
                                gameTypeList.Add(GameType.Reading);
                                SceneManager.LoadScene(WordReadingGames[randomNum]);
                                break;
                            case 1:
                                randomNum = Random.Range(0, WordListeningGames.Count);
                                gameTypeList.Add(GameType.Listening);
                                SceneManager.LoadScene(WordListeningGames[randomNum]);
                                break;
                            case 2:
                                randomNum = Random.Range(0, WordSpeakingGames.Count);
                                gameTypeList.Add(GameType.Speaking);
                                SceneManager.LoadScene(WordSpeakingGames[randomNum]);
                                break;
                        }
                        break;
                }
                break;
            case ElementType.Paragraph:
                // A fresh recording list starts at the first sentence of each paragraph, so
                // SpeakEvaluate collects one paragraph at a time.
                if (paragraphIdx == 0)
                {
                    parAudioList = new List<AudioClip>();
                }
                switch (gameType)
                {
                    case GameType.Reading:
                        SceneManager.LoadScene(wordGameName);
                        break;
                    case GameType.Listening:
                        SceneManager.LoadScene(wordGameName);
                        break;
                    case GameType.Speaking:
                        SceneManager.LoadScene(wordGameName);
                        break;
                    case GameType.Total:
                        // Total mode draws the skill once at sentence 0 and keeps it for every
                        // sentence, adding one gameTypeList entry per paragraph; the game within
                        // that skill is drawn again for each sentence.
                        if (paragraphIdx == 0)
                        {
                            randomNum = Random.Range(0, 3);
                            switch (randomNum)
                            {
                                case 0:
                                    paragraphGameType = GameType.Reading;
                                    gameTypeList.Add(GameType.Reading);
                                    break;
                                case 1:
                                    paragraphGameType = GameType.Listening;
                                    gameTypeList.Add(GameType.Listening);
                                    break;
                                case 2:
                                    paragraphGameType = GameType.Speaking;
                                    gameTypeList.Add(GameType.Speaking);
                                    break;
                            }
                        }
                        switch (paragraphGameType)
                        {
                            case GameType.Reading:
                                randomNum = Random.Range(0, ParagraphReadingGames.Count);
                                SceneManager.LoadScene(ParagraphReadingGames[randomNum]);
                                break;
                            case GameType.Listening:
                                randomNum = Random.Range(0, ParagraphListeningGames.Count);
                                SceneManager.LoadScene(ParagraphListeningGames[randomNum]);
                                break;
                            case GameType.Speaking:
                                randomNum = Random.Range(0, ParagraphSpeakingGames.Count);
                                SceneManager.LoadScene(ParagraphSpeakingGames[randomNum]);
                                break;
                        }
                        break;
                }
                break;
            case ElementType.Dialogue:
                switch (gameType)
                {
                    case GameType.Reading:
                        SceneManager.LoadScene(wordGameName);
                        break;
                    case GameType.Listening:
                        SceneManager.LoadScene(wordGameName);
                        break;
                    case GameType.Speaking:
                        SceneManager.LoadScene(wordGameName);
                        break;
                    case GameType.Total:
                        randomNum = Random.Range(0, 3);
                        switch (randomNum)
                        {
                            case 0:
                                randomNum = Random.Range(0, DialogueReadingGames.Count);
                                gameTypeList.Add(GameType.Reading);
                                SceneManager.LoadScene(DialogueReadingGames[randomNum]);
                                break;
                            case 1:
                                randomNum = Random.Range(0, DialogueListeningGames.Count);
                                gameTypeList.Add(GameType.Listening);
                                SceneManager.LoadScene(DialogueListeningGames[randomNum]);
                                break;
                            case 2:
                                randomNum = Random.Range(0, DialogueSpeakingGames.Count);
                                gameTypeList.Add(GameType.Speaking);
                                SceneManager.LoadScene(DialogueSpeakingGames[randomNum]);
                                break;
                        }
                        break;
                }
                break;


        }
    }
    //评价
    public static void Evaluate(bool isCorrect, bool isParagraph = false)
    {
        // Paragraph results are averaged from per-sentence scores instead of the fixed 30-point
        // step: sentence scores below 0 are left out of the sum, but the divisor is the full
        // sentence count. Listening scores 80, -1 and 70 give 150 / 3 = 50.
        if (isParagraph)
        {
            float totalScore = 0f;
            GameType tempType;
            // In Total mode the skill is the one LoadGame drew for this element, read from
            // gameTypeList at questionIdx.
            if (gameType == GameType.Total)
            {
                tempType = gameTypeList[questionIdx];
            }
            else
            {
                tempType = gameType;
            }
            // The loop runs over listListeningScore's length and reads the reading, speaking and
            // total lists at the same index, so all of them must be at least that long.
            for (int i = 0; i < element.listListeningScore.Count; i++)
            {
                switch (tempType)
                {
                    case GameType.Reading:
                        if (element.listReadingScore[i] >= 0f) totalScore += element.listReadingScore[i];
                        break;
                    case GameType.Listening:
                        if (element.listListeningScore[i] >= 0f) totalScore += element.listListeningScore[i];
                        break;
                    case GameType.Speaking:
                        if (element.listSpeakingScore[i] >= 0f) totalScore += element.listSpeakingScore[i];
                        break;
                }
                // Each sentence total is the plain mean of its three skill scores, negatives
                // included, cut to int: 80, -1 and 60 give 139 / 3 = 46.
                element.listTotalScore[i] = (int)((float)(element.listListeningScore[i] + element.listReadingScore[i] + element.listSpeakingScore[i]) / 3);
            }
            if (tempType == GameType.Listening)
            {
                element.listeningScore = (int)((float)totalScore / element.listReadingScore.Count);
                element.attemptListening += 1;
            }
            else if (tempType == GameType.Reading)
            {
                element.readingScore = (int)((float)totalScore / element.listReadingScore.Count);
                element.attemptReading += 1;
            }
            else if (tempType == GameType.Speaking)
            {
                element.speakingScore = (int)((float)totalScore / element.listReadingScore.Count);
                // Spoken paragraphs also pay gold from Chivox.WordGrade: 4 at or above
                // wordScoreHigh, 3 at or above wordScoreMid, otherwise none.
                if (Chivox.WordGrade >= Constants.wordScoreHigh) { Data.mastery.gold += 4; }
                else if (Chivox.WordGrade >= Constants.wordScoreMid) { Data.mastery.gold += 3; }
                element.attemptSpeaking += 1;
            }
            Tools.SetTotalScore(element);
            return;
        }
        // For all other elements the attempt counter of the played skill rises by one; in Total
        // mode that skill comes from gameTypeList.
        if (gameType == GameType.Listening)
        {
            element.attemptListening += 1;
        }
        else if (gameType == GameType.Reading)
        {
            element.attemptReading += 1;
        }
        else if (gameType == GameType.Speaking)
        {
            element.attemptSpeaking += 1;
        }
        else if (gameType == GameType.Total)
        {
            switch (gameTypeList[questionIdx])
            {
                case GameType.Reading:
                    element.attemptReading += 1;
                    break;
                case GameType.Listening:
                    element.attemptListening += 1;
                    break;
                case GameType.Speaking:
                    element.attemptSpeaking += 1;
                    break;
            }
        }
        // A correct answer adds 30 to the current skill score, capped at 100, and a wrong one
        // subtracts 30, floored at 0: 80 becomes 100 rather than 110, and 20 becomes 0. In Total
        // mode no skill score changes here, yet a correct answer still pays gold: 2 for a word, 5
        // for a paragraph or dialogue.
        if (isCorrect)
        {
            if (gameType == GameType.Listening)
            {
                element.listeningScore += 30;
                if (element.listeningScore >= 100)
                {
                    element.listeningScore = 100;
                }
            }
            else if (gameType == GameType.Reading)
            {
                element.readingScore += 30;
                if (element.readingScore >= 100)
                {
                    element.readingScore = 100;
                }
            }
            else if (gameType == GameType.Speaking)
            {
                element.speakingScore += 30;
                if (element.speakingScore >= 100)
                {
                    element.speakingScore = 100;
                }
            }
            switch (element.type)
            {
                case ElementType.Word:
                    Data.mastery.gold += 2;
                    break;
                case ElementType.Paragraph:
                    Data.mastery.gold += 5;
                    break;
                case ElementType.Dialogue:
                    Data.mastery.gold += 5;
                    break;
            }
        }
        else
        {
                if (gameType == GameType.Listening)
                {
                    element.listeningScore -= 30;
                    if (element.listeningScore < 0)
                    {
                        element.listeningScore = 0;
                    }
                }
                else if (gameType == GameType.Reading)
                {
                    element.readingScore -= 30;
                    if (element.readingScore < 0)
                    {
                        element.readingScore = 0;
                    }
                }
                else if (gameType == GameType.Speaking)
                {
                    element.speakingScore -= 30;
                    if (element.speakingScore < 0)
                    {
                        element.speakingScore = 0;
                    }
                }
        }
        // The combined score is refreshed through Tools.SetTotalScore after either branch; word
        // evaluations are then counted per word and in total, which feeds the more-than-two check
        // in NextElement.
        Tools.SetTotalScore(element);
        if (element.type == ElementType.Word)
        {
            if (wordNumDic.ContainsKey(element.index))
            {
                wordNumDic[element.index]++;
            }
            else
            {
                wordNumDic.Add(element.index, 1);
            }
            gameAllWordIdx++;
            Debug.Log(element.index + "次数：" + wordNumDic[element.index] + "总次数：" + gameAllWordIdx);
        }
    }
    //评价发音
    public static void SpeakEvaluate(int pScoer)
    {
        // Pays gold for a spoken attempt. Words and dialogues are graded by Chivox.WordGrade,
        // sentences and paragraphs by pScoer, against the same wordScoreHigh and wordScoreMid
        // thresholds: words pay 2 or 1, sentences and paragraphs 3 or 2, dialogues 4 or 3. The
        // latest SingsoundEngine clip is kept per word, while paragraph clips are appended to
        // parAudioList in sentence order.
        switch (element.type)
        {
            case ElementType.Word:
                if (wordAudioDic.ContainsKey(element.index))
                {
                    wordAudioDic[element.index] = SingsoundEngine.Get.GetAudioClip();
                }
                else
                {
                    wordAudioDic.Add(element.index, SingsoundEngine.Get.GetAudioClip());
                }
                if (Chivox.WordGrade >= Constants.wordScoreHigh) { Data.mastery.gold += 2; }
                else if (Chivox.WordGrade >= Constants.wordScoreMid) { Data.mastery.gold += 1; }
                break;
            case ElementType.Sentence:
                if (pScoer >= Constants.wordScoreHigh) { Data.mastery.gold += 3; }
                else if (pScoer >= Constants.wordScoreMid) { Data.mastery.gold += 2;  }
                break;
            case ElementType.Dialogue:
                if (Chivox.WordGrade >= Constants.wordScoreHigh) { Data.mastery.gold += 4; }
                else if (Chivox.WordGrade >= Constants.wordScoreMid) { Data.mastery.gold += 3; }
                break;
            case ElementType.Paragraph:
                parAudioList.Add(SingsoundEngine.Get.GetAudioClip());
                if (pScoer >= Constants.wordScoreHigh) { Data.mastery.gold += 3; }
                else if (pScoer >= Constants.wordScoreMid) { Data.mastery.gold += 2;}
                break;
        }
        Tools.SetTotalScore(element);
        // Words are counted exactly as in Evaluate, so a game that calls both methods for one
        // answer adds two to that word's count.
        if (element.type == ElementType.Word)
        {
            if (wordNumDic.ContainsKey(element.index))
            {
                wordNumDic[element.index]++;
            }
            else
            {
                wordNumDic.Add(element.index, 1);
            }
            gameAllWordIdx++;
            Debug.Log(element.index + "次数：" + wordNumDic[element.index] + "总次数：" + gameAllWordIdx);
        }
    }

    //游戏评分
    public static void GameEvaluate(float pTime, float pScoer)
    {
        // Keeps running averages for the chosen game by halving the old value plus the new one. A
        // negative gameScore means no score yet, and the first result is halved as well: 80 gives
        // 40, and a following 90 gives round((40 + 90) / 2) = 65. Math.Round sends halves to the
        // even neighbour, so 64.5 becomes 64.
        if (gameScoreDataStruct.gameScore < 0)
        {
            gameScoreDataStruct.gameScore = (float)Math.Round(pScoer / 2);
        }
        else
        {
            gameScoreDataStruct.gameScore = (float)Math.Round((gameScoreDataStruct.gameScore + pScoer) / 2);
        }
        // Spend time is averaged the same way from whatever spendTime holds, then clamped to
        // gameMinTime through gameMaxTime; the maximum is applied first, so if the minimum exceeds
        // the maximum the minimum wins.
        gameScoreDataStruct.spendTime = (float)Math.Round((gameScoreDataStruct.spendTime + pTime) / 2);
        if (gameScoreDataStruct.spendTime > gameScoreDataStruct.gameMaxTime)
        {
            gameScoreDataStruct.spendTime = gameScoreDataStruct.gameMaxTime;
        }
        if (gameScoreDataStruct.spendTime < gameScoreDataStruct.gameMinTime)
        {
            gameScoreDataStruct.spendTime = gameScoreDataStruct.gameMinTime;
        }
    }
    //单元词汇分数
    public static int GetBookUnitWordScore(int pUnitIndex, GameType gameType = GameType.Total)
    {
        // Floor of the mean score over a unit's words for one skill, or of their stored total
        // score in Total mode; a unit without words gives -1, which GetBookUnitScore reads as
        // absent. Scores 90, 85 and 70 give 245 / 3 = 81.67, returned as 81.
        BookWordData.UnitWordStruct wordData = Data.bookWordData.units[pUnitIndex];
        if (wordData.words.Count == 0)
        {
            return -1;
        }
        float totalScore = 0;
        foreach (string item in wordData.words)
        {
            ElementData elementData = Data.FindElement(item, ElementType.Word);
            switch (gameType)
            {
                case GameType.Reading:
                    totalScore += elementData.readingScore;
                    break;
                case GameType.Listening:
                    totalScore += elementData.listeningScore;
                    break;
                case GameType.Speaking:
                    totalScore += elementData.speakingScore;
                    break;
                case GameType.Total:
                    totalScore += elementData.totalScore;
                    break;
            }   
        }
        return (int)Mathf.Floor((float)totalScore / wordData.words.Count);
    }
    //单元词汇分数
    public static int GetBookUnitWordScore(BookWordData pBookWordData, int pUnitIndex, GameType gameType = GameType.Total)
    {
        // Same average over a caller-supplied book, though each word's scores are still looked up
        // through Data.FindElement.
        BookWordData.UnitWordStruct wordData = pBookWordData.units[pUnitIndex];
        if (wordData.words.Count == 0)
        {
            return -1;
        }
        float totalScore = 0;
        foreach (string item in wordData.words)
        {
            ElementData elementData = Data.FindElement(item, ElementType.Word);
            switch (gameType)
            {
                case GameType.Reading:
                    totalScore += elementData.readingScore;
                    break;
                case GameType.Listening:
                    totalScore += elementData.listeningScore;
                    break;
                case GameType.Speaking:
                    totalScore += elementData.speakingScore;
                    break;
                case GameType.Total:
                    totalScore += elementData.totalScore;
                    break;
            }
        }
        return (int)Mathf.Floor((float)totalScore / wordData.words.Count);
    }
    //单元短文分数
    public static int GetBookUnitParagraphScore(int pUnitIndex, GameType gameType = GameType.Total)
    {
        // Paragraph average follows the word rules, except that a null or empty paragraph id list
        // gives -1.
        float totalScore = 0;
        if (Data.bookWordData.units[pUnitIndex].paragraphids != null && Data.bookWordData.units[pUnitIndex].paragraphids.Count > 0)
        {
            foreach (string item in Data.bookWordData.units[pUnitIndex].paragraphids)
            {
                ElementData elementData = Data.FindElement(item, ElementType.Paragraph);
                switch (gameType)
                {
                    case GameType.Reading:
                        totalScore += elementData.readingScore;
                        break;
                    case GameType.Listening:
                        totalScore += elementData.listeningScore;
                        break;
                    case GameType.Speaking:
                        totalScore += elementData.speakingScore;
                        break;
                    case GameType.Total:
                        totalScore += elementData.totalScore;
                        break;
                }
            }
        }
        else
        {
            return -1;
        }
        return (int)Mathf.Floor(totalScore / Data.bookWordData.units[pUnitIndex].paragraphids.Count);
    }
    //单元短文分数
    public static int GetBookUnitParagraphScore(BookWordData pBookWordData, int pUnitIndex, GameType gameType = GameType.Total)
    {
        // Same paragraph average over a caller-supplied book, with elements still looked up
        // through Data.FindElement.
        float totalScore = 0;
        if (pBookWordData.units[pUnitIndex].paragraphids != null && pBookWordData.units[pUnitIndex].paragraphids.Count > 0)
        {
            foreach (string item in pBookWordData.units[pUnitIndex].paragraphids)
            {
                ElementData elementData = Data.FindElement(item, ElementType.Paragraph);
                switch (gameType)
                {
                    case GameType.Reading:
                        totalScore += elementData.readingScore;
                        break;
                    case GameType.Listening:
                        totalScore += elementData.listeningScore;
                        break;
                    case GameType.Speaking:
                        totalScore += elementData.speakingScore;
                        break;
                    case GameType.Total:
                        totalScore += elementData.totalScore;
                        break;
                }
            }
        }
        else
        {
            return -1;
        }
        return (int)Mathf.Floor(totalScore / pBookWordData.units[pUnitIndex].paragraphids.Count);
    }
    //单元对话分数
    public static int GetBookUnitDialogueScore(int pUnitIndex, GameType gameType = GameType.Total)
    {
        // Dialogue average with the same rules: -1 when the unit lists no dialogue ids, otherwise
        // the floored mean.
        float totalScore = 0;
      
        if (Data.bookWordData.units[pUnitIndex].dialogueids != null && Data.bookWordData.units[pUnitIndex].dialogueids.Count > 0)
        {
            foreach (string item in Data.bookWordData.units[pUnitIndex].dialogueids)
            {
                ElementData elementData = Data.FindElement(item, ElementType.Dialogue);
                switch (gameType)
                {
                    case GameType.Reading:
                        totalScore += elementData.readingScore;
                        break;
                    case GameType.Listening:
                        totalScore += elementData.listeningScore;
                        break;
                    case GameType.Speaking:
                        totalScore += elementData.speakingScore;
                        break;
                    case GameType.Total:
                        totalScore += elementData.totalScore;
                        break;
                }
            }
        }
        else
        {
            return -1;
        }
        return (int)Mathf.Floor(totalScore / Data.bookWordData.units[pUnitIndex].dialogueids.Count);
    }
    //单元对话分数
    public static int GetBookUnitDialogueScore(BookWordData pBookWordData, int pUnitIndex, GameType gameType = GameType.Total)
    {
        float totalScore = 0;

        if (pBookWordData.units[pUnitIndex].dialogueids != null && pBookWordData.units[pUnitIndex].dialogueids.Count > 0)
        {
            foreach (string item in pBookWordData.units[pUnitIndex].dialogueids)
            {
                ElementData elementData = Data.FindElement(item, ElementType.Dialogue);
                switch (gameType)
                {
                    case GameType.Reading:
                        totalScore += elementData.readingScore;
                        break;
                    case GameType.Listening:
                        totalScore += elementData.listeningScore;
                        break;
                    case GameType.Speaking:
                        totalScore += elementData.speakingScore;
                        break;
                    case GameType.Total:
                        totalScore += elementData.totalScore;
                        break;
                }
            }
        }
        else
        {
            return -1;
        }
        return (int)Mathf.Floor(totalScore / pBookWordData.units[pUnitIndex].dialogueids.Count);
    }

    /// <summary>
    /// 单元分数
    /// </summary>
    /// <param name="pUnitIndex"></param>
    /// <param name="gameType"></param>
    /// <returns></returns>
    public static int GetBookUnitScore(int pUnitIndex, GameType gameType)
    {
        // Averages the word, paragraph and dialogue scores, dropping each part that returned -1
        // from both the sum and the divisor: 80, -1 and 60 give (80 + 0 + 60) / 2 = 70.
        int wordScore = GetBookUnitWordScore(pUnitIndex, gameType);
        int total = 3;
        if (wordScore < 0)
        {
            wordScore = 0;
            total -= 1;
        }

        int paragraphScore =  GetBookUnitParagraphScore(pUnitIndex, gameType);
        if (paragraphScore < 0)
        {
            paragraphScore = 0;
            total -= 1;
        }

        int dialogueScore = GetBookUnitDialogueScore(pUnitIndex, gameType);
        if (dialogueScore < 0)
        {
            dialogueScore = 0;
            total -= 1;
        }
        return (int)Mathf.Floor((float)(wordScore + paragraphScore + dialogueScore) / total);
    }
    //保存成绩
    private static void SaveResults()
    {
        // Appends the finished run to the session and saves it, then updates mastery data before
        // saving it.
        Data.sessionData.runList.Add(Data.runTaskData);
        Data.SaveSessionData();
        Data.UpdateMasteryData();
        Data.SaveMasteryData();
    }
    ///结束
    public static void StopRun()
    {
        // Word runs put every dropped word back into elementList, reranking after each one, so the
        // saved run holds every word played, not just those still queued.
        if (element.type == ElementType.Word)
        {
            foreach (ElementData item in wordMistakeList)
            {
                Data.runTaskData.elementList.Add(item);
                Data.runTaskData.elementList = Data.RankElementListByScore(Data.runTaskData.elementList,false);
            }
        }
        SaveResults();
        // The last game is still the active scene when its name is read, since the ending scene is
        // requested afterwards.
        gameName = SceneManager.GetActiveScene().name;
        SceneManager.LoadScene("BasicEnding");
    }
    //退出游戏
    public static void QuitGame()
    {
        // Time.timeScale is global, so it is set back to normal speed before returning to AppMain
        // rather than carrying a changed value into the main scene.
        Time.timeScale = 1;
        SceneManager.LoadScene("AppMain");
    }
    //是否拥有游戏
    public static bool isPlan(string pId, GameType pGameType)
    {
        // Tells whether saved progress exists for an element id and skill. Constants.gameType is
        // indexed with each plan's game name; because && short-circuits, that lookup only runs for
        // plans with a matching id, and an unknown name throws. The catch logs every matching plan
        // whose name is unknown and answers false.
        try
        {
            return Data.gamePlanDataList.Any(e => e.titleID == pId && Constants.gameType[e.gameName] == pGameType);
        }
        catch (Exception)
        {
            foreach (GamePlanData item in Data.gamePlanDataList)
            {
                if (item.titleID == pId && !Constants.gameType.ContainsKey(item.gameName))
                {
                    Debug.Log("缺失游戏：" + item.gameName);
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Copies a saved plan's sentence scores onto the current element: each saved entry overwrites
    /// the score at its idx in the list for the plan's skill, and the list is assigned back to the
    /// element. Every saved idx must fall inside that list, and the plan's game must be a key of
    /// Constants.gameType.
    /// </summary>
    private static void InitGamePlanEleData()
    {
        List<float> scorelist = new List<float>();
        switch (Constants.gameType[gamePlanData.gameName])
        {
            case GameType.Reading:
                scorelist = Data.runTaskData.elementList[questionIdx].listReadingScore;
                break;
            case GameType.Listening:
                scorelist = Data.runTaskData.elementList[questionIdx].listListeningScore;
                break;
            case GameType.Speaking:
                scorelist = Data.runTaskData.elementList[questionIdx].listSpeakingScore;
                break;
        }
        foreach (SentenceScoreListStruct item in gamePlanData.scoreList)
        {
            scorelist[item.idx] = item.score;
        }
        switch (Constants.gameType[gamePlanData.gameName])
        {
            case GameType.Reading:
                Data.runTaskData.elementList[questionIdx].listReadingScore = scorelist;
                break;
            case GameType.Listening:
                Data.runTaskData.elementList[questionIdx].listListeningScore = scorelist;
                break;
            case GameType.Speaking:
                Data.runTaskData.elementList[questionIdx].listSpeakingScore = scorelist;
                break;
        }
    }
    /// <summary>
    /// Counts run elements at or above AllScoreHigh in the current skill; in Total mode each score
    /// is taken as 0. Words moved to wordMistakeList are outside elementList until StopRun returns
    /// them.
    /// </summary>
    public static int GetHighWordCount()
    {
        int count = 0;
        foreach (ElementData item in Data.runTaskData.elementList)
        {
            float itemScore = 0;
            switch (gameType)
            {
                case GameType.Reading:
                    itemScore = item.readingScore;
                    break;
                case GameType.Listening:
                    itemScore = item.listeningScore;
                    break;
                case GameType.Speaking:
                    itemScore = item.speakingScore;
                    break;
            }
            if (itemScore >= Constants.AllScoreHigh)
            {
                count++;
            }
        }
        return count;
    }
    /// <summary>
    /// Counts elements below mastery in the current skill that were evaluated at least once in this
    /// run, as recorded in wordNumDic.
    /// </summary>
    public static int GetNoWordCount()
    {
        int count = 0;
        foreach (ElementData item in Data.runTaskData.elementList)
        {
            float itemScore = 0;
            switch (gameType)
            {
                case GameType.Reading:
                    itemScore = item.readingScore;
                    break;
                case GameType.Listening:
                    itemScore = item.listeningScore;
                    break;
                case GameType.Speaking:
                    itemScore = item.speakingScore;
                    break;
            }
            if (itemScore < Constants.AllScoreHigh && wordNumDic.ContainsKey(item.index))
            {
                count++;
            }
        }
        return count;
    }
    /// <summary>
    /// Number of skills, 0 to 3, in which the element has reached AllScoreHigh; the optional
    /// paragraph or dialogue object is passed on to Data.FindElement.
    /// </summary>
    public static int FindGraspNum(string pId, ElementType pType, ParagraphData.ParagraphObj pParagraphObj = null, DialogueObj dialogueObj = null)
    {
        int count = 0;
        ElementData elementData = Data.FindElement(pId, pType, pParagraphObj, dialogueObj);
        if (elementData.listeningScore >= Constants.AllScoreHigh) { count++; }
        if (elementData.readingScore >= Constants.AllScoreHigh) { count++; }
        if (elementData.speakingScore >= Constants.AllScoreHigh) { count++; }
        return count;
    }
    /// <summary>
    /// Number of an element's sentences at or above AllScoreHigh in one skill; a null list, or
    /// Total, counts 0.
    /// </summary>
    public static int FindGraspNum(string pId, ElementType pType, GameType pGameType)
    {
        int count = 0;
        ElementData elementData = Data.FindElement(pId, pType);
        switch (pGameType)
        {
            case GameType.Reading:
                if (elementData.listReadingScore != null)
                {
                    foreach (float item in elementData.listReadingScore)
                    {
                        if (item >= Constants.AllScoreHigh) { count++; }
                    }
                }
                break;
            case GameType.Listening:
                if (elementData.listListeningScore != null)
                {
                    foreach (float item in elementData.listListeningScore)
                    {
                        if (item >= Constants.AllScoreHigh) { count++; }
                    }
                }
                break;
            case GameType.Speaking:
                if (elementData.listSpeakingScore != null)
                {
                    foreach (float item in elementData.listSpeakingScore)
                    {
                        if (item >= Constants.AllScoreHigh) { count++; }
                    }
                }
                break;
        }
        return count;
    }
    /// <summary>
    /// True when the word has reached AllScoreHigh in the given skill; Total always gives false.
    /// </summary>
    public static bool FindWordGraspNum(string pId, GameType pGameType, ParagraphData.ParagraphObj pParagraphObj = null, DialogueObj dialogueObj = null)
    {
        bool isSuccess = false;
        ElementData elementData = Data.FindElement(pId, ElementType.Word, pParagraphObj, dialogueObj);
        switch (pGameType)
        {
            case GameType.Reading:
                if (elementData.readingScore >= Constants.AllScoreHigh) { isSuccess= true; ; }
                break;
            case GameType.Listening:
                if (elementData.listeningScore >= Constants.AllScoreHigh) { isSuccess = true; ; }
                break;
            case GameType.Speaking:
                if (elementData.speakingScore >= Constants.AllScoreHigh) { isSuccess = true; ; }
                break;
        }
        return isSuccess;
    }
    //统计游戏分数
    public static int TallyGameScore()
    {
        // Integer mean of the scores in Data.wordSpeakingList, truncated: 70 and 85 give 155 / 2 =
        // 77, and an empty list gives 0. OpenUnit, StartRun and StartEssayRun clear that list when
        // they start.
        int allScore = 0;
        if (Data.wordSpeakingList.Count > 0)
        {
            foreach (WordBankData.WordBankObj item in Data.wordSpeakingList)
            {
                allScore += item.score;
            }
            allScore = allScore / Data.wordSpeakingList.Count;
        }
        return allScore;
    }
}
