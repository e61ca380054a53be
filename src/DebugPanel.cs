/*
 * A MonoBehaviour of one-off data-maintenance routines that read database tables, JSON assets and
 * word-book files through OperatingDB, Data and Tools. Their results go to the log, to text or
 * JSON files in the streaming assets folder, or back into the database as new rows. Start runs
 * only two of them, a scan of external word books for one word and a log of IPA word counts; the
 * others run only when called. Most routines follow one pattern: read rows, build an in-memory
 * collection, serialize it with JsonUtility and overwrite a fixed file name. GetPar and GetDia
 * rely on loadEssayAudioList for per-line audio IDs and on WriteFile's '_' record separator;
 * delePan and deleDra filter by the lsit prefixes; InitGrammarTree relies on getGrammarTag to
 * number leaf nodes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using System.IO;
using System.Linq;
using System;

/// <summary>
/// 临时调试
/// </summary>
public class DebugPanel : MonoBehaviour
{
    /// <summary>
    /// Scratch list that the Debug methods overwrite on every loop pass, so after a run it holds
    /// only the last grade and unit or type queried.
    /// </summary>
    public List<Exercise_ChoiseProblemObj> exercise_ChoiseProblemObjs;
    public ExplainData explainData;
    private ExamConstanData constanData;
    // Start is called before the first frame update
    void Start()
    {
        // Both calls only write to the log; the first scans word-book files, the second summarizes
        // IPA data.
        GetNoWordBook();
        GetNumber();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

   
    /// <summary>
    /// 获取文章addfian.json
    /// </summary>
    void GetPar()
    {
        // Sentence records are joined with '_' and each paragraph ends with an extra '_'. For
        // "a_b__c_d__", WriteFile trims the outer underscores and splits, giving lines a, b, an
        // empty line, c, d, so paragraphs come out separated by a blank line.
        string text = string.Empty;
        string path;
        var readerP = OperatingDB.Instance.db.ReadFullTable("MasterParagraphList");
        while (readerP.Read())
        {
            ////获取文章ID
            string paragraphID = readerP.GetString(readerP.GetOrdinal("id"));

            // Only rows whose id contains this substring are exported; all other rows are read and
            // skipped.
            if (paragraphID.Contains("PEP9A"))
            {
                ParagraphData.ParagraphObj paragraphObj = Data.FindParagraphData(paragraphID);

                // The list has exactly sentences.Count entries, so AudioList[j] pairs with
                // sentence j. Its first entry is the paragraph id itself, and the others increment
                // the id's two-digit suffix.
                List<string> AudioList = loadEssayAudioList(paragraphObj.id, 0, paragraphObj.sentences.Count);
                for (int j = 0; j < paragraphObj.sentences.Count; j++)
                {
                    // Tabs and newlines in the text become the literal sequences \t and \n, so
                    // each record stays on one line with its audio ID as the first tab-separated
                    // column.
                    text = text + AudioList[j] + "\t" + paragraphObj.sentences[j].Replace("\t", "\\t").Replace("\n", "\\n") + "_";
                    
                }
                text += "_";
            }
           
        }

        path = UnityEngine.Application.streamingAssetsPath;
        print(System.IO.Directory.Exists(path));
        // Creates the folder and an empty file when they are missing. File.Create returns an open
        // stream, and Dispose closes it before WriteFile opens the same path.
        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }
        if (!System.IO.File.Exists(path + "/par.txt"))
        {
            System.IO.File.Create(path + "/par.txt").Dispose();
        }
        WriteFile(path + "/par.txt", text);
        
    }
    /// <summary>
    /// Dialogue counterpart of GetPar. It uses the same '_' record and paragraph separators, adds a
    /// speaker column, and writes to dia.txt.
    /// </summary>
    void GetDia()
    {
        string text = string.Empty;
        string path;
        var readerP = OperatingDB.Instance.db.ReadFullTable("MasterDialogueList");
        while (readerP.Read())
        {
            ////获取文章ID
            string paragraphID = readerP.GetString(readerP.GetOrdinal("id"));

            if (paragraphID.Contains("PEP9A"))
            {
                DialogueObj dialogueObj = Data.FindDialogue(paragraphID);
                List<string> AudioList = loadEssayAudioList(dialogueObj.id, 0, dialogueObj.lines.Count);
                for (int j = 0; j < dialogueObj.lines.Count; j++)
                {
                    // lines[j].s is an index into the dialogue's speakers list, which turns each
                    // line into the record "audioId<TAB>speaker<TAB>text".
                    text = text + AudioList[j] + "\t"+dialogueObj.speakers[dialogueObj.lines[j].s] + "\t" + dialogueObj.lines[j].line.Replace("\t", "\\t").Replace("\n", "\\n") + "_";

                }
                text += "_";
            }

        }

        path = UnityEngine.Application.streamingAssetsPath;
        print(System.IO.Directory.Exists(path));
        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }
        if (!System.IO.File.Exists(path + "/dia.txt"))
        {
            System.IO.File.Create(path + "/dia.txt").Dispose();
        }
        WriteFile(path + "/dia.txt", text);

    }
    /// <summary>
    /// Turns the '_'-delimited string into file lines and overwrites fileName, so each run replaces
    /// the file's previous contents.
    /// </summary>
    void WriteFile(string fileName, string tex)
    {
       // Trimming removes only the leading and trailing separators. Doubled separators inside the
       // string still yield empty elements, and these become blank lines.
       string[] arry = tex.Trim(new char[] {'_'}).Split(new char[] {'_' });
       
        UnityEngine.Debug.Log(arry.Length);
        File.WriteAllLines(fileName, arry);
    }

    /// <summary>
    /// 选型题库
    /// </summary>
    /// <param name="grade">年级 7、8、9</param>
    public static List<Exercise_ChoiseProblemObj> GetExerciseChoiseProblems(string grade)
    {
        // The local list shadows the instance field of the same name; this static method returns a
        // fresh list and leaves the field untouched.
        List<Exercise_ChoiseProblemObj> exercise_ChoiseProblemObjs = new List<Exercise_ChoiseProblemObj>();
        // Selects rows whose grade column equals the given string, such as "7". Every column is
        // read with GetString, so each one is taken as text.
        var reader = OperatingDB.Instance.db.Select("MsarerChoiseProblemList", new string[] { "grade" }, new string[] { grade });
        while (reader.Read())
        {
            Exercise_ChoiseProblemObj choiseProblem = new Exercise_ChoiseProblemObj();
            choiseProblem.id = reader.GetString(reader.GetOrdinal("id"));
            choiseProblem.question = reader.GetString(reader.GetOrdinal("question"));
            choiseProblem.answer = reader.GetString(reader.GetOrdinal("answer"));
            choiseProblem.A = reader.GetString(reader.GetOrdinal("A"));
            choiseProblem.B = reader.GetString(reader.GetOrdinal("B"));
            choiseProblem.C = reader.GetString(reader.GetOrdinal("C"));
            choiseProblem.D = reader.GetString(reader.GetOrdinal("D"));
            choiseProblem.types = reader.GetString(reader.GetOrdinal("types"));
            exercise_ChoiseProblemObjs.Add(choiseProblem);
        }
        return exercise_ChoiseProblemObjs;
    }
    /// <summary>
    /// 给文章加中文翻译
    /// </summary>
    public void addchinese()
    {
        //文章
        ParagraphData P = Data.LoadMasterParagraphData();
        // Every paragraph is copied into m, and its chinese list is padded so the list has at
        // least as many entries as sentences. With 5 sentences and 3 translations, two empty
        // strings are appended; longer lists are left as they are.
        Debug.Log("总表文章数量" + P.paragraphlist.Count);
        ParagraphData m = new ParagraphData();
        m.paragraphlist = new List<ParagraphData.ParagraphObj>();
        for (int i = 0; i < P.paragraphlist.Count; i++)
        {
            if (P.paragraphlist[i].sentences.Count > P.paragraphlist[i].chinese.Count)
            {
                int count = P.paragraphlist[i].sentences.Count - P.paragraphlist[i].chinese.Count;
                for (int j = 0; j < count; j++)
                {
                    P.paragraphlist[i].chinese.Add("");
                }
            }
            m.paragraphlist.Add(P.paragraphlist[i]);
        }
        Debug.Log(m.paragraphlist.Count);

        string str = JsonUtility.ToJson(m, true);
        // Overwrites 1.json, the same output file as delePan, so whichever runs last decides its
        // content.
        File.WriteAllText(Application.streamingAssetsPath + "/1.json", str);
    }

    /// <summary>
    /// 删除一些范文
    /// </summary>
    public void delePan()
    {
        //文章
        ParagraphData P = Data.LoadMasterParagraphData();
        // Keeps only paragraphs whose id prefix is in lsit, renames them and writes them to
        // 1.json.
        Debug.Log("总表文章数量" + P.paragraphlist.Count);
        ParagraphData m = new ParagraphData();
        m.paragraphlist = new List<ParagraphData.ParagraphObj>();
        foreach (ParagraphData.ParagraphObj item in P.paragraphlist)
        {
            // Takes the first three characters as the prefix; Substring throws for an id shorter
            // than three characters.
            string id = item.id.Substring(0, 3);

            if (lsit.Contains(id))
            {
                // The id is changed on the loaded object itself, with "S0001" appended; for
                // example, an id "abc12" becomes "abc12S0001".
                item.id = item.id + "S0001";
                m.paragraphlist.Add(item);

            }
        }
        
        Debug.Log(m.paragraphlist.Count);

        string str = JsonUtility.ToJson(m, true);
        File.WriteAllText(Application.streamingAssetsPath + "/1.json", str);
    }

    /// <summary>
    /// 删除一些样句
    /// </summary>
    public void deleDra()
    {
        //对话（现在效果是一对一 聊天内容）
        DialogueData D = Data.LoadMasterDialogueList();
        // Same filter as delePan but over dialogues: matching ids get "DS0001" appended and the
        // result goes to 2.json.
        Debug.Log("总表文章数量" + D.dialoguelist.Count);
        DialogueData m = new DialogueData();
        m.dialoguelist = new List<DialogueObj>();
        foreach (DialogueObj item in D.dialoguelist)
        {

            string id = item.id.Substring(0, 3);

            if (lsit.Contains(id))
            {
                item.id = item.id + "DS0001";
                m.dialoguelist.Add(item);

            }
        }
  
        Debug.Log(m.dialoguelist.Count);

        string str = JsonUtility.ToJson(m, true);
        File.WriteAllText(Application.streamingAssetsPath + "/2.json", str);
    }
    /// <summary>
    /// Builds count audio IDs by reading the last two characters of startAudioID as a number and
    /// adding the index. With "X05", min 0 and count 3, the result is "X05", "X06", "X07". When min
    /// is 0 the start ID is added unchanged; otherwise the list begins at offset min and holds
    /// count − min IDs.
    /// </summary>
    public List<string> loadEssayAudioList(string startAudioID, int min, int count)
    {
        List<string> res = new List<string>();
        int j = min;
        if (min == 0)
        {
            res.Add(startAudioID);
            Debug.Log(startAudioID);
            j = 1;
        }
        string AdjustingStr = startAudioID.Remove(startAudioID.Length - 2);
        for (int i = j; i < count; i++)
        {
            string playid;
            // int.Parse throws if the last two characters are not digits, and Remove at the line
            // above throws for IDs shorter than two characters.
            int num = int.Parse(startAudioID.Substring(startAudioID.Length - 2)) + i;
            // Sums below 10 get a leading zero to keep two digits. Sums of 100 or more produce
            // three digits, so 98 + 3 gives "X101".
            if (num < 10)
            {
                playid = AdjustingStr + "0" + num;
            }
            else
            {
                playid = AdjustingStr + num;
            }
            Debug.Log(playid);
            res.Add(playid);
        }
        Debug.Log(res.Count);
        return res;
    }
    /// <summary>
    /// Loads one book into Data.bookWordData, then logs, for each of its units and for grades 7 to
    /// 9, how many choice problems Data returns, one "unit grade年级：count" line per pair.
    /// </summary>
    public void DebugGetExerciseChoiseProblems()
    {
        Data.LoadBookData("SCHOOL", "GER", 7);
        string str = "";
        foreach (var item in Data.bookWordData.units)
        {
            for (int i = 7; i < 10; i++)
            {
                exercise_ChoiseProblemObjs = Data.GetExerciseChoiseProblems(i.ToString(), item.unitname);
                Debug.Log(item.unitname + "   " + i + "  " + exercise_ChoiseProblemObjs.Count);
                str = str + item.unitname + "   " + i + "年级：" + exercise_ChoiseProblemObjs.Count + "\n";
            }
        }
        Debug.Log(str);
    }
    /// <summary>
    /// First collects the distinct values of the type column across grades 7 to 9, then logs the
    /// problem count for each type and grade pair.
    /// </summary>
    public void DebugExerciseChoiseProblems()
    {
        List<string> lscount = new List<string>();
        for (int i = 7; i < 10; i++)
        {
            var reader = OperatingDB.Instance.db.Select("MsarerChoiseProblemList", new string[] { "grade" }, new string[] { i.ToString() });
            while (reader.Read())
            {
                string ch = reader.GetString(reader.GetOrdinal("type"));
                if (!lscount.Contains(ch))
                {
                    lscount.Add(ch);
                }
            }
        }
        string str = "";
        foreach (var item in lscount)
        {
            for (int i = 7; i < 10; i++)
            {
                exercise_ChoiseProblemObjs = Data.GetExerciseChoiseProblems(i.ToString(), item);
                Debug.Log(item + "   " + i + "  " + exercise_ChoiseProblemObjs.Count);
                str = str + item + "   " + i + "年级：" + exercise_ChoiseProblemObjs.Count + "\n";
            }
        }
        Debug.Log(str);
    }
    /// <param name="gradeType">0小学 1中学</param>
    public void DebugGammarExerciseChoiseProblems(Constants.GradeType gradeType)
    {
       
        // Flattens the grammar tree into leaf names: a sub's sub2 entries when it has any,
        // otherwise the sub's own name. The grade is passed to Data as the enum's integer value in
        // string form.
        List<string> lscount = new List<string>();
        Data.grammarData = Data.LoadMsarerGrammarList(gradeType);
        foreach (var item in Data.grammarData.grammar)
        {
            foreach (var sun in item.sub)
            {
                if (sun.sub2.Count>0)
                {
                    foreach (var sub2 in sun.sub2)
                    {
                        lscount.Add(sub2);
                    }
                   
                }
                else
                {
                    lscount.Add(sun.name);
                }
                
            }
        }
        string str="";
        foreach (var item in lscount)
        {
            List<Grammar_ChoiseProblemObj> grammar_ChoiseProblemObjs = Data.GetGrammarChoiseProblemDatams(item, ((int)gradeType).ToString());
            str = str + item + "   " + grammar_ChoiseProblemObjs.Count +  "\n";
        }
        Debug.Log(str);
    }
    /// <summary>
    /// Finds primary grammar leaves that have no explanation entries under "0". For each of them it
    /// inserts the entries found under "1" as new MasterGrammarExplainList rows whose final value
    /// is '0'.
    /// </summary>
    public void DebugGammarGetGrammarExplainList()
    {
        List<string> lscount = new List<string>();
        Data.grammarData = Data.LoadMsarerGrammarList(Constants.GradeType.Primary);
        foreach (var item in Data.grammarData.grammar)
        {
            foreach (var sun in item.sub)
            {
                if (sun.sub2.Count > 0)
                {
                    foreach (var sub2 in sun.sub2)
                    {
                        lscount.Add(sub2);
                    }

                }
                else
                {
                    lscount.Add(sun.name);
                }

            }
        }
        string str = "";
        string NoStr = "";
        List<string> strings = new List<string>();
        foreach (var item in lscount)
        { 
            List<ExplainItem> grammar_ChoiseProblemObjs = Data.GetGrammarExplainList(item, "0");
            str = str + item + "   " + grammar_ChoiseProblemObjs.Count + "\n";
            if (grammar_ChoiseProblemObjs.Count ==0)
            {
                NoStr = NoStr + item + "\n";
                strings.Add(item);
            }
        }
        Debug.Log(str+"\n" +NoStr);
        foreach (var item in strings)
        {
            List<ExplainItem> explainItems = Data.GetGrammarExplainList(item,"1");
             for (int i = 0; i < explainItems.Count; i++)
                                                                {
                        // Every value is trimmed and wrapped in single quotes with embedded quotes
                        // doubled, forming SQL string literals. The values are passed by position
                        // with no column names, so this order decides which column each one fills.
                        OperatingDB.Instance.db.InsertInto("MasterGrammarExplainList", new string[] {
                            "'" + explainItems[i].page.Trim().Replace("'", "''") + "'",
                            "'" + explainItems[i].type.Trim().Replace("'", "''") + "'",
                            "'" + explainItems[i].content.Trim().Replace("'","''")  + "'",
                            "'" + explainItems[i].P.Trim().Replace("'", "''") + "'",
                            "'" + explainItems[i].A.Trim().Replace("'","''") + "'",
                            "'" + explainItems[i].AP.Trim().Replace("'", "''") + "'",
                            "'" + explainItems[i].B.Trim().Replace("'","''") + "'",
                            "'" + explainItems[i].BP.Trim().Replace("'", "''") + "'",
                            "'" + explainItems[i].C.Trim().Replace("'", "''") + "'",
                            "'" + explainItems[i].CP.Trim().Replace("'", "''") + "'",
                            "'" + explainItems[i].D.Trim().Replace("'", "''") + "'",
                            "'" + explainItems[i].DP.Trim().Replace("'", "''") + "'",
                            "'" + item.Replace("'", "''") + "'",
                            "'" + explainItems[i].answer.Trim().Replace("'", "''") + "'",
                            "'" + explainItems[i].analysis.Trim().Replace("'", "''") + "'",
                            "'" + explainItems[i].teacher.Trim().Replace("'", "''") + "'",
                    "'0'"
                                                                });
                                                            }
        }



    }
    /// <summary>
    /// Reads every non-.meta word book under Assets/GT/Database/Wordbooks. all collects distinct
    /// multi-word entries, all2 collects every distinct word, and all3 collects multi-word entries
    /// whose space-free form also exists as a word; "ice cream", for example, is listed when
    /// "icecream" is in all2.
    /// </summary>
    public void GetWord()
    {
        string img_path = Application.dataPath + "/GT/Database/Wordbooks/";
        Debug.Log(img_path);
        FileInfo[] images = null;
        if (Directory.Exists(img_path))
        {
            DirectoryInfo dir = new DirectoryInfo(img_path);
            images = dir.GetFiles("*", SearchOption.AllDirectories);

        }
        AllWord all = new AllWord();
        all.words = new List<string>();
        AllWord all2 = new AllWord();
        all2.words = new List<string>();
        AllWord all3 = new AllWord();
        all3.words = new List<string>();
        for (int i = 0; i < images.Length; i++)
        {
           if (!images[i].Name.EndsWith(".meta"))
            {
                Debug.Log("Name:" + images[i].Name.Replace(".json",""));
                BookWordData wordData = Tools.LoadJson<BookWordData>(img_path ,images[i].Name);
                foreach (var item in wordData.units)
                {

                    foreach (var item2 in item.words)
                    {
                        // Logs the file name whenever a unit contains either word exactly as
                        // written.
                        if (item2.Equals("phone") ||item2.Equals("telephone"))
                        {
                            Debug.Log("||:" + images[i].Name);
                        }
                        if (item2.ToLower().Equals("phone") && item2.ToLower().Equals("telephone"))
                        {
                            Debug.Log("&&:" + images[i].Name);
                        }
                        if (!all2.words.Contains(item2))
                        {
                            all2.words.Add(item2);
                        }
                        if (item2.Contains(" ")&&!all.words.Contains(item2))
                        {
                            all.words.Add(item2);
                        }
                    }
                }
           }
        }
        foreach (var item in all.words)
        {
            if (all2.words.Contains(item.Replace(" ", "")))
            {
                all3.words.Add(item);
            }
    

        }
        // Each list is saved to its own file: word.json, allword.json and tword.json.
        var json = JsonUtility.ToJson(all, true);
        File.WriteAllText(Application.streamingAssetsPath + "/word.json", json);
        json = JsonUtility.ToJson(all2, true);
        File.WriteAllText(Application.streamingAssetsPath + "/allword.json", json);
        json = JsonUtility.ToJson(all3, true);
        File.WriteAllText(Application.streamingAssetsPath + "/tword.json", json);
    }
    /// <summary>
    /// Logs the file, unit name and word count of every unit whose word list contains "pal", across
    /// all non-.meta files under a fixed external folder.
    /// </summary>
    public void GetNoWordBook()
    {
        string img_path = "G:\\UnityProjects\\Tools\\seltator.BooksAssetBundles\\trunk\\Assets\\Database\\Wordbooks";
        Debug.Log(img_path);
        // Starting with an empty array means a missing folder only logs 0 and the loop does
        // nothing.
        FileInfo[] images = new FileInfo[0];
        if (Directory.Exists(img_path))
        {
            DirectoryInfo dir = new DirectoryInfo(img_path);
            images = dir.GetFiles("*", SearchOption.AllDirectories);

        }
        Debug.Log(images.Length);
      
        for (int i = 0; i < images.Length; i++)
        {

           
                if (!images[i].Name.EndsWith(".meta"))
                {
                    BookWordData wordData = Tools.LoadJson<BookWordData>(img_path + "/", images[i].Name);
                    foreach (var item in wordData.units)
                    {
                        if (item.words.Contains("pal"))
                        {
                            Debug.Log(images[i].Name + " "+ item.unitname+" "+ item.words.Count);                           
                        }

                    }
                }
            
    
        }

    }
    /// <summary>
    /// Resets and shows the download panel under Canvas, then asks it to load one fixed paper. If
    /// either object is missing, the chained Find and GetComponent calls end in a
    /// NullReferenceException.
    /// </summary>
    public void OnExamButtonClicked()
    {
        Exam_DownLoadAssetsCtrl exam_DownLoadAssetsCtrl = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
        exam_DownLoadAssetsCtrl.InitSlider();
        exam_DownLoadAssetsCtrl.gameObject.SetActive(true);
        exam_DownLoadAssetsCtrl.LoadPaper("moniyi-2020-yinianji-written", 1, null);
    }
    /// <summary>
    /// 语法表格瘦身
    /// </summary>
    public  void AllGrammar(string pName)
    {
        // The TextAsset comes from Resources under Constants.pathDataFromResource; if the asset is
        // absent, the cast gives null and ToString throws.
        AllGrammar allGrammar = JsonUtility.FromJson<AllGrammar>((Resources.Load(Constants.pathDataFromResource + pName) as TextAsset).ToString());

        // Rebuilds flat rows, where blank cells mean "same as the row above", into a tree. A row
        // with Main starts a main node and its first sub; a row with only Sub adds a sub to the
        // last main; a row with only Sub2 adds to the last sub of the last main. Rows (A, a1, x),
        // ("", "", y), ("", a2, "") give A{a1[x, y], a2[]}.
        GrammarData grammarData = new GrammarData();
        grammarData.grammar = new List<GrammarData.GrammarMainObj>();
        foreach (var item in allGrammar.grammar)
        {

            // A row that sets Main always creates a sub node, even when Sub is empty, and that
            // sub's name is then empty.
            if (item.Main != "")
            {
                GrammarData.GrammarMainObj grammarMainObj = new GrammarData.GrammarMainObj();
                grammarMainObj.name = item.Main;
                grammarMainObj.sub = new List<GrammarData.GrammarSubObj>();
               grammarData.grammar.Add(grammarMainObj);

                 GrammarData.GrammarSubObj sub = new GrammarData.GrammarSubObj();
                sub.name = item.Sub;
                sub.sub2 = new List<string>();
                grammarMainObj.sub.Add(sub);

                if (item.Sub2 != "")
                {
                    sub.sub2.Add(item.Sub2);
                }
            }
            else if (item.Sub != "")
            {
                // This branch and the Sub2-only one index the last main node, so they throw unless
                // an earlier row has set Main.
                GrammarData.GrammarSubObj sub = new GrammarData.GrammarSubObj();
                sub.name = item.Sub;
                sub.sub2 = new List<string>();
                grammarData.grammar[grammarData.grammar.Count - 1].sub.Add(sub);
                if (item.Sub2 != "")
                {
                    sub.sub2.Add(item.Sub2);
                }
            }
            else if (item.Sub2 != "")
            {
                grammarData.grammar[grammarData.grammar.Count - 1].sub[grammarData.grammar[grammarData.grammar.Count - 1].sub.Count - 1].sub2.Add(item.Sub2);
            }
        }
        var json = JsonUtility.ToJson(grammarData, true);
        File.WriteAllText(Application.streamingAssetsPath + "/"+ pName + ".json", json);
    }
    /// <summary>
    /// 获取所有单词HH
    /// </summary>
    void getAllWord()
    {
        // Splits distinct words into those containing a space, hyphen or period (words.json) and
        // plain words (word1.json).
        var reader = OperatingDB.Instance.db.ReadFullTable("MasterWordList");
        AllWord all = new AllWord();
        all.words = new List<string>();
        AllWord all2 = new AllWord();
        all2.words = new List<string>();
        while (reader.Read())
        {
            string str = reader.GetString(reader.GetOrdinal("word"));
            if (str.Contains(" ") || str.Contains("-") || str.Contains("."))
            {
                if (!all2.words.Contains(str))
                {
                    all2.words.Add(str);
                }  
            
            }
            else
            {
                if (!all.words.Contains(str))
                {
                    all.words.Add(str);
                }
            }
         
          
        }
        // Both lists are sorted by length, shortest first; OrderBy is stable, so words of equal
        // length keep their table order.
        all2.words = all2.words.OrderBy(mo => mo.Length).ToList();
        all.words = all.words.OrderBy(mo => mo.Length).ToList();
       
        var json = JsonUtility.ToJson(all, true);
        File.WriteAllText(Application.streamingAssetsPath + "/word1.json", json);
        json = JsonUtility.ToJson(all2, true);
        File.WriteAllText(Application.streamingAssetsPath + "/words.json", json);
    }
    /// <summary>
    /// 所有句子
    /// </summary>
    void getAllSen()
    {
        // Collects every paragraph sentence and every dialogue line, without removing duplicates,
        // sorts them by length and writes them to juzi.json.
        var reader = OperatingDB.Instance.db.ReadFullTable("MasterParagraphList");
        AllWord all = new AllWord();
        all.words = new List<string>();
        while (reader.Read())
        {
            string str = reader.GetString(reader.GetOrdinal("id"));
            ParagraphData.ParagraphObj paragraphObj = Data.FindParagraphData(str);
            
            foreach (var item in paragraphObj.sentences)
            {
                all.words.Add(item);
            }
        }
        var reader2 = OperatingDB.Instance.db.ReadFullTable("MasterDialogueList");
        while (reader2.Read())
        {
            DialogueObj  dialogueObj = Data.FindDialogue(reader2.GetString(reader2.GetOrdinal("id")));
            foreach (var item in dialogueObj.lines)
            {
                all.words.Add(item.line);
            }
        }
        all.words = all.words.OrderBy(mo => mo.Length).ToList();
        var json = JsonUtility.ToJson(all, true);
        File.WriteAllText(Application.streamingAssetsPath + "/juzi.json", json);
    }
    /// <summary>
    /// 初始化语法树
    /// </summary>
    /// <param name="gradeType"></param>
    void InitGrammarTree(Constants.GradeType gradeType)
    {
        // Walks the tree up to four levels and gives each node with no children a tag from
        // getGrammarTag. A fourth-level node that has children of its own gets no tag.
        Data.grammarTreeData = Data.LoadMsarerGrammarTree(gradeType);
       
        foreach (var item in Data.grammarTreeData.grammar)
        {
            if (item.list != null && item.list.Count > 0)
            {
                foreach (var sub in item.list)
                {
                    if (sub.list != null && sub.list.Count > 0)
                    {
                        foreach (var sub2 in sub.list)
                        {
                            if (sub2.list != null && sub2.list.Count > 0)
                            {
                                foreach (var sub3 in sub2.list)
                                {
                                    if (sub3.list == null || sub3.list.Count<=0)
                                    {
                                        sub3.sub = getGrammarTag(sub3.name, gradeType);
                                    }
                                }
                            }
                            else
                            {
                                sub2.sub = getGrammarTag(sub2.name, gradeType);
                            }
                        }
                    }
                    else
                    {
                        sub.sub = getGrammarTag(sub.name,gradeType);
                    }
                }
            }
            else
            {
                item.sub = getGrammarTag(item.name, gradeType);
            }
            
        }
        // The output file name depends on the grade, so primary and middle-school trees are saved
        // separately.
        string path = "MsarerGrammarTreeList";
        if (gradeType==Constants.GradeType.Primary)
        {
            path = "MsarerPrimaryGrammarTreeList";
        }
        Tools.SaveData(UnityEngine.Application.streamingAssetsPath, "/" + path + ".json", Data.grammarTreeData);
    }
    /// <summary>
    /// Returns a 1-based position code for name: prefix, main index, sub index and, for sub2
    /// entries, a third index, each padded to two digits. The third sub2 of the second sub of the
    /// first main gives "GM01-02-03" ("PGM" for primary). A sub's own name matches only when it has
    /// no sub2 entries, the first match wins, and a name not found is logged and yields an empty
    /// string. The grammar list is reloaded into Data.grammarData on every call.
    /// </summary>
    private string getGrammarTag(string name, Constants.GradeType gradeType)
    {
        int a = 1;
        string c = "GM";
        if (gradeType == Constants.GradeType.Primary)
        {
            c = "PGM";
        }
        Data.grammarData = Data.LoadMsarerGrammarList(gradeType);
        foreach (var item in Data.grammarData.grammar)
        {
            int b = 1;
            foreach (var sub in item.sub)
            {
                if (sub.sub2.Count > 0)
                {
                    int d = 1;
                    foreach (var f in sub.sub2)
                    {

                        if (f == name)
                        {

                            return c + a.ToString("00") + "-" + b.ToString("00") + "-" + d.ToString("00");

                        }
                        d++;
                    }
                }
                else
                {
                    if (sub.name == name)
                    {

                        return c + a.ToString("00") + "-" + b.ToString("00");

                    }
                }

                b++;
            }
            a++;

        }
        Debug.Log("缺失：" + name + " " + c);
        return string.Empty;
    }
    /// <summary>
    /// Logs each IPA symbol on its own line, then each symbol's word count on its own line, with
    /// the total word count appended after the last count.
    /// </summary>
    void GetNumber()
    {
        Data.LoadIpaWordData("");
        string str = string.Empty;
        string txt = string.Empty;
        int count = 0;
        foreach (var item in Data.ipaWordData.ipawords)
        {
            str = str + item.ipa + "\n";
            txt = txt + item.words.Count + "\n";
                count = count + item.words.Count;
        }
        Debug.Log(str);
        Debug.Log(txt + count);
    }
   /// <summary>
   /// Id prefixes kept by delePan and deleDra. They are compared against an id's first three
   /// characters, so only three-character entries can match.
   /// </summary>
   List<string> lsit = new List<string>() { "WYA"};
}
/// <summary>
/// Wraps a word list in an object, because JsonUtility serializes objects and not a bare top-level
/// List.
/// </summary>
[Serializable]
public class AllWord
{
    public List<string> words;
}
/// <summary>
/// Shape of the flat grammar JSON read by AllGrammar; JsonUtility maps keys to these field names,
/// so they must match the file.
/// </summary>
[Serializable]
public class AllGrammar
{
    public List<Grammar> grammar;
    /// <summary>
    /// One flat row; an empty field means the value carries over from the rows above it.
    /// </summary>
    [Serializable]
    public class Grammar
    {
        public string Main;
        public string Sub;
        public string Sub2;
    }
}
