/*
 * Shows a bar of step cards for an essay and routes card clicks to the learning screen. OpenCard
 * loads the step data, then LinkShow colours each card, locks steps whose predecessor is
 * unfinished, and wires each card's button to either a hint or the learning screen. Clicks are
 * told apart by the name of the currently selected button. The pre-class test is gated by two
 * flags: OpenHint arms it only while the test is untaken, and OpenPrep launches it once and
 * disarms it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.EventSystems;

/// <summary>
/// These counts are shown as right_num/total on the first and fourth cards.
/// </summary>
[System.Serializable]
public class AnsNum
{
    public int right_num;
    public int total;
}
/// <summary>
/// isStudy 0 shows an open step, -1 (written by LinkShow) a locked one, and any other value a
/// scored one.
/// </summary>
[System.Serializable]
public class LinkData
{
    public AnsNum answer;
    public int kenLink;
    public int isStudy;
    public int score;
}
[System.Serializable]
public class LinkResult
{
    public List<LinkData> result;
}
/// <summary>
/// Code 204 is treated as no progress yet, and code 200 as results present.
/// </summary>
[System.Serializable]
public class WitRLink
{
    public int code;
    public string info;
    public LinkResult data;
}
public class WitReadLinkBar : MonoBehaviour
{
    /// <summary>
    /// _instance is resolved from _linkbar, which Awake sets, so Instance() depends on this
    /// component's Awake having run.
    /// </summary>
    private static WitReadLinkBar _instance;
    private static Transform _linkbar;
    public Transform _LinkBar; //wit-r-filing 卡片栏 

    private Transform _Head;  //卡片头部
    private Transform _Hint;  //提示栏

    public WitRLoadData  _load;
    private WitRLink _links;    //接收卡片环节数据

    private Transform _Quit;
    private bool _isOne;

    public Color _Gray = new Color(0.8901961f, 0.8823529f, 0.8823529f, 1);
    public Color _Yellow = new Color(0.9921569f, 0.7686275f, 0.07843138f, 1);
    public Color _Orange = new Color(1, 0.5568628f, 0.2235294f, 1);
    public Color _Red = new Color(1, 0.1960784f, 0.1960784f, 1);
    public Color _Green = new Color(0.2862745f, 0.8901961f, 0.1882353f, 1);
    public Color _Aqua = new Color(0.6470588f, 0.8823529f, 0.2784314f, 1);
    public Color _Blue = new Color(0.4313726f, 0.8431373f, 0.9686275f, 1);
    private Transform[] _LinkCards = new Transform[4];

    private WitReadLinkBar() { }
    public static WitReadLinkBar Instance()
    {
        if (_instance == null)
        {
            _instance = _linkbar.GetComponent<WitReadLinkBar>();
        }
        return _instance;
    }
    /// <summary>
    /// Relies on a fixed child layout of the bar: 0 is the header, 1 to 4 are the cards, 5 is the
    /// quit button and 6 is the hint panel. Reordering these children in the scene breaks these
    /// lookups.
    /// </summary>
    private void Awake()
    {
        _linkbar = this.transform;
        _LinkBar = this.transform.GetChild(0);
        _Head = _LinkBar.GetChild(0);
        _load = WitRLoadData.Instance();
        for (int i = 0; i < _LinkCards.Length; i++)
        {
            _LinkCards[i] = _LinkBar.GetChild(i+1);
        }
        _Hint = _LinkBar.GetChild(6);
        _Quit = _LinkBar.GetChild(5);
    }

    // Start is called before the first frame update
    void Start()
    {
        _Quit.GetComponent<Button>().onClick.AddListener(QuitLink);
        _LinkBar.gameObject.SetActive(false);


        /// <summary>
        /// 编号6-提示栏
        /// 提示栏中的子物体： 0-内容 1-取消  2-继续
        /// </summary>
        _Hint.GetChild(0).GetChild(1).GetComponent<Button>().onClick.AddListener(OpenPrep);
        // Hint child 2 only hides the panel and leaves _isPerpOne as OpenHint set it.
        _Hint.GetChild(0).GetChild(2).GetComponent<Button>().onClick.AddListener(() => {
            _Hint.gameObject.SetActive(false);
        });

    }

    public void OpenCard()
    {
       // LinkShow runs as the load callback and reads the response from _load._WitRLink.
       StartCoroutine(_load.LoadWitRLink(WitRMainBar.Instance().GetEssayId().ToString(), LinkShow));
        
    }

    /// <summary>
    /// Listeners are cleared first so that reopening the bar does not stack duplicate handlers.
    /// Both flags are reset so the prep test stays locked until a hint arms it.
    /// </summary>
    private void LinkShow()
    {
        // Shown first: the cards' buttons are found among the shown objects.
        _LinkBar.gameObject.SetActive(true);
        _isOne = false;
        _links = _load._WitRLink;
        _isPerpOne = false;
        for (int i = 0; i < _LinkCards.Length; i++)
        {
            _LinkCards[i].GetComponentInChildren<Button>().onClick.RemoveAllListeners();
        }
        if (_links.code==204)
        {
            LinkInit();
        }
        else if(_links.code == 200)
        {
            // If the first step is not yet studied, nothing has started, so every card gets the
            // initial layout.
            if (_links.data.result[0].isStudy == 0)
            {
                LinkInit();
            }
            else
            {
                LinkChange(_LinkCards[0],0);
                for (int i = 1; i < _links.data.result.Count; i++)
                {
                    // Writing -1 back into the data makes the lock cascade. For isStudy values
                    // 1,0,1,1, card 1 opens in blue, card 2 is locked because card 1 is 0, and
                    // card 3 is locked because card 2 is now -1.
                    if (_links.data.result[i-1].isStudy != 1)
                    {
                        _links.data.result[i].isStudy = -1;           
                    }
                    if (_links.data.result[i].isStudy == -1)
                    {
                        _LinkCards[i].GetComponent<Image>().color = _Gray;
                        _LinkCards[i].GetChild(3).gameObject.SetActive(false);
                        _LinkCards[i].GetComponentInChildren<Button>().onClick.AddListener(OpenHint);
                    }
                    else if (_links.data.result[i].isStudy == 0)
                    {
                        _LinkCards[i].GetComponent<Image>().color = _Blue;
                        _LinkCards[i].GetChild(3).gameObject.SetActive(false);
                        _LinkCards[i].GetComponentInChildren<Button>().onClick.AddListener(OpenLink);
                    }
                    else
                    {
                        LinkChange(_LinkCards[i], i);
                    }
                }
            }

        }
        _Head.GetChild(0).GetComponent<Text>().text = WitRMainBar.Instance().GetCSEName();
        _Head.GetChild(1).GetComponent<Text>().text = WitRMainBar.Instance().GetCardName();
    }
    /// <summary>
    /// Marks a finished step: the card and its badge take the score colour, and the badge text
    /// comes from GetLetter. The first card keeps OpenHint, and because _isOne is false, that hint
    /// reports no attempts left.
    /// </summary>
    private void LinkChange(Transform _link,int index)
    {
        Color color = GetColor(_links.data.result[index].score);
        _link.GetComponent<Image>().color = color;
        _link.GetChild(3).gameObject.SetActive(true);
        _link.GetChild(3).GetComponentInChildren<Text>().text = GetLetter(_links.data.result[index].score,index);
        _link.GetChild(3).GetComponentInChildren<Text>().color = color;
        if (index == 0)
        {
            _link.GetComponentInChildren<Button>().onClick.AddListener(OpenHint);
            _isOne = false;
        }
        else
        {
            _link.GetComponentInChildren<Button>().onClick.AddListener( OpenLink);
        }
    }
    /// <summary>
    /// In the initial layout only the first card is blue and every card opens a hint. Setting
    /// _isOne to true lets the prep hint offer the test.
    /// </summary>
    private void LinkInit()
    {
        for (int i = 0; i < _LinkCards.Length; i++)
        {
            if (i==0)
            {
                _LinkCards[i].GetComponent<Image>().color = _Blue;
                _LinkCards[i].GetComponentInChildren<Button>().onClick.AddListener(OpenHint);
                _isOne = true;
            }
            else
            {
                _LinkCards[i].GetComponent<Image>().color = _Gray;
                _LinkCards[i].GetComponentInChildren<Button>().onClick.AddListener(OpenHint);
            }
            _LinkCards[i].GetChild(3).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 打开
    /// </summary>
    private void OpenLink()
    {
      
        // The step number follows the selected button's name: Speak gives 2, Learn gives 3, and
        // any other name gives 4 with Evaluation. Step 1 is used only by OpenPrep.
        int step = 0;
        KeyLink _key;
        Transform _badge = EventSystem.current.currentSelectedGameObject.transform;

        if (_badge.name == "Speak")
        {
            step = 2;
            _key = KeyLink.Speak;
        }
        else if (_badge.name == "Learn")
        {
            step = 3;
            _key = KeyLink.Learn;
        }
        else
        {
            step = 4;
            _key = KeyLink.Evaluation;
        }

        _LinkBar.gameObject.SetActive(false);
        WitRLearnBar.Instance().OpenLearn(WitRMainBar.Instance().GetEssayId().ToString(), step,_key);

    }

    /// <summary>
    /// 课前测试的可以点击状态
    /// </summary>
    private bool _isPerpOne { get; set; }

    /// <summary>
    /// 打开课前测试
    /// </summary>
    private void OpenPrep()
    {
        // Launches only after OpenHint armed the flag for an untaken test. Clearing the flag means
        // one arming allows one launch, and the hint closes either way.
        if (_isPerpOne)
        {
            _LinkBar.gameObject.SetActive(false);
            WitRLearnBar.Instance().OpenLearn(WitRMainBar.Instance().GetEssayId().ToString(), 1, KeyLink.Prep);
            _isPerpOne = false;
        }
        _Hint.gameObject.SetActive(false);
    }

    /// <summary>
    /// 打开提示
    /// </summary>
    private void OpenHint()
    {
        // The clicked card is read from the currently selected object, so this relies on being
        // reached through a button click.
        Transform _badge = EventSystem.current.currentSelectedGameObject.transform;
        _Hint.gameObject.SetActive(true);
        if (_badge.name== "Prep")
        {
            if (!_isOne)
            {
                _Hint.GetComponentInChildren<Text>().text = "课前测试只有一次机会,你没有次数了！";
            }
            else
            {
                _Hint.GetComponentInChildren<Text>().text = "课前测试只有一次机会,确定开始测试吗？";
                _isPerpOne = true;
            }
        }
        else if(_badge.name == "Speak")
        {
            _Hint.GetComponentInChildren<Text>().text = "完成课前测试解锁当前环节！";
        }
        else if (_badge.name == "Learn")
        {
            _Hint.GetComponentInChildren<Text>().text = "完成跟读环节解锁当前环节！";
        }
        else
        {
            _Hint.GetComponentInChildren<Text>().text = "完成学习环节解锁当前环节！";
        }
    }
    public void QuitLink()
    {
        _LinkBar.gameObject.SetActive(false);
        WitRMainBar.Instance()._MainBar.gameObject.SetActive(true);
    }


    /// <summary>
    /// 获得颜色
    /// </summary>
    /// <returns></returns>
    private Color GetColor(int Score)
    {
        // Score bands are: below 50 red, 50-59 orange, 60-69 yellow, 70-79 aqua, and 80 and up
        // green, so 65 gives yellow. A negative score matches no band and returns new Color(),
        // which is all zeros.
        Color _color = new Color();
        if (Score >= 0 && Score <50)
        {
            _color = _Red;
        }
        else if (Score >= 50 && Score < 60)
        {
            _color = _Orange;
        }
        else if (Score >= 60 && Score < 70)
        {
            _color = _Yellow;
        }
        else if (Score >= 70 && Score < 80)
        {
            _color = _Aqua;
        }
        else if (Score >= 80 )
        {
            _color = _Green;
        }
        return _color;
    }
   /// <summary>
   /// 获得等级
   /// </summary>
   /// <param name="Score"></param>
   /// <returns></returns>
    private string GetLetter(int Score,int index)
    {
        string _Letter = "";
        // Cards 0 and 3 show a fraction, so right_num 7 and total 10 give "7/10". Other cards use
        // the same bands as GetColor to give F, D, C, B or A, and a negative score leaves the
        // empty string.
        if (index==0|| index == 3)
        {
            _Letter = _links.data.result[index].answer.right_num + "/" + _links.data.result[index].answer.total;
        }
        else
        {
            if (Score >= 0 && Score < 50)
            {
                _Letter = "F";
            }
            else if (Score >= 50 && Score < 60)
            {
                _Letter = "D";
            }
            else if (Score >= 60 && Score < 70)
            {
                _Letter = "C";
            }
            else if (Score >= 70 && Score < 80)
            {
                _Letter = "B";
            }
            else if (Score >= 80)
            {
                _Letter = "A";
            }
        }

        return _Letter;
    }
}
