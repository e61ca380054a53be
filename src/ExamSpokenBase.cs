/*
 * Spoken-question base on ExamTitleTypeBase. Init and RefreshScene set isNeedUpload, and the next
 * CallBack uses it to upload the recording once. The upload encodes Chivox's clip to a temporary
 * MP3, reads the bytes back, sends them with WebTools.SaveSpoken and stores the reply in the
 * sub-question. The scene buttons are re-enabled on every CallBack path. PaEssayChange and
 * SetTextClor colour a text word by word from Chivox.Charalist scores.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using static Data;
using static WordBankData;
using static Chivox;
using static WordBankData.WordBankObj;

public class ExamSpokenBase : ExamTitleTypeBase
{
    /// <summary>
    /// Cleared before the upload starts, so a second CallBack for the same question does not start
    /// another upload.
    /// </summary>
    protected bool isNeedUpload;

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void Init()
    {
        base.Init();
        isNeedUpload = true;
    }

    public override void LoadNormalExamProblem()
    {
        base.LoadNormalExamProblem();
    }

    public override void RefreshScene()
    {
        base.RefreshScene();
        ExamNormalCtrl.Instance.SetTipText("", false);
        isNeedUpload = true;
    }

    public override void SetTitleText()
    {
        base.SetTitleText();

    }

    public override void ReadyRecord(System.Action<float> action = null)
    {
    }

    public override void CallBack()
    {
        base.CallBack();
        
        if (isNeedUpload)
        {
            ExamNormalCtrl.Instance.SetTipText("正在上传录音，请勿点击其他按钮。", true);
            isNeedUpload = false;
            Tools.AudioClipToByte(Chivox.GetAudioClip());
            // Topic, problem and sub-question indices 1, 2 and 0 give temp_up_1_2_0.mp3, so
            // different questions use different temporary files.
            string path = Application.streamingAssetsPath + "/temp_up_" + ExamNormalManager.Get.GetTopicIndex() + "_" + ExamNormalManager.Get.GetProblemIndex() + "_" + ExamNormalManager.Get.GetChoiseProblemIndex() + ".mp3";
            // Mode flag sent with the upload: 0 in exercise mode, 1 otherwise.
            int pattern = 0;
            if (ExamManagerBase.Instance.isExerciseModel)
            {
                pattern = 0;
            }
            else
            {
                pattern = 1;
            }
            SaveClipHelper.Mp3FromClip(path, Chivox.GetAudioClip(), () =>
            {
                StartCoroutine(ReadMp3Data(path, (bytes) =>
                {
                    StartCoroutine(WebTools.SaveSpoken(bytes, ExamNormalManager.Get.GetExamNormalData().paper_id, pattern, ExamNormalManager.Get.GetChoiseProblem().id.ToString(),
                    (str, b) =>
                    {
                        if (b)
                        {
                            Debug.Log("上传成功: " + str);
                            // The reply, with quotes removed, replaces selfAnswer[0] only when
                            // selfAnswer has at least two entries. The sub-question is marked done
                            // either way, and marked right if it already has any user_score.
                            if (this.choiseProblem.selfAnswer != null && this.choiseProblem.selfAnswer.Count >= 2)
                            {
                                this.choiseProblem.selfAnswer[0] = str.Replace("\"", "");
                                this.choiseProblem.user_answer = this.choiseProblem.selfAnswer;
                            }
                            this.choiseProblem.isDo = true;
                            if (this.choiseProblem.user_score.Count != 0)
                            {
                                this.choiseProblem.isRight = true;
                            }
                            ExamNormalCtrl.Instance.SetTipText("", false);
                            // Outside exercise mode, a listening or spoken question moves to the
                            // next one on its own after a successful upload.
                            if (!ExamManagerBase.Instance.isExerciseModel)
                            {
                                if (this.isListening || this.isSpoken)
                                {
                                    ExamNormalCtrl.Instance.OnNextButtonClicked();
                                }
                            }
                        }
                        else
                        {
                            Debug.Log("上传失败: " + str);
                            ExamNormalCtrl.Instance.SetTipText("上传录音失败，请检查网络。", false);
                        }
                        // The temporary MP3 is deleted after success or failure.
                        if (File.Exists(Application.streamingAssetsPath + "/temp_up_" + ExamNormalManager.Get.GetTopicIndex() + "_" + ExamNormalManager.Get.GetProblemIndex() + "_" + ExamNormalManager.Get.GetChoiseProblemIndex() + ".mp3"))
                        {
                            File.Delete(Application.streamingAssetsPath + "/temp_up_" + ExamNormalManager.Get.GetTopicIndex() + "_" + ExamNormalManager.Get.GetProblemIndex() + "_" + ExamNormalManager.Get.GetChoiseProblemIndex() + ".mp3");
                        }
                        ExamSceneButtonCtrl.Instance.SetIsInteractable(true);
                    })
                    );
                }));
            });
        }
        else
        {
            // With no upload pending, the buttons are re-enabled at once.
            ExamSceneButtonCtrl.Instance.SetIsInteractable(true);
        }
    }

    /// <summary>
    /// When the read returns no bytes, the failure is logged and sent to Tools.Error, and action is
    /// never called, so the upload chain stops here.
    /// </summary>
    private IEnumerator ReadMp3Data(string path, System.Action<byte[]> action = null)
    {
        WWW www = new WWW(path);
        yield return www;//等待异步文件读取
        if (www.bytes.Length == 0)
        {
            Debug.Log("获取MP3音频字节数组失败" + path);
            Tools.Error("获取mp3音频字节数组失败" + path);
        }
        else
        {
            Debug.Log("获取mp3音频字节数组成功" + path);
            action?.Invoke(www.bytes);
        }
    }

    /// <summary>
    /// A score of -1 leaves str plain. A score at or above wordScoreHigh is green, one below
    /// wordScoreLow is red, and anything between is orange.
    /// </summary>
    public string SetTextClor(string str,float score)
    {
        if (score == -1) return str;
        if(score>= Constants.wordScoreHigh) return "<color=#33ff33>" + str + "</color>";
        if (score < Constants.wordScoreLow) return "<color=#ff0033>" + str + "</color>";
        return "<color=#ff6600>" + str + "</color>";

    }

    /// <summary>
    /// At each position, takes as many characters as the next unmatched Chivox word and compares
    /// their letters. On a match, the slice is coloured by score and the index skips past it;
    /// otherwise the character is copied. Words must appear in list order: until the first
    /// remaining word is found, later words are not tried. Example: "Hi, Tom." with words "Hi" and
    /// "Tom" colours "Hi" at 0, copies ", " unchanged and colours "Tom" at 4.
    /// </summary>
    public string PaEssayChange(string essay)
    {
        StringBuilder essayBuilder = new StringBuilder();
        List<CharaObj> charalist = new List<CharaObj>(Chivox.Charalist);
        for (int i = 0; i < essay.Length; i++)
        {
            if (charalist.Count != 0)
            {
                try
                {
                    // Near the end, the slice can run past the string; ToCharArray then throws,
                    // the exception is caught and the character is copied plain.
                    char[] chars = essay.ToCharArray(i, charalist[0].chara.Length);
                    string str = string.Join("", chars);
                    if (JUdeStr(str, charalist[0].chara))
                    {
                        essayBuilder.Append(SetTextClor(str, charalist[0].score));
                        i = i + charalist[0].chara.Length - 1;
                        charalist.RemoveAt(0);
                        continue;
                    }
                }
                catch (System.Exception)
                {
                    Debug.Log("单词匹配出现问题");
                }
            }
            essayBuilder.Append(essay[i]);
        }
        return essayBuilder.ToString();
    }

    private bool JUdeStr(string s1, string s2)
    {
        // Case is ignored and all non-letters are removed from both strings, so punctuation,
        // digits and spaces do not affect the match.
        if (Regex.Replace(s1.ToLower(), "[^a-zA-Z]", "").Trim().Equals(Regex.Replace(s2.ToLower(), "[^a-zA-Z]", "").Trim()))
        {
            return true;
        }
        return false;
    }
}
