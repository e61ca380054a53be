/*
 * Runs one global countdown shown on a pie chart. SetTime arms it, and a caller must invoke the
 * static Update every frame to tick it. When it reaches zero it hides the chart and runs the
 * stored callback. StopTime cancels early and can run the callback, and GetTime reports the
 * elapsed seconds.
 */
using System;
using UnityEngine;

public class RecordTools
{
    //最大时间
    private static float maxTime;
    //当前时间
    private static float currentTime;
    //时间进行
    private static bool isTime;
    /// <summary>
    /// 是否开始
    /// </summary>
    public static bool IsTime
    {
        get => isTime;
    }
    //进度对象
    private static CP.ProChart.PieChart pieChart;
    //当前动作
    private static Action action;
    /// <summary>
    /// 设置计时器
    /// </summary>
    public static void SetTime(float pMaxTime, CP.ProChart.PieChart pPieChart, Action stopCallBake)
    {
        currentTime = pMaxTime;
        maxTime = pMaxTime;
        pieChart = pPieChart;
        action = stopCallBake;
        pieChart.enabled = true;
        isTime = true;
    }

    public static void Update()
    {
        if (isTime)
        {
            currentTime -= Time.deltaTime;
            Tools.SetPieChartMe(pieChart, currentTime, maxTime);
            try
            {
                // The flag and the chart are cleared before the callback runs, so it fires once;
                // if the callback throws, the catch logs it and leaves the timer stopped.
                if (currentTime <= 0)
                {
                    isTime = false;
                    pieChart.enabled = false;
                    action.Invoke();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
                isTime = false;
            }
        }
    }

    public static void StopTime(bool isAction = false)
    {
        if (pieChart != null)
        {
            pieChart.enabled = false;
        }
        isTime = false;
        // Update checks isTime before touching pieChart, so clearing the reference here is
        // harmless until the next SetTime.
        pieChart = null;
        if (isAction)
            action?.Invoke();
    }

    public static float GetTime()
    {
        // Elapsed seconds: with maxTime 10 and 3.5 left this gives 6.5. After expiry currentTime
        // is slightly negative, so the result can exceed maxTime a little, e.g. 10.01.
        return maxTime - currentTime;
    }
}
