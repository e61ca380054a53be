/*
 * Builds and fills SQLite tables from JSON content (words, paragraphs, dialogues, course grades,
 * explanations, choice problems, book times). Each Creat method loads one source, sometimes
 * creates its table first, then inserts one row per entry through InsertInto with positional
 * values. Every value is wrapped in single quotes, and text fields have embedded quotes doubled so
 * they stay inside their SQL literal. GetWord runs the other way, reading the MasterWordList table
 * back into Data.masterWords and writing it out as JSON. The paragraph, dialogue, explain and word
 * inserts target tables that no method here creates.
 */
using System.Collections.Generic;
using System.Data;
using UnityEngine;
using DevelopEngine;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

public class CreatSQL : MonoBehaviour
{
    /// <summary>
    /// Reloaded from GT/Database/MasterWordList.json at the start of UpdateWordTheme, GetWord and
    /// CreatWord, so no state carries over between those calls.
    /// </summary>
    private WordData masterWords;

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Creates CourseData, loads the "SCHOOL" course structure, and inserts one row per (book,
    /// grade) pair. Grades below 6 get gradeType '0' and the rest '1'. For example, a book whose
    /// grades are {5, 6} yields ('0', version, '5') and ('1', version, '6').
    /// </summary>
    static void CreatCourseData()
    {
        MonoSingleton<OperatingDB>.Instance.db.CreateTable("CourseData", new string[] { "gradeType", "version", "grades" },
          new string[] { "TEXT", "TEXT", "TEXT" });
        Data.LoadCourse("SCHOOL");
        foreach (CourseData.CoursesStruct.BookStruct book in Data.courseStruct.books)
        {
            foreach (int grade in book.grades)
            {
                if (grade < 6)
                {
                    MonoSingleton<OperatingDB>.Instance.db.InsertInto("CourseData",
                    new string[] { "'0'", "'" + book.version + "'", "'" + grade + "'" });
                }
                else
                {
                    MonoSingleton<OperatingDB>.Instance.db.InsertInto("CourseData",
                    new string[] { "'1'", "'" + book.version + "'", "'" + grade + "'" });
                }               
            }
        }
    }

    //写入数据
    private void UpdateWordTheme()
    {
        // Sets the theme column of the MasterWordList row whose word matches each JSON entry,
        // doubling quotes in both the theme and the word key.
        masterWords = Tools.LoadJson<WordData>(Application.dataPath + "/GT/Database/", "MasterWordList.json");
        foreach (WordData.WordObj wo in masterWords.wordlist)
        {
            MonoSingleton<OperatingDB>.Instance.db.UpdateInto("MasterWordList", new string[] { "theme" },
                new string[] { "'" + wo.theme.Replace("'", "''") + "'" }, "word", "'" + wo.word.Replace("'", "''") + "'");
        }
    }

    public void GetWord()
    {
        // The first pass only logs words that appear more than once in the JSON list. The words
        // list exists for that check and is not used afterwards.
        masterWords = Tools.LoadJson<WordData>(Application.dataPath + "/GT/Database/", "MasterWordList.json");
        List<string> words = new List<string>();
        foreach (WordData.WordObj word in masterWords.wordlist)
        {
            if (!words.Contains(word.word))
            {
                words.Add(word.word);
            }
            else
            {
                Debug.Log("重复：" + word.word);
            }
        }
        // The second pass reads every table row, logs repeated words, and appends any word that
        // Data.FindWord does not know to Data.masterWords.
        SqliteDataReader sqReader = MonoSingleton<OperatingDB>.Instance.db.ReadFullTable("MasterWordList");
        List<string> wordsData = new List<string>();
        while (sqReader.Read())
        {
            // Columns are looked up by name through GetOrdinal, so the column order of the table
            // does not matter here.
            string word = sqReader.GetString(sqReader.GetOrdinal("word"));
            if (!wordsData.Contains(word))
            {
                wordsData.Add(word);
            }
            else
            {
                Debug.Log("重复：" + word);
            }
            if (Data.FindWord(word) == null)
            {
                // The new entry takes IPA and c1 to c3 from the IPA, sense, sensetwo and
                // sensethree columns, sets s1 to empty, and leaves theme unset.
                WordData.WordObj wo = new WordData.WordObj();
                wo.word = word;
                wo.IPA = sqReader.GetString(sqReader.GetOrdinal("IPA"));
                wo.c1 = sqReader.GetString(sqReader.GetOrdinal("sense"));
                wo.c2 = sqReader.GetString(sqReader.GetOrdinal("sensetwo"));
                wo.c3 = sqReader.GetString(sqReader.GetOrdinal("sensethree"));
                wo.s1 = "";
                Data.masterWords.wordlist.Add(wo);
            }
        }
        // The count comes from this class's masterWords field, while the appended entries and the
        // JSON written below come from Data.masterWords.
        Debug.Log(masterWords.wordlist.Count + "  " + wordsData.Count);
        string json = JsonUtility.ToJson(Data.masterWords, true);
        // JsonUtility.ToJson with prettyPrint true writes indented JSON, replacing the whole file
        // under Application.dataPath.
        File.WriteAllText(Application.dataPath + "/GT/Resources/MasterWordList.json", json);
    }

    // Update is called once per frame
    void Update()
    {

    }

    //写入数据
    public void CreatWord()
    {
        masterWords = Tools.LoadJson<WordData>(Application.dataPath + "/GT/Database/", "MasterWordList.json");

        for (int i = 0; i < masterWords.wordlist.Count; i++)
        {
            WordData.WordObj wo = masterWords.wordlist[i];
            // Only words whose FindMasterWord result carries a different word are inserted, so
            // entries already known are skipped. The result is dereferenced directly, so
            // FindMasterWord has to return an object for every word.
            if (Data.FindMasterWord(wo.word).word != wo.word)
            {
                // Seven positional values in this order: word, IPA, c1, c2, c3, s1, theme.
                MonoSingleton<OperatingDB>.Instance.db.InsertInto("MasterWordList",
                            new string[] { "'" + wo.word.Replace("'", "''") + "'",
                                "'" + wo.IPA.Replace("'","''") + "'",
                                "'" + wo.c1.Replace("'","''") + "'",
                                "'" + wo.c2.Replace("'","''") + "'",
                                "'" + wo.c3.Replace("'","''") + "'",
                                "'" + wo.s1.Replace("'","''") + "'",
                                "'" + wo.theme.Replace("'","''") + "'"
                            });
            }

        }
    }

    public void CreatParagraph()
    {
        ParagraphData masterParagraph = Data.LoadMasterParagraphData();
        for (int i = 0; i < masterParagraph.paragraphlist.Count; i++)
        {
            string s = "";
            string c = "";
            // The loop stops one short of the last sentence so that "|" goes only between items.
            // For example, sentences A, B, C become "A|B|C". The chinese list is read at the same
            // indexes, so it needs at least as many entries as sentences.
            for (int j = 0; j < masterParagraph.paragraphlist[i].sentences.Count - 1; j++)
            {
                s += masterParagraph.paragraphlist[i].sentences[j] + "|";
                c += masterParagraph.paragraphlist[i].chinese[j] + "|";
            }
            // An empty sentences list makes this index -1, which throws.
            s += masterParagraph.paragraphlist[i].sentences[masterParagraph.paragraphlist[i].sentences.Count - 1];
            c += masterParagraph.paragraphlist[i].chinese[masterParagraph.paragraphlist[i].sentences.Count - 1];
            Debug.Log(s);
            // The id is quoted but its quotes are not doubled. The joined sentence and translation
            // strings are.
            MonoSingleton<OperatingDB>.Instance.db.InsertInto("MasterParagraphList",
                            new string[] {
                                "'"+masterParagraph.paragraphlist[i].id + "'",
                                "'" + s.Replace("'","''") + "'",
                                "'" + c.Replace("'","''") + "'",
                            });
        }
    }

    public void CreatDialogue()
    {
        DialogueData masterDialogue = Data.LoadMasterDialogueList();
        for (int i = 0; i < masterDialogue.dialoguelist.Count; i++)
        {
            string s = "";
            // Speakers are joined with "|" the same way as paragraph sentences. An empty speakers
            // list throws at the final index.
            for (int j = 0; j < masterDialogue.dialoguelist[i].speakers.Count - 1; j++)
            {
                s += masterDialogue.dialoguelist[i].speakers[j] + "|";
            }
            s += masterDialogue.dialoguelist[i].speakers[masterDialogue.dialoguelist[i].speakers.Count - 1];
            Debug.Log(s);

            string l = "";
            for (int j = 0; j < masterDialogue.dialoguelist[i].lines.Count - 1; j++)
            {
                // Each line is packed as s_line_chinese, and lines are separated by "|". For
                // example, lines ("1","Hi","x") and ("2","Bye","y") give "1_Hi_x|2_Bye_y".
                l += masterDialogue.dialoguelist[i].lines[j].s + "_" +
                    masterDialogue.dialoguelist[i].lines[j].line + "_" +
                    masterDialogue.dialoguelist[i].lines[j].chinese + "|";
            }
            l += masterDialogue.dialoguelist[i].lines[masterDialogue.dialoguelist[i].lines.Count - 1].s + "_" +
                    masterDialogue.dialoguelist[i].lines[masterDialogue.dialoguelist[i].lines.Count - 1].line + "_" +
                    masterDialogue.dialoguelist[i].lines[masterDialogue.dialoguelist[i].lines.Count - 1].chinese;
            // Three values per dialogue: the id, the joined speakers and the joined lines.
            MonoSingleton<OperatingDB>.Instance.db.InsertInto("MasterDialogueList",
                            new string[] {
                                "'"+masterDialogue.dialoguelist[i].id + "'",
                                "'" + s.Replace("'","''") + "'",
                                "'" + l.Replace("'","''") + "'",
                            });
        }
    }

    public void CreatChoiseProblem()
    {
        // The grade column is declared INTEGER, but the value is inserted below as quoted text.
        // SQLite's INTEGER affinity turns numeric text like '3' back into a number.
        MonoSingleton<OperatingDB>.Instance.db.CreateTable("MsarerChoiseProblemList", new string[] { "id", "type", "grade", "question", "answer", "A", "B", "C", "D", "types" },
        new string[] { "TEXT", "TEXT", "INTEGER", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT" });

        // Resources.Load returns null when the asset is missing. The null result then fails at
        // ToString before anything is inserted.
        SQLChoiseProblem msspelling = JsonUtility.FromJson<SQLChoiseProblem>((Resources.Load(Constants.pathDataFromResource + "MsarerChoiseProblemList") as TextAsset).ToString());
        for (int i = 0; i < msspelling.choiseproblemlist.Count; i++)
        {
            MonoSingleton<OperatingDB>.Instance.db.InsertInto("MsarerChoiseProblemList",
                          new string[] { "'"+msspelling.choiseproblemlist[i].id.Replace("'","''")+ "'",
                                "'" +msspelling.choiseproblemlist[i].type.Replace("'","''") +"'",
                                "'"+msspelling.choiseproblemlist[i].grade+"'",
                                "'" + msspelling.choiseproblemlist[i].question.Replace("'","''") +"'",
                                "'" + msspelling.choiseproblemlist[i].answer.Replace("'","''") +"'",
                                "'" + msspelling.choiseproblemlist[i].A.Replace("'","''") +"'",
                                "'" + msspelling.choiseproblemlist[i].B.Replace("'","''") +"'",
                                "'" + msspelling.choiseproblemlist[i].C.Replace("'","''") +"'",
                                "'" + msspelling.choiseproblemlist[i].D.Replace("'","''") +"'",
                                "'" + msspelling.choiseproblemlist[i].types.Replace("'","''") +"'" });
        }
    }

    public void CreatExplainList()
    {
        ExplainData ex_7 = Data.LoadMsarerExplainList();

        // Every entry gets the constant 'GER_7' as its last of 14 values. Quotes are doubled only
        // in content, A, B, C, CP and D. The other fields are inserted as they stand.
        for (int i = 0; i < ex_7.explainlist_7.Count; i++)
        {
            MonoSingleton<OperatingDB>.Instance.db.InsertInto("MsarerExplainList",
                            new string[] {"'"+ ex_7.explainlist_7[i].page+"'",
                                "'" +ex_7.explainlist_7[i].type +"'",
                                "'" + ex_7.explainlist_7[i].content.Replace("'","''") +"'",
                                "'" + ex_7.explainlist_7[i].P +"'",
                                "'" + ex_7.explainlist_7[i].A.Replace("'","''") +"'",
                                "'" + ex_7.explainlist_7[i].AP +"'",
                                "'" + ex_7.explainlist_7[i].B.Replace("'","''") +"'",
                                "'" + ex_7.explainlist_7[i].BP +"'",
                                "'" + ex_7.explainlist_7[i].C.Replace("'","''") +"'",
                                "'" + ex_7.explainlist_7[i].CP.Replace("'","''") +"'",
                                "'" + ex_7.explainlist_7[i].D.Replace("'","''") +"'",
                                "'" + ex_7.explainlist_7[i].DP +"'",
                                "'" + ex_7.explainlist_7[i].tag +"'",
                                "'GER_7'"
                            });
        }
    }

    public void CreatBookTimeList()
    {
        // Creates BookTimeData with bookname TEXT and time INTEGER. Each entry then becomes one
        // row.
        MonoSingleton<OperatingDB>.Instance.db.CreateTable("BookTimeData", new string[] { "bookname", "time" },
            new string[] { "TEXT", "INTEGER" });
        BookTimeData bookTimeData = Data.LoadTimeDate();
        for (int i = 0; i < bookTimeData.bookTimeList.Count; i++)
        {
            MonoSingleton<OperatingDB>.Instance.db.InsertInto("BookTimeData",
                            new string[] {"'" +bookTimeData.bookTimeList[i].book +"'",
                                "'" +bookTimeData.bookTimeList[i].time +"'",
                            });
        }
    }

    public void CreatGrammarExplainList()
    {
        // Every field is trimmed before its quotes are doubled, so a null field throws at Trim.
        // The row closes with the constant '0' as its 17th value.
        ExplainData explain = JsonUtility.FromJson<ExplainData>((Resources.Load(Constants.pathDataFromResource + "MasterGrammarExplainList") as TextAsset).ToString());
        for (int i = 0;i< explain.explainlist.Count;i++)
        {
            MonoSingleton<OperatingDB>.Instance.db.InsertInto("MasterGrammarExplainList",
                new string[] {"'"+ explain.explainlist[i].page.Trim().Replace("'","''")+"'",
                    "'" +explain.explainlist[i].type.Trim().Replace("'","''") +"'",
                    "'" + explain.explainlist[i].content.Trim().Replace("'","''") +"'",
                    "'" + explain.explainlist[i].P.Trim().Replace("'","''") +"'",
                    "'" + explain.explainlist[i].A.Trim().Replace("'","''") +"'",
                    "'" + explain.explainlist[i].AP.Trim().Replace("'","''") +"'",
                    "'" + explain.explainlist[i].B.Trim().Replace("'","''") +"'",
                    "'" + explain.explainlist[i].BP.Trim().Replace("'","''") +"'",
                    "'" + explain.explainlist[i].C.Trim().Replace("'","''") +"'",
                    "'" + explain.explainlist[i].CP.Trim().Replace("'","''") +"'",
                    "'" + explain.explainlist[i].D.Trim().Replace("'","''") +"'",
                    "'" + explain.explainlist[i].DP.Trim().Replace("'","''") +"'",
                    "'" + explain.explainlist[i].tag.Trim().Replace("'","''") +"'",
                    "'" + explain.explainlist[i].answer.Trim().Replace("'","''") + "'",
                    "'" + explain.explainlist[i].analysis.Trim().Replace("'","''") + "'",
                    "'" + explain.explainlist[i].teacher.Trim().Replace("'","''") + "'",
                    "'0'"
                });
        }
    }

    public void CreatGrammarChoiseProblem()
    {
        // Creates the grammar problem table with 11 TEXT columns and fills it from two lists in
        // the same JSON asset.
        MonoSingleton<OperatingDB>.Instance.db.CreateTable("MsarerGrammarChoiseProblemList", new string[] { "ID", "TYPE", "QUESTION", "ANSWER", "A", "B", "C", "D", "TAG", "gradetype", "analysis" },
        new string[] { "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT" });
        Grammar_ChoiseProblemData grammarData = JsonUtility.FromJson<Grammar_ChoiseProblemData>((Resources.Load(Constants.pathDataFromResource +"MsarerGrammarChoiseProblemList") as TextAsset).ToString());
        for (int i = 0; i < grammarData.choiseproblemlist.Count; i++)
        {
            // Only an active value of exactly "false" skips an entry. The comparison is
            // case-sensitive, so null, "False" or any other value still inserts.
            if (grammarData.choiseproblemlist[i].active != "false")
            {
                // The ID column is built from the trimmed TAG, "_" and the ID. For example, TAG "
                // past " with ID 3 becomes "past_3". The raw TAG is also stored again in the TAG
                // column. Entries from this list get gradetype '1' and an empty analysis.
                MonoSingleton<OperatingDB>.Instance.db.InsertInto("MsarerGrammarChoiseProblemList",
                    new string[] {"'" +grammarData.choiseproblemlist[i].TAG.Trim().Replace("'","''") +"_"+ grammarData.choiseproblemlist[i].ID +"'",
                    "'" + grammarData.choiseproblemlist[i].TYPE +"'",
                    "'" + grammarData.choiseproblemlist[i].QUESTION.Trim().Replace("'","''") +"'",
                    "'" + grammarData.choiseproblemlist[i].ANSWER.Trim().Replace("'","''") +"'",
                    "'" + grammarData.choiseproblemlist[i].A.Trim().Replace("'","''") +"'",
                    "'" + grammarData.choiseproblemlist[i].B.Trim().Replace("'","''") +"'",
                    "'" + grammarData.choiseproblemlist[i].C.Trim().Replace("'","''") +"'",
                    "'" + grammarData.choiseproblemlist[i].D.Trim().Replace("'","''") +"'",
                    "'" + grammarData.choiseproblemlist[i].TAG.Trim().Replace("'","''") +"'",
                    "'1'",
                    "''"
                });
            }
        }

        // Primary entries are built the same way but get gradetype '0' and keep their own trimmed
        // analysis.
        for (int i = 0;i< grammarData.primarychoiseproblemlist.Count;i++)
        {
            if (grammarData.primarychoiseproblemlist[i].active != "false")
            {
                MonoSingleton<OperatingDB>.Instance.db.InsertInto("MsarerGrammarChoiseProblemList",
                    new string[] {"'" +grammarData.primarychoiseproblemlist[i].TAG.Trim().Replace("'","''") +"_"+grammarData.primarychoiseproblemlist[i].ID +"'",
                    "'" + grammarData.primarychoiseproblemlist[i].TYPE +"'",
                    "'" + grammarData.primarychoiseproblemlist[i].QUESTION.Trim().Replace("'","''") +"'",
                    "'" + grammarData.primarychoiseproblemlist[i].ANSWER.Trim().Replace("'","''") +"'",
                    "'" + grammarData.primarychoiseproblemlist[i].A.Trim().Replace("'","''") +"'",
                    "'" + grammarData.primarychoiseproblemlist[i].B.Trim().Replace("'","''") +"'",
                    "'" + grammarData.primarychoiseproblemlist[i].C.Trim().Replace("'","''") +"'",
                    "'" + grammarData.primarychoiseproblemlist[i].D.Trim().Replace("'","''") +"'",
                    "'" + grammarData.primarychoiseproblemlist[i].TAG.Trim().Replace("'","''") +"'",
                    "'0'",
                    "'" + grammarData.primarychoiseproblemlist[i].analysis.Trim().Replace("'","''") +"'"
                });
            }
        }
    }

    void LoadMasterWordsData()
    {
    }
}


/// <summary>
/// Marked serializable so JsonUtility.FromJson can fill it from the choiseproblemlist JSON array.
/// Each object's keys must match these field names, and grade must be a number.
/// </summary>
[System.Serializable]
public class SQLChoiseProblem
{
    public List<ChoiseproblemObj> choiseproblemlist;

    [System.Serializable]
    public class ChoiseproblemObj
    {
        public string id;
        public string type;
        public int grade;
        public string question;
        public string answer;
        public string A;
        public string B;
        public string C;
        public string D;
        public string types;
    }
}
