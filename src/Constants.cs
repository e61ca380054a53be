using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// The app's configuration: pages, grade types, subjects, the server's addresses, resource paths,
/// PlayerPrefs keys, Photon property keys, score thresholds and the lookup tables (cards, IPA chart,
/// units, courses) that the pages read.
/// </summary>
public static class Constants
{
    /// <summary>
    /// Reads a setting of the run: the environment variable PROGRAM_&lt;NAME&gt;, else the default.
    /// </summary>
    static string Setting(string name, string defaultValue)
    {
        string value = Environment.GetEnvironmentVariable("PROGRAM_" + name.ToUpperInvariant());
        return string.IsNullOrEmpty(value) ? defaultValue : value;
    }

    /// <summary>
    /// The base address of the app's web server (setting SERVER_URL); every URL below is this base
    /// plus a path named after the member. The default is the server stand-in on this machine.
    /// </summary>
    public static string ServerUrl => Setting("SERVER_URL", "http://127.0.0.1:5080").TrimEnd('/');

    /// <summary>
    /// The pages that PageManager switches between in the AppMain scene.
    /// </summary>
    public enum AppPage
    {
        Login,
        Loading,
        MainMenu,
        Update,
        Unit,
        Books,
        Bookshelf,
        CourseBook,
        Course,
        Me,
        WitRead,
        Task,
        Cyclopedia,
        SETTING,
        Mistakes,
        Examination,
        Exam,
        ExaminationMistakes,
        BasicUnit,
        Privacy,
        Exercises,
        ExercisesMistakes,
        IPA,
        Cloze,
        Essay
    }

    /// <summary>
    /// The book sets; the int value is the key of a set in the course data (0 = primary).
    /// </summary>
    public enum GradeType
    {
        Primary,
        JuniorHigh,
        SeniorHigh,
        Course,
        Choiceness,
        // The grammar page's name for the primary set, which the course books page chooses as Primary.
        PrimarySchool = Primary
    }

    /// <summary>
    /// Subject ids as the server numbers them; Card is the subject that a card opens.
    /// </summary>
    public enum Subject
    {
        Card = 0,
        CHINESE = 1,
        MATH = 2,
        ENGILISH = 3
    }

    /// <summary>
    /// The kinds of task content, as the elements of a task carry them.
    /// </summary>
    public static class TaskType
    {
        public const ElementType Word = ElementType.Word;
    }

