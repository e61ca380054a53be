/*
 * Keeps one persistent instance reachable through a static field and, on request, copies Unity log
 * messages into a text file under the persistent data path. Awake keeps the first instance alive
 * across scene loads and destroys later ones. InitLogger must run before anything reaches the
 * file. OnQuitPK clears the static reference and points the SingsoundEngine callback at the
 * manager's callback before destroying the object.
 */
using System.IO;
using UnityEngine;

public class GlobalControl : MonoBehaviour
{
    public static GlobalControl Get;

    string fullPath;
    private void Awake()
    {


        if (Get != null)
        {
            // A duplicate is removed at once, and the return leaves Get pointing at the first
            // instance.
            DestroyImmediate(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);

        Get = this;
    }
    private void OnApplicationQuit()
    {

    }


    public void InitLogger()
    {
        fullPath = Application.persistentDataPath + "/output.txt";
        if (File.Exists(fullPath))
        {
            File.Delete(fullPath);
        }

        // Removes every "/output.txt" from the path to get the folder.
        string dir = fullPath.Replace("/output.txt", "");
        if (Directory.Exists(dir))
        {
            File.Create(fullPath).Close();//先创建一个文件出来
            // The handler is only added when the folder exists, so otherwise nothing is ever
            // written.
            Application.logMessageReceived += logCallBack;

        }
        else
        {
            Debug.LogError("directory is not exist");
        }
    }

    void logCallBack(string condition, string stackTrace, LogType type)
    {
        // The file is opened and closed for every message. Messages are dropped if the file is
        // gone.
        if (File.Exists(fullPath))
        {
            using (StreamWriter sw = File.AppendText(fullPath))
            {
                sw.WriteLine(condition);
                sw.WriteLine(stackTrace);
            }
        }

    }

    public void OnQuitPK()
    {
        GlobalControl.Get = null;
        SingsoundEngine.Get.CallBack = Singleton<SingsoundEngineManager>.Instance.CallBack;
        Destroy(this.gameObject);
    }
}
