/*
 * Holds the application's shared state as static fields and the routines that fill them. Reference
 * content comes from three sources: an SQLite wrapper reached through MonoSingleton<OperatingDB>,
 * Resources TextAssets, and the BookListBundle asset bundle. Per-account state (student, mastery,
 * word bank, game and session records) is kept as JSON files under GetStudentDataPath(), and that
 * path reads loginData, so LoadLoginData has to run before any load or save that touches it. The
 * usual sequence is Init, then LoadStudentData, then LoadCourse and LoadBookData; the run, plan
 * and score builders then read courseObj, bookWordData and the units entry picked by currentUnit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using Newtonsoft.Json;

using static Constants;


using DevelopEngine;

/// <summary>
/// Every member is static, so each field is process-wide state seen by all callers. A value stays
/// until some method overwrites it, and nothing in this class resets the fields as a group.
/// </summary>
public class Data
{
    /// <summary>
    /// Index into bookWordData.units and bookPlanObj.units, used by many methods here. It stays at
    /// -1 until a caller sets it, and any of those indexers throws while it is still -1.
    /// </summary>
    public static int currentUnit = -1;
    /// <summary>
    /// Declared here but not read by any method in this class.
    /// </summary>
    public static float runTime = 0;
    public static bool isDownLoad;
    //是否为主单元
    public static bool isMain = false;

    /// <summary>
    /// Set by Init from its argument, so it records which of Init's two branches ran last.
    /// </summary>
    public static bool _isPk = false;

    //追踪课程
    public static bool IsSubject = false;
    // 任务参数 
    public static int taskConfig = -1;

    /// <summary>
    /// Filled by LoadLoginData. GetStudentDataPath, CreateSessionData, InitSessionData,
    /// LoadStudentData and InitCardDic all dereference loginData.data, so each of them throws while
    /// this is null.
    /// </summary>
    public static LoginData loginData = null;

    /// <summary>
    /// Parsed from the MasterWordList JSON resource by LoadMasterWordsData. FindWord and
    /// GetIPADescription search its wordlist and ipalist.
    /// </summary>
    public static WordData masterWords;
    /// <summary>
    /// Words read from the MasterWordList SQLite table, with duplicates dropped in first-seen
    /// order. GetRandomWordObjs draws random indices into this list.
    /// </summary>
    public static List<string> masterWordList;
    public static IpaWordData ipaWordData;
    public static CourseData courseData;
    //原始课本的所有单词（不区分版本/年级）
    public static BookWordData bookWordData;
    //纳米的课本数据
    public static BookWordData bookWordData_AIMS;
    /// <summary>
    /// Loaded or seeded by LoadStudentData and written back by SaveStudentData. Course selections
    /// (courseObj) and IPA scores are entries inside it.
    /// </summary>
    public static StudentData student;

    public static CalendarData.Task task;

    /// <summary>
    /// Per-element scores persisted to MasteryData.json. FindElement, InitReview and
    /// UpdateMasteryData search elementlist by index.
    /// </summary>
    public static MasteryData mastery;
    /// <summary>
    /// Rebuilt from scratch by CreateRunData, CreateRunBBCData and CreateUnitExamData, which fill
    /// its wordList, paragraphDict and dialogueDict for the current run.
    /// </summary>
    public static RunData runData;

    /// <summary>
    /// Built alongside runData. It carries course, version, grade and unit plus the ElementData
    /// list that UpdateMasteryData later merges into mastery.
    /// </summary>
    public static RunTaskData runTaskData;

    /// <summary>
    /// The current session. It is replaced by CreateSessionData or InitSessionData;
    /// AddGameScoreToSessionData adds to it and SaveSessionData writes it out.
    /// </summary>
    public static SessionData sessionData;
    /// <summary>
    /// Must be assigned before SaveSessionData runs, because that method looks up and appends to
    /// it.
    /// </summary>
    public static SessionBankData sessionBank;

    public static GameData gameData;
    public static StudentData.CourseObj.VersionObj.GradeObj studentGradeObj;
    /// <summary>
    /// The student's entry for the selected course. It is set by LoadCourse and RefreshCourseObj,
    /// and its chosenversion and Versions(chosenversion).chosengrade form the book key used across
    /// this class.
    /// </summary>
    public static StudentData.CourseObj courseObj;
    /// <summary>
    /// The catalog entry from courseData for the selected course. It provides the books list that
    /// LoadCourse and RefreshVersion read, and the classtime used by StartNewWordGameData.
    /// </summary>
    public static CourseData.CoursesStruct courseStruct;
    /// <summary>
    /// Taken from the grades list of the book matching courseObj.chosenversion, assigned in
    /// RefreshVersion.
    /// </summary>
    public static List<int> availableGrades;
    public static int powerbadgesNum;
    public static GameType gameType;

    public static Constants.GradeType gradeType;

    /// <summary>
    /// Names of the version entries that SavePath keeps. Every other entry in versionData.versions
    /// is removed when SavePath runs.
    /// </summary>
    static List<string> abList = new List<string> { "AI", "books", "word", "FilePath" };
    /// <summary>
    /// Private word bank for the logged-in account. It is reached only through
    /// LoadStudentWordBankData, SetWordBankList, FindStudentWord and CalculateAverageIpaScores.
    /// </summary>
    private static WordBankData studentWordBank;
    /// <summary>
    /// The local version record, stored at persistentDataPath/AI. FindVersion adds a missing name
    /// here and saves the record at once.
    /// </summary>
    public static VersionData versionData;
    /// <summary>
    /// A second version record, read by LoadServerVersionData from the root of persistentDataPath.
    /// </summary>
    public static VersionData serverVersionData;

    public static LoginData.DataObj.CardObj cardObj;

    // 临时存储登录时间，用于计算click次数，完成后重置
    public static float loginTime = 0;

    //年主教程计划
    public static BookPlanData bookPlanData;

    /// <summary>
    /// The plan for the selected book. FindBookPlan selects it from bookPlanData.books and
    /// InitBookPlan creates it and adds it there, so changes made through this field are also seen
    /// in bookPlanData.
    /// </summary>
    public static BookPlanObj bookPlanObj;
    public static bool isTest;
    public static string taskStr;
    public static bool isCyclopedia;
    public static List<Exercise_ChoiseProblemObj> choiseProblemList;

    /// <summary>
    /// 小学上下本
    /// </summary>
    public static bool isGERExam;

    public static bool isBefore;

    /// <summary>
    /// Searched by paper_bookid in FindWordCheckerScore, and must be non-null before that call.
    /// </summary>
    public static List<WordCheckerData> wordCheckerDataList;

    //添加一个解析场景分数结构体

    public static ExplainScoreData explainScoreData;



    /*获取服务request次数*/
    public static int userAiEngineTimes;

    /// <summary>
    /// Set to &lt;root&gt;/AI by FindPath (root is persistentDataPath) or by SavePath (root is the
    /// caller's path).
    /// </summary>
    public static string filePath;

    public static TaskData taskData;


    /// <summary>
    /// Chooses which of three backing fields ClozeGradeDataList and OnClozeGradeData read and
    /// write, based on the value in courseExam.
    /// </summary>
    public enum CourseExam { Cloze, ReadCQ, Essay }
    // 根据课程考试类型，动态读取根据年级考试课程列表
    public static List<ClozeGradeData> ClozeGradeDataList
    {
        // ReadCQ reads readCQGradeDataList and Essay reads essayGradeDataList. Any other value,
        // including the default Cloze, falls through to clozeGradeDataList.
        get
        {
            if (courseExam == CourseExam.ReadCQ)
            {
                return readCQGradeDataList;
            }
            else if (courseExam == CourseExam.Essay)
            {
                return essayGradeDataList;
            }
            return clozeGradeDataList;
        }
        // Routes on the same rule as the getter, so courseExam must already hold the intended exam
        // type before assigning, or the value lands in another exam's list.
        set
        {
            if (courseExam == CourseExam.ReadCQ)
            {
                readCQGradeDataList = value;
            }
            else if (courseExam == CourseExam.Essay)
            {
                essayGradeDataList = value;
            }
            else
            {
                clozeGradeDataList = value;
            }
        }
    }
    //    同上
    public static ClozeGradeData OnClozeGradeData
    {
        // Same routing as ClozeGradeDataList, applied to the currently selected grade entry of
        // each exam type.
        get
        {
            if (courseExam == CourseExam.ReadCQ)
            {
                return onReadCQGradeData;
            }
            else if (courseExam == CourseExam.Essay)
            {
                return onessayGradeData;
            }
            return onClozeGradeData;
        }
        // The setter routes on courseExam at assignment time, just like the list setter.
        set
        {
            if (courseExam == CourseExam.ReadCQ)
            {
                onReadCQGradeData = value;
            }
            else if (courseExam == CourseExam.Essay)
            {
                onessayGradeData = value;
            }
            else
            {
                onClozeGradeData = value;
            }
        }
    }
    #region 完形


    /// <summary>
    /// The cloze backing fields are private, so outside code reaches them through the routing
    /// properties or through InitClozePharseDataList. The reading and essay fields below are public
    /// and can also be accessed directly.
    /// </summary>
    private static List<ClozeGradeData> clozeGradeDataList;
    private static ClozeGradeData onClozeGradeData;

    #endregion

    #region 阅读语篇

    /// <summary>
    /// Holds the reading question types and their select flags. InitReadCQPharseDataList stores it
    /// here and SetReadingTypeStr updates the flags in place.
    /// </summary>
    public static ReadingTypeData readingTypeData; //阅读语篇 存储题型和题型查询参数



    public static List<ClozeGradeData> readCQGradeDataList;
    public static ClozeGradeData onReadCQGradeData;
    /// <summary>
    /// The typeSubID values of the selected types joined with '_', for example "2_7". It is empty
    /// when no type is selected.
    /// </summary>
    public static string readingTypeStr; //存储阅读语篇选中的题型

    #endregion

    #region 短文写作

    public static ReadingTypeData essayTypeData; //短文写作 存储题型和题型查询参数



    public static List<ClozeGradeData> essayGradeDataList;
    public static ClozeGradeData onessayGradeData;
    /// <summary>
    /// The last essay type whose select flag is 1, set in InitEssayPharseDataList. It is null when
    /// no type is selected.
    /// </summary>
    public static ReadingTypeSubData onEssayType;

    #endregion

    #region MEQ
    // 考察查询对象
    public static ListData<MEQData> msarerMEQList;
    /// <summary>
    /// Not assigned in this class. FindMEQData returns its result to the caller instead of storing
    /// it here.
    /// </summary>
    public static MEQData onMEQData;
    #endregion

    public static string inPaper;
    public static bool IsTime;

    public static List<BasicBookData> BasicBookList;
    public static BasicBookData openBasicBook;
    public static BasicUnitStruct openBasicBookUnit;

    public static List<ExercisesSubject> exercisesCourseList;

    //任务点获取课程列表
    public static List<TaskCourseData> taskCourseList;
    // 任务点书架数据
    public static List<TaskBookShelfData> bookShelfList;

    //任务点评分数据
    public static TaskScoreObj taskScoreObj;
    //任务点考试数据
    public static TaskExamData taskExamData;
    //是否为任务点考试
    public static bool isTaskExam;

    //新考试功能cs3.0
    public static NewTaskScoreObj newTaskScoreObj;

    //纳米版语法数据
    public static GrammarData grammarData;
    //纳米版树状语法结构
    public static GrammarTreeDataList grammarTreeData;

    //纳米新增考试界面结果数据
    public static List<GrammarExamScoreObj> grammarExamData;

    /// <summary>
    /// Starts at Cloze, the enum's first value, until set. ClozeGradeDataList and OnClozeGradeData
    /// branch on it.
    /// </summary>
    public static CourseExam courseExam;

    //纳米新增口语评分数据结果
    public static List<WordBankData.WordBankObj> wordSpeakingList;

    //纳米课程单元结构
    public static List<CourseBookSection> courseBookSectionList;
    public static CourseBookSection openCourseBookSection;
    public static int openCourseBookSectionIdx;
    public static CourseBookDesc openCourseBookDesc;

    public static string LoginID; //取消自动登录储存ID
    /// <summary>
    /// One entry per key in CardList, telling whether that card currently counts as usable. It is
    /// rebuilt by InitCardDic.
    /// </summary>
    public static Dictionary<string, bool> CardDic; //当前账号卡余额情况

    //游戏成绩
    public static GameScoreData gameScoreData;

    /// <summary>
    /// The rows of gameScoreData.result that match gameLevel, sorted by gameScore ascending.
    /// InitGameScoreList builds it.
    /// </summary>
    public static List<GameScoreDataStruct> gameScoreDataList;

    public static List<GamePlanData> gamePlanDataList;

    /// <summary>
    /// The level used by InitGameScoreList to filter gameScoreData.result.
    /// </summary>
    public static int gameLevel;

    //    纳米记录分享单词弱点数据
    public static StudyRecordData studyRecordData;

    public static MistakesDataList mistakesDataList;
    // 试题公开 
    public static bool isExaminationPulic;
    // 试题查看分数 
    public static bool isExaminationScore;
    // 单科试题公开 
    public static bool isSubjectExamination;
    // 单科试题查看分数 
    public static bool isSubjectExaminationScore;

    //语音接口
    public static QueryvData queryvData;

    //课程属性数据
    public static PKGamePropertiesData propertiesData;


    public static void Init(bool IsPk = false)
    {
        // The PK branch loads only the properties JSON. The other branch loads word data, the
        // course catalog and a fresh session, and it needs both loginData and
        // AssetbundleManager.BookListBundle ready, because InitSessionData reads the account and
        // LoadCoursesData reads the bundle.
        _isPk = IsPk;
        userAiEngineTimes = 0;
        if (IsPk)
        {
            PK_LoadPropertiesJson();
        }
        else
        {
            gradeType = GradeType.Primary;
            // Reads the SQLite table before the JSON word resource is parsed. The two calls fill
            // separate fields, masterWordList and masterWords.
            LoadMasterWordList();

            // 从master词表中获取音标
            LoadMasterWordsData();

            // 初始化课程json数据
            LoadCoursesData();

            // 初始化session
            InitSessionData(null);
        }
        // Runs on both branches, so FindSpeakingWord and GetWeakIpaList see an empty list rather
        // than null once Init has run.
        wordSpeakingList = new List<WordBankData.WordBankObj>();
    }

    public static void InitReview()
    {
        // Only the word elements in list1 decide whether a review exam is created. Dialogue and
        // paragraph elements are routed into list2.
        List<ElementData> list1 = new List<ElementData>();
        List<ElementData> list2 = new List<ElementData>();
        foreach (ElementData ele in mastery.elementlist)
        {
            switch (ele.type)
            {
                case ElementType.Word:
                    list1.Add(ele);
                    break;
                case ElementType.Dialogue:
                    list2.Add(ele);
                    break;
                case ElementType.Paragraph:
                    list2.Add(ele);
                    break;
            }
        }
        // Ranking follows Director.gameType, not Data.gameType. If that value is not Reading,
        // Listening, Speaking or Total, the list keeps mastery's order.
        list1 = RankElementListByScore(list1);
        // Fewer than 30 stored word elements means no review exam. taskExamData keeps whatever it
        // held before.
        if (list1.Count < 30)
        {
            isTaskExam = false;
            return;
        }
        List<string> wordList = new List<string>();
        for (int i = 0; i < 30; i++)
        {
            // Of the first 30 ranked words, only those with totalScore below 100 are kept. For
            // example, if 2 of them are at 100 or more, 28 remain.
            if (list1[i].totalScore < 100)
                wordList.Add(list1[i].index);
        }
        // With exactly 30 candidates checked, reaching 30 requires every one of them to be below
        // 100. One word at 100 or above cancels the exam.
        if (wordList.Count < 30)
        {
            isTaskExam = false;
            return;
        }
        isTaskExam = true;
        taskExamData = new TaskExamData();
        taskExamData.wordList = wordList;
    }

    public static void InitExplainScoreData(bool isGenre = true)
    {
        // Builds a fresh explain-score record for the current book and unit. Needs courseObj,
        // bookWordData and a valid currentUnit.
        explainScoreData = new ExplainScoreData();
        // The timestamp string must parse as an int, or int.Parse throws.
        explainScoreData.b_ts = int.Parse(Tools.GetTimeStamp(true));
        // Forms the same courseid_version_grade key used by InitBookPlan and LoadBookData. For
        // example, course "c", version "v" and grade 4 give "c_v_4".
        explainScoreData.grade = courseObj.courseid + "_" + courseObj.chosenversion + "_" + courseObj.Versions(courseObj.chosenversion).chosengrade;
        explainScoreData.mold = bookWordData.units[currentUnit].unitname;

        explainScoreData.is_end = 0;

        // isGenre true records genre 0 and false records genre 1.
        if (isGenre)
        {
            explainScoreData.genre = 0;
        }
        else
        {
            explainScoreData.genre = 1;
        }
    }

    /// <summary>
    /// 查找单词点画评分
    /// </summary>
    public static float FindWordCheckerScore(string pID)
    {
        // Returns -1 when no checker entry has this paper_bookid. SingleOrDefault throws if two
        // entries share the id.
        float score = -1;
        WordCheckerData word = wordCheckerDataList.Where(obj => obj.paper_bookid == pID).SingleOrDefault();
        if (word != null)
            score = word.score;
        return score;
    }

    public static void FindBookPlan(string pId)
    {
        // Leaves bookPlanObj null when no plan has this name, which makes both FindUnitPlan
        // overloads return 0. Two plans with the same name make SingleOrDefault throw.
        bookPlanObj = bookPlanData.books.Where(obj => obj.bookName == pId).SingleOrDefault();
    }

    public static float FindUnitPlan(GameType gameType, ElementType elementType)
    {
        // Returns the completed fraction of the current unit's group for this element and game
        // type. It is 0 with no plan and 1 once the group is marked ended.
        float value = 0;
        if (bookPlanObj != null)
        {
            UnitStructObj _GroupList = bookPlanObj.units[currentUnit].GroupList(elementType, gameType);
            if (_GroupList.ending == 1)
            {
                value = 1;
            }
            else
            {
                // num is a float, so the count division is floating-point. For example, 6 recorded
                // words out of 24 in the unit gives 0.25 rather than integer 0.
                float num;
                switch (elementType)
                {
                    case ElementType.Word:
                        num = bookWordData.units[currentUnit].words.Count;
                        break;
                    case ElementType.Dialogue:
                        num = bookWordData.units[currentUnit].dialogueids.Count;
                        break;
                    case ElementType.Paragraph:
                        num = bookWordData.units[currentUnit].paragraphids.Count;
                        break;
                    default:
                        num = 0;
                        break;
                };
                // num comes from a list count or 0, so it is never negative and this test passes
                // for every element type.
                if (num >= 0)
                    value = (_GroupList.elementList.Count / num);
            }
        }
        return value;
    }

    public static float FindUnitPlan(GameType gameType, ElementType elementType, string pID)
    {
        // Returns 1 when the group for this element and game type has ended or already lists pID,
        // and 0 otherwise or when no plan is selected.
        float value = 0;
        if (bookPlanObj != null)
        {
            UnitStructObj _GroupList = bookPlanObj.units[currentUnit].GroupList(elementType, gameType);
            if (_GroupList.ending == 1)
            {
                value = 1;
                return value;
            }
            else if (_GroupList.elementList.Contains(pID))
            {
                value = 1;
                return value;
            }
            else
            {
                return value;
            }
        }
        return value;
    }

    //初始化进度
    public static void InitBookPlan()
    {
        // Builds an empty progress plan for the selected book. Every group starts with no elements
        // and ending 0, and the plan is both stored in bookPlanObj and appended to
        // bookPlanData.books.
        Debug.Log("初始化进度");
        // This key must match what FindBookPlan compares against bookName for the same book.
        string bookName = courseObj.courseid + "_" + courseObj.chosenversion + "_" + courseObj.Versions(courseObj.chosenversion).chosengrade;
        bookPlanObj = new BookPlanObj();
        bookPlanObj.bookName = bookName;
        bookPlanObj.units = new List<UnitStruct>();
        // Style 2 is used when the key contains any of the three fixed markers, otherwise style 1.
        // FindElement assigns styles to elements with a similar marker check.
        if (bookName.Contains("BBC") || bookName.Contains("GER") || bookName.Contains("MD3"))
        {
            bookPlanObj.style = 2;
        }
        else
        {
            bookPlanObj.style = 1;
        }
        // Units are added in book order, so bookPlanObj.units[i] lines up with
        // bookWordData.units[i]. That is what lets currentUnit index both lists.
        foreach (BookWordData.UnitWordStruct ele in bookWordData.units)
        {
            UnitStruct unit = new UnitStruct();
            unit.unitName = ele.unitname;
            unit.groupList = new List<UnitStructObj>();

            // Each element kind present in a unit adds three skill groups. A unit with only words
            // gets three groups, and a unit with all three kinds gets nine.
            if (ele.words.Count > 0)
            {
                UnitStructObj group = new UnitStructObj();
                group.elementList = new List<string>();
                // Group names join a skill and a kind. RefreshBookPlan tells the kinds apart by
                // checking for the substrings "word", "dialogue" and "paragraph".
                group.name = "readingword";
                group.ending = 0;
                unit.groupList.Add(group);

                UnitStructObj group1 = new UnitStructObj();
                group1.elementList = new List<string>();
                group1.name = "listeningword";
                group1.ending = 0;
                unit.groupList.Add(group1);

                UnitStructObj group2 = new UnitStructObj();
                group2.elementList = new List<string>();
                group2.name = "speakingword";
                group2.ending = 0;
                unit.groupList.Add(group2);
            }

            if (ele.dialogueids.Count > 0)
            {
                UnitStructObj group3 = new UnitStructObj();
                group3.elementList = new List<string>();
                group3.name = "listeningdialogue";
                group3.ending = 0;
                unit.groupList.Add(group3);

                UnitStructObj group4 = new UnitStructObj();
                group4.elementList = new List<string>();
                group4.name = "readingdialogue";
                group4.ending = 0;
                unit.groupList.Add(group4);

                UnitStructObj group5 = new UnitStructObj();
                group5.elementList = new List<string>();
                group5.name = "speakingdialogue";
                group5.ending = 0;
                unit.groupList.Add(group5);
            }

            if (ele.paragraphids.Count > 0)
            {
                UnitStructObj group6 = new UnitStructObj();
                group6.elementList = new List<string>();
                group6.name = "readingparagraph";
                group6.ending = 0;
                unit.groupList.Add(group6);

                UnitStructObj group7 = new UnitStructObj();
                group7.elementList = new List<string>();
                group7.name = "listeningparagraph";
                group7.ending = 0;
                unit.groupList.Add(group7);

                UnitStructObj group8 = new UnitStructObj();
                group8.elementList = new List<string>();
                group8.name = "speakingparagraph";
                group8.ending = 0;
                unit.groupList.Add(group8);
            }

            bookPlanObj.units.Add(unit);
        }
        // Adds the plan without removing any earlier plan of the same name. Callers rebuilding a
        // plan go through NewBookPlan, because two same-named plans would make FindBookPlan's
        // SingleOrDefault throw.
        bookPlanData.books.Add(bookPlanObj);
    }


    //刷新下当前unit的总体结构ending
    public static void RefreshBookPlan()
    {
        // Marks a group ended once its recorded element count equals the unit's count for that
        // kind. For example, 12 recorded out of 12 words sets ending to 1. ending is only ever
        // raised here, never cleared.
        for (int i = 0; i < bookPlanObj.units[currentUnit].groupList.Count; i++)
        {
            // This test is a substring match on the group name, so "readingword", "listeningword"
            // and "speakingword" all compare against the unit's word count.
            if (bookPlanObj.units[currentUnit].groupList[i].name.Contains("word"))
                if (bookPlanObj.units[currentUnit].groupList[i].elementList.Count == bookWordData.units[currentUnit].words.Count) bookPlanObj.units[currentUnit].groupList[i].ending = 1;
            if (bookPlanObj.units[currentUnit].groupList[i].name.Contains("dialogue"))
                if (bookPlanObj.units[currentUnit].groupList[i].elementList.Count == bookWordData.units[currentUnit].dialogueids.Count) bookPlanObj.units[currentUnit].groupList[i].ending = 1;
            if (bookPlanObj.units[currentUnit].groupList[i].name.Contains("paragraph"))
                if (bookPlanObj.units[currentUnit].groupList[i].elementList.Count == bookWordData.units[currentUnit].paragraphids.Count) bookPlanObj.units[currentUnit].groupList[i].ending = 1;
        }
    }

    //重新规划这本书的进度
    public static void NewBookPlan()
    {
        // Removes the current plan by reference, then builds a new empty one. If bookPlanObj is
        // not in the list, Remove does nothing and InitBookPlan still appends a new plan.
        bookPlanData.books.Remove(bookPlanObj);
        InitBookPlan();
    }


    //混合大纲工程,20191115增加适应性评测单词量
    public static WordData.WordObj FindMasterWord(string pWord)
    {
        // Doubling single quotes keeps the word valid inside the quoted SQL literal. For example,
        // "don't" is sent as 'don''t'.
        string search_words = pWord.Replace("'", "''");
        SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.Select("MasterWordList", "word", "'" + search_words + "'");
        WordData.WordObj word = new WordData.WordObj();
        // Returns a blank WordObj, not null, when no row matches. This overload reads the
        // lowercase "ipa" column, while the isDb overload reads "IPA".
        if (reader.Read())
        {
            word.word = reader.GetString(reader.GetOrdinal("word"));
            word.IPA = reader.GetString(reader.GetOrdinal("ipa"));
            word.c1 = reader.GetString(reader.GetOrdinal("sense"));
            word.c2 = reader.GetString(reader.GetOrdinal("sensetwo"));
            word.c3 = reader.GetString(reader.GetOrdinal("sensethree"));
            word.s1 = "";
            word.theme = reader.GetString(reader.GetOrdinal("theme"));
        }
        return word;
    }


    //纳米版词库
    public static void LoadMasterWordsData()
    {
        // Parses the master word JSON from Resources under pathDataFromResource, and replaces
        // masterWords on every call.
        masterWords = JsonUtility.FromJson<WordData>(((TextAsset)Resources.Load(pathDataFromResource + "MasterWordList")).ToString());
    }

    public static void LoadMasterWordList()
    {
        // Starts from an empty list on every call, so repeated loads do not accumulate entries.
        masterWordList = new List<string>();
        SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.ReadFullTable("MasterWordList");
        while (reader.Read())
        {
            string word = reader.GetString(reader.GetOrdinal("word"));
            // List.Contains is a linear scan, so deduplication costs grow with the square of the
            // word count. The first occurrence keeps its position.
            if (!masterWordList.Contains(word))
            {
                masterWordList.Add(word);
            }
        }
    }




    public static void CreateRunGERData(string grade)
    {
        // Fetches choice problems for this grade and the current unit's name, then keeps 20 random
        // picks in choiseProblemList.
        List<Exercise_ChoiseProblemObj> unitChoiseProblemList = GetExerciseChoiseProblems(grade, bookWordData.units[currentUnit].unitname);
        // Asks Tools.CreateRandom for 20 indices in the range [0, problem count).
        List<int> numList = Tools.CreateRandom(20, 0, unitChoiseProblemList.Count);
        choiseProblemList = new List<Exercise_ChoiseProblemObj>();
        foreach (int i in numList)
        {
            choiseProblemList.Add(unitChoiseProblemList[i]);
        }
    }

    public static void CreateRunGrammarExamData(string tag)
    {
              
        // The grade type is sent as its numeric value in text form, for example "1", to match the
        // gradetype column.
        List<Grammar_ChoiseProblemObj> unitChoiseProblemList = GetGrammarChoiseProblemDatams(tag, ((int)gradeType).ToString());
        int listsCount= unitChoiseProblemList.Count;
        // Caps the number of picks at the available problem count. For example, 12 rows give 12
        // picks and 35 rows give 20.
        if (listsCount > 20)
        {
            listsCount  = 20;
        }
        List<int> numList = Tools.CreateRandom(listsCount, 0, unitChoiseProblemList.Count);
        // Replaces ExplainManager's shared list on every call with the newly picked problems.
        ExplainManager.grammar_ChoiseProblemDataList = new List<Grammar_ChoiseProblemObj>();
        foreach (int i in numList)
        {
            ExplainManager.grammar_ChoiseProblemDataList.Add(unitChoiseProblemList[i]);
        }
      
    }

    //BBC专用 暂时只有一套数据



    public static bool CreateRunBBCData(string diaID)
    {
        // Builds a 300-second run that holds just the one dialogue with this id, in the unit given
        // by currentUnit.
        runData = new RunData();
        runData.unitindex = currentUnit;
        runData.totalTime = 300;
        runTaskData = new RunTaskData();
        runTaskData.courseId = courseObj.courseid;
        runTaskData.version = courseObj.chosenversion;
        runTaskData.grade = courseObj.Versions(courseObj.chosenversion).chosengrade;
        runTaskData.unit = currentUnit;
        runTaskData.practiceStartTime = Tools.GetTimeStamp(true);
        runTaskData.elementList = new List<ElementData>();
        runData.dialogueDict = new Dictionary<string, DialogueObj>();
        runData.dialogueDict.Add(diaID, FindDialogue(diaID));
        runTaskData.elementList.Add(FindElement(diaID, ElementType.Dialogue, null, FindDialogue(diaID)));
        // FindElement returns a new element when none is stored, so the list holds one entry here
        // and this check passes unless an earlier call threw.
        if (runTaskData.elementList.Count > 0)
        {
            return true;
        }
        return false;
    }

    public static bool CreateRunData(int pUnitIndex, bool hasWord = true, bool hasParagraph = true, bool hasDialogue = true, bool hasProblem = true, bool isOver = false, string pID = "")
    {
        // Replaces runData and runTaskData before anything is checked, so the previous run is gone
        // even when this returns false.
        runData = new RunData();
        runData.unitindex = pUnitIndex;
        runData.totalTime = 300;
        runTaskData = new RunTaskData();
        runTaskData.courseId = courseObj.courseid;
        runTaskData.version = courseObj.chosenversion;
        runTaskData.grade = courseObj.Versions(courseObj.chosenversion).chosengrade;
        runTaskData.unit = pUnitIndex;
        runTaskData.practiceStartTime = Tools.GetTimeStamp(true);
        runTaskData.elementList = new List<ElementData>();
        // Every word of the unit is included. The pID filter below applies only to paragraphs and
        // dialogues.
        if (hasWord && bookWordData.units[pUnitIndex].words != null && bookWordData.units[pUnitIndex].words.Count > 0)
        {
            runData.wordList = new List<string>();
            foreach (string id in bookWordData.units[pUnitIndex].words)
            {
                runData.wordList.Add(id);
                ElementData ed = FindElement(id, ElementType.Word);
                runTaskData.elementList.Add(ed);
            }

            //   获取的大纲数据中有的单词示例文章里的数据量小于4，导致游戏无法玩。String.add(null)错误
            if (runData.wordList.Count < 4)
            {
                foreach (BookWordData.UnitWordStruct t in bookWordData.units)
                {
                    List<string> word = t.words;
                    foreach (string k in word)
                    {
                        if (!runData.wordList.Contains(k))
                        {
                            runData.wordList.Add(k);
                        }
                    }
                    if (runData.wordList.Count >= 4) 
                    {
                        break;
                    }
                }
            }
        }
        if (hasParagraph && bookWordData.units[pUnitIndex].paragraphids != null && bookWordData.units[pUnitIndex].paragraphids.Count > 0)
        {
            runData.paragraphDict = new Dictionary<string, ParagraphData.ParagraphObj>();
            foreach (string id in bookWordData.units[pUnitIndex].paragraphids)
            {
                // An empty pID adds every paragraph. A non-empty pID keeps only the paragraph
                // whose id equals it.
                if (pID != "")
                {
                    if (id != pID)
                    {
                        continue;
                    }
                }

                // Dictionary.Add throws if the unit lists the same paragraph id twice.
                runData.paragraphDict.Add(id, FindParagraphData(id));
                runTaskData.elementList.Add(FindElement(id, ElementType.Paragraph, FindParagraphData(id)));
            }
        }
        if (hasDialogue && bookWordData.units[pUnitIndex].dialogueids != null && bookWordData.units[pUnitIndex].dialogueids.Count > 0)
        {
            runData.dialogueDict = new Dictionary<string, DialogueObj>();
            foreach (string id in bookWordData.units[pUnitIndex].dialogueids)
            {
                // Same filter as for paragraphs: an empty pID keeps all dialogues, otherwise only
                // the matching one.
                if (pID != "")
                {
                    if (id != pID)
                    {
                        continue;
                    }
                }

                runData.dialogueDict.Add(id, FindDialogue(id));
                runTaskData.elementList.Add(FindElement(id, ElementType.Dialogue, null, FindDialogue(id)));
            }
        }
        // Ranks by Director.gameType. With isOver true, it also trims the list to the 300-unit
        // duration budget in RankElementListByScore.
        runTaskData.elementList = RankElementListByScore(runTaskData.elementList, isOver);
        foreach (ElementData i in runTaskData.elementList)
        {
            Debug.Log(i.index + i.type);
        }
        // Returns false when none of the requested kinds produced an element. runData and
        // runTaskData have still been replaced.
        if (runTaskData.elementList.Count > 0)
        {
            return true;
        }
        return false;
    }



    public static bool CreateUnitExamData(int pUnitIndex, bool hasWord = true, bool hasParagraph = true, bool hasDialogue = true, bool hasProblem = true)
    {
        // Builds a 300-second exam from a random subset of the unit's words, paragraphs and
        // dialogues. The time is split equally among the kinds that are both present and
        // requested.
        runData = new RunData();
        runData.unitindex = pUnitIndex;
        runData.totalTime = 300;

        runTaskData = new RunTaskData();
        runTaskData.courseId = courseObj.courseid;
        runTaskData.version = courseObj.chosenversion;
        runTaskData.grade = courseObj.Versions(courseObj.chosenversion).chosengrade;
        runTaskData.unit = pUnitIndex;
        runTaskData.practiceStartTime = Tools.GetTimeStamp(true);
        runTaskData.elementList = new List<ElementData>();
        int count = 0;
        // The single & is not short-circuit, so words.Count is read even when hasWord is false.
        // The unit's lists must be non-null.
        if (bookWordData.units[pUnitIndex].words.Count > 0 & hasWord)
        {
            count++;
        }
        if (bookWordData.units[pUnitIndex].dialogueids.Count > 0 & hasDialogue)
        {
            count++;
        }
        if (bookWordData.units[pUnitIndex].paragraphids.Count > 0 & hasParagraph)
        {
            count++;
        }

        // No kind qualified. Returns false after runData and runTaskData have already been
        // replaced.
        if (count == 0)
        {
            return false;
        }

        // count is 1, 2 or 3, giving 300, 150 or 100 seconds per kind.
        int totalTime = 300 / count;
        Debug.Log("[时间]" + totalTime);
        if (bookWordData.units[pUnitIndex].words.Count > 0 & hasWord)
        {
            // Words are budgeted at 6 seconds each, rounded up. For example, 100 seconds gives 16
            // with remainder 4, so 17 words, capped at the number of words in the unit.
            int time = totalTime / 6;
            if (totalTime % 6 > 0)
                time++;
            if (time > bookWordData.units[pUnitIndex].words.Count)
            {
                time = bookWordData.units[pUnitIndex].words.Count;
            }
            Debug.Log("[单词个数]" + time);

            runData.wordList = new List<string>();
            List<int> idList = Tools.CreateRandom(time, 0, bookWordData.units[pUnitIndex].words.Count);
            foreach (int i in idList)
            {
                runData.wordList.Add(bookWordData.units[pUnitIndex].words[i]);
                ElementData ed = FindElement(bookWordData.units[pUnitIndex].words[i], ElementType.Word);
                runTaskData.elementList.Add(ed);
            }
        }

        if (bookWordData.units[pUnitIndex].paragraphids.Count > 0 & hasParagraph)
        {
            // Paragraphs are budgeted at 60 seconds each, rounded up. For example, 150 seconds
            // gives 2 with remainder 30, so 3 paragraphs, then capped at the unit's paragraph
            // count.
            int time = totalTime / 60;
            if (totalTime % 60 > 0)
                time++;
            if (time > bookWordData.units[pUnitIndex].paragraphids.Count)
            {
                time = bookWordData.units[pUnitIndex].paragraphids.Count;
            }
            Debug.Log("[文章个数]" + time);

            List<int> idList = Tools.CreateRandom(time, 0, bookWordData.units[pUnitIndex].paragraphids.Count);
            runData.paragraphDict = new Dictionary<string, ParagraphData.ParagraphObj>();
            foreach (int i in idList)
            {
                runData.paragraphDict.Add(bookWordData.units[pUnitIndex].paragraphids[i], FindParagraphData(bookWordData.units[pUnitIndex].paragraphids[i]));
                runTaskData.elementList.Add(FindElement(bookWordData.units[pUnitIndex].paragraphids[i], ElementType.Paragraph, FindParagraphData(bookWordData.units[pUnitIndex].paragraphids[i])));
            }
        }

        if (bookWordData.units[pUnitIndex].dialogueids.Count > 0 & hasDialogue)
        {
            // Dialogues use the same 60-second rounding. 100 seconds gives 1 with remainder 40, so
            // 2 dialogues before the cap.
            int time = totalTime / 60;
            if (totalTime % 60 > 0)
                time++;
            if (time > bookWordData.units[pUnitIndex].dialogueids.Count)
            {
                time = bookWordData.units[pUnitIndex].dialogueids.Count;
            }
            Debug.Log("[对话个数]" + time);

            List<int> idList = Tools.CreateRandom(time, 0, bookWordData.units[pUnitIndex].dialogueids.Count);
            runData.dialogueDict = new Dictionary<string, DialogueObj>();
            foreach (int i in idList)
            {
                // Dictionary.Add throws if the random draw or the unit's id list yields the same
                // dialogue id twice.
                runData.dialogueDict.Add(bookWordData.units[pUnitIndex].dialogueids[i], FindDialogue(bookWordData.units[pUnitIndex].dialogueids[i]));
                runTaskData.elementList.Add(FindElement(bookWordData.units[pUnitIndex].dialogueids[i], ElementType.Dialogue, null, FindDialogue(bookWordData.units[pUnitIndex].dialogueids[i])));
            }
        }
        if (runTaskData.elementList.Count > 0)
        {
            return true;
        }
        return false;
    }

    static void CreateSessionData()
    {
        // Sets only the begin time and account. The units and games lists are not created here,
        // unlike in InitSessionData.
        sessionData = new SessionData();
        sessionData.begintime = Tools.GetTimeStamp(true);
        sessionData.account = loginData.data.account;
    }

    public static void SaveSessionData()
    {
        // Adds the session to sessionBank unless an entry with the same begin time is already
        // there, so repeated saves of one session do not duplicate it in the bank.
        if (sessionBank.FindSessionData(sessionData.begintime.ToString()) == null)
            sessionBank.sessionData.Add(sessionData);
        string sessionPath = GetStudentDataPath() + "Sessions" + "/";
        if (!Directory.Exists(sessionPath))
        {
            Directory.CreateDirectory(sessionPath);
        }
        // The file name comes from the timestamp at save time, not from begintime. Saves made at
        // different timestamps therefore write separate files.
        long pBeginTime = long.Parse(Tools.GetTimeStamp(true));
        sessionData.endTime = Tools.GetTimeStamp(true);
        string json = JsonUtility.ToJson(sessionData, true);
        File.WriteAllText(sessionPath + pBeginTime + ".json", json);
    }



    public static void LoadMasteryData()
    {
        // Makes sure the account folder exists before reading. Mastery is created and saved when
        // the file is missing.
        string filepath = GetStudentDataPath() + "MasteryData" + ".json";
        CheckStudentDirectory();
        if (File.Exists(filepath))
        {
            mastery = JsonUtility.FromJson<MasteryData>(File.ReadAllText(filepath));
            Debug.Log("LoadMasteryData");
        }
        else
        {
            // Creating mastery saves it at once, so the next call finds the file.
            CreateNewMasteryData();
        }
    }

    static void CreateNewMasteryData()
    {
        // A new record starts with zero gold, zero total time and zeroed badge and master totals.
        mastery = new MasteryData();
        mastery.gold = 0;
        mastery.totaltime = 0;
        CalculateMasteryDataTotals();
        SaveMasteryData();
    }

    static void CalculateMasteryDataTotals()
    {
        mastery.badgetotal = 0;
        mastery.masterscore = 0;
    }



    public static void UpdateMasteryData()
    {
        // Merges the finished run into mastery by index. For each run element, any stored element
        // with the same index is removed, its total is recomputed, and it is added back.
        for (int i = 0; i < runTaskData.elementList.Count; i++)
        {
            ElementData ed = runTaskData.elementList[i];
            string pId = ed.index;
            // The stored list holds one entry per index as long as every update goes through this
            // remove-then-add. A duplicate would make SingleOrDefault throw.
            ElementData old_ed = mastery.elementlist.Where(obj => obj.index == pId).SingleOrDefault();
            if (old_ed != null)
                mastery.elementlist.Remove(old_ed);
            Tools.SetTotalScore(ed);
            // Updated elements move to the end of elementlist, so the stored order changes after
            // each merge.
            mastery.elementlist.Add(ed);
        }
    }

    public static void SaveMasteryData()
    {
        CheckStudentDirectory();
        string json = JsonUtility.ToJson(mastery, true);
        File.WriteAllText(GetStudentDataPath() + "MasteryData" + ".json", json);
    }

    public static ElementData FindElement(string pId, ElementType pType, ParagraphData.ParagraphObj pParagraphObj = null, DialogueObj dialogueObj = null)
    {
        // Returns the stored element for pId or a new default. A new element is not added to
        // mastery; it is stored only if UpdateMasteryData later merges it.
        ElementData ele = null;
        try
        {
            ele = mastery.elementlist.Where(obj => obj.index == pId).SingleOrDefault();
        }
        catch (Exception e)
        {
            // Logs the id before rethrowing, so the failing element, for example an index stored
            // twice, shows up in the log.
            Debug.Log("[Element]" + pId);
            throw e;
        }
        Debug.Log("[Element]" + pId);
        if (ele == null)
        {
            ele = new ElementData();
            ele.index = pId;
            ele.type = pType;
            // New word elements start at 60 for listening and reading and -1 for speaking. Other
            // element types keep the ElementData defaults.
            if (pType == ElementType.Word)
            {
                ele.listeningScore = 60;
                ele.readingScore = 60;
                ele.speakingScore = -1;
            }
            ele.firsttime = Tools.GetTimeStamp(true);
            // Elements whose id contains a fixed marker get style 2. All others get style 1.
            if (pId.Contains("BBC"))
            {
                ele.style = 2;
            }
            else
            {
                ele.style = 1;
            }
            if (pParagraphObj != null && pType == ElementType.Paragraph)
            {
                // Paragraph elements get one slot per sentence in each score list: skill scores
                // start at -1 and totals at 0. A 4-sentence paragraph gets four entries in each
                // list.
                ele.listListeningScore = new List<float>();
                ele.listReadingScore = new List<float>();
                ele.listSpeakingScore = new List<float>();

                ele.listTotalScore = new List<float>();
                foreach (string str in pParagraphObj.sentences)
                {
                    ele.listListeningScore.Add(-1);
                    ele.listReadingScore.Add(-1);
                    ele.listSpeakingScore.Add(-1);
                    ele.listTotalScore.Add(0);
                    Debug.Log("初始化");
                }
            }
            if (dialogueObj != null && pType == ElementType.Dialogue)
            {
                // Dialogue elements get one slot per line, filled the same way as paragraph
                // sentences.
                ele.listListeningScore = new List<float>();
                ele.listReadingScore = new List<float>();
                ele.listSpeakingScore = new List<float>();

                ele.listTotalScore = new List<float>();
                foreach (Lines l in dialogueObj.lines)
                {
                    ele.listListeningScore.Add(-1);
                    ele.listReadingScore.Add(-1);
                    ele.listSpeakingScore.Add(-1);
                    ele.listTotalScore.Add(0);
                    Debug.Log("初始化");
                }
            }
        }
        return ele;
    }

    public static List<ElementData> RankElementListByScore(List<ElementData> pList, bool isOver = false)
    {
        // Sorts ascending, so the weakest elements come first. OrderBy is stable, so equal scores
        // keep their input order, and game types not listed here leave the order unchanged.
        switch (Director.gameType)
        {
            case GameType.Reading:
                pList = pList.OrderBy(mo => mo.readingScore).ToList();
                break;
            case GameType.Listening:
                pList = pList.OrderBy(mo => mo.listeningScore).ToList();
                break;
            case GameType.Speaking:
                pList = pList.OrderBy(mo => mo.speakingScore).ToList();
                break;
            case GameType.Total:
                // Total sorts by the sum of the three scores. A new word's -1 speaking score
                // lowers its sum, so 60 + 60 - 1 gives 119.
                pList = pList.OrderBy(mo => mo.listeningScore + mo.readingScore + mo.speakingScore).ToList();
                break;
        }


        if (isOver)
        {
            List<ElementData> pList2 = new List<ElementData>();
            int duration = 0;
            // Costs are 3 per word, 10 per sentence and 60 per dialogue or paragraph, with other
            // types costing 0. For example, 100 words total exactly 300 and all fit, while a 101st
            // word brings the total to 303 and stops the loop.
            for (int i = 0; i < pList.Count; i++)
            {
                switch (pList[i].type)
                {
                    case ElementType.Word:
                        duration += 3;
                        break;
                    case ElementType.Sentence:
                        duration += 10;
                        break;
                    case ElementType.Dialogue:
                        duration += 60;
                        break;
                    case ElementType.Paragraph:
                        duration += 60;
                        break;
                }
                // Elements are kept in rank order until their summed duration passes 300.
                if (duration > 300)
                {
                    // Returns at the first element that overflows, so a cheaper element ranked
                    // after it is also left out.
                    return pList2;
                }
                else
                {
                    pList2.Add(pList[i]);
                }
            }
            return pList2;
        }
        else
        {
            return pList;
        }

    }

    public static WordData.WordObj FindWord(string pWord)
    {
        // Searches the JSON word list, not the database. Returns null when the word is absent, and
        // throws if it appears twice.
        return masterWords.wordlist.Where(obj => obj.word == pWord).SingleOrDefault();
    }

    public static WordData.WordObj FindMasterWord(string pWord, bool isDb)
    {
        Debug.Log(pWord);
        // Same lookup as the single-argument FindMasterWord, but reads the uppercase "IPA" column
        // and logs the word first.
        string search_words = pWord.Replace("'", "''");
        SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.Select("MasterWordList", "word", "'" + search_words + "'");
        WordData.WordObj word = new WordData.WordObj();
        if (reader.Read())
        {
            word.word = reader.GetString(reader.GetOrdinal("word"));
            word.IPA = reader.GetString(reader.GetOrdinal("IPA"));
            word.c1 = reader.GetString(reader.GetOrdinal("sense"));
            word.c2 = reader.GetString(reader.GetOrdinal("sensetwo"));
            word.c3 = reader.GetString(reader.GetOrdinal("sensethree"));
            word.s1 = "";
            word.theme = reader.GetString(reader.GetOrdinal("theme"));
        }
        return word;
    }

    /// <summary>
    /// Parses the resource again on each call. Nothing is cached.
    /// </summary>
    public static ParagraphData LoadMasterParagraphData()
    {
        //     泛读获取本地json/
        return JsonUtility.FromJson<ParagraphData>(((TextAsset)Resources.Load(pathDataFromResource + "MasterParagraphList")).ToString());
    }

    public static ExplainData LoadMsarerExplainList()
    {
        return JsonUtility.FromJson<ExplainData>(((TextAsset)Resources.Load(pathDataFromResource + "MsarerExplainList")).ToString());
    }

    public static GrammarData LoadMsarerGrammarList(GradeType gradeType)
    {
        string filePath;
        // Primary grade type picks the primary grammar asset. Every other grade type uses the
        // general one.
        if (gradeType == GradeType.Primary)
        {
            filePath = "MsarerPrimaryGrammarList";

        }
        else
        {
            filePath = "MsarerGrammarList";
        }
        // Reads from BookListBundle, which must already be loaded.
        TextAsset textAsset1 = AssetbundleManager.BookListBundle.LoadAsset<TextAsset>(filePath + ".json");
        return JsonUtility.FromJson<GrammarData>(textAsset1.ToString());

    }


    public static GrammarTreeDataList LoadMsarerGrammarTree(GradeType gradeType)
    {
        // Picks the tree asset by grade type, following the same split as LoadMsarerGrammarList.
        string filePath;
        if (gradeType == GradeType.Primary)
        {
            filePath = "MsarerPrimaryGrammarTreeList";

        }
        else
        {
            filePath = "MsarerGrammarTreeList";
        }

        TextAsset textAsset1 = AssetbundleManager.BookListBundle.LoadAsset<TextAsset>(filePath + ".json");
        return JsonUtility.FromJson<GrammarTreeDataList>(textAsset1.ToString());
    }



    public static string FindMsarerGrammarName(string unitName, GradeType gradeType)
    {
        // Reloads the grammar list and overwrites the shared grammarData field as a side effect.
        string Code = "gm";
        grammarData = LoadMsarerGrammarList(gradeType);
        if (gradeType == GradeType.Primary)
        {
            Code = "pgm";
        }
        GrammarData.GrammarMainObj go = grammarData.grammar.Where(obj => obj.name == unitName).SingleOrDefault();
        // Converts the position to 1-based. The third entry for Primary gives "pgm03". A name that
        // is not found gives IndexOf -1, so index 0 and "gm00" or "pgm00".
        int index = grammarData.grammar.IndexOf(go) + 1;
        return Code + index.ToString("00");
    }

    //    读取学习时间

    public static BookTimeData LoadTimeDate()
    {
        // Parses the time resource on each call and does not store it.
        return JsonUtility.FromJson<BookTimeData>(((TextAsset)Resources.Load(pathDataFromResource + "TimeData")).ToString());
    }

    public static ParagraphData.ParagraphObj FindParagraphData(string id)
    {
        // Returns an object with unset id and lists when no row matches the id.
        ParagraphData.ParagraphObj paragraph = new ParagraphData.ParagraphObj();
        string search_id = id.Replace("'", "''");
        SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.Select("MasterParagraphList", "id", "'" + search_id + "'");
        if (reader.Read())
        {
            paragraph.id = reader.GetString(reader.GetOrdinal("id"));
            paragraph.sentences = new List<string>();
            paragraph.chinese = new List<string>();
            // Both columns are split on '|' and paired by position. The translation column needs
            // at least as many parts as the sentences column, or cha[i] throws.
            string[] strArr = reader.GetString(reader.GetOrdinal("sentences")).Split('|');
            string[] cha = reader.GetString(reader.GetOrdinal("chinese")).Split('|');
            for (int i = 0; i < strArr.Length; i++)
            {
                paragraph.sentences.Add(strArr[i]);
                paragraph.chinese.Add(cha[i]);
            }
        }
        return paragraph;
    }

    public static List<BookObj> GetBookObjs(string gradeType)
    {
        List<BookObj> bookObjs = new List<BookObj>();
        // Returns one BookObj per CourseData row of the given grade type, in reader order.
        SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.Select("CourseData", new string[] { "gradeType" }, new string[] { gradeType });

        while (reader.Read())
        {
            string ver = reader.GetString(reader.GetOrdinal("version"));
            string grades = reader.GetString(reader.GetOrdinal("grades"));
            string name = reader.GetString(reader.GetOrdinal("name"));
            string time = reader.GetString(reader.GetOrdinal("time"));
            bookObjs.Add(new BookObj(ver, grades, name, time));
        }
        return bookObjs;
    }

    public static List<BookObj> GetShelfBookObjs(string gradeType)
    {
        // Returns an empty list when bookShelfList is null. Otherwise books follow shelf order,
        // filtered to the requested grade type.
        List<BookObj> bookObjs = new List<BookObj>();
        if (bookShelfList != null)
        {
            foreach (TaskBookShelfData taskBook in bookShelfList)
            {
                if (taskBook.gradeType.ToString() == gradeType)
                {
                    // Queries by grade type and shelf name, so books not on the shelf are never
                    // returned.
                    SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.Select("CourseData", new string[] { "gradeType", "name" }, new string[] { gradeType, taskBook.name });
                    while (reader.Read())
                    {
                        string ver = reader.GetString(reader.GetOrdinal("version"));
                        string grades = reader.GetString(reader.GetOrdinal("grades"));
                        string name = reader.GetString(reader.GetOrdinal("name"));
                        string time = reader.GetString(reader.GetOrdinal("time"));
                        bookObjs.Add(new BookObj(ver, grades, name, time));
                    }
                }
            }
        }
        return bookObjs;
    }

    public static int GetBookGradeType(string version, string grades)
    {
        int type = 0;
        SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.Select("CourseData", new string[] { "version", "grades" }, new string[] { version, grades });
        // If several rows match, the last one read wins. The result is 0 when none match, and the
        // column must hold an integer string.
        while (reader.Read())
        {
            type = int.Parse(reader.GetString(reader.GetOrdinal("gradeType")));
        }
        return type;
    }

    /// <summary>
    /// 读取纳米课时联系选择题
    /// </summary>
    public static List<Exercise_ChoiseProblemObj> GetExerciseChoiseProblems(string grade, string type)
    {
        // Returns every problem of this type and grade. Callers such as CreateRunGERData pass a
        // unit name as the type.
        List<Exercise_ChoiseProblemObj> unitChoiseProblemList = new List<Exercise_ChoiseProblemObj>();

        SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.Select("MsarerChoiseProblemList", new[] { "type", "grade" }, new[] { type, grade });

        while (reader.Read())
        {
            Exercise_ChoiseProblemObj problemData = new Exercise_ChoiseProblemObj();
            problemData.id = reader.GetString(reader.GetOrdinal("id"));
            problemData.question = reader.GetString(reader.GetOrdinal("question"));

            // Answers are trimmed so surrounding spaces in the stored value do not affect
            // comparisons.
            problemData.answer = reader.GetString(reader.GetOrdinal("answer")).Trim();

            problemData.A = reader.GetString(reader.GetOrdinal("A"));
            problemData.B = reader.GetString(reader.GetOrdinal("B"));
            problemData.C = reader.GetString(reader.GetOrdinal("C"));
            problemData.D = reader.GetString(reader.GetOrdinal("D"));
            problemData.types = reader.GetString(reader.GetOrdinal("types"));
            unitChoiseProblemList.Add(problemData);
        }

        return unitChoiseProblemList;
    }

    /// <summary>
    /// 读取纳米课时联系选择题
    /// </summary>
    public static List<Grammar_ChoiseProblemObj> GetGrammarChoiseProblemDatams(string tag,string gradetype)
    {
        // Selects by the TAG and gradetype columns. The answer is trimmed the same way as for
        // exercise problems.
        List<Grammar_ChoiseProblemObj> unitChoiseProblemList = new List<Grammar_ChoiseProblemObj>();
        SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.Select("MsarerGrammarChoiseProblemList", new[] { "TAG", "gradetype" }, new[] { tag, gradetype });

        while (reader.Read())
        {
            Grammar_ChoiseProblemObj problemData = new Grammar_ChoiseProblemObj();
            problemData.ID = reader.GetString(reader.GetOrdinal("ID"));
            problemData.QUESTION = reader.GetString(reader.GetOrdinal("QUESTION"));

            problemData.ANSWER = reader.GetString(reader.GetOrdinal("ANSWER")).Trim();

            problemData.A = reader.GetString(reader.GetOrdinal("A"));
            problemData.B = reader.GetString(reader.GetOrdinal("B"));
            problemData.C = reader.GetString(reader.GetOrdinal("C"));
            problemData.D = reader.GetString(reader.GetOrdinal("D"));
            problemData.TAG = reader.GetString(reader.GetOrdinal("TAG"));
            problemData.TYPE = reader.GetString(reader.GetOrdinal("TYPE"));
            problemData.analysis = reader.GetString(reader.GetOrdinal("analysis"));
             unitChoiseProblemList.Add(problemData);
           
        }

     
        return unitChoiseProblemList;
    }

    public static string FingVersionName(string pVersion, int pGrade)
    {
        // Returns the name from the last matching CourseData row, or "" when none match.
        string name = "";
        SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.Select("CourseData", new string[] { "version", "grades" }, new string[] { pVersion, pGrade.ToString() });
        while (reader.Read())
        {
            name = reader.GetString(reader.GetOrdinal("name"));
        }
        return name;
    }



    /// <summary>
    /// 读取bookname
    /// </summary>
    public static string FingBookName(string pVersion, int pGrade)
    {
        // Same lookup as FingVersionName, but returns the bookname column.
        string name = "";
        SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.Select("CourseData", new string[] { "version", "grades" }, new string[] { pVersion, pGrade.ToString() });
        while (reader.Read())
        {
            name = reader.GetString(reader.GetOrdinal("bookname"));
        }
        return name;
    }

    public static float FingBookTime(string pBookName)
    {
        // Returns 0 when the book has no time row. Otherwise the last matching row wins.
        float time = 0;
        SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.Select("BookTimeData", new string[] { "bookname" }, new string[] { pBookName });
        while (reader.Read())
        {
            time = reader.GetFloat(reader.GetOrdinal("time"));
        }
        return time;
    }


    /// <summary>
    /// 读取纳米课时联系句库
    /// </summary>
    public static ExplainItem GetExercise(string page, string unitname, string bookname)
    {
        // One ExplainItem is reused for every row, so with several matches the fields end up
        // holding the last row. With none, it stays blank.
        ExplainItem exercise = new ExplainItem();

        SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.Select("MsarerExplainList", new string[] { "page", "unitname", "bookname" }, new string[] { page, unitname, bookname });

        while (reader.Read())
        {
            exercise.page = reader.GetString(reader.GetOrdinal("page"));
            exercise.type = reader.GetString(reader.GetOrdinal("type"));
            exercise.content = reader.GetString(reader.GetOrdinal("content"));
            exercise.P = reader.GetString(reader.GetOrdinal("P"));
            exercise.A = reader.GetString(reader.GetOrdinal("A"));
            exercise.AP = reader.GetString(reader.GetOrdinal("AP"));
            exercise.B = reader.GetString(reader.GetOrdinal("B"));
            exercise.BP = reader.GetString(reader.GetOrdinal("BP"));
            exercise.C = reader.GetString(reader.GetOrdinal("C"));
            exercise.CP = reader.GetString(reader.GetOrdinal("CP"));
            exercise.D = reader.GetString(reader.GetOrdinal("D"));
            exercise.DP = reader.GetString(reader.GetOrdinal("DP"));
        }
        return exercise;
    }

    public static ExplainItem GetGrammarExplain(string page, string unitname, string gradetype)
    {
        ExplainItem exercise = new ExplainItem();
        // The unit name is matched against the tag column. As with GetExercise, the last matching
        // row fills the result.
        SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.Select("MasterGrammarExplainList", new string[] { "page", "tag","gradetype" }, new string[] { page, unitname ,gradetype});

        while (reader.Read())
        {
            exercise.page = reader.GetString(reader.GetOrdinal("page"));
            exercise.type = reader.GetString(reader.GetOrdinal("type"));
            exercise.content = reader.GetString(reader.GetOrdinal("content"));
            exercise.P = reader.GetString(reader.GetOrdinal("P"));
            exercise.A = reader.GetString(reader.GetOrdinal("A"));
            exercise.AP = reader.GetString(reader.GetOrdinal("AP"));
            exercise.B = reader.GetString(reader.GetOrdinal("B"));
            exercise.BP = reader.GetString(reader.GetOrdinal("BP"));
            exercise.C = reader.GetString(reader.GetOrdinal("C"));
            exercise.CP = reader.GetString(reader.GetOrdinal("CP"));
            exercise.D = reader.GetString(reader.GetOrdinal("D"));
            exercise.DP = reader.GetString(reader.GetOrdinal("DP"));
            exercise.analysis = reader.GetString(reader.GetOrdinal("analysis"));
            exercise.answer = reader.GetString(reader.GetOrdinal("answer"));
            exercise.teacher = reader.GetString(reader.GetOrdinal("teacher"));
        }
        return exercise;
    }


    public static List<ExplainItem> GetGrammarExplainList(string unitname, string gradetype)
    {
        // Creates one ExplainItem per row, so every matching page is returned along with its
        // analysis, answer and teacher fields.
        List<ExplainItem> exercises = new List<ExplainItem>();
        SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.Select("MasterGrammarExplainList", new string[] { "tag", "gradetype" }, new string[] { unitname, gradetype });

        while (reader.Read())
        {
            ExplainItem exercise = new ExplainItem();
            exercise.page = reader.GetString(reader.GetOrdinal("page"));
            exercise.type = reader.GetString(reader.GetOrdinal("type"));
            exercise.content = reader.GetString(reader.GetOrdinal("content"));
            exercise.P = reader.GetString(reader.GetOrdinal("P"));
            exercise.A = reader.GetString(reader.GetOrdinal("A"));
            exercise.AP = reader.GetString(reader.GetOrdinal("AP"));
            exercise.B = reader.GetString(reader.GetOrdinal("B"));
            exercise.BP = reader.GetString(reader.GetOrdinal("BP"));
            exercise.C = reader.GetString(reader.GetOrdinal("C"));
            exercise.CP = reader.GetString(reader.GetOrdinal("CP"));
            exercise.D = reader.GetString(reader.GetOrdinal("D"));
            exercise.DP = reader.GetString(reader.GetOrdinal("DP"));
            exercise.analysis = reader.GetString(reader.GetOrdinal("analysis"));
            exercise.answer = reader.GetString(reader.GetOrdinal("answer"));
            exercise.teacher = reader.GetString(reader.GetOrdinal("teacher"));

            exercises.Add(exercise);
        }
        return exercises;
    }

    /// <summary>
    /// 读取纳米课时联系句库
    /// </summary>
    public static List<ExplainItem> GetExercise(string unitname, string bookname)
    {
        // Lists every page for this unit and book. Unlike the grammar list, it does not read
        // analysis, answer or teacher.
        List<ExplainItem> exercises = new List<ExplainItem>();
        SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.Select("MsarerExplainList", new string[] { "unitname", "bookname" }, new string[] { unitname, bookname });

        while (reader.Read())
        {
            ExplainItem exercise = new ExplainItem();
            exercise.page = reader.GetString(reader.GetOrdinal("page"));
            exercise.type = reader.GetString(reader.GetOrdinal("type"));
            exercise.content = reader.GetString(reader.GetOrdinal("content"));
            exercise.P = reader.GetString(reader.GetOrdinal("P"));
            exercise.A = reader.GetString(reader.GetOrdinal("A"));
            exercise.AP = reader.GetString(reader.GetOrdinal("AP"));
            exercise.B = reader.GetString(reader.GetOrdinal("B"));
            exercise.BP = reader.GetString(reader.GetOrdinal("BP"));
            exercise.C = reader.GetString(reader.GetOrdinal("C"));
            exercise.CP = reader.GetString(reader.GetOrdinal("CP"));
            exercise.D = reader.GetString(reader.GetOrdinal("D"));
            exercise.DP = reader.GetString(reader.GetOrdinal("DP"));
            exercises.Add(exercise);
        }
        return exercises;
    }

    public static DialogueData LoadMasterDialogueList()
    {
        // Parses the dialogue resource on each call, without caching.
        return JsonUtility.FromJson<DialogueData>(Resources.Load<TextAsset>(pathDataFromResource + "MasterDialogueList").text);
    }

    public static DialogueObj FindDialogue(string id)
    {
        // Returns an object with unset fields when no row matches.
        DialogueObj dialogue = new DialogueObj();
        string search_id = id.Replace("'", "''");
        SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.Select("MasterDialogueList", "id", "'" + search_id + "'");
        if (reader.Read())
        {

            dialogue.id = reader.GetString(reader.GetOrdinal("id"));
            dialogue.speakers = new List<string>();
            string[] speakers = reader.GetString(reader.GetOrdinal("speakers")).Split('|');
            for (int i = 0; i < speakers.Length; i++)
            {
                dialogue.speakers.Add(speakers[i]);
            }
            dialogue.lines = new List<Lines>();
            string[] lines = reader.GetString(reader.GetOrdinal("lines")).Split('|');
            foreach (string l in lines)
            {
                // Each line entry is split on '_' and its first three parts become the speaker
                // index, the text and the translation. For example, "0_Hi there_X" gives s 0, line
                // "Hi there" and chinese "X". The speaker part must parse as an int.
                string[] strArr = l.Split('_');
                Lines sentence = new Lines();
                sentence.s = int.Parse(strArr[0]);
                sentence.line = strArr[1];
                sentence.chinese = strArr[2];
                dialogue.lines.Add(sentence);
            }
        }
        return dialogue;
    }

    private static void LoadCoursesData()
    {
        // Reads CourseData.json from BookListBundle, so the bundle has to be loaded before Init's
        // non-PK branch runs.
        courseData = JsonUtility.FromJson<CourseData>((AssetbundleManager.BookListBundle.LoadAsset<TextAsset>("CourseData.json")).ToString());
    }

    public static void LoadCourse(string pCourseId)
    {
        // courseStruct must be set before GetCourseObj, which copies courseStruct.courseid into
        // any new student course entry.
        courseStruct = courseData.courses.Where(obj => obj.courseid == pCourseId).SingleOrDefault();
        courseObj = GetCourseObj(pCourseId);

        // A course with no chosen version defaults to the first book's version and is saved right
        // away.
        if (courseObj.chosenversion == null || courseObj.chosenversion == "")
        {
            courseObj.chosenversion = courseStruct.books[0].version;
            SaveStudentData();
        }

        // Brings availableGrades into line with the chosen version and makes sure the student has
        // a version entry for it.
        RefreshVersion();
    }

    public static void RefreshVersion()
    {

        // A chosen version that is missing from the course's books makes book null, and the next
        // line throws.
        CourseData.CoursesStruct.BookStruct book = courseStruct.books.Where(obj => obj.version == courseObj.chosenversion).SingleOrDefault();
        availableGrades = book.grades;

        // A version the student has never opened gets an entry with the first grade chosen and an
        // empty class list for every available grade. The entry is saved immediately.
        if (courseObj.Versions(courseObj.chosenversion) == null)
        {
            StudentData.CourseObj.VersionObj version = new StudentData.CourseObj.VersionObj();
            version.versionid = courseObj.chosenversion;
            version.chosengrade = book.grades[0];
            version.grades = new List<StudentData.CourseObj.VersionObj.GradeObj>();
            foreach (int i in availableGrades)
            {
                StudentData.CourseObj.VersionObj.GradeObj grade = new StudentData.CourseObj.VersionObj.GradeObj();
                grade.grade = i;
                grade.classes = new List<StudentData.CourseObj.VersionObj.GradeObj.ClassObj>();
                version.grades.Add(grade);
            }
            courseObj.versions.Add(version);
            SaveStudentData();
        }
    }

    public static string GetVersionName(string pVersionId)
    {
        // The version id must exist in versionnames. If it is missing, SingleOrDefault returns
        // null and reading .name throws.
        return courseData.versionnames.Where(obj => obj.version == pVersionId).SingleOrDefault().name;
    }

    public static void LoadBookData(string pCourseId, string pVersion, int pGrade)
    {
        // The asset key is courseid_version_grade, for example "c_v_4.json". assetDir is only used
        // in the log line.
        string filePath = pCourseId + "_" + pVersion + "_" + pGrade.ToString();
        string assetDir = pathWordDataFromResource + filePath;
        Debug.Log("book path:" + assetDir);

        bookWordData = JsonUtility.FromJson<BookWordData>(((TextAsset)AssetbundleManager.BookListBundle.LoadAsset<TextAsset>(filePath + ".json")).ToString());
    }

    public static void LoadAIMSBookData(string pCourseId, string pVersion, int pGrade)
    {
        string filePath = pCourseId + "_" + pVersion + "_" + pGrade.ToString();
        string assetDir = pathWordDataFromResource + filePath;
        Debug.Log("book path:" + assetDir);

        // Unlike LoadBookData, this loads from Resources under pathWordDataFromResource and fills
        // bookWordData_AIMS.
        bookWordData_AIMS = JsonUtility.FromJson<BookWordData>(((TextAsset)Resources.Load(assetDir)).ToString());
    }

    public static BookWordData LoadBookData(string pBookName)
    {
        // Returns the parsed book without touching bookWordData.
        TextAsset textAsset1 = AssetbundleManager.BookListBundle.LoadAsset<TextAsset>(pBookName + ".json");

        Debug.Log(pBookName);

        return JsonUtility.FromJson<BookWordData>(((TextAsset)textAsset1).ToString());
    }

    public static void LoadLoginData(string pDataStr)
    {
        Debug.Log(pDataStr);
        // Sets the loginData that every per-account path depends on. It must run before
        // LoadStudentData and the other account-based calls.
        loginData = JsonUtility.FromJson<LoginData>(pDataStr);
        WebTools.SetPortrait();
    }

    public static void LoadStudentData()
    {
        // Creates the account folder if needed. If no saved file exists, the student record is
        // seeded from a resource template tagged with the account and saved.
        string path = GetStudentDataPath() + fileStudentData + ".json";
        if (!Directory.Exists(GetStudentDataPath()))
        {
            Directory.CreateDirectory(GetStudentDataPath());
        }
        if (File.Exists(path))
        {
            student = JsonUtility.FromJson<StudentData>(File.ReadAllText(path));
            // ipaScores is replaced with zeroed entries on every load. CalculateAverageIpaScores
            // recomputes the values from the word bank.
            student.ipaScores = CreateIPAScoreList();
        }
        else
        {
            string assetDir = pathDataFromResource + fileStudentData;
            student = JsonUtility.FromJson<StudentData>(((TextAsset)Resources.Load(assetDir)).ToString());
            student.ipaScores = CreateIPAScoreList();
            student.account = loginData.data.account;
            SaveStudentData();
            Debug.Log("Load From Resource:" + assetDir);
        }
        // Mastery and a new session are set up after the student record. Both depend on the same
        // account path and loginData.
        LoadMasteryData();
        CreateSessionData();
    }

    public static void SaveStudentData()
    {
        // Creates the account folder before writing, so saving works even before any load has run.
        if (!Directory.Exists(GetStudentDataPath()))
        {
            Directory.CreateDirectory(GetStudentDataPath());
        }
        string json = JsonUtility.ToJson(student, true);
        File.WriteAllText(GetStudentDataPath() + fileStudentData + ".json", json);
    }

    public static string GetStudentDataPath()
    {
        // The path is pathSaveData/<account>/ with a trailing slash, so callers append file names
        // directly.
        return pathSaveData + "/" + loginData.data.account + "/";
    }

    public static void RefreshCourseObj()
    {
        // Fetches the entry again by the current course id, creating and saving one if it is
        // missing.
        courseObj = GetCourseObj(courseObj.courseid);
    }

    static StudentData.CourseObj GetCourseObj(string pCourseId)
    {
        // Returns the existing course entry. If there is none, one is created with an empty
        // versions list, added to the student, and saved.
        StudentData.CourseObj courseObj = student.courses.Where(obj => obj.courseid == pCourseId).SingleOrDefault();
        if (courseObj == null)
        {
            courseObj = new StudentData.CourseObj();
            courseObj.courseid = courseStruct.courseid;
            courseObj.versions = new List<StudentData.CourseObj.VersionObj>();
            student.courses.Add(courseObj);
            SaveStudentData();
        }
        return courseObj;
    }


    #region 纳米教材掌握任务点相关
    public static void StartNewWordGameData(int pUnitIndex)
    {
        // Builds a word game for a unit of bookWordData_AIMS, using one word-bank entry per
        // distinct word ordered by score. It needs studentWordBank and courseStruct loaded.
        gameData = new GameData();
        gameData.unitindex = pUnitIndex;
        gameData.classtime = courseStruct.classtime;
        // The section time starts equal to the class time taken from the course catalog.
        gameData.sectiontime = gameData.classtime;
        gameData.attempts = 0;

        gameData.wordlist = new List<WordBankData.WordBankObj>();
        List<string> wlist = new List<string>();
        foreach (string wo in bookWordData_AIMS.units[pUnitIndex].words)
        {
            wlist.Add(wo);
        }
        // Sorting puts duplicate words next to each other, so comparing with the previous word
        // removes them. For example, [b, a, b] becomes [a, b, b], which adds a and b.
        wlist.Sort();
        string old_word = "";
        foreach (string wo in wlist)
        {
            // This lookup runs even for duplicates, and a word missing from the bank is created
            // and saved at that point.
            WordBankData.WordBankObj word = FindStudentWord(wo);
            if (wo != old_word)
            {
                gameData.wordlist.Add(word);
            }
            old_word = wo;
        }
        RankGameWordListByScore();
        // Writes GameData.json into the account folder after ranking.
        SaveGameData();
    }

    public static void SaveGameData()
    {
        if (!Directory.Exists(GetStudentDataPath()))
        {
            Directory.CreateDirectory(GetStudentDataPath());
        }
        string json = JsonUtility.ToJson(gameData, true);
        File.WriteAllText(GetStudentDataPath() + "GameData" + ".json", json);
    }
    #endregion

    public static void DeleteAllData()
    {
        // Deletes only the student data file. Mastery, the word bank, game data and session files
        // stay on disk.
        string path = GetStudentDataPath() + fileStudentData + ".json";
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// 删除学生所有tutorial进度记录
    /// </summary>
    public static void ClearTutorial()
    {
        // Resets every tutorial flag to 0 on the loaded student and saves, so the tutorials show
        // again.
        List<StudentData.TutorialShownObj> list = student.tutorialShowns;
        for (int i = 0; i < list.Count; i++)
        {
            list[i].tutorialShown = 0;
        }
        SaveStudentData();
    }

    static void CheckStudentDirectory()
    {
        if (!Directory.Exists(GetStudentDataPath()))
        {
            Directory.CreateDirectory(GetStudentDataPath());
        }
    }




    public static void LoadStudentWordBankData()
    {
        // This method does not create the account folder, so an earlier call such as
        // LoadStudentData must have created it before the seed file is saved.
        string path = GetStudentDataPath() + fileStudentWordBankData + ".json";
        if (File.Exists(path))
        {
            studentWordBank = JsonUtility.FromJson<WordBankData>(File.ReadAllText(path));
        }
        else
        {
            string assetDir = pathDataFromResource + fileStudentWordBankData;
            studentWordBank = JsonUtility.FromJson<WordBankData>(((TextAsset)Resources.Load(assetDir)).ToString());
            studentWordBank.account = loginData.data.account;
            SaveStudentWordBankData();
            Debug.Log("Load From Resource:" + assetDir);
        }
    }



    public static void SaveStudentWordBankData()
    {
        // Writes into the account folder without checking that the folder exists.
        string json = JsonUtility.ToJson(studentWordBank, true);
        File.WriteAllText(GetStudentDataPath() + fileStudentWordBankData + ".json", json);
    }

    public static void SetWordBankList(List<WordBankData.WordBankObj> wordBankObjList)
    {
        // Replaces the list reference without saving. SaveStudentWordBankData has to be called to
        // persist the change.
        studentWordBank.wordbank = wordBankObjList;
    }

    public static WordBankData.WordBankObj FindStudentWord(string pWord)
    {
        // A word not yet in the bank is added with zero score and no IPA entries, and the whole
        // bank file is rewritten on each such miss.
        WordBankData.WordBankObj wordBankObj = studentWordBank.wordbank.Where(obj => obj.word == pWord).SingleOrDefault();
        if (wordBankObj == null)
        {
            WordBankData.WordBankObj wordBank = new WordBankData.WordBankObj();
            wordBank.word = pWord;
            wordBank.saidtimes = 0;
            wordBank.score = 0;
            wordBank.ipaList = new List<WordBankData.WordBankObj.CharaObj>();
            studentWordBank.wordbank.Add(wordBank);
            SaveStudentWordBankData();
            wordBankObj = wordBank;
        }
        return wordBankObj;
    }

    public static WordBankData.WordBankObj FindSpeakingWord(string pWord)
    {
        // Returns null when the list is null or no entry has this word. A duplicate entry makes
        // SingleOrDefault throw.
        return wordSpeakingList?.Where(obj => obj.word == pWord).SingleOrDefault();
    }

    public static void LoadVersionData()
    {
        // The local version file sits at persistentDataPath/AI. The folder is created first, and
        // the file is seeded from a resource when missing.
        string path = Application.persistentDataPath + "/" + "AI" + "/" + fileVersionData + ".json";

        if (!Directory.Exists(Application.persistentDataPath + "/" + "AI"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/" + "AI");
        }
        if (File.Exists(path))
        {
            versionData = JsonUtility.FromJson<VersionData>(File.ReadAllText(path));
        }
        else
        {
            string assetDir = pathDataFromResource + fileVersionData;
            versionData = JsonUtility.FromJson<VersionData>(((TextAsset)Resources.Load(assetDir)).ToString());
            SaveVersionData();
            Debug.Log("Load From Resource:" + assetDir);
        }
        // Always resets filePath to the persistentDataPath default after loading, whatever the
        // stored "FilePath" entry holds.
        FindPath();
    }

    public static void FindPath()
    {
        filePath = Application.persistentDataPath + "/" + "AI";

    }

    public static void SavePath(string pPath)
    {
        // A "FilePath" entry must exist, or dereferencing the null result throws. Its version is
        // set to pPath/AI.
        versionData.versions.Where(obj => obj.name == "FilePath").SingleOrDefault().version = pPath + "/" + "AI";
        // Iterates backward so removing an entry does not shift the entries still to be visited.
        for (int i = versionData.versions.Count - 1; i >= 0; i--)
        {
            if (!abList.Contains(versionData.versions[i].name))
            {
                versionData.versions.Remove(versionData.versions[i]);
            }
        }
        // Saved to persistentDataPath/AI even though filePath now points under pPath.
        SaveVersionData();
        filePath = pPath + "/" + "AI";
    }

    public static void SaveVersionData()
    {
        if (!Directory.Exists(Application.persistentDataPath + "/" + "AI"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/" + "AI");
        }
        string json = JsonUtility.ToJson(versionData, true);
        File.WriteAllText(Application.persistentDataPath + "/" + "AI" + "/" + fileVersionData + ".json", json);
    }

    public static VersionDataObj FindVersion(string pName)
    {
        // A missing name is added with an empty version and saved immediately, so later lookups
        // find it.
        VersionDataObj vObj = versionData.versions.Where(obj => obj.name == pName).SingleOrDefault();
        if (vObj == null)
        {
            vObj = new VersionDataObj();
            vObj.name = pName;
            vObj.version = "";
            versionData.versions.Add(vObj);
            SaveVersionData();
        }
        return vObj;
    }

    public static void LoadServerVersionData()
    {
        // Reads the file from the root of persistentDataPath, not from the AI subfolder that holds
        // the local record.
        serverVersionData = JsonUtility.FromJson<VersionData>(File.ReadAllText(Application.persistentDataPath + "/" + fileVersionData + ".json"));
    }

    public static VersionDataObj FindServerVersion(string pName)
    {
        // Returns null when the server record has no entry with this name.
        return serverVersionData.versions.Where(obj => obj.name == pName).SingleOrDefault();
    }

    public static void CalculateAverageIpaScores()
    {
        // Overwrites only the IPA codes that appear in the word bank. Codes with no samples keep
        // their current student scores.
        Debug.Log("刷新音标成绩" + studentWordBank.wordbank.Count);

        foreach (KeyValuePair<string, int> ipaScore in GetIpaScoreList(studentWordBank.wordbank))
        {
            student.IpaScore(ipaScore.Key).score = ipaScore.Value;
        }
        SaveStudentData();
    }

    static List<KeyValuePair<string, int>> GetIpaScoreList(List<WordBankData.WordBankObj> pList)
    {
        // Each IPA code in Constants.ipaChart gets a two-slot bucket: [0] holds the score sum and
        // [1] the sample count.
        Dictionary<string, int[]> dictionary = new Dictionary<string, int[]>();
        foreach (KeyValuePair<string, string> chart in Constants.ipaChart)
        {
            int[] score = new int[2];
            dictionary.Add(chart.Key, score);
        }
        foreach (WordBankData.WordBankObj bankObj in pList)
        {
            foreach (WordBankData.WordBankObj.CharaObj ipaObj in bankObj.ipaList)
            {
                try
                {
                    // An IPA symbol not in ipaChart makes the dictionary lookup throw. The catch
                    // logs the symbol and skips it.
                    dictionary[ipaObj.chara][0] += ipaObj.score;
                    dictionary[ipaObj.chara][1] += 1;
                }
                catch (Exception)
                {
                    Debug.Log(ipaObj.chara);
                }
            }
        }

        List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
        foreach (KeyValuePair<string, int[]> data in dictionary)
        {
            if (data.Value[1] > 0)
            {
                // Averages are truncated toward zero. For example, scores 90, 80 and 80 sum to
                // 250, and 250 divided by 3 is 83.33, stored as 83. Codes with no samples are left
                // out.
                decimal value = decimal.Divide(data.Value[0], data.Value[1]);
                KeyValuePair<string, int> pair = new KeyValuePair<string, int>(data.Key, (int)value);
                list.Add(pair);
            }
        }
        return list;
    }

    public static float GetIPAScores()
    {
        // Returns the sum of all per-code scores, not their average.
        float score = 0;
        foreach (StudentData.IpaScoreObj ipaObj in student.ipaScores)
        {
            score += ipaObj.score;
        }
        return score;
    }

    static List<StudentData.IpaScoreObj> CreateIPAScoreList()
    {
        // One zero-score entry is created for every code in Constants.ipaChart, in the chart's
        // enumeration order.
        List<StudentData.IpaScoreObj> list = new List<StudentData.IpaScoreObj>();
        foreach (KeyValuePair<string, string> chart in Constants.ipaChart)
        {
            StudentData.IpaScoreObj ipaObj = new StudentData.IpaScoreObj();
            ipaObj.code = chart.Key;
            ipaObj.score = 0;
            list.Add(ipaObj);
        }
        return list;
    }

    public static List<WordData.WordObj> GetRandomWordObjs(int count)
    {
        // Draws count indices into masterWordList and makes one database lookup for each chosen
        // word.
        List<int> idList = Tools.CreateRandom(count, 0, masterWordList.Count);
        List<WordData.WordObj> list = new List<WordData.WordObj>();
        foreach (int i in idList)
        {
            list.Add(FindMasterWord(masterWordList[i]));
        }
        return list;
    }

    public static List<string> GetRandomWords()
    {
        // Draws up to 5 words from the current unit. A unit with 3 words yields at most 3.
        int pNum = 5;
        if (pNum > bookWordData.units[currentUnit].words.Count)
        {
            pNum = bookWordData.units[currentUnit].words.Count;
        }
        List<int> idList = Tools.CreateRandom(pNum, 0, bookWordData.units[currentUnit].words.Count);
        List<string> list = new List<string>();
        foreach (int i in idList)
        {
            list.Add(bookWordData.units[currentUnit].words[i]);
        }
        return list;
    }

    /// <summary>
    /// 获取句子集合
    /// </summary>
    public static List<SentenceData> GetBookRandomSentencen(List<ElementData> pElements = null)
    {
        // Makes two independent random draws from the same pool and interleaves them as a1, b1,
        // a2, b2. The same sentence can appear in both draws.
        List<SentenceData> list = new List<SentenceData>();

        List<SentenceData> list1 = GetRandomSentencen(pElements);
        List<SentenceData> list2 = GetRandomSentencen(pElements);
        for (int i = 0; i < list1.Count; i++)
        {
            list.Add(list1[i]);
            list.Add(list2[i]);
        }
        return list;
    }

    public static List<SentenceData> GetRandomSentencen(List<ElementData> pElements = null)
    {
        // With elements given, the pool is their sentences. Without them, it is the current unit's
        // dialogues and paragraphs. Up to 5 sentences are drawn.
        int pNum = 5;
        List<SentenceData> allSentencens;
        if (pElements != null)
        {
            allSentencens = GetAllSentencen(pElements);
        }
        else
        {
            allSentencens = GetBookSentencen();
        }
        if (pNum > allSentencens.Count)
        {
            pNum = allSentencens.Count;
        }
        List<int> idList = Tools.CreateRandom(pNum, 0, allSentencens.Count);
        List<SentenceData> list = new List<SentenceData>();
        foreach (int i in idList)
        {
            list.Add(allSentencens[i]);
        }
        return list;
    }

    public static List<SentenceData> GetBookSentencen()
    {
        List<string> idList = new List<string>();
        // Dialogue ids come before paragraph ids, so the pool lists dialogue sentences first.
        if (bookWordData.units[currentUnit].dialogueids.Count > 0)
        {
            foreach (string id in bookWordData.units[currentUnit].dialogueids)
            {
                idList.Add(id);
            }
        }
        if (bookWordData.units[currentUnit].paragraphids.Count > 0)
        {
            foreach (string id in bookWordData.units[currentUnit].paragraphids)
            {
                idList.Add(id);
            }
        }
        return GetSentencen(idList);
    }

    /// <summary>
    /// 开口发开的句子
    /// </summary>
    public static List<SentenceData> GetAllSentencen(List<ElementData> pElements)
    {
        // Uses only each element's index. The element type is decided later in GetSentencen from
        // the id text.
        List<string> idList = new List<string>();
        foreach (ElementData ele in pElements)
        {
            idList.Add(ele.index);
        }
        return GetSentencen(idList);
    }

    public static List<SentenceData> GetSentencen(List<string> idList)
    {
        List<SentenceData> list = new List<SentenceData>();
        foreach (string id in idList)
        {
            // Ids containing "DS" are treated as dialogues and all other ids as paragraphs. Each
            // sentence's audio id is derived from the element id.
            if (id.Contains("DS"))
            {
                DialogueObj dialogue = FindDialogue(id);
                List<string> ids = loadEssayAudioidList(id, 0, dialogue.lines.Count);
                for (int i = 0; i < ids.Count; i++)
                {
                    list.Add(new SentenceData(ids[i], dialogue.lines[i].line));
                }
            }
            else
            {
                ParagraphData.ParagraphObj paragraph = FindParagraphData(id);
                List<string> ids = loadEssayAudioidList(id, 0, paragraph.sentences.Count);
                for (int i = 0; i < ids.Count; i++)
                {
                    list.Add(new SentenceData(ids[i], paragraph.sentences[i]));
                }
            }
        }
        return list;
    }

    public static List<string> loadEssayAudioidList(string startAudioID, int min, int count)
    {
        List<string> audioIDList = new List<string>();
        // With min 0 the start id itself is the first entry and generation continues from offset
        // 1. With min above 0 the start id is left out.
        int min2 = min;
        if (min == 0)
        {
            audioIDList.Add(startAudioID);
            min2 = 1;
        }
        // The last two characters of the id must be digits, and each later id adds the offset to
        // them. For example, "X05" with count 3 gives X05, X06, X07; below 10 a leading zero is
        // added, and "X99" plus 1 gives "X100".
        string startIDSimple = startAudioID.Remove(startAudioID.Length - 2);
        for (int i = min2; i < count; i++)
        {
            string s;
            int num = int.Parse(startAudioID.Substring(startAudioID.Length - 2)) + i;
            if (num < 10)
            {
                s = startIDSimple + "0" + num;
            }
            else
            {
                s = startIDSimple + num;
            }
            audioIDList.Add(s);
        }
        Debug.Log(audioIDList.Count);
        return audioIDList;
    }

    //    单词配伍专用

    public static List<string> GetWordCheckerList()
    {
        // Makes three draws and adds words from the second and third in alternation. The first
        // draw's length sets how many pairs are added.
        List<string> list = new List<string>();
        List<string> list1 = GetRandomWords();
        List<string> list2 = GetRandomWords();
        List<string> list3 = GetRandomWords();
        for (int i = 0; i < list1.Count; i++)
        {
            list.Add(list2[i]);
            list.Add(list3[i]);
        }
        return list;
    }

    public static void InitTaskScoreData(int tagNum, UnitType unitType, int dialogue_index = -1)
    {
        // Fills a score record for the current book and unit. tagNum 0 to 2 chooses a fixed module
        // label, and any other value leaves module unset.
        TaskScoreObj obj = new TaskScoreObj();
        switch (tagNum)
        {
            case 0:
                obj.module = "教材掌握";
                break;
            case 1:
                obj.module = "课程";
                break;
            case 2:
                obj.module = "模拟考场";
                break;
        }
        obj.prc_date = int.Parse(Tools.GetTimeStamp(true));
        obj.book_name = FingVersionName(courseObj.chosenversion, courseObj.Versions(courseObj.chosenversion).chosengrade);
        // Any book name containing the fixed grammar label is reduced to just that label.
        if (obj.book_name.Contains("语法"))
        {
            obj.book_name = "语法";
        }
        obj.book_id = courseObj.courseid + "_" + courseObj.chosenversion + "_" + courseObj.Versions(courseObj.chosenversion).chosengrade;
        obj.unit = bookWordData.units[currentUnit].unitname;
        obj.grade = courseObj.Versions(courseObj.chosenversion).chosengrade.ToString();
        // unitType is cast to TaskMold and its enum name becomes the mold. The special version id
        // set by courseObj.chosenversion overrides the mold with a fixed label.
        obj.mold = ((TaskMold)unitType).ToString();

        if (courseObj.chosenversion == "BBC")
        {
            obj.mold = "对话口语";
        }

        obj.dialogue_index = dialogue_index;
        // Empty rate and uniqueID and an id of -1 are the placeholder values shared by every
        // InitTask*ScoreData method.
        obj.rate = "";
        obj.uniqueID = "";
        obj.id = -1;
        taskScoreObj = obj;
        Debug.Log(JsonUtility.ToJson(taskScoreObj, true));
    }

    public static void InitTaskGraScoreData(int tagNum, string pUnit, string pMold)
    {
        TaskScoreObj obj = new TaskScoreObj();
        obj.module = "课程";
        obj.prc_date = int.Parse(Tools.GetTimeStamp(true));
        obj.book_name = "语法";

        // tagNum 0 or 1 picks one of two fixed book ids, and grade copies the book id. Any other
        // tagNum leaves both null.
        switch (tagNum)
        {
            case 0:
                obj.book_id = "小学-纳米级";
                break;
            case 1:
                obj.book_id = "初中-纳米级";
                break;
        }

        obj.unit = pUnit;
        obj.grade = obj.book_id;
        obj.mold = pMold;
        obj.dialogue_index = -1;
        obj.rate = "";
        obj.uniqueID = "";
        obj.id = -1;
        taskScoreObj = obj;
        Debug.Log(JsonUtility.ToJson(taskScoreObj, true));
    }

    public static void InitTaskExamScoreData()
    {
        // An exam-hall record with empty book and unit fields, stamped with the current time.
        TaskScoreObj obj = new TaskScoreObj();
        obj.module = "模拟考场";
        obj.book_name = "";
        obj.book_id = "";
        obj.prc_date = int.Parse(Tools.GetTimeStamp(true));
        obj.unit = "";
        obj.grade = "";
        obj.mold = "";
        obj.dialogue_index = -1;
        obj.rate = "";
        obj.uniqueID = "";
        obj.id = -1;
        taskScoreObj = obj;
        Debug.Log(JsonUtility.ToJson(taskScoreObj, true));
    }

    public static void InitTaskExaminationScoreData(string bookName, string bookId)
    {
        TaskScoreObj obj = new TaskScoreObj();
        obj.module = "模拟考场";
        obj.book_name = bookName;
        obj.book_id = bookId;
        obj.prc_date = int.Parse(Tools.GetTimeStamp(true));
        // unit is a single space here instead of the empty string used in InitTaskExamScoreData.
        obj.unit = " ";
        obj.grade = "";
        obj.mold = "";
        obj.dialogue_index = -1;
        obj.rate = "";
        obj.uniqueID = "";
        obj.id = -1;
        taskScoreObj = obj;
        Debug.Log(JsonUtility.ToJson(taskScoreObj, true));
    }

    /// <summary>
    /// 2019-11-14 小学完形填空专用
    /// </summary>
    public static void InitTaskClozeScoreData()
    {
        // Reads the private cloze selection directly, whatever courseExam holds. With no
        // selection, book_id and unit become null through the null-conditional operator.
        TaskScoreObj obj = new TaskScoreObj();
        obj.module = "课程";
        obj.prc_date = int.Parse(Tools.GetTimeStamp(true));
        obj.book_id = onClozeGradeData?.id.ToString();
        obj.book_name = "完形填空";
        obj.unit = onClozeGradeData?.grade;
        obj.grade = "";
        obj.mold = "";
        obj.dialogue_index = -1;
        obj.rate = "";
        obj.uniqueID = "";
        obj.id = -1;
        taskScoreObj = obj;
        Debug.Log(JsonUtility.ToJson(taskScoreObj, true));
    }

    /// <summary>
    /// 2019-11-13 AIMS专用
    /// </summary>
    public static void InitTaskAIMSScoreData(int bookNum)
    {
        // bookNum 0 or 1 picks one of two fixed book names. Any other value leaves book_name
        // unset.
        TaskScoreObj obj = new TaskScoreObj();
        switch (bookNum)
        {
            case 0:
                obj.book_name = "26字母正音";
                break;
            case 1:
                obj.book_name = "发音全球通";
                break;
        }
        obj.module = "教材掌握";
        obj.prc_date = int.Parse(Tools.GetTimeStamp(true));
        obj.book_id = "";
        obj.unit = "";
        obj.grade = "";
        obj.mold = "";
        obj.dialogue_index = -1;
        obj.rate = "";
        obj.uniqueID = "";
        obj.id = -1;
        taskScoreObj = obj;
        Debug.Log(JsonUtility.ToJson(taskScoreObj, true));
    }

    /// <summary>
    /// 检测登录时获取的试用卡是否为时间限制
    /// </summary>
    /// <returns></returns>
    public static bool InitCardDic()
    {
        // Rebuilds CardDic and returns whether any card time or single-subject card is usable. It
        // also sets IsTime and IsSubject.
        bool can = false;
        IsSubject = false;
        int timeSumDay = 0;
        CardDic = new Dictionary<string, bool>();
        foreach (string card in CardList)
        {
            bool isOpen = false;
            LoginData.DataObj.CardObj card_temp = loginData.data.Card(card);
            if (card_temp != null)
            {
                DateTime end_time = Tools.GetDateTime(card_temp.endtime);
                Debug.Log(card_temp.id + ":" + card_temp.endtime + ":" + card_temp.timeleft);
                // A card counts as open while its end time is now or later. Its remaining days are
                // added to the running sum.
                if (end_time >= DateTime.Now)
                {
                    isOpen = true;
                    timeSumDay += card_temp.timeleft;
                }
            }
            // Add throws if CardList contains the same key twice.
            CardDic.Add(card, isOpen);
        }
        // If the open cards have no remaining time in total, every card is marked closed. For
        // example, two unexpired cards with timeleft 0 both end up false and IsTime is false.
        if (timeSumDay <= 0)
        {
            foreach (string card in CardList)
            {
                CardDic[card] = false;
            }
        }
        else
        {
            can = true;
        }
        IsTime = can;

        #region 单科查询

        foreach (LoginData.DataObj.CardObj cardObj in loginData.data.card)
        {
            // Any unexpired card whose id is one of the SubjectDic values sets IsSubject and makes
            // the result true, even when IsTime is false. CardDic is left unchanged by this check.
            if (new List<string>(SubjectDic.Values).Contains(cardObj.id) && Tools.GetDateTime(cardObj.endtime) > DateTime.Now)
            {
                IsSubject = true;
                can = true;
                break;
            }
        }

        #endregion

        return can;
    }

    public static void InitGameScoreList()
    {
        // Rebuilds the list with the rows of gameScoreData.result that match gameLevel.
        gameScoreDataList = new List<GameScoreDataStruct>();
        foreach (GameScoreDataStruct day in gameScoreData.result)
        {
            if (day.gameLevel
                == gameLevel)
            {
                gameScoreDataList.Add(day);
            }
        }

        for (int i = 0; i < gameScoreDataList.Count; i++)
        {
            if (gameScoreDataList[i].spendTime < 0)
            {
                // Negative spend times are replaced by the row's average completion time.
                // Assigning a field through a list indexer only compiles for reference types, so
                // the change also shows in gameScoreData.result.
                gameScoreDataList[i].spendTime = gameScoreDataList[i].avgComTime;
            }
        }

        // Sorted by gameScore ascending, so the lowest score comes first.
        gameScoreDataList = gameScoreDataList.OrderBy(mo => mo.gameScore).ToList();
        Debug.Log("等级：" + gameLevel + " " + gameScoreDataList.Count);
    }

    public static List<string> GetBookWord()
    {
        // Collects the distinct words of every unit in first-seen order. Contains makes this a
        // linear scan per word.
        List<string> list = new List<string>();
        foreach (BookWordData.UnitWordStruct ele in bookWordData.units)
        {
            foreach (string str in ele.words)
            {
                if (!list.Contains(str))
                {
                    list.Add(str);
                }
            }
        }
        return list;
    }

    public static bool IsBasicBook(int pGradeType, string pVer, int pGrade)
    {
        // Returns false when the basic book list is not loaded or has no match for this grade
        // type, version and grade.
        bool can = true;
        if (BasicBookList == null)
        {
            can = false;
        }
        else
        {
            if (FindBasicBook(pGradeType, pVer, pGrade) == null)
            {
                can = false;
            }
        }
        return can;
    }

    public static BasicBookData FindBasicBook(int pGradeType, string pVer, int pGrade)
    {
        // Grade types below 1 are treated as 1, so 0 or -1 look up type 1. BasicBookList must be
        // non-null, and a duplicate match makes SingleOrDefault throw.
        if (pGradeType < 1)
        {
            pGradeType = 1;
        }
        return BasicBookList.Where(obj => (obj.ver == pVer && obj.grade == pGrade && obj.type == pGradeType)).SingleOrDefault<BasicBookData>();
    }

    /**
* 2019-11-7新原型
* 加载课程属性结构
*/
    public static void PK_LoadPropertiesJson()
    {
        // Loads the PK properties JSON from Resources and logs it. Init's PK branch calls this.
        string filePath = pathDataFromResource + "PKGamePropertiesList";
        string json = ((TextAsset)Resources.Load(filePath)).ToString();
        Debug.Log("属性Json：" + json);
        propertiesData = JsonUtility.FromJson<PKGamePropertiesData>(json);
    }

    /// <summary>
    /// 2019-11-7新原型
    /// </summary>
    public static BookWordData PK_LoadBookData(string pCourseID, string pVersion, int pGrade)
    {
        // Returns the parsed book without setting bookWordData. It uses the same
        // courseid_version_grade key as LoadBookData.
        string filePath = pCourseID + "_" + pVersion + "_" + pGrade.ToString();
        string assetDir = pathWordDataFromResource + filePath;
        Debug.Log("book path:" + assetDir);

        return JsonUtility.FromJson<BookWordData>(((TextAsset)AssetbundleManager.BookListBundle.LoadAsset<TextAsset>(filePath + ".json")).ToString());
    }

    /// <summary>
    /// 卡8专用，是否购买了卡
    /// </summary>
    public static bool IsExitsSubject(Subject subject)
    {
        // A subject with no SubjectDic entry is false. Otherwise the card must exist and its end
        // time must be strictly after now.
        if (!SubjectDic.ContainsKey(subject))
        {
            return false;
        }
        LoginData.DataObj.CardObj cardObj = loginData.data.Card(SubjectDic[subject]);
        return cardObj != null && Tools.GetDateTime(cardObj.endtime) > DateTime.Now;
    }

    /*
     * 自2019年11月11日  小游戏玩的记录数据目前分班排序  希望存储按gameScore排序
     */
    public static void RankGameWordListByScore()
    {
        // Ascending by score, so the weakest word is first.
        gameData.wordlist = gameData.wordlist.OrderBy(go => go.score).ToList();
    }

    /**
* 2019年11月13日讨论构架的加载IPA集合
*/
    public static void LoadIpaWordData(string str)
    {
        // Primary grade type loads the primary IPA word asset and every other grade type loads the
        // general one, both from BookListBundle.
        string filePath = "Ipasortedwords";

        if (gradeType == GradeType.Primary)
        {
            filePath = "PrimaryIpasortedwords";
        }

        Debug.Log(filePath);

        ipaWordData = JsonUtility.FromJson<IpaWordData>(((TextAsset)AssetbundleManager.BookListBundle.LoadAsset<TextAsset>(filePath + ".json")).ToString());


    }


    /*
     * 获取弱点音标集合
     */
    public static List<string> GetWeakIpaList()
    {

        // Averages IPA scores over the speaking list, weakest first. It keeps codes listed in
        // cs_ipaChart whose average is below wordScoreHigh, and needs wordSpeakingList non-null,
        // as Init leaves it.
        List<KeyValuePair<string, int>> ipaList = GetIpaScoreList(wordSpeakingList).OrderBy(ipao => ipao.Value).ToList();

        List<string> list = new List<string>();
        foreach (KeyValuePair<string, int> ipao in ipaList)
        {
            if (Constants.cs_ipaChart.ContainsKey(ipao.Key) && ipao.Value < Constants.wordScoreHigh)
            {
                list.Add(ipao.Key);
            }
        }
        return list;
    }

    /*
     * 初始化session数据
     */
    public static void InitSessionData(SessionBankData sbd)
    {
        // Starts a session stamped with the current timestamp. The units list is created only when
        // sbd is null, and the games list is always created.
        sessionData = new SessionData();
        long ls = long.Parse(Tools.GetTimeStamp(true));
        sessionData.account = loginData.data.account;
        sessionData.begintime = ls.ToString();
        sessionData.units = new SessionData.UnitsData();
        try
        {
            if (sbd == null)
            {
                sessionData.units.units = new List<SessionData.UnitData>();
            }

            sessionData.games = new SessionData.GamesData();
            sessionData.games.games = new List<SessionData.GameData>();
        }
        catch (Exception)
        {

        }
        try
        {
            // The JSON is built only for the log line. A failure in serialization is logged and
            // does not stop the method.
            string ss = JsonUtility.ToJson(sessionData, true);
            Debug.Log("[初始化session:]" + ss);
        }
        catch (Exception exception)
        {
            Debug.Log("[Data.InitSessionData()初始化sessondata]-->数据转换" + exception.Message);
        }
    }

    public static string GetIPADescription(string pIpaCode)
    {
        // The code must exist in masterWords.ipalist. If it does not, reading .description on null
        // throws.
        return masterWords.ipalist.Where(obj => obj.ipacode == pIpaCode).SingleOrDefault().description;
    }

    #region 增加小游戏session

    /*
     * 将小游戏记录添加进输出sessionData对象。
     */
    public static void AddGameScoreToSessionData(string unitID, SessionData.UnitData.RecordGame recordGame)
    {
        // Needs sessionData.units.units to be a list. InitSessionData creates it when called with
        // null.
        SessionData.UnitData ud = sessionData.units.units.Find(ud1 => ud1.unitid == unitID);

        SessionData.UnitData.RecordGame rg = null;

        Debug.Log("[add gamescore]" + unitID + "  [gameid]" + recordGame.gameid);

        if (ud != null)
        {
            rg = ud.recordGame.Find(rg1 => rg1.gameid == recordGame.gameid);
            if (rg != null)
            {
                // For a known game, the high score becomes the larger of the two values and the
                // new score is appended.
                rg.highscore = rg.highscore > recordGame.highscore ? rg.highscore : recordGame.highscore;
                rg.recordScoreList.Add(recordGame.highscore);
                // Keeps the 10 most recent scores. An 11th score drops the oldest at index 0.
                if (rg.recordScoreList.Count > 10)
                {
                    rg.recordScoreList.RemoveAt(0);
                }
            }
            else
            {
                // A new game under a known unit stores the caller's object itself, with a new
                // score list holding its high score.
                recordGame.recordScoreList = new List<float>();
                recordGame.recordScoreList.Add(recordGame.highscore);
                ud.recordGame.Add(recordGame);
            }

        }
        else
        {
            // A new unit receives a copy of the game id and high score, not the caller's object,
            // and its score list starts with that score.
            sessionData.units.units.Add(new SessionData.UnitData()
            {
                unitid = unitID,
                recordGame = new List<SessionData.UnitData.RecordGame>() {
                     new SessionData.UnitData.RecordGame(){
                            gameid=recordGame.gameid,
                            highscore=recordGame.highscore,
                            recordScoreList=new List<float>(){recordGame.highscore}
                     }
                }
            });
        }
    }


    /*
    * 根据游戏课程id和游戏ID获取历史最高分
    */
    public static SessionData.UnitData.RecordGame GetRecordGame(string unitID, string gameID)
    {
        // Returns null when either the unit or the game under it is missing.
        SessionData.UnitData.RecordGame rg = null;
        SessionData.UnitData ud = GetUnitDataBySessionData(unitID);
        if (ud != null)
        {
            rg = ud.recordGame.Find(rg1 => rg1.gameid == gameID);

        }

        return rg;
    }


    /*
    * 获取课时单元的数据结构
    */
    public static SessionData.UnitData GetUnitDataBySessionData(string id)
    {
        // Returns the first unit with this id, or null when there is none.
        return sessionData.units.units.Find(ud => ud.unitid == id);
    }

    #endregion

    #region 小学版相关

    /// <summary>
    /// 小学版专用，初始化加载本地json文件
    /// </summary>
    public static void InitClozePharseDataList(ListData<ClozePharseData> clozePharseData)
    {
        // Flattens every phase's grade list. The last entry with select 1 becomes the selection,
        // and it stays null when none is selected.
        onClozeGradeData = null;
        clozeGradeDataList = new List<ClozeGradeData>();
        foreach (ClozePharseData t in clozePharseData.data)
        {
            foreach (ClozeGradeData cg in t.list)
            {
                clozeGradeDataList.Add(cg);
                if (cg.select == 1)
                {
                    onClozeGradeData = cg;
                }
            }
        }

        Debug.Log(" 年级数量" + clozeGradeDataList.Count);
    }

    #region 阅读语篇



    public static void InitReadCQPharseDataList(ListData<ClozePharseData> clozePharseData, ReadingTypeData pReadingTypeData)
    {
        onReadCQGradeData = null;
        readCQGradeDataList = new List<ClozeGradeData>();
        // Stores the type data that SetReadingTypeStr later updates, then rebuilds the grade list
        // and selection the same way as for cloze.
        readingTypeData = pReadingTypeData;
        foreach (ClozePharseData t in clozePharseData.data)
        {
            foreach (ClozeGradeData cg in t.list)
            {
                readCQGradeDataList.Add(cg);
                if (cg.select == 1)
                {
                    onReadCQGradeData = cg;
                }
            }
        }

        readingTypeStr = string.Empty;
        foreach (ReadingTypeSubData subData in pReadingTypeData.type)
        {
            if (subData.select == 1)
            {
                // Each selected type adds its id followed by '_', and the trailing '_' is trimmed
                // afterwards. Ids "2" and "7" give "2_7", and none selected gives "".
                readingTypeStr = readingTypeStr + subData.typeSubID + "_";
            }
        }

        readingTypeStr = readingTypeStr.TrimEnd('_');
        Debug.Log("题型选择" + readingTypeStr);
        Debug.Log(" 年级数量" + readCQGradeDataList.Count);
    }
    #endregion

    #region 短文写作



    public static void InitEssayPharseDataList(ListData<ClozePharseData> clozePharseData, ReadingTypeData pReadingTypeData)
    {
        onessayGradeData = null;
        essayGradeDataList = new List<ClozeGradeData>();
        essayTypeData = pReadingTypeData;
        foreach (ClozePharseData t in clozePharseData.data)
        {
            foreach (ClozeGradeData cg in t.list)
            {
                essayGradeDataList.Add(cg);
                if (cg.select == 1)
                {
                    onessayGradeData = cg;
                }
            }
        }

        onEssayType = null;
        foreach (ReadingTypeSubData subData in pReadingTypeData.type)
        {
            if (subData.select == 1)
            {
                // The last selected essay type wins.
                onEssayType = subData;
            }
        }

        // At least one type must have select 1, because this line dereferences onEssayType.
        Debug.Log("题型选择" + onEssayType.typeSub);
        Debug.Log(" 年级数量" + essayGradeDataList.Count);
    }

    #endregion

    /// <summary>
    /// 根据已选中的阅读语篇题型
    /// </summary>
    /// <param name="pReadingTypeStr">P reading type string.</param>
    public static void SetReadingTypeStr(string pReadingTypeStr)
    {
        // Does nothing when the string is unchanged. Otherwise it sets select to 1 for each type
        // whose typeSubID occurs in the new string (String.Contains) and to 0 for the others.
        if (readingTypeStr != pReadingTypeStr)
        {
            readingTypeStr = pReadingTypeStr;
            for (int i = 0; i < readingTypeData.type.Count; i++)
            {
                if (readingTypeStr.Contains(readingTypeData.type[i].typeSubID))
                {
                    readingTypeData.type[i].select = 1;
                }
                else
                {
                    readingTypeData.type[i].select = 0;
                }
            }
        }
    }
    #endregion

    #region MEQ填空题

    /// <summary>
    /// 查看视频题本 课程共通查看视频题目集合
    /// </summary>
    /// <param name="pVideoName">P video name.</param>
    public static MEQData FindMEQData(string pVideoName)
    {
        // Loads the MEQ list from the bundle on the first call and reuses it afterwards. Returns
        // null when no entry has this video name.
        if (msarerMEQList == null)
        {
            msarerMEQList = JsonUtility.FromJson<ListData<MEQData>>((AssetbundleManager.BookListBundle.LoadAsset<TextAsset>("MsarerMEQList.json")).ToString());
        }

        return msarerMEQList.data.Where(obj => obj.videoname == pVideoName).SingleOrDefault();
    }
    #endregion


    /// <summary>
    /// 获取书名.
    /// </summary>
    /// <param name="pName">P name.</param>
    /// <param name="pGradeType">P gradeType.</param>
    /// <returns></returns>
    public static TaskBookShelfData FindBookShelf(string pName, int pGradeType)
    {
        TaskBookShelfData bookShelfData = null;

        if (bookShelfList != null)
        {
            // Returns null when the shelf is not loaded. The grade type is compared as text, so 2
            // matches "2".
            bookShelfData = bookShelfList.Where(obj => (obj.name == pName && obj.gradeType == pGradeType.ToString())).SingleOrDefault<TaskBookShelfData>();
        }
        return bookShelfData;
    }

    public static bool FindBookNameAndType(string bookName, out string name, out string type)
    {
        bool isFound = false;
        // The name must have at least three '_' parts. Parts 1 and 2 are used as version and
        // grade, so "c_v_4" looks up version "v", grade "4".
        string[] book = bookName.Split('_');
        name = "";
        type = "";
        SqliteDataReader reader = MonoSingleton<OperatingDB>.Instance.db.Select("CourseData", new string[] { "version", "grades" }, new string[] { book[1], book[2] });
        // If several rows match, the last one supplies name and type. The method returns true as
        // soon as any row matched.
        while (reader.Read())
        {
            type = reader.GetString(reader.GetOrdinal("gradeType"));
            name = reader.GetString(reader.GetOrdinal("name"));
            isFound = true;
        }
        return isFound;
    }
}
