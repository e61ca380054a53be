using UnityEngine;

public class Test : MonoBehaviour
{
    public SetInputFields setInput;
    string str = "OK, well, one last question — do you eat ice-cream after dinner? ";

    // Start is called before the first frame update
    void Start()
    {
        // The sample mixes commas, a dash, a hyphenated word and a trailing space to exercise the
        // parser.
        setInput.SetTextAndInputFields(str);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F5))
        {
            // F5 rebuilds to test new random blanks.
            setInput.SetTextAndInputFields(str);
        }
    }
}
