/*
 * Runs one stage of an essay lesson. OpenLearn resets the state and waits for WitRLoadData to
 * fetch the stage data, and LoadLearn then groups the sentences by paragraph and builds the quiz
 * questions into _Essay. The essay text is shown along with either the exam panel or the reading
 * panel, while the TimePiece coroutine counts the time used and ends a Prep or Evaluation test
 * after 180 seconds. OpenScoreBar ends a stage: it draws per-question markers, computes the score
 * and hands a JSON summary of the answers to WitRLoadData to save. From the score panel the user
 * can retry, go on through the order Prep, Speak, Learn, Evaluation, or quit to the card view; in
 * Learn, tapping a linked word shows its dictionary entry.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using ABReader.MyUI;

/*
 *  开启学习部分
 *
 */
public class WitRLearnBar : MonoBehaviour, IPointerClickHandler
{
    //全局 访问控制组件
    private static WitRLearnBar _instance;
    /// <summary>
    /// Returns the component on the transform that Awake stored in _learn, and caches it in
    /// _instance on first use, so it depends on Awake having already run.
    /// </summary>
    public static WitRLearnBar Instance()
    {
        if (_instance == null)
        {
            _instance = _learn.GetComponent<WitRLearnBar>();
        }
        return _instance;
    }

    /// <summary>
    /// Static so that Instance() can reach the object without holding a reference; Awake assigns
    /// it.
    /// </summary>
    private static Transform _learn;

    //一级地图
    private Transform _LearnBar { get; set; }

    //二级地图
    public Transform _EssayBar { get; set; }
    /// <summary>
    /// Static question panel root. By index, its children hold the exam panel, the reading panel
    /// and the word-translation panel.
    /// </summary>
    private static Transform _QueBar { get; set; }
    private Transform _ReadBar { get; set; }

    //控件
    private WitRLoadData _load;
    private Transform _BgBar;
    private Transform _ExamBar;
    private Transform _ScoreBar;
    private Transform _PauseBar;
    /// <summary>
    /// While true, TimePiece adds no time and the pause panel is visible. Only GamePause changes
    /// it.
    /// </summary>
    private bool _Pause = false;
    /// <summary>
    /// Static flag that ends the TimePiece loop. Quit and OpenScoreBar set it, and each new
    /// TimePiece run clears it at its start.
    /// </summary>
    public static bool _TestOver = false;
    private Transform _Score_Topic;
    private Transform _SheetBar;
    private Transform _ScheduleBar;
    public WTR_Essay _Essay { get; set; }
    private DataSave _Save;
    private GameObject _BFTopic;
    private GameObject _ReadTopic;
    private Transform _parn;
    private Transform _Hint { get; set; }
    /// <summary>
    /// Seconds counted by TimePiece on unpaused frames. Its integer part is copied into
    /// _Save.spendTime every frame.
    /// </summary>
    private float _usetime = 0;
    private Text scoreText;
    /// <summary>
    /// Numeric stage key that was passed to OpenLearn; Rest reuses it to reload the same stage.
    /// </summary>
    private int _linkKey;
    private bool _scoreOpen = false;//打开则为true 关闭flase


    /// <summary>
    /// Marker prefab for the score panel, loaded the first time TopicGShow runs.
    /// </summary>
    private GameObject _classGarde;
    /// <summary>
    /// Essay text component whose links OnPointerClick searches.
    /// </summary>
    public TextMeshProUGUI _ts=null;
    private Wtr_WordData _ShowWord = null;
    /// <summary>
    /// Filled from WitRExamBar's question list when the answers are serialized for saving.
    /// </summary>
    private List<WTR_Que> _AllQ = new List<WTR_Que>();

    private Transform _WordTranBar = null;
    /// <summary>
    /// Buttons in the word panel that show the two phonetic spellings and carry the matching
    /// pronunciation audio.
    /// </summary>
    private Transform _Ebtn = null, _Ubtn = null;

    //文章界面 ，测试结果界面 ，课时学情界面 ， 核心代码入口
    private void Awake()
    {
        // Every lookup here works by child index, so the hierarchy order must hold. Under child 0
        // the children are 0 background, 1 essay, 2 questions, 3 score, 4 answer sheet, 5 pause, 6
        // progress bar and 7 hint. Reordering them breaks every panel reference.
        _learn = transform;
        _LearnBar = transform.GetChild(0);
        _load = WitRLoadData.Instance();
        _BgBar = _LearnBar.transform.GetChild(0);
        _EssayBar = _LearnBar.transform.GetChild(1);
        _QueBar = _LearnBar.transform.GetChild(2);
        _ScoreBar = _LearnBar.transform.GetChild(3);
        _SheetBar = _LearnBar.transform.GetChild(4);
        _PauseBar = _LearnBar.transform.GetChild(5);
        _ScheduleBar = _LearnBar.transform.GetChild(6);
        _ExamBar = _QueBar.GetChild(0);
        _ReadBar = _QueBar.GetChild(1);
        _WordTranBar = _QueBar.GetChild(3);
        // Both phonetic buttons sit under the second child of the word panel's scroll content.
        _Ebtn = _WordTranBar.GetComponentInChildren<ScrollRect>().content.GetChild(1).GetChild(0);
        _Ubtn = _WordTranBar.GetComponentInChildren<ScrollRect>().content.GetChild(1).GetChild(1);
        _Score_Topic = _ScoreBar.GetChild(0).GetChild(2);
        // Row prefabs for the answer sheet: BFTopic for quiz questions and ReadTopic for reading
        // paragraphs.
        _BFTopic = Resources.Load<GameObject>("Prefabs/BFTestTopic");
        _ReadTopic = Resources.Load<GameObject>("Prefabs/ReadTopic");



        _parn = _SheetBar.GetComponentInChildren<ScrollRect>().content;
        _Hint = _LearnBar.GetChild(7);

        _ts = _EssayBar.GetComponent<ScrollRect>().content.GetComponent<TextMeshProUGUI>();
        scoreText = _ScoreBar.GetChild(0).GetChild(1).GetComponentInChildren<Text>();
    }

