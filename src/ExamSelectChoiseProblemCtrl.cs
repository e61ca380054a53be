/*
 * Sets up one multiple-choice question card. After the base setup, it shows the title image's
 * parent only when the question has a non-blank image. It then picks the image-option panel or the
 * text-option panel from the first option's type and passes the question to that panel's
 * ExamSelectOptionsCtrl. Each time the card is enabled, it starts a layout refresh on its own
 * RectTransform.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ExamSelectChoiseProblemCtrl : ExamChoiseProblemBase
{

    public GameObject textOptionsObj;
    public GameObject imageOptionObj;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnEnable()
    {
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }

    public override void Init(ChoiseProblem choise, int index)
    {
        base.Init(choise, index);

        choiseProblem = choise;

        if (choise != null)
        {
            if (choise.image != null && choise.image.Trim() != "")
            {
                titleImage.transform.parent.gameObject.SetActive(true);
            }

            if (choise.options != null && choise.options.Count > 0)
            {
                // Only the first option's type decides; any type other than IMG or TEXT leaves
                // both panels unchanged.
                if (choise.options[0].type == "IMG")
                {
                    imageOptionObj.SetActive(true);
                    textOptionsObj.SetActive(false);
                    imageOptionObj.GetComponent<ExamSelectOptionsCtrl>().Init(choise);
                }

                if (choise.options[0].type == "TEXT")
                {
                    imageOptionObj.SetActive(false);
                    textOptionsObj.SetActive(true);
                    textOptionsObj.GetComponent<ExamSelectOptionsCtrl>().Init(choise);
                }
            }
        }

    }

}
