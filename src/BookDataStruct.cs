/*
 * Serializable data shapes for book listings, book emphasis data and per-unit study plans, mostly
 * plain field holders that a serializer fills. Each web wrapper pairs a numeric code with a data
 * payload. BookPlanData nests books, then units, then named groups of element ids.
 * UnitStruct.GroupList is the only member here that changes data: it finds a unit's group for a
 * game and element kind, creating and appending an empty one when none exists. BookWordData looks
 * units up by name, or by name and type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class BasicBookDataWeb
{
    public int code;
    public List<BasicBookData> data;
}

[Serializable]
public class BasicBookData
{
    public string ver;
    public int grade;
    public int type;
    public int vid;
    public int name;
    public List<BasicUnitStruct> unit;
}

[Serializable]
public class BasicUnitStruct
{
    public string unit;
    public int allow;
    public int part;
    public int gid;
}

[Serializable]
public class BasicBookEmphasisDataWeb
{
    public int code;
    public BasicBookEmphasisData data;
}
[Serializable]
public class BasicBookEmphasisData
{
    public List<BasicBookEmphasisWordMap> wordMap;
    public List<BasicBookEmphasisGmMap> gmMap;
    public List<ExaminationPaperDate> wordPaper;
    public List<ExaminationPaperDate> gmPaper;
    public int esTime;
}
[Serializable]
public class BasicBookEmphasisWordMap
{
    public string word;
    public int tid;
}
[Serializable]
public class BasicBookEmphasisGmMap
{
    public string gm;
    public List<int> tid;
}

[Serializable]
public class BookPlanData
{
    public List<BookPlanObj> books;
}

[Serializable]
public class BookPlanObj
{
    public string bookName;
    public int style;
    public List<UnitStruct> units;
}

[Serializable]
public class UnitStruct
{
    public string unitName;
    public List<UnitStructObj> groupList;

    /// <summary>
    /// Builds the group key from the game type and then the element type, so Listening with Word
    /// gives "listeningword". A game type outside the three cases leaves the prefix empty, giving
    /// just "word". SingleOrDefault throws if two groups share the key, and groupList must not be
    /// null. When nothing matches, a new group with ending 0 and an empty element list is appended
    /// to groupList, so later calls return that same object.
    /// </summary>
    public UnitStructObj GroupList(ElementType elementType, GameType gameType)
    {
        string _name = "";
        switch (gameType)
        {
            case GameType.Listening:
                _name = "listening";
                break;
            case GameType.Speaking:
                _name = "speaking";
                break;
            case GameType.Reading:
                _name = "reading";
                break;
        }
        switch (elementType)
        {
            case ElementType.Word:
                _name += "word";
                break;
            case ElementType.Dialogue:
                _name += "dialogue";
                break;
            case ElementType.Paragraph:
                _name += "paragraph";
                break;
        }
        var groups = groupList.Where(obj => obj.name == _name).SingleOrDefault();
        if (groups == null)
        {
            groups = new UnitStructObj();
            groups.name = _name;
            groups.ending = 0;
            groups.elementList = new List<string>();
            groupList.Add(groups);
        }
        return groups;
    }
}

[Serializable]
public class UnitStructObj
{
    public string name;
    public int ending;
    public List<string> elementList;
}

[Serializable]
public class BookPlanlistData
{
    public string code;
    public string info;
    public BookPlanData data;
}

[Serializable]
public class BookWordData
{

    [Serializable]
    public class UnitWordStruct
    {
        public string unitname;
        public int unittype;
        public string scenename;
        public string coachname;
        public List<string> speakers;
        public List<string> words;
        public List<string> paragraphids;
        public List<string> dialogueids;
        public List<string> problemids;
        public List<string> grammars;
        public List<string> videos;
    }

    public List<UnitWordStruct> units;

    /// <summary>
    /// List.Find returns the first unit whose name matches, or null when none does.
    /// </summary>
    public UnitWordStruct FindUnit(string name)
    {
        return units.Find(u => u.unitname == name);
    }

    /// <summary>
    /// Works like the overload above, but the unit type must also match, so two units that share a
    /// name can be told apart.
    /// </summary>
    public UnitWordStruct FindUnit(string name, int type)
    {
        return units.Find(u => u.unitname == name && u.unittype == type);
    }
}
