using System.Collections.Generic;

public partial class GameModule
{
    /// <summary>
    /// The game module of the scene, which takes the input fields' selection.
    /// </summary>
    public static GameModule uiUtility
    {
        get { return FindObjectOfType<GameModule>(); }
    }

    /// <summary>
    /// The items in a random order, each under its index in the list.
    /// </summary>
    public static Dictionary<int, T> GetRandomList<T>(List<T> list)
    {
        List<int> indexes = new List<int>();
        for (int i = 0; i < list.Count; i++)
        {
            indexes.Insert(UnityEngine.Random.Range(0, indexes.Count + 1), i);
        }
        Dictionary<int, T> dic = new Dictionary<int, T>();
        foreach (int i in indexes)
        {
            dic.Add(i, list[i]);
        }
        return dic;
    }
}
