/*
 * Rebuilds the record list under Obj_Par each time the object is enabled: old rows are removed,
 * then GetAllRank runs and each cached record becomes a personal or team row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PKSelfGradeBar : MonoBehaviour
{
    public GameObject Obj_self;
    public GameObject Obj_Team;
    public Transform Obj_Par;
    void OnEnable()
    {
        BarInit();
    }
    void BarInit()
    {
        // DestroyImmediate removes the child at once so childCount drops; Destroy would defer
        // removal to frame end and this loop would never finish.
        while (Obj_Par.childCount > 0)
        {
            DestroyImmediate(Obj_Par.GetChild(0).gameObject);
        }
        StartCoroutine(PKRankData.GetAllRank(() =>
        {
            Dictionary<string, List<PKSelfAllRankData>> _dic = PKRankData.GetAllRecord();
            // Row numbers start at 1 and run on across all gameID groups in dictionary order.
            int i = 0;
            foreach (var chil in _dic)
            {
                foreach (var item in chil.Value)
                {
                    i++;
                    SetRank(item, i);
                }
            }
        }));
    }
    /// <summary>
    /// 记录排名
    /// </summary>
    /// <param name="data"></param>
    /// <param name="i"></param>
    void SetRank(PKSelfAllRankData data, int i)
    {
        Transform _bar;
        if (data.mold == 1)
        {
            _bar = Instantiate(Obj_self, Obj_Par).transform;
            _bar.GetChild(4).GetComponent<HeadRoot>().SetSelfHead();
        }
        else
        {
            _bar = Instantiate(Obj_Team, Obj_Par).transform;
            Transform _head = _bar.GetChild(4);
            for (int n = 0; n < data.member.Count; n++)
            {
                // Head slots are cloned from the first one when there are more members than slots;
                // e.g. three members with one slot clone it twice.
                if (_head.childCount - 1 < n)
                {
                    Instantiate(_head.GetChild(0).gameObject, _head);
                }
                _head.GetChild(n).GetComponent<HeadRoot>().SetHead(data.member[n].avatar, data.member[n].nickname);
            }
        }
        _bar.GetChild(0).GetComponent<Text>().text = i.ToString();
        _bar.GetChild(1).GetComponent<Text>().text = data.gameID;
        _bar.GetChild(2).GetComponent<Text>().text = data.score.ToString();
        _bar.GetChild(3).GetComponent<Text>().text = data.ranking.ToString();
    }
}
