using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
#region 语法相关的数据实体
/// <summary>
/// 语法数据类
/// </summary>
[System.Serializable]
public class GrammarTreeDataList
{
    /// <summary>
    /// 语法数据类列表
    /// </summary>
    public List<GrammarTreeData> grammar;
}
/// <summary>
/// 语法数据类单条数据
/// </summary>
[System.Serializable]
public class GrammarTreeData
{
    /// <summary>
    /// 一级标题
    /// </summary>
    public string name;
    /// <summary>
    /// 二级标题
    /// </summary>
    public string sub;
    /// <summary>
    /// 下层列表
    /// </summary>
    public List<GrammarTreeData> list;
}
#endregion