    #region 网址
    /// <summary>
    /// When true, the pages that open a web view show the address they load.
    /// </summary>
    public static bool isBastUrl = false;
    public static string DelGamePlanURL => ServerUrl + "/DelGamePlanURL";
    public static string DelMistakesURL => ServerUrl + "/DelMistakesURL";
    public static string DownloadURL => ServerUrl + "/DownloadURL";
    public static string GetAnalysis_GrammarUrl => ServerUrl + "/GetAnalysis_GrammarUrl";
    public static string GetBasicBookEmphasisUrl => ServerUrl + "/GetBasicBookEmphasisUrl";
    public static string GetBasicBookExamUrl => ServerUrl + "/GetBasicBookExamUrl";
    public static string GetBasicBookListUrl => ServerUrl + "/GetBasicBookListUrl";
    public static string GetBasicBookUnitScoreUrl => ServerUrl + "/GetBasicBookUnitScoreUrl";
    public static string GetBookPlanURl => ServerUrl + "/GetBookPlanURl";
    public static string GetCheckCourse => ServerUrl + "/GetCheckCourse";
    public static string GetCheckStudyRecordUrl => ServerUrl + "/GetCheckStudyRecordUrl";
    public static string GetCheckUserUrl => ServerUrl + "/GetCheckUserUrl";
    public static string GetCheckerData => ServerUrl + "/GetCheckerData";
    public static string GetClozeGardeListUrl => ServerUrl + "/GetClozeGardeListUrl";
    public static string GetClozeRecordExamUrl => ServerUrl + "/GetClozeRecordExamUrl";
    public static string GetClozeRecordFormUrl => ServerUrl + "/GetClozeRecordFormUrl";
    public static string GetClozeRecordTitleUrl => ServerUrl + "/GetClozeRecordTitleUrl";
    public static string GetClozeRecordUrl => ServerUrl + "/GetClozeRecordUrl";
    public static string GetClozeTitleUrl => ServerUrl + "/GetClozeTitleUrl";
    public static string GetCodeURL => ServerUrl + "/GetCodeURL";
    public static string GetCourseDescURL => ServerUrl + "/GetCourseDescURL";
    public static string GetCourseScoreURL => ServerUrl + "/GetCourseScoreURL";
    public static string GetCourseSectionURL => ServerUrl + "/GetCourseSectionURL";
    public static string GetElementURl => ServerUrl + "/GetElementURl";
    public static string GetEssayGardeListUrl => ServerUrl + "/GetEssayGardeListUrl";
    public static string GetEssayRecordListUrl => ServerUrl + "/GetEssayRecordListUrl";
    public static string GetEssayRecordTitleUrl => ServerUrl + "/GetEssayRecordTitleUrl";
    public static string GetEssayRecordUrl => ServerUrl + "/GetEssayRecordUrl";
    public static string GetEssayTitleUrl => ServerUrl + "/GetEssayTitleUrl";
    public static string GetExamRecordURL => ServerUrl + "/GetExamRecordURL";
    public static string GetExaminatioMistakesExamURL => ServerUrl + "/GetExaminatioMistakesExamURL";
    public static string GetExaminatioMistakesListURL => ServerUrl + "/GetExaminatioMistakesListURL";
    public static string GetExaminatioMistakesTimeURL => ServerUrl + "/GetExaminatioMistakesTimeURL";
    public static string GetExaminatioTitleExamURL => ServerUrl + "/GetExaminatioTitleExamURL";
    public static string GetExaminationDataURL => ServerUrl + "/GetExaminationDataURL";
    public static string GetExaminationListURL => ServerUrl + "/GetExaminationListURL";
    public static string GetExaminationScoreListURL => ServerUrl + "/GetExaminationScoreListURL";
    public static string GetExaminationScorePanelAllScoreURL => ServerUrl + "/GetExaminationScorePanelAllScoreURL";
    public static string GetExaminationScorePanelChartURL => ServerUrl + "/GetExaminationScorePanelChartURL";
    public static string GetExaminationScorePanelListURL => ServerUrl + "/GetExaminationScorePanelListURL";
    public static string GetExaminationScoreURL => ServerUrl + "/GetExaminationScoreURL";
    public static string GetExercisesBookUrl => ServerUrl + "/GetExercisesBookUrl";
    public static string GetExercisesCourseUrl => ServerUrl + "/GetExercisesCourseUrl";
    public static string GetExercisesExamUrl => ServerUrl + "/GetExercisesExamUrl" + "?";
    public static string GetExercisesHomeworkExamUrl => ServerUrl + "/GetExercisesHomeworkExamUrl";
    public static string GetExercisesHomeworkKnowledgeUrl => ServerUrl + "/GetExercisesHomeworkKnowledgeUrl";
    public static string GetExercisesHomeworkListUrl => ServerUrl + "/GetExercisesHomeworkListUrl";
    public static string GetExercisesHomeworkPaperExamUrl => ServerUrl + "/GetExercisesHomeworkPaperExamUrl";
    public static string GetExercisesHomeworkRecordListUrl => ServerUrl + "/GetExercisesHomeworkRecordListUrl";
    public static string GetExercisesHomeworkScoreUrl => ServerUrl + "/GetExercisesHomeworkScoreUrl";
    public static string GetExercisesHomeworkTypeUrl => ServerUrl + "/GetExercisesHomeworkTypeUrl";
    public static string GetExercisesMathExamUrl => ServerUrl + "/GetExercisesMathExamUrl" + "?";
    public static string GetExercisesMathRecordUrl => ServerUrl + "/GetExercisesMathRecordUrl" + "?";
    public static string GetExercisesMouduleUrl => ServerUrl + "/GetExercisesMouduleUrl";
    public static string GetExercisesPPTUrl => ServerUrl + "/GetExercisesPPTUrl";
    public static string GetExercisesWrongSubjectUrl => ServerUrl + "/GetExercisesWrongSubjectUrl";
    public static string GetGamePlanURL => ServerUrl + "/GetGamePlanURL";
    public static string GetGameScoreURL => ServerUrl + "/GetGameScoreURL";
    public static string GetGoldUrl => ServerUrl + "/GetGoldUrl";
    public static string GetGrammarChoiseProblemUrl => ServerUrl + "/GetGrammarChoiseProblemUrl";
    public static string GetGrammarExamIDUrl => ServerUrl + "/GetGrammarExamIDUrl";
    public static string GetGrammarVideoUrl => ServerUrl + "/GetGrammarVideoUrl";
    public static string GetHistorySimulationPaperURL => ServerUrl + "/GetHistorySimulationPaperURL";
    public static string GetIflyKey => ServerUrl + "/GetIflyKey";
    public static string GetIsExistsExercisePaperURL => ServerUrl + "/GetIsExistsExercisePaperURL";
    public static string GetLastRecordUrl => ServerUrl + "/GetLastRecordUrl";
    public static string GetLearnProgressUrl => ServerUrl + "/GetLearnProgressUrl";
    public static string GetLevelURL => ServerUrl + "/GetLevelURL";
    public static string GetLocationUrl => ServerUrl + "/GetLocationUrl";
    public static string GetLoginStatus => ServerUrl + "/GetLoginStatus";
    public static string GetMistakesURL => ServerUrl + "/GetMistakesURL";
    public static string GetModel => ServerUrl + "/GetModel";
    public static string GetMonthlyRecordsUrl => ServerUrl + "/GetMonthlyRecordsUrl";
    public static string GetNewTask => ServerUrl + "/GetNewTask";
    public static string GetNewTaskUnitExam => ServerUrl + "/GetNewTaskUnitExam";
    public static string GetNextNewTask => ServerUrl + "/GetNextNewTask";
    public static string GetNormalPaperURL => ServerUrl + "/GetNormalPaperURL";
    public static string GetPKSelfAllURL => ServerUrl + "/GetPKSelfAllURL";
    public static string GetPKSelfURL => ServerUrl + "/GetPKSelfURL";
    public static string GetPKTeamURL => ServerUrl + "/GetPKTeamURL";
    public static string GetPaperSimilarityURL => ServerUrl + "/GetPaperSimilarityURL";
    public static string GetPcasCodeUrl => ServerUrl + "/GetPcasCodeUrl";
    public static string GetPlanConfigUrl => ServerUrl + "/GetPlanConfigUrl";
    public static string GetPlanCourseUrl => ServerUrl + "/GetPlanCourseUrl";
    public static string GetPlanUrl => ServerUrl + "/GetPlanUrl";
    public static string GetPracticeDegreeURL => ServerUrl + "/GetPracticeDegreeURL";
    public static string GetPublicExaminationGroupURL => ServerUrl + "/GetPublicExaminationGroupURL";
    public static string GetPublicExaminationListURL => ServerUrl + "/GetPublicExaminationListURL";
    public static string GetReadCQGardeListUrl => ServerUrl + "/GetReadCQGardeListUrl";
    public static string GetReadCQRecordExamUrl => ServerUrl + "/GetReadCQRecordExamUrl";
    public static string GetReadCQRecordFormUrl => ServerUrl + "/GetReadCQRecordFormUrl";
    public static string GetReadCQRecordTitleUrl => ServerUrl + "/GetReadCQRecordTitleUrl";
    public static string GetReadCQRecordUrl => ServerUrl + "/GetReadCQRecordUrl";
    public static string GetReadCQTitleUrl => ServerUrl + "/GetReadCQTitleUrl";
    public static string GetSimulationPaperURL => ServerUrl + "/GetSimulationPaperURL";
    public static string GetSpeakingWordScoreUrl => ServerUrl + "/GetSpeakingWordScoreUrl";
    public static string GetStudyCalendarUrl => ServerUrl + "/GetStudyCalendarUrl";
    public static string GetSubjectExaminationDataUrl => ServerUrl + "/GetSubjectExaminationDataUrl";
    public static string GetSubjectExaminationKnowledgeUrl => ServerUrl + "/GetSubjectExaminationKnowledgeUrl";
    public static string GetSubjectExaminationScoreDataUrl => ServerUrl + "/GetSubjectExaminationScoreDataUrl";
    public static string GetSubjectExaminationScoreUrl => ServerUrl + "/GetSubjectExaminationScoreUrl";
    public static string GetSubjectExaminationTitleUrl => ServerUrl + "/GetSubjectExaminationTitleUrl";
    public static string GetSubjectExaminationTopicScoreUrl => ServerUrl + "/GetSubjectExaminationTopicScoreUrl";
    public static string GetTaskExamUrl => ServerUrl + "/GetTaskExamUrl";
    public static string GetTaskUrl => ServerUrl + "/GetTaskUrl";
    public static string GetTestedPaperURL => ServerUrl + "/GetTestedPaperURL";
    public static string GetTodaytopicsUrl => ServerUrl + "/GetTodaytopicsUrl";
    public static string GetTopicCountUrl => ServerUrl + "/GetTopicCountUrl";
    public static string GetVersionURL => ServerUrl + "/GetVersionURL";
    public static string GetWeakKnowledgeUrl => ServerUrl + "/GetWeakKnowledgeUrl";
    public static string GetWrongHtmlUrl => ServerUrl + "/GetWrongHtmlUrl";
    public static string GetWrongTopicUrl => ServerUrl + "/GetWrongTopicUrl";
    public static string Get_Gm_Errors_PointsUrl => ServerUrl + "/Get_Gm_Errors_PointsUrl";
    public static string Get_Gm_Errors_RecordUrl => ServerUrl + "/Get_Gm_Errors_RecordUrl";
    public static string GrammarDownVideoUrl => ServerUrl + "/GrammarDownVideoUrl";
    public static string GrammarUpVideoUrl => ServerUrl + "/GrammarUpVideoUrl";
    public static string LoginURL => ServerUrl + "/LoginURL";
    public static string LoginUrl_AI => ServerUrl + "/LoginUrl_AI";
    public static string LogoutAccoutUrl => ServerUrl + "/LogoutAccoutUrl";
    public static string LogoutUrl => ServerUrl + "/LogoutUrl";
    public static string ModifyUserPhoneUrl => ServerUrl + "/ModifyUserPhoneUrl";
    public static string NewTaskResetUrl => ServerUrl + "/NewTaskResetUrl";
    public static string QueryIPUrl => ServerUrl + "/QueryIPUrl";
    public static string SaveBasicBookExamScoreUrl => ServerUrl + "/SaveBasicBookExamScoreUrl";
    public static string SaveCallRecord => ServerUrl + "/SaveCallRecord";
    public static string SaveCheckUserUrl => ServerUrl + "/SaveCheckUserUrl";
    public static string SaveCheckerData => ServerUrl + "/SaveCheckerData";
    public static string SaveClozeGardeUrl => ServerUrl + "/SaveClozeGardeUrl";
    public static string SaveClozeTitleScoreUrl => ServerUrl + "/SaveClozeTitleScoreUrl";
    public static string SaveDevice_idUrl => ServerUrl + "/SaveDevice_idUrl";
    public static string SaveEngine_log => ServerUrl + "/SaveEngine_log";
    public static string SaveEssayGardeListUrl => ServerUrl + "/SaveEssayGardeListUrl";
    public static string SaveExamURL => ServerUrl + "/SaveExamURL";
    public static string SaveExaminationScoreURL => ServerUrl + "/SaveExaminationScoreURL";
    public static string SaveExercisesHomeworkExamUrl => ServerUrl + "/SaveExercisesHomeworkExamUrl";
    public static string SaveExercisesPPTTimeUrl => ServerUrl + "/SaveExercisesPPTTimeUrl";
    public static string SaveExercisesUnitUrl => ServerUrl + "/SaveExercisesUnitUrl";
    public static string SaveGamePlanURL => ServerUrl + "/SaveGamePlanURL";
    public static string SaveGameScoreURL => ServerUrl + "/SaveGameScoreURL";
    public static string SaveGrammarExamUrl => ServerUrl + "/SaveGrammarExamUrl";
    public static string SaveGrammarVideoTimeUrl => ServerUrl + "/SaveGrammarVideoTimeUrl";
    public static string SaveLevelURL => ServerUrl + "/SaveLevelURL";
    public static string SaveLoginTime => ServerUrl + "/SaveLoginTime";
    public static string SaveLogoutTime => ServerUrl + "/SaveLogoutTime";
    public static string SaveMistakesURL => ServerUrl + "/SaveMistakesURL";
    public static string SaveOutUrl => ServerUrl + "/SaveOutUrl";
    public static string SavePKSelfURL => ServerUrl + "/SavePKSelfURL";
    public static string SavePKTeamURL => ServerUrl + "/SavePKTeamURL";
    public static string SavePlanUrl => ServerUrl + "/SavePlanUrl";
    public static string SaveReadCQGardeUrl => ServerUrl + "/SaveReadCQGardeUrl";
    public static string SaveReadCQTitleScoreUrl => ServerUrl + "/SaveReadCQTitleScoreUrl";
    public static string SaveSpeakListenTimesUrl => ServerUrl + "/SaveSpeakListenTimesUrl";
    public static string SaveSpeakingWordScoreUrl => ServerUrl + "/SaveSpeakingWordScoreUrl";
    public static string SaveSpokenAudioURL => ServerUrl + "/SaveSpokenAudioURL";
    public static string SaveSubjectExaminationScoreUrl => ServerUrl + "/SaveSubjectExaminationScoreUrl";
    public static string SaveTaskExamUrl => ServerUrl + "/SaveTaskExamUrl";
    public static string SetBookShelfUrl => ServerUrl + "/SetBookShelfUrl";
    public static string SetBookTimeUrl => ServerUrl + "/SetBookTimeUrl";
    public static string SetCheckCourse => ServerUrl + "/SetCheckCourse";
    public static string SetCourseParagraph => ServerUrl + "/SetCourseParagraph";
    public static string SetIflyCount => ServerUrl + "/SetIflyCount";
    public static string SetModel => ServerUrl + "/SetModel";
    public static string SetNewTaskScore => ServerUrl + "/SetNewTaskScore";
    public static string SetNewTaskUnitExam => ServerUrl + "/SetNewTaskUnitExam";
    public static string SetPlanConfigUrl => ServerUrl + "/SetPlanConfigUrl";
    public static string SetPlanCourseScoreUrl => ServerUrl + "/SetPlanCourseScoreUrl";
    public static string SetPlanCourseUrl => ServerUrl + "/SetPlanCourseUrl";
    public static string SetTaskUrl => ServerUrl + "/SetTaskUrl";
    public static string Set_Gm_Errors_PaperUrl => ServerUrl + "/Set_Gm_Errors_PaperUrl";
    public static string Set_Gm_Errors_ScoreUrl => ServerUrl + "/Set_Gm_Errors_ScoreUrl";
    public static string TelraDexUrl => ServerUrl + "/TelraDexUrl" + "?";
    public static string UpdateAiEngineTimes => ServerUrl + "/UpdateAiEngineTimes";
    public static string UpdateBookPlanURl => ServerUrl + "/UpdateBookPlanURl";
    public static string UpdateCourseExamScoreURL => ServerUrl + "/UpdateCourseExamScoreURL";
    public static string UpdateCourseVideoTimeURL => ServerUrl + "/UpdateCourseVideoTimeURL";
    public static string UpdateElementURl => ServerUrl + "/UpdateElementURl";
    public static string UpdateGoldUrl => ServerUrl + "/UpdateGoldUrl";
    public static string UpdatePortrait => ServerUrl + "/UpdatePortrait";
    public static string UpdateTopicScoreURL => ServerUrl + "/UpdateTopicScoreURL";
    public static string UpdateUserCardCount => ServerUrl + "/UpdateUserCardCount";
    public static string UpdateUserCardTime => ServerUrl + "/UpdateUserCardTime";
    public static string UpdateVideoScoreURL => ServerUrl + "/UpdateVideoScoreURL";
    public static string Url_SSound_Version => ServerUrl + "/Url_SSound_Version";
    public static string Url_SSound_zip => ServerUrl + "/Url_SSound_zip";
    public static string Video => ServerUrl + "/Video" + "/";
    public static string wb_addURL => ServerUrl + "/wb_addURL";
    public static string wb_delURL => ServerUrl + "/wb_delURL";
    public static string wb_generate_paperURL => ServerUrl + "/wb_generate_paperURL";
    public static string wb_listURL => ServerUrl + "/wb_listURL";
    #endregion

