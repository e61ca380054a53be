/*
 * A singleton that owns the loading and no-data overlays and the tab row, keeping one tab's panel
 * open at a time. OnShow picks the first tab from Data flags and the exercise manager's IsMistakes
 * flag. Tab clicks are ignored while the loading overlay is showing.
 */
using UnityEngine;

public class MyInfo : UnityUISingleton<MyInfo>
{
    TagButton _tag;
    public GameObject loadingObj;
    public GameObject noDataObj;
    public TagButton wrongTopicTagButton;
    public TagButton wrongHomeworkTagButton;
    public TagButton examTagButton;
    public TagButton learnRecordButton;

    TagButton Tag
    {
        get { return _tag; }
        set
        {
            // Changing tags closes and deselects the previous one. The first assignment has
            // nothing to close.
            if (_tag != null && _tag != value)
            {
                _tag.panel.Close();
                _tag.CancleSelectTag();
            }
            _tag = value;
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }
    protected override void OnEnable()
    {
        // Hidden before the base OnEnable, so a loading overlay left on from an earlier visit does
        // not block tab clicks.
        if (loadingObj.activeSelf)
            loadingObj.SetActive(false);
        base.OnEnable();
        if(!Director.isSubject)
            Director.isSubject = true;
    }

    public void ShowLoading()
    {
        loadingObj.SetActive(true);
    }
    public void CloseLoading()
    {
        loadingObj.SetActive(false);
    }

    public void ShowNoData()
    {
        noDataObj.SetActive(true);
    }
    public void CloseNoData()
    {
        noDataObj.SetActive(false);
    }

    public void OnShow()
    {
        if (Data.isExaminationScore)
        {
            //打开考试成绩单
            OnTagButtonClicked(wrongHomeworkTagButton);
        }
        else if (Data.isSubjectExaminationScore)
        {
            //打开【单科】考试成绩单
            OnTagButtonClicked(examTagButton);
        }
        else
        {
            if (Singleton<ExercisesManager>.Instance.IsMistakes)
            {
                // Cleared before the tab opens, so the learning-record tab opens only once after
                // leaving from a weak-knowledge row.
                Singleton<ExercisesManager>.Instance.IsMistakes = false;
                OnTagButtonClicked(learnRecordButton);
            }
            else
            {
                OnTagButtonClicked(wrongTopicTagButton);
            }
        }
    }

    public void OnTagButtonClicked(TagButton _tag)
    {
        // Clicks are dropped while a panel is loading. MyExamination and MyHomework show the
        // overlay in Show and close it in GetData.
        if (loadingObj.activeSelf)
            return;
        Tag = _tag;
        Tag.SelectTag();
        Tag.panel.Show();
    }
}
