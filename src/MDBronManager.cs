/*
 * Keeps a list of launcher counters and picks which launcher the next missile should go to. The
 * pick first gathers candidates by comparing current loads (Box), then breaks ties by the total
 * ever added (Num).
 */
using System.Collections.Generic;
using UnityEngine;

public class MDBronManager : MonoBehaviour
{
    public List<MDMissileBron> Brons;
    /// <summary>
    /// Linear search by ID; returns null when no entry matches.
    /// </summary>
    public MDMissileBron Get(int id)
    {
        for (int i = 0; i < Brons.Count; i++)
        {
            if (id == Brons[i].ID) return Brons[i];
        }
        return null;
    }
    /// <summary>
    /// Brons must hold at least one entry, since Brons[0] is read unconditionally.
    /// </summary>
    public MDMissileBron GetBron()//获取idnum最小的那个对象
    {
        MDMissileBron result = Brons[0];
        List<MDMissileBron> temp = new List<MDMissileBron>();
        for (int i = 0; i < Brons.Count; i++)
        {
            // The first pass always adds Brons[0], because it is compared with itself, so temp is
            // never empty. Example: Box values 2,1,3 add entries 0 and 2 (1 is below the current 2
            // and not 0).
            if (result.Box <= Brons[i].Box || Brons[i].Box == 0)
            {
                result = Brons[i];
                temp.Add(result);
            }
        }
        result = temp[0];
        // Of the candidates, the lowest Num wins; on ties the earliest candidate stays.
        for (int i = 0; i < temp.Count; i++)
        {
            if (result.Num > temp[i].Num) result = temp[i];
        }
        return result;
    }
}
public class MDMissileBron
{
    public int ID;
    public int Num;//和idboom 值一样  用于判断去哪个Boom 发射，消除时不减1，增加时加一
    public int Box;//消除时减1，增加时加一 当存在导弹发射器中的导弹
    public bool IsB;//IsB 属性哪个队的
    public MDMissileBron(int id,bool isb)
    {
        ID = id;
        Num = 0;
        Box = 0;
        IsB = isb;
    }
    public void AddM()
    {
        Num++;
        Box++;
    }
    public void RemoveM()
    {
        Box--;
    }
}
