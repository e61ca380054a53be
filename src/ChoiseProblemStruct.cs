/*
 * Choice questions and reading type entries, each held in a list with a lookup by string id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class ChoiseProblemData
{
    /// <summary>
    /// Inside this class the name ChoiseProblem means this nested type, not the top-level
    /// ChoiseProblem used by the exam data.
    /// </summary>
    [Serializable]
    public class ChoiseProblem
    {
    	public string id;
        public string answer;
        public string picture;
        public string question = "";
        public string A = "";
        public string B = "";
        public string C = "";
        public string D = "";
        public string selfAnswer = "";
    }

    public List<ChoiseProblem> choiselist;

    /// <summary>
    /// SingleOrDefault returns null for an unknown id and throws if two questions share the id.
    /// </summary>
    public ChoiseProblem Choise(string pID)
    {
        var k = choiselist.Where(obj => obj.id == pID).SingleOrDefault();
        return k;
    }
}

[Serializable]
public class ReadingTypeData
{
    public List<ReadingTypeSubData> type;

    /// <summary>
    /// Takes a string, so it overloads object.GetType() rather than replacing it; duplicate
    /// typeSubID values make it throw, and no match gives null.
    /// </summary>
    public ReadingTypeSubData GetType(string typeSubID)
    {
        var k = type.Where(obj => obj.typeSubID == typeSubID).SingleOrDefault();
        return k;
    }
}

[Serializable]
public class ReadingTypeSubData
{
    public string typeSub;
    public string typeSubID;
    public int select;
}
