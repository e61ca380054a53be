/*
 * Course book listings, their sections and descriptions, each wrapped in a web type whose data
 * field holds the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CourseBookData
{
    public string title;
    public string owner;
    public string brief;
    public string cover;
    public string cover2;
    public int date;
    public bool status;
    public string card;
    public int cid;
    /// <summary>
    /// Both Sprite fields hold Unity image objects kept apart from the string cover fields; nothing
    /// in this class fills them.
    /// </summary>
    public Sprite coverSprite;
    public Sprite cover2Sprite;
}

[System.Serializable]
public class CourseBookWebData
{
    public List<CourseBookData> data;
}

[Serializable]
public class CourseBookWebSection
{
    public List<CourseBookSection> data;
}

[Serializable]
public class CourseBookSection
{
    public string title;
    public List<CourseBookSectionObj> section;
}
[Serializable]
public class CourseBookSectionObj
{
    public int sid;
    public string title;
}

[Serializable]
public class CourseBookDesc
{ 
    public string id;
    public string type;
    public string title;
}

[Serializable]
public class CourseBookWebDesc
{
    public List<CourseBookDesc> data;
}
