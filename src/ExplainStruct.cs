/*
 * Explanation entries for pages and questions, kept in two lists, plus a choice-answer shape that
 * pairs each option text with a p value.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ExplainData
{
    public List<ExplainItem> explainlist;
    public List<ExplainItem> explainlist_7;
}

[Serializable]
public class ExplainItem
{
	public string page;
	public string type;
    public string content;
	public string P;
	public string A;
	public string AP;
	public string B;
	public string BP;
	public string C;
	public string CP;
	public string D;
	public string DP;
	public string bookname;
	
	// 题目（古诗）用的到
	public string tag;
	public string answer;
	public string analysis;
	public string teacher;
}

/// <summary>
///	选择题答案内容
/// </summary>
[Serializable]
public class ExplainChoose
{
	public class Options
	{
		public string option;
		public string p;

		/// <summary>
		/// Sets both fields from the arguments, so an option can be built in one expression.
		/// </summary>
		public Options(string option, string p)
		{
			this.option = option;
			this.p = p;
		}
	}
	public string content;
	public List<Options> options;
}
