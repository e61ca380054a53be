/*
 * Generic base for MonoBehaviour singletons. Instance returns the cached component if there is
 * one, otherwise the first active one found in the scene. Failing both, it adds the component to a
 * new GameObject named "_" plus the type name and keeps that object across scene loads. An
 * instance found in the scene is not marked DontDestroyOnLoad.
 */
using UnityEngine;

namespace DevelopEngine
{
    /// <summary>
    /// 单例模式。
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T instance = null;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(T)) as T;

                    if (instance == null)
                    {
                        instance = new GameObject("_" + typeof(T).Name).AddComponent<T>();

                        DontDestroyOnLoad(instance);
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// 退出的时候清空单例.要不然在编辑器下再运行会找不到null
        /// </summary>
        void OnApplicationQuit()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        public static T CreateInstance()
        {
            // Calls OnCreate on every call to CreateInstance, not only the first.
            if (Instance != null) Instance.OnCreate();
            return Instance;
        }

        protected virtual void OnCreate()
        {
        }
    }
}
