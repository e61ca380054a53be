/*
 * Generic stack pool for plain classes: the constructor pre-fills max instances, Spawn pops or
 * creates, and Recycle pushes back up to the cap. noRecycle tracks how many spawned objects are
 * still out.
 */
using System.Collections.Generic;

public class PoolRoot<T> where T:class,new()
{
    protected int numMax;
    protected int noRecycle;
    protected Stack<T> objPool = new Stack<T>();

    /// <summary>
    /// A max of 0 pre-fills nothing and makes the pool unbounded in Recycle.
    /// </summary>
    public PoolRoot(int max = 0)
    {
        numMax = max;
        for (int i = 0; i < numMax; i++)
        {
            objPool.Push(new T());
        }
    }
    public T Spawn(bool creatIfPoolEmpty=true)
    {
        if (objPool.Count > 0)
        {
            T temp = objPool.Pop();
            if (temp == null)
            {
                // A null popped entry is replaced only when creation is allowed.
                if (creatIfPoolEmpty) temp = new T();
            }
            noRecycle++;
            return temp;
        }
        else if(creatIfPoolEmpty)
        {
            T temp = new T();
            noRecycle++;
            return temp;
        }
        // With an empty pool and creatIfPoolEmpty false, null is returned and nothing is counted.
        return default;
    }
    public bool Recycle(T obj)
    {
        if(obj == null) return false;
        noRecycle--;
        // When the cap is reached the object is not stored and false is returned; the count is
        // still decremented.
        if (objPool.Count >= numMax && numMax>0)
        {
            obj = null;
            return false;
        }
        objPool.Push(obj);
        return true;
    }

}