    private void Start()
    {
        // Background button 0 pauses and button 1 quits. OpenScoreBar later swaps which of the two
        // is visible.
        _BgBar.GetChild(0).GetComponent<Button>().onClick.AddListener(() => 
        { GamePause(true); });
        _BgBar.GetChild(1).GetComponent<Button>().onClick.AddListener(Quit);
        // Row 4 of the score panel holds the retry button (child 0) and the next-stage button
        // (child 1).
        _ScoreBar.GetChild(0).GetChild(4).GetChild(0).GetComponentInChildren<Button>().onClick.AddListener(Rest);
        _ScoreBar.GetChild(0).GetChild(4).GetChild(1).GetComponentInChildren<Button>().onClick.AddListener(NextLink);

        _PauseBar.GetChild(0).GetChild(0).GetComponent<Button>().onClick.AddListener(() => { GamePause(false); });
        _PauseBar.GetChild(0).GetChild(1).GetComponent<Button>().onClick.AddListener(Quit);

        // The close buttons of the sheet and the hint only hide their panels. The hint's other
        // button is wired on each call in HintShow.
        _SheetBar.GetChild(0).GetComponentInChildren<Button>().onClick.AddListener(() => { _SheetBar.gameObject.SetActive(false); });

        _Hint.GetChild(0).GetChild(2).GetComponent<Button>().onClick.AddListener(() => { _Hint.gameObject.SetActive(false); });
    }
    /// <summary>
    /// Entry point for a stage. It clears old answer-sheet rows and starts a fresh WTR_Essay and
    /// DataSave for the id. It resets the panels and runs LoadLearn only after LoadLinks finishes,
    /// so essay data is never read before it has arrived.
    /// </summary>
    public void OpenLearn(string id, int link, KeyLink key)
    {
        for (int i = 0; i < _parn.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount does not change during
            // this loop and every index stays valid.
            Destroy(_parn.GetChild(i).gameObject);
        }
        _linkKey = link;
        _Essay = new WTR_Essay();
        _Essay.Id = id;
        _Essay.link = key;
        _Save = new DataSave();
        _Save.number = id;
        // Init needs _Essay.link to be set first, because GetLinkName reads it for the title.
        Init();
        StartCoroutine(_load.LoadLinks(id, link, () => 
        {
            LoadLearn(id, link);
        }));
    }
    private void Init()
    {
        // Starts at 1 so that child 0, the background bar, keeps its state.
        for (int i = 1; i < _LearnBar.childCount; i++)
        {
            _LearnBar.GetChild(i).gameObject.SetActive(false);
        }
        _BgBar.gameObject.SetActive(true);
        _BgBar.GetChild(0).gameObject.SetActive(true);
        _BgBar.GetChild(1).gameObject.SetActive(false);
        // The title joins the course name, the card name and the stage name with "|". For a Prep
        // stage it ends in "|Prep".
        _BgBar.GetChild(2).GetComponent<Text>().text = WitRMainBar.Instance().GetCSEName() + "|" + WitRMainBar.Instance().GetCardName() + "|" + GetLinkName();
        _BgBar.GetChild(3).gameObject.SetActive(true);
        // Clears any pause left over from a previous stage and hides the pause panel.
        GamePause(false);
    }

