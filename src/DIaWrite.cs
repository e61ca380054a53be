/*
 * Runs a dialogue dictation round: each line of the current dialogue is played as audio and the
 * player types what they hear. NextQue loads a line, its clip, the speaker portrait and the time
 * limit. EndInput grades the typed text word by word through Jude, records the line's listening
 * score and reports time and score to Director. A correct answer or three wrong ones move to the
 * next line. After the last line, EndGame averages the scores and hands over to the next element.
 * LoadQuestion starts from Director.paragraphIdx, and NextQue writes the current line back to it.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DIaWrite : GameModule
{
    public AudioSource QueAudio;  
    public TMP_InputField _Input;
    public GameObject NoEnter; 
    public TextMeshProUGUI RightAns;
    public TextMeshProUGUI HName;
    public Image Hicon;
    private string Str_Que;
    public GameObject Hint;
    private List<AudioClip> Clips; //音频集
    private int Num_Que;//已经练习的数量
    public TextMeshProUGUI Te;//计数器
    /// <summary>
    /// Total dialogue lines across every element of the running task, summed on first read and
    /// cached in s. It is summed again on any read while the total is still 0. Elements of 4 and 5
    /// lines give 9.
    /// </summary>
    private int AllQue//总数量
    {
        get
        {
            if (s == 0)
            {
                for (int i = 0; i < Data.runTaskData.elementList.Count; i++)
                {
                    s += Data.runData.dialogueDict[Data.runTaskData.elementList[i].index].lines.Count;
                }
            }
            return s;
        }
    }
    /// <summary>
    /// One-based position of the current line across the whole task: the lines of all earlier
    /// elements (cached in s2), plus Num_Que, plus 1. With an earlier element of 4 lines and
    /// Num_Que 2, this gives 4 + 2 + 1 = 7, shown in Te as 7/9.
    /// </summary>
    private int NowQue//现在数量
    {
        get
        {
            if (s2 == 0)
            {
                for (int i = 0; i < Data.runTaskData.elementList.IndexOf(element); i++)
                {
                    s2 += Data.runData.dialogueDict[Data.runTaskData.elementList[i].index].lines.Count;
                }
            }
            return s2 + Num_Que + 1;
        }
    }
    private int s;
    private int s2;
    private int Num_wrong=3;
    /// <summary>
    /// The player's input rebuilt by Jude, with each mismatched word wrapped in a red color tag. It
    /// is shown in the input after a wrong answer.
    /// </summary>
    private string showStr;
    /// <summary>
    /// Character count of the current line with spaces and removed symbols left out. It sets the
    /// time limit and turns elapsed time into time per character.
    /// </summary>
    private int wordNum;
    public override void Start()
    {
        // DWHint.ac runs when a DWHint object is disabled, so focus returns to the input once the
        // empty-input hint hides.
        DWHint.ac = () => { _Input.Select(); };
        base.Start();
        gameTopBar.SetTitle("对话听力");
        LoadQuestion();
        NextQue();
    }
    public override void LoadQuestion()
    {
        base.LoadQuestion();
        dialogue=Data.runData.dialogueDict[element.index];
      if (!Constants.oldCouresrList.Contains(Data.courseObj.chosenversion))
        {
            Clips = LoadAudioSources.loadBBCEssayAudioList(dialogue.id, 0, dialogue.lines.Count);
        }
        else
        {
            Clips = LoadAudioSources.loadEssayAudioList(dialogue.id, 0, dialogue.lines.Count);
        }
        Num_Que = Director.paragraphIdx-1;
    }
    public override void Update()
    {
        base.Update();
        if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl))
        {
            if (QueAudio.clip != null)
            {
                QueAudio.Play();
            }
            else
            {
                Debug.LogError("音频不存在！");
            }
            _Input.Select();
        }
        if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
        {
            _Input.interactable = false;
            _Input.interactable = true;
            EndInput();
        }
    }
    public override void onTimeEnd()
    {
        base.onTimeEnd();
        EndInput();
    }
    public void EndInput()
    {
        gameTime = 0;
        // Empty input uses no attempt and reports nothing to Director.
        if (_Input.text == "")
        {
            NoEnter.SetActive(true);
            Hint.SetActive(true);
        }
        else
        {
            float time;
            float score;
            if (Jude(Str_Que, _Input.text))
            {
                Debug.Log("答对了！");
                element.listListeningScore[Num_Que] = 100;
                Data.mastery.gold += 5;
                UpdateGold();
                // When gameOKTime exceeds the clip length, the clip length is subtracted before
                // dividing by wordNum: 12 with a 4 s clip and 16 characters gives (12 - 4) / 16 =
                // 0.5. This runs before NextQue replaces wordNum and the clip.
                if (gameOKTime > QueAudio.clip.length)
                {
                    time = (gameOKTime - QueAudio.clip.length) / wordNum;                  
                }
                else
                {
                    time = gameOKTime / wordNum;
                }
                NextQue();
                score = 100;
            }
            else
            {
                Debug.Log("答错了！");
                _Input.text = showStr;
                RightAns.text = Str_Que;
                Num_wrong--;
                if (Num_wrong == 0)
                {
                    element.listListeningScore[Num_Que] = 0;
                    NextQue();
                }
                // Every wrong attempt reports 1.1 times the Director's maximum time with score 0.
                time = Director.gameScoreDataStruct.gameMaxTime * 1.1f;
                score = 0;
            }
            Debug.Log("[更新时间]" + time + "  " + score);
            Director.GameEvaluate(time, score);
        }
    }
    /// <summary>
    /// 判断结果
    /// </summary>
    /// <param name="s1">标准答案</param>
    /// <param name="s2">用户输入结果</param>
    private bool Jude(string s1, string s2)
    {
        bool isri = true;
        string[] strs1 = s1.Trim().Split(' ');
        string[] strs2 = s2.Trim().Split(' ');
        int i = 0;
        int j = 0;
        System.Text.StringBuilder show = new System.Text.StringBuilder();
         while (i < strs1.Length || j < strs2.Length)
        {
            if(i<strs1.Length)
            {
                while (strs1[i].Equals(""))
                {
                    i++;
                    if (i == strs1.Length)
                    {
                        break;
                    }
                }
            }
            if (j < strs2.Length)
            {
                while (strs2[j].Equals(""))
                {
                    show.Append(strs2[j] + " ");
                    j++;
                    if (j == strs2.Length)
                    {
                        break;
                    }
                }
            }
            if (i < strs1.Length && j < strs2.Length)
            {
                if (DisStr(strs1[i]).Equals(DisStr(strs2[j])))
                {
                    show.Append(strs2[j]);
                }
                else
                {
                    isri = false;
                    Debug.Log("正确答案：" + strs1[i] + "---错误答案：" + strs2[j]);
                    show.Append("<color=red>" + strs2[j] + "</color>");
                }

            }
            else if (j < strs2.Length)
            {
                isri = false;
                Debug.Log("错误！---" + j + ":" + strs2[j]);
                show.Append("<color=red>" + strs2[j] + "</color>");
            }
            else
            {
                Debug.Log("i:" + i + "||j:" + j);
                isri = false;
            }
            show.Append(' ');
            i++;
            j++;
        }
         showStr=show.ToString().Trim();
        return isri;
    }
    private string DisStr(string str)
    {
        // Keeps only ASCII letters, so punctuation, digits and apostrophes don't count, but letter
        // case does: "Fine," and "fine" differ.
        str = Regex.Replace(str, "[^a-zA-Z]", "");

        return str;
    }
    private void NextQue()
    {
        // Advances first, then ends the element once past the last line: with 5 lines, reaching
        // index 5 calls EndGame and loads nothing.
        Num_Que++;
        if (Num_Que >= dialogue.lines.Count)
        {
            EndGame();
            return;
        }
        Director.paragraphIdx=Num_Que;
        gameTopBar.progressSlider.value = 1;
        gameTopBar.progressSlider.gameObject.SetActive(true);
        _Input.text = "";
        RightAns.text = "";
        Str_Que = dialogue.lines[Num_Que].line;
        QueAudio.clip = Clips[Num_Que];
        Te.text = NowQue + "/" + AllQue;
        gameTopBar.progressSlider.value = (float)NowQue / AllQue;
        Num_wrong = 3;
        Sprite sp;
        // The portrait folder depends on the course version. BBC adds the grade and unit number,
        // PE3 above grade 6 reads from PEP, and other versions use the upper-cased version name.
        // The file is named after the line's speaker, with a shared portrait as fallback.
        if (Data.courseObj.chosenversion == "BBC")
        {
            sp = Resources.Load<Sprite>("HeadPortrait/" + Data.courseObj.chosenversion.ToUpper() + Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade + "/" + (Data.currentUnit + 1) + "/" + dialogue.speakers[dialogue.lines[Num_Que].s]);
        }
        else if (Data.courseObj.chosenversion == "PE3" && Data.courseObj.Versions(Data.courseObj.chosenversion).chosengrade > 6)
        {
            sp = Resources.Load<Sprite>("HeadPortrait/" + "PEP" + "/" + dialogue.speakers[dialogue.lines[Num_Que].s]);
        }
        else
        {
            sp = Resources.Load<Sprite>("HeadPortrait/" + Data.courseObj.chosenversion.ToUpper() + "/" + dialogue.speakers[dialogue.lines[Num_Que].s]);
        }
        if (sp == null)
        {
            sp = Resources.Load<Sprite>("HeadPortrait/AllPurpose");
        }
        Hicon.sprite = sp;
        HName.text = dialogue.speakers[dialogue.lines[Num_Que].s];
        QueAudio.Play();
        _Input.Select();
        // The limit is characters times spendTime plus the clip length: 20 characters at 1.5 s
        // with a 3 s clip give 33 s.
        int tempNum=wordNum = Tools.RemoveSentensSymbol(Str_Que.Replace(" ", "")).Length;
        gameTime = gameMaxTime = tempNum * Director.gameScoreDataStruct.spendTime + QueAudio.clip.length;
    }

    public override void EndGame()
    {
        // The listening average sums only non-negative line scores but divides by every line, so
        // scores 100, 0 and -1 give 100 / 3, truncated to 33. Each line's total is the plain mean
        // of its listening, reading and speaking scores.
        float score = 0;
        for (int i = 0; i < element.listListeningScore.Count; i++)
        {
            if (element.listListeningScore[i] >= 0)
            {
                score += element.listListeningScore[i];
            }
            element.listTotalScore[i] = (int)((element.listListeningScore[i] + element.listReadingScore[i] + element.listSpeakingScore[i]) / 3f);
        }
        element.listeningScore =(int)( score / element.listListeningScore.Count);
        element.attemptListening++;
        Tools.SetTotalScore(element);
        Director.NextElement();
    }
}
