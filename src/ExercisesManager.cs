/*
 * Keeps the selections of an exercise picker as shared singleton state: subject, phase level,
 * edition, grade, tree view unit, exam and knowledge modes, resume-last record, mistake retry ids
 * and room id. The id setters form a chain that must run in order. SubjectID looks up the subject
 * and regroups its ver_list by level, and PharseId picks a level key. EditionId then takes an
 * entry from that level's list into pharseData, and GradeId asks that entry for grade data. The
 * GetLast helpers map names from a saved record back to ids or indexes, falling back to the first
 * entry and dropping the resume state when nothing matches.
 */
using Assets.TreeView.Script;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExercisesManager : Singleton<ExercisesManager>
{
    #region 数据

    public bool isInit = true;
    private ExercisesSubject subjectData;
    /// <summary>
    /// Starts at -1 so the first real id passed to SubjectID always differs and triggers the lookup
    /// and regrouping.
    /// </summary>
    private int subjectId = -1;
    private int subjectIdx = -1;

    private ExercisesPharse pharseData;
    private int pharseId = -1;
    private int pharseIdx = -1;

    private ExercisesEdition editionData;
    private int editionId = -1;
    private int editionIdx = -1;

    private ExercisesGrade gradeData;
    private int gradeId = -1;
    private int gradeIdx = -1;

    private ExercisesUnit exercisesUnit;
    private int treeViewItem_Unit = -1;
    private string treeViewItem_UnitName = string.Empty;
    /// <summary>
    /// Maps a key to a list of child keys; IsHaveChildren scans every list for a given key.
    /// </summary>
    public Dictionary<int, List<int>> TreeViewItem_UnitDic = new Dictionary<int, List<int>>();

    private string rid = string.Empty;

    private int mold = 0;
    private bool isOne = true;
    private bool isOneDay = false;
    private System.DateTime beginTime;
    private System.DateTime endTime;

    private int subjectDpValue = 1;
    #endregion

    #region 缓存
    /// <summary>
    /// Declared in the same order as the keys InitExercisesPharseDic uses: 小学 is 0, 初中 is 1, 高中 is
    /// 2.
    /// </summary>
    public enum Pharse
    {
        小学,
        初中,
        高中
    }
    /// <summary>
    /// Level key (0 to 2) to the ver_list entries of the current subject at that level; rebuilt
    /// each time SubjectID changes, and a key is absent when the subject has no entry at that
    /// level.
    /// </summary>
    public Dictionary<int, List<ExercisesPharse>> exercisesPharseDic;
    #endregion


    #region 属性
    public ExercisesSubject SubjectData
    {
        get { return subjectData; }
        set { subjectData = value; }
    }
    public int SubjectID
    {
        get { return subjectId; }
        set
        {
            Debug.Log("选择科目：" + value);
            // Only a changed id does any work, so assigning the same id keeps the current
            // grouping; subjectIdx becomes the subject's position in the course list, -1 when the
            // list does not contain the result.
            if (subjectId != value)
            {
                subjectId = value;
                subjectData = GetSubjectData(subjectId);
                subjectIdx = Data.exercisesCourseList.IndexOf(subjectData);
                InitExercisesPharseDic();
            }
        }
    }

    public ExercisesPharse PharseData
    {
        get { return pharseData; }
        set { pharseData = value; }
    }
    public int PharseId
    {
        get { return pharseId; }
        set
        {
            // A negative value only resets the id; pharseIdx and the selected data keep their last
            // values.
            if (value < 0)
            {
                pharseId = value;
                return;
            }

            if (pharseId != value)
            {
                Debug.Log("选择阶段：" + value);
                pharseId = value;
                // The index equals the id because the id is itself the level key used in
                // exercisesPharseDic.
                pharseIdx = pharseId;
            }
        }
    }

    public ExercisesEdition EditionData
    {
        get { return editionData; }
        set { editionData = value; }
    }

    public int EditionId
    {
        get { return editionId; }
        set
        {
            // As with PharseId, a negative value resets only the id and leaves pharseData and
            // editionIdx as they were.
            if (value < 0)
            {
                editionId = value;
                return;
            }

            if (editionId != value)
            {
                Debug.Log("选择版本：" + value);
                // value is a position in the list for the current pharseId, so SubjectID and
                // PharseId must be set first; a level with no key or a position outside the list
                // throws.
                pharseData = exercisesPharseDic[pharseId][value];
                editionId = value;
                editionIdx = value;
            }
        }
    }

    public ExercisesGrade GradeData
    {
        get { return gradeData; }
        set { gradeData = value; }
    }

    public int GradeId
    {
        get { return gradeId; }
        set
        {
            // A negative value resets only the id; gradeData and gradeIdx stay unchanged.
            if (value < 0)
            {
                gradeId = value;
                return;
            }

            if (gradeId != value)
            {
                Debug.Log("选择年级：" + value);
                // Reads from the pharseData chosen by EditionId, so EditionId must be set before
                // GradeId.
                gradeData = pharseData.GradeData(value);
                gradeId = value;
                gradeIdx = value;
            }
        }
    }


    public ExercisesUnit ExercisesUnit
    {
        get { return exercisesUnit; }
        set { exercisesUnit = value; }
    }

    public int TreeViewItem_Unit
    {
        get { return treeViewItem_Unit; }
        set { treeViewItem_Unit = value; }
    }


    //---------------------------------------

    public int SubjectIdx
    {
        get { return subjectIdx; }
        set { subjectIdx = value; }
    }

    public int PharseIdx
    {
        get { return pharseIdx; }
        set { pharseIdx = value; }
    }

    public int EditionIdx
    {
        get { return editionIdx; }
        set { editionIdx = value; }
    }

    public int GradeIdx
    {
        get { return gradeIdx; }
        set { gradeIdx = value; }
    }

    public int Mold
    {
        get { return mold; }
        set { mold = value; }
    }
    public bool IsOneDay  
    {
        get { return isOneDay; }
        set { isOneDay = value; }
    }
    public DateTime BeginTime
    {
        get { return beginTime; }
        set { beginTime = value; }
    }
    public DateTime EndTime
    {
        get { return endTime; }
        set { endTime = value; }
    }

    #endregion

    #region 获取数据

    /// <summary>
    /// Returns null when the course list is null or no subject has the id; SingleOrDefault throws
    /// if two subjects share it.
    /// </summary>
    public ExercisesSubject GetSubjectData(int pSubjectId)
    {
        ExercisesSubject data = null;
        if (Data.exercisesCourseList != null)
        {
            data = Data.exercisesCourseList.Where(x => (x.id == pSubjectId)).SingleOrDefault();
        }
        return data;
    }
    /// <summary>
    /// Resolves a saved course name to its subject id. Without a match the first course's id is
    /// returned and isLast and the saved record are cleared, so resuming the previous session is
    /// abandoned. Example: a name absent locally returns the id at position 0 and IsLast becomes
    /// false.
    /// </summary>
    public int GetLastSubjectDataId(string pSubjectName)
    {
        ExercisesSubject data=null;
        if (Data.exercisesCourseList != null)
        {
            data = Data.exercisesCourseList.Where(x => (x.courseName == pSubjectName)).SingleOrDefault();
        }
        if (data == null)
        {
            //本地没有匹配到该课程，使用0展示,此前获取的那一条最新的记录不获取
            isLast = false;
            exercisesLastRecordData = null;
            data = Data.exercisesCourseList[0];
        }
        return data.id;
    }
    /// <summary>
    /// Searches only the list of the current pharseId by bookName and returns the position in that
    /// list, the value the EditionId setter expects; no match gives 0 and clears the resume state.
    /// </summary>
    public int GetLastEditionId(string pEditionName)
    {
        ExercisesPharse data = null;
        data = exercisesPharseDic[pharseId].Where(x => (x.bookName == pEditionName)).SingleOrDefault();
        if (data == null)
        {
            //本地没有匹配到该课程，使用0展示,此前获取的那一条最新的记录不获取
            isLast = false;
            exercisesLastRecordData = null;
            data = exercisesPharseDic[pharseId][0];
        }
        return exercisesPharseDic[pharseId].IndexOf(data);
    }

    /// <summary>
    /// Matches baseId among the children of the current pharseData and returns the position there;
    /// no match gives 0 and clears the resume state, so pharseData must already be set through
    /// EditionId.
    /// </summary>
    public int GetLastGradeId(int pGradeName)
    {
        ExercisesGrade data = null;
        data = pharseData.children.Where(x => (x.baseId == pGradeName)).SingleOrDefault();
        if (data == null)
        {
            //本地没有匹配到该课程，使用0展示,此前获取的那一条最新的记录不获取
            isLast = false;
            exercisesLastRecordData = null;
            data = pharseData.children[0];
        }
        return pharseData.children.IndexOf(data);
    }


    /// <summary>
    /// Any exception in the lookup, such as an unknown subject id, is swallowed and yields null.
    /// </summary>
    public ExercisesPharse GetPharseData(int pSubjectId, int sPharseId)
    {
        ExercisesPharse data = null;
        try
        {
            data = GetSubjectData(pSubjectId).PharseData(sPharseId);
        }
        catch (System.Exception)
        {
        }

        return data;
    }

    public ExercisesEdition GetEditionData(int pSubjectId, int sPharseId, int pEditionId)
    {
        return null;
    }

    /// <summary>
    /// Exceptions from the chained lookups are swallowed, so a failed lookup returns null.
    /// </summary>
    public ExercisesGrade GetGradeData(int pSubjectId, int sPharseId, int pEditionId, int pGradeId)
    {
        ExercisesGrade data = null;
        try
        {
            data = GetEditionData(pSubjectId, sPharseId, pEditionId).GradeData(pGradeId);
        }
        catch (System.Exception)
        {
        }

        return data;
    }

    #endregion

    #region 初始化数据
    //初始化阶段Dic
    void InitExercisesPharseDic()
    {
        // Groups the current subject's ver_list by its level text into keys 0, 1 and 2, keeping
        // list order; entries with any other level are left out. Example: levels 初中, 小学, 初中 give
        // {1: [first, third], 0: [second]}.
        exercisesPharseDic = new Dictionary<int, List<ExercisesPharse>>();
        foreach (var item in SubjectData.ver_list)
        {
            switch (item.level)
            {
                case "小学":
                    if (!exercisesPharseDic.ContainsKey(0))
                    {
                        exercisesPharseDic.Add(0, new List<ExercisesPharse>());
                    }
                    exercisesPharseDic[0].Add(item);
                    break;
                case "初中":
                    if (!exercisesPharseDic.ContainsKey(1))
                    {
                        exercisesPharseDic.Add(1, new List<ExercisesPharse>());
                    }
                    exercisesPharseDic[1].Add(item);
                    break;
                case "高中":
                    if (!exercisesPharseDic.ContainsKey(2))
                    {
                        exercisesPharseDic.Add(2, new List<ExercisesPharse>());
                    }
                    exercisesPharseDic[2].Add(item);
                    break;
            }
        }
    }

    public Dictionary<int, bool> treeViewItemDic;
    /// <summary>
    /// Snapshots each tree item's IsExpanding flag by key into a fresh dictionary, replacing any
    /// earlier snapshot.
    /// </summary>
    public void InitTreeViewDic(Dictionary<int, TreeViewItem> treeViewItems)
    {
        treeViewItemDic = new Dictionary<int, bool>();
        foreach (KeyValuePair<int, TreeViewItem> item in treeViewItems)
        {
            treeViewItemDic.Add(item.Key, item.Value.IsExpanding);
        }
    }

    #endregion

    #region 考试模式选中

    public bool IsOne
    {
        get
        {
            return isOne;
        }
        set
        {
            isOne = value;
        }
    }

    int examMold;

    /// <summary>
    /// 考试模式模式
    /// </summary>
    public int ExamMold
    {
        get { return examMold; }
        set { examMold = value; }
    }

    string examUnits;

    /// <summary>
    /// 考试模式选中的单元
    /// </summary>
    public string ExamUnits
    {
        get { return examUnits; }
        set { examUnits = value; }
    }
    #endregion
    #region  知识点模式选中
    bool treeViewIsEnd;
    public bool TreeViewIsEnd
    {
        get { return treeViewIsEnd; }
        set
        {
            treeViewIsEnd = value;
        }
    }

    ExercisesModule_Knowledge knowledge;

    public ExercisesModule_Knowledge Knowledge
    {
        get
        {
            return knowledge;
        }
        set
        {
            knowledge = value;
        }
    }
    #endregion
    #region 续做上次
    /// <summary>
    /// Cleared by the GetLast helpers when a saved name has no local match.
    /// </summary>
    ExercisesLastRecordData exercisesLastRecordData;

    public ExercisesLastRecordData ExercisesLastRecordData
    {
        get { return exercisesLastRecordData; }
        set { exercisesLastRecordData = value; }
    }

    /// <summary>
    /// Set false by the GetLast helpers on any failed match.
    /// </summary>
    bool isLast;

    public bool IsLast
    {
        get { return isLast; }
        set { isLast = value; }
    }

    #endregion

    #region 错题重练
    private bool isMistakes;
    public bool IsMistakes
    {
        get { return isMistakes; }
        set { isMistakes = value; }
    }
    List<int> tree_id_mistakes;
    public List<int> Tree_id_mistakes { get { return tree_id_mistakes; } }
    /// <summary>
    /// Copies the given ids into a list reused across calls, clearing old entries first, so later
    /// changes to the caller's list do not show here.
    /// </summary>
    public void InitTree_id_mistakes(List<int> tree_id)
    {
        if (tree_id_mistakes == null)
        {
            tree_id_mistakes = new List<int>();
        }
        tree_id_mistakes.Clear();

        foreach (int item in tree_id)
        {
            tree_id_mistakes.Add(item);
        }
    }
    #endregion

    #region 绑定房间id
    /// <summary>
    /// 绑定房间Id
    /// </summary>
    public string Rid
    {
        get { return rid; }
        set { rid = value; }
    }

    #endregion

    #region 判断父级Key树是否有符合子item的子集
    /// <summary>
    /// 判断是否满足子key
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool IsHaveChildren(int key)
    {
        // Scans every value list of TreeViewItem_UnitDic and stops at the first one containing
        // key; an empty dictionary gives false.
        bool isone = false;
        foreach (List<int> item in TreeViewItem_UnitDic.Values)
        {
            if (item.Contains(key))
            {
                isone = true;
                break;
            }
        }
        return isone;
    }
    #endregion

    #region 学科选择单位值
    /// <summary>
    /// 学科界面选中的单位值
    /// </summary>
    public int SubjectDpValue
    {
        get { return subjectDpValue; }
        set
        {
            subjectDpValue = value;
        }
    }
    #endregion

    #region 绑定的单位名
    /// <summary>
    /// 绑定的单位名
    /// </summary>
    public string TreeViewItem_UnitName
    {
        get { return treeViewItem_UnitName; }
        set { treeViewItem_UnitName = value; }
    }
    #endregion
}