    //加载分析数据
    private void LoadLearn(string id, int key)
    {
        // The lookup key is the id with the stage number appended as text. For example, id "12"
        // with link 3 gives "123".
        LearnLink _Link = _load._LearnData[id + key];
        if (_Link.code == 200)
        {
            // On success every collection is rebuilt, so no data from an earlier stage carries
            // over.
            _Essay.Pars = new ParagData();
            _Essay.Pars.Sens = new Dictionary<int, List<EssayData>>();
            _Essay.Pars.Pas = new List<int>();
            _Essay.Pars.Score = new Dictionary<int, int>();
            _Essay.Pars.Audio = new Dictionary<int, string>();
            _Essay.Pars.Sheet = new Dictionary<int, string>();
            _Essay.SaveQue = new List<int>();
            _Essay.Ques = new Dictionary<int, List<WTR_Que>>();
            //分析段落
            for (int i = 0; i < _Link.data.result.content.Count; i++)
            {
                EssayData _Data = _Link.data.result.content[i];
                // The first sentence seen for a paragraph creates that paragraph's list, adds the
                // paragraph to Pas in first-seen order and gives it a score of 0. GetUserSel later
                // walks Pas in this order.
                if (!_Essay.Pars.Sens.ContainsKey(_Data.paragraph))
                {
                    _Essay.Pars.Sens.Add(_Data.paragraph, new List<EssayData>());
                    _Essay.Pars.Pas.Add(_Data.paragraph);
                    _Essay.Pars.Score.Add(_Data.paragraph, 0);
                }
                _Essay.Pars.Sens[_Data.paragraph].Add(_Data);
                // Only in Learn, each "EX" content item becomes a placeholder question with Id -1
                // and the item's audio in Video. GetUserSel sends that audio in place of an
                // answer.
                if (_Data.content_type == "EX" && _Essay.link == KeyLink.Learn)
                {
                    WTR_Que _que = new WTR_Que();
                    _que.Id = -1;
                    _que.Pa = _Data.paragraph;
                    _que.Video = _Data.audio;
                    if (!_Essay.Ques.ContainsKey(_Data.paragraph))
                    {
                        _Essay.Ques.Add(_Data.paragraph, new List<WTR_Que>());

                    }
                    _Essay.Ques[_Data.paragraph].Add(_que);
                }
            }
            //分析题目
            if (_Essay.link != KeyLink.Speak)
            {
                // Speak skips this loop, so that stage has no quiz questions.
                for (int i = 0; i < _Link.data.result.question.Count; i++)
                {
                    QueData _ques = _Link.data.result.question[i];
                    WTR_Que _que = new WTR_Que();
                    _que.Id = _ques.id;
                    _que.que = _ques.question_title;
                    _que.answers = new List<string>();
                    // Only the text after the first '+' is kept, so "B+apple" gives "apple". The
                    // right answer always goes first, which lets correctAnswer be read from index
                    // 0 before the shuffle.
                    _que.answers.Add(_ques.right_answer.Split('+')[1]);
                    _que.answers.Add(_ques.error_answer1);
                    _que.answers.Add(_ques.error_answer2);
                    _que.answers.Add(_ques.error_answer3);
                    _que.correctAnswer = _que.answers[0];
                    _que.selectAnswer = "";
                    _que.Pa = _ques.question_paragraph;
                    // Media type is chosen by finding an extension anywhere in the text: .mp3 or
                    // .wav means audio, .png or .jpg means image, and anything else is text. For
                    // answers only the correct one is checked, so all four answers are drawn as
                    // its type.
                    if (_que.que.Contains(".mp3") || _que.que.Contains(".wav"))
                    {
                        _que._quetype = Anstype.audio;
                    }
                    else if (_que.que.Contains(".png") || _que.que.Contains(".jpg"))
                    {
                        _que._quetype = Anstype.image;
                    }
                    else
                    {
                        _que._quetype = Anstype.text;
                    }
                    if (_que.answers[0].Contains(".mp3") || _que.answers[0].Contains(".wav"))
                    {
                        _que._anstype = Anstype.audio;
                    }
                    else if (_que.answers[0].Contains(".png") || _que.answers[0].Contains(".jpg"))
                    {
                        _que._anstype = Anstype.image;
                    }
                    else
                    {
                        _que._anstype = Anstype.text;
                    }
                    // The shuffle runs after correctAnswer was captured. Answers are matched later
                    // by value, not by position.
                    _que.answers = RandomList(_que.answers);
                    // Questions are grouped by question_paragraph. In Learn they share these lists
                    // with the EX placeholders.
                    if (!_Essay.Ques.ContainsKey(_que.Pa))
                    {
                        _Essay.Ques.Add(_que.Pa, new List<WTR_Que>());
                    }
                    _Essay.Ques[_que.Pa].Add(_que);
                }
            }

            if (_Essay.link == KeyLink.Speak || _Essay.link == KeyLink.Learn)
            {
                // Paragraph audio is kept only for Speak and Learn. Dictionary.Add throws if the
                // media list repeats a paragraph.
                for (int i = 0; i < _Link.data.result.media.Count; i++)
                {
                    _Essay.Pars.Audio.Add(_Link.data.result.media[i].paragraph, _Link.data.result.media[i].audio);
                }
            }
            else if (_Essay.link == KeyLink.Prep)
            {
                // before tells the shared save routine which test this is: "1" for Prep, and "2"
                // for Evaluation or any other link that reaches the else branch.
                _Save.before = "1";
            }
            else
            {
                _Save.before = "2";
            }

        }
        else
        {
            // A failed load is only logged. The essay display and the timer below still start.
            Debug.Log("加载失败！");
            Debug.Log(_Link.code);
        }
        LoadEssay();
        StartCoroutine(TimePiece());
    }

    //随机打乱list排序
    public List<T> RandomList<T>(List<T> ListT)
    {
        // Each item is inserted at a random one of the i+1 positions (Range with int arguments
        // excludes its upper bound), which gives every order equal odds. With [a,b], b lands
        // before or after a with probability 1/2 each. A new list is returned and the input is
        // left as it was.
        List<T> _LisT = new List<T>();
        for (int i = 0; i < ListT.Count; i++)
        {
            _LisT.Insert(UnityEngine.Random.Range(0, i + 1), ListT[i]);
        }
        return _LisT;
    }

