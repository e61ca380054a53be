using UnityEngine;

public class SaveOut : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Runs once, 600 seconds after Start; the string must match Saveout's name.
        Invoke("Saveout", 600);
    }

    private void Saveout()
    {
        StartCoroutine(WebTools.SaveOut(null));
    }
}
