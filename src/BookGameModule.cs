/*
 * Base for timed exam screens. Start copies the limit from Director.limitTime, registers Callback
 * as CoreEngine.Get.action and resets Time.timeScale. Update adds frame time to useTime and shows
 * it as mm:ss, or hh:mm:ss past an hour, until isEnd is set. The pause and continue handlers
 * freeze and resume play through Time.timeScale. Subclasses override Init, EndGame and Callback,
 * and QuitGame clears the registered action before leaving.
 */
using UnityEngine;
using UnityEngine.UI;

public class BookGameModule : MonoBehaviour {

    /// <summary>
    /// limitTime counts down each frame but is not shown here; useTime counts up and drives the
    /// clock text.
    /// </summary>
    protected float limitTime;
    protected float useTime;
    /// <summary>
    /// Once true, Update stops advancing both timers, so the clock text stays at its last value.
    /// </summary>
    protected bool isEnd = false;

    public Text timeText;
    public Text titleText;
    public Transform pausePanel;
    public Transform updataPanel;

    public virtual void Start()
    {
        limitTime = Director.limitTime;
        Debug.Log("时间显示：" + limitTime);
        Debug.Log("时间显示分：" + (limitTime / 60f));
        Debug.Log("时间显示秒：" + (limitTime % 60f));
        CoreEngine.Get.action = Callback;
        Time.timeScale = 1f;
    }

    public virtual void Update()
    {
        if (!isEnd)
        {
            useTime += Time.deltaTime;
            limitTime -= Time.deltaTime;

            // For useTime 3725.4: hour is 1, minute is (int)125.4 / 60 = 2, second is (int)5.4 =
            // 5, and the clock shows "01:02:05".
            int hour = (int)(useTime / 3600);
            int minute = (int)(useTime - hour * 3600) / 60;
            int second = (int)(useTime % 60);

            //时分秒
            if (hour > 0)
            {
                timeText.text = hour.ToString("00") + ":" + minute.ToString("00") + ":" + second.ToString("00");
            }
            else
            {
                timeText.text = minute.ToString("00") + ":" + second.ToString("00");
            }
        }
    }

    public virtual void Init()
    {
        Time.timeScale = 1f;
        isEnd = false;
    }

    public virtual void OnPauseButtonClicked()
    {
        pausePanel.gameObject.SetActive(true);
        // After the exam has ended the time is not frozen. Otherwise a timeScale of 0 makes
        // Time.deltaTime zero, which stops Update's timers until OnContinueButtonClicked sets it
        // back to 1.
        if (isEnd)
        {
            pausePanel.Find("Text").GetComponent<Text>().text = "是否退出？";
        }
        else
        {
            pausePanel.Find("Text").GetComponent<Text>().text = "还未完成本次考试是否继续？";
            Time.timeScale = 0f;
        }

    }

    public virtual void OnContinueButtonClicked()
    {
        Time.timeScale = 1f;
        pausePanel.gameObject.SetActive(false);
    }

    public virtual void EndGame()
    {
    }

    public virtual void Callback()
    {

    }

    ///退出游戏返回上一级
    public virtual void QuitGame()
    {
        CoreEngine.Get.action = null;
        Director.QuitGame();
    }

}
