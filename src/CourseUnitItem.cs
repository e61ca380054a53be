/*
 * One entry in a course's unit list. Init styles it as an exam ("P") or video ("V") item from a
 * CourseBookDesc. A click stores that description in Data.openCourseBookDesc, then either prepares
 * the examination manager and opens the download panel for the paper, or hands the title and id to
 * VideoManager and starts playback through Director.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class CourseUnitItem : MonoBehaviour
{
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI rateText;
    public TextMeshProUGUI scoreText;
    public Image bgImage;
    public GameObject examImage;
    public GameObject videoImage;

    public Sprite videoSprite;
    public Sprite examSprite;

    private string path = "Teacher/";

    public CourseBookDesc courseBookDesc;
    /// <summary>
    /// Sprites are loaded before styling so any resource overrides apply. The score area
    /// (scoreText's grandparent) is always hidden. Types other than "P" and "V" keep the existing
    /// background and icon states.
    /// </summary>
    internal void Init(CourseBookDesc pCourseBookDesc)
    {
        LoadSprite();
        courseBookDesc = pCourseBookDesc;
        nameText.text = courseBookDesc.title;
        scoreText.transform.parent.parent.gameObject.SetActive(false);
        if (courseBookDesc.type.Equals("P"))
        {
            bgImage.sprite = examSprite;
            examImage.gameObject.SetActive(true);
            videoImage.gameObject.SetActive(false);
        }
        else if (courseBookDesc.type.Equals("V"))
        { 
            bgImage.sprite = videoSprite;
            examImage.gameObject.SetActive(false);
            videoImage.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Replaces the inspector sprites only when a matching resource is found; otherwise the
    /// assigned ones stay.
    /// </summary>
    private void LoadSprite()
    {
        var tSprite = Resources.Load<Sprite>(path + "/P");
        if (tSprite != null)
        {
            examSprite = tSprite;
        }
        var vSprite = Resources.Load<Sprite>(path + "/V");
        if (vSprite != null)
        {
            videoSprite = vSprite;
        }
    }

    public void onButtonClicked()
    {
        Data.openCourseBookDesc = courseBookDesc;
        // For "P", the description's id becomes the paper ID and any previous record data is
        // cleared, so the paper opens fresh rather than as a record.
        if (courseBookDesc.type.Equals("P"))
        {
            ExaminationManager.Get.examinationPaperData = new ExaminationPaperData();
            ExaminationManager.Get.examinationPaperData.paperID = courseBookDesc.id;
            ExaminationManager.Get.examinationPaperData.tpName = courseBookDesc.title;
            ExaminationManager.Get.examinationRecordData = null;
            onExamButtonClicked(courseBookDesc.id, false);
        }
        else if (courseBookDesc.type.Equals("V"))
        {
            // For "V", the description id is used as the video URL and the title as the name
            // before Director.InitNcv is called.
            Singleton<VideoManager>.Instance.name = Data.openCourseBookDesc.title;
            Singleton<VideoManager>.Instance.url = Data.openCourseBookDesc.id;
            Debug.Log(Singleton<VideoManager>.Instance.url);
            Director.InitNcv();
        }
    }

    /// <summary>
    /// Finds the "DownLoadImage" object under "Canvas" by path. It resets the slider before showing
    /// the panel, and once the paper loads, the callback marks the Director as in a game and in a
    /// course.
    /// </summary>
    private void onExamButtonClicked(string pPaperID, bool isRecord)
    {
        Exam_DownLoadAssetsCtrl downLoad = GameObject.Find("Canvas").transform.Find("DownLoadImage").GetComponent<Exam_DownLoadAssetsCtrl>();
        downLoad.InitSlider();
        downLoad.gameObject.SetActive(true);
        downLoad.LoadExamInationPaper(pPaperID, isRecord, () =>
        {
            Director.inGame = true;
            Director.inCourse = true;
        }, null);
    }
}
