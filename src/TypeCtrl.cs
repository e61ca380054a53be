/*
 * Shows practice progress for each question-type entry in types as the fill of its ScheduleImage
 * child. Init looks each active entry up by the opened degree name plus the entry's label, and it
 * empties every fill when there is no data.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TypeCtrl : MonoBehaviour
{
    public GameObject[] types;
    public PracticeDegreeCtrl practiceDegree;
    public PracticeDegreeData.PracticeDegreeStruct practiceDegreeStruct;
    private void OnEnable()
    {
    }
    public void Init()
    {
        // With no data, every entry, active or not, is reset to an empty fill.
        if (practiceDegree.practiceDegree == null)
        {
            for (int i = 0; i < types.Length; i++)
            {
                types[i].transform.Find("ScheduleImage").GetComponent<Image>().fillAmount = 0;
            }
            return;
        }
        for (int i = 0; i < types.Length; i++)
        {
            if (types[i].gameObject.activeSelf == true)
            {
                // The lookup key is practiceDegreeName[openNum] + "-" + the label text. Inactive
                // entries are skipped and keep their previous fill.
                practiceDegreeStruct = practiceDegree.FindPracticeDegree(practiceDegree.practiceDegree, practiceDegree.practiceDegreeName[practiceDegree.openNum] + "-" + types[i].GetComponentInChildren<Text>().text);
                if (practiceDegreeStruct != null)
                {
                    Debug.Log("题型： " + practiceDegree.practiceDegreeName[practiceDegree.openNum] + "-" + types[i].GetComponentInChildren<Text>().text);
                    // scoring_average is read as a percentage, so 75 gives a fill of 0.75; at 100
                    // or more the fill reaches 1 and the Image child is hidden.
                    types[i].transform.Find("ScheduleImage").GetComponent<Image>().fillAmount = practiceDegreeStruct.scoring_average * 0.01f;
                    if (types[i].transform.Find("ScheduleImage").GetComponent<Image>().fillAmount >= 1)
                    {
                        types[i].transform.Find("Image").gameObject.SetActive(false);
                    }
                }
                else
                {
                    Debug.Log("没有题型： " + practiceDegree.practiceDegreeName[practiceDegree.openNum] + "-" + types[i].GetComponentInChildren<Text>().text);
                    types[i].transform.Find("ScheduleImage").GetComponent<Image>().fillAmount = 0;
                }
            }
        }
    }
}
