/*
 * Drives one line of a dialogue list. Init fills in the line's index, speaker, text and head image
 * from a DialogueObj, keeps the model clip, and wires the button so a click makes this line the
 * current one in DialogueGame. DialogueGame then reads the line text, model clip and recording
 * through the getters, and sends evaluation results back through SetScore and SetAudioClip. Scores
 * and recordings are also stored in DialogueScoreCtrl by line index, so a newly initialised line
 * can restore an earlier result.
 */
using AILayer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogueContent : MonoBehaviour
{
    //当前组件被选中时启用
    public GameObject selectObj;
    public Sprite normalSprite;
    public Sprite selectSprite;
    public Text indexText;
    public Text sentenceText;
    public Text nameText;
    public Image meImage;
    //dialogue原音
    private AudioClip AudioClip;
    //录制音频
    private AudioClip SelfAudioClip;
    //台词对应下标
    private int Index;
    //角色
    private string Role;
    //台词
    private string Sentence;
    //是否是自己
    private bool IsMe;
    //是否可编辑
    private bool IsEnableClick;
    //测评分数组件
    public DialogueSpeakingScoreCtrl_0 scoreCtrl;
    void Start()
    {
    }

    private void Awake()
    {
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }

    /// <summary>
    /// 在NewDialogue中控制
    /// </summary>
    /// <param name="dialogueObj"></param>
    /// <param name="ind"></param>
    /// <param name="clip"></param>
    /// <param name="isMe"></param>
    /// <param name="isEnableClick"></param>
    public virtual void Init(DialogueObj dialogueObj,int ind,AudioClip clip,bool isMe = false, bool isEnableClick = true)
    {
        // The line's s field is an index into speakers. The name shown here is overwritten later
        // by SetHeadImage when IsMe is set, and again by SetIsSelected.
        Role = dialogueObj.speakers[dialogueObj.lines[ind].s];
        Sentence = dialogueObj.lines[ind].line;
        Index = ind;
        IsMe = isMe;
        AudioClip = clip;
        IsEnableClick = isEnableClick;
        ShowContent(dialogueObj.lines.Count);
        SetHeadImage();
        SetButtonEvent();
        // Every line starts deselected; only the DialogueGame setter turns the highlight on.
        SetIsSelected(false);
        //设置分数
        float score, fs, ass, iss; string chara; AudioClip acp;
        // A stored result is restored only when the line is clickable and DialogueScoreCtrl
        // already holds info for this index. The restore brings back the coloured sentence, the
        // scores and the earlier recording.
        if (isEnableClick && DialogueScoreCtrl.GetSentenceScoreInfo(ind, out score, out fs, out ass, out iss, out chara, out acp))
        {
            SetScore(chara, score, fs, ass, iss);
            SelfAudioClip = acp;
        }
    }

    /// <summary>
    /// 显示文本
    /// </summary>
    /// <param name="sentenceCount"></param>
    private void ShowContent(int sentenceCount)
    {
        gameObject.SetActive(true);
        sentenceText.text = Sentence;
        nameText.text = Role;
        // The shown index is 1-based and only its number sits inside the colour tag. For example,
        // Index 2 of 5 lines displays 3/5.
        indexText.text = "<color=#4A78FF>" + (Index + 1) + "</color>/" + sentenceCount;
    }

    /// <summary>
    /// 设置头像
    /// </summary>
    private void SetHeadImage()
    {
        if (IsMe)
        {
            nameText.text = Data.loginData.data.username;
            // Builds a sprite that covers the whole portrait texture, with its pivot at the
            // bottom-left corner.
            meImage.sprite = Sprite.Create(WebTools.UserPortrait,new Rect(0,0,WebTools.UserPortrait.width,WebTools.UserPortrait.height),Vector2.zero);
        }
        else
        {
            meImage.sprite = GetHeadSprite();
        }
    }

    private Sprite GetHeadSprite()
    {
        Sprite sprite;
        {
            //除BBC、PEP三四年级，其他的头像资源目录对应的版本名就是当前版本名
        if (Data.courseObj.chosenversion == "BBC")
        {
                // For BBC the path also holds the grade and a 1-based unit folder. For example,
                // grade 3 with currentUnit 0 and role Tom gives HeadPortrait/BBC3/1/Tom.
                sprite = Resources.Load<Sprite>("HeadPortrait/" + Data.courseObj.chosenversion.ToUpper() + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade + "/" + (Data.currentUnit + 1) + "/" + Role);
            }
            else if (Data.courseObj.chosenversion == "PE3" && Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade > 6)
            {
                sprite = Resources.Load<Sprite>("HeadPortrait/PEP/" + Role);
            }
            else
            sprite = Resources.Load<Sprite>("HeadPortrait/" + Data.courseObj.chosenversion.ToUpper() + "/" + Role);
        }

        // Resources.Load returns null when no asset exists at the path, so any role without its
        // own portrait falls back to the shared one.
        if (sprite == null)
            sprite = Resources.Load<Sprite>("HeadPortrait/AllPurpose");

        return sprite;
    }

    /// <summary>
    /// 设置点击事件
    /// </summary>
    private void SetButtonEvent()
    {
        GetComponent<Button>().enabled = IsEnableClick;
        if (!IsEnableClick)
            return;
        // Old listeners are removed first so that calling Init again on the same object does not
        // stack click handlers.
        GetComponent<Button>().onClick.RemoveAllListeners();
        GetComponent<Button>().onClick.AddListener(()=> {
            // Assigning through the DialogueGame property selects this line. The setter ignores
            // the click while recording or evaluation is running.
            DialogueGame.Get.DialogueContent = this;
        });
    }

    /// <summary>
    /// 录音完成后，设置录音并保存
    /// </summary>
    /// <param name="clip"></param>
    public void SetAudioClip(AudioClip clip)
    {
        SelfAudioClip = clip;
        SelfAudioClip.name = Index.ToString();
        // DialogueScoreCtrl keeps the clip under the line index, which Init reads back when the
        // line is rebuilt.
        DialogueScoreCtrl.AddSentenceSelfAudio(Index, SelfAudioClip);
        if (SelfAudioClip != null)
        {
            Debug.Log("<color=green>保存录音：" + Index + "</color>");
        }
        else
        {
            Debug.Log("<color=red>录音为空</color>");
        }
    }

    /// <summary>
    /// 设置测评分
    /// </summary>
    /// <param name="score"></param>
    public void SetScore(string str,float score,float _fs,float _as, float _is)
    {
        // When the coloured text is empty or blank, the method returns early, so the score UI is
        // not updated either.
        if (str == null || str.Trim() == "")
            return;
        {
            sentenceText.text = str;
        }
        scoreCtrl.SetScoreUI(score, _fs, _as, _is);
    }

    /// <summary>
    /// 获取当前台词对应下标
    /// </summary>
    public int GetDialogueLineIndex()
    {
        return Index;
    }

    /// <summary>
    /// 获取台词内容
    /// </summary>
    /// <returns></returns>
    public string GetDialogueLine()
    {
        return Sentence;
    }

    /// <summary>
    /// 是否需要录音
    /// </summary>
    /// <returns></returns>
    public bool IsNeedRecord()
    {
        // Only the user's own lines are recorded, so the need to record matches IsMe.
        return IsMe;
    }

    /// <summary>
    /// 获取呈现的音频
    /// </summary>
    /// <returns></returns>
    public AudioClip GetModleClip()
    {
        return AudioClip;
    }

    /// <summary>
    /// 获取录制的音频
    /// </summary>
    /// <returns></returns>
    public AudioClip GetSelfAudioClip()
    {
        return SelfAudioClip;
    }

    /// <summary>
    /// 设置组件选中效果
    /// </summary>
    /// <param name="b"></param>
    public void SetIsSelected(bool b)
    {
        selectObj.SetActive(b);
        // The bubble image is the Image on the sentence text's parent, swapped between the normal
        // and selected sprites.
        sentenceText.transform.parent.GetComponent<Image>().sprite = b ? selectSprite : normalSprite;
        // The user's lines always show the login username, with the colour tag added only while
        // selected.
        nameText.text = (b?"<color=#4A78FF>":"") + (IsMe ? Data.loginData.data.username : Role) + (b ? "</color>" : "");
    }
}
