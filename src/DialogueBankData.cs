/*
 * Per-account dialogue progress: each entry stores overall, accuracy, fluency and integrity
 * scores, how often it was said and whether it is learned.
 */
using System.Collections.Generic;
using System;

public class DialogueBankData
{
	[Serializable]
	public class DialogueBankObj
	{
		public string id;
		public int overall;
        public int accuracy;
        public int fluency;
        public int integrity;
		public int saidTimes;
		public bool isLearned;
	}

	public string account;
	public List<DialogueBankObj> dialoguebank;
}
