/*
 * Shows a score-rate bar for each of eight question types and keeps at most one detail panel open
 * at a time. On enable it fetches practice data, fills the bars through Init and opens the first
 * type. onTypeButtonClicked tracks the open panel's index in openNum, or -1 for none. It stores
 * the matching PracticeDegree before initializing that panel's TypeCtrl. The two
 * FindPracticeDegree overloads search a PracticeDegree's secondary list by title type.
 */
using UnityEngine;
using UnityEngine.UI;

public class PracticeDegreeCtrl : MonoBehaviour
{
    public Transform listeningType;//听力
    public Transform selectType;//选择
    public Transform completionType;//填空
    public Transform translateType;//翻译
    public Transform clozeTestType;//完形填空
    public Transform readingType;//阅读
    public Transform correctionType;//改错
    public Transform spokenType;//口语

    public PracticeDegreeData degreeData;

    /// <summary>
    /// Indexes must line up with practiceDegreeName: index 0 is listening and index 7 is spoken.
    /// </summary>
    public GameObject[] types;//点击题型后弹出来的面板

    public string[] practiceDegreeName = new string[]
    {
        "听力","选择","填空","翻译","完形填空","阅读理解","改错","口语"
    };

    public PracticeDegreeData.PracticeDegree practiceDegree;

