using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every finder below returns null on a miss and throws when its key is duplicated or its list is
/// null.
/// </summary>
[System.Serializable]
public class StudentData
{
    /// <summary>
    /// 账户
    /// </summary>
    public string account;
    /// <summary>
    /// 课程数据
    /// </summary>
    public List<CourseObj> courses;
    /// <summary>
    /// IPA对应的得分
    /// </summary>
    public List<IpaScoreObj> ipaScores;
    public List<TutorialShownObj> tutorialShowns;
    /// <summary>
    /// pCode matches IpaScoreObj.code, which holds the IPA symbol.
    /// </summary>
    public IpaScoreObj IpaScore(string pCode)
    {
        return ipaScores.Where(obj => obj.code == pCode).SingleOrDefault();
    }

    /// <summary>
    /// Returns null when no tutorial by this name has been recorded yet.
    /// </summary>
    public TutorialShownObj TutorialShown(string pname)
    {
        return tutorialShowns.Where(obj => obj.name == pname).SingleOrDefault();
    }
    [System.Serializable]
    public class IpaScoreObj
    {
        /// <summary>
        /// Ipa音标
        /// </summary>
        public string code;
        /// <summary>
        /// Ipa得分
        /// </summary>
        public int score;
    }
    /// <summary>
    /// 课程数据
    /// </summary>
    [System.Serializable]
    public class CourseObj
    {
        /// <summary>
        /// 课程id
        /// </summary>
        public string courseid;
        /// <summary>
        /// 所选择的版本的id
        /// </summary>
        public string chosenversion;
        /// <summary>
        /// 所有版本数据
        /// </summary>
        public List<VersionObj> versions;
        /// <summary>
        /// 通过版本的id获取相应的版本数据
        /// </summary>
        /// <param name="pVersionId"></param>
        /// <returns></returns>
        public VersionObj Versions(string pVersionId)
        {
            // Looks up by versionid; chosenversion holds the id you would normally pass here.
            return versions.Where(obj => obj.versionid == pVersionId).SingleOrDefault();
        }
        /// <summary>
        /// 单门课程的所有数据
        /// </summary>
        [System.Serializable]
        public class VersionObj
        {
            /// <summary>
            /// 版本ID
            /// </summary>
            public string versionid;
            /// <summary>
            /// 所选年级
            /// </summary>
            public int chosengrade;
            /// <summary>
            /// 所有年级列表
            /// </summary>
            public List<GradeObj> grades;
            /// <summary>
            /// 通过年级id获取相应年级数据
            /// </summary>
            /// <param name="pGrade"></param>
            /// <returns></returns>
            public GradeObj Grades(int pGrade)
            {
                // Matches the int grade field (1 to 6), not a list position.
                return grades.Where(obj => obj.grade == pGrade).SingleOrDefault();
            }
            /// <summary>
            /// 年级数据
            /// </summary>
            [System.Serializable]
            public class GradeObj
            {
                /// <summary>
                /// 年级ID 1~6
                /// </summary>
                public int grade;
                /// <summary>
                /// 班级列表
                /// </summary>
                public List<ClassObj> classes;
                /// <summary>
                /// 班级数据
                /// </summary>
                [System.Serializable]
                public class ClassObj
                {
                    /// <summary>
                    /// 是否已解锁该班级（单元）
                    /// </summary>
                    public bool unlocked;
                    /// <summary>
                    /// 班级（单元）得分数据
                    /// </summary>
                    public int score;
                }
            }
        }
    }
    /// <summary>
    /// tutorialShown is an int, not a bool, so it can hold a count or a state.
    /// </summary>
    [System.Serializable]
    public class TutorialShownObj
    {
        public string name;
        /// <summary>
        /// An int, so it can hold more than a shown or not-shown state.
        /// </summary>
        public int tutorialShown;
    }
}