    #region 密钥
    /// <summary>
    /// The app's secret id; requests carry safekey = MD5(TKsecretid + timestamp). Setting TKSECRETID.
    /// </summary>
    public static string TKsecretid => Setting("TKSECRETID", "tk-secret-id");
    /// <summary>
    /// The exam server's signing secret (setting EXAMSECRET).
    /// </summary>
    public static string ExamSecret => Setting("EXAMSECRET", "exam-secret");
    /// <summary>
    /// The salt of the security hash of the PK rank requests (setting ARK).
    /// </summary>
    public static string ARK => Setting("ARK", "ark-salt");
    /// <summary>
    /// The APPCODE of the IP-location service (setting QUERYIPCODE).
    /// </summary>
    public static string QueryIPCode => Setting("QUERYIPCODE", "query-ip-code");
    public const string IflyClientVersion = "1.0.0";
    public const string Version_Server = "1.0.0";
    #endregion

    #region 引擎
    /// <summary>
    /// True: speech is scored by the Chivox engine (Aiengine1); false: by the SingSound engine.
    /// </summary>
    public static bool isAiEngine = false;
    /// <summary>
    /// Where the SingSound evaluation resources are kept.
    /// </summary>
    public static string path_SSound_eval => UnityEngine.Application.persistentDataPath + "/SSound_eval";
    /// <summary>
    /// The characters that are not letters, digits, spaces or apostrophes; the engines are sent the
    /// text with these replaced by WordChangeSymbol.
    /// </summary>
    public const string WordSymbol = "[^A-Za-z0-9' ]";
    public const string WordChangeSymbol = " ";
    #endregion

