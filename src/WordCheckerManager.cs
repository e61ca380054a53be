/*
 * Builds, holds and scores one word or sentence quiz as static state shared by the whole program.
 * One of the three builders (Init with lists, InitExpain or InitMistakes) creates a fresh
 * WordCheckerData with book id, pattern and timestamp, turns each input into a typed question
 * through CraeteQuestion, and appends the questions grouped by type. CraeteQuestion looks words up
 * with Data.FindMasterWord and draws distractors from Data.GetRandomWordObjs, labelling options A
 * to D with CreateOption. The Init overload that takes an existing WordCheckerData loads a stored
 * quiz instead. EndChecker runs after answers and speaking scores are written into the questions,
 * and averages them into checkerData.score.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class WordCheckerManager
{
    /// <summary>
    /// These lists are static and are only ever appended to by the builders here, so entries from
    /// earlier builds stay alongside new ones.
    /// </summary>
    public static List<string> wordToChi = new List<string>();
    public static List<string> wordToEng = new List<string>();
    public static List<string> audioToWord = new List<string>();
    public static List<SentenceData> audioToSentence = new List<SentenceData>();
    public static List<string> speakToWord = new List<string>();
    public static List<SentenceData> speakToSentence = new List<SentenceData>();
    /// <summary>
    /// Set false by every builder, and to the caller's value when an existing quiz is loaded.
    /// </summary>
    public static bool isLookAnswer;
    public static WordCheckerData checkerData;

    public static int questionIndex;

    private static WordCheckerQuestionCtrl currentQuestion;
    /// <summary>
    /// Setting a new question first calls CancelSelect on the previous one, so only the latest is
    /// selected; the assigned value must not be null because Select is called on it.
    /// </summary>
    public static WordCheckerQuestionCtrl CurrentQuestion
    {
        get { return currentQuestion; }
        set
        {
            if (currentQuestion != null)
            {
                currentQuestion.CancelSelect();
            }
            currentQuestion = value;
            currentQuestion.Select();
        }
    }

    /// <summary>
    /// books must hold at least one entry, since element 0 is read and rewritten. Each word or
    /// sentence yields at most one question, and one is dropped when CraeteQuestion returns null.
    /// </summary>
    public static void Init(List<string> wordList, List<string> books, List<string> speakwords, List<SentenceData> sentences)
    {
        isLookAnswer = false;
        checkerData = new WordCheckerData();
        checkerData.time= Tools.GetTimeStamp(true);
        checkerData.bookID = books;

        // bookID refers to the caller's books list, not a copy, so the unit and the suffix chosen
        // by Data.isBefore are written into the caller's first element as well.
        if (Data.isBefore)
        {
            checkerData.bookID[0] = books[0] + "_" + Data.currentUnit + "_前测";
        }
        else
        {
            checkerData.bookID[0] = books[0] + "_" + Data.currentUnit + "_后测";
        }
        checkerData.paper_bookid = checkerData.bookID[0];
        checkerData.pattern = "1";

        checkerData.questionInfos = new List<WordCheckerData.WordQuestion>();
        List<WordCheckerData.WordQuestion> zoreList = new List<WordCheckerData.WordQuestion>();
        List<WordCheckerData.WordQuestion> firstList = new List<WordCheckerData.WordQuestion>();
        List<WordCheckerData.WordQuestion> secondList = new List<WordCheckerData.WordQuestion>();
        List<WordCheckerData.WordQuestion> thirdList = new List<WordCheckerData.WordQuestion>();
        List<WordCheckerData.WordQuestion> forthList = new List<WordCheckerData.WordQuestion>();
        List<WordCheckerData.WordQuestion> fifthList = new List<WordCheckerData.WordQuestion>();


        // In game, words alternate by index: for 5 words, indices 0, 2 and 4 become type 1
        // questions, and 1 and 3 become type 2 only when Director.keyboardEnter is set. Otherwise
        // they are skipped entirely and never reach wordToEng.
        if (Director.inGame)
        {
            for (int i = 0; i < wordList.Count; i++)
            {
                if (i % 2 == 0)
                {
                    wordToChi.Add(wordList[i]);
                    WordCheckerData.WordQuestion temp = CraeteQuestion(wordList[i], 1);
                    if (temp != null)
                    {
                        firstList.Add(temp);
                    }
                }
                //第二题      中文转英文
                else if (i % 2 == 1 && Director.keyboardEnter)
                {
                    wordToEng.Add(wordList[i]);
                    WordCheckerData.WordQuestion temp = CraeteQuestion(wordList[i], 2);
                    if (temp != null)
                    {
                        secondList.Add(temp);
                    }
                }
            }

            // For sentences, even indices become type 3 only with keyboardEnter, while odd indices
            // always become type 5.
            for (int i = 0; i < sentences.Count; i++)
            {
                //第三题      选择听力
                if (i % 2 == 0)
                {
                    if (Director.keyboardEnter)
                    {
                        audioToSentence.Add(sentences[i]);
                        WordCheckerData.WordQuestion temp = CraeteQuestion(sentences[i].id, 3, sentences[i]);
                        if (temp != null)
                        {
                            thirdList.Add(temp);
                        }
                    }
                }
                //第五题      跟读句子
                else
                {
                    speakToSentence.Add(sentences[i]);
                    WordCheckerData.WordQuestion temp = CraeteQuestion(sentences[i].id, 5, sentences[i]);
                    if (temp != null)
                    {
                        fifthList.Add(temp);
                    }
                }
            }
        }
        else
        {
            // Outside the game, word position decides the type. Indices 0 to 9 give type 0, 10 to
            // 19 give type 1, and 20 onward give type 2. For 25 words that is 10, 10 and 5
            // questions, before lookup failures are removed.
            for (int i = 0; i < wordList.Count; i++)
            {
                if (i < 10)
                {
                    wordToChi.Add(wordList[i]);
                    WordCheckerData.WordQuestion temp = CraeteQuestion(wordList[i], 0);
                    if (temp != null)
                    {
                        zoreList.Add(temp);
                    }
                }
                else if (i >= 20)
                {
                    audioToWord.Add(wordList[i]);
                    WordCheckerData.WordQuestion temp = CraeteQuestion(wordList[i], 2);
                    if (temp != null)
                    {
                        secondList.Add(temp);
                    }
                }
                else
                {
                    wordToEng.Add(wordList[i]);
                    WordCheckerData.WordQuestion temp = CraeteQuestion(wordList[i], 1);
                    if (temp != null)
                    {
                        firstList.Add(temp);
                    }
                }
            }

            for (int i = 0; i < sentences.Count; i++)
            {
                // The first seven sentences (indices 0 to 6) become type 5 and the rest type 3.
                // With 10 sentences that gives seven type 5 and three type 3.
                if (i > 6)
                {
                    audioToSentence.Add(sentences[i]);
                    WordCheckerData.WordQuestion temp = CraeteQuestion(sentences[i].id, 3, sentences[i]);
                    if (temp != null)
                    {
                        thirdList.Add(temp);
                    }
                }
                else
                {
                    speakToSentence.Add(sentences[i]);
                    WordCheckerData.WordQuestion temp = CraeteQuestion(sentences[i].id, 5, sentences[i]);
                    if (temp != null)
                    {
                        fifthList.Add(temp);
                    }
                }
            }
        }

        // Every speak word becomes a type 4 question in both branches.
        for (int i = 0; i < speakwords.Count; i++)
        {
            speakToWord.Add(speakwords[i]);
            WordCheckerData.WordQuestion temp = CraeteQuestion(speakwords[i], 4);
            if (temp != null)
            {
                forthList.Add(temp);
            }
        }

        // Questions are appended by type in the order 0, 1, 2, 3, 4, 5, whatever order the inputs
        // interleaved them in.
        if (zoreList.Count > 0)
        {
            checkerData.questionInfos.AddRange(zoreList);
        }
        if (firstList.Count > 0)
        {
            checkerData.questionInfos.AddRange(firstList);
        }
        if (secondList.Count > 0)
        {
            checkerData.questionInfos.AddRange(secondList);
        }
        if (thirdList.Count > 0)
        {
            checkerData.questionInfos.AddRange(thirdList);
        }
        if (forthList.Count > 0)
        {
            checkerData.questionInfos.AddRange(forthList);
        }
        if (fifthList.Count > 0)
        {
            checkerData.questionInfos.AddRange(fifthList);
        }
    }

    /// <summary>
    /// Builds a choice quiz with pattern "2" whose questions are all type 6, one per exercise. The
    /// exercise's own answer string is kept as the right answer, and books is changed in the same
    /// way as in Init.
    /// </summary>
    public static void InitExpain(List<string> books, List<Exercise_ChoiseProblemObj> choiseProblemList)
    {
        isLookAnswer = false;
        checkerData = new WordCheckerData();
        checkerData.time = Tools.GetTimeStamp(true);
        checkerData.bookID = books;

        if (Data.isBefore)
        {
            checkerData.bookID[0] = books[0] + "_" + Data.currentUnit + "_前测";
        }
        else
        {
            checkerData.bookID[0] = books[0] + "_" + Data.currentUnit + "_后测";
        }
        checkerData.paper_bookid = checkerData.bookID[0];
        checkerData.pattern = "2";

        checkerData.questionInfos = new List<WordCheckerData.WordQuestion>();
        List<WordCheckerData.WordQuestion> choiseProblemChecerkerList = new List<WordCheckerData.WordQuestion>();
        for (int i = 0; i < choiseProblemList.Count; i++)
        {
            WordCheckerData.WordQuestion temp = CraeteQuestion(choiseProblemList[i], 6);
            if (temp != null)
            {
                choiseProblemChecerkerList.Add(temp);
            }
        }

        if (choiseProblemChecerkerList.Count > 0)
        {
            checkerData.questionInfos.AddRange(choiseProblemChecerkerList);
        }
    }


    /// <summary>
    /// Builds a quiz with pattern "3" under a fixed book label. Words from both the listening and
    /// the reading lists become type 1 questions, in that order, and are appended to wordToChi.
    /// wordSpeakingList is not read here.
    /// </summary>
    public static void InitMistakes(List<string> wordListingList, List<string> wordReadingList, List<string> wordSpeakingList)
    {
        isLookAnswer = false;
        checkerData = new WordCheckerData();
        checkerData.time = Tools.GetTimeStamp(true);
        checkerData.bookID = new List<string>();
        checkerData.bookID.Add("错题本");

        checkerData.paper_bookid = checkerData.bookID[0];
        checkerData.pattern = "3";

        checkerData.questionInfos = new List<WordCheckerData.WordQuestion>();
        List<WordCheckerData.WordQuestion> professionalListingCheckerList = new List<WordCheckerData.WordQuestion>();

        foreach (var item in wordListingList)
        {
            wordToChi.Add(item);
            WordCheckerData.WordQuestion temp = CraeteQuestion(item, 1);
            if (temp != null)
            {
                professionalListingCheckerList.Add(temp);
            }
        }

        foreach (var item in wordReadingList)
        {
            wordToChi.Add(item);
            WordCheckerData.WordQuestion temp = CraeteQuestion(item, 1);
            if (temp != null)
            {
                professionalListingCheckerList.Add(temp);
            }
        }

        if (professionalListingCheckerList.Count > 0)
        {
            checkerData.questionInfos.AddRange(professionalListingCheckerList);
        }
    }


    /// <summary>
    /// Loads an existing quiz as is, with no rebuild and no change to the static lists.
    /// </summary>
    public static void Init(WordCheckerData wordCheckerData, bool lookAnswer)
    {
        checkerData = wordCheckerData;
        isLookAnswer = lookAnswer;
    }

    /// <summary>
    /// Returns null when the word is not found for types 0, 1, 2 and 4, or when type 1 has no
    /// meaning to show. Types 3 and 5 need sentenceData and ignore the lookup. For types 0 and 1,
    /// right_Answer becomes an option letter; for types 2 and 3 it is the text to match; type 5
    /// keeps the empty answer.
    /// </summary>
    private static WordCheckerData.WordQuestion CraeteQuestion(string word, int type, SentenceData sentenceData = null)
    {
        WordCheckerData.WordQuestion result = new WordCheckerData.WordQuestion();
        result.type = type;
        result.score = 0;
        result.right_Answer = "";
        WordData.WordObj rightAnswer;
        if (type == 0 || type == 1 || type == 2 || type == 4)
        {
            rightAnswer = Data.FindMasterWord(word, true);
            if (rightAnswer == null)
            {
                return null;
            }
        }
        else
        {
            rightAnswer = null;
        }

        if (type == 0 || type == 1)
        {
            // Four random words become the options. The correct word is removed if it was drawn,
            // otherwise one of the first three is removed (Unity's integer Random.Range excludes
            // 3). The correct word is then added and the list is shuffled, so it appears once
            // among the options.
            List<WordData.WordObj> randomObjs = Data.GetRandomWordObjs(4);
            result.options = new List<WordCheckerData.WordQuestion.Option>();
            WordData.WordObj obj = null;
            foreach (var item in randomObjs)
            {
                if (item.word == word)
                {
                    obj = item;
                }
            }
            if (obj != null)
            {
                randomObjs.Remove(obj);
            }
            else
            {
                randomObjs.RemoveAt(UnityEngine.Random.Range(0, 3));
            }
            randomObjs.Add(rightAnswer);
            randomObjs = Tools.GetRandomList(randomObjs);
            // Type 0 shows the word and offers meanings. Each option's meaning is the first
            // non-blank of c1, c2 and c3, or empty if all three are blank.
            if (type == 0)
            {
                result.content = word;
                for (int i = 0; i < randomObjs.Count; i++)
                {
                    string content = "";
                    if (randomObjs[i].c1 != null && randomObjs[i].c1.Trim() != "" && randomObjs[i].c1.Trim() != " ")
                    {
                        content = randomObjs[i].c1;
                    }
                    else if (randomObjs[i].c2 != null && randomObjs[i].c2.Trim() != "" && randomObjs[i].c2.Trim() != " ")
                    {
                        content += randomObjs[i].c2;
                    }
                    else if (randomObjs[i].c3 != null && randomObjs[i].c3.Trim() != "" && randomObjs[i].c3.Trim() != " ")
                    {
                        content += randomObjs[i].c3;
                    }
                    WordCheckerData.WordQuestion.Option option = CreateOption(i, content);
                    result.options.Add(option);
                    if (randomObjs[i].word == word)
                    {
                        result.right_Answer = option.id;
                    }
                }
            }
            else
            {
                // Type 1 shows the correct word's first non-blank meaning and offers words. It
                // gives up with null when no meaning exists, because the prompt would be empty.
                if (rightAnswer.c1 != null && rightAnswer.c1.Trim() != "" && rightAnswer.c1.Trim() != " ")
                {
                    result.content = rightAnswer.c1;
                }
                else if (rightAnswer.c2 != null && rightAnswer.c2.Trim() != "" && rightAnswer.c2.Trim() != " ")
                {
                    result.content += rightAnswer.c2;
                }
                else if (rightAnswer.c3 != null && rightAnswer.c3.Trim() != "" && rightAnswer.c3.Trim() != " ")
                {
                    result.content += rightAnswer.c3;
                }
                else
                {
                    return null;
                }

                for (int i = 0; i < randomObjs.Count; i++)
                {
                    WordCheckerData.WordQuestion.Option option = CreateOption(i, randomObjs[i].word);
                    result.options.Add(option);
                    if (randomObjs[i].word == word)
                    {
                        result.right_Answer = option.id;
                    }
                }
            }
        }
        else
        {
            // Type 2 shows the meaning and expects the word itself as a typed answer. Unlike type
            // 1, it still returns a question when every meaning is blank, leaving content unset.
            if (type == 2)
            {
                if (rightAnswer.c1 != null && rightAnswer.c1.Trim() != "")
                {
                    result.content = rightAnswer.c1;
                }
                else if (rightAnswer.c2 != null && rightAnswer.c2.Trim() != "")
                {
                    result.content = rightAnswer.c2;
                }
                else if (rightAnswer.c3 != null && rightAnswer.c3.Trim() != "")
                {
                    result.content = rightAnswer.c3;
                }
                result.right_Answer = word;
            }
            else if (type == 3)
            {
                // Removes each literal backslash followed by p, all tabs and all newlines, then
                // trims. The cleaned sentence is the expected answer, and the sentence id is the
                // content.
                result.right_Answer = sentenceData.sentence.Replace("\\p", "").Replace("\t", "").Replace("\n", "").Trim();
                result.content = sentenceData.id;
            }
            else if (type == 4)
            {
                result.content = word;
                result.right_Answer = word;
            }
            else if (type == 5)
            {
                // Type 5 stores the cleaned sentence as content and no right answer; EndChecker
                // uses its stored score instead.
                result.content = sentenceData.sentence.Replace("\\p", "").Replace("\t", "").Replace("\n", "").Trim();
            }
        }
        return result;
    }


    /// <summary>
    /// Options are made only for choices that are not an empty string, and each keeps its fixed
    /// letter. If B is empty, the options are A, C and D, with no relettering.
    /// </summary>
    private static WordCheckerData.WordQuestion CraeteQuestion(Exercise_ChoiseProblemObj word, int type)
    {
        WordCheckerData.WordQuestion result = new WordCheckerData.WordQuestion();

        result.id = word.id;
        result.type = type;
        result.score = 0;
        result.right_Answer = word.answer;
        result.content = word.question;
        result.options = new List<WordCheckerData.WordQuestion.Option>();

        if (word.A != "")
        {
            result.options.Add(CreateOption(0, word.A));
        }
        if (word.B != "")
        {
            result.options.Add(CreateOption(1, word.B));
        }
        if (word.C != "")
        {
            result.options.Add(CreateOption(2, word.C));
        }
        if (word.D != "")
        {
            result.options.Add(CreateOption(3, word.D));
        }
        return result;
    }

    /// <summary>
    /// Maps 0 to 3 to the letters A to D. Any other index leaves id unassigned.
    /// </summary>
    private static WordCheckerData.WordQuestion.Option CreateOption(int index, string content)
    {
        WordCheckerData.WordQuestion.Option option = new WordCheckerData.WordQuestion.Option();
        if (index == 0)
        {
            option.id = "A";
        }
        else if (index == 1)
        {
            option.id = "B";
        }
        else if (index == 2)
        {
            option.id = "C";
        }
        else if (index == 3)
        {
            option.id = "D";
        }
        option.content = content;
        return option;
    }

    /// <summary>
    /// Type 4 and 5 questions add their stored score; any other type adds 100 when its answer
    /// exactly equals right_Answer, and 0 otherwise.
    /// </summary>
    public static void EndChecker(int useTime)
    {
        checkerData.useTime = useTime;
        float useScore = 0;
        foreach (WordCheckerData.WordQuestion question in checkerData.questionInfos)
        {
            if (question.type == 4 || question.type == 5)
            {
                useScore += question.score;
            }
            else if (question.answer != null && question.answer == question.right_Answer)
            {
                useScore += 100;

            }
        }

        // Averages over all questions, for example a correct choice (100), a wrong one (0) and a
        // speaking score of 70 give 170 / 3 ≈ 56.67.
        useScore = useScore / checkerData.questionInfos.Count;
        checkerData.score = useScore;
    }
}
