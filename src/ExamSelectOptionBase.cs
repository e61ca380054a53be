/*
 * Marks one answer option in answer review. Both Init overloads first hide the red and green
 * markers. If the question was answered, the user's chosen option turns green when right or red
 * when wrong, and the right option turns green when the user picked another. The overloads differ
 * only in option type and in which manager's isLookAnswer they read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using static Data;
using TMPro;
public class ExamSelectOptionBase : MonoBehaviour
{
    public Text indexText;
    public TextMeshProUGUI indexText_Tmp;
    public GameObject selectedObj;

    public GameObject redObj;
    public GameObject greenObj;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public virtual void Init(Option option, bool isDo, List<string> selfAnswer, bool isRight, string rightAnswer)
    {
        this.redObj?.SetActive(false);
        this.greenObj?.SetActive(false);
        if (ExamManagerBase.Instance.isLookAnswer)
        {
            if (isDo)
            {
                // Only the first entry of selfAnswer is compared with this option's id.
                if (option.id == selfAnswer[0])
                {
                    if (isRight) this.greenObj?.SetActive(true);
                    else this.redObj?.SetActive(true);
                }
                else if (option.id == rightAnswer)
                {
                    this.greenObj?.SetActive(true);
                }
            }
        }
    }

    public virtual void Init(ExaminationOptionDate option, bool isDo, List<string> selfAnswer, bool isRight, string rightAnswer,int pIdx)
    {
        this.redObj?.SetActive(false);
        this.greenObj?.SetActive(false);
        if (ExaminationManagerBase.Instance.isLookAnswer)
        {
            if (isDo)
            {
                if (option.id == selfAnswer[0])
                {
                    if (isRight) this.greenObj?.SetActive(true);
                    else this.redObj?.SetActive(true);
                }
                else if (option.id == rightAnswer)
                {
                    this.greenObj?.SetActive(true);
                }
            }
        }
    }
}
