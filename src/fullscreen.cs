using UnityEngine;

public class fullscreen : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // GetKey is true on every frame the key is held, so the resolution is set again on each of
        // those frames.
        if (Input.GetKey("escape"))
        {
            Screen.SetResolution(1280, 720, false);
            Screen.fullScreen = false;
            LogManager.Log(Screen.width + " " +  Screen.height);
        }
        if (Input.GetKey("a"))
        {
            Screen.SetResolution(1920, 1080, true);
            Screen.fullScreen = true;
            LogManager.Log(Screen.width + " " + Screen.height);
        }
    }
}
