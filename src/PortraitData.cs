using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 用户头像保存类
/// </summary>
[System.Serializable]
public class PortraitData
{
    /// <summary>
    /// Unlike LoginData, there is no error field here. The nested ErrorInfo struct is declared but
    /// no field uses it.
    /// </summary>
    public DataObj data;

    /// <summary>
    /// 用户的账户和头像的对象
    /// </summary>
    [System.Serializable]
    public class DataObj
    {
        /// <summary>
        /// 账户
        /// </summary>
        public string account;
        /// <summary>
        /// 头像的BASE64文本内容
        /// </summary>
        public string avatar;
    }
    /// <summary>
    /// 返回数据报错结构体
    /// </summary>
    [System.Serializable]
    public struct ErrorInfo
    {
        /// <summary>
        /// 返回错误的id
        /// </summary>
        public int errorid;
        /// <summary>
        /// 返回的具体错误，中文说明
        /// </summary>
        public string error;
    }

}