    //测试计时器
    public IEnumerator TimePiece()
    {
        // Records the start timestamp, then adds Time.deltaTime on every unpaused frame. For Prep
        // and Evaluation the bar shows the remaining share of 180 seconds: after 45 s, fillAmount
        // is 1 - 45/180 = 0.75, and when it reaches 0 the test ends through OpenScoreBar. Other
        // stages keep running until _TestOver is set.
        _Save.timestamp = Tools.GetTimeStamp(true);
        _usetime = 0;
        float _Totaltime = 180;
        _TestOver = false;
        if (_ScheduleBar == null)
        {
            // Falls back to child 8 of the learn bar if the progress bar reference was never
            // found.
            _ScheduleBar = _LearnBar.transform.GetChild(8);
        }
        if (_Essay.link == KeyLink.Evaluation || _Essay.link == KeyLink.Prep)
        {
            _ScheduleBar.gameObject.SetActive(true);
            _ScheduleBar.GetChild(0).GetComponent<Image>().fillAmount = 1.0f;
        }
        while (true)
        {

            // Paused frames add no time and cannot time out, but _TestOver can still end the loop
            // while paused.
            if (!_Pause)
            {
                _usetime += Time.deltaTime;
                _Save.spendTime = (int)_usetime;
                if (_Essay.link == KeyLink.Evaluation || _Essay.link == KeyLink.Prep)
                {
                    _ScheduleBar.GetChild(0).GetComponent<Image>().fillAmount = (1.0f - (_usetime / _Totaltime));
                    if (_ScheduleBar.GetChild(0).GetComponent<Image>().fillAmount <= 0)
                    {
                        _ScheduleBar.gameObject.SetActive(false);
                        OpenScoreBar();
                        break;
                    }
                }
            }
            if(_TestOver)
            {
                _ScheduleBar.gameObject.SetActive(false);
                break;
            }
            // Waits one frame before the next pass.
            yield return 0;
        }
        Debug.Log(_Save.spendTime);
    }
    private void LoadEssay()
    {
        // The essay panel is filled before the question panel opens.
        _LearnBar.gameObject.SetActive(true);
        OpenEssayBar();
        OpenQueBar();
    }
    private void OpenEssayBar()
    {
        // Only Prep and Evaluation get text here: every sentence of every paragraph, joined with
        // "<s>", with "<p>" removed from the very first one. For Speak and Learn str stays empty,
        // so the text is cleared and only the colour differs: black for Speak, gray for Learn.
        string str = "";
        _EssayBar.gameObject.SetActive(true);
        if (_Essay.link == KeyLink.Prep || _Essay.link == KeyLink.Evaluation)
        {
            _EssayBar.GetComponent<ScrollRect>().content.GetComponent<TextMeshProUGUI>().color = Color.black;
            // Steps the enumerator exactly Count times, once per paragraph, in the dictionary's
            // enumeration order.
            var e = _Essay.Pars.Sens.GetEnumerator();
            for (int j = 0; j < _Essay.Pars.Sens.Count; j++)
            {
                e.MoveNext();
                for (int i = 0; i < e.Current.Value.Count; i++)
                {
                    if (j == 0 && i == 0)
                    {
                        str = e.Current.Value[0].content.Replace("<p>", "");
                    }
                    else
                    {
                        str = str + "<s>" + e.Current.Value[i].content;
                    }
                }
            }
        }
        else if (_Essay.link == KeyLink.Speak)
        {
            _EssayBar.GetComponent<ScrollRect>().content.GetComponent<TextMeshProUGUI>().color =Color.black;
        }
        else
        {
            _EssayBar.GetComponent<ScrollRect>().content.GetComponent<TextMeshProUGUI>().color = Color.gray;
        }
        _EssayBar.GetComponent<ScrollRect>().content.GetComponent<TextMeshProUGUI>().text = SenDispose(str);
    }
    public string SenDispose(string str)
    {
        // Turns essay markup into display text, and the order of the replacements matters.
        // "Hi.<s>Bye." becomes "Hi.<s><s>Bye.<s>", then "Hi.<s>Bye.<s>", and finally "Hi. Bye. ".
        // An ellipsis first turns into ".<s>.<s>.<s>" and is restored by the following step.
        StringBuilder sb = new StringBuilder(str);
        // <k> tags are kept only in Learn; every other stage strips them.
        if (_Essay.link != KeyLink.Learn)
        {
            sb.Replace("<k>", "");
            sb.Replace("</k>", "");
        }
        sb.Replace("[", "");
        sb.Replace("]", "");
        sb.Replace(".", ".<s>");
        sb.Replace(".<s><s>", ".<s>");
        sb.Replace(".<s>.<s>.<s>", "...");
        // "\\n" matches a literal backslash followed by n in the data, not a newline. A <n> just
        // before </color> is then moved after the closing tag.
        sb.Replace("\\n", "<n>");
        sb.Replace("<n></color>", "</color><n>");
        // This must run before <s> becomes a space, or the next line would start with a space.
        sb.Replace("<n><s>","<n>");
        sb.Replace("<s>", " ");
        // <n><p> is handled before <p> and <n> alone so that together they give one blank line.
        // The other order would turn "<n><p>" into three line breaks.
        sb.Replace("<n><p>", "\n\n");
        sb.Replace("<p>", "\n\n");
        sb.Replace("<n>", "\n");
        return sb.ToString();
    }

    private void OpenQueBar()
    {
        // Shows the panel, hides every child including the word panel, then opens the exam for
        // quiz stages or the reading panel for Speak.
        _QueBar.gameObject.SetActive(true);

        for (int i = 0; i < _QueBar.childCount; i++)
        {
            _QueBar.GetChild(i).gameObject.SetActive(false);
        }
        if (_Essay.link != KeyLink.Speak)
        {
            OpenExam();
        }
        else
        {
            OpenReadBar();
        }
    }

    private void CloseQueBar()
    {
        // Hides the essay as well as the question panels, which leaves the score panel on its own.
        _EssayBar.gameObject.SetActive(false);
        _ExamBar.gameObject.SetActive(false);
        _QueBar.gameObject.SetActive(false);
        _ReadBar.gameObject.SetActive(false);
    }
    private void OpenExam()
    {
        WitRExamBar.Instance().OpenExam();
    }

