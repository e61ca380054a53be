/*
 * Generic singleton base for UI components that persist across scene loads. Instance returns the
 * cached object; failing that, it finds one in the scene, and failing that, it instantiates the
 * prefab named after T from SingletonPrefabs under the object named Canvas and adds a T to it.
 * Awake keeps the first instance and destroys later duplicates.
 */
using UnityEngine;

public class UnityUISingletonDontDes<T> : MonoBehaviour where T : Component
{
	protected static T _instance;

	public static T Instance
	{
		get
		{
			if (UnityUISingletonDontDes<T>._instance == null)
			{
				UnityUISingletonDontDes<T>._instance = FindObjectOfType(typeof(T)) as T;
				if (UnityUISingletonDontDes<T>._instance == null)
				{
					Debug.Log("获取： " + typeof(T).Name);
					// Requires an active object named Canvas, under which the new object is
					// parented.
					Transform parent = GameObject.Find("Canvas").transform;
					GameObject obj = Object.Instantiate(Resources.Load<GameObject>("SingletonPrefabs/" + typeof(T).Name), parent);
					UnityUISingletonDontDes<T>._instance = obj.AddComponent(typeof(T)) as T;
					obj.name = typeof(T).Name;
				}
			}
			return UnityUISingletonDontDes<T>._instance;
		}
	}

	public virtual void Awake()
	{
		Object.DontDestroyOnLoad(base.gameObject);
		if (UnityUISingletonDontDes<T>._instance == null)
		{
			UnityUISingletonDontDes<T>._instance = this as T;
		}
		else
		{
			Object.Destroy(base.gameObject);
		}
	}

	protected virtual void InitData()
	{
	}
}