    #region 场景与对象
    public const string SceneMain = "AppMain";
    public const string SceneAiChat = "AIChat";
    public const string objGameController = "GameController";
    public const string objGameTopBar = "GameTopBar";
    #endregion

    #region 资源路径
    public const string pathPrefabRes = "Prefabs/";
    public const string pathAudioRes = "Audio/";
    public const string pathDataFromResource = "Data/";
    public const string pathWordDataFromResource = "Data/Words/";
    public const string pathClassesRes = "Classes/";
    public const string pathActionListRes = "ActionLists/";
    public const string pathChatRes = "Chat/";
    public const string pathGraphics = "Graphics/";
    public const string pathIpaIconsFromResource = "IPA/Icons/";
    public const string pathVideoLiveIPAFromResource = "IPA/Videos/";
    public const string ExaminationTypePrefabPath = pathPrefabRes + "Examination/Type/";
    public const string ExamSelectTypePrefabPath = pathPrefabRes + "Exam/SelectType";
    public const string ExamParagraphCompletionPrefabPath = pathPrefabRes + "Exam/ParagraphCompletion";
    public const string ExamJudgeTypePrefabPath = pathPrefabRes + "Exam/JudgeType";
    public const string ExamSentenceCompletionTypePrefabPath = pathPrefabRes + "Exam/SentenceCompletionType";
    public const string ExamShortAnswerTypePrefabPath = pathPrefabRes + "Exam/ShortAnswerType";
    public const string ExamClozeTestTypePrefabPath = pathPrefabRes + "Exam/ClozeTestType";
    public const string ExamParagraphSelectTypePath = pathPrefabRes + "Exam/ParagraphSelectType";
    public const string ExamParagraphJudgeTypePath = pathPrefabRes + "Exam/ParagraphJudgeType";
    public const string ExamParagraphShortAnswerTypePath = pathPrefabRes + "Exam/ParagraphShortAnswerType";
    public const string ExamSpokenSentenceTypePath = pathPrefabRes + "Exam/SpokenSentenceType";
    public const string ExamSpokenParagraphTypePath = pathPrefabRes + "Exam/SpokenParagraphType";
    public const string ExamSpokenShortAnswerTypePath = pathPrefabRes + "Exam/SpokenShortAnswerType";
    public const string ExamSpokenWordTypePath = pathPrefabRes + "Exam/SpokenWordType";
    /// <summary>
    /// The folder of the saved paper-similarity data; it ends in a separator.
    /// </summary>
    public static string ExamPaperSimilarityDataJsonPath => UnityEngine.Application.persistentDataPath + "/Paper/";
    /// <summary>
    /// The names of the version list and of the student's saved data, without their extension.
    /// </summary>
    public const string fileVersionData = "VersionData";
    public const string fileStudentData = "StudentData";
    public const string fileStudentWordBankData = "StudentWordBankData";
    /// <summary>
    /// The folder where the student's data is saved, one folder per account below it.
    /// </summary>
    public static string pathSaveData => UnityEngine.Application.persistentDataPath + "/SaveData";
    #endregion

