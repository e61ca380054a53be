using System.Collections.Generic;

/// <summary>
/// One sentence of a WitRead article as the server sends it: its paragraph, text, translation, kind
/// ("EX" marks a read-aloud sentence), audio, and the score the reading got.
/// </summary>
[System.Serializable]
public class EssayData
{
    public int id;
    public int paragraph;
    public string content;
    public string content_mean;
    public string content_type;
    public string audio;
    public int score;
}

/// <summary>
/// An article being studied: its id, the stage, its paragraphs, its questions by paragraph, the
/// answers saved per question (1 right, 0 wrong, -1 not answered) and the stage's score.
/// </summary>
public class WTR_Essay
{
    public string Id;
    public KeyLink link;
    public ABReader.MyUI.ParagData Pars;
    public Dictionary<int, List<WTR_Que>> Ques;
    public List<int> SaveQue;
    public int Score;
}

/// <summary>
/// One question: its id (-1 for a read-aloud entry, whose audio is Video), paragraph, question and
/// answers (texts, or addresses of audio or images), the right one and the one chosen.
/// </summary>
public class WTR_Que
{
    public int Id;
    public int Pa;
    public string Video;
    public string que;
    public List<string> answers;
    public string correctAnswer;
    public string selectAnswer;
    public Anstype _quetype;
    public Anstype _anstype;
}

namespace ABReader.MyUI
{
    /// <summary>
    /// The paragraphs of an article: sentences by paragraph, the paragraph order, scores, audio and
    /// the answer sheet entries.
    /// </summary>
    public class ParagData
    {
        public Dictionary<int, List<EssayData>> Sens;
        public List<int> Pas;
        public Dictionary<int, int> Score;
        public Dictionary<int, string> Audio;
        public Dictionary<int, string> Sheet;
    }

    /// <summary>
    /// A question of a stage as the server sends it; right_answer is "option+text".
    /// </summary>
    [System.Serializable]
    public class QueData
    {
        public int id;
        public string question_title;
        public string right_answer;
        public string error_answer1;
        public string error_answer2;
        public string error_answer3;
        public int question_paragraph;
    }

    /// <summary>
    /// The audio of a paragraph.
    /// </summary>
    [System.Serializable]
    public class MediaData
    {
        public int paragraph;
        public string audio;
    }

    [System.Serializable]
    public class LearnResult
    {
        public List<EssayData> content;
        public List<QueData> question;
        public List<MediaData> media;
    }

    [System.Serializable]
    public class LearnBody
    {
        public LearnResult result;
    }

    /// <summary>
    /// The content of one stage of an article: code 200 when found.
    /// </summary>
    [System.Serializable]
    public class LearnLink
    {
        public int code;
        public string info;
        public LearnBody data;
    }

    /// <summary>
    /// What a finished stage saves: the article number, the score and grade, the answers
    /// (usersel, as JSON), when and how long, and which earlier stage it follows.
    /// </summary>
    public class DataSave
    {
        public string number;
        public string score;
        public string grade;
        public string usersel;
        public string timestamp;
        public int spendTime;
        public string before;
    }
}
