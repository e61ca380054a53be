/*
 * Keeps the speech scores for one dialogue in static lists indexed by line number, plus a list of
 * weak words. Init must run first, because it sizes every per-line list to the dialogue's line
 * count with zeros and blank entries. The Add and Get methods then overwrite or read by index, so
 * an index past the line count throws. Sentence entries hold the speaker, text, coloured text,
 * score and two clips; four separate lists hold the sub-scores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogueScoreCtrl
{
    public static List<float> wordGrade;
    public static List<float> fluencyOverall;
    public static List<float> accuracy;
    public static List<float> integrity;

    public static List<ScoreInfo> sentenceScoreInfos;
    public static List<ScoreInfo> wordScoreInfos;

    // fluencyOverall, accuracy, integrity
    public static void Init(DialogueObj dialogueObj)
    {
        // New lists are built on every call, so a previous run's scores are dropped rather than
        // appended to.
        wordGrade = new List<float>();
        fluencyOverall = new List<float>();
        accuracy = new List<float>();
        integrity = new List<float>();
        sentenceScoreInfos = new List<ScoreInfo>();
        for (int i = 0; i < dialogueObj.lines.Count; i++)
        {
            wordGrade.Add(0);
            fluencyOverall.Add(0);
            accuracy.Add(0);
            integrity.Add(0);
            // content_color starts empty, and GetSentenceScoreInfo treats an empty colour as a
            // line that was never read.
            sentenceScoreInfos.Add(new ScoreInfo { speakerID = dialogueObj.lines[i].s, content = dialogueObj.lines[i].line, content_color = "", score = 0, sentenceAudioID = "", audioClip = null, selfAudioClip = null });
        }
        wordScoreInfos = new List<ScoreInfo>();
    }

    public static void AddScore(float gra, float flu, float acc, float inte, int index)
    {
        // Values are overwritten, not summed, so scoring a line again keeps only the latest
        // result.
        wordGrade[index] = gra;
        fluencyOverall[index] = flu;
        accuracy[index] = acc;
        integrity[index] = inte;
    }

    public static void AddSentenceScoreInfo(string sentence_color, float score, int index)
    {
        sentenceScoreInfos[index].content_color = sentence_color;
        sentenceScoreInfos[index].score = score;
    }

    public static void AddSentenceSelfAudio(int index, AudioClip clip)
    {
        sentenceScoreInfos[index].selfAudioClip = clip;
    }

    public static void AddSentenceAudio(int index, AudioClip clip, string audioID)
    {
        sentenceScoreInfos[index].audioClip = clip;
        sentenceScoreInfos[index].sentenceAudioID = audioID;
    }

    public static void AddWordScoreInfo(string word, string word_color, float sc)
    {
        // Only words scoring at or below Constants.wordScoreMid are kept; a higher score returns
        // without recording anything.
        if (sc > Constants.wordScoreMid)
        {
            return;
        }
        // Words that are empty once symbols are removed and the rest is trimmed are skipped.
        if (Tools.RemoveSymbol(word).Trim() == "")
        {
            return;
        }
        ScoreInfo wsi = null;
        for (int i = 0; i < wordScoreInfos.Count; i++)
        {
            // Matching ignores case, so "Hello" and "hello" share one entry. A repeat replaces the
            // score with the latest value but keeps the first spelling and colour.
            if (wordScoreInfos[i].content.ToLower() == word.ToLower())
            {
                wsi = wordScoreInfos[i];
                break;
            }
        }
        if (wsi != null)
        {
            wsi.score = sc;
        }
        else
        {
            wordScoreInfos.Add(new ScoreInfo { content = word, content_color = word_color, score = sc });
        }
    }

    public static bool GetSentenceScoreInfo(int idx, out float score, out float _fs, out float _as, out float _is, out string color_str, out AudioClip clip)
    {
        // Returns true when the line has no coloured text, meaning it was never scored. The out
        // values still carry whatever is stored, which is 0 and a null clip for an unscored line.
        bool b = sentenceScoreInfos[idx].content_color == "";
        score = wordGrade[idx];
        _fs = fluencyOverall[idx];
        _as = accuracy[idx];
        _is = integrity[idx];
        color_str = sentenceScoreInfos[idx].content_color;
        clip = sentenceScoreInfos[idx].selfAudioClip;
        return b;
    }

    [Serializable]
    public class ScoreInfo
    {
        public int speakerID;
        public string content;
        public string content_color;
        public float score;
        public string sentenceAudioID;
        public AudioClip audioClip;
        public AudioClip selfAudioClip;
    }
}