    #region PlayerPrefs
    public const string ppLoginAccount = "LoginAccount";
    public const string ppLoginPassword = "LoginPassword";
    public const string ppHintTime = "HintTime";
    #endregion

    #region Photon 属性
    public const string PLAYER_ACCOUNT = "PLAYER_ACCOUNT";
    public const string PLAYER_USERNAME = "PLAYER_USERNAME";
    public const string PLAYER_AVATAR = "PLAYER_AVATAR";
    public const string PLAYER_STATUS = "PLAYER_STATUS";
    public const string PLAYER_GROUP = "PLAYER_GROUP";
    public const string PLAYER_SCORE = "PLAYER_SCORE";
    public const string PLAYER_IS_CHANGEGROUP = "PLAYER_IS_CHANGEGROUP";
    public const string GAME_CONSTANTS = "GAME_CONSTANTS";
    public const string GAME_BOOKS = "GAME_BOOKS";
    public const string GAME_ISSTART = "GAME_ISSTART";
    public const string GAME_ISEND = "GAME_ISEND";
    #endregion

    #region Adventure Creator 全局变量 id
    // Ids 2, 3, 5-8, 12-19 and 23-26 are the lesson variables that AIChat, AIChatDataMgr and ActionSetChoiceLabels
    // set by number, so these take others.
    public const int VarChoice = 10;
    public const int VarChoiceId = 11;
    public const int VarPaused = 20;
    public const int VarSentText = 21;
    public const int VarStop = 22;
    public const int VarStrParameter0 = 27;
    /// <summary>
    /// The person ids of the chat: the learner, and the narrator between the lines.
    /// </summary>
    public const int ChatPlayerId = 0;
    public const int ChatMiddleId = -1;
    #endregion