    /// <summary>
    /// -1 means no panel is open; otherwise it is the index into types of the open panel.
    /// </summary>
    public int openNum = -1;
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
        openNum = -1;
        // An empty data object is set before the request, so clicks made before the response still
        // pass the null check in onTypeButtonClicked.
        degreeData = new PracticeDegreeData();
        StartCoroutine(WebTools.GetPracticeDegree(
            (str, b) =>
            {
                if (b)
                {
                    Debug.Log("获取用户题型得分率成功: " + str);
                    degreeData = JsonUtility.FromJson<PracticeDegreeData>(str);
                    Init();
                    // openNum was reset to -1 above and OnDisable hid the last panel, so this
                    // opens the first panel.
                    onTypeButtonClicked(0);
                }
                else
                {
                    Debug.Log("获取用户题型得分率失败: " + str);
                }
            }
            ));
    }

    private void OnDisable()
    {
        // Hides the open panel; openNum itself is reset on the next enable.
        if(openNum>-1)
        types[openNum].SetActive(false);
    }

    /// <summary>
    /// num must be a valid index into both types and practiceDegreeName. Trace starting from -1:
    /// clicking 2 sets openNum to 2 and opens panel 2. Clicking 2 again closes it and sets -1.
    /// Clicking 5 while 2 is open closes 2 and opens 5.
    /// </summary>
    public void onTypeButtonClicked(int num)
    {
        if (num == openNum)
        {
            types[num].SetActive(false);
            openNum = -1;
        }
        else
        {
            if (openNum != -1)
            {
                types[openNum].SetActive(false);
            }
            openNum = num;
        }
        // The activeSelf check keeps a panel that is already visible from being initialized a
        // second time.
        if (!types[num].activeSelf&&degreeData!=null && openNum>-1)
        {
            // Set before the panel is activated and TypeCtrl.Init runs; null when the data has no
            // entry under that name.
            practiceDegree = degreeData.FindPracticeDegree(practiceDegreeName[num]);
            types[num].SetActive(true);
            types[num].GetComponent<TypeCtrl>().Init();
        }
    }

    void Init()
    {
        if (degreeData != null)
        {
            Debug.Log("开始初始化");
            if (degreeData.FindPracticeDegree("听力") != null)
            {
                // scoring_average is read as a percentage, so 85 fills 0.85 of the bar. A value of
                // 100 or more fills the whole bar and hides the "Image" child. A type missing from
                // the data gets an empty bar. The same pattern repeats for each of the eight
                // types, each looked up by name.
                listeningType.Find("ScheduleImage").GetComponent<Image>().fillAmount = degreeData.FindPracticeDegree("听力").scoring_average * 0.01f;
                if (listeningType.Find("ScheduleImage").GetComponent<Image>().fillAmount >= 1f)
                {
                    listeningType.Find("Image").gameObject.SetActive(false);
                }
            }
            else
            {
                listeningType.Find("ScheduleImage").GetComponent<Image>().fillAmount = 0;
            }
            if (degreeData.FindPracticeDegree("选择") != null)
            {
                selectType.Find("ScheduleImage").GetComponent<Image>().fillAmount = degreeData.FindPracticeDegree("选择").scoring_average * 0.01f;
                if (selectType.Find("ScheduleImage").GetComponent<Image>().fillAmount >= 1f)
                {
                    selectType.Find("Image").gameObject.SetActive(false);
                }
            }
            else
            {
                selectType.Find("ScheduleImage").GetComponent<Image>().fillAmount = 0;
            }

            if (degreeData.FindPracticeDegree("填空") != null)
            {
                completionType.Find("ScheduleImage").GetComponent<Image>().fillAmount = degreeData.FindPracticeDegree("填空").scoring_average * 0.01f;
                if (completionType.Find("ScheduleImage").GetComponent<Image>().fillAmount >= 1f)
                {
                    completionType.Find("Image").gameObject.SetActive(false);
                }
            }
            else
            {
                completionType.Find("ScheduleImage").GetComponent<Image>().fillAmount = 0;
            }
            if (degreeData.FindPracticeDegree("翻译") != null)
            {
                translateType.Find("ScheduleImage").GetComponent<Image>().fillAmount = degreeData.FindPracticeDegree("翻译").scoring_average * 0.01f;
                if (translateType.Find("ScheduleImage").GetComponent<Image>().fillAmount >= 1f)
                {
                    translateType.Find("Image").gameObject.SetActive(false);
                }
            }
            else
            {
                translateType.Find("ScheduleImage").GetComponent<Image>().fillAmount = 0;

            }
            if (degreeData.FindPracticeDegree("完形填空") != null)
            {
                clozeTestType.Find("ScheduleImage").GetComponent<Image>().fillAmount = degreeData.FindPracticeDegree("完形填空").scoring_average * 0.01f;
                if (clozeTestType.Find("ScheduleImage").GetComponent<Image>().fillAmount >= 1f)
                {
                    clozeTestType.Find("Image").gameObject.SetActive(false);
                }
            }
            else
            {
                clozeTestType.Find("ScheduleImage").GetComponent<Image>().fillAmount = 0;
            }
            if (degreeData.FindPracticeDegree("阅读理解") != null)
            {
                readingType.Find("ScheduleImage").GetComponent<Image>().fillAmount = degreeData.FindPracticeDegree("阅读理解").scoring_average * 0.01f;
                if (readingType.Find("ScheduleImage").GetComponent<Image>().fillAmount >= 1f)
                {
                    readingType.Find("Image").gameObject.SetActive(false);
                }
            }
            else
            {
                readingType.Find("ScheduleImage").GetComponent<Image>().fillAmount = 0;

            }
            if (degreeData.FindPracticeDegree("改错") != null)
            {
                correctionType.Find("ScheduleImage").GetComponent<Image>().fillAmount = degreeData.FindPracticeDegree("改错").scoring_average * 0.01f;
                if (correctionType.Find("ScheduleImage").GetComponent<Image>().fillAmount >= 1f)
                {
                    correctionType.Find("Image").gameObject.SetActive(false);
                }
            }
            else
            {
                correctionType.Find("ScheduleImage").GetComponent<Image>().fillAmount = 0;
            }
            if (degreeData.FindPracticeDegree("口语") != null)
            {
                spokenType.Find("ScheduleImage").GetComponent<Image>().fillAmount = degreeData.FindPracticeDegree("口语").scoring_average * 0.01f;
                if (spokenType.Find("ScheduleImage").GetComponent<Image>().fillAmount >= 1f)
                {
                    spokenType.Find("Image").gameObject.SetActive(false);
                }
            }
            else
            {
                spokenType.Find("ScheduleImage").GetComponent<Image>().fillAmount = 0;
            }
        }
    }

    public PracticeDegreeData.PracticeDegreeStruct FindPracticeDegree(PracticeDegreeData.PracticeDegree practiceDegree, string titleType)
    {
        // Scans the whole list, logging each title_type, and keeps the last entry whose title_type
        // equals titleType exactly. Returns null when practiceDegree is null or nothing matches.
        PracticeDegreeData.PracticeDegreeStruct practiceDegreeStruct = null;
        if (practiceDegree != null)
        {
            foreach (var item in practiceDegree.secondary)
            {
                Debug.Log(item.title_type);
                if (titleType == item.title_type)
                {
                    practiceDegreeStruct = item;
                }
            }
        }

        return practiceDegreeStruct;
    }

    public PracticeDegreeData.PracticeDegreeStruct FindPracticeDegree(PracticeDegreeData.PracticeDegree practiceDegree,string titleType1, string type2)
    {
        PracticeDegreeData.PracticeDegreeStruct practiceDegreeStruct = null;
        if (practiceDegree != null)
        {
            // secondary must be non-null. List.Find returns the first entry whose title_type
            // contains both substrings, or null if none does.
            practiceDegreeStruct = practiceDegree.secondary.Find(p => p.title_type.Contains(titleType1) && p.title_type.Contains(type2));
        }
        return practiceDegreeStruct;
    }
}
