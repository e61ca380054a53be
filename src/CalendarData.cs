/*
 * A list of calendar tasks, each carrying its score, tags and the word, paragraph and dialogue
 * bank entries that belong to it, reusing the entry types nested in the bank classes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CalendarData
{
    [Serializable]
    public class Task
    {
        public string id;
        public int score;
        public int saidtimes;
        public string endime;
        public List<string> tags;
        public List<WordBankData.WordBankObj> wordbank;
        public List<ParagraphBankData.ParagraphBankObj> paragraphbank;
        public List<DialogueBankData.DialogueBankObj> dialogbank;
    }

    public List<Task> tasks;
}
