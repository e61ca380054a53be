/*
 * Tags a cloned list row with the paper or score record it shows. ExaminationPanel reads these
 * back as sort keys, and each row uses only one of the two fields.
 */
using UnityEngine;

public class ExaminationRecordItem : MonoBehaviour {

    private ExaminationPaperData examinationPaperData;
    private ExaminationRecordData examinationRecordData;


    public void Init(ExaminationPaperData pExaminationRecordItem)
    {
        examinationPaperData = pExaminationRecordItem;
    }
    public void Init(ExaminationRecordData pExaminationRecordItem)
    {
        examinationRecordData = pExaminationRecordItem;
    }
    public ExaminationPaperData GetPaperData()
    {
        return examinationPaperData;
    }
    public ExaminationRecordData GetRecordData()
    {
        return examinationRecordData;
    }

}
