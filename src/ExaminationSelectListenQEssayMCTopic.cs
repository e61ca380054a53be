/*
 * Builds a listen-to-passage question group from choise.complex. Init hands the group's audio to
 * the listen button and destroys every question clone left by an earlier Init. It then clones the
 * hidden template once for each entry in complex.questions and initialises each clone with its
 * index. The clones share the template's parent and are tracked in choiseProblemBasesList so the
 * next Init can remove them. Finally the layout of the template's grandparent is refreshed.
 */
using static AILayer.AiEngine;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 听短文单选和听短文简答
/// </summary>
public class ExaminationSelectListenQEssayMCTopic : ExaminationTopicBase
{
    public ExaminationChoiseProblemBase examinationChoiseProblemBase;  //选择题
    public ExaminationListenButtonCtrl examinationListenButtonCtrl; //听录音

    private List<ExaminationChoiseProblemBase> choiseProblemBasesList;

    public override void Start()
    {
    }
    public override void Update()
    {
        base.Update(); 
    }
    private void OnEnable()
    {
        StartCoroutine(Tools.UpdateLayout(gameObject.GetComponent<RectTransform>()));
    }
    public override void Init(ExaminationTopicDate choise)
    {
        base.Init(choise);
        topic = choise;
        // The template is never shown itself; it only serves as the source for the clones.
        examinationChoiseProblemBase.gameObject.SetActive(false);
        examinationListenButtonCtrl.Init(ExaminationManager.Get.GetAudioClipByID(choise.complex.listeningAudio));
        if (choiseProblemBasesList == null)
        {
            choiseProblemBasesList = new List<ExaminationChoiseProblemBase>();
        }
        for (int i = 0; i < choiseProblemBasesList.Count; i++)
        {
            Destroy(choiseProblemBasesList[i].gameObject);
        }
        choiseProblemBasesList.Clear();

        for (int i = 0; i < choise.complex.questions.Count; i++)
        {
            ExaminationChoiseProblemBase p = Instantiate(examinationChoiseProblemBase, examinationChoiseProblemBase.transform.parent);
            choiseProblemBasesList.Add(p);

            p.Init(choise.complex, i, true,this);

            // Clone i goes to sibling slot 3 + i. With three questions the clones take slots 3, 4
            // and 5, after the first three children of the parent.
            p.transform.SetSiblingIndex(3 + i); //先默认将题目放在第四
            p.gameObject.SetActive(true);
        }
        StartCoroutine(Tools.UpdateLayout(examinationChoiseProblemBase.transform.parent.parent.GetComponent<RectTransform>()));
    }
}
