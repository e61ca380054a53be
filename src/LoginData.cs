using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
#region 登陆相关的数据实体
/// <summary>
/// 登陆后返回的数据类
/// </summary>
[System.Serializable]
public class LoginData
{
    /// <summary>
    /// 数据
    /// </summary>
    public DataObj data;
    /// <summary>
    /// 错误信息
    /// </summary>
    public ErrorInfoStruct errorinfo;
    /// <summary>
    /// 账户数据
    /// </summary>
    [System.Serializable]
    public class DataObj
    {
        /// <summary>
        /// 自己账户
        /// </summary>
        public string account;
        /// <summary>
        /// 自己名字
        /// </summary>
        public string username;
        /// <summary>
        /// 自己权限
        /// </summary>
        public string type;
        /// <summary>
        /// 自己头像
        /// </summary>
        public string avatar;
        /// <summary>
        /// 自己学校
        /// </summary>
        public string school;
        /// <summary>
        /// 自己的序列号
        /// </summary>
        public string serialnumber;
        /// <summary>
        /// 自己的年级
        /// </summary>
        public string grade;
        /// <summary>
        /// 单机还是联网版
        /// </summary>
        public string authsoft;
        /// <summary>
        /// 卡包数据
        /// </summary>
        public List<CardObj> card;
        /// <summary>
        /// 同班同学
        /// </summary>
        public List<ClassmateObj> classmate;
        /// <summary>
        /// 通过课程id获取卡包对象
        /// </summary>
        /// <param name="pCourseId"></param>
        /// <returns></returns>
        public CardObj Card(string pCourseId)
        {
            // Returns null for an unknown course id and throws if two cards share the same id; a
            // null card list throws instead of returning null.
            return card.Where(obj => obj.id == pCourseId).SingleOrDefault();
        }
        /// <summary>
        /// 通过账户找同班同学
        /// </summary>
        /// <param name="uId"></param>
        /// <returns></returns>
        public ClassmateObj Classmate(string uId)
        {
            // Matches on account, not username. Returns null for a non-classmate and throws if the
            // same account appears twice in the list.
            return classmate.Where(obj => obj.account == uId).SingleOrDefault();
        }
        /// <summary>
        /// 卡数据
        /// </summary>
        [System.Serializable]
        public class CardObj
        {
            /// <summary>
            /// 数据id
            /// </summary>
            public string id;
            /// <summary>
            /// 到期时间
            /// </summary>
            public string endtime;
            /// <summary>
            /// 剩余时间
            /// </summary>
            public int timeleft;
            /// <summary>
            /// 剩余次数
            /// </summary>
            public int countremain;
        }
    }
    /// <summary>
    /// 同班同学
    /// </summary>
    [System.Serializable]
    public class ClassmateObj
    {
        /// <summary>
        /// 账户
        /// </summary>
        public string account;
        /// <summary>
        /// 用户名
        /// </summary>
        public string username;
        /// <summary>
        /// 头像
        /// </summary>
        public string avatar;
    }
    /// <summary>
    /// 返回数据报错结构体
    /// </summary>
    [System.Serializable]
    public struct ErrorInfoStruct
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
#endregion
