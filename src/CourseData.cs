/*
 * Course catalog: each course lists its books by version and grades, and versionnames pairs a
 * version string with a display name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CourseData
{
    /// <summary>
    /// These are structs, so an element read from courses is a copy; changing a field means writing
    /// the whole struct back into the list.
    /// </summary>
    [Serializable]
    public struct CoursesStruct
    {
        [Serializable]
        public struct BookStruct
        {
            public string version;
            public List<int> grades;
        }

        public string courseid;
        public string coursename;
        public float classtime;
        public List<BookStruct> books;
    }

    [Serializable]
    public struct VersionNamesStruct
    {
        public string version;
        public string name;
    }

    public List<CoursesStruct> courses;
    public List<VersionNamesStruct> versionnames;
}
