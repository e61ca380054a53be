/*
 * Static state shared across scenes: the start page read by Explain.Start, a grammar score record,
 * and a snapshot of tree-view expansion by item id.
 */
using Assets.TreeView.Script;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 讲解记录
/// </summary>
public class ExplainManager
{
    public static DateTime beginDate;
    public static int moldId;
    public static string startPage;

    public static List<Grammar_ChoiseProblemObj> grammar_ChoiseProblemDataList;
    public static string grammarTag;
    public static Exercise_GrammarScoreData exercise_GrammarScoreData;

    public static Dictionary<int, bool> treeViewItemDic;

    public static void InitGrammarScoreData(bool isAll = false)
    {
        exercise_GrammarScoreData = new Exercise_GrammarScoreData();
        exercise_GrammarScoreData.beginDate = Tools.GetTimeStamp(true);
        // Reads grammarName as it is now, so grammarName must be set before this call.
        exercise_GrammarScoreData.points = grammarName;
        exercise_GrammarScoreData.details = new Exercise_GrammarScoreObj();
        exercise_GrammarScoreData.details.details = new List<Exercise_GrammarScoreObjStruct>();
        exercise_GrammarScoreData.isAll = isAll;
    }

    public static void InitTreeViewDic(Dictionary<int, TreeViewItem> treeViewItems)
    {
        treeViewItemDic = new Dictionary<int, bool>();

        // Keys come from a dictionary, so Add cannot hit a duplicate; only the expansion flags are
        // kept, not the items.
        foreach (var item in treeViewItems)
        {
            treeViewItemDic.Add(item.Key, item.Value.IsExpanding);
        }
    }

    public static string grammarName;




}
