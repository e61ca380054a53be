/*
 * Builds the grammar map page for the current grade. It holds a searchable flat list of Sub2Item
 * clones made from one template, a tree view of topics, and score badges on the map buttons. On
 * the first enable, Start loads the grammar lists through Data. On later enables OnEnable reloads
 * them only when the grade changed. Either way exam scores are fetched through WebTools, and the
 * callback, InitScore, reads per-item scores, sorts the list and rolls leaf scores up into
 * subtopic and topic badges. Clicking a tree node either opens a tutorial bundle or gathers its
 * leaf names, requests an exercise set and loads the exercise scene.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.TreeView.Script;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GrammarPanel : MonoBehaviour
{
    //全部目录
    public AllMapPanel allMapPanel;

    public MapImage mapImage;
    public MapImage primaryMapImage;

    //子项
    public Sub2Item sub2Item;

    public Transform mapListPane;
    public Image onButtonImage;
    public Sprite onSprite;
    public Sprite sprite;

    public TreeViewControl treeView;
    public InputField inputField;


    //按钮是否是开启状态
    private bool isOn = false;

    /// <summary>
    /// Null until Start runs, and the null checks in Start and OnEnable use it as the built flag.
    /// On the first enable OnEnable therefore does nothing and leaves setup to Start.
    /// </summary>
    private List<Sub2Item> sub2Items;

    /// <summary>
    /// Buttons of whichever map image matched the grade when InitScore last ran; each one fetches
    /// its own exam score.
    /// </summary>
    private MapButton[] mapButtons;
    public List<GrammarExamScoreObj> grammarExamData;
    /// <summary>
    /// Grade the list and tree were built for; OnEnable compares it with Data.gradeType to decide
    /// whether to rebuild.
    /// </summary>
    private Constants.GradeType gradeType;
    /// <summary>
    /// Set while an exercise request is in flight, so further folder clicks in CallBack are ignored
    /// until the response callback clears it.
    /// </summary>
    public bool isClicked = false;
    /// <summary>
    /// Flat node list handed to the tree view. Ids are list positions plus one, so a parent always
    /// precedes its children.
    /// </summary>
    public List<TreeViewData> datas;

    // Use this for initialization
    void Start()
    {
        // Start runs once, after the first OnEnable, so the one-time build lives here. The score
        // fetch is asynchronous and InitScore runs from its callback.
        if (sub2Items == null)
        {
            sub2Items = new List<Sub2Item>();
            InitallMapPanel();
            InitTreeView();
            treeView.ClickItemEvent += CallBack;
            StartCoroutine(WebTools.GetGrammarExamId(() => { InitScore(); }));
        }
    }

    private void OnEnable()
    {
        if (sub2Items != null)
        {
            // A grade change means different grammar data, so the old clones are destroyed before
            // rebuilding; otherwise the list is kept and only scores are fetched again.
            if (gradeType != Data.gradeType)
            {
                for (int i = 0; i < sub2Items.Count; i++)
                {
                    Destroy(sub2Items[i].gameObject);
                }

                sub2Items.Clear();

                InitallMapPanel();
                InitTreeView();
            }

            StartCoroutine(WebTools.GetGrammarExamId(() => { InitScore(); }));
        }
    }

    private void InitScore()
    {
        grammarExamData = Data.grammarExamData;

        foreach (Sub2Item sub2Item in sub2Items)
        {
            // Each item looks up its own exam result and keeps -1 when it has none.
            sub2Item.FindScore();
        }

        // Only the map of the current grade is shown, and only its buttons are scored (collected once
        // it is shown); for any other grade mapButtons keeps its previous value.
        if (Data.gradeType == Constants.GradeType.PrimarySchool)
        {
            mapImage.gameObject.SetActive(false);
            primaryMapImage.gameObject.SetActive(true);
            mapButtons = primaryMapImage.GetComponentsInChildren<MapButton>();
        }
        else if (Data.gradeType == Constants.GradeType.JuniorHigh)
        {
            primaryMapImage.gameObject.SetActive(false);
            mapImage.gameObject.SetActive(true);
            mapButtons = mapImage.GetComponentsInChildren<MapButton>();
        }

        foreach (MapButton mapButton in mapButtons)
        {
            mapButton.FindScore();
        }

        // OrderBy is stable and ascending, so unscored items (-1) come first, then the lowest
        // scores. Moving each one to the last sibling in that order makes the UI list follow it.
        var list = sub2Items.OrderBy(mo => mo.score).ToList();

        sub2Items = list;
        foreach (Sub2Item sub2Item in sub2Items)
        {
            sub2Item.transform.SetAsLastSibling();
        }

        // Must run after the map buttons' FindScore, since it reads their leaf scores and calls
        // SetScore, which needs scoreText to have been found already.
        InitSubScore();
    }

    /// <summary>
    /// Rolls leaf scores up the map in two passes, finding buttons by names like 01, 01-02 and
    /// 01-02-03 built from 1-based positions in Data.grammarData. Pass one gives each subtopic that
    /// has sub2 entries the truncated mean of its children: 80, 90 and 75 give 245 / 3 = 81.67,
    /// stored as 81, and any unscored child makes it -1. Pass two sets each topic to the truncated
    /// mean over all its subtopic buttons, including leaves scored by FindScore, replacing the
    /// value pass one wrote.
    /// </summary>
    public void InitSubScore()
    {
        // The junior high map is the default; the primary map is used only for the primary grade.
        Transform mapImageTransform = mapImage.transform;
        if (Data.gradeType == Constants.GradeType.PrimarySchool)
        {
            mapImageTransform = primaryMapImage.transform;
        }


        int mainNum = 1;

        foreach (GrammarData.GrammarMainObj grammarMainObj in Data.grammarData.grammar)
        {
            //k科目数量
            int subNum = 1;
            float score = 0;

            //科目
            MapButton mapButton = mapImageTransform.Find(mainNum.ToString("00")).GetComponent<MapButton>();
            //主题
            foreach (GrammarData.GrammarSubObj grammarSubObj in grammarMainObj.sub)
            {
                //存在下一级
                if (grammarSubObj.sub2.Count > 0)
                {
                    int sub2Num = 1;
                    float sub1Score = 0;
                    MapButton sub1MapButton =
                        mapImageTransform.Find(mainNum.ToString("00") + "-" + subNum.ToString("00"))
                            .GetComponent<MapButton>();
                    foreach (string nextGKItem2 in grammarSubObj.sub2)
                    {
                        MapButton sub2MapButton = mapImageTransform
                            .Find(mainNum.ToString("00") + "-" + subNum.ToString("00") + "-" +
                                  sub2Num.ToString("00")).GetComponent<MapButton>();

                        if (sub2MapButton.score >= 0f)
                        {
                            sub1Score += sub2MapButton.score;
                        }
                        else
                        {
                            sub1Score = -1;
                            continue;
                        }


                        sub2Num++;
                    }

                    if (sub1Score >= 0)
                    {
                        sub1Score = (int) (sub1Score / grammarSubObj.sub2.Count);

                        // Once score is -1 it stays -1, so one unscored subtopic makes the whole
                        // topic unscored.
                        if (score >= 0)
                        {
                            score += sub1Score;
                        }
                    }
                    else
                    {
                        score = -1;
                    }


                    sub1MapButton.SetScore(sub1Score);
                }

                subNum++;
            }


            // The divisor counts every subtopic, including leaves this pass did not add.
            if (score >= 0)
            {
                score = (int) (score / grammarMainObj.sub.Count);
            }

            mapButton.SetScore(score);
            mainNum++;
        }

        //计算科目成绩

        mainNum = 1;
        // Pass two: subtopic buttons scored 81 and 60 give the topic 141 / 2 = 70.
        foreach (GrammarData.GrammarMainObj grammarMainObj in Data.grammarData.grammar)
        {
            //k科目数量
            int subNum = 1;

            float score = 0;

            //科目
            MapButton mapButton = mapImageTransform.Find(mainNum.ToString("00")).GetComponent<MapButton>();
            //主题
            foreach (GrammarData.GrammarSubObj grammarSubObj in grammarMainObj.sub)
            {
                MapButton sub1MapButton = mapImageTransform
                    .Find(mainNum.ToString("00") + "-" + subNum.ToString("00")).GetComponent<MapButton>();


                if (sub1MapButton.score >= 0)
                {
                    score += sub1MapButton.score;
                }
                else
                {
                    score = -1;
                    continue;
                }


                subNum++;
            }

            if (score >= 0)
            {
                score = (int) (score / grammarMainObj.sub.Count);
            }

            mapButton.SetScore(score);

            mainNum++;
        }
    }

    public void InitMainScore()
    {
        int mainNum = 1;

        foreach (GrammarData.GrammarSubObj grammarSubObj in Data.grammarData.main)
        {
            //科目总数
            float score = 0;

            MapButton mapButton = mapImage.transform.Find(mainNum.ToString("00")).GetComponent<MapButton>();

            foreach (string nextGKItem2 in grammarSubObj.sub2)
            {
                //成绩总数
                float score2 = 0;
                MapButton sub2MapButton = mapImage.transform.Find(mainNum.ToString("00")).GetComponent<MapButton>();

                if (score2 >= 0f)
                {
                    score2 = (int) (score2 / grammarSubObj.sub2.Count);

                    if (score >= 0)
                    {
                        score += score2;
                    }
                }
                else
                {
                    score = -1;
                    continue;
                }
            }

            mainNum++;
        }
    }


    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Loads the grammar list for the current grade into Data.grammarData. It clones one Sub2Item
    /// per searchable entry: each sub2 name, or the subtopic itself when it has none. Ids are the
    /// prefix plus two-digit 1-based positions, so the third sub2 of the second subtopic of the
    /// first topic is PGM01-02-03 for primary and GM01-02-03 otherwise. The same ids key the exam
    /// scores.
    /// </summary>
    public void InitallMapPanel()
    {
        gradeType = Data.gradeType;
        int curgrammar = 1;

        string sqliteName = "GM";

        if (gradeType == Constants.GradeType.PrimarySchool)
        {
            sqliteName = "PGM";
        }

        Data.grammarData = Data.LoadMsarerGrammarList(gradeType);

        foreach (GrammarData.GrammarMainObj grammarMainObj in Data.grammarData.grammar)
        {
            int subnum = 1;

            foreach (GrammarData.GrammarSubObj grammarSubObj in grammarMainObj.sub)
            {
                //生成子项
                if (grammarSubObj.sub2.Count > 0)
                {
                    int sub2num = 1;
                    foreach (string gkItem2 in grammarSubObj.sub2)
                    {
                        // Clones go under the template's parent so they appear in the same list.
                        Sub2Item tempGKItem2 =
                            Instantiate(sub2Item, sub2Item.transform.parent);
                        sub2Items.Add(tempGKItem2);
                        tempGKItem2.nameText.text = gkItem2;
                        tempGKItem2.InitName(gkItem2,
                            sqliteName + curgrammar.ToString("00") + "-" + subnum.ToString("00") + "-" +
                            sub2num.ToString("00"),
                            true);
                        tempGKItem2.gameObject.SetActive(true);
                        sub2num++;
                    }
                }
                else
                {
                    //没有下一级
                    Sub2Item tempGKItem2 =
                        Instantiate(sub2Item, sub2Item.transform.parent);
                    sub2Items.Add(tempGKItem2);
                    tempGKItem2.nameText.text = grammarSubObj.name;
                    tempGKItem2.InitName(grammarSubObj.name,
                        sqliteName + curgrammar.ToString("00") + "-" + subnum.ToString("00"),
                        true);
                    tempGKItem2.gameObject.SetActive(true);
                }

                subnum++;
            }

            curgrammar++;
        }

        // Clearing first keeps a rebuild from registering the search handler twice.
        inputField.onValueChanged.RemoveAllListeners();
        inputField.onValueChanged.AddListener(onInputValueChange);
    }

    /// <summary>
    /// Flattens the grade's grammar tree into datas depth-first: roots get ParentId 0, and
    /// InitKnowledge gives each child the id of the node that added it. It then restores expansion
    /// states that CallBack saved in ExplainManager.treeViewItemDic, or collapses everything when
    /// none were saved.
    /// </summary>
    private void InitTreeView()
    {
        datas = new List<TreeViewData>();
        Data.grammarTreeData = Data.LoadMsarerGrammarTree(gradeType);
        foreach (GrammarTreeData item in Data.grammarTreeData.grammar)
        {
            var tempData = new TreeViewData();
            tempData.Name = item.name;
            tempData.GrammarName = item.sub;
            tempData.Id = datas.Count + 1;
            tempData.ParentId = 0;
            datas.Add(tempData);
            if (item.list != null && item.list.Count > 0)
                InitKnowledge(tempData.Id, item.list);
        }

        treeView.Data = datas;
        treeView.GenerateTreeView();
        if (ExplainManager.treeViewItemDic != null)
        {
            foreach (var item in ExplainManager.treeViewItemDic)
            {
                if (treeView.treeViewItems.ContainsKey(item.Key))
                {
                    treeView.treeViewItems[item.Key].SetExpanding(item.Value);
                }
            }


            treeView.RefreshExpand();
            // Cleared so the saved state is applied only once, on the first build after returning.
            ExplainManager.treeViewItemDic = null;
        }
        else
        {
            //版块目录
            treeView.SetIsExpand(false);
        }


        treeView.RefreshTreeView();
    }

    //点击

    void CallBack(GameObject treeViewItem)
    {
        // A node with a GrammarName opens its tutorial. The bundle name is its first five
        // characters for primary or four otherwise, lowercased, so the name must be at least that
        // long. Any other node is treated as a folder whose leaf names are sent as one exercise
        // request.
        TreeViewItem treeViewItem2 = treeViewItem.GetComponent<TreeViewItem>();

        if (treeViewItem2.Data.GrammarName != null && treeViewItem2.Data.GrammarName != "")
        {
            string packagename;

            if (Data.gradeType == Constants.GradeType.PrimarySchool)
            {
                packagename = Tools.ToLower(treeViewItem2.Data.GrammarName.Substring(0, 5));
            }
            else
            {
                packagename = Tools.ToLower(treeViewItem2.Data.GrammarName.Substring(0, 4));
            }

            if (Tools.isHaveAb(packagename))
            {
                ExplainManager.startPage = "1";
                ExplainManager.grammarName = treeViewItem2.Data.GrammarName;
                ExplainManager.grammarTag = treeViewItem2.Data.Name;

                PageManager.Get.loadBookPanel.SetActive(true);
                AssetbundleManager.LoadBookBundle(packagename);

                // Saving the tree's expansion state lets InitTreeView restore it when this panel
                // is built again.
                ExplainManager.InitTreeViewDic(treeView.treeViewItems);
                
                Director.InitGeammar();
            }


            // Tutorial nodes return here whether or not the bundle was available, so they never
            // trigger an exercise request.
            return;
        }
        
        
        
        
        //点击的脚步
        if (isClicked)
        {
            return;
        }
        
        isClicked = true;

        // Reset before collecting, because Children is a field that GetAllChildren appends to.
        Children = "";
        foreach (TreeViewItem item in treeViewItem2._children)
        {
            if (item._children != null && item._children.Count > 0)
            {
                //递归
                GetAllChildren(item._children);
            }
            else
            {
                // Leaves are appended as name plus underscore, so two leaves A and B give A_B_;
                // the trailing underscore is trimmed before sending.
                Children += item.Data.Name + "_";
            }
        }

        // isClicked is cleared in the callback on both outcomes, so a failed request does not
        // block later clicks.
        StartCoroutine(WebTools.GetGrammarChoiseProblem(Children.TrimEnd('_'), (int) Data.gradeType, (isSuccess) =>
        {
            isClicked = false;

            if (isSuccess)
            {
                Director.inGrammar = true;
                ExplainManager.InitGrammarScoreData(true);
                ExplainManager.InitTreeViewDic(treeView.treeViewItems);
                SceneManager.LoadScene("Exercise_Grammar");
            }
            else
            {
                CoreEngine.Get.ConfirmDialog(
                    "获取题库数据失败",
                    () => { CoreEngine.Get.confirmDialog.SetActive(false); },
                    () => { CoreEngine.Get.confirmDialog.SetActive(false); },
                    false);
            }
        }));
    }

    public string Children;

    void GetAllChildren(List<TreeViewItem> _children)
    {
        // Depth-first walk that appends only leaf names, in tree order, to Children.
        foreach (TreeViewItem item in _children)
        {
            if (item._children != null && item._children.Count > 0)
            {
                //递归
                GetAllChildren(item._children);
            }
            else
            {
                Children += item.Data.Name + "_";
            }
        }
    }

    void InitKnowledge(int Id, List<GrammarTreeData> children)
    {
        // Same id rule as InitTreeView. Ids come from the shared datas count, so numbering
        // continues across subtrees and every id is unique.
        foreach (GrammarTreeData item in children)
        {
            var tempData = new TreeViewData();
            tempData.Name = item.name;
            tempData.GrammarName = item.sub;
            tempData.Id = datas.Count + 1;
            tempData.ParentId = Id;
            datas.Add(tempData);
            if (item.list != null && item.list.Count > 0)
                InitKnowledge(tempData.Id, item.list);
        }
    }


    /// <summary>
    /// 按钮点击
    /// </summary>
    public void onButtonClicked()
    {
        // Slides the list pane over half a second, to x = -288 or back to -962, and swaps the
        // button sprite to match. isOn starts false, so the first click moves it to -288.
        if (!isOn)
        {
            //移动动画
            mapListPane.DOLocalMoveX(-288, 0.5f);

            onButtonImage.sprite = sprite;
        }
        else
        {
            mapListPane.DOLocalMoveX(-962, 0.5f);

            onButtonImage.sprite = onSprite;
        }

        isOn = !isOn;
    }


    /// <summary>
    /// 返回按钮点击
    /// </summary>
    public void onBaceButtonClicked()
    {
//如果全部科目是开启
        if (allMapPanel.gameObject.activeSelf)
        {
            allMapPanel.gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(false);

            PageManager.Get.ChangePage(Constants.AppPage.CourseBook);
        }
    }

    public void onInputValueChange(string pInputText)
    {
        // Whitespace-only input counts as empty and shows the tree again, leaving list items as
        // they were. Otherwise the tree is hidden and only items whose tagName contains the text,
        // matched case-sensitively, stay visible.
        string value = pInputText.Trim();
        if (string.IsNullOrEmpty(value))
        {
            treeView.gameObject.SetActive(true);
        }
        else
        {
            treeView.gameObject.SetActive(false);
            for (int i = 0; i < sub2Items.Count; i++)
            {
                if (sub2Items[i].tagName.Contains(value))
                {
                    Debug.Log("包含。。。。该字符串是：" + sub2Items[i].tagName);
                    if (!sub2Items[i].gameObject.activeSelf)
                    {
                        sub2Items[i].gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (sub2Items[i].gameObject.activeSelf)
                    {
                        sub2Items[i].gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
