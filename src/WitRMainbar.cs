/*
 * Drives a three-section article list screen. It maps fixed child positions of its own transform
 * to section tabs, card lists, and the search, sort and quit controls, then fills each section
 * with one card per article once the loader coroutine calls MainInit. Cards are tied to their
 * article data through _CardData, and each card's name encodes its title and date, which both
 * search and date sorting read. Searching moves matching cards of the open section into a separate
 * list, and SearchGC puts them back at their saved positions; sorting reorders sibling positions
 * in every section. Opening a card records it and hands off to WitReadLinkBar, and the next enable
 * reloads data and refreshes that card's grade.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WitRMainBar:MonoBehaviour
{
    private static WitRMainBar _instance;
    /// <summary>
    /// Set in Awake and read by Instance(), so Instance() only works after some instance's Awake
    /// has run.
    /// </summary>
    private static Transform _mainBar;

    //文章精选、视听视频
    public Transform _MainBar;
    //文章精选功能框
    private Transform _Search, _Sort, _Quit;

    //文章精选body
    private bool _init;
    /// <summary>
    /// Public and assigned outside this code; Awake shows it and OverLoad hides it one second after
    /// the first MainInit.
    /// </summary>
    public Transform _LoadingBar;
    private Transform _SearchBar;
    private Transform _EmptyBtn;
    private bool _isSearch;
    private Transform _SearchQuit;
    private WitRLoadData _load;
    private GameObject _Card;
    private Transform _UseCse;
    private GameObject _UseCard;
    private GameObject _UseBtn;
    /// <summary>
    /// One flag per section, true when that section is unlocked; filled by InitCard.
    /// </summary>
    private List<bool> cardList;
    private List<GameObject> classObjList;
    /// <summary>
    /// Pending section choice from SelectCSE: Csenum is zero-based, and Isselect stays true until
    /// MainInit or OverLoad opens that section.
    /// </summary>
    private bool Isselect;
    private int Csenum;
    private InputField _input;
    //Grade文章评级颜色
    public Color _Gray = new Color(227f / 255, 225f / 255, 225f / 255);
    public Color _Yellow = new Color(253f / 255, 196f / 255, 20f / 255);
    public Color _Orange = new Color(255f / 255, 142f / 255, 57f / 255);
    public Color _Red = new Color(255f / 255, 50f / 255, 50f / 255);
    public Color _Green = new Color(73f / 255, 227f / 255, 48f / 255);
    public Color _Aqua = new Color(165f / 255, 225f / 255, 71f / 255);
    /// <summary>
    /// Highlight for the open section tab and for the chosen sort button.
    /// </summary>
    public Color _Blue = new Color(110f / 255, 215f / 255, 247f / 255);
    //文章小节循环
    private Transform[] _Cses = new Transform[3];
    private Transform[] _CardList = new Transform[3];
    /// <summary>
    /// Maps each section tab to its card list, built in Awake from children 0 to 2 and the matching
    /// children of child 3.
    /// </summary>
    private Dictionary<Transform, Transform> _CseFox = new Dictionary<Transform, Transform>();
    /// <summary>
    /// Cards per section tab. The lists are built once and reused on later loads, and the sorts
    /// reorder them in place.
    /// </summary>
    private Dictionary<Transform, List<GameObject>> _CardFox = new Dictionary<Transform, List<GameObject>>();
    /// <summary>
    /// Article data behind each card; the opened-card getters and the score comparison look cards
    /// up here.
    /// </summary>
    private Dictionary<GameObject, CardDatas> _CardData = new Dictionary<GameObject, CardDatas>();
    //文章搜索
    private Dictionary<GameObject, SearchBodyRoot> _SearchIndex = new Dictionary<GameObject, SearchBodyRoot>();
    /// <summary>
    /// Where a search hit lived before it was moved, so SearchGC can put it back.
    /// </summary>
    private class SearchBodyRoot
    {
        public Transform _Parent;
        public int _Index;
    }
    private WitRMainBar()
    {

    }
    /// <summary>
    /// Caches the component found on the transform saved in Awake; before any Awake has run,
    /// _mainBar is null and the lookup throws.
    /// </summary>
    public static WitRMainBar Instance()
    {
        if (_instance == null)
            _instance = _mainBar.GetComponent<WitRMainBar>();
        return _instance;
    }
    /// <summary>
    /// The layout is positional: children 0 to 2 are section tabs, child 3 holds the three card
    /// lists plus the search list at its index 3, and children 4 to 6 are search, sort and quit.
    /// Reordering the hierarchy breaks these lookups.
    /// </summary>
    private void Awake()
    {
        _init = true;
        _mainBar = transform;
        _MainBar = transform;

        for (int i = 0; i < 3; i++)
        {
            _Cses[i] = _MainBar.GetChild(i);
            _CardList[i] = _MainBar.GetChild(3).GetChild(i);
            _CseFox.Add(_Cses[i], _CardList[i]);
        }
        _Search = _MainBar.GetChild(4);
        _Sort = _MainBar.GetChild(5);
        _Quit = _MainBar.GetChild(6);
        _load = WitRLoadData.Instance();

        _LoadingBar.gameObject.SetActive(true);
        _SearchBar = _MainBar.GetChild(3).GetChild(3);
        _EmptyBtn = _Search.GetChild(3);
        _input = _Search.GetComponent<InputField>();
        _SearchQuit = _Search.GetChild(4);
    }
    private void Start()
    {
        //初始化

        _Card = Resources.Load<GameObject>("Prefabs/Card");
        //文章小节选择
        _Cses[0].GetComponentInChildren<Button>().onClick.AddListener(() => { OpenCse(_Cses[0]); });
        _Cses[1].GetComponentInChildren<Button>().onClick.AddListener(() => { OpenCse(_Cses[1]); });
        _Cses[2].GetComponentInChildren<Button>().onClick.AddListener(() => { OpenCse(_Cses[2]); });
        //文章检索
        _Search.GetComponentInChildren<Button>().onClick.AddListener(FindCard);
        //文章排序
        _Sort.GetComponent<Button>().onClick.AddListener(() => { _Sort.GetChild(0).gameObject.SetActive(true); });
        // The four children of the sort panel are the sort options; CardSort picks the order from
        // each button's name.
        _Sort.GetChild(0).GetChild(0).GetComponent<Button>().onClick.AddListener(() => { CardSort(_Sort.GetChild(0).GetChild(0).gameObject); });
        _Sort.GetChild(0).GetChild(1).GetComponent<Button>().onClick.AddListener(() => { CardSort(_Sort.GetChild(0).GetChild(1).gameObject); });
        _Sort.GetChild(0).GetChild(2).GetComponent<Button>().onClick.AddListener(() => { CardSort(_Sort.GetChild(0).GetChild(2).gameObject); });
        _Sort.GetChild(0).GetChild(3).GetComponent<Button>().onClick.AddListener(() => { CardSort(_Sort.GetChild(0).GetChild(3).gameObject); });
        //输入框
        _EmptyBtn.GetComponent<Button>().onClick.AddListener(() => { _Search.GetComponent<InputField>().text = null; _EmptyBtn.gameObject.SetActive(false); });

        // Section locks and the preselected section are only applied while Data.cardObj is null.
        if(Data.cardObj == null)
        {
            InitCard();
        }
    }
    /// <summary>
    /// Sections 0, 1 and 2 are gated by the Data.CardDic entries for Constants.CardList[0], [6] and
    /// [7]. A false entry shows that section's Lock child and strips its button listeners so the
    /// tab cannot be opened.
    /// </summary>
    private void InitCard()
    {
        classObjList = new List<GameObject>();

        foreach( var T in _Cses)
            {
            classObjList.Add(T.Find("Lock").gameObject);
        }
        cardList = new List<bool>();

        for (int i=0;i<3;i++)
        {
            bool UseCard=false;
            switch(i)
            {
                case 0: UseCard = Data.CardDic[Constants.CardList[0]]; break;
                case 1: UseCard = Data.CardDic[Constants.CardList[6]]; break;
                case 2: UseCard = Data.CardDic[Constants.CardList[7]]; break;
            }
            cardList.Add(UseCard);
            if (!cardList[i])
            {
                classObjList[i].gameObject.SetActive(true);
                _Cses[i].GetComponentInChildren<Button>().onClick.RemoveAllListeners();
            }
        }
        // temp becomes the 1-based position of the first unlocked section. For flags false, true,
        // true the loop stops at 2, so SelectCSE(2) sets Csenum to 1.
        int temp = 1;
        foreach(var T in cardList)
        {
            if (T)
                break;
            temp++;
        }
        SelectCSE(temp);

    }
    /// <summary>
    /// Every enable reloads the card data, with MainInit passed to the loader coroutine as its
    /// callback.
    /// </summary>
    public void OnEnable()
    {
        StartCoroutine(_load.LoadWitRCard(MainInit));
    }
    /// <summary>
    /// Takes a 1-based section number and only queues it; the section opens on the next MainInit or
    /// OverLoad.
    /// </summary>
    public void SelectCSE(int num)
    {
        Csenum = num-1;
        Isselect = true;
    }
    //主要展示内容
    private void MainInit()
    {
        // The first load builds and fills the cards; later loads only refresh the opened card and
        // apply a queued section.
        if (_init)
        {

            _CardData.Clear();
            //初始化card数据
            for (int i = 0; i < _load._WitRCards.Length; i++)
            {//读取书籍成功
                // Response index i is paired with section i, and a section whose response code is
                // not 200 gets no cards.
                if (_load._WitRCards[i].code == 200)
                {
                    if (!_CardFox.ContainsKey(_Cses[i]))
                        _CardFox.Add(_Cses[i], new List<GameObject>());
                    // Cards are instantiated only while the section's list is empty, one per
                    // result, so later passes reuse them.
                    if (_CardFox[_Cses[i]].Count == 0)
                    {
                        for (int j = 0; j < _load._WitRCards[i].data.result.Count; j++)
                            _CardFox[_Cses[i]].Add(Instantiate(_Card, _CardList[i].GetComponent<ScrollRect>().content));
                    }
                    var _imgGroup = new List<CardImage>();
                    //初始化
                    for (int k = 0; k < _CardFox[_Cses[i]].Count; k++)
                    {
                        var _temp = _load._WitRCards[i].data.result[k];
                        var _card = _CardFox[_Cses[i]][k];
                        _card.GetComponentInChildren<Button>().onClick.AddListener(OpenCard);
                        _card.transform.GetChild(0).GetChild(2).GetChild(1).GetComponent<Text>().text = _temp.title.Trim();
                        _card.transform.GetChild(0).GetChild(2).GetChild(3).GetComponent<Text>().text = _temp.title_mean;
                        // The UNIX timestamp is converted and stored back into the article data,
                        // so the date text and the card name share one value.
                        _temp.time = Tools.GetDateTime(_temp.timestamp.ToString());
                        string _day = string.Format("{0:D4}-{1:D2}-{2:D2}", _temp.time.Year, _temp.time.Month, _temp.time.Day);
                        _card.transform.GetChild(1).GetComponent<Text>().text = _day;
                        GradeShow(_card.transform.GetChild(0).GetChild(1), _temp.score);
                        _card.transform.GetChild(0).GetChild(2).GetChild(5).GetChild(1).GetComponent<Text>().text = _temp.descs;
                        // The name is the title, a bar, then an eight-digit year-month-day number.
                        // FindCard matches against the whole name, and DateComper parses the part
                        // after the bar.
                        _card.name = string.Format("{0}|{1:D4}{2:D2}{3:D2}", _temp.title, _temp.time.Year, _temp.time.Month, _temp.time.Day);
                        _imgGroup.Add(new CardImage(_card.transform.GetChild(0), _temp.img, "WTR_" + _temp.img2));
                        _CardData.Add(_card, _temp);
                    }
                    //创建load函数
                    var _newImg = new List<CardImage>();
                    // Inserting each entry at index 0 hands the images to LoadCardImage in reverse
                    // card order.
                    for (int k = 0; k < _imgGroup.Count; k++)
                    {
                        _newImg.Insert(0, _imgGroup[k]);
                    }
                    StartCoroutine(_load.LoadCardImage(_newImg));
                }
            }
            Debug.Log("初次运行");
            // The default order is newest first.
            DateNSort();
            _init = false;
            // Without a queued section the first section opens at once; a queued section waits for
            // OverLoad.
            if (!Isselect)
            {
                _UseCse = _Cses[0];
                OpenCse(_UseCse);
            }
            // Invoke looks the method up by its name string, so renaming OverLoad would stop the
            // loading bar from hiding.
            Invoke("OverLoad", 1f);
        }
        else
        {
            // After returning from a card, the reloaded article with the same number replaces the
            // stored data, so a new score shows on the card's badge.
            if (_UseCard != null)
            {
                //利用UseCard进行遍历找因为gradeshow有咧捏
                int _used = _CardData[_UseCard].number;
                foreach (var _temp in _load._WitRCards[GetCseIndex(_UseCse)].data.result)
                {
                    if (_temp.number == _used)
                    {
                        _CardData[_UseCard] = _temp;
                        break;
                    }
                }
                GradeShow(_UseCard.transform.GetChild(0).GetChild(1), _CardData[_UseCard].score);
            }
            if (Isselect)
            {
                Isselect = false;
                OpenCse(_Cses[Csenum]);
            }
        }
    }
    private void OverLoad()
    {
        _LoadingBar.gameObject.SetActive(false);
        if (Isselect)
        {
            Isselect = false;
            OpenCse(_Cses[Csenum]);
        }
    }
    /// <summary>
    /// Maps a score to a letter, a badge color and an optional message: -1 hides the badge, 0 to 49
    /// gives F, 50 to 59 D, 60 to 69 C, 70 to 79 B, and 80 and up A. For example, 72 gives B with
    /// the aqua color. Any other negative score matches no branch and returns an empty string.
    /// </summary>
    public string GradeShow(Transform Score, int Grade, Text tText = null)
    {
        string _grade = "";
        Transform _bg = Score.GetChild(0);
        Transform _text = Score.GetChild(1);
        if (Grade == -1)
            Score.gameObject.SetActive(false);
        else
            Score.gameObject.SetActive(true);
        if (Grade >= 0 && Grade < 50)
        {
            _bg.GetComponent<Image>().color = _Red;
            _text.GetComponent<Text>().text = "F";
            _grade = "F";
            if (tText)
                tText.text = "没关系，再来一次！";
        }
        else if (Grade >= 50 && Grade < 60)
        {
            _bg.GetComponent<Image>().color = _Orange;
            _text.GetComponent<Text>().text = "D";
            _grade = "D";
            if (tText)
                tText.text = "多听多读多练，你一定会进步的！";
        }
        else if (Grade >= 60 && Grade < 70)
        {
            _bg.GetComponent<Image>().color = _Yellow;
            _text.GetComponent<Text>().text = "C";
            _grade = "C";
            if (tText)
                tText.text = "不错哦，还有进步空间！";
        }
        else if (Grade >= 70 && Grade < 80)
        {
            _bg.GetComponent<Image>().color = _Aqua;
            _text.GetComponent<Text>().text = "B";
            _grade = "B";
            if (tText)
                tText.text = "很棒哦，继续加油！";
        }
        else if (Grade >= 80)
        {
            _bg.GetComponent<Image>().color = _Green;
            _text.GetComponent<Text>().text = "A";
            _grade = "A";
            if (tText)
                tText.text = "很棒哦，继续加油！";
        }
        return _grade;
    }
    private void OpenCse(Transform Cse)
    {
        // Only a different section is cleared back to white. Reopening the same section just
        // highlights it again. Only the opened section's list is shown: the lists are all shown while
        // MainInit makes their cards, and a locked section's cards must not be opened.
        if (_UseCse != null && _UseCse != Cse)
            _UseCse.GetComponent<Image>().color = Color.white;
        _UseCse = Cse;
        _UseCse.GetComponent<Image>().color = _Blue;
        foreach (var T in _Cses) _CseFox[T].gameObject.SetActive(T == Cse);
        // Reapplies the current search text to the newly opened section, or resets search when the
        // box is empty.
        FindCard();
    }

    //检索系统
    private void SearchInit()
    {
        _isSearch = false;
        _input.text = "";
        SearchGC();
        _SearchBar.gameObject.SetActive(false);
        _CseFox[_UseCse].gameObject.SetActive(true);
        _Quit.gameObject.SetActive(true);
        _SearchQuit.gameObject.SetActive(false);
        // Child 3 of the search list is the no-results marker, shown whenever the list is empty.
        _SearchBar.GetChild(3).gameObject.SetActive(true);
        _SearchBar.GetComponent<ScrollRect>().normalizedPosition = new Vector2(0, 1);
    }
    /// <summary>
    /// Search is case-insensitive and only covers the open section's cards.
    /// </summary>
    public void FindCard()
    {
        string _search = _input.text.ToUpper();
        if (_search == "")
        {
            SearchInit();
            return;
        }
        _Quit.gameObject.SetActive(false);
        _SearchQuit.gameObject.SetActive(true);
        _isSearch = true;
        // Earlier hits must go back before _SearchIndex is cleared, because SearchGC reads their
        // saved parent and index from it.
        SearchGC();
        _SearchBar.gameObject.SetActive(true);
        _CseFox[_UseCse].gameObject.SetActive(false);
        _SearchIndex.Clear();
        foreach (var T in _CardFox[_UseCse])
        {
            if (T.name.ToUpper().Contains(_search))
            {
                SearchBodyRoot _temp = new SearchBodyRoot();
                _temp._Parent = T.transform.parent;
                // Parent and position are saved before any card is moved, so the indices refer to
                // the unsearched list.
                _temp._Index = T.transform.GetSiblingIndex();
                _SearchIndex.Add(T, _temp);
            }
        }
        foreach (var T in _SearchIndex)
        {
            T.Key.transform.SetParent(_SearchBar.GetComponent<ScrollRect>().content);
        }
        if (_SearchBar.GetComponent<ScrollRect>().content.childCount != 0)
            _SearchBar.GetChild(3).gameObject.SetActive(false);
        else
            _SearchBar.GetChild(3).gameObject.SetActive(true);
    }
    private void SearchGC()
    {
        // Each SetParent removes the card with the lowest saved index from the search content, so
        // the loop ends once every card has been returned to its section list at its saved position.
        while (_SearchBar.GetComponent<ScrollRect>().content.childCount != 0)
        {
            // Picks the remaining card with the smallest saved index. Restoring in ascending order
            // means every earlier slot is already back in place when a later card is inserted.
            Transform _temp = _SearchBar.GetComponent<ScrollRect>().content.GetChild(0);
            for (int i = 1; i < _SearchBar.GetComponent<ScrollRect>().content.childCount; i++)
            {
                Transform _next = _SearchBar.GetComponent<ScrollRect>().content.GetChild(i);
                if (_SearchIndex[_next.gameObject]._Index < _SearchIndex[_temp.gameObject]._Index)
                    _temp = _next;
            }
            _temp.SetParent(_SearchIndex[_temp.gameObject]._Parent);
            _temp.SetSiblingIndex(_SearchIndex[_temp.gameObject]._Index);
        }
    }
    /// <summary>
    /// Handles input changes: it shows the clear button while there is text, and emptying the box
    /// ends search mode.
    /// </summary>
    public void AddLinInput()
    {
        if (_input.text == "")
        {
            _EmptyBtn.gameObject.SetActive(false);
            SearchInit();
        }
        else
            _EmptyBtn.gameObject.SetActive(true);
    }
    /// <summary>
    /// Does nothing unless a search is active.
    /// </summary>
    public void SearchQuit()
    {
        if (_isSearch)
            SearchInit();
    }
    /// <summary>
    /// Resets the previously chosen button's colors, closes the option panel and highlights the new
    /// button. The names GradeN, GradeP and DateN pick their sort, and any other name falls through
    /// to DatePSort.
    /// </summary>
    public void CardSort(GameObject _Btn)
    {
        if (_UseBtn != null)
        {
            _UseBtn.GetComponent<Image>().color = Color.white;
            _UseBtn.GetComponentInChildren<Text>().color = Color.black;
        }
        _UseBtn = _Btn;
        _Sort.GetChild(0).gameObject.SetActive(false);
        _Btn.GetComponent<Image>().color = Instance()._Blue;
        _Btn.GetComponentInChildren<Text>(true).color = Color.white;
        if (_Btn.name == "GradeN")
        {
            GradeNSort();
        }
        else if (_Btn.name == "GradeP")
        {
            GradePSort();
        }
        else if (_Btn.name == "DateN")
        {
            DateNSort();
        }
        else
        {
            DatePSort();
        }
    }
    /// <summary>
    /// Each sort orders every section's list ascending, then moves the cards one by one:
    /// SetAsFirstSibling leaves the highest value on top, and SetAsLastSibling leaves the lowest.
    /// For scores 40, 90, 70, sorted to 40, 70, 90, the first-sibling moves give 90, 70, 40.
    /// </summary>
    private void GradePSort()
    {
        foreach (var T in _CardFox)
        {
            T.Value.Sort(GradeCompar);
            for (int i = 0; i < T.Value.Count; i++)
            {
                T.Value[i].transform.SetAsFirstSibling();
            }
        }
    }
    /// <summary>
    /// Puts the lowest score on top.
    /// </summary>
    private void GradeNSort()
    {
        foreach (var T in _CardFox)
        {
            T.Value.Sort(GradeCompar);
            for (int i = 0; i < T.Value.Count; i++)
            {
                T.Value[i].transform.SetAsLastSibling();
            }
        }
    }
    /// <summary>
    /// Puts the oldest date on top.
    /// </summary>
    private void DatePSort()
    {
        foreach (var T in _CardFox)
        {
            T.Value.Sort(DateComper);
            for (int i = 0; i < T.Value.Count; i++)
            {
                T.Value[i].transform.SetAsLastSibling();
            }
        }
    }
    /// <summary>
    /// Puts the newest date on top.
    /// </summary>
    private void DateNSort()
    {
        foreach (var T in _CardFox)
        {
            T.Value.Sort(DateComper);
            for (int i = 0; i < T.Value.Count; i++)
            {
                T.Value[i].transform.SetAsFirstSibling();
            }
        }
    }
    /// <summary>
    /// Compares the eight-digit date after the bar as an integer, so numeric order equals calendar
    /// order.
    /// </summary>
    private int DateComper(GameObject x, GameObject y)
    {
        return int.Parse(x.name.Split('|')[1]).CompareTo(int.Parse(y.name.Split('|')[1]));
    }
    /// <summary>
    /// An unscored card's -1 sorts below every real score.
    /// </summary>
    private int GradeCompar(GameObject x, GameObject y)
    {
        return _CardData[x].score.CompareTo(_CardData[y].score);
    }
    /// <summary>
    /// Treats the selected object as the opened card. The getters below look it up in _CardData, so
    /// it must be a card key. Hiding the main bar means the next enable reloads the data and
    /// refreshes this card.
    /// </summary>
    public void OpenCard()
    {
        //主页去除
        _UseCard = EventSystem.current.currentSelectedGameObject;
        WitReadLinkBar.Instance().OpenCard();
        _MainBar.gameObject.SetActive(false);
    }
    /// <summary>
    /// This getter and the ones below it need OpenCard to have run first.
    /// </summary>
    public int GetEssayId()
    {
        return _CardData[_UseCard].number;
    }
    /// <summary>
    /// Returns -1 when the transform is not a section tab.
    /// </summary>
    private int GetCseIndex(Transform Cse)
    {
        for (int i = 0; i < _Cses.Length; i++)
        {
            if (_Cses[i] == Cse)
                return i;
        }
        return -1;
    }
    public string GetCSEName()
    {
        return _UseCse.name;
    }
    public string GetCardName()
    {
        return _CardData[_UseCard].title;
    }
    public string GetCardNumber()
    {
        return _CardData[_UseCard].serial;
    }
}
/// <summary>
/// Pairs a card's image area with the URL and name given to LoadCardImage; MainInit builds the name
/// as WTR_ plus img2.
/// </summary>
public class CardImage
{
    public Transform BG;
    public string URL;
    public string Name;
    public CardImage(Transform bg, string url, string name)
    {
        this.BG = bg; this.URL = url; this.Name = name;
    }
}
/// <summary>
/// One article as received. number identifies it across reloads, a score of -1 hides the grade
/// badge, and MainInit fills time from timestamp.
/// </summary>
[System.Serializable]
public class CardDatas
{
    public string title;
    public string title_mean;
    public string img;
    public string img2;
    public string article_model;
    public string descs;
    public string serial;
    public int article_type;
    public int timestamp;//UNIX时间戳
    public int article_pra;
    public int number;
    public int score;
    public System.DateTime time;
}
/// <summary>
/// Holds the article list of one section's response.
/// </summary>
[System.Serializable]
public class CardResult
{
    public List<CardDatas> result;
}
/// <summary>
/// One section's response; MainInit only uses it when code is 200.
/// </summary>
[System.Serializable]
public class WitRCard
{
    public int code;
    public string info;
    public CardResult data;
}