    private void OpenReadBar()
    {
        WitRSpeakLink.instance.OpenRead(_Essay);
    }
    private string GetLinkName()
    {
        // Returns an empty string for any link value not listed.
        string str = "";
        switch (_Essay.link)
        {
            case KeyLink.Prep:
                str = "Prep";
                break;
            case KeyLink.Speak:
                str = "Speak";
                break;
            case KeyLink.Learn:
                str = "Learn";
                break;
            case KeyLink.Evaluation:
                str = "Evaluation";
                break;
        }
        return str;
    }
    public void GamePause(bool Active)
    {
        // Also used by Init to clear the pause at every stage start.
        _Pause = Active;
        _PauseBar.gameObject.SetActive(Active);

    }
    public void Quit()
    {
            // Setting _TestOver stops a running timer. CloseScoreBar only acts if the score panel
            // is open.
            _TestOver = true;
        CloseScoreBar();
        _LearnBar.gameObject.SetActive(false);
        WitReadLinkBar.Instance().OpenCard();
    }
    /// <summary>
    /// Ends the stage. It stops the timer, hides the essay and questions and swaps the background
    /// buttons so quit replaces pause. The retry button is grayed for Prep because Rest refuses a
    /// second Prep try. Evaluation gets its own next-button label because NextLink quits there.
    /// GradeShow must run before SetScore, since it fills the _Save score and grade that get saved.
    /// </summary>
    public void OpenScoreBar()
    {
        // Shown first: its texts are found among the shown objects.
        _ScoreBar.gameObject.SetActive(true);
            _TestOver = true;
        _scoreOpen = true;
        CloseQueBar();
        _BgBar.GetChild(0).gameObject.SetActive(false);
        _BgBar.GetChild(1).gameObject.SetActive(true);
        _BgBar.GetChild(3).gameObject.SetActive(false);
        if (_Essay.link == KeyLink.Prep)
        {
            _ScoreBar.GetChild(0).GetChild(4).GetChild(0).GetComponent<Image>().color = Color.gray;
        }
        else
        {
            _ScoreBar.GetChild(0).GetChild(4).GetChild(0).GetComponent<Image>().color = new Color(0.2862745f, 0.8901961f, 0.1882353f, 1f);
        }
        if (_Essay.link == KeyLink.Evaluation)
        {
            _ScoreBar.GetChild(0).GetChild(4).GetChild(1).GetComponentInChildren<Text>().text = "完成文章";
        }
        else
        {
            _ScoreBar.GetChild(0).GetChild(4).GetChild(1).GetComponentInChildren<Text>().text = "下一环节";
        }
        // Speak has no quiz questions, so its per-question markers stay hidden.
        if (_Essay.link != KeyLink.Speak)
        {
            _Score_Topic.gameObject.SetActive(true);
            Debug.Log("打开正误面板");
            TopicGShow();
        }
        GradeShow();
        SetScore();
    }
    private void CloseScoreBar()
    {
        // Acts only while the score panel is open. It hides the markers and detaches the
        // answer-sheet rows so the next sheet is built fresh.
        if(_scoreOpen)
        {
            _ScoreBar.gameObject.SetActive(false);
            for (int i = 0; i < _Score_Topic.GetChild(0).childCount; i++)
            {
                _Score_Topic.GetChild(0).GetChild(i).gameObject.SetActive(false);

            }

            _Score_Topic.gameObject.SetActive(false);
            OverSheetBar();
        }
        _scoreOpen = false;
    }
    public void TopicGShow()
    {
        // Shows one marker per entry in _Essay.SaveQue. It creates GGd instances when too few
        // exist, and otherwise hides all markers first. Markers are numbered from 1 and coloured:
        // -1 gray, 0 red, any other value green. SaveQue [1,0,-1] gives markers 1, 2, 3 in green,
        // red and gray.
        if (_classGarde == null)
        {
            _classGarde = Resources.Load<GameObject>("Prefabs/GGd");
        }
        int count = _Essay.SaveQue.Count;
        // When markers are missing, each existing one is reused and none needs hiding, because all
        // count markers are switched on below.
        if (_Score_Topic.GetChild(0).childCount < count)
        {
            int num = (count - _Score_Topic.GetChild(0).childCount);
            for (int i = 0; i < num; i++)
            {
                Debug.Log(i);
                Instantiate(_classGarde, _Score_Topic.GetChild(0));
            }
        }
        else
        {
            for (int i = 0; i < _Score_Topic.GetChild(0).childCount; i++)
            {
                _Score_Topic.GetChild(0).GetChild(i).gameObject.SetActive(false);

            }
        }
        for (int i = 0; i < count; i++)
        {
            _Score_Topic.GetChild(0).GetChild(i).gameObject.SetActive(true);
            _Score_Topic.GetChild(0).GetChild(i).GetComponentInChildren<Text>().text = (i + 1).ToString();
            if (_Essay.SaveQue[i] == -1)
            {
                _Score_Topic.GetChild(0).GetChild(i).GetChild(0).GetComponent<Image>().color = Color.gray;
            }
            else if (_Essay.SaveQue[i] == 0)
            {
                _Score_Topic.GetChild(0).GetChild(i).GetChild(0).GetComponent<Image>().color = Color.red;
            }
            else
            {
                _Score_Topic.GetChild(0).GetChild(i).GetChild(0).GetComponent<Image>().color = Color.green;
            }

        }

    }
    public void GradeShow()
    {
        // GetScore runs first so that _Essay.Score is current. The grade returned by WitRMainBar
        // is stored for the save.
        GetScore();
        Debug.Log(_Essay.Score);
        _Save.grade = WitRMainBar.Instance().GradeShow(_ScoreBar.GetChild(0).GetChild(0).GetChild(0), _Essay.Score, scoreText);
    }
    private void GetScore()
    {
        // For quiz stages the score is the percentage of SaveQue entries equal to 1, using integer
        // division: 2 right out of 3 gives 200/3 = 66. Speak keeps whatever Score already holds.
        // In both cases the score is copied into _Save as text.
        if (_Essay.link != KeyLink.Speak)
        {
            int score = 0;
            int num = _Essay.SaveQue.Count;
            for (int i = 0; i < _Essay.SaveQue.Count; i++)
            {
                if (_Essay.SaveQue[i] == 1)
                {
                    score++;
                }
            }
            _Essay.Score = (score * 100) / (num);
        }
        _Save.score = _Essay.Score.ToString();
        Debug.Log(_Essay.Score);
        Debug.Log(_Save.score);
    }

