/*
 * Builds and runs a word-crossing puzzle round in Unity. StartGame picks words from those not yet
 * used, and CreatRiddle searches with backtracking for a chain of crossing words. CreatPuzzle
 * places one tile per grid cell, and SpiltPuzzle cuts each longer word near its middle and
 * scatters the connected pieces. The player joins pieces through Group, and WordShow numbers and
 * colors each rejoined word; GameNext then lists the words for answering, and the answer handlers
 * update each word's ElementData. Awake must run before Start, and _ResWord shrinks each round
 * until OverBtnClick ends the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CrossWord;

/// <summary>
/// Per-round lists are reset by StartGame and CreatInit. _Tran, _Yuan, _WordData and _WordRW are
/// filled once in GameInit and kept for the whole session.
/// </summary>
public class CrossWordGame : GameModule {
    private static CrossWordGame _instance;
    /// <summary>
    /// Upper bound on words per round; StartGame may lower it when few words remain.
    /// </summary>
    public static int WordNum = 4;//选择单词数量
    /// <summary>
    /// Tile edge length in UI units. Grid spacing is LetterLong + CardGap, and SetData sizes its
    /// half-tile triggers from this value.
    /// </summary>
    public int LetterLong = 70;//字母长度
    public int CardGap = 2;//字母卡片之间的间隙
    private int _GameNum = 1;
    /// <summary>
    /// Count of words completed in this round. WordShow uses it as the number shown on each word
    /// and as the _OverWord key, starting at 1.
    /// </summary>
    private int _allWordIndex;

    private List<int> _wordNum;
    /// <summary>
    /// Upper-cased candidate words for the current round; CreatRiddle may append extra words to it.
    /// </summary>
    private List<string> _testWord;
    /// <summary>
    /// Words still to be tried as the first word of a layout.
    /// </summary>
    private List<string> _UseWord;
    /// <summary>
    /// Words not yet placed in the current layout attempt. Backtracking reinserts a removed word at
    /// its old index, so saved j positions still match.
    /// </summary>
    private List<string> _comperWords;
    /// <summary>
    /// Upper-cased words not used in any round yet. CreatPuzzle removes the words it places, and
    /// OverBtnClick ends the game once this list is empty.
    /// </summary>
    private List<string> _ResWord;
    private List<string> _allWord = new List<string>();
    private List<string> _SubList = new List<string>();

    /// <summary>
    /// Words of the layout being built, in placement order; each one crosses the word placed just
    /// before it.
    /// </summary>
    private List<CWord> _ShowWord;
    /// <summary>
    /// Largest layout found so far; CreatPuzzle turns it into the puzzle.
    /// </summary>
    private List<CWord> _SpareWord;
    /// <summary>
    /// Occupied grid points of the layout being built; Accord tests collisions against it.
    /// </summary>
    private List<Vector2> _AllLetterP;
    private List<Vector2> _AllWordP;
    /// <summary>
    /// Letters currently on the grid; FindLetter searches it by point.
    /// </summary>
    private List<CLetter> _ShowLetters;
    private Dictionary<string, CWord> _CwordData;
    /// <summary>
    /// Meaning for each upper-cased word, filled in GameInit.
    /// </summary>
    private Dictionary<string, string> _Tran = new Dictionary<string, string>();
    /// <summary>
    /// Original spelling for each upper-cased word, shown by NumClick.
    /// </summary>
    private Dictionary<string, string> _Yuan = new Dictionary<string, string>();

    /// <summary>
    /// Two-way map between tile objects and their letters, rebuilt by CreatPuzzle.
    /// </summary>
    public Dictionary<GameObject, CLetter> _ObjLetter;
    public Dictionary<CLetter, GameObject> _LetterObj;
    /// <summary>
    /// ElementData keyed by upper-cased element index, so a CWord.Id finds its record.
    /// </summary>
    private Dictionary<string, ElementData> _WordData = new Dictionary<string, ElementData>();
    /// <summary>
    /// Stays true for a word until it is answered wrong. Only while it is true does a correct
    /// answer award score and gold. GameRest does not reset it.
    /// </summary>
    private Dictionary<ElementData, bool> _WordRW = new Dictionary<ElementData, bool>();
    /// <summary>
    /// Set after a Step is popped, so the next pass through the search loops resumes at the saved
    /// i, j and k.
    /// </summary>
    private bool _isBack;
    private Step LastStep;
    /// <summary>
    /// Set when a crossing word is placed, so the j loop stops after the k loop breaks.
    /// </summary>
    private bool _iscro;
    /// <summary>
    /// Target layout size; the search for a first word stops once _ShowWord reaches it.
    /// </summary>
    private int _MaxNum;
    /// <summary>
    /// Size of the best layout stored in _SpareWord.
    /// </summary>
    private int NowNum;

    public Transform _Con;
    public GameObject _LPrefab;
    public Transform Puzzles;
    public GameObject _PPrefab;
    public List<Color> _colors;
    /// <summary>
    /// Completed words, keyed by their display number.
    /// </summary>
    private Dictionary<int, CWord> _OverWord;

    public Transform NumBar;
    public Transform WordBar;
    public Button OverBtn;
    public Transform Canvas;
    public Transform OverPar;
    /// <summary>
    /// Container of the most recently joined piece; OverBtnClick shows it.
    /// </summary>
    public Transform finiaPuzzle;
    public GameObject WordPrefab;
    public Transform _SelectWord;
    /// <summary>
    /// Three panels switched by ChangeBar: 0 before a round, 1 during it, 2 on the finished view.
    /// </summary>
    public GameObject[] Bars = new GameObject[3];
    private bool ischong;//为了检测是否产生新单词
    private int chongnum;//新产生的单词数量
    /// <summary>
    /// Lets the padding of a too-small word set happen only once per CreatRiddle call.
    /// </summary>
    private bool onec = true;

    private CrossWordGame() { }

    /// <summary>
    /// Null until Awake has run.
    /// </summary>
    public static CrossWordGame Get {
        get { return _instance; }
    }

    public List<string> AllWord {
        get { return _allWord; }
    }

    /// <summary>
    /// LoadQuestion must fill _allWord before GameInit reads it.
    /// </summary>
    public override void Start() {
        base.Start();
        LoadQuestion();
        GameInit();
        gameTopBar.progressSlider.gameObject.SetActive(false);
        gameTopBar.titleText.text = "Vocabulary";
    }

    private Stack<Step> _Flow = new Stack<Step>();

    private void Awake() {
        _instance = this;
    }

    public override void LoadQuestion() {
        base.LoadQuestion();
        // GameInit keys dictionaries by the upper-cased words. Two words that differ only in case
        // would make Dictionary.Add throw.
        _allWord.AddRange(Data.runData.wordList);
        _OverWord = new Dictionary<int, CWord>();
        _Tran = new Dictionary<string, string>();
    }

    /// <summary>
    /// 游戏初始化
    /// </summary>
    private void GameInit() {
        _ResWord = new List<string>();
        _testWord = new List<string>();

        //初始化单词数据
        for (int i = 0; i < _allWord.Count; i++) {
            _ResWord.Insert(Random.Range(0, _testWord.Count), _allWord[i].ToUpper());
            var str = Data.FindMasterWord(_allWord[i]);
            // Takes the first non-empty of c1, c2 and c3; c3 is taken even when it is empty.
            var _meaning = !string.IsNullOrEmpty(str.c1) ? str.c1 :
                           !string.IsNullOrEmpty(str.c2) ? str.c2 : str.c3;
            _Tran.Add(_allWord[i].ToUpper(), _meaning);
            _Yuan.Add(_allWord[i].ToUpper(), _allWord[i]);

        }
        // Every element starts marked as not yet answered wrong.
        for (int i = 0; i < Data.runTaskData.elementList.Count; i++) {
            var e = Data.runTaskData.elementList[i];
            _WordData.Add(e.index.ToUpper(), e);
            _WordRW.Add(e, true);
        }
        GameRest();
    }

    /// <summary>
    /// Shows only Bars[num]; a num outside 0..2 hides all three.
    /// </summary>
    private void ChangeBar(int num) {
        for (int i = 0; i < 3; i++) {
            if (i == num)
                Bars[i].SetActive(true);
            else
                Bars[i].SetActive(false);
        }

    }

    /// <summary>
    /// 游戏重置，数据初始化
    /// </summary>
    private void GameRest() {
        ChangeBar(0);
        //重置
        while (Puzzles.childCount > 0)
            DestroyImmediate(Puzzles.GetChild(0).gameObject);
        while (WordBar.childCount > 0)
            DestroyImmediate(WordBar.GetChild(0).gameObject);

        // Dragging is on while waiting. StartGame disables it until TakeDown finishes.
        Canvas.GetComponent<CDarg>().enabled = true;

        _allWordIndex = 0;
        // Numbering of completed words restarts at 1 each round.
        _OverWord = new Dictionary<int, CWord>();

        NumBar.parent.gameObject.SetActive(false);
        OverBtn.gameObject.SetActive(false);
    }

    public override void StartGame() {
        //每次开始游戏清空所有数据，初始化数据
        clearBlocker.SetActive(true);
        Canvas.GetComponent<CDarg>().enabled = false;
        _testWord = new List<string>();
        _testWord.AddRange(_ResWord);
        // With WordNum 4: 3 words give 3. 5 words give 5 / 2 = 2, because 5 - 3 is not above 4. 6
        // words give 3 the same way, and 10 words give 4.
        if (_testWord.Count <= WordNum) {
            _MaxNum = _testWord.Count;
        } else {
            _MaxNum = _testWord.Count - 3 > WordNum ? WordNum : _testWord.Count / 2;
        }

        NowNum = 0;
        _GameNum--;
        Debug.Log(_MaxNum);
        ChangeBar(1);
        // Number buttons stay hidden until GameNext enables one per completed word.
        for (int i = 0; i < NumBar.childCount; i++)
            NumBar.GetChild(i).gameObject.SetActive(false);
        CreatRiddle();
    }

    /// <summary>
    /// Clears everything one layout attempt builds, so each first word starts from an empty grid.
    /// </summary>
    private void CreatInit() {
        _comperWords = new List<string>();
        _ShowWord = new List<CWord>();
        _AllLetterP = new List<Vector2>();
        _CwordData = new Dictionary<string, CWord>();
        _ShowLetters = new List<CLetter>();
        _isBack = false;
        LastStep = null;
        _iscro = false;
        _Flow = new Stack<Step>();
    }

    /// <summary>
    /// Depth-first search for a layout. For each possible first word, it walks the current word's
    /// letters and tries to cross each free letter with every matching position of every unplaced
    /// word. On success it continues from the new word. When the current word runs out of letters,
    /// that word is removed and the last Step is popped to resume the search where it left off. The
    /// largest layout seen is kept in _SpareWord.
    /// </summary>
    private void CreatRiddle() {
        _UseWord = new List<string>();//创建临时用于选择首单词的列表；
        _UseWord.AddRange(_testWord);
        _SpareWord = new List<CWord>(); //备用最佳单词集
        chongnum = 0;
        ischong = false;
        onec = true;
        // Number of padding words added; it is only logged.
        int chong = 0;

        // Each pass tries one first word. The loop also ends early when every word was placed or
        // no more words can be added.
        while (_UseWord.Count > 0) {//选择首单词
            CreatInit();
            string first = "";
            #region 特殊情况处理&首单词选择
            // Pads a set of fewer than 3 words with random distinct words from the full list and
            // fixes the target at 3. Example: 1 test word and 5 total words adds 2 random others,
            // and the first test word starts the layout.
            if (onec && _testWord.Count < 3 && _allWord.Count >= 3) {//当单词数量不足3的时候，且单词总数大于等于3的时候调用
                onec = false;
                _MaxNum = 3;//最小值为3；

                chong = 3 - _testWord.Count;
                while (_testWord.Count < 3) {
                    string temp = _allWord[Random.Range(0, _allWord.Count)].ToUpper();//随机数不能是重复；
                    if (!_testWord.Contains(temp)) {
                        _testWord.Add(temp);
                    }
                }
                first = _testWord[0];
            } else {
                first = _UseWord[0];
            }
            #endregion
            //初始化单词集
            _comperWords.AddRange(_testWord);
            // The first word leaves both the first-word candidates and the crossing pool.
            _UseWord.Remove(first);
            _comperWords.Remove(first);
            CWord _showWord = new CWord(first, true);
            _ShowWord.Add(_showWord);
            _AllLetterP.AddRange(_showWord.AllPoint);
            _ShowLetters.AddRange(_showWord.Letters);
            // i walks the current word's letters. After a crossing it is set to -1, so the loop
            // restarts at 0 on the new word.
            for (int i = 0; i < _showWord.Letters.Count; i++) {
                // After a backtrack, jump back to the letter index saved in the popped Step.
                if (_isBack)
                    i = LastStep._Iindex;
                // A letter already marked Use is a crossing and is not crossed again.
                if (!_showWord.Letters[i].Use) {
                    //当显示字母还没使用时，开始遍历其他单词
                    if (_showWord.Letters[i].ID >= 'A' && _showWord.Letters[i].ID <= 'Z') {
                        for (int j = 0; j < _comperWords.Count; j++) {
                            // Resume at the saved pool index; the word was reinserted at that
                            // index during backtracking.
                            if (_isBack)
                                j = LastStep._Jindex;
                            if (_comperWords[j].Contains(_showWord.Letters[i].ID + "")) {
                                for (int k = 0; k < _comperWords[j].Length; k++) {
                                    // On resume the saved k itself is skipped, and the loop
                                    // increment moves on to k + 1. The placement that led to the
                                    // dead end is therefore not tried again. Example: a saved k of
                                    // 2 resumes the search at k = 3.
                                    if (_isBack) {
                                        _isBack = false;
                                        k = LastStep._Kindex;
                                    } else {
                                        if (_comperWords[j][k].Equals(_showWord.Letters[i].ID)) {
                                            // The candidate runs perpendicular to the current word
                                            // and is handed the crossing letter and position k
                                            // through Write.
                                            CWord _newWord = new CWord(_comperWords[j], !_showWord.IsH);
                                            _newWord.Write(_showWord.Letters[i], k);
                                            if (Accord(_newWord)) {
                                                _iscro = true;
                                                // The Step records the position before moving on, so
                                                // backtracking can resume this word's search after
                                                // this candidate.
                                                Step _step = new Step(_showWord, i, j, k);
                                                _Flow.Push(_step);
                                                _showWord = _newWord;
                                                i = -1;
                                                // Removed by value; the index j is kept in the Step
                                                // for reinsertion.
                                                _comperWords.Remove(_comperWords[j]);
                                                _ShowWord.Add(_showWord);
                                                foreach (var item in _showWord.Letters) {
                                                    // The crossing letter is already on the grid, so
                                                    // only the new letters and their points are added.
                                                    if (!_ShowLetters.Contains(item)) {
                                                        _ShowLetters.Add(item);
                                                        _AllLetterP.Add(item.Point);
                                                    }
                                                }
                                                break;
                                            } else {
                                                // Write may already have set Use on
                                                // letters of a rejected candidate. Resetting Use
                                                // keeps those flags from blocking later placements.
                                                for (int l = 0; l < _newWord.Letters.Count; l++)
                                                    _newWord.Letters[l].Use = false;
                                            }
                                        }
                                    }
                                }
                            }
                            // Leave the j loop after a placement; i is already -1.
                            if (_iscro) {
                                _iscro = false;
                                break;
                            }
                        }
                    }
                }
                        // Checked after every letter step. An empty pool, or reaching _MaxNum,
                        // keeps this layout as the best and stops the search for this first word.
                        if (_comperWords.Count == 0 || _ShowWord.Count >= _MaxNum) {
                            _SpareWord.Clear();
                            _SpareWord.AddRange(_ShowWord);
                            NowNum = _ShowWord.Count;
                            break;
                        } else {//回溯
                            // Dead end: the current word's last letter was tried with no crossing
                            // found.
                            if (i == _showWord.Letters.Count - 1) {//遍历单词集完毕，并且找不到，返回上一步
                                // Keeps the partial layout if it beats the best size so far.
                                if (_ShowWord.Count > NowNum) {
                                    _SpareWord.Clear();
                                    _SpareWord.AddRange(_ShowWord);
                                    NowNum = _ShowWord.Count;
                                }

                                _ShowWord.Remove(_showWord);
                                // Letters with Use set are shared with another placed word, so
                                // they stay on the grid with only the flag cleared and can be
                                // crossed again. Every other letter of the removed word leaves the
                                // grid together with its point.
                                for (int j = 0; j < _showWord.Letters.Count; j++) {
                                    if (_showWord.Letters[j].Use) {
                                        _showWord.Letters[j].Use = false;
                                        continue;
                                    } else {
                                        _ShowLetters.Remove(_showWord.Letters[j]);
                                        _AllLetterP.Remove(_showWord.Letters[j].Point);
                                    }

                                }

                                // An empty stack means the first word itself is exhausted, so this
                                // first word is given up.
                                if (_Flow.Count == 0) {
                                    break;
                                }
                                LastStep = _Flow.Pop();
                                // Reinserting at _Jindex restores the pool order that the saved j
                                // refers to.
                                _comperWords.Insert(LastStep._Jindex, _showWord.Id);
                                _isBack = true;
                                _showWord = LastStep._Word;

                            }
                        }
            }
            //如果备用集中没有单词了
            if (_comperWords.Count == 0) {
                break;//结束所有循环，生成谜题
            } else {
                //如果备用源没有单词了，且备用集人太够，添加字母重组
                if (_UseWord.Count == 0 && _SpareWord.Count < 3) {
                    // Adds one more random unused word and queues the first test word again, so
                    // another pass runs with a larger set. If every word is already in the set,
                    // nothing more can be tried.
                    ischong = true;
                    if (_testWord.Count == _allWord.Count) {
                        break;
                    } else {
                        string temp = _testWord[0];
                        // Starting from an entry already in the set forces at least one draw.
                        while (_testWord.Contains(temp)) {
                            temp = _allWord[Random.Range(0, _allWord.Count)].ToUpper();
                        }
                        _testWord.Add(temp);
                        _UseWord.Add(_testWord[0]);
                        chongnum++;
                    }
                }
            }
        }
        // If no layout was recorded, the last built _ShowWord is used.
        if (_SpareWord.Count == 0) {
            _SpareWord.AddRange(_ShowWord);//将获得的结果放入备用集中
        }
        Debug.Log(_testWord.Count);
        Debug.Log(chong);
        Debug.Log(chongnum);
        CreatPuzzle();
    }

    /// <summary>
    /// 检测构建谜题时候的字母重叠
    /// </summary>
    /// <param name="word"></param>
    /// <returns></returns>
    private bool Accord(CWord word) {
        // Collects the grid letters the candidate will share. Their Use flags are set only after
        // every check passes, so a rejected candidate leaves grid flags unchanged.
        List<CLetter> _shared = new List<CLetter>();
        //首先检测两边端点是否存在字母
        if (_AllLetterP.Contains(word.CloseT) ||
            _AllLetterP.Contains(word.CloseW)) {
            return false;
        } else {
            // For a horizontal word, a free letter with a grid neighbor above or below must land
            // on an existing unshared letter with the same character. Letters therefore touch the
            // grid only at crossings. Example: a letter at (3,0) beside a letter at (3,1) is
            // accepted only if (3,0) already holds the same character.
            if (word.IsH) {
                for (int i = 0; i < word.Letters.Count; i++) {
                    CLetter _T = word.Letters[i];
                    if (!_T.Use) {
                        if (_AllLetterP.Contains(_T.Point + Vector2.up) ||
                            _AllLetterP.Contains(_T.Point + Vector2.down)) {
                            if (_AllLetterP.Contains(_T.Point)) {
                                // Reached only after the point was found in _AllLetterP.
                                var temp = FindLetter(_T.Point);
                                if (temp.Use)
                                    return false;
                                else {
                                    if (_T.ID.Equals(temp.ID)) {
                                        // The word takes the existing grid letter in place of its
                                        // own; that letter is marked as shared once the whole word
                                        // fits (below), so no third word can cross at the same cell.
                                        _T = word.Letters[i] = temp;
                                        _shared.Add(_T);
                                    } else
                                        return false;
                                }

                            } else {
                                return false;
                            }
                        }
                    }
                }
            } else {
                // Vertical words apply the same rule using left and right neighbors.
                for (int i = 0; i < word.Letters.Count; i++) {
                    CLetter _T = word.Letters[i];
                    if (!_T.Use) {
                        if (_AllLetterP.Contains(_T.Point + Vector2.left) ||
                        _AllLetterP.Contains(_T.Point + Vector2.right)) {
                            if (_AllLetterP.Contains(_T.Point)) {
                                var temp = FindLetter(_T.Point);
                                if (temp.Use)
                                    return false;
                                else {
                                    if (_T.ID.Equals(temp.ID)) {
                                        _T = word.Letters[i] = temp;
                                        _shared.Add(_T);
                                    } else
                                        return false;
                                }
                            } else {
                                return false;
                            }
                        }
                    }
                }
            }
        }
        foreach (var item in _shared)
            item.Use = true;
        return true;
    }

    /// <summary>
    /// Linear search by exact point; returns null if no letter sits there.
    /// </summary>
    private CLetter FindLetter(Vector2 point) {
        CLetter _letter = null;
        foreach (var item in _ShowLetters) {
            if (item.Point == point) {
                _letter = item;
                break;
            }
        }
        return _letter;
    }

    /// <summary>
    /// Turns the chosen layout into tiles, one object per distinct letter, placed at point ×
    /// (LetterLong + CardGap). Example with 70 and 2: point (2, -1) lands at (144, -72).
    /// </summary>
    private void CreatPuzzle() {
        _LetterObj = new Dictionary<CLetter, GameObject>();
        _ObjLetter = new Dictionary<GameObject, CLetter>();
        for (int i = 0; i < _SpareWord.Count; i++) {
            _SpareWord[i].Instan();
            _SpareWord[i].Tran = _Tran[_SpareWord[i].Id];
            // Words placed here are not offered again in later rounds.
            _ResWord.Remove(_SpareWord[i].Id);//从总表中移除备用单词集中的单词
            foreach (var item in _SpareWord[i].Letters) {
                // Use is reused here. It ends up true only on a letter that already got a tile
                // from an earlier word, and WordShow colors such a letter as a crossing.
                item.Use = false;
                if (_LetterObj.ContainsKey(item)) {
                    item.Use = true;
                    continue;
                } else {
                    var Z = GameObject.Instantiate(_LPrefab, _Con);
                    Z.transform.localPosition = item.Point * (LetterLong + CardGap);
                    Z.transform.GetChild(1).GetComponent<Text>().text = item.ID + "";
					// "letter" marks a tile with no cut side; SpiltPuzzle and Group rewrite the
					// name.
					Z.name = "letter";
                    _LetterObj.Add(item, Z);
                    _ObjLetter.Add(Z, item);
                }
            }
            GameObject _wordObj = GameObject.Instantiate(WordPrefab, WordBar);
            // Lists the word in WordBar; GameNext later replaces this list.
            _wordObj.transform.GetComponent<CwordTran>().word = _SpareWord[i];
            _wordObj.transform.GetComponent<CwordTran>().isgame = false;
            _wordObj.SetActive(true);
        }
        //备用集中带构建的单词已经构建在字母上了，现在需要将其分开
        SpiltPuzzle();
    }

    /// <summary>
    /// Cuts each word of two or more letters between index Count / 2 - 1 and the next letter. It
    /// then splits the grid into pieces along those cuts.
    /// </summary>
    private void SpiltPuzzle() {
        for (int i = 0; i < _SpareWord.Count; i++) {
            CWord _word = _SpareWord[i];
            // A one-letter word cannot be cut, so it counts as completed at once.
            if (_word.Letters.Count == 1) {
                StartCoroutine(WordShow(_word));
            } else {
                // Example: "APPLE" gives _index 1, so the cut falls between its two P letters; LId
                // stores "A" and RId stores "PPLE". A two-letter word gives _index 0.
                int _index = _word.Letters.Count == 1 ? 0 : _word.Letters.Count / 2 - 1;
                CLetter letter = _word.Letters[_index];
                if (_word.IsH) {
                    letter.Right.Left = null;
                    letter.Right.LId = _word.Id.Substring(0, _index);
                    // Tile names record cut sides joined by "|", e.g. "R|D" for a tile cut twice;
                    // Namechange and Clean read them back.
                    if (_LetterObj[letter.Right].name == "letter") {
                        _LetterObj[letter.Right].name = "R";
                    } else {
                        _LetterObj[letter.Right].name += "|R";
                    }
                    // The right-hand tile gets a trigger on its left edge, facing the trigger
                    // added on the left tile's right edge.
                    SetData(_LetterObj[letter.Right], Dir.Left);
                    letter.Right = null;
                    letter.RId = _word.Id.Remove(0, _index);
                    if (_LetterObj[letter].name == "letter") {
                        _LetterObj[letter].name = "L";
                    } else {
                        _LetterObj[letter].name += "|L";
                    }
                    SetData(_LetterObj[letter], Dir.Right);
                } else {
                    // Vertical words are cut the same way, between a letter and the one below it.
                    letter.Down.Up = null;
                    letter.Down.UId = _word.Id.Substring(0, _index);
                    if (_LetterObj[letter.Down].name == "letter") {
                        _LetterObj[letter.Down].name = "D";
                    } else {
                        _LetterObj[letter.Down].name += "|D";
                    }
                    SetData(_LetterObj[letter.Down], Dir.Up);
                    letter.Down = null;
                    letter.DId = _word.Id.Remove(0, _index);
                    if (_LetterObj[letter].name == "letter") {
                        _LetterObj[letter].name = "U";
                    } else {
                        _LetterObj[letter].name += "|U";
                    }
                    SetData(_LetterObj[letter], Dir.Down);
                }
            }
        }
        //整理分后的各个单词
        Puzzles.GetComponent<GridLayoutGroup>().enabled = true;

        // Each pass takes the first remaining tile and gathers every tile reachable through Up,
        // Down, Left and Right links; the cut links were nulled above. The piece then moves into a
        // new container, so _Con empties and the loop ends.
        while (_Con.childCount > 0) {
            GameObject _g = _Con.GetChild(0).gameObject;
            //寻找相邻单词
            CLetter letter = _ObjLetter[_g];
            List<CLetter> _lList = new List<CLetter>();
            _lList.Add(letter);
            // Breadth-first fill: _lList grows while it is being walked.
            for (int i = 0; i < _lList.Count; i++) {
                if (_lList[i].Up != null && !_lList.Contains(_lList[i].Up)) {
                    _lList.Add(_lList[i].Up);
                }
                if (_lList[i].Down != null && !_lList.Contains(_lList[i].Down)) {
                    _lList.Add(_lList[i].Down);
                }
                if (_lList[i].Left != null && !_lList.Contains(_lList[i].Left)) {
                    _lList.Add(_lList[i].Left);
                }
                if (_lList[i].Right != null && !_lList.Contains(_lList[i].Right)) {
                    _lList.Add(_lList[i].Right);
                }
            }

            GameObject _P = GameObject.Instantiate(_PPrefab, Puzzles);
            Vector3 _center = new Vector3();
            for (int i = 0; i < _lList.Count; i++) {
                _LetterObj[_lList[i]].transform.SetParent(_P.transform);
                if (i == 0) {
                    _center = _g.transform.localPosition;
                }
                // After reparenting, subtracting the first tile's local position puts that tile at
                // the container origin and keeps the other tiles' offsets.
                _LetterObj[_lList[i]].transform.localPosition -= _center;//将其移到父类中心
                // Tiles stay hidden until TakeDown reveals them.
                _LetterObj[_lList[i]].SetActive(false);
            }
            //排序
            SortObj(_P.transform);
            // A random sibling index shuffles the piece order in the grid layout.
            _P.transform.SetSiblingIndex(UnityEngine.Random.Range(0, _P.transform.parent.childCount));
        }
        StartCoroutine(TakeDown());
    }

    /// <summary>
    /// 给字母块添加相应的collider组件和触发器
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="dir"></param>
    private void SetData(GameObject obj, Dir dir) {
        //添加碰撞组件
        if (obj.GetComponent<Rigidbody2D>() == null) {
            // The body is added only once, even when a tile is cut on two sides; each cut adds its
            // own collider.
            var rigid = obj.AddComponent<Rigidbody2D>();
            rigid.gravityScale = 0;
        }
        BoxCollider2D _box = obj.AddComponent<BoxCollider2D>();
        _box.isTrigger = true;
        switch (dir) {
            case Dir.Up:
                // Half-tile trigger on the cut side. With LetterLong 70, Up gives offset (0, 35)
                // and size (70, 35); integer division drops the half for odd lengths.
                _box.offset = new Vector2(0, LetterLong / 2);
                _box.size = new Vector2(LetterLong, LetterLong / 2);
                break;
            case Dir.Down:
                _box.offset = new Vector2(0, -LetterLong / 2);
                _box.size = new Vector2(LetterLong, LetterLong / 2);
                break;
            case Dir.Left:
                _box.offset = new Vector2(-LetterLong / 2, 0);
                _box.size = new Vector2(LetterLong / 2, LetterLong);
                break;
            case Dir.Right:
                _box.offset = new Vector2(LetterLong / 2, 0);
                _box.size = new Vector2(LetterLong / 2, LetterLong);
                break;
        }
    }

    /// <summary>
    /// Reveals tiles one every 0.1 seconds, then frees the pieces. The grid layout is switched off
    /// so dragged pieces keep their positions, and input and dragging are enabled again.
    /// </summary>
    private IEnumerator TakeDown() {
        for (int i = 0; i < Puzzles.childCount; i++) {
            for (int j = 0; j < Puzzles.GetChild(i).childCount; j++) {
                Puzzles.GetChild(i).GetChild(j).gameObject.SetActive(true);
                yield return new WaitForSeconds(0.1f);
            }
        }
        Puzzles.GetComponent<GridLayoutGroup>().enabled = false;
        clearBlocker.SetActive(false);
        Canvas.GetComponent<CDarg>().enabled = true;
    }

    /// <summary>
    /// 拼接字母谜题
    /// </summary>
    /// <param name="Zobj"></param>字母块
    /// <param name="Bobj"></param>要拼接到的字母块
    /// <param name="dir"></param>方向
    public void Group(GameObject Zobj, GameObject Bobj, Dir dir, CWord _showWord) {
        // Zobj is the dragged tile and Bobj the tile it joins. Zobj's whole piece moves into
        // Bobj's container, snapped one cell (LetterLong + CardGap) away in dir.
        Transform _Zsf, _Bsf;
        _Zsf = Zobj.transform.parent;
        _Bsf = Bobj.transform.parent;
        Zobj.transform.SetParent(_Bsf);//先将移动块设为参考去给父类移动
        // Position before the snap, so that _posi becomes the shift applied to Zobj.
        Vector3 _posi = Zobj.transform.localPosition;
        switch (dir) {
            case Dir.Up:
                Zobj.name = Namechange(Zobj.name, Dir.Up);
                Bobj.name = Namechange(Bobj.name, Dir.Down);
                Zobj.transform.localPosition = Bobj.transform.localPosition + Vector3.up * (LetterLong + CardGap);

                break;
            case Dir.Down:
                Zobj.name = Namechange(Zobj.name, Dir.Down);
                Bobj.name = Namechange(Bobj.name, Dir.Up);
                Zobj.transform.localPosition = Bobj.transform.localPosition + Vector3.down * (LetterLong + CardGap);

                break;
            case Dir.Left:
                Zobj.name = Namechange(Zobj.name, Dir.Left);
                Bobj.name = Namechange(Bobj.name, Dir.Right);
                Zobj.transform.localPosition = Bobj.transform.localPosition + Vector3.left * (LetterLong + CardGap);

                break;
            case Dir.Right:
                Zobj.name = Namechange(Zobj.name, Dir.Right);
                Bobj.name = Namechange(Bobj.name, Dir.Left);
                Zobj.transform.localPosition = Bobj.transform.localPosition + Vector3.right * (LetterLong + CardGap);

                break;

        }
        // Shift is the old position minus the new one. Every other tile of the moving piece gets
        // the same shift, so the piece stays rigid.
        _posi -= Zobj.transform.localPosition;
        // Walks backward because reparenting removes children from _Zsf.
        for (int i = _Zsf.childCount - 1; i >= 0; i--) {
            Transform _child = _Zsf.GetChild(i);
            _child.SetParent(_Bsf);
            _child.localPosition = _child.localPosition - _posi;
        }
        SortObj(_Bsf);
        // Physics parts are removed only when a tile has no cut side left.
        Clean(Zobj);
        Clean(Bobj);
        StartCoroutine(WordShow(_showWord));
        // The last joined container is the one OverBtnClick shows.
        finiaPuzzle = _Bsf;
    }

    /// <summary>
    /// Numbers the word with the next index, stores it, and colors its tiles one every 0.1 seconds
    /// with a random color from _colors. Horizontal words show the number on child 3 of their first
    /// tile, vertical words on child 2.
    /// </summary>
    private IEnumerator WordShow(CWord word) {
        if (word == null) {
            Debug.Log("错误！！！！！");
        } else {
            Debug.Log(word.Id);
            _allWordIndex++;
            _OverWord.Add(_allWordIndex, word);
            int _index = Random.Range(0, _colors.Count);
            for (int i = 0; i < word.Letters.Count; i++) {
                CLetter letter = word.Letters[i];
                Transform _child = _LetterObj[letter].transform;
                if (i == 0) {
                    if (word.IsH) {
                        _child.GetChild(3).gameObject.SetActive(true);
                        _child.GetChild(3).GetComponentInChildren<Text>().text = _allWordIndex + "";
                    } else {
                        _child.GetChild(2).gameObject.SetActive(true);
                        _child.GetChild(2).GetComponentInChildren<Text>().text = _allWordIndex + "";
                    }
                }
                // A crossing tile has two color parts, and white marks an uncolored one. The first
                // word to finish colors both parts; the second colors only the second part, so the
                // tile shows both words' colors.
                if (letter.Use) {
                    if (_child.GetChild(0).GetChild(0).GetComponent<Image>().color == Color.white) {
                        _child.GetChild(0).GetChild(0).GetComponent<Image>().color = _colors[_index];
                        _child.GetChild(0).GetChild(1).GetComponent<Image>().color = _colors[_index];
                    } else {
                        _child.GetChild(0).GetChild(1).GetComponent<Image>().color = _colors[_index];
                    }
                } else {
                    _child.GetChild(0).GetChild(0).GetComponent<Image>().color = _colors[_index];
                    _child.GetChild(0).GetChild(1).GetComponent<Image>().color = _colors[_index];
                }
                yield return new WaitForSeconds(0.1f);
            }
        }
        // After the last layout word is numbered, the answer phase starts. This check also runs
        // for a null word.
        if (_allWordIndex == _SpareWord.Count)
            GameNext();
    }

    /// <summary>
    /// 清理字母块
    /// </summary>
    /// <param name="obj"></param>
    private void Clean(GameObject obj) {
        // Only a fully rejoined tile loses its Rigidbody2D and every trigger collider.
        if (obj.name.Equals("letter")) {
            DestroyImmediate(obj.GetComponent<Rigidbody2D>());
            while (obj.GetComponent<BoxCollider2D>() != null) {
                DestroyImmediate(obj.GetComponent<BoxCollider2D>());
            }
        }

    }

    /// <summary>
    /// Marks a joined side by turning that side's letter into "letter". Example: "L|D" with Left
    /// gives "letter|D", which keeps its colliders in Clean. The next call on that name returns
    /// "letter", since it already contains that text.
    /// </summary>
    private string Namechange(string str, Dir dir) {
        if (str.Contains("letter")) {
            str = "letter";
        } else {
            switch (dir) {
                case Dir.Up:
                    str = str.Replace("U", "letter");
                    break;
                case Dir.Down:
                    str = str.Replace("D", "letter");
                    break;
                case Dir.Left:
                    str = str.Replace("L", "letter");
                    break;
                case Dir.Right:
                    str = str.Replace("R", "letter");
                    break;

            }
        }
        return str;
    }

    /// <summary>
    /// Replaces the word list with one entry per completed word, carrying its number, and enables
    /// the matching number button. NumBar needs at least as many children as there are completed
    /// words. Entries after the first are then shuffled.
    /// </summary>
    private void GameNext() {

        int i = 0;
        // Reset for the answer phase; onCorrectAnswer compares it with the layout size.
        CwordTran.allNum = 0;
        NumBar.parent.gameObject.SetActive(true);
        while (WordBar.childCount > 0)
            DestroyImmediate(WordBar.GetChild(0).gameObject);
        foreach (var item in _OverWord) {
            NumBar.GetChild(i).gameObject.SetActive(true);
            NumBar.GetChild(i).GetComponent<Button>().interactable = true;
            i++;
            GameObject _wordObj = GameObject.Instantiate(WordPrefab, WordBar);
            _wordObj.transform.GetComponent<CwordTran>().word = item.Value;
            _wordObj.transform.GetComponent<CwordTran>().num = item.Key;
            _wordObj.SetActive(true);
        }
        List<Transform> _w = new List<Transform>();
        for (int j = 1; j < WordBar.childCount; j++) {
            _w.Add(WordBar.GetChild(j));
        }
        for (int j = 0; j < _w.Count; j++) {
            _w[j].SetSiblingIndex(Random.Range(0, _w.Count));
        }

    }

    /// <summary>
    /// Remembers the chosen number for the answer handlers and shows that word in its original
    /// spelling.
    /// </summary>
    public void NumClick(int num) {
        CwordTran.Clicknum = num;
        _SelectWord.gameObject.SetActive(true);
        _SelectWord.GetComponentInChildren<Text>().text = _Yuan[_OverWord[num].Id];
    }

    public override void onCorrectAnswer() {
        answerIsCorrect = true;
        soundPlayer.PlaySystemSound(seCorrect);
        FlagEnterExit(bannerCorrect);
        _SelectWord.gameObject.SetActive(false);
        // Goes from number to word to element record, through the upper-cased id.
        ElementData e = _WordData[_OverWord[CwordTran.Clicknum].Id];
        e.attemptReading++;
        // Score and 2 gold are given only if this word was never answered wrong in the session.
        if (_WordRW[e]) {
            //第一次回答对了
            e.readingScore = 100;
            Data.mastery.gold += 2;
            UpdateGold();
        }
        //判断谜底是不是已经回答完毕
        if (CwordTran.allNum == _SpareWord.Count) {
            GameOver();
        }
    }

    public override void onWrongAnswer() {
        answerIsCorrect = false;
        soundPlayer.PlaySystemSound(seWrong);
        FlagEnterExit(bannerWrong);
        // A wrong answer zeroes the score and blocks the reward for a later correct answer.
        ElementData e = _WordData[_OverWord[CwordTran.Clicknum].Id];
        e.attemptReading++;
        e.readingScore = 0;
        _WordRW[e] = false;
    }
    public override void FlagDone() {
        clearBlocker.SetActive(false);
    }
    public void GameOver() {
        OverBtn.gameObject.SetActive(true);
    }

    /// <summary>
    /// If unused words remain, shows the finished puzzle on bar 2, and NextBtnClick then starts the
    /// next round; otherwise the element ends.
    /// </summary>
    public void OverBtnClick() {
        Debug.Log("剩余单词数量：" + _ResWord.Count);
        Canvas.GetComponent<CDarg>().enabled = false;
        if (_ResWord.Count == 0) {
            Debug.Log("游戏结束");
            EndGame();
        } else {
            ChangeBar(2);
            // Falls back to the first piece when no join has set finiaPuzzle.
            if (finiaPuzzle == null) {
                finiaPuzzle = Puzzles.GetChild(0);
            }
            finiaPuzzle.SetParent(OverPar);
            finiaPuzzle.transform.localPosition = Vector3.zero;
            Tidy(finiaPuzzle);
        }
    }

    /// <summary>
    /// 让界面变得好看
    /// </summary>
    /// <param name="par"></param>
    private void Tidy(Transform par) {
        // Despite the names, _top and _left hold the largest and smallest x, while _down and
        // _right hold the largest and smallest y. All start at 0, so the bounds always include the
        // container origin.
        float _top = 0, _left = 0, _down = 0, _right = 0;
        List<Transform> _tlist = new List<Transform>();
        foreach (Transform item in par) {
            _top = item.localPosition.x > _top ? item.localPosition.x : _top;
            _left = item.localPosition.x < _left ? item.localPosition.x : _left;
            _down = (item.localPosition.y) > _down ? (item.localPosition.y) : _down;
            _right = (item.localPosition.y) < _right ? (item.localPosition.y) : _right;
            _tlist.Add(item);
        }
        // Scales the piece so its larger extent spans 400 units, then centers its bounding box.
        // Example: x from -144 to 144 and y from -72 to 0 give width 288, a scale factor of
        // 400/288 and a center of (0, -36).
        float _width = _top - _left, _height = _down - _right;
        Vector3 dir = new Vector3(_left + _width / 2, _right + _height / 2, 0);
        Debug.Log("中心坐标：" + dir);
        if (_width > _height) {
            par.localScale *= 400 / _width;
        } else {
            par.localScale *= 400 / _height;
        }
        for (int i = 0; i < _tlist.Count; i++) {
            Debug.Log("第" + (i + 1) + "的局部坐标：" + _tlist[i].localPosition);
            _tlist[i].localPosition -= dir;
        }

    }

    /// <summary>
    /// 游戏结束
    /// </summary>
    public override void EndGame() {
        Director.NextElement();
    }

    /// <summary>
    /// Removes the shown puzzle and returns to the waiting state; the next StartGame draws from the
    /// remaining _ResWord.
    /// </summary>
    public void NextBtnClick() {
        DestroyImmediate(OverPar.GetChild(0).gameObject);
        GameRest();
    }
    #region 排序
    /// <summary>
    /// Reorders children into columns from left to right, and each column from top to bottom, by
    /// moving them to the end in sorted order.
    /// </summary>
    private void SortObj(Transform par) {
        List<Transform> _trans = new List<Transform>();
        for (int i = 0; i < par.childCount; i++) {
            _trans.Add(par.GetChild(i));
        }
        _trans.Sort(Comper);
        for (int i = 0; i < _trans.Count; i++) {
            _trans[i].SetAsLastSibling();
        }
    }


    /// <summary>
    /// x values within 10 units count as one column and are ordered by descending y. Example: x 0
    /// and 5 compare by y, while x 0 and 72 compare by x.
    /// </summary>
    private int Comper(Transform x, Transform y) {
        if (x.localPosition.x - y.localPosition.x > -10 && x.localPosition.x - y.localPosition.x < 10) {
            return y.localPosition.y.CompareTo(x.transform.localPosition.y);
        } else {
            return x.localPosition.x.CompareTo(y.localPosition.x);
        }

    }
    #endregion
    /// <summary>
    /// Snapshot of the search: the word being extended, plus the letter, pool and position indices
    /// where a crossing was placed.
    /// </summary>
    private class Step {
        public CWord _Word;
        public int _Iindex;
        public int _Jindex;
        public int _Kindex;
        public Step(CWord word, int i, int j, int k) {
            _Word = word;
            _Iindex = i;
            _Jindex = j;
            _Kindex = k;
        }
    }

}
