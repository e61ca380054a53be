/*
 * Holds a module, course, unit and source record, with all four fields set at once by the
 * constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class GoldData
{
    public string module; //模块（Course、 Examination、Homework）
    public string course; //课程
    public string unit; //单元
    public string other; //（页面来源、练习单、真题）

    public GoldData(string module,string course, string unit, string other)
    {
        this.module = module;
        this.course = course;
        this.unit = unit;
        this.other = other;
    }
}
