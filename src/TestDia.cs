using UnityEngine;

public class TestDia : MonoBehaviour
{
    public SetInputFields inputFields;
    // Start is called before the first frame update
    void Start()
    {
        // A sample string with symbols and spaces for exercising field generation.
        inputFields.SetTextAndInputFields("word.com > . ");
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