    //获取用户选择数据json 制作保存类
    private void GetUserSel()
    {
        // Quiz stages write one {"id":..,"userSel":..} entry per question in WitRExamBar's list,
        // joined by commas. The entries sit inside an object that also carries the timestamp and
        // spendTime.
        if (_Essay.link != KeyLink.Speak)
        {
            string str = "";
          
            _AllQ = WitRExamBar.Instance()._Ques;
            for (int l = 0; l < _AllQ.Count; l++)
            {
                string _Strsel;
                string _Id;
                string _Usersel;
                // EX placeholders have no id, so id is written empty and userSel holds their
                // audio.
                if (_AllQ[l].Id == -1)
                {
                    _Id = "";
                    _Usersel = _AllQ[l].Video;
                }
                else
                {
                    _Id = _AllQ[l].Id.ToString();
                    // A correct pick gets a "1_" prefix, no pick gives an empty string, and a
                    // wrong pick gets "0_". Question 17 answered wrongly with "cat" gives
                    // {"id":17,"userSel":"0_cat"}.
                    if (_AllQ[l].selectAnswer == _AllQ[l].correctAnswer)
                    {
                        _Usersel = "1_" + _AllQ[l].selectAnswer;
                    }
                    else if(_AllQ[l].selectAnswer == "")
                    {
                        _Usersel = "";
                    }
                    else
                    {
                        _Usersel = "0_" + _AllQ[l].selectAnswer;
                    }
                }
                _Strsel = string.Format("{{\"id\":{0},\"userSel\":\"{1}\"}}", _Id, _Usersel);
                Debug.Log(_Strsel);
                if (l >= 1)
                {
                    str = str + "," + _Strsel;
                }
                else
                {
                    str = _Strsel;
                }
            }
            _Save.usersel = string.Format("{{\"usersel\":[{0}],\"timestamp\":\"{1}\",\"spendTime\":{2}}}", str, _Save.timestamp, _Save.spendTime);
            Debug.Log(_Save.usersel);
        }
        else
        {
            // For Speak, usersel lists the paragraph scores in Pas order. detail_usersel maps "1",
            // "2", ... to each sentence's score and id. The keys are positions in Pas, not
            // paragraph numbers, so paragraphs 5 and 9 become "1" and "2".
            string strsel = "";
            string str = "";
            string str1 = "";
            for (int k = 0; k < _Essay.Pars.Pas.Count; k++)
            {
                string _Strsel = _Essay.Pars.Score[_Essay.Pars.Pas[k]].ToString();
                if (k == 0)
                {
                    strsel = string.Format("{{ \"score\": {0}}}", _Strsel);
                }
                else
                {
                    strsel = strsel + "," + string.Format("{{ \"score\": {0}}}", _Strsel);
                }
                for (int i = 0; i < _Essay.Pars.Sens[_Essay.Pars.Pas[k]].Count; i++)
                {


                    // str1 starts over at each paragraph's first sentence, so each key gets only
                    // its own sentences.
                    if (i == 0)
                    {
                        str1 = string.Format("{{ \"score\":{0},\"id\":{1}}}", _Essay.Pars.Sens[_Essay.Pars.Pas[k]][i].score, _Essay.Pars.Sens[_Essay.Pars.Pas[k]][i].id);
                    }
                    else
                    {
                        str1 = str1 + "," + string.Format("{{ \"score\":{0},\"id\":{1}}}", _Essay.Pars.Sens[_Essay.Pars.Pas[k]][i].score, _Essay.Pars.Sens[_Essay.Pars.Pas[k]][i].id);
                    }
                }


                if (k == 0)
                {
                    str = string.Format("\"{0}\":[{1}]", k + 1, str1);
                }
                else
                {
                    str = str + "," + string.Format("\"{0}\":[{1}]", k + 1, str1);
                }
            }
            _Save.usersel = string.Format("{{\"usersel\":[{0}],\"detail_usersel\":{{{1}}},\"timestamp\":\"{2}\",\"spendTime\":{3}}}", strsel, str, _Save.timestamp, _Save.spendTime);
            Debug.Log(_Save.usersel);
        }

    }
    //保存成绩分数
    public void SetScore()
    {
        // Builds _Save.usersel first, then hands _Save to the stage's save routine. Prep and
        // Evaluation share SetScoreP and are told apart by _Save.before.
        GetUserSel();
        Debug.Log("开始保存！");
        switch (_Essay.link)
        {
            case KeyLink.Prep:
                Debug.Log("保存第一环节");
                StartCoroutine(_load.SetScoreP(_Save));
                break;
            case KeyLink.Speak:
                Debug.Log("保存第二环节");
                StartCoroutine(_load.SetScoreS(_Save));
                break;
            case KeyLink.Learn:
                Debug.Log("保存第三环节");
                StartCoroutine(_load.SetScoreL(_Save));
                break;
            case KeyLink.Evaluation:
                Debug.Log("保存第四环节");
                StartCoroutine(_load.SetScoreP(_Save));
                break;

        }
    }
    private void Rest()
    {
        // Prep allows a single attempt. Other stages reload the same stage with the same id,
        // numeric key and link.
        if (_Essay.link != KeyLink.Prep)
        {
            CloseScoreBar();
            OpenLearn(_Essay.Id, _linkKey, _Essay.link);
        }
        else
        {
            HintShow("课前测试只有一次机会，你没有次数了！");
        }
    }
    private void NextLink()
    {
        // Moves through the stages with the numeric keys 2, 3 and 4. After Evaluation it quits to
        // the card view.
        CloseScoreBar();
        switch (_Essay.link)
        {
            case KeyLink.Prep:
                OpenLearn(_Essay.Id,2, KeyLink.Speak);
                break;
            case KeyLink.Speak:
                OpenLearn(_Essay.Id, 3,KeyLink.Learn);
                break;
            case KeyLink.Learn:
                OpenLearn(_Essay.Id, 4,KeyLink.Evaluation);
                break;
            case KeyLink.Evaluation:
                Quit();
                break;
        }
    }
    private void OpenSheetBar()
    {


        // The rows are built before the panel becomes visible.
        SheetShow();
        _SheetBar.gameObject.SetActive(true);

    }
    private void SheetShow()
    {
        // Builds the answer sheet only while _parn is empty, so reopening it reuses the current
        // rows until OverSheetBar or OpenLearn clears them.
        if (_parn.childCount ==0)
        {
            if (_Essay.link == KeyLink.Speak)
            {
                // Speak gets one ReadTopic row per Sheet entry. Its audio is looked up in
                // Pars.Audio by the same paragraph key, and that indexer throws if the key is
                // absent.
                for (int i = 0; i < _Essay.Pars.Sheet.Count; i++)
                { 
                    Instantiate(_ReadTopic, _parn);
                }
                var e = _Essay.Pars.Sheet.GetEnumerator();
                for(int i=0;i<_Essay.Pars.Sheet.Count; i++)
                {
                    e.MoveNext();
                    _parn.GetChild(i).GetComponentInChildren<Text>().text = e.Current.Value;
                    StartCoroutine(_load.LoadAudio(_Essay.Pars.Audio[e.Current.Key], _parn.GetChild(i).GetChild(1)));
                }
            }
            else
            {
                Debug.Log("运行！");
                Dictionary<int,List<WTR_Que>> _QueDit=_Essay.Ques;
                var e = _QueDit.GetEnumerator();
                List<WTR_Que> _Que = new List<WTR_Que>();
                // Learn leaves _Que empty, so no rows are filled for that stage.
                if(_Essay.link != KeyLink.Learn)
                {
                    for (int i = 0; i < _QueDit.Count; i++)
                    {
                        e.MoveNext();
                        for (int l = 0; l < e.Current.Value.Count; l++)
                        {
                            _Que.Add(e.Current.Value[l]);
                        }
                    }
                }
                // Adds rows until there is one per question. Any extra rows are left in place.
                while (_parn.childCount<_Que.Count)
                {
                    Instantiate(_BFTopic, _parn);
                }
                for (int i = 0; i < _Que.Count; i++)
                {
                    Transform _parm = _parn.GetChild(i);
                    _parm.GetChild(0).GetComponentInChildren<Text>().text = (i + 1).ToString();
                    // The row's status colour is green for a correct pick, gray for no pick and
                    // red for a wrong one.
                    if (_Que[i].correctAnswer == _Que[i].selectAnswer)
                    {
                        _parm.GetChild(0).GetChild(0).GetComponent<Image>().color = Color.green;
                    }
                    else if(_Que[i].selectAnswer == "")
                    {
                        _parm.GetChild(0).GetChild(0).GetComponent<Image>().color = Color.gray;
                    }
                    else
                    {
                        _parm.GetChild(0).GetChild(0).GetComponent<Image>().color = Color.red;
                    }
                    // Child 1 of the row holds the prompt slots, 0 audio, 1 image and 2 text; only
                    // the one matching the prompt type is switched on.
                    switch (_Que[i]._quetype)
                    {
                        case Anstype.audio:
                            StartCoroutine(_load.LoadAudio(_Que[i].que, _parm.GetChild(1).GetChild(0)));
                            _parm.GetChild(1).GetChild(0).gameObject.SetActive(true);
                            break;
                        case Anstype.image:
                            // The file name passed along is the last '/' segment, so "img/q/b.png"
                            // gives "b.png".
                            StartCoroutine(_load.LoadImage(_Que[i].que, _parm.GetChild(1).GetChild(1), _Que[i].que.Split('/')[_Que[i].que.Split('/').Length - 1]));
                            _parm.GetChild(1).GetChild(1).gameObject.SetActive(true);
                            break;
                        case Anstype.text:
                            _parm.GetChild(1).GetChild(2).gameObject.SetActive(true);
                            _parm.GetChild(1).GetChild(2).GetComponentInChildren<Text>().text = _Que[i].que;
                            break;
                    }
                    // Children 2 to 5 are the four answer slots, using the same media indexes as
                    // the prompt, and LoadLearn always builds four answers. The pick is coloured
                    // red first and the correct answer green after, so a right pick ends up green
                    // and a wrong one shows red next to the green answer.
                    switch (_Que[i]._anstype)
                    {
                        case Anstype.audio:
                            for (int l = 0; l < 4; l++)
                            {
                                _parm.GetChild(l + 2).GetChild(0).gameObject.SetActive(true);
                                StartCoroutine(_load.LoadAudio(_Que[i].answers[l], _parm.GetChild(l + 2).GetChild(0)));
                                if ((_Que[i].answers[l] == _Que[i].selectAnswer))
                                {
                                    _parm.GetChild(l + 2).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Color.red;
                                }
                                if (_Que[i].answers[l] == _Que[i].correctAnswer)
                                {
                                    _parm.GetChild(l + 2).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Color.green;
                                }
                            }
                            break;
                        case Anstype.image:
                            for (int l = 0; l < 4; l++)
                            {
                                _parm.GetChild(l + 2).GetChild(1).gameObject.SetActive(true);
                                StartCoroutine(_load.LoadImage(_Que[i].answers[l], _parm.GetChild(l + 2).GetChild(1), _Que[i].answers[l].Split('/')[_Que[i].answers[l].Split('/').Length - 1]));
                                if ((_Que[i].answers[l] == _Que[i].selectAnswer))
                                {
                                    _parm.GetChild(l + 2).GetChild(1).GetChild(0).GetComponent<Image>().color = Color.red;
                                }
                                if (_Que[i].answers[l] == _Que[i].correctAnswer)
                                {
                                    _parm.GetChild(l + 2).GetChild(1).GetChild(0).GetComponent<Image>().color = Color.green;
                                }
                            }
                            break;
                        case Anstype.text:
                            for (int l = 0; l < 4; l++)
                            {
                                _parm.GetChild(l + 2).GetChild(2).gameObject.SetActive(true);
                                _parm.GetChild(l + 2).GetChild(2).GetComponentInChildren<Text>().text = _Que[i].answers[l];
                                if ((_Que[i].answers[l] == _Que[i].selectAnswer))
                                {
                                    _parm.GetChild(l + 2).GetChild(2).GetComponent<Image>().color = Color.red;
                                }
                                if (_Que[i].answers[l] == _Que[i].correctAnswer)
                                {
                                    _parm.GetChild(l + 2).GetChild(2).GetComponent<Image>().color = Color.green;
                                }
                            }
                            break;
                    }
                }
            }
        }

    }
    private void OverSheetBar()
    {
        // DetachChildren removes the rows from _parn without destroying them, so the next
        // SheetShow sees it empty and builds again. The detached rows stay in the scene at the
        // root.
        _parn.DetachChildren();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks count only in Learn. The pointer position is tested against the essay text's
        // links using the main camera, and -1 means no link was hit.
        if(_Essay.link != KeyLink.Learn)
        {
            return;
        }
        Vector3 mousePos = new Vector3(eventData.position.x, eventData.position.y, 0);
        int intersectingLink = TMP_TextUtilities.FindIntersectingLink(_ts, mousePos, Camera.main);
        if (intersectingLink > -1)
        {
            TMP_LinkInfo linkInfo = _ts.textInfo.linkInfo[intersectingLink];
            ClickWord(linkInfo.GetLinkText());
        }
    }
    public void ClickWord(string word)
    {
        Debug.Log(word);
        // Strips everything except ASCII letters, so "Apple's," becomes "Apples". The word panel
        // opens only after LoadWord finishes.
        word = Regex.Replace(word, @"[^a-zA-Z]", "");
        Debug.Log(word);
        StartCoroutine(_load.LoadWord(WitRMainBar.Instance().GetCardNumber(), word, () =>
            {
                WordShow(word);
            }
        ));
    }

