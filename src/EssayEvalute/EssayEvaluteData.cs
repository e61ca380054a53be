/*
 * Serializable classes that mirror an essay-scoring response. Response carries integer scores for
 * grammar, lexicon, origin, readability, topic and total, plus a comment. It also holds a
 * SocetItem score and criteria for each of those dimensions, and a list of Details entries with
 * their errors.
 */
namespace EssayEvalute
{
    /// <summary>
    /// Serializable marks these classes for Unity's serializer, which matches public fields by
    /// name.
    /// </summary>
    [System.Serializable]
    public class EssayEvaluteData
    {
        public Response response;

        [System.Serializable]
        public class Response
        {
            public int grammar_score;
            public int lexicon_score;
            public int origin_score;
            public int readability_score;
            public int topic_score;
            public int total_score;
            public string comment;
            /// <summary>
            /// Each Details entry holds an origin and a correct string together with the Error
            /// items found in it.
            /// </summary>
            public System.Collections.Generic.List<Details> details;
            public SocetItem grammar;
            public SocetItem lexicon;
            public SocetItem origin;
            public SocetItem readability;
            public SocetItem topic;
            public SocetItem total;
        }

        [System.Serializable]
        public class Details
        {
            public string origin;
            public string correct;
            public System.Collections.Generic.List<Error> errors;
        }

        [System.Serializable]
        public class Error
        {
            public string tgt_word;
            public string error_type;
            public string src_word;
            public Knowledge knowledge;
        }

        [System.Serializable]
        public class Knowledge
        {
            public string name;
            public string cause;
            public string desc;
        }

        [System.Serializable]
        public class SocetItem
        {
            public int score;
            public string criteria;
        }
    }
}