    #region 分数
    /// <summary>
    /// The full score of a sentence, paragraph or exam.
    /// </summary>
    public const int AllScoreHigh = 100;
    public const int wordScoreMax = 100;
    public const int wordScoreHigh = 80;
    public const int wordScoreMid = 60;
    public const int wordScoreLow = 40;
    public const int scoreMax = 100;
    public const int scoreHigh = 80;
    public const int scoreLow = 60;
    public const int pieScoreMax = 100;
    public const int pieScoreHigh = 85;
    public const int pieScoreMid = 70;
    public const int pieScoreLow = 60;
    /// <summary>
    /// The slot of a chart's data that holds the part not scored: after the four score bands.
    /// </summary>
    public const int emptyChartIndex = 5;
    public const int starScoreOne = 60;
    public const int starScoreTwo = 75;
    public const int starScoreThree = 90;
    /// <summary>
    /// Seconds of use after which the countdown hint shows, and after which the app quits.
    /// </summary>
    public const int MaxTime = 3 * 60 * 60;
    public const int HintTime = MaxTime - 5 * 60;
    #endregion

    /// <summary>
    /// Set when the loaded paper uses the new spoken question format (answers with "^" or "|").
    /// </summary>
    public static bool Exam_new_ST = false;
    /// <summary>
    /// True in a test build: the login adds the TimeTest timer.
    /// </summary>
    public static bool isTest => Setting("ISTEST", "false") == "true";

    #region 卡
    /// <summary>
    /// The cards that Data.CardDic keeps: [0] WitRead level 1, [1] textbook mastery, [2] BBC,
    /// [3] primary courses, [4] junior courses, [5] exams, [6] WitRead level 2, [7] WitRead level 3.
    /// </summary>
    public static readonly List<string> CardList = new List<string>
    {
        "WitRead1", "Textbook", "BBC", "PrimaryCourse", "JuniorCourse", "Exam", "WitRead2", "WitRead3"
    };
    /// <summary>
    /// The cards whose expiry the top bar warns about.
    /// </summary>
    public static readonly List<string> CardsList = new List<string>
    {
        "HIGHVIP", "WitRead1", "Textbook", "BBC", "PrimaryCourse", "JuniorCourse", "Exam", "WitRead2", "WitRead3", "Essay", "Grammar", "Math"
    };
    public static readonly Dictionary<string, string> CardNameDic = new Dictionary<string, string>
    {
        { "HIGHVIP", "至尊卡" }, { "WitRead1", "智阅读一级卡" }, { "Textbook", "教材掌握卡" }, { "BBC", "BBC卡" },
        { "PrimaryCourse", "小学课程卡" }, { "JuniorCourse", "初中课程卡" }, { "Exam", "考试卡" },
        { "WitRead2", "智阅读二级卡" }, { "WitRead3", "智阅读三级卡" }, { "Essay", "作文卡" }, { "Grammar", "语法卡" }, { "Math", "数学卡" }
    };
    /// <summary>
    /// The card that opens each subject.
    /// </summary>
    public static readonly Dictionary<Subject, string> SubjectDic = new Dictionary<Subject, string>
    {
        { Subject.Card, "HIGHVIP" }, { Subject.ENGILISH, "Exam" }, { Subject.MATH, "Math" }
    };
    public static readonly Dictionary<Subject, string> SubjectDicZh = new Dictionary<Subject, string>
    {
        { Subject.Card, "卡" }, { Subject.ENGILISH, "英语" }, { Subject.MATH, "数学" }, { Subject.CHINESE, "语文" }
    };
    #endregion

