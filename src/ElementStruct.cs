/*
 * Per-element practice results: separate listening, reading and speaking scores with attempt
 * counts and score histories, wrapped in a response that carries code, info and the element list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ElementData
{
    public string index;
    public ElementType type;
    public float listeningScore;
    public float readingScore;
    public float speakingScore;
    public float totalScore;
    public int attemptListening;
    public int attemptReading;
    public int attemptSpeaking;
    public string firsttime;
    public List<float> listListeningScore;
    public List<float> listSpeakingScore;
    public List<float> listReadingScore;
    public List<float> listTotalScore;
    /// <summary>
    /// Defaults to 1 when the object is created with new.
    /// </summary>
    public int style = 1;
}

[Serializable]
public class ElementListData
{
    [Serializable]
    public class ElementDataObj
    {
        public List<ElementData> elementList;
    }

    public string code;
    public string info;
    public ElementDataObj data;
}
