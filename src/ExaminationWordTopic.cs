/*
 * Topic card for a group of word sub-questions. Init hides the item template and clones it once
 * per entry in complex.questions. Each clone receives the shared complex data, its index and this
 * card, so it reads its own sub-question. Clones are placed in question order, and the
 * grandparent's layout is refreshed after all of them are added.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ExaminationWordTopic : ExaminationTopicBase
{

    public ExaminationChoiseProblemBase examinationChoiseProblemBase; //填空对象
    private List<GameObject> gameObjects;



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


    /// <summary>
    ///  组
    /// </summary>
    /// <param name="choise"></param>
    public override void Init(ExaminationTopicDate choise)
    {
        base.Init(choise);
        topic = choise;


        if (gameObjects == null)
        {
            gameObjects = new List<GameObject>();
        }
        // Items cloned earlier are tracked in gameObjects, so this cleanup removes
        // them when Init runs again.
        for (int i = 0; i < gameObjects.Count; i++)
        {
            Destroy(gameObjects[i]);
        }
        gameObjects.Clear();


        examinationChoiseProblemBase.gameObject.SetActive(false);
        for (int i = 0; i < choise.complex.questions.Count; i++)
        {
            ExaminationChoiseProblemBase item = Instantiate(examinationChoiseProblemBase, examinationChoiseProblemBase.transform.parent) as ExaminationChoiseProblemBase;
            item.gameObject.SetActive(true);
            // Sibling index 2 + i places the clones in question order after the parent's first two
            // children: question 0 goes at 2, question 1 at 3.
            item.transform.SetSiblingIndex(2 + i);
            item.Init(choise.complex, i, true, this);
            gameObjects.Add(item.gameObject);
        }

        StartCoroutine(Tools.UpdateLayout(examinationChoiseProblemBase.transform.parent.parent.GetComponent<RectTransform>()));
    }

}
