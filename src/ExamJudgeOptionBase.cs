using UnityEngine;
using UnityEngine.UI;

public class ExamJudgeOptionBase : ExamChoiseProblemBase
{
    public Toggle trueToggle;
    public Toggle falseToggle;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// 填充试题
    /// </summary>
    /// <param name="choise">题目</param>
    public override void Init(ChoiseProblem choise,int index)
	{
        base.Init(choise,index);
    }

    protected virtual void SetSelfAnswer(ChoiseProblem choise)
	{
       
    }
    /// <summary>
    /// 设置Toggle
    /// </summary>
    /// <param name="choise"></param>
    protected virtual void InitToggle(ChoiseProblem choise)
	{
        //如果答过了就设置响应的Toggle
        if (choise.isDo && choise.selfAnswer!=null && choise.selfAnswer.Count>0)
        {
            // "T" or "A" counts as true and "F" or "B" as false, ignoring case. Any other value
            // leaves both toggles unchanged.
            if (choise.selfAnswer[0].ToUpper() == "T"
                || choise.selfAnswer[0].ToUpper() == "A")
            {
                trueToggle.isOn = true;
            }
            else if(choise.selfAnswer[0].ToUpper() == "F"
                || choise.selfAnswer[0].ToUpper() == "B")
            {
                falseToggle.isOn = true;
            }
        }
    }
}