    #region 课程
    /// <summary>
    /// Course versions whose units open from the Course page rather than the Books page.
    /// </summary>
    public static readonly List<string> UnitCourseList = new List<string> { "AIMS", "BBC", "NCV" };
    /// <summary>
    /// The older course versions, whose essay audio and word data load the old way.
    /// </summary>
    public static readonly List<string> oldCouresrList = new List<string> { "PEP", "FLTRP", "YILIN" };
    /// <summary>
    /// The display names of the NCV units, by position.
    /// </summary>
    public static readonly List<string> NCVNameList = new List<string>
    {
        "Unit 1", "Unit 2", "Unit 3", "Unit 4", "Unit 5", "Unit 6", "Unit 7", "Unit 8", "Unit 9", "Unit 10", "Unit 11", "Unit 12"
    };
    /// <summary>
    /// Per course of the CourseBook page: its title, its book text, and the cards that open it.
    /// </summary>
    public static readonly Dictionary<string, string> CourseBookTitDic = new Dictionary<string, string>
    {
        { "Grammar", "纳米级语法" }, { "Cloze", "完形填空" }, { "ReadCQ", "阅读理解" }, { "Essay", "作文" },
        { "FENG", "名师课堂" }, { "NCV", "新概念英语" }, { "MD3", "视频课程" }, { "MEQ", "MEQ" }, { "GER", "语法课程" }
    };
    public static readonly Dictionary<string, string> CourseBookDic = new Dictionary<string, string>
    {
        { "Grammar", "Grammar" }, { "Cloze", "Cloze" }, { "ReadCQ", "ReadCQ" }, { "Essay", "Essay" },
        { "FENG", "FENG" }, { "NCV", "NCV" }, { "MD3", "MD3" }, { "MEQ", "MEQ" }, { "GER", "GER" }
    };
    public static readonly Dictionary<string, List<string>> CourseBookCardDic = new Dictionary<string, List<string>>
    {
        { "Grammar", new List<string> { "PrimaryCourse", "JuniorCourse", "Grammar" } },
        { "Essay", new List<string> { "Essay" } }
    };
    public static readonly List<string> CourseBookCardList = new List<string> { "Grammar", "Essay" };
    public static readonly List<string> VIPCourseList = new List<string> { "Cloze", "ReadCQ" };
    /// <summary>
    /// The unit filters of the Unit page beyond the three game types: 3 the word basics, 4 dialogues
    /// and passages, 5 the tests, in the order they are put last.
    /// </summary>
    public static readonly Dictionary<int, List<UnitType>> UnitDic = new Dictionary<int, List<UnitType>>
    {
        { 3, new List<UnitType> { UnitType.LETTERS, UnitType.IPA, UnitType.IPAVIDEO, UnitType.WORDSPEAKING, UnitType.WORDLISTENING, UnitType.WORDREADING, UnitType.WORDCOACH } },
        { 4, new List<UnitType> { UnitType.DIALOGUESPEAKING, UnitType.DIALOGUELISTENING, UnitType.DIALOGUEREADING, UnitType.DIALOGUE, UnitType.PASSAGESPEAKING, UnitType.PASSAGEREADING, UnitType.PASSAGELISTENING } },
        { 5, new List<UnitType> { UnitType.EVALUATION, UnitType.KEYPOTINT, UnitType.CLOZE, UnitType.UNITTESTING, UnitType.EXAM } }
    };
    /// <summary>
    /// The game type of each game scene.
    /// </summary>
    public static readonly Dictionary<string, GameType> gameType = new Dictionary<string, GameType>
    {
        { "WordCard", GameType.Listening }, { "WordCard3_Listening", GameType.Listening }, { "WordCard4_Listening", GameType.Listening },
        { "WordCard8_Reading", GameType.Reading }, { "WordCard9_Reading", GameType.Reading },
        { "BasicWord3", GameType.Speaking }, { "BasicWord", GameType.Speaking },
        { "TestListening", GameType.Listening }, { "ParagraphListening", GameType.Listening },
        { "ParagraphReadSort1", GameType.Reading }, { "ParagraphReadSort", GameType.Reading }, { "EssayMisspell", GameType.Reading },
        { "BasicSent", GameType.Speaking }, { "ParagraphSpeaking", GameType.Speaking },
        { "DialogueListenWrite", GameType.Listening }, { "DialougeSort_Reading", GameType.Reading },
        { "Dialogue", GameType.Speaking }, { "DialougeSpeaking", GameType.Speaking }
    };
    /// <summary>
    /// The games that are played by typing; they are skipped when typing is off.
    /// </summary>
    public static readonly List<string> WriteGameList = new List<string> { "WordCard4_Listening", "WordCard9_Reading", "TestListening", "DialogueListenWrite" };
    #endregion

