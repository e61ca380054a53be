using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 课程类数据
/// </summary>
[System.Serializable]
public class VersionData
{
    /// <summary>
    /// Findversion matches on name, so names must be unique.
    /// </summary>
    public List<VersionDataObj> versions;
    /// <summary>
    /// 通过推荐的课程名字找到相应的完整名字
    /// </summary>
    /// <param name="pName"></param>
    /// <returns></returns>
    public VersionDataObj Findversion(string pName)
    {
        // Returns null for an unknown name and throws if two versions share it.
        return versions.Where(obj => obj.name == pName).SingleOrDefault();
    }
}
/// <summary>
/// 单个课程的名字和版本号用于字典查询
/// </summary>
[System.Serializable]
public class VersionDataObj
{
    /// <summary>
    /// 课程名字
    /// </summary>
    public string name;
    /// <summary>
    /// 课程版本
    /// </summary>
    public string version;
}
