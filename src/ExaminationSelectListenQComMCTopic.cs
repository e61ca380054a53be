/*
 * Holds a single listening multiple-choice problem. Init forwards topic.single to its one child
 * control with index 0 and istype false, so the child reads the problem's own fields rather than a
 * questions list.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class ExaminationSelectListenQComMCTopic : ExaminationTopicBase
{
    public ExaminationChoiseProblemBase examinationChoiseProblemBase;

    public override void Start()
    {

    }

    public override void Update()
    {
        base.Update();
    }

    private void OnEnable()
    {
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }


    public override void Init(ExaminationTopicDate choise)
    {
        base.Init(choise);
        topic = choise;
        examinationChoiseProblemBase.Init(choise.single, 0, false, this);
    }

}
