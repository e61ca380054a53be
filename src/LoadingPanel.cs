/*
 * Each time the panel is enabled, downloads seven data sets in parallel coroutines: a paper
 * similarity set and six exercise papers (written, listen and spoken, each for modes 0 and 1). A
 * request's success callback raises OkCount and updates the progress text and slider. Its failure
 * callback starts the same request again. Once all seven have reported, the panel hides itself and
 * shows examObj.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : MonoBehaviour
{
    public Text text;
    public Slider slider;
    /// <summary>
    /// Number of requests that have finished; only success callbacks raise it, and DownLoadAllData
    /// resets it.
    /// </summary>
    int OkCount = 0;
    /// <summary>
    /// 需要下载的数量
    /// </summary>
    int DownLoadCount = 7;

    public GameObject examObj;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 下载所有数据
    /// </summary>
    public void DownLoadAllData()
    {
        // Must equal the number of DownLoad calls below. If it is too high, SetSlider never hands
        // off; if it is too low, the hand-off happens early.
        DownLoadCount = 7;
        OkCount = 0;
        DownLoad();
        DownLoad01();
        DownLoad02();
        DownLoad03();
        DownLoad11();
        DownLoad12();
        DownLoad13();
    }

    /// <summary>
    /// 文本相似数据
    /// </summary>
    public void DownLoad()
    {
        StartCoroutine(WebTools.GetPaperSimilarity(
            (str) =>
            {
                // The response is parsed and saved as similarity.json before the request counts as
                // done.
                GetPaperSimilarityData getPaperSimilarityData = JsonUtility.FromJson<GetPaperSimilarityData>(str);
                Tools.SaveJson(getPaperSimilarityData, Constants.ExamPaperSimilarityDataJsonPath, "similarity.json");
                OkCount++;
                SetSlider();
            },
            () =>
            {
                // The failure callback takes no arguments and calls DownLoad again, which starts a
                // fresh coroutine for the same request.
                DownLoad();
            }));
    }

    public void DownLoad11()
    {
        StartCoroutine(WebTools.GetISExistsExercisePaper(
            "written",
            1,
            (str, b) =>
            {
                // A false flag still counts as finished; it just writes no paper file.
                if (!b)
                {
                    Debug.Log("真题模式中：没有笔试锻炼模式的试卷");
                }
                else
                {
                    Debug.Log("真题模式中：获取笔试锻炼模式的试卷成功");
                    // Needs Data.loginData to be set. Files go to
                    // streamingAssets/<account>/Paper/ExerciseData/ and are named by type and
                    // mode, such as written_1.json.
                    Tools.SaveData(Application.streamingAssetsPath + "/" + Data.loginData.data.account + "/Paper/ExerciseData/", "written_1.json", str);
                }
                OkCount++;
                SetSlider();
            },
            () =>
            {
                DownLoad11();
            }));
    }

    public void DownLoad12()
    {
        StartCoroutine(WebTools.GetISExistsExercisePaper(
            "listen",
            1,
            (str, b) =>
            {
                if (!b)
                {
                    Debug.Log("真题模式中：没有听力锻炼模式的试卷");
                }
                else
                {
                    Debug.Log("真题模式中：获取听力锻炼模式的试卷成功");
                    Tools.SaveData(Application.streamingAssetsPath + "/" + Data.loginData.data.account + "/Paper/ExerciseData/", "listen_1.json", str);
                }
                OkCount++;
                SetSlider();
            },
            () =>
            {
                DownLoad12();
            }));
    }

    public void DownLoad13()
    {
        StartCoroutine(WebTools.GetISExistsExercisePaper(
            "spoken",
            1,
            (str, b) =>
            {
                if (!b)
                {
                    Debug.Log("真题模式中：没有口语锻炼模式的试卷");
                }
                else
                {
                    Debug.Log("真题模式中：获取口语锻炼模式的试卷成功: " + str);
                    Tools.SaveData(Application.streamingAssetsPath + "/" + Data.loginData.data.account + "/Paper/ExerciseData/", "spoken_1.json", str);
                }
                OkCount++;
                SetSlider();
            },
            () =>
            {
                DownLoad13();
            }));
    }

    /// <summary>
    /// 模拟模式中的笔试锻炼
    /// </summary>
    public void DownLoad01()
    {
        StartCoroutine(WebTools.GetISExistsExercisePaper(
            "written",
            0,
            (str, b) =>
            {
                if (!b)
                {
                    Debug.Log("模拟模式中：没有笔试锻炼模式的试卷");
                }
                else
                {
                    Debug.Log("模拟模式中：获取笔试锻炼模式的试卷成功");
                    Tools.SaveData(Application.streamingAssetsPath + "/" + Data.loginData.data.account + "/Paper/ExerciseData/", "written_0.json", str);
                }
                OkCount++;
                SetSlider();
            },
            () =>
            {
                DownLoad01();
            }));
    }

    /// <summary>
    /// 模拟模式中的听力锻炼
    /// </summary>
    public void DownLoad02()
    {
        StartCoroutine(WebTools.GetISExistsExercisePaper(
            "listen",
            0,
            (str, b) =>
            {
                if (!b)
                {
                    Debug.Log("模拟模式中：没有听力锻炼模式的试卷");
                }
                else
                {
                    Debug.Log("模拟模式中：获取听力锻炼模式的试卷成功");
                    Tools.SaveData(Application.streamingAssetsPath + "/" + Data.loginData.data.account + "/Paper/ExerciseData/", "listen_0.json", str);
                }
                OkCount++;
                SetSlider();
            },
            () =>
            {
                DownLoad02();
            }));
    }

    /// <summary>
    /// 模拟模式中的口语锻炼
    /// </summary>
    public void DownLoad03()
    {
        StartCoroutine(WebTools.GetISExistsExercisePaper(
            "spoken",
            0,
            (str, b) =>
            {
                if (!b)
                {
                    Debug.Log("模拟模式中：没有口语锻炼模式的试卷");
                }
                else
                {
                    Debug.Log("模拟模式中：获取口语锻炼模式的试卷成功");
                    Tools.SaveData(Application.streamingAssetsPath + "/" + Data.loginData.data.account + "/Paper/ExerciseData/", "spoken_0.json", str);
                }
                OkCount++;
                SetSlider();
            },
            () =>
            {
                DownLoad03();
            }));
    }

    /// <summary>
    /// Every enable restarts the whole set, so coming back to this panel downloads everything
    /// again.
    /// </summary>
    private void OnEnable()
    {
        DownLoadAllData();
    }

    void ChangePage()
    {
        // Deactivating this object also stops any coroutine it still runs; by this point all seven
        // requests have reported.
        gameObject.SetActive(false);
        examObj.SetActive(true);
    }

    void SetSlider() 
    {
        // Example: 3 of 7 done gives 42.857..., which the "00" format shows as "43%", and a slider
        // value of about 0.43. At 7 of 7 the text reads "100%".
        text.text = (((float)OkCount / (float)DownLoadCount) * 100).ToString("00") + "%";
        slider.value = (float)OkCount / (float)DownLoadCount;
        if (OkCount == DownLoadCount)
        {
            ChangePage();
        }
    }
}
