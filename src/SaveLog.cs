using System;
using System.IO;
using UnityEngine;

namespace UtilityCore_Tools
{
    /// <summary>
    /// Writes every log line of the run to persistentDataPath/AI/Unitylog.txt, the file the
    /// settings page sends with a feedback report. The file is started afresh at each run.
    /// </summary>
    public class SaveLog : MonoBehaviour
    {
        public static string LogPath => Application.persistentDataPath + "/AI/Unitylog.txt";

        private StreamWriter writer;

        void Awake()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LogPath));
            writer = new StreamWriter(LogPath, false) { AutoFlush = true };
            Application.logMessageReceived += OnLog;
        }

        void OnLog(string condition, string stackTrace, LogType type)
        {
            writer?.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + type + "] " + condition);
            if (type == LogType.Exception || type == LogType.Error)
                writer?.WriteLine(stackTrace);
        }

        void OnDestroy()
        {
            Application.logMessageReceived -= OnLog;
            writer?.Dispose();
            writer = null;
        }
    }
}
