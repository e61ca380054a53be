/// <summary>
/// Lazily creates one shared `T` per closed generic type on the first read of `Instance` and
/// returns that same object afterwards.
/// </summary>
public class Singleton<T> where T : new()
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (Singleton<T>._instance == null)
            {
                Singleton<T>._instance = new T();
            }

            return Singleton<T>._instance;
        }
    }
}
