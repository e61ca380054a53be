/*
 * Makes a child button start a child audio source and shows playback progress as the fill amount
 * of this object's Image; the click sets the duration and Update advances the elapsed time each
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnAudioPlay : MonoBehaviour
{
    //播放总时间
    float time;
    //已使用时间
    float use;
    //播放源
    AudioSource sour;
    //按钮
    Button play;
    //是否在播放
    bool isplay;
    //初始化
    void Start()
    {
        isplay = false;
        //获取播放源
        sour = transform.GetComponentInChildren<AudioSource>();
        //获取子对象的按钮
        play = transform.GetComponentInChildren<Button>();
        //添加按钮事件
        play.onClick.AddListener(() => {
            //如果剪辑不空
            if (sour.clip != null)
            {
                //播放
                sour.Play();
                //在播放
                isplay = true;
                //播放总时间
                time = sour.clip.length;
                //使用时间重制为0
                use = 0;
            }
        });
    }
    /// <summary>
    /// Fill is elapsed over total, e.g. 1 s into a 4 s clip gives 0.25; reaching the end or the
    /// source stopping on its own resets the fill to 0.
    /// </summary>
    void Update()
    {
        //如果再播放
        if (isplay)
        {
            //使用时间
            use += Time.deltaTime;
            //转换图片显示
            transform.GetComponent<Image>().fillAmount = use / time;
            //停止
            if (use >= time || !sour.isPlaying)
            {
                isplay = false;
                transform.GetComponent<Image>().fillAmount = 0;
                sour.Stop();
            }

        }
    }
}
