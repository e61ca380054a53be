/*
 * Drives one AudioSource on this object for word, essay and sound-effect playback; the most
 * recently enabled instance is exposed through Instance. Clips come from the word bundle, the
 * current book bundle in AssetbundleManager, or Resources. While SpeakListenTimesManager's
 * isAudioTime is set, the PlaySound and PlayWordSound paths won't interrupt a playing clip and add
 * each started clip's length to that manager's time. The essay helpers build sequential clip ids
 * by adding offsets to the numeric suffix of a start id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

public class AudioController : MonoBehaviour
{
    private static AudioController instance;

    private AudioClip soundClip;

    private AudioSource audioSource;
    /// <summary>
    /// Reads the field directly, so unlike the AudioSource property it never creates the source.
    /// </summary>
    public bool isPlaying => audioSource.isPlaying;
    
    public AudioSource AudioSource
    {
        get
        {
            if (audioSource == null)
            {
                SetAudioSourse();
            }

            return audioSource;
        }
    }

    void OnEnable()
    {
        // Each controller that gets enabled overwrites the shared instance.
        instance = this;

        SetAudioSourse();
    }

    /// <summary>
    /// static AudioController 单例
    /// </summary>
    public static AudioController Instance
    {
        get => instance;
        set => instance = value;
    }

    //根据传入的word，返回出该单词的音频文件
    public AudioClip GetWordSound(string wordName)
    {
        // Example: "Mr. O'Neil" becomes "Mr. O Neil" here, then "Mr O Neil" after the next line,
        // which drops slashes and dots. The null-conditional yields null while the word bundle is
        // not loaded.
        string FormatWordName = Regex.Replace(wordName, "[:'?\"]", " "); //去除特殊符号，替换为空白字符
        FormatWordName = Regex.Replace(FormatWordName, @"[\/...]", ""); //去除特殊符号，替换为空
        soundClip = AssetbundleManager.WordBundle?.LoadAsset<AudioClip>(FormatWordName);
        return soundClip;
    }
    public void PlayByClip(AudioClip audioClip)
    {
        if (audioSource == null)
        {
            SetAudioSourse();
        }
        if (audioClip == null)
        {
            return;
        }
        // Stops first so the new clip always restarts from its beginning. isAudioTime is not
        // consulted.
        audioSource.Stop();
        audioSource.clip = audioClip;
        audioSource.Play();
    }
    //播放音频文件
    public void PlaySound(AudioClip audioClip)
    {
        if (audioClip == null)
        {
            return;
        }
        else
        {
            // Time tracking counts only clips that actually start. A call made while audio plays
            // is dropped, not queued.
            if (Singleton<SpeakListenTimesManager>.Instance.isAudioTime)
            {
                if (audioSource.isPlaying)
                {
                    Debug.Log("audioSource状态:" + audioSource.isPlaying);
                    return;
                }

                Singleton<SpeakListenTimesManager>.Instance.AddTime(audioClip.length);
            }

            audioSource.clip = audioClip;
            audioSource.Play();
        }
    }
    public void PlaySystemSound(AudioClip audioClip)
    {
        
        {
            if(audioClip == null)
            {
            return;
            }
            audioSource.clip = audioClip;
            audioSource.Play();
         }
    }
    //播放音频文件
    public void PlaySound(AudioClip audioClip, Action CallBake)
    {
        if (audioClip == null)
        {
            return;
        }
        else
        {
            if (Singleton<SpeakListenTimesManager>.Instance.isAudioTime)
            {
                if (audioSource.isPlaying)
                {
                    return;
                }

                Singleton<SpeakListenTimesManager>.Instance.AddTime(audioClip.length);
            }

            audioSource.clip = audioClip;
            audioSource.Play();
            // The callback fires after the clip's length in seconds, even if the clip was replaced
            // meanwhile. Stop cancels it.
            StartCoroutine(SoundCallBake(CallBake));
        }
    }

    public IEnumerator SoundCallBake(Action CallBake)
    {
        yield return new WaitForSeconds(audioSource.clip.length);
        CallBake();
    }

    //根据传入的音频播放
    public void Play()
    {
        audioSource.Play();
    }

    //停止音频播放
    public void Stop()
    {
        audioSource.Stop();
        // Stops every coroutine started on this component, including pending SoundCallBake
        // callbacks.
        StopAllCoroutines();
    }

    //关联AudioSourse组件
    void SetAudioSourse()
    {
        if (GetComponent<AudioSource>() == null)
        {
            gameObject.AddComponent<AudioSource>();
        }

        audioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// 取得当前音频
    /// </summary>
    public AudioClip GetClip()
    {
        return audioSource.clip;
    }

    public void SetClip(AudioClip clip)
    {
        audioSource.clip = clip;
    }

    /// <summary>
    /// 播放传入单词的音频
    /// </summary>
    public void PlayWordSound(string pSoundName)
    {
        soundClip = Tools.LoadWordAudio(pSoundName);
        if (Singleton<SpeakListenTimesManager>.Instance.isAudioTime)
        {
            if (audioSource.isPlaying)
            {
                return;
            }

            Singleton<SpeakListenTimesManager>.Instance.AddTime(soundClip.length);
        }

        audioSource.clip = soundClip;
        audioSource.Play();
    }

    /// <summary>
    /// Builds clips for ids whose last two characters are a counter. With min 0 the start id itself
    /// is the first clip and offsets begin at 1; otherwise offsets run from min to count - 1.
    /// Example: start "ab05", min 0, count 3 gives "ab05", "ab06", "ab07". Sums below 10 get a
    /// leading zero, and sums of 100 or more are appended as three digits.
    /// </summary>
    public List<AudioClip> loadEssayAudioList(string startAudioID, int min, int count)
    {
        var audioClips = new List<AudioClip>();
        var index = min;
        if (min == 0)
        {
            audioClips.Add(LoadAudio(startAudioID));
            Debug.Log(startAudioID);
            index = 1;
        }

        var tempid = startAudioID.Remove(startAudioID.Length - 2);
        for (var i = index; i < count; i++)
        {
            string id;
            var tempaudioInt = int.Parse(startAudioID.Substring(startAudioID.Length - 2)) + i;
            if (tempaudioInt < 10)
            {
                id = tempid + "0" + tempaudioInt;
            }
            else
            {
                id = tempid + tempaudioInt;
            }

            Debug.Log(id);
            audioClips.Add(LoadAudio(id));
        }

        Debug.Log(audioClips.Count);
        return audioClips;
    }

    public List<AudioClip> loadBBCEssayAudioList(string startAudioID, int min, int count)
    {
        var audioClips = new List<AudioClip>();
        var index = min;
        if (min == 0)
        {
            audioClips.Add(LoadAudio(startAudioID));
            Debug.Log(startAudioID);
            index = 1;
        }

        // Same scheme with a four-digit counter padded by the 0000 format. Example: "x0010", min
        // 0, count 3 gives "x0010", "x0011", "x0012".
        var tempid = startAudioID.Remove(startAudioID.Length - 4);
        for (var i = index; i < count; i++)
        {
            string id;
            var tempaudioInt = int.Parse(startAudioID.Substring(startAudioID.Length - 4)) + i;
            id = tempid + tempaudioInt.ToString("0000");
            Debug.Log(id);
            audioClips.Add(LoadAudio(id));
        }

        return audioClips;
    }

    /// <summary>
    /// Plays the single clip at offset tIdx from startAudioID, using the same two-digit id rule as
    /// loadEssayAudioList.
    /// </summary>
    public void loadEssayAudio(string startAudioID, int tIdx)
    {
        var tempid = startAudioID.Remove(startAudioID.Length - 2);
        string id;
        var tempaudioInt = int.Parse(startAudioID.Substring(startAudioID.Length - 2)) + tIdx;
        if (tempaudioInt < 10)
        {
            id = tempid + "0" + tempaudioInt;
        }
        else
        {
            id = tempid + tempaudioInt;
        }

        soundClip = LoadAudio(id);
        Debug.Log(id);
        audioSource.clip = soundClip;
        audioSource.Play();
    }

    public void loadBBCEssayAudio(string startAudioID, int tIdx)
    {
        var tempid = startAudioID.Remove(startAudioID.Length - 4);
        var id = tempid + (int.Parse(startAudioID.Substring(startAudioID.Length - 4)) + tIdx).ToString("0000");
        soundClip = LoadAudio(id);
        Debug.Log(id);
        audioSource.clip = soundClip;
        audioSource.Play();
    }

    public AudioClip LoadAudio(string id)
    {
        // Needs a book bundle already loaded through AssetbundleManager. An id not in the bundle
        // gives null.
        var clip = AssetbundleManager.BookBundle.LoadAsset<AudioClip>(id);
        return clip;
    }

    public IEnumerator PlayList(List<AudioClip> pAudioClips)
    {
        // Null entries are skipped with no pause. Each clip that plays is followed by half a
        // second of silence before the next.
        foreach (var item in pAudioClips)
        {
            if (item != null)
            {
                audioSource.clip = item;
                audioSource.Play();
                yield return new WaitForSeconds(item.length + 0.5f);
            }
        }
    }

    public void PlaySoundFile(string pFullpath)
    {
        var tempAudioFullPath = pFullpath;
        // The path is relative to a Resources folder and has no file extension.
        soundClip = Resources.Load(tempAudioFullPath) as AudioClip;
        if (soundClip == null)
        {
            Debug.Log("Sound clip missing:" + tempAudioFullPath);
            return;
        }

        audioSource.clip = soundClip;
        audioSource.Play();
    }
}
