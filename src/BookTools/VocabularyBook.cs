/*
 * Builds per-unit word lists from book JSON files when the component starts. Start loads the word
 * asset bundle first, because InitTelraDexAudio looks each word up in
 * AssetbundleManager.WordBundle. InitBookData then parses each named book in order and passes it
 * to InitAIBook. InitAIBook walks every unit and word, adds words missing from the master list to
 * the database, copies audio for words absent from the bundle, and finally writes one indented
 * JSON file per book. An existing output file with the same book name is overwritten.
 */
using DevelopEngine;
using System.IO;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

namespace BookTools
{
    /// <summary>
    /// At start, reads StreamingAssets/book/&lt;name&gt;.json for each bookList entry and writes a
    /// per-unit word list to StreamingAssets/AiBook/&lt;name&gt;.json; words missing from MasterWordList
    /// are added to it, and their audio is copied from StreamingAssets/Audio to AiAudio.
    /// </summary>
    public class VocabularyBook : MonoBehaviour
    {
        public string[] bookList; //词库列表
        public List<BookData> bookDataList;
        void Start()
        {
            AssetbundleManager.LoadWordBundle();
            InitBookData();
        }
        private void InitBookData()
        {
            bookDataList = new List<BookData>();
            foreach (var item in bookList)
            {
                // ReadJson opens with FileMode.Open, so a missing book file throws here and the
                // books after it in bookList are not processed.
                BookData bookData = JsonUtility.FromJson<BookData>(ReadJson(Application.streamingAssetsPath + "/book/" + item + ".json"));
                bookDataList.Add(bookData);
                InitAIBook(bookData, item);
            }
        }
        private void InitAIBook(BookData bookData, string bookName)
        {
            AiBookData aiBookData = new AiBookData();
            aiBookData.units = new List<AiUnitData>();
            foreach (var item in bookData.list)
            {
                AiUnitData aiUnitData = new AiUnitData();
                aiUnitData.words = new List<string>();
                // unitname starts as null and only parts 1 and 2 set a prefix; concatenating null
                // gives an empty string, so part 1 unit 4 becomes "上Unit4" while part 3 unit 4
                // becomes "Unit4".
                if (bookData.part == 1)
                    aiUnitData.unitname = "上";
                if (bookData.part == 2)
                    aiUnitData.unitname = "下";
                aiUnitData.unitname = aiUnitData.unitname + "Unit" + item.unit;
                foreach (var item1 in item.list)
                {
                    // Only the stored copy is trimmed; the untrimmed word goes to the database
                    // check and the audio lookup.
                    aiUnitData.words.Add(item1.word.Trim());
                    InitTelraDex(item1);
                    InitTelraDexAudio(item1.word);
                }
                aiBookData.units.Add(aiUnitData);
            }

            // The second argument turns on pretty printing; paragraphids and dialogueids are never
            // filled here.
            var a = JsonUtility.ToJson(aiBookData, true);
            File.WriteAllText(Application.streamingAssetsPath + "/AiBook/" + bookName + ".json", a);
        }

        private void InitTelraDex(WordData_VOC word)
        {
            // Counts a word as missing when the entry returned for it does not have exactly the
            // same text, so differences in case or surrounding spaces also lead to an insert.
            if (Data.FindMasterWord(word.word).word != word.word)
            {
                // Values are positional: the word, an empty string, the sense, then three empty
                // strings. Each is a quoted SQL literal with single quotes doubled, so "don't" is
                // written as 'don''t'.
                DevelopEngine.MonoSingleton<OperatingDB>.Instance.db.InsertInto("MasterWordList",
                    new string[]
                    {
                        "'" + word.word.Replace("'", "''") + "'",
                        "''",
                        "'" + word.sense.Replace("'", "''") + "'",
                        "''", "''", "''"
                    });
                Debug.Log("addword:" + word.word);
            }
        }

        private void InitTelraDexAudio(string word)
        {
            // The bundle and the target file use the name after Tools.RemoveAudioSymbol, but the
            // source file under Audio uses the raw word.
            if (AssetbundleManager.WordBundle.LoadAsset<AudioClip>(Tools.RemoveAudioSymbol(word)) == null)
            {
                Debug.Log("MSound: " + word);

                if (File.Exists(Application.streamingAssetsPath + "/Audio/" + word + ".mp3"))
                {
                    // File.Copy without overwrite throws if the target exists, so an audio file
                    // already in AiAudio is kept and not replaced.
                    if (!File.Exists(Application.streamingAssetsPath + "/AiAudio/" + Tools.RemoveAudioSymbol(word) + ".mp3"))
                    {
                        File.Copy(Application.streamingAssetsPath + "/Audio/" + word + ".mp3", Application.streamingAssetsPath + "/AiAudio/" + Tools.RemoveAudioSymbol(word) + ".mp3");
                    }
                }
                else
                {
                    Debug.Log("拷贝缺失: " + word);
                }
            }
        }
        /// <summary>
        /// 读取json文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string ReadJson(string filePath)
        {
            string jsonStr = string.Empty;
            // FileShare.ReadWrite lets the file be read while another process has it open for
            // writing; the content is decoded as UTF-8.
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fs, Encoding.UTF8))
                {
                    jsonStr = sr.ReadToEnd().ToString();
                }
            }

            return jsonStr;
        }
    }

    [Serializable]
    public class BookData
    {
        /// <summary>
        /// 标识符id
        /// </summary>
        public string id;
        /// <summary>
        /// 词书部分 1：上2：下
        /// </summary>
        public int part;
        public List<UnitData> list;
    }

    [Serializable]
    public class UnitData
    {
        /// <summary>
        /// 单元
        /// </summary>
        public int unit;
        public List<WordData_VOC> list;
    }

    [Serializable]
    public class WordData_VOC
    {
        /// <summary>
        /// 单词
        /// </summary>
        public string word;
        /// <summary>
        /// 释义
        /// </summary>
        public string sense;
    }

    [Serializable]
    public class AiBookData
    {
        public List<AiUnitData> units;
    }

    [Serializable]
    public class AiUnitData
    {
        public string unitname;
        public List<string> words;
        public List<string> paragraphids;
        public List<string> dialogueids;
    }


}
