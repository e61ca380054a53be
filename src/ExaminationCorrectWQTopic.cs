/*
 * Topic wrapper for a correction question: Init passes the topic's complex data to its single
 * child view as sub-question 0, with itself as parent so the child takes the paper and topic
 * indices.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// 改错题选项控制
/// </summary>
public class ExaminationCorrectWQTopic : ExaminationTopicBase
{

    public ExaminationChoiseProblemBase examinationChoiseProblemBase;

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
    }
    void OnEnable()
    {
        StartCoroutine(Tools.UpdateLayout(this.GetComponent<RectTransform>(), null));
    }

    public override void Init(ExaminationTopicDate choise)
    {
        base.Init(choise);

        topic = choise;

        examinationChoiseProblemBase.Init(choise.complex, 0, true, this);
    }
}
