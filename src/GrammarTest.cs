using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Both methods are empty, so this component does nothing when it is attached.
/// </summary>
public class GrammarTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
