using UnityEngine;
/// <summary>
/// Every field here, including latitude, longitude and elevation, is kept as a string, so callers
/// must parse them before doing any arithmetic.
/// </summary>
[System.Serializable]
public class QueryvData
{
    /// <summary>
    /// 大洲
    /// </summary>
    public string continent;
    /// <summary>
    /// 海拔高度
    /// </summary>
    public string elevation;
    /// <summary>
    /// 国家
    /// </summary>
    public string country;
    /// <summary>
    /// 城市
    /// </summary>
    public string city;
    /// <summary>
    /// 外网地址
    /// </summary>
    public string ip;
    /// <summary>
    /// 维度
    /// </summary>
    public string latitude;
    /// <summary>
    /// 城市编码
    /// </summary>
    public string city_code;
    /// <summary>
    /// 时区
    /// </summary>
    public string time_zone;
    /// <summary>
    /// 邮政编码
    /// </summary>
    public string zip_code;
    /// <summary>
    /// 国家缩写
    /// </summary>
    public string country_code;
    /// <summary>
    /// 天气
    /// </summary>
    public string weather_station;
    /// <summary>
    /// 省份
    /// </summary>
    public string province;
    /// <summary>
    /// 经度
    /// </summary>
    public string longitude;

}
#region 学习记录

/// <summary>
/// 课程上报数据类
/// </summary>
[System.Serializable]
public class MEQData
{
    /// <summary>
    /// 单元名
    /// 
    /// 比如：b1u1
    /// </summary>
    public string id;
    /// <summary>
    /// 习题打开数量计数
    /// </summary>
    public int Count;
    /// <summary>
    /// 视频名称
    /// 
    /// 比如：L1 Whole Lesson
    /// </summary>
    public string videoname;
    /// <summary>
    /// PPT名称
    /// 
    /// 比如：Unit1_Students and Schoolsreview
    /// </summary>
    public string pptname;
}
#endregion
