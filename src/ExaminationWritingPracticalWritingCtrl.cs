/*
 * Writing item that, after the base setup, shows the problem's id as its number without the
 * trailing dot the other items add.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExaminationWritingPracticalWritingCtrl : ExaminationChoiseProblemBase
{
    public override void Start()
    {
    }

    public override void Update()
    {
    }

    private void OnEnable()
    {
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }

    public override void Init(ExaminationChoiseProblemDate choise, int index, bool istype, ExaminationTopicBase pExaminationTopicBas)
    {
        base.Init(choise, index, istype, pExaminationTopicBas);
        indexText.text = choise.id.ToString();
    }
}