    void WordShow(string word)
    {
        Debug.Log(word);
        // Does nothing unless the word is present in _WtrWord. Otherwise it fills the name,
        // meaning and both phonetics. It loads the uk audio onto the first button and the us audio
        // onto the second, named with the word plus "E" or "U".
        if (_load._WtrWord.ContainsKey(word))
        {
            _ShowWord = _load._WtrWord[word];
            _WordTranBar.gameObject.SetActive(true);
            _WordTranBar.GetComponentInChildren<ScrollRect>().content.GetChild(0).GetComponent<Text>().text = _ShowWord.name;
            _WordTranBar.GetComponentInChildren<ScrollRect>().content.GetChild(2).GetComponent<Text>().text = _ShowWord.sense;
            _Ebtn.GetComponentInChildren<Text>().text = "英:[" + _ShowWord.dj + "]";
            _Ubtn.GetComponentInChildren<Text>().text = "美:[" + _ShowWord.kk + "]";
            string _Ustr = _ShowWord.uk;
            string _Str = _ShowWord.us;
            string _UstrA = _ShowWord.name + "E";
            string _StrA = _ShowWord.name + "U";
            StartCoroutine(_load.LoadAudio(_Ustr, _Ebtn, null, _UstrA));
            StartCoroutine(_load.LoadAudio(_Str, _Ubtn, null, _StrA));
        }
    }

    public void HintShow(string hint, System.Action action = null)
    {
        // With an action, the confirm button's old listeners are removed first, so only that
        // action runs. Without one, a listener that hides the panel is added to whatever listeners
        // are already there. The panel is shown last.
        _Hint.GetChild(0).GetChild(0).GetComponent<Text>().text = hint;
        if (action!=null)
        {
            _Hint.GetChild(0).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
            _Hint.GetChild(0).GetChild(1).GetComponent<Button>().onClick.AddListener
                (
                    delegate()
                    {
                        action();
                    }
                );
        }
        else
        {
            _Hint.GetChild(0).GetChild(1).GetComponent<Button>().onClick.AddListener(() => { _Hint.gameObject.SetActive(false); });
        }
        _Hint.gameObject.SetActive(true);
    }
}
