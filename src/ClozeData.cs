/*
 * Cloze exercise records and statistics: phases hold grade entries, and the form data nests an
 * overall count and rate over months, each month holding its days.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ClozePharseData
{
    public int id;
    public string name;
    public List<ClozeGradeData> list;
}

[Serializable]
public class ClozeGradeData
{
    public int id;
    public string grade;
    public int level;
    public int select;
}

/// <summary>
/// One attempt record, identified by id and titleid, with its score, time spent and date.
/// </summary>
[Serializable]
public class ClozeRecordData
{
    public int titleid;
    public string tpName;
    public int score;
    public int spendTime;
    public string date;
    public int id;
}

[Serializable]
public class ClozeFormData
{
    public int count;
    public float rate;
    public List<ClozeFormMonthData> list;
}

[Serializable]
public class ClozeFormMonthData
{
    public string date;
    public float rate;
    public int count;
    public List<ClozeFormDayData> list;
}

[Serializable]
public class ClozeFormDayData
{
    public string date;
    public float rate;
    public int count;
}
