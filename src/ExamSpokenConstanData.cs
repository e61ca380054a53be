/*
 * Spoken exam paper: topics hold reference images with their accepted answers, and problems. Each
 * problem can keep the user's recorded audio bytes and score beside its right answers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ExamSpokenConstanData
{
    [Serializable]
    public class SpokenTopicsData {
        [Serializable]
        public class ImageData
        {
            public string image;
            public List<string> answers;
        }
        [Serializable]
        public class ProblemData
        {
            public string id;
            public string title_id;
            public string title;
            public string type;
            public string answer_image;
            public List<string> right_answers;
            /// <summary>
            /// score, selfScore and title_score are strings, so any arithmetic first needs them
            /// parsed.
            /// </summary>
            public string score;
            public string selfScore;
            public bool isDo;
            /// <summary>
            /// selfAudio holds raw audio bytes in memory, while user_audio is only a string.
            /// </summary>
            public byte[] selfAudio;
            public string title_score;
            public string user_audio;
        }
        public string serial;
        public string problem_desc;
        public string topic_id;
        public string analyzes;
        public List<ImageData> image;
        public List<ProblemData> problem_list;
    }
    public string test_level;
    public string test_type;
    public string paper_id;
    public float time;
    public List<SpokenTopicsData> topics;
}
