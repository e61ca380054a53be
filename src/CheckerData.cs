/*
 * Shared result record of a check: paper and book ids, mode, end timestamp, linked book ids, total
 * seconds and total score, plus a Question base class with content, score and answer.
 */
using System.Collections.Generic;

public class CheckerData
{
    public string paper_id;
    public string paper_bookid;
    public string pattern; //模式
    public string time; //结束测评时的时间戳   yyyy/MM/dd/H:mm:ss   

    public List<string> bookID;//关联的书本id
    public int useTime;//考试总用时
    public float score;//总分

    public class Question
    {
        public string content;
        public float score; //得分
        public string answer; //用户答案
    }
}
