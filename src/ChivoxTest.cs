/*
 * Audits loaded textbook data for words, audio clips and sprites that fail to resolve. It also
 * regenerates textbook, IPA and video-list JSON files from a database, from Resources assets or
 * from a folder scan, and totals audio and video durations. Most methods read the shared static
 * Data state (course, chosen version and grade, bookWordData) and AssetbundleManager.BookBundle,
 * so the matching book data and bundle must be loaded before they run. onTestClicked and
 * GetALLBookTime do that loading themselves. Results go to the Unity log or to JSON and text files
 * under streamingAssetsPath or Application.dataPath. Start runs IpaAudio, which reads the word
 * groups that JsonSet writes and downloads missing word audio synchronously.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Text;
using TMPro;
using System.Text.RegularExpressions;
using System.Linq;
using static TextBookWordData;

/// <summary>
/// Methods keep their working state mostly in the shared static Data, Tools and AssetbundleManager,
/// so running one can change the course, version, grade or loaded bundle that the next one sees.
/// </summary>
public class ChivoxTest : MonoBehaviour
{
    /// <summary>
    /// Its text is the version key for the database query and for the SCHOOL_&lt;version&gt; file
    /// names in onGetBookButtonClicked, SortUnit and getBook.
    /// </summary>
    public InputField versionInputField;
    int index;

    /// <summary>
    /// Rebuilt by GetGerTime. The keys GM01, GM02 and onward follow the order of
    /// Data.grammarData.grammar, and each value lists the explanation names looked up for that key.
    /// </summary>
    public Dictionary<string, List<string>> nameDic;
    private void Start()
    {
        // Runs the IPA word audio check, including any blocking downloads, as soon as the
        // component starts.
        IpaAudio();
    }
    /// <summary>
    /// Fixed word list that only FindMissingWordsInMasterlists audits.
    /// </summary>
    public string[] wors = new string[] {
        "甜甜腻腻","黏糊糊","水灵灵",
    };

    public void onTestClicked()
    {
        Debug.Log("Test start.");

        // Both bundles and the book data must be in place first, because the checks below read
        // Data.bookWordData and load clips from AssetbundleManager.BookBundle. The book bundle
        // name is courseid_version_grade, e.g. SCHOOL_JJA_7.
        AssetbundleManager.LoadWordBundle();
        AssetbundleManager.LoadBookBundle(Data.courseObj.courseid + "_" + Data.courseObj.chosenversion + "_" + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);
        Data.LoadBookData(Data.courseObj.courseid, Data.courseObj.chosenversion, Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);

        FindMissingWordsInMasterlist();
        FindMissingAudioAndImage();
        FindEssyaAudio();
        FinDialoguedAudio();

        Debug.Log("Test end.");
    }

    /// <summary>
    /// Logs the words of wors whose master-list entry does not carry the identical word, joined
    /// with '_'. The counter starts at 1 and goes up by one for each such word.
    /// </summary>
    void FindMissingWordsInMasterlists()
    {
            
        int a = 1;
        string error = "";
        foreach (var w in wors)
        {

            var md = Data.FindMasterWord(w);
            if (md.word!=w)
            {
                a++;
                error += w+"_";
            }
        }
        Debug.Log("W"+a +":"+error);
        
    }

    /// <summary>
    /// Flattens every unit's words in unit order, duplicates included, and logs each word that
    /// Data.FindMasterWord does not resolve to the identical string. Two misses log, for example,
    /// "W" + "cat_dog_".
    /// </summary>
    void FindMissingWordsInMasterlist()
    {
        List<string> spellwords = new List<string>();
        foreach (var un in Data.bookWordData.units)
        {
            foreach (var w in un.words)
            {
                spellwords.Add(w);
            }
        }

        int a = 1;
        string error = "";
        foreach (var w in spellwords)
        {

            var md = Data.FindMasterWord(w);
            if (md.word!=w)
            {
                error += w+"_";
            }
            a++;
        }
        Debug.Log("W"+error);
        
    }
    /// <summary>
    /// Loads the sprite and audio for every word of every unit, with Data.currentUnit set to the
    /// unit's position first. It collects the words whose audio clip is null; sprite results are
    /// not checked.
    /// </summary>
    void FindMissingAudioAndImage()
    {
        List<string> words=new List<string>();
        int unitIndex = 0;
        string errorstring = "";
        foreach (var un in Data.bookWordData.units)
        {
            Data.currentUnit = unitIndex;
            foreach (var w in un.words)
            {
               
                
                Tools.LoadWordSprite(w);

                var clip = Tools.LoadWordAudio(w);
                if (clip == null)
                {
                    errorstring += w+"_";
                }

            } 
            unitIndex++;
        }

        Debug.Log ("[MSound]"+errorstring);

        
        string path= Application.streamingAssetsPath;

      

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);

        }

        if (!File.Exists(path + "wordAudio.txt"))
        {
            File.Create(path + "wordAudio.txt");
        }

        // WriteFile overwrites the target with one missing word per line.
        WriteFile(path + "/wordAudio.txt",errorstring);

    }

    void WriteFile(string fileName, string tex)
    {
        // Splitting on '_' puts each word on its own line. The trailing separator yields a final
        // empty line, e.g. "cat_dog_" becomes "cat", "dog", "".
        string[] data = tex.Split('_');
        File.WriteAllLines(fileName, data);
    }

    /// <summary>
    /// Checks the clips of every paragraph listed by the units, in sorted id order. Paragraphs
    /// absent from the master table are logged and skipped, and LoadAudio logs each clip name it
    /// cannot find.
    /// </summary>
    void FindEssyaAudio()
    {

        List<string> essayIDs = new List<string>(); 
        foreach (var u in Data.bookWordData.units)
        {
        
            foreach (var p in u.paragraphids)
            {
                essayIDs.Add(p);
            }
            
        }

        essayIDs.Sort();

       
        foreach (var pid in essayIDs)
        {
            var p = Data.FindParagraphData(pid);
            if (p == null)
            {
                
                Debug.Log("文章总表缺失：" + pid);

                continue;
            }

            try
            {
                // Versions outside Constants.oldCouresrList use four-digit clip suffixes and
                // listed versions use two-digit ones; one clip is expected per sentence.
                if (!Constants.oldCouresrList.Contains(Data.courseObj.chosenversion))
                {
                    loadBBCEssayAudioList(p.id, 0, p.sentences.Count);
                }
                else
                {
                    loadEssayAudioList(p.id, 0, p.sentences.Count);
                }


            }
            catch (System.Exception)
            {

                // A suffix that is not numeric, or any other failure while building the clip
                // names, is reported with the same missing-table message.
                Debug.Log("文章总表缺失："+pid);
                continue;
            }
           
          
           
        }
    }

    /// <summary>
    /// Runs the same check as FindEssyaAudio for dialogues, expecting one clip per line. A dialogue
    /// that cannot be read fails inside the try and is logged.
    /// </summary>
    void FinDialoguedAudio()
    {

        List<string> dialogueIDs = new List<string>();
        foreach (var u in Data.bookWordData.units)
        {
            foreach (var p in u.dialogueids)
            {
                dialogueIDs.Add(p);
            }

        }

        dialogueIDs.Sort();

        foreach (var pid in dialogueIDs)
        {
            var d = Data.FindDialogue(pid);

            try
            {

                if (!Constants.oldCouresrList.Contains(Data.courseObj.chosenversion))
                {
                    loadBBCEssayAudioList(d.id, 0, d.lines.Count);
                }
                else
                {
                    loadEssayAudioList(d.id, 0, d.lines.Count);
                }
            }
            catch (System.Exception)
            {

                Debug.Log("对话总表缺失："+pid);

                continue;
            }
          



        }
    }

    /// <summary>
    /// Loads a clip by asset name from the current book bundle and logs the name under the
    /// [MSoundID] tag when the bundle has no such clip. The null is still returned, and callers add
    /// it to their lists.
    /// </summary>
    public AudioClip LoadAudio(string id)
    {
        var clip = AssetbundleManager.BookBundle.LoadAsset<AudioClip>(id);
        if (clip == null)
            Debug.Log("[MSoundID]" + id);
        return clip;
        
    }
    /// <summary>
    /// Derives clip names from the start id by adding an offset to its last two digits. With
    /// startAudioID "P0103", min 0 and count 3 it loads P0103, then P0104 and P0105. Ids below 10
    /// get a leading zero, and larger ones are appended as they are. When min is above 0 the start
    /// clip itself is not loaded and offsets begin at min.
    /// </summary>
    public List<AudioClip> loadEssayAudioList(string startAudioID, int min, int count)
    {

        List<AudioClip> aList = new List<AudioClip>();
        int f = min;
        if (min == 0)
        {
            aList.Add(LoadAudio(startAudioID));
            f = 1;
        }
        // The prefix keeps everything but the two-character suffix; an id shorter than two
        // characters throws here.
        string rName = startAudioID.Remove(startAudioID.Length - 2);

        for (; f < count; f++)
        {
            string audioName = "";
            int id = int.Parse(startAudioID.Substring(startAudioID.Length - 2)) + f;
            if (id < 10)
            {
                audioName = rName + "0" + id;
            }
            else
            {
                audioName = rName + id;
            }
            aList.Add(LoadAudio(audioName));
        }

        return aList;
    }
    /// <summary>
    /// Four-digit variant: "ESS0012" with min 0 and count 3 gives ESS0012, ESS0013 and ESS0014,
    /// each offset number formatted back to four digits with leading zeros.
    /// </summary>
    public List<AudioClip> loadBBCEssayAudioList(string startAudioID, int min, int count)
    {
        List<AudioClip> aList = new List<AudioClip>();
        int f = min;


        if (min == 0)
        {
            aList.Add(LoadAudio(startAudioID));
            f = 1;
        }
        string rName = startAudioID.Remove(startAudioID.Length - 4);

        for (; f < count; f++)
        {
            string audioName = "";
            int id = int.Parse(startAudioID.Substring(startAudioID.Length - 4)) + f;

            // The "0000" format pads to four digits but does not truncate, so an id past 9999
            // yields a five-digit suffix.
            audioName = rName + id.ToString("0000");
            aList.Add(LoadAudio(audioName));
        }

        return aList;
    }


    /// <summary>
    /// Rebuilds a textbook word list from the basicModule_book_word_version rows whose version
    /// matches the input text. Word ids are grouped into units by their unit number, and repeats
    /// within a unit are dropped.
    /// </summary>
    public void onGetBookButtonClicked()
    {
        var textBookdata = new TextBookWordData();
        textBookdata.units = new List<UnitWordStruct>();

        var reader = OperatingDB.Instance.db.Select("basicModule_book_word_version", new string[] { "version" }, new string[] { versionInputField.text });
        while (reader.Read())
        {
            string word = reader.GetString(reader.GetOrdinal("word_id"));
            int unit = reader.GetInt32(reader.GetOrdinal("unit"));

            // A unit name is a fixed one-character prefix, then "Unit", then the number; SortUnit
            // relies on this by cutting off the first five characters.
            var unitS = "上Unit" + unit;
            var d = textBookdata.FindUnit(unitS);
            // When FindUnit finds no unit it returns null, so reading d.words throws. The catch
            // then creates the unit with empty lists and adds this first word, and later rows for
            // the same unit take the try path.
            try
            {
                if (!d.words.Contains(word))
                {
                    d.words.Add(word);
                }
            }
            catch (System.Exception)
            {

                Debug.Log("null");
                d = new UnitWordStruct();
                d.unitname = unitS;
                d.paragraphids = new List<string>();
                d.dialogueids = new List<string>();
                d.words = new List<string>();
               

                textBookdata.units.Add(d);
                if (!d.words.Contains(word))
                    {
                        d.words.Add(word);
                    }
               
            }


          
            
        }

        SortUnit(textBookdata);
    }

    public void SortUnit(TextBookWordData bookStruct)
    {
        // Sorts by the number after the first five characters. For the prefix plus "Unit12" that
        // is "12", so units come out numerically as 1, 2, …, 10 rather than in text order.
        bookStruct.units.Sort((u1, u2) => int.Parse(u1.unitname.Substring(5, u1.unitname.Length - 5)).CompareTo(int.Parse(u2.unitname.Substring(5, u2.unitname.Length - 5))));

        string str = JsonUtility.ToJson(bookStruct,true);
        // Overwrites SCHOOL_<version>.json in streamingAssetsPath.
        File.WriteAllText(Application.streamingAssetsPath + "/SCHOOL" + "_" + versionInputField.text + ".json", str);
    }
    /// <summary>
    /// Copies a textbook JSON from Resources, keeping only units whose name has at least four
    /// characters, and writes it to streamingAssetsPath under the same SCHOOL_&lt;version&gt; name.
    /// </summary>
    public void getBook()
    {

        string file = ("SCHOOL" + "_" + versionInputField.text);


        var path = Constants.pathWordDataFromResource + file;
        Debug.Log("book path:"+path);
        TextAsset j = (Resources.Load(path)) as TextAsset;
        TextBookWordData book = JsonUtility.FromJson<TextBookWordData>(j.ToString());
        var textBookdata = new TextBookWordData();
        textBookdata.units = new List<UnitWordStruct>();

        foreach (var b in book.units)
        {
            if (b.unitname.Length >= 4)
            {
                textBookdata.units.Add(b);
            }
        }

        // The replacement runs on the whole serialized text, so the fixed label becomes "Unit" in
        // unit names and in any other value that contains it.
        string str = JsonUtility.ToJson(textBookdata,true).Replace("单元", "Unit");

        File.WriteAllText(Application.streamingAssetsPath + "/SCHOOL" + "_" + versionInputField.text + ".json", str);

    }

    /// <summary>
    /// Builds time.json. It holds one average recording time per SCHOOL book of the levels
    /// GetBookObjs returns, then the summed video seconds per unit of the GER_3 and GER_7 books.
    /// </summary>
    public void GetALLBookTime()
    {
        BookTimeData timeData = new BookTimeData();
        timeData.bookTimeList = new List<TextBookTimeData>();
        AssetbundleManager.Init();
        // Levels 0, 1, 3 and 4 are queried; 2 is skipped.
        for (int o = 0; o < 5; o++)
        {
            if (o == 2) continue;
            List<BookObj> bookList = Data.GetBookObjs(o.ToString());

            foreach (var bookInfos in bookList)
            {
                // The order matters: LoadBookData takes the version and grade chosen on
                // Data.courseObj, so the course, version and grade must be set before it runs.
                Data.LoadCourse("SCHOOL");
                Tools.ChangeVersion(bookInfos.version);
                Data.RefreshVersion();
                Tools.ChangeGrade(int.Parse(bookInfos.grades));
                Data.LoadBookData(Data.courseObj.courseid, Data.courseObj.chosenversion, Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade);

                // Each entry is named SCHOOL_<version>_<grades> and holds GetBookTime's rounded
                // average.
                var upTime = new TextBookTimeData("SCHOOL" + "_" + bookInfos.version + "_" + bookInfos.grades, GetBookTime());

                timeData.bookTimeList.Add(upTime);
            }
        }

        AssetbundleManager.LoadBookBundle("SCHOOL" + "_GER_3");
        var home = Data.LoadBookData("SCHOOL" + "_GER_3");

        int i = 0;
        // Sums the lengths of each unit's VI-type exercises, loaded as video clips from the GER_3
        // bundle. Entries are named by unit position, e.g. SCHOOL_GER_3_0, and Convert.ToInt32
        // rounds the seconds.
        foreach (var unit in home.units)
        {
            var data = Data.GetExercise(unit.unitname, "GER_3");

            var time = 0f;
            foreach (var exer in data)
            {
                if (exer.type == "VI")
                {
                    var clip = AssetbundleManager.BookBundle.LoadAsset<UnityEngine.Video.VideoClip>(exer.content);
                    time += (float)clip.length;
                }
            }

            var timeD = new TextBookTimeData("SCHOOL" + "_GER_3_" + i, Convert.ToInt32(time));

            timeData.bookTimeList.Add(timeD);

            i++;
        }


        i = 0;
        var middle = Data.LoadBookData("SCHOOL" + "_GER_7");
        AssetbundleManager.LoadBookBundle("SCHOOL" + "_GER_7");
        foreach (var unit in middle.units)
        {
            var data = Data.GetExercise(unit.unitname, "GER_7");

            var time = 0f;
            foreach (var exer in data)
            {
                // A video that fails to load here is logged by its content name and skipped, so
                // the run does not stop.
                try
                {
                    if (exer.type == "VI")
                    {
                        var clip = AssetbundleManager.BookBundle.LoadAsset<UnityEngine.Video.VideoClip>(exer.content);
                        time += (float)clip.length;
                    }
                }
                catch (System.Exception)
                {
                    Debug.Log(exer.content);
                }

            }

            var timeD = new TextBookTimeData("SCHOOL" + "_GER_7_" + i, Convert.ToInt32(time));

            timeData.bookTimeList.Add(timeD);

            i++;
        }
        string str = JsonUtility.ToJson(timeData,true);

        // Overwrites time.json in streamingAssetsPath with every collected entry.
        File.WriteAllText(Application.streamingAssetsPath + "/time.json", str);

    }

    /// <summary>
    /// Totals the explanation video seconds of each junior-high grammar group. It logs one
    /// key:seconds line per group, followed by the grand total.
    /// </summary>
    public void GetGerTime()
    {
        Data.grammarData = Data.LoadMsarerGrammarList(Constants.GradeType.JuniorHigh);

        nameDic = new Dictionary<string, List<string>>();
        int i = 1;
        foreach (GrammarData.GrammarMainObj grammarMainObj in Data.grammarData.grammar)
        {
            List<string> names = new List<string>();
            foreach (var g in grammarMainObj.sub)
            {
                // A sub-topic that has second-level entries contributes those entries; otherwise
                // its own name is used.
                if (g.sub2.Count > 0)
                {
                    foreach (var s in g.sub2)
                    {
                        names.Add(s);


                    }
                }
                else
                {
                    names.Add(g.name);
                }
            }

            nameDic.Add("GM" + i.ToString("00"), names);
            i++;
        }

        string infos = "";
        float timeA = 0;
        foreach (var de in nameDic.Keys)
        {
            // Each group's videos come from a bundle named by its key, e.g. GM01, loaded before
            // that group's explanations are read.
            AssetbundleManager.LoadBookBundle(de);
            float timeB = 0;
            foreach (var name in nameDic[de])
            {
                var data = Data.GetGrammarExplainList(name, "1");

             
                foreach (var item in data)
                {
                    try
                    {
                        if (item.type == "VI")
                        {
                            var clip = AssetbundleManager.BookBundle.LoadAsset<UnityEngine.Video.VideoClip>(item.content);
                            timeB += (float)clip.length;
                        
                        }
                    }
                    catch (System.Exception)
                    {
                        Debug.Log(item.content);
                    }
                  
                }
            }
            infos += de + ":" + timeB + "\n";
            timeA += timeB;
        }

        Debug.Log(infos+"\n"+timeA);
        


    }

    /// <summary>
    /// Averages Tools.GetRecordTime over every dialogue line and paragraph sentence of the loaded
    /// book. For example, 10 items totalling 25 give 2.5, which Convert.ToInt32 rounds to the even
    /// value 2. An empty book returns 0.
    /// </summary>
    public float GetBookTime()
    {
        List<string> dialogueids = new List<string>();
        List<string> paragraphids = new List<string>();
        float time = 0;
        float num = 0;
    
        foreach (var u in Data.bookWordData.units)
        {
            foreach (var p in u.paragraphids)
            {
                paragraphids.Add(p);
            }

            foreach (var d in u.dialogueids)
            {
                dialogueids.Add(d);
            }

        }

       

        foreach (var did in dialogueids)
        {
            var d = Data.FindDialogue(did);
            // A record whose id is null is treated as not found: it is logged and left out of both
            // the sum and the count.
            if (d.id==null)
            {
                Debug.Log("【null】"+did);
                continue;
            }
            foreach (var line in d.lines)
            {
                time += Tools.GetRecordTime(line.line);
                num += 1;
            }
        }

        foreach (var pid in paragraphids)
        {

            var p = Data.FindParagraphData(pid);
            if (p.id==null)
            {
                Debug.Log("【null】" + pid);
                continue;
            }

            foreach (var s in p.sentences)
            {
                time += Tools.GetRecordTime(s);
                num += 1;

            }

        }
        if (num>0)
        {
            return Convert.ToInt32(time / num);  
        }
        else
        {
            return 0;
        }

    }

    /// <summary>
    /// Rebuilds the master list from the MasterWordList rows that have a non-empty ipa. For each
    /// IPA chart key it then lists the words whose IPA contains that key's symbol. The groups go to
    /// Ipasortedwords.json under Application.dataPath/GT/Resources/Database, the resource IpaAudio
    /// loads.
    /// </summary>
    public void JsonSet()
    {
        IpaWordData ipaWorddata = new IpaWordData();
        ipaWorddata.ipawords = new List<IpaWordData.IpaWordsObj>();
       var reader = OperatingDB.Instance.db.ReadFullTable("MasterWordList");
        // This replaces the shared master word list held in Data.
        Data.masterWords.wordlist = new List<WordData.WordObj>();
       while (reader.Read())
       {
            var ipa = reader.GetString(reader.GetOrdinal("ipa"));
            if (ipa != null&& ipa != "")
            {
                string word = reader.GetString(reader.GetOrdinal("word"));
                
                var m = new WordData.WordObj();
                m.IPA = ipa;
                m.word = word;
                Data.masterWords.wordlist.Add(m);
            }
        
       }
        Debug.Log(Data.masterWords.wordlist.Count);

        foreach (string key in Constants.cs_ipaChart.Keys)
        {
            IpaWordData.IpaWordsObj ipawordsobj = new IpaWordData.IpaWordsObj();
            ipawordsobj.ipa = key;
            ipawordsobj.words = new List<string>();

            string ipa = Constants.cs_ipaChart[key];
            Debug.Log( ipa+"  "+ipa.Length);

            foreach (var md in Data.masterWords.wordlist)
            {

                var value = md.IPA;
                if (value.Contains(ipa))
                {
                    // For a one-character symbol, a word whose IPA holds any of these
                    // two-character sounds is skipped, even if the symbol also appears on its own.
                    // For example, the symbol ɪ is not matched by an IPA containing aɪ.
                    if (ipa.Length == 1 && (value.Contains("eɪ") || value.Contains("aɪ") || value.Contains("ɔɪ") || value.Contains("aʊ") || value.Contains("əʊ") || value.Contains("ɪə") || value.Contains("eə") || value.Contains("ʊə") || value.Contains("tʃ") || value.Contains("dʒ")))
                    {

                    }
                    else
                    {
                        ipawordsobj.words.Add(md.word);
                    }
                 
                }
            }

            ipaWorddata.ipawords.Add(ipawordsobj);
        }


        string str = JsonUtility.ToJson(ipaWorddata,true);
        File.WriteAllText(Application.dataPath + "/GT/Resources/Database/" + "Ipasortedwords" + ".json", str);
        Debug.Log("更新完成");
    }

    /// <summary>
    /// For every word in the IPA groups, checks the word bundle for audio and downloads each
    /// missing word to streamingAssetsPath/&lt;word&gt;.mp3, one request at a time. The group sizes
    /// and the missing list are logged.
    /// </summary>
    public void IpaAudio()
    {
        AssetbundleManager.LoadWordBundle();
        var ipawords = JsonUtility.FromJson<IpaWordData>(((Resources.Load("Database/Ipasortedwords") as TextAsset)).ToString());

        string error = "";
        foreach (var iw in ipawords.ipawords)
        {
            foreach (var w in iw.words)
            {
                var audio=Tools.LoadWordAudio(w);
                if (audio==null)
                {
                    error += w + "_";
                    DownloadMP3AndSave(w, Application.streamingAssetsPath + "/"+w+".mp3");
                }
            }

            Debug.Log(iw.words.Count);
        }
      


        Debug.Log("[MSound]" + error);

    }

    /// <summary>
    /// 下载音频写入缓冲区保存文件
    /// </summary>
    /// <param name="word"></param>
    /// <param name="savePath"></param>
    public void DownloadMP3AndSave(string word,string savePath)
    {
        // The request uses the word with audio symbols removed by Tools.RemoveAudioSymbol, while
        // the saved file keeps the path built from the original word.
        string file = Tools.RemoveAudioSymbol(word);

        UnityEngine.Networking.UnityWebRequest webRequest = UnityEngine.Networking.UnityWebRequest.Get("https://audio.example/media/Audio/" + file + ".mp3");
        Debug.Log("获取单词音频：" + word);

            
            

        // 发送请求并等待响应
        webRequest.SendWebRequest();
        // Spins until the request completes, so the call blocks the calling thread for the whole
        // download.
        while (!webRequest.isDone)
        {
        }

        if (webRequest.result == UnityEngine.Networking.UnityWebRequest.Result.Success)
        {
            if (webRequest.error != null)
            {
                Debug.Log("下载失败：" + word);
                return;
            }

            byte[] audioData = webRequest.downloadHandler.data;
            if (audioData != null && audioData.Length > 0)
            {
                // Only bodies that start like an MP3 are written; anything else is logged as a
                // failed download.
                if (IsValidMP3(audioData))
                {

                    SaveMP3File(audioData, savePath);
                }
                else
                {
                    Debug.Log("下载失败：" + word);
                    return;
                }
              
            }
            else
            {
                Debug.Log("下载失败：" + word);
            }
        }
        else
        {
            Debug.Log("下载失败：" + word);
        }
    }

    /// <summary>
    /// Creates the target folder when it is absent and overwrites any existing file.
    /// </summary>
    void SaveMP3File(byte[] audioData, string savePath)
    {

        string directory = Path.GetDirectoryName(savePath);
      
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);

        }

        File.WriteAllBytes(savePath, audioData);

        Debug.Log("音频已保存为 MP3: " + savePath);
    }



    bool IsValidMP3(byte[] data)
    {
        // Buffers under three bytes are rejected before indexing, because the ID3 test reads
        // data[2].
        if (data == null || data.Length < 3)
            return false;

        // MP3 Header 0xFF 表示同步位
        // 0x49, 0x44, 0x33 是 ID3v2 标签开头
        // 0xFF, 0xFB 是常见帧起始
        return    (data[0] == 0x49 && data[1] == 0x44 && data[2] == 0x33) // ID3
               || (data[0] == 0xFF && (data[1] & 0xE0) == 0xE0);          // Frame sync (MP3 body)
    }



    /// <summary>
    /// For JJA grades 7 to 9, copies each unit's words, paragraph ids and dialogue ids without
    /// repeats, logging each repeat with its grade. It writes SCHOOL_JJA_&lt;grade&gt;.json and
    /// does not copy the videos list.
    /// </summary>
    public void SetBook()
    {
        for (int i = 7; i < 10; i++)
        {
            Data.LoadBookData("SCHOOL", "JJA", i);
            var richTextBookdata = new TextBookWordData();
            richTextBookdata.units = new List<UnitWordStruct>();
            foreach (var unit in Data.bookWordData.units)
            {
                var p = new TextBookWordData.UnitWordStruct();
                p.unitname = unit.unitname;
                p.paragraphids = new List<string>();
                p.dialogueids = new List<string>();
                p.words = new List<string>();


                foreach (var w in unit.words)
                {
                    if (!p.words.Contains(w))
                    {
                        p.words.Add(w);
                        
                    }
                    else
                    {
                        Debug.Log(i + "    " + w);
                    }
                }

                foreach (var p1 in unit.paragraphids)
                {
                    if (!p.paragraphids.Contains(p1))
                    {
                        p.paragraphids.Add(p1);
                    }
                    else
                    {
                        Debug.Log(i + "    " + p1);
                    }
                }

                foreach (var d1 in unit.dialogueids)
                {
                    if (!p.dialogueids.Contains(d1))
                    {
                        p.dialogueids.Add(d1);

                    }
                    else
                    {
                        Debug.Log(i + "    " + d1);
                    }

                }


                richTextBookdata.units.Add(p);
            }


            string str = JsonUtility.ToJson(richTextBookdata,true);
            File.WriteAllText(Application.streamingAssetsPath + "/SCHOOL" + "_" + "JJA" + "_" + i + ".json", str);
        }

    }

    /// <summary>
    /// Builds unit video lists from two folder scans. Files named with '&amp;' create units named
    /// by getPathName, and files without '&amp;' join the unit of their lesson pair. Files in the
    /// second folder join by the lesson number in their name.
    /// </summary>
    public void SetVideoBook()
    {
        var textBookdata = new TextBookWordData ();
        textBookdata.units = new List<UnitWordStruct>();
        string path = "E:/user/2024/6/新概念视频/新概念视频/";

        Debug.Log(path);

        FileInfo[] files = null;
        if (Directory.Exists(path))
        {
            DirectoryInfo direction = new DirectoryInfo(path);
            files = direction.GetFiles("*", SearchOption.AllDirectories);
        }

        // This pass must run first: only it creates units, and the later passes add straight to
        // the unit they find.
        for (int i = 0; i < files.Length; i++)
        {
            string name = Path.GetFileNameWithoutExtension(files[i].Name);
            if (name.Contains("&"))
            {
                string pName = getPathName(name);
                var u = textBookdata.FindUnit(pName);
                if (u==null)
                {
                    u = new UnitWordStruct();
                    u.videos = new List<string>();
                    u.unitname = pName;
                    textBookdata.units.Add(u);
                }
                u.videos.Add(name);
            }




        }


        for (int i = 0; i < files.Length; i++)
        {
            string name = Path.GetFileNameWithoutExtension(files[i].Name);
            if (!name.Contains("&"))
            {
                string pName = getPathName(name);
                var u = textBookdata.FindUnit(pName);

                u.videos.Add(name);
            }

        }



        path = "E:/user/2024/6/新概念视频/新概念 新版课程同步动画/";
        Debug.Log(path);

        files = null;
        if (Directory.Exists(path))
        {
            DirectoryInfo direction = new DirectoryInfo(path);
            files = direction.GetFiles("*", SearchOption.AllDirectories);
        }

        for (int i = 0; i < files.Length; i++)
        {
            string name = Path.GetFileNameWithoutExtension(files[i].Name);
            // Characters 1 to 3 of the name are read as the lesson number. For example, "X012..."
            // gives Lesson11&12.
            int index = int.Parse(name.Substring(1,3));
            if (index % 2 == 0) index--;
            string wName = "Lesson"+index+"&"+(index+1);
            var u = textBookdata.FindUnit(wName);

            u.videos.Add(name);







        }

        // Sorts by the part before '&', e.g. Lesson1 from Lesson1&2, using the OrderByAlphaNumeric
        // extension.
        textBookdata.units = (textBookdata.units.OrderByAlphaNumeric(a => a.unitname.Split('&')[0])).ToList();



         string str = JsonUtility.ToJson(textBookdata,true);
        File.WriteAllText(Application.streamingAssetsPath + "/SCHOOL" + "_" + "NCV_1" + ".json", str);
    }

    /// <summary>
    /// Keeps only ASCII letters, digits and '&amp;' from the name, then maps a single lesson to its
    /// odd-even pair: "Lesson 4" becomes Lesson4 and then Lesson3&amp;4, and "Lesson 7" becomes
    /// Lesson7&amp;8. Names containing '&amp;' are only filtered. If the rest is not a number, the
    /// error is logged and the filtered text is returned.
    /// </summary>
    public string getPathName(string pName)
    {
        String regEx = "[a-zA-Z0-9&]";
        String res = string.Empty;
        MatchCollection m = Regex.Matches(pName, regEx);

        for (int j = 0; j < m.Count; j++)
        {
            res += m[j].Value;
        }

        Debug.Log (pName);
        try
        {
            if (!pName.Contains("&"))
            {
                int index = int.Parse(res.Replace("Lesson", ""));
                if (index % 2 == 0)
                {
                    res =  "Lesson" + (index-1)+"&"+index;

                }
                else
                {
                    res = "Lesson" + index + "&" + (index+1);
                }
            }
        }
        catch (System.Exception)
        {

            Debug.LogError(pName);
        }
     

        Debug.Log(pName+"   "+res);
        return res;

    }
    /// <summary>
    /// Reorders each NCV 1 unit's seven videos into fixed slots: slot 0 takes the video at position
    /// 6, and slots 1 to 6 take the videos containing each marker text. Units without exactly seven
    /// videos are logged and keep an empty list, and any unit with a slot left null is reported as
    /// lost. The result overwrites SCHOOL_NCV_1.json, the name SetVideoBook writes.
    /// </summary>
    public void sort()
    {
        Data.LoadBookData("SCHOOL", "NCV", 1);

        var textBookdata = new TextBookWordData();
        textBookdata.units = new List<UnitWordStruct>();
        foreach (var unit in Data.bookWordData.units)
        {
            var p = new TextBookWordData.UnitWordStruct();
            p.unitname = unit.unitname;
            p.videos = new List<string>();
            if (unit.videos.Count!=7)
            {
                Debug.Log(unit.unitname);

            }
            else
            {
                string[] strs = new string[7];
                for (int i = 0; i < unit.videos.Count; i++)
                {
                    // A video can fill more than one slot, and a later match overwrites an earlier
                    // one in the same slot.
                    if (i==6)
                    {
                        strs[0] = unit.videos[i];
                    }
                    if (unit.videos[i].Contains("预习"))
                    {
                        strs[1] = unit.videos[i];
                    }
                    if (unit.videos[i].Contains("单词讲解"))
                    {
                        strs[2] = unit.videos[i];
                    }
                    if (unit.videos[i].Contains("课文讲解"))
                    {
                        strs[3] = unit.videos[i];
                    }
                    if (unit.videos[i].Contains("语法讲解"))
                    {
                        strs[4] = unit.videos[i];
                    }
                    if (unit.videos[i].Contains("单词句型讲解"))
                    {
                        strs[5] = unit.videos[i];
                    }
                    if (unit.videos[i].Contains("知识拓展"))
                    {
                        strs[6] = unit.videos[i];
                    }

                }

                p.videos.AddRange(strs);
            }


            textBookdata.units.Add(p);
        }

        foreach (var u in textBookdata.units)
        {
            if (u.videos.Contains("") || u.videos.Contains(null))
            {
                Debug.Log("丢失："+u.unitname);

            }
        }

        string str = JsonUtility.ToJson(textBookdata,true);
        File.WriteAllText(Application.streamingAssetsPath + "/SCHOOL" + "_" + "NCV_1" + ".json", str);
    }
}

/// <summary>
/// One time.json entry: a book or unit name and its time value.
/// </summary>
[Serializable]
public class TextBookTimeData
{
    public string book;
    public float time;

    public TextBookTimeData(string book,float time)
    {
        this.book = book;
        this.time = time;
    }

}

/// <summary>
/// Root object serialized to time.json.
/// </summary>
[Serializable]
public class BookTimeData
{
    public List<TextBookTimeData> bookTimeList;
}






/// <summary>
/// Textbook content as units with their word, paragraph, dialogue and video lists, read and written
/// as JSON through JsonUtility.
/// </summary>
[Serializable]
public class TextBookWordData
{
    public List<UnitWordStruct> units;
    /// <summary>
    /// Matches the name exactly and returns null when no unit matches. onGetBookButtonClicked and
    /// SetVideoBook rely on that null to create units.
    /// </summary>
    public UnitWordStruct FindUnit(string name)
    {
       return  units.Find(u =>u.unitname == name);
    }

    /// <summary>
    /// Returns the first unit, in list order, whose name contains the text.
    /// </summary>
    public UnitWordStruct FindContainsUnit(string name)
    {
        return units.Find(u =>u.unitname.Contains(name));
    }

    [Serializable]
    public class UnitWordStruct
    {
        public string unitname;
        public List<string> words;
        public List<string> paragraphids;
        public List<string> dialogueids;
        public List<string> videos;

    }
}
