/*
 * Loads and shows the learner's word-coach tasks. OnEnable first asks the server whether the
 * course is set up: a reply of "0" triggers a setup request, and any other reply goes straight to
 * GetTaskData. GetTaskData posts the account to either the current-task or next-task endpoint and
 * reads the numeric code from the response. Code 200 builds the UI in InitTask, and other codes
 * show a confirm dialog whose OK button only hides it. InitTask destroys earlier clones through
 * InitList, then clones templates into taskList and unitList. Those lists let UpdateTaskItemAb,
 * which every item receives as a callback, reach every item on the pane.
 */
using LitJson;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewTaskPane : MonoBehaviour
{
    /// <summary>
    /// Template for every task row. Start hides it, and only its clones are shown.
    /// </summary>
    public NewTaskItem startItem;
    /// <summary>
    /// Template for a unit block. Its parent holds all unit clones, and its child at index 1 holds
    /// that unit's task rows.
    /// </summary>
    public GameObject unitItem;
    public TextMeshProUGUI titText;
    public GameObject nextButton;
    public GameObject loadImage;

    private NewTaskData taskData;

    private bool isNext = false;
    /// <summary>
    /// Maps SetCheckCourse failure codes to the reason inserted in the setup-failure dialog. Any
    /// code not listed gets the generic message.
    /// </summary>
    private Dictionary<string, string> errDic = new Dictionary<string, string>()
    {
        {
            "201","没有完成首次测试"
        },
        {
            "204","单词教练没有该课本"
        },
        {
            "205","单词教练初始化失败/开通课本失败"
        },
        {
            "207","单词教练账号过期/尚未开通"
        },
        {
            "208","钥匙数量不足"
        }
    };

    private List<NewTaskItem> taskList;
    private List<GameObject> unitList;

    private void Start()
    {
        // Hides the template itself so that only the instantiated copies appear in the list.
        startItem.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Stays hidden until InitTask has placed it after the new rows.
        nextButton.SetActive(false);
        StartCoroutine(WebTools.GetCheckCourse((_bool, _str) =>
        {
            if (_bool)
            {
                // "0" leads to the setup call, and every other string is taken as already set up.
                if(_str == "0")
                {
                    StartCoroutine(WebTools.SetCheckCourse((_value, _code) =>
                    {
                        if (_value)
                        {
                            // Codes 200 and 206 both count as success and continue to the task
                            // fetch.
                            if (_code == "200" || _code == "206")
                            {
                                GetTaskData();
                            }
                            else
                            {
                                if (errDic.ContainsKey(_code))
                                {
                                    // The message joins the fixed prefix, the mapped reason and
                                    // the retry hint.
                                    CoreEngine.Get.ConfirmDialog("开通单词教练课本失败，" + errDic[_code] + ",请退出重试",
                                        delegate
                                        {
                                            CoreEngine.Get.confirmDialog.SetActive(false);
                                        },
                                        delegate
                                        {
                                        },
                                         false
                                        );
                                }
                                else
                                {
                                    CoreEngine.Get.ConfirmDialog("开通单词教练课本失败，请退出重试",
                                        delegate
                                        {
                                            CoreEngine.Get.confirmDialog.SetActive(false);
                                        },
                                        delegate
                                        {
                                        },
                                         false
                                        );
                                }
                            }     
                        }
                        else
                        {
                            CoreEngine.Get.ConfirmDialog("开通单词教练课本失败，请退出重试",
                                delegate
                                {
                                    CoreEngine.Get.confirmDialog.SetActive(false);
                                },
                                delegate
                                {
                                },
                                 false
                                );
                        }
                    }));
                }
                else
                {
                    GetTaskData();
                }
            }
            else
            {
                CoreEngine.Get.ConfirmDialog("获取单词教练课本失败，请退出重试",
                    delegate
                    {
                        CoreEngine.Get.confirmDialog.SetActive(false);
                    },
                    delegate
                    {
                    },
                     false
                    );
            }
        }));
    }

    /// <summary>
    /// The parameter shadows the isNext field, so only the value passed in selects the endpoint.
    /// onNextButton passes true and OnEnable passes the default false.
    /// </summary>
    private void GetTaskData(bool isNext=false)
    {
        string url = Constants.GetNewTask;
        if(isNext)
        {
            url = Constants.GetNextNewTask;
        }
        StartCoroutine(WebTools.SendData(url,
            new Dictionary<string, string> { { "account", Data.loginData.data.account } },
            (str) =>
            {
                Debug.Log(str);
                JsonData data = JsonMapper.ToObject(str);
                // int.Parse throws if the "code" field is missing or not numeric. In that case the
                // steps below it, including re-enabling the button, do not run.
                int code = int.Parse(data["code"].ToString());

                if (code == 200)
                {
                    // The "data" subtree is written back to a JSON string so that Unity's
                    // JsonUtility can map it onto NewTaskData.
                    InitTask(JsonUtility.FromJson<NewTaskData>(data["data"].ToJson()));
                }
                else if(isNext && code == 201)
                {
                    // 动态配置学案
                    StartCoroutine(WebTools.GetPlanCourse(() =>
                    {
                        if (Data.taskCourseList != null)
                        {
                            // The course pane opens only when the plan-course request has filled
                            // Data.taskCourseList.
                            PageManager.Get.taskPanel.GetComponent<TaskManager>().SetCoursePane();
                        }
                    }, true));
                }
                else
                {
                    string errStr = "获取任务失败，请退出重试";
                    if (code == 204)
                    {
                        // For 204 the server's "info" text is placed inside the message.
                        errStr = "获取任务失败:" + data["info"].ToString() + ".请退出重试";
                    }
                    else if (code == 206)
                    {
                        errStr = "当前单元任务未全部完成";
                    }
                    CoreEngine.Get.ConfirmDialog(errStr,
                        delegate
                        {
                            CoreEngine.Get.confirmDialog.SetActive(false);
                        },
                        delegate
                        {
                        },
                         false
                        );
                }
                // Director.isTask is cleared after every parsed response, whatever the code.
                if (Director.isTask)
                {
                    Director.isTask = false;
                }

                // These two steps run on every parsed path, so the Next button becomes clickable
                // again after errors as well.
                loadImage.SetActive(false);
                nextButton.GetComponentInChildren<Button>().interactable = true;
            }));
    }

    private void InitTask(NewTaskData newTaskData)
    {
        taskData = newTaskData;
        isNext = false;
        InitList();
        // Start-test entries whose tagName matches the excluded tag get no row. All others are
        // cloned beside the template.
        foreach (var item in taskData.startTest)
        {
            if (item.tagName == "学前测试")
            {
                continue;
            }
            NewTaskItem ntI = Instantiate(startItem, startItem.transform.parent);
            ntI.gameObject.SetActive(true);
            taskList.Add(ntI);
            // A start-test row has no unit, so an empty unit name is passed. UpdateTaskItemAb is
            // handed to every row so that any one row can reset all of them.
            ntI.Init(item,taskData.courseId,taskData.gradeName, "",taskData.wordCourseName,UpdateTaskItemAb);
        }

        foreach (var item in taskData.units)
        {
            GameObject uniG = Instantiate(unitItem, unitItem.transform.parent);
            uniG.gameObject.SetActive(true);
            unitList.Add(uniG);
            // The header joins the course name, unit name and completion rate. For example,
            // completeRate 40 ends the text with "40%".
            uniG.GetComponentInChildren<TextMeshProUGUI>().text = taskData.wordCourseName + item.unitName + "学习    学习进度" + item.completeRate + "%";
            // GetChild(1) throws if the unit template has fewer than two children.
            Transform pane = uniG.transform.GetChild(1);
            foreach (var it in item.task)
            {
                NewTaskItem ntI = Instantiate(startItem, pane);
                ntI.gameObject.SetActive(true);
                taskList.Add(ntI);
                ntI.Init(it, taskData.courseId, taskData.gradeName, item.unitName, taskData.wordCourseName, UpdateTaskItemAb);
            }
        }

        // Moves the button after all newly added siblings so it stays at the bottom of the list.
        nextButton.transform.SetAsLastSibling();
        nextButton.SetActive(true);
        StartCoroutine(Tools.UpdateLayout(unitItem.transform.parent.GetComponent<RectTransform>(),null));
    }

    /// <summary>
    /// Lists are created lazily on first use. Destroy takes effect at the end of the frame, but the
    /// lists are cleared at once, so old clones are never referenced again.
    /// </summary>
    private void InitList()
    {
        if(taskList == null)
        {
            taskList = new List<NewTaskItem>();
        }
        for (int i = 0; i < taskList.Count; i++)
        {
            Destroy(taskList[i].gameObject);
        }
        taskList.Clear();

        if (unitList == null)
        {
            unitList = new List<GameObject>();
        }
        for (int i = 0; i < unitList.Count; i++)
        {
            Destroy(unitList[i]);
        }
        unitList.Clear();
    }

    /// <summary>
    /// Hides the update and download buttons on every row in taskList, and only touches those that
    /// are currently active.
    /// </summary>
    private void UpdateTaskItemAb()
    {
        foreach (var item in taskList)
        {
            if (item.UpdateButton.gameObject.activeSelf)
            {
                item.UpdateButton.gameObject.SetActive(false);
            }
            if (item.DownloadButton.gameObject.activeSelf)
            {
                item.DownloadButton.gameObject.SetActive(false);
            }
        }
    }

    public void onNextButton()
    {
        // Disabled here to block repeat clicks. The GetTaskData response callback turns it back
        // on.
        nextButton.GetComponentInChildren<Button>().interactable = false;
        GetTaskData(true);
    }
}
