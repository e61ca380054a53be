/*
 * Keeps four reusable object queues: blue missiles, red missiles, explosions and score popups.
 * Each Get dequeues, first instantiating one under this transform if the queue is empty, so a Get
 * never fails for lack of stock. Each Add re-queues and reparents the object here. The queues are
 * static, so DataInit must run before any Get or Add, and calling it on any instance replaces them
 * for all.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MDmsPool : MonoBehaviour
{
    private static Queue<GameObject> BObj_pool;
    private static Queue<GameObject> RObj_pool;
    private static Queue<GameObject> Boom_pool;
    private static Queue<GameObject> Ani_pool;

    public GameObject BObj_pb, RObj_pb;
    public GameObject Boom_pb;
    public GameObject ScoreAni;

    public void DataInit()
    {
        BObj_pool = new Queue<GameObject>();
        RObj_pool = new Queue<GameObject>();
        Boom_pool= new Queue<GameObject>();
        Ani_pool = new Queue<GameObject>();
    }
    public GameObject GetObj(MDTeam state)
    {
        GameObject result;
        switch (state)
        {
            case MDTeam.Blue:
                result = GetBObj();
                break;
            case MDTeam.Red:
                // Any value other than Blue or Red logs an error and falls back to the red pool.
                result=GetRObj();
                break;
            default:
                Debug.LogError("错误！");
                result=GetRObj();
                break;
        }
        return result;
    }
    public void AddObj(MDTeam state, GameObject obj)
    {
        switch (state)
        {
            case MDTeam.Blue:
                AddBObj(obj);
                break;
            case MDTeam.Red:
                AddRObj(obj);
                break;
            default:
                // An unknown team logs an error and the object is not pooled.
                Debug.LogError("重大错误！");
                break;
        }
    }
    #region BlueObj
    public GameObject GetBObj()
    {
        if (BObj_pool.Count < 1)
        {
            BObj_pool.Enqueue(Instantiate(BObj_pb,transform));
        }
        return BObj_pool.Dequeue();
    }
    public GameObject GetRObj()
    {
        if (RObj_pool.Count < 1)
        {
            RObj_pool.Enqueue(Instantiate(RObj_pb, transform));
        }
        return RObj_pool.Dequeue();
    }
    public void AddBObj(GameObject obj)
    {
        BObj_pool.Enqueue(obj);
        // The object is not deactivated here; MDmissile hides itself after recycling.
        obj.transform.SetParent(transform);
    }
    public void AddRObj(GameObject obj)
    {
        RObj_pool.Enqueue(obj);
        obj.transform.SetParent(transform);
    }
    public GameObject GetBoom()
    {
        if (Boom_pool.Count < 1)
        {
            Boom_pool.Enqueue(Instantiate(Boom_pb, transform));
        }
        return Boom_pool.Dequeue();
    }
    public void AddBoom(GameObject obj)
    {
        Boom_pool.Enqueue(obj);
        obj.transform.SetParent(transform);
    }
    #endregion
    public GameObject GetSAni()
    {
        if (Ani_pool.Count < 1)
        {
            Ani_pool.Enqueue(Instantiate(ScoreAni, transform));
        }
        return Ani_pool.Dequeue();
    }
    public void AddSAni(GameObject obj)
    {
        Ani_pool.Enqueue(obj);
        obj.transform.SetParent(transform);
        // The only Add that deactivates its object.
        obj.SetActive(false);
    }
}