    #region 音标
    /// <summary>
    /// The engines' phone codes and their IPA symbols.
    /// </summary>
    public static readonly Dictionary<string, string> ipaChart = new Dictionary<string, string>
    {
        { "iy", "iː" }, { "ih", "ɪ" }, { "eh", "e" }, { "ae", "æ" }, { "aa", "ɑː" }, { "ah", "ʌ" }, { "ao", "ɔː" },
        { "oh", "ɒ" }, { "uw", "uː" }, { "uh", "ʊ" }, { "er", "ɜː" }, { "ax", "ə" }, { "ey", "eɪ" }, { "ay", "aɪ" },
        { "oy", "ɔɪ" }, { "aw", "aʊ" }, { "ow", "əʊ" }, { "ia", "ɪə" }, { "ea", "eə" }, { "ua", "ʊə" },
        { "p", "p" }, { "b", "b" }, { "t", "t" }, { "d", "d" }, { "k", "k" }, { "g", "g" }, { "f", "f" }, { "v", "v" },
        { "th", "θ" }, { "dh", "ð" }, { "s", "s" }, { "z", "z" }, { "sh", "ʃ" }, { "zh", "ʒ" }, { "hh", "h" },
        { "ch", "tʃ" }, { "jh", "dʒ" }, { "tr", "tr" }, { "dr", "dr" }, { "ts", "ts" }, { "dz", "dz" },
        { "m", "m" }, { "n", "n" }, { "ng", "ŋ" }, { "l", "l" }, { "r", "r" }, { "w", "w" }, { "y", "j" }
    };
    /// <summary>
    /// The chart of the sounds that the chat lessons teach (no clusters).
    /// </summary>
    public static readonly Dictionary<string, string> cs_ipaChart = new Dictionary<string, string>
    {
        { "iy", "iː" }, { "ih", "ɪ" }, { "eh", "e" }, { "ae", "æ" }, { "aa", "ɑː" }, { "ah", "ʌ" }, { "ao", "ɔː" },
        { "oh", "ɒ" }, { "uw", "uː" }, { "uh", "ʊ" }, { "er", "ɜː" }, { "ax", "ə" }, { "ey", "eɪ" }, { "ay", "aɪ" },
        { "oy", "ɔɪ" }, { "aw", "aʊ" }, { "ow", "əʊ" }, { "th", "θ" }, { "dh", "ð" }, { "sh", "ʃ" }, { "zh", "ʒ" },
        { "ch", "tʃ" }, { "jh", "dʒ" }, { "ng", "ŋ" }, { "v", "v" }, { "w", "w" }, { "l", "l" }, { "r", "r" }
    };
    /// <summary>
    /// Phone codes of the other engine, and the chart code each stands for.
    /// </summary>
    public static readonly Dictionary<string, string> SetIpaDic = new Dictionary<string, string>
    {
        { "ix", "ih" }, { "axr", "er" }, { "ux", "uw" }, { "hv", "hh" }, { "el", "l" }, { "em", "m" }, { "en", "n" }, { "j", "y" }
    };
    /// <summary>
    /// Two phones that, heard one after the other, are scored as one sound.
    /// </summary>
    public static readonly List<string> addIPAList = new List<string> { "tr", "dr", "ts", "dz" };
    /// <summary>
    /// Chinese punctuation and its English counterpart.
    /// </summary>
    public static readonly Dictionary<char, char> punctuationMap = new Dictionary<char, char>
    {
        { '，', ',' }, { '。', '.' }, { '！', '!' }, { '？', '?' }, { '：', ':' }, { '；', ';' }, { '“', '"' }, { '”', '"' },
        { '‘', '\'' }, { '’', '\'' }, { '（', '(' }, { '）', ')' }, { '、', ',' }
    };
    #endregion

    /// <summary>
    /// The Android permissions the login page asks for.
    /// </summary>
    public static readonly List<string> PermissionList = new List<string>
    {
        UnityEngine.Android.Permission.Microphone, UnityEngine.Android.Permission.ExternalStorageWrite
    };

    /// <summary>
    /// The layout groups that DiaInputNavigator treats as a row of inputs.
    /// </summary>
    public static readonly List<Type> HorizontalLayoutGroups = new List<Type> { typeof(HorizontalLayoutGroup), typeof(GridLayoutGroup) };
}
