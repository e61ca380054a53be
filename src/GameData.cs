/*
 * Game session data and game records. GameData holds class and section timing, an attempt count
 * and the word, paragraph and dialogue content for a session. The other types carry per-sentence
 * scores, study plan entries, game scores and mistakes, several of them wrapped in a web response
 * with a code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameData
{
    public int unitindex; // Editor里的index
    public float classtime;// 上课时间，单位分钟
    public float sectiontime;// 每段时间，单位秒
    public int attempts; // 本节课一共练习了多少次

    public List<WordBankData.WordBankObj> wordlist;
    /// <summary>
    /// Paragraphs and dialogues are keyed by string, so a lookup needs the exact key, and each key
    /// holds at most one entry.
    /// </summary>
    public Dictionary<string, ParagraphData.ParagraphObj> paragraphdict;
    public Dictionary<string, DialogueObj> dialoguedict;
}

public class Game : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

[Serializable]
public class SentenceScoreList
{
    public List<SentenceScoreListStruct> scoreList;
}
[Serializable]
public class SentenceScoreListStruct
{
    public int idx;
    public float score;
    /// <summary>
    /// Sets the sentence index and its score together, so entries can be added to a score list in
    /// one call.
    /// </summary>
    public SentenceScoreListStruct(int idx, float score)
    {
        this.idx = idx;
        this.score = score;
    }
}

[Serializable]
public class GamePlanData
{
    public int studyDate;
    public string courseID;
    public string unitID;
    public string titleID;
    public string gameName;
    public int Idx;
    public int rate;
    /// <summary>
    /// Per-sentence scores for this plan entry, each pairing an idx with its score.
    /// </summary>
    public List<SentenceScoreListStruct> scoreList;
    public float timestamp;
}

/// <summary>
/// The response puts code at the top level and the list of plan entries under data.res.
/// </summary>
[Serializable]
public class GamePlanDataWeb
{
    [Serializable]
    public class GamePlanDataWebStruct
    {
        public List<GamePlanData> res;
    }
    public int code;
    public GamePlanDataWebStruct data;
}

[Serializable]
public class GameScoreData
{
    public List<GameScoreDataStruct> result;
}

[Serializable]
public class GameScoreDataStruct
{
    public string gameName;
    public int gameLevel;
    public float gameMaxTime;
    public float gameMinTime;
    public float avgComTime;
    public float spendTime;
    public float gameScore;
}

[Serializable]
public class GameScoreDataWeb
{
    public GameScoreData data;
}

[Serializable]
public class MistakesData
{
    public string courseID;
    public string unitID;
    public string titleID;
    public int type;
    public int mold;
    public int score;
    public string prcTs;
    public string gameID;
    public string scoreItem;
    public int serialNumber;
}

[Serializable]
public class WebMistakesData
{
    public int code;
    public MistakesDataList data;
}
[Serializable]
public class MistakesDataList
{
    public List<MistakesData> result;
}
