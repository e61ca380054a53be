using UnityEngine;
using UnityEngine.UI;

public class ExamInputOptionBase: ExamChoiseProblemBase
{
    public InputField inputField;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Adds nothing beyond the base Init. Handling of the input field is left to subclasses.
    /// </summary>
    public override void Init(ChoiseProblem choise , int index)
	{
        base.Init(choise , index);
    }
}
