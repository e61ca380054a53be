/*
 * Scene-wide sound player reached through the static Get. It loops background music, plays click
 * and answer effects, and plays word clips from the asset bundle loaded in Awake. Get is null
 * until Awake has run, and the last instance to wake replaces any earlier one.
 */
using DG.Tweening;
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;

public class TWAudio : MonoBehaviour
{
    /// <summary>
    /// 单例
    /// </summary>
    private static TWAudio _instance;
    /// <summary>
    /// 获得该示例
    /// </summary>
    public static TWAudio Get
    {
        get
        {
            return _instance;
        }
    }

    public AudioSource AudioBG;
    public AudioClip TimeOver;
    public AudioClip Bg1;
    public AudioClip Bg2;
    public AudioSource _Answer;
    public AudioSource _effect;
    /// <summary>
    /// 静音
    /// </summary>
    public bool isMUte;
    /// <summary>
    /// 音频源 
    /// </summary>
    public AudioSource AudioEffect;

    public int id;

    /// <summary>
    /// 播放音乐
    /// </summary>
    public void PlayAudio(AudioClip clip )
    {
        // Null clips are ignored, so a name missing from the bundle plays nothing.
        if(clip!=null)
        {
            AudioEffect.clip = clip;
            AudioEffect.Play();

        }
    }

    public void PlayAudio(string clipName)
    {
        AudioClip clip=AssetbundleManager.WordBundle.LoadAsset<AudioClip>(clipName);
        PlayAudio(clip);
    }

    private void Awake()
    {
        _instance = this;
        // The bundle is loaded here so that PlayAudio(string) and TEstPLay can read WordBundle
        // later.
        AssetbundleManager.LoadWordBundle();
    }
    public void Begin()
    {
        AudioBG.loop = true;
        AudioBG.clip = Bg1;
        AudioBG.Play();
    }
    public void ClickArea()
    {
        _effect.Play();
    }
    public void StartAnswer()
    {
        _Answer.Play();
    }
    public void PlayStop()
    {
        AudioBG.Stop();
    }
    public void Bout()
    {
        // The loop flag is left as it was, so after Begin, Bg2 also loops.
        AudioBG.clip = Bg2;
        AudioBG.Play();
    }

    public void TEstPLay()
    {
        List<TWData_data> list = TWData.GetDatas;
        List<string> names = new List<string>();
        foreach (var a in list)
        {
            // Collects each data entry whose name has no clip in the bundle, then logs them joined
            // with a leading '|'; missing "a" and "b" log as "|a|b".
            if (AssetbundleManager.WordBundle.LoadAsset<AudioClip>(a.name) == null)
            {
                names.Add(a.name);
            }
        }
        string ss = "";
        for (int i = 0; i < names.Count; i++)
        {
            ss += "|" + names[i];
        }
        Debug.Log(ss);
    }
}
