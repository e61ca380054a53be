using UnityEngine;

namespace Scene_Tools
{
    /// <summary>
    /// In a test build, logs once a minute how long the app has run and its frame rate over that
    /// minute.
    /// </summary>
    public class TimeTest : MonoBehaviour
    {
        public float interval = 60f;

        private float lastTime;
        private int lastFrame;

        void Start()
        {
            lastTime = Time.realtimeSinceStartup;
            lastFrame = Time.frameCount;
        }

        void Update()
        {
            float now = Time.realtimeSinceStartup;
            if (now - lastTime < interval)
                return;
            float fps = (Time.frameCount - lastFrame) / (now - lastTime);
            Debug.Log("运行时间：" + (int)now + "s，帧率：" + fps.ToString("F1"));
            lastTime = now;
            lastFrame = Time.frameCount;
        }
    }
}
