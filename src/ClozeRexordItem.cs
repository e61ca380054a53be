/*
 * Fills one record row from a ClozeRecordData and wires its two buttons to open the exam through
 * the Exam_DownLoadAssetsCtrl found under Canvas/DownLoadImage.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Networking;
using static UIEvent;

/// <summary>
/// 完形填空记录选单
/// </summary>
public class ClozeRexordItem : MonoBehaviour
{
    private ClozeRecordData _record;

    public Button examButton;

    public Button recordButton;

    public ClozeRecordData Record => _record;

    public void Init(ClozeRecordData clozeRecordData)
    {
        _record = clozeRecordData;
        // Texts are filled by child order: name, date, time spent, then score with a percent sign.
        var _texts = this.GetComponentsInChildren<TextMeshProUGUI>();
        _texts[0].text = _record.tpName;
        _texts[1].text = _record.date;
        int second = _record.spendTime % 60;
        int minute = _record.spendTime / 60;
        // spendTime is split into minutes and seconds without capping the minutes, so 125 gives
        // "02分05秒" and 3725 gives "62分05秒".
        _texts[2].text = minute.ToString("00") + "分" + second.ToString("00") + "秒";
        _texts[3].text = _record.score + "%";

        examButton.onClick.RemoveAllListeners();
        examButton.onClick.AddListener(() =>
        {
            // The controller is looked up again on each click, then its slider is reset and it is
            // activated before loading starts.
            Exam_DownLoadAssetsCtrl exam_download = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();

            exam_download.InitSlider();
            exam_download.gameObject.SetActive(true);
            exam_download.LoadClozeTitleExam(_record.titleid, false,"");
        });
        recordButton.onClick.RemoveAllListeners();
        recordButton.onClick.AddListener(() =>
        {
            Exam_DownLoadAssetsCtrl exam_download = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();

            exam_download.InitSlider();
            exam_download.gameObject.SetActive(true);
            // Unlike examButton, this passes the record id, true, and the time as mm:ss, for
            // example "02:05" for 125 seconds.
            exam_download.LoadClozeTitleExam(_record.id, true,minute.ToString("00") + ":" + second.ToString("00"));
        });
        
    }
}
