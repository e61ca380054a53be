/*
 * Drives the question screen of an essay study view. It gathers an essay's questions, shows them
 * one at a time as a stem plus options, stores the learner's choice and grades it. OpenExam fixes
 * the order, with key-paragraph questions first. loadQue, WriteQue and WriteAnswer then fill
 * reused stem and option panels, while NextQue and LastQue move a 1-based cursor, with NextQue
 * writing each result into the essay's SaveQue before the score view opens. In learn mode each
 * question also re-renders the essay with its paragraph highlighted and scrolled to, and locks
 * after one answer; questions with Id -1 are videos tracked in Update.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;

public class WitRExamBar : MonoBehaviour
{
    private static WitRExamBar _instance;//当前脚本的实例化对象，用于读取其他的公共方法
    private static Transform _quebar;//习题管理的脚本对象，基本包括习题对象，文章，翻译等显示内容

    private WitRExamBar()
    {
    }

    /// <summary>
    /// Returns the instance stored by Awake, otherwise looks the component up on _quebar.
    /// </summary>
    public static WitRExamBar Instance()
    {
        if (_instance == null)
        {
            _instance = _quebar.GetComponent<WitRExamBar>();
        }
        return _instance;
    }

    /// <summary>
    /// 对象
    /// </summary>
    private WitRLearnBar _learnBar;//公用脚本，用于访问显示所有内容的类，通过该脚本可随时显示或隐藏习题，翻译等类
    private Transform _QueBar {
        get;set; }//习题上级对象
    private Transform _ExamBar {
        get;set; }//习题管理对象
    private Transform _que_audio {
        get;set; }
    private Transform _que_image {
        get;set; }

    private Transform _que_text {
        get;set; }//以上是习题的题干对象
    private Transform _ans_audio {
        get;set; }
    private Transform _ans_image {
        get;set; }

    private Transform _ans_text {
        get;set; }//以上是习题的选项对象
    private Transform _NextBtn;//下一题的按钮
    private Transform _LastBtn;//上一题的按钮
    private WitRLoadData _load;//下载类，
    private Transform _SecTranBar;//整句翻译的上级对象
    private Transform _WordTranBar;//单词翻译的上级对象
    private Transform _CommentBar;//简析的上级对象
    private Transform _EssayBar {
        get;set; }//原文的上级对象
    private Transform _Video {
        get;set; }//使用视频的对象
    private Transform _BtnBar {
        get;set; }//习题相关按钮的上级对象

    private Sprite _Vplay;//视频播放按钮的图标（播放）
    private Sprite _Vpause;//视频播放按钮的图标（暂停）

    /// <summary>
    /// 页面属性
    /// </summary>
    public int _AllQue = 0;//此文章所有习题的数量
    /// <summary>
    /// 1-based position of the shown question; the matching index into _Ques and SaveQue is _NowQue
    /// - 1.
    /// </summary>
    private int _NowQue = 0;//当前正在显示的习题序号
    public List<WTR_Que> _Ques;//储存当前文章所有习题内容的组
    private int _nowPa = 0;//当前显示的段落
    /// <summary>
    /// Default colour of an option's mark; WriteAnswer puts it back on every shown option, undoing
    /// the green or red set by LearnSelect.
    /// </summary>
    private Color _Org = new Color(1f, 0.7882353f, 0.1568628f, 1);//学习选项基本颜色的变量
    private WTR_Que _useQue;//正在使用的习题
    private Transform _usequeBar;//正在使用的习题的题干按钮
    private Transform _useAnsBar;//正在使用的习题的所有选项
    /// <summary>
    /// Cleared by LearnSelect after the first learn-mode answer and set again for each new
    /// question, so SelectAnswer takes one answer per question.
    /// </summary>
    private bool _learnOneSelect = true;//学习模式下是否还可以作答
    /// <summary>
    /// True only while WriteAnswer sets toggles, so SelectAnswer does not treat those isOn changes
    /// as a choice.
    /// </summary>
    private bool isWrite = false;//是否正在写习题
    /// <summary>
    /// Reset to -1 by AnswerBarInit and raised before each use, so the first non-empty audio or
    /// text option gets Anshead[0].
    /// </summary>
    private int AnsIndex = 0;//习题选项头的序号（文字类习题有效）
    private string[] Anshead = new string[] { "A.", "B.", "C.", "D." };//习题选项字母索引
    private float _Papos = 0;//滚动条滚动
    private float _offset = 0;//字数偏移量
    /// <summary>
    /// Set true while a learn-mode video question (Id -1) is shown, which lets NextQue skip the
    /// must-answer check; NextQue clears it when leaving that question, as does each OpenExam.
    /// </summary>
    private bool videoplay = true;//在新习题中视频是否已经播放了一次的bool
    /// <summary>
    /// Set by VideoInit; Update waits for the player to start, reads the length, pauses and clears
    /// it.
    /// </summary>
    private bool isone = false;//视频初始化时，只显示一次时间的流程
    private bool isplay = false;//视频是否播放
    /// <summary>
    /// Set by the first press of play; from then on Update moves the slider and time label while
    /// the video plays.
    /// </summary>
    private bool videoOpen = false;//视频是否展开
    private float nowtime;//视频目前时间
    private float alltime;//视频总时间
    /// <summary>
    /// Panels are cached by child index, so the children under this object and under its first
    /// child must keep this order or each field points at the wrong panel.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        _QueBar = transform;
        _ExamBar = transform.GetChild(0);
        _que_audio = _ExamBar.GetChild(1);
        _que_image = _ExamBar.GetChild(2);
        _que_text = _ExamBar.GetChild(3);
        _ans_audio = _ExamBar.GetChild(4);
        _ans_image = _ExamBar.GetChild(5);
        _ans_text = _ExamBar.GetChild(6);
        _BtnBar = _ExamBar.GetChild(7);
        _Video = _ExamBar.GetChild(8);
        _learnBar = WitRLearnBar.Instance();
        _LastBtn = _BtnBar.GetChild(2);
        _NextBtn = _BtnBar.GetChild(3);
        _load = WitRLoadData.Instance();
        _EssayBar = _learnBar._EssayBar;
        _SecTranBar = _QueBar.GetChild(2);
        _WordTranBar = _QueBar.GetChild(3);
        _CommentBar = _QueBar.GetChild(4);
        _Vplay = Resources.Load<Sprite>("Icon/Play");
        _Vpause = Resources.Load<Sprite>("Icon/Pause");
    }
    /// <summary>
    /// Hooks navigation, the learn-mode translation and comment buttons, and the close buttons of
    /// the three popups, each of which only deactivates its panel.
    /// </summary>
    private void Start()
    {
        _LastBtn.GetComponentInChildren<Button>(true).onClick.AddListener(LastQue);
        _NextBtn.GetComponentInChildren<Button>(true).onClick.AddListener(NextQue);
        //学习模式下的整句翻译和简析按钮
        _BtnBar.GetChild(0).GetChild(1).GetComponent<Button>().onClick.AddListener(SecTranBar);
        _BtnBar.GetChild(0).GetChild(2).GetComponent<Button>().onClick.AddListener(CommentBar);

        /// <summary>简析对象、单词翻译对象、整句翻译对象的隐藏操作
        /// 单词翻译对象不是按钮，只有隐藏按钮（其子对象）
        /// </summary>
        _CommentBar.GetComponentInChildren<Button>().onClick.AddListener(() => { _CommentBar.gameObject.SetActive(false); });
        _WordTranBar.GetChild(1).GetComponent<Button>().onClick.AddListener(() => { _WordTranBar.gameObject.SetActive(false); });
        _SecTranBar.GetComponentInChildren<Button>().onClick.AddListener(() => { _SecTranBar.gameObject.SetActive(false); });
        //视频播放、暂停的按钮
        _Video.GetChild(1).GetChild(0).GetComponent<Button>().onClick.AddListener(OpenVideo);
    }

    private void OnEnable()//习题页面保证会在原文页面之上
    {
        // Hides the learn-mode, previous and next buttons and the last stem and option panels;
        // OpenExam then shows the ones the current mode needs.
        _BtnBar.GetChild(0).gameObject.SetActive(false);
        _BtnBar.GetChild(2).gameObject.SetActive(false);
        _BtnBar.GetChild(3).gameObject.SetActive(false);
        // Undoes the "提交" label that NextQue puts on the last question.
        _NextBtn.GetComponentInChildren<TextMeshProUGUI>(true).text = "下一题";
        if (_usequeBar != null)
            _usequeBar.gameObject.SetActive(false);
        if (_useAnsBar != null)
            _useAnsBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// 打开习题的功能：初始化，更改显示的按钮，设置初始数据
    /// </summary>
    public void OpenExam()
    {
        _ExamBar.gameObject.SetActive(true);
        _BtnBar.gameObject.SetActive(true);
        // Every open restarts at the first question, rebuilds the order and clears saved results.
        _NowQue = 1;
        _AllQue = 0;
        _Ques = new List<WTR_Que>();
        _learnBar._Essay.SaveQue.Clear();
        videoplay = false;//每次打开新题库时视频都重新开始
        // Questions keyed by paragraphs listed in Pars.Pas come first, in Pas order; the second
        // pass appends the rest in dictionary order, and its Contains check stops a question
        // already added from appearing twice.
        for (int i = 0; i < _learnBar._Essay.Pars.Pas.Count; i++)//先加入重点段落的问题
        {
            if (_learnBar._Essay.Ques.ContainsKey(_learnBar._Essay.Pars.Pas[i]))
            {
                for (int j = 0; j < _learnBar._Essay.Ques[_learnBar._Essay.Pars.Pas[i]].Count; j++)
                {
                    _Ques.Add(_learnBar._Essay.Ques[_learnBar._Essay.Pars.Pas[i]][j]);
                }
            }
        }
        foreach (KeyValuePair<int, List<WTR_Que>> kc in _learnBar._Essay.Ques)//再加入其余所有问题
        {
            for (int i = 0; i < kc.Value.Count; i++)
            {
                if (!_Ques.Contains(kc.Value[i]))
                {
                    _Ques.Add(kc.Value[i]);
                }
            }
        }
        _AllQue = _Ques.Count;//习题总数得到
        for (int i = 0; i < _AllQue; i++)//与习题总数匹配，重点参考标签数
        {
            // One -1 (unanswered) slot per question; NextQue overwrites it with 1 for right, 0 for
            // wrong or -1 for none.
            _learnBar._Essay.SaveQue.Add(-1);
        }
        _BtnBar.GetChild(3).gameObject.SetActive(true);//所有页面都应该有的下一题的按钮
        if (_learnBar._Essay.link == KeyLink.Learn)//在学习模式下要显示翻译，视频按钮
            _BtnBar.GetChild(0).gameObject.SetActive(true);
        else//在测试模式下要显示上一题的按钮
            _BtnBar.GetChild(2).gameObject.SetActive(true);
        // The first question is read at index 0, so the essay is expected to hold at least one
        // question.
        loadQue(_Ques[_NowQue - 1]);//加载首题
    }

    /// <summary>
    /// 通用的新习题加载方法
    /// </summary>
    /// <param name="_Que"></param>
    private void loadQue(WTR_Que _Que)
    {
        // _nowPa picks the paragraph that ChangeEssay highlights and LearnBtnChange translates.
        _nowPa = _Que.Pa;
        _useQue = _Que;
        if (_learnBar._Essay.link == KeyLink.Learn)//如果是学习模式，需要显示出对应段落和翻译按钮的指示
        {
            // A learn-mode video question shows only the video panel and paragraph and returns
            // before a stem or options are written; videoplay lets NextQue move on without an
            // answer.
            if (_Que.Id == -1)//-1时，会加载单独加的视频习题
            {
                VideoInit();
                ChangeEssay();
                LearnBtnChange();
                videoplay = true;
                return;
            }
            ChangeEssay();//由于习题没有隶属于章节，所以要让原文页面随时记录对应段落的翻译
            LearnBtnChange();
            _learnOneSelect = true;
        }
        Debug.Log(_Que.Id);
        WriteQue(_Que.que);//显示题面
        WriteAnswer(_Que);//显示选项
    }

    /// <summary>
    /// 进行题干的显示
    /// </summary>
    /// <param name="str"></param>
    private void WriteQue(string str)
    {
        Debug.Log(str);
        // The stem type is chosen by substring, not suffix: text containing ".mp3" or ".wav" loads
        // as audio, then ".png" or ".jpg" as an image, anything else is shown as plain text.
        if (str.Contains(".mp3") || str.Contains(".wav"))//音频习题
        {
            StartCoroutine(_load.LoadAudio(str, _que_audio));
            _usequeBar = _que_audio;
        }
        else if (str.Contains(".png") || str.Contains(".jpg"))//图片习题
        {
            // The image name passed on is the part after the last '/', e.g. "img/q/3.png" gives
            // "3.png".
            StartCoroutine(_load.LoadImage(str, _que_image, str.Split('/')[str.Split('/').Length - 1]));
            _usequeBar = _que_image;
        }
        else//文字习题
        {
            _que_text.GetComponent<Text>().text = str;
            _usequeBar = _que_text;
        }
        // Remembering the shown stem panel lets LastQue, NextQue and OnEnable hide it before the
        // next question.
        _usequeBar.gameObject.SetActive(true);
    }

    /// <summary>
    /// 显示习题前初始化
    /// </summary>
    private void AnswerBarInit()
    {
        // Option panels are reused, so every child is hidden first; otherwise a question with
        // fewer options would keep stale ones visible.
        if (_useAnsBar != null)
        {
            for (int i = 0; i < _useAnsBar.childCount; i++)//关闭所有选项显示
            {
                _useAnsBar.GetChild(i).gameObject.SetActive(false);
            }
            _useAnsBar.gameObject.SetActive(false);
            _useAnsBar = null;
        }
        AnsIndex = -1;
    }

    /// <summary>
    /// 进行选项的显示
    /// </summary>
    /// <param name="_Que"></param>
    private void WriteAnswer(WTR_Que _Que)
    {
        // Each answer fills the child at its own index; empty strings are skipped without
        // shifting, so answers ["x","","y"] show children 0 and 2, labelled A. and B. for audio
        // and text options.
        AnswerBarInit();
        isWrite = true;
        List<string> str = _Que.answers;
        _learnOneSelect = true;
        switch (_Que._anstype)
        {
            case Anstype.audio:
                _useAnsBar = _ans_audio;
                for (int i = 0; i < str.Count; i++)
                {
                    if (str[i] != "")
                    {
                        AnsIndex++;
                        StartCoroutine(_load.LoadAudio(str[i], _ans_audio.GetChild(i)));
                        // The toggle is on only when the option text equals the saved
                        // selectAnswer, so returning to a question restores its earlier choice.
                        if (str[i] != _Que.selectAnswer)
                        {
                            _ans_audio.GetChild(i).GetComponent<Toggle>().isOn = false;
                        }
                        else
                        {
                            _ans_audio.GetChild(i).GetComponent<Toggle>().isOn = true;//当选择保存过时不改变已经记录的态度
                        }
                        // Colour and interactable are reset because LearnSelect recolours the
                        // picked option and disables the whole group after an answer.
                        _ans_audio.GetChild(i).GetComponent<Toggle>().graphic.color = _Org;
                        _ans_audio.GetChild(i).GetComponent<Toggle>().interactable = true;
                        // The object name carries the answer text; SelectAnswer reads btn.name as
                        // the choice and compares it with correctAnswer.
                        _ans_audio.GetChild(i).name = str[i];
                        _ans_audio.GetChild(i).gameObject.SetActive(true);
                        // Anshead has four letters, A. to D., one for each of up to four non-empty
                        // options.
                        _ans_audio.GetChild(i).GetChild(2).GetComponent<Text>().text = Anshead[AnsIndex];
                    }
                }
                break;
            case Anstype.image:
                _useAnsBar = _ans_image;
                for (int i = 0; i < str.Count; i++)
                {
                    if (str[i] != "")
                    {
                        // Image options load into a grandchild and get no letter, and AnsIndex is
                        // not advanced for them.
                        StartCoroutine(_load.LoadImage(str[i], _ans_image.GetChild(i).GetChild(0).GetChild(0), str[i].Split('/')[str[i].Split('/').Length - 1]));
                        if (str[i] != _Que.selectAnswer)
                        {
                            _ans_image.GetChild(i).GetComponent<Toggle>().isOn = false;
                        }
                        else
                        {
                            _ans_image.GetChild(i).GetComponent<Toggle>().isOn = true;
                        }
                        _ans_image.GetChild(i).GetComponent<Toggle>().graphic.color = _Org;
                        _ans_image.GetChild(i).GetComponent<Toggle>().interactable = true;
                        _ans_image.GetChild(i).name = str[i];
                        _ans_image.GetChild(i).gameObject.SetActive(true);
                    }
                }
                break;
            case Anstype.text:
                for (int i = 0; i < str.Count; i++)
                {
                    if (str[i] != "")
                    {
                        AnsIndex++;
                        Debug.Log(AnsIndex);
                        _ans_text.GetChild(i).GetComponentInChildren<Text>(true).text = Anshead[AnsIndex] + str[i];
                        if (str[i] != _Que.selectAnswer)
                        {
                            _ans_text.GetChild(i).GetComponent<Toggle>().isOn = false;
                        }
                        else
                        {
                            _ans_text.GetChild(i).GetComponent<Toggle>().isOn = true;//当选择保存过时不改变已经记录的态度
                        }
                        _ans_text.GetChild(i).GetComponent<Toggle>().graphic.color = _Org;
                        _ans_text.GetChild(i).GetComponent<Toggle>().interactable = true;
                        _ans_text.GetChild(i).name = str[i];
                        _ans_text.GetChild(i).gameObject.SetActive(true);
                    }
                }
                _useAnsBar = _ans_text;
                break;
        }
        // The panel is shown once every option is set, and clearing isWrite lets later toggle
        // changes count.
        _useAnsBar.gameObject.SetActive(true);
        isWrite = false;
    }

    /// <summary>
    /// 选项选择后的习题保存与评价
    /// </summary>
    /// <param name="btn"></param>
    public void SelectAnswer(Transform btn)
    {
        // Ignored while WriteAnswer sets toggles or after a learn-mode answer has locked the
        // question. Turning a toggle off stores "", which NextQue records as -1.
        if (isWrite != true && _learnOneSelect)
        {
            Debug.Log(btn.name);
            if (btn.GetComponent<Toggle>().isOn)
            {
                _useQue.selectAnswer = btn.name;
            }
            else
            {
                _useQue.selectAnswer = "";
            }
            // Only learn mode gives feedback here; in other modes the choice is just stored and
            // scored by NextQue.
            if (_useQue.selectAnswer == _useQue.correctAnswer)
            {
                if (_learnBar._Essay.link == KeyLink.Learn)
                    LearnSelect(true, btn);
            }
            else
            {
                if (_learnBar._Essay.link == KeyLink.Learn)
                    LearnSelect(false, btn);
            }
        }
    }

    /// <summary>
    /// 在学习模式下，选项的变化
    /// </summary>
    /// <param name="isright"></param>
    /// <param name="btn"></param>
    private void LearnSelect(bool isright, Transform btn)
    {
        // Marks the picked option green or red, then disables every toggle under the ToggleGroup's
        // transform so the first answer stays final.
        if (isright)
        {
            btn.GetComponent<Toggle>().graphic.color = Color.green;
        }
        else
        {
            btn.GetComponent<Toggle>().graphic.color = Color.red;
        }
        for (int i = 0; i < btn.GetComponent<Toggle>().group.transform.childCount; i++)
        {
            btn.GetComponent<Toggle>().group.transform.GetChild(i).GetComponent<Toggle>().interactable = false;//无论此时正确还是错误都会进行遗留，不再能修改选择
        }
        _learnOneSelect = false;//学习模式下，作答一次后不能再选择其他选项
    }

    private void LastQue()//显示上一题的方法，一般情况下使用loadQue加载新习题
    {
        // Does nothing on the first question. Leaving the last one turns the next button from "提交"
        // back to "下一题", matching NextQue. Moving back leaves SaveQue as it is.
        if (_NowQue > 1)
        {
            if (_usequeBar != null)
            {
                _usequeBar.gameObject.SetActive(false);
            }
            if (_useAnsBar != null)
            {
                _useAnsBar.gameObject.SetActive(false);
            }
            if (_NowQue == _AllQue)
            {
                _NextBtn.GetComponentInChildren<TextMeshProUGUI>().text = "下一题";
            }
            _NowQue -= 1;
            loadQue(_Ques[_NowQue - 1]);
        }
    }

    private void NextQue()//显示下一题的方法，一般情况下使用loadQue加载新习题，最后一题时提前出现成绩单
    {
        // In learn mode the learner must answer before moving on, except on a video question,
        // where loadQue has set videoplay. Other modes allow skipping, and a skipped question is
        // stored as -1.
        if (_learnBar._Essay.link == KeyLink.Learn && videoplay == false && _useQue.selectAnswer == "")//学习模式中如果没有选择答案，则不能进行下一题
        {
            _learnBar.HintShow("请先作答！");
            return;
        }
        // Scores the current slot: -1 for no answer, 1 for a match with correctAnswer, 0
        // otherwise; a video question is stored as 1.
        if (_useQue.Id != -1)//单独加入的视频的id不考虑成绩
        {
            if (_useQue.selectAnswer == "")//结算当前问题的成绩
            {
                _learnBar._Essay.SaveQue[_NowQue - 1] = -1;
            }
            else if (_useQue.selectAnswer == _useQue.correctAnswer)
            {
                _learnBar._Essay.SaveQue[_NowQue - 1] = 1;
            }
            else
            {
                _learnBar._Essay.SaveQue[_NowQue - 1] = 0;
            }
        }
        else//.更改确认此题的状态
        {
            _learnBar._Essay.SaveQue[_NowQue - 1] = 1;
            videoplay = false;//false代表已经在新习题中观看过了，不会再出现播放下一题的情况
        }

        // With 3 questions and _NowQue at 2, it becomes 3, tempint is 2, the button turns into
        // "提交" and _Ques[2] loads; the next press takes the else branch and opens the score view.
        if (_NowQue < _AllQue)
        {
            _NowQue += 1;
            int tempint = _NowQue - 1;//由于在加载习题时会自加，此处用_NowQue会报错，数组越界
            if (_usequeBar != null)
            {
                _usequeBar.gameObject.SetActive(false);
            }
            if (_useAnsBar != null)
            {
                _useAnsBar.gameObject.SetActive(false);
            }
            if (_NowQue == _AllQue)
            {
                _NextBtn.GetComponentInChildren<TextMeshProUGUI>().text = "提交";
            }
            loadQue(_Ques[tempint]);
        }
        else//最后一题的话，展示成绩，无论效果好坏都要观看成绩
        {
            if (_usequeBar != null)
            {
                _usequeBar.gameObject.SetActive(false);
            }
            if (_useAnsBar != null)
            {
                _useAnsBar.gameObject.SetActive(false);
            }
            // The score view opens after the last result is written, whatever the results.
            _learnBar.OpenScoreBar();
        }
    }

    /// <summary>
    /// 切换页面
    /// </summary>
    private void ChangeEssay()
    {
        string str;
        string str_essay = "";
        // Rebuilds the whole essay from Pars.Sens in dictionary order, wraps the current paragraph
        // in a black colour tag and records where it sits so the scroll view can jump there.
        Dictionary<int, List<EssayData>>.Enumerator sens = _learnBar._Essay.Pars.Sens.GetEnumerator();//获取段落字典的遍历器
        for (int i = 0; i < _learnBar._Essay.Pars.Sens.Count; i++)//根据字典里段落的数量进行遍历
        {
            sens.MoveNext();
            str = "";
            for (int j = 0; j < sens.Current.Value.Count; j++)
            {
                // Sentences get a leading <s> marker except the essay's first sentence, whose <p>
                // is removed, and the current paragraph's first sentence, whose marker goes
                // outside the colour tag below.
                if (i == 0 && j == 0)//全文第一句去掉段落标签
                {
                    str = sens.Current.Value[j].content.Replace("<p>", "");
                }
                else if (sens.Current.Key == _nowPa && j == 0)//当前段落的首句不加标签
                {
                    str += sens.Current.Value[j].content;
                }
                else
                {
                    str += "<s>" + sens.Current.Value[j].content;//其余句子在句首加标签
                }
            }

            if (sens.Current.Key == _nowPa)//如果是此段落是本段落，需要在句首和句尾加上标签，避免黑色的字打乱整段话的显示
            {
                if (i != 0)
                {
                    str_essay = str_essay + "<s><color=#000000>" + str + "</color>";
                    // _offset is the paragraph's own length, so _Papos - _offset is where it
                    // starts; in the first paragraph _offset equals all text so far, giving a
                    // start of 0.
                    _offset = str.Length;
                }
                else
                {
                    str_essay = str_essay + "<color=#000000>" + str + "</color>";
                    _offset = str_essay.Length;
                }
                _Papos = str_essay.Length;//如果是此段落是本段落，悠关滚动条
            }
            else
            {
                str_essay += str;
            }
        }
        // _Papos becomes the share of text before the current paragraph. Example: total 1000,
        // paragraph ends at 600 and is 200 long, so (600 - 200) / 1000 = 0.4 and the view scrolls
        // to 1 - 0.4 = 0.6. When the paragraph ends the text, the share is set to 1, which scrolls
        // to the bottom.
        if (_Papos == str_essay.Length)
        {
            _Papos = 1;
        }
        else
        {
            _Papos = (_Papos - _offset) / str_essay.Length;//滚动条滚动比例
        }
        //使用GetWords方法使文本成为可选取的超链接状态
        GetWords(ref str_essay);
        _learnBar._ts.text = _learnBar.SenDispose(str_essay);//显示原文
        Debug.Log(_Papos);
        // A ScrollRect's vertical position is 1 at the top and 0 at the bottom, hence 1 - _Papos.
        _EssayBar.GetComponentInChildren<ScrollRect>().verticalNormalizedPosition = 1 - _Papos;//滚动条滚动
    }

    /// <summary>
    /// 使文本成为可选取的超链接状态
    /// </summary>
    /// <param name="sc"></param>
    private void GetWords(ref string sc)
    {
        Debug.Log("需处理文章：" + sc);//用原文作为参照
        // A space after each <s> makes every sentence marker its own token, so splitting on spaces
        // yields words and markers.
        string[] dealedText = sc.Trim().Replace("<s>", "<s> ").Split(' ');//开始循环遍历单词，句子标签会当作一个单词来处理
        StringBuilder sb = new StringBuilder();
        string temp;
        for (int i = 0; i < dealedText.Length; i++)
        {
            // The link id is the token without style tags, without the literal backslash-n
            // sequence and then without any non-letter; e.g. "<k>Hello,</k>" gives the id "Hello",
            // while the shown text keeps its tags.
            temp = dealedText[i].Replace("<k>", "").Replace("</k>", "").Replace(@"<p>", "").Replace("<u>", "").Replace("</u>", "").Replace("\\n", "").Replace("<s>", ""); //将样式化标签去掉，保证单词样式统一，且不影响样式的显示
            temp = Regex.Replace(temp, @"[^a-zA-Z]", ""); //去除特殊符号，即去除所有非字母的符号
            sb.Append(string.Format("<link={0}>{1}</link>", temp, dealedText[i]) + " ");//链接语法，由单词链接和原文内容组成
        }
        // Tokens are rejoined with a trailing space, and <k> tags become colour tags only after
        // the ids are built.
        sc = sb.ToString().Replace("<k>", "<color=#6ED7F7>").Replace("</k>", "</color>");//返回需要的文章和显示信息
    }


    /// <summary>
    /// 改变按钮内容
    /// </summary>
    private void LearnBtnChange()//切换页面时，需切换翻译按钮的内容
    {
        // Loads the paragraph's audio, if any, into the learn-mode button group, then fills the
        // sentence translation popup with the cleaned sentences and their translations in the same
        // order. The paragraph is read by key, so it must exist in Sens.
        if (_learnBar._Essay.Pars.Audio.ContainsKey(_nowPa))
        {
            StartCoroutine(_load.LoadAudio(_learnBar._Essay.Pars.Audio[_nowPa], _BtnBar.GetChild(0)));//引入新录音
        }
        string str_sen = "";
        string str_mean = "";
        for (int j = 0; j < _learnBar._Essay.Pars.Sens[_nowPa].Count; j++)//将现所在段落的句子信息全部读出，变成不可选择状态
        {
            str_sen += TranDis(_learnBar._Essay.Pars.Sens[_nowPa][j].content);
            str_mean += _learnBar._Essay.Pars.Sens[_nowPa][j].content_mean;
        }
        RectTransform content = _SecTranBar.GetComponentInChildren<ScrollRect>(true).content;
        content.GetChild(0).GetComponent<Text>().text = str_sen;
        content.GetChild(1).GetComponent<Text>().text = str_mean;//给整句翻译的文字对象赋值
    }

    /// <summary>
    /// 去除标签内容
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    private string TranDis(string str)//显示里的文章处理
    {
        // Strips style markers and square brackets and turns the two-character sequence
        // backslash-n into a real line break; a sentence with no break gets a trailing space so
        // joined sentences stay apart.
        StringBuilder sb = new StringBuilder(str);
        sb.Replace(@"<p>", "");
        sb.Replace("<k>", "");
        sb.Replace("</k>", "");
        sb.Replace("<u>", "");
        sb.Replace("</u>", "");


        sb.Replace("\\n", "<n>");
        sb.Replace("[", "");
        sb.Replace("]", "");
        if (sb.ToString().Contains("<n>"))
        {
            sb.Replace("<n>", "\n");
        }
        else
        {
            sb.Append(" ");
        }
        return sb.ToString();

    }

    private void SecTranBar()
    { _SecTranBar.gameObject.SetActive(true); }//打开整句翻译的方法

    private void CommentBar()
    { _CommentBar.gameObject.SetActive(true); }//打开简析的方法

    private void VideoInit()//初始化视频习题
    {
        // Registering the video panel as _useAnsBar lets question changes hide it. The image is
        // tinted black and Play is called only so Update can read the length; once it plays,
        // Update pauses it, shows 00:00 and the length, and tints it white.
        _useAnsBar = _Video;
        Debug.Log(_useQue.Video);
        _Video.GetChild(0).GetComponent<VideoPlayer>().url = _useQue.Video;
        _Video.GetChild(0).GetComponent<RawImage>().color = Color.black;
        _Video.GetChild(0).gameObject.SetActive(true);
        _Video.GetChild(1).gameObject.SetActive(true);
        _Video.GetChild(1).GetChild(0).GetComponent<Image>().sprite = _Vplay;
        _Video.GetChild(1).GetComponentInChildren<Slider>(true).value = 0;//初始化使用的视频，与习题格式统一
        _Video.GetComponent<WitRVideoBar>().VideoInit();
        _Video.gameObject.SetActive(true);
        isone = true;
        _Video.GetChild(0).GetComponent<VideoPlayer>().Play();
        videoOpen = false;
        isplay = false;
    }

    private void OpenVideo()//视频播放、暂停按钮的方法
    {
        // Toggles playback and the icon; the first play also sets videoOpen so Update starts
        // following progress.
        if (isplay)
        {
            isplay = false;
            _Video.GetChild(0).GetComponent<VideoPlayer>().Pause();
            _Video.GetChild(1).GetChild(0).GetComponent<Image>().sprite = _Vplay;
        }
        else
        {
            videoOpen = true;
            _Video.GetChild(0).GetComponent<VideoPlayer>().Play();
            _Video.GetChild(1).GetChild(0).GetComponent<Image>().sprite = _Vpause;
            isplay = true;
        }
    }

    private void Update()
    {
        // While the video plays, time is frame / frameRate and the label reads mm:ss/mm:ss; e.g.
        // 65.2 s of 125.4 s shows 01:05/02:05. When the whole seconds reach the length, VideoInit
        // puts the panel back into its starting state.
        if (videoOpen)//设置显示视频时间
        {
            if (_Video.GetChild(0).GetComponent<VideoPlayer>().isPlaying)
            {
                nowtime = _Video.GetChild(0).GetComponent<VideoPlayer>().frame / _Video.GetChild(0).GetComponent<VideoPlayer>().frameRate;
                _Video.GetChild(1).GetComponentInChildren<Slider>().value = nowtime / alltime;
                _Video.GetChild(1).GetComponentInChildren<Text>().text = string.Format("{0:D2}:{1:D2}/{2:D2}:{3:D2}", ((int)nowtime / 60), ((int)nowtime % 60), ((int)alltime / 60), ((int)alltime % 60));
                if ((int)nowtime == (int)alltime)
                {//视频播放结束后改回视频初始状态
                    Debug.Log("播放结束！");
                    VideoInit();
                }
            }
        }
        // Runs once per VideoInit: on the first frame the player is running, it reads the length,
        // pauses and reveals the image.
        if (isone)//视频在初始化时，显示视频时间，此后直接用正常播放后的效果
        {
            if (_Video.GetChild(0).GetComponent<VideoPlayer>().isPlaying)
            {
                Debug.Log("播放重置！");
                nowtime = _Video.GetChild(0).GetComponent<VideoPlayer>().frame / _Video.GetChild(0).GetComponent<VideoPlayer>().frameRate;
                alltime = (float)_Video.GetChild(0).GetComponent<VideoPlayer>().length;
                _Video.GetChild(1).GetComponentInChildren<Text>().text = string.Format("{0:D2}:{1:D2}/{2:D2}:{3:D2}", 0, 0, ((int)alltime / 60), ((int)alltime % 60));
                _Video.GetChild(0).GetComponent<VideoPlayer>().Pause();
                isone = false;
                _Video.GetChild(0).GetComponent<RawImage>().color = Color.white;
            }
        }
    }
}
