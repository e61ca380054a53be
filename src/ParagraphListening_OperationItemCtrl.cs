/*
 * One shuffled sentence in the ordering exercise. It shows the cleaned text, a hover highlight,
 * its assigned order number and, after grading, a green or red mark. Each Unity pointer event
 * first updates the item's own visuals and then forwards the item to the delegate set by the
 * operation controller, which decides the numbering. Submit checks the assigned number against the
 * accepted positions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public delegate void PointerEventDelegate(ParagraphListening_OperationItemCtrl operationItemCtrl);

public class ParagraphListening_OperationItemCtrl : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,IPointerClickHandler
{
    public GameObject blueObj;
    public GameObject greenObj;
    public GameObject redObj;
    public Text indexText;
    public Text sentenceText;
    public Image sentenceBg;
    public Sprite whiteSprite;
    public Sprite blueSprite;

    /// <summary>
    /// The assigned order number, which stays 0 if the item is never numbered. Because positions
    /// start at 1, such an item grades as wrong.
    /// </summary>
    private int showIndex;
    private int rightIndexInGroup;//分组内的下标
    private int rightIndexInParagraph;//段落中的下标
    /// <summary>
    /// Every position accepted as correct, including those of sentences with identical text.
    /// </summary>
    private List<int> rightIndexListInGroup;//组内相同的下标
    private bool isClick;
    private bool isSubmit;

    private PointerEventDelegate pointerEnterDelegate;//鼠标进入
    private PointerEventDelegate pointerExitDelegate;//鼠标退出
    private PointerEventDelegate pointerClickDelegate;//鼠标点击

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(string str,int riG,int riP,List<int> indexListInGroup)
    {
        rightIndexInGroup = riG;
        rightIndexInParagraph = riP;
        rightIndexListInGroup = indexListInGroup;
        // Cleaned the same way the controller compares texts for duplicates.
        this.sentenceText.text = str.Replace(@"\p","").Replace("\t", "").Replace("\n", "").Trim();
        this.indexText.text = "";
        blueObj.SetActive(false);
        greenObj.SetActive(false);
        redObj.SetActive(false);
        isClick = false;
        // Submit(false) clears the marks, restores the default colour and unlocks the item.
        Submit(false);
    }

    public void SetPointerEvents(
        PointerEventDelegate enterDel, 
        PointerEventDelegate exitDel,
        PointerEventDelegate clickDel)
    {
        pointerEnterDelegate = enterDel;
        pointerExitDelegate = exitDel;
        pointerClickDelegate = clickDel;
    }

    public void OnPointerEnter()
    {
        if (isSubmit || isClick) return;
        this.sentenceBg.sprite = this.blueSprite;
    }

    public void OnPointerExit()
    {
        // A numbered item keeps its highlight and overlay when the pointer leaves.
        if (isSubmit || isClick) return;
        this.sentenceBg.sprite = this.whiteSprite;
        blueObj.SetActive(false);
    }

    public void OnPointerClick()
    {
        if (isSubmit) return;
        blueObj.SetActive(true);
    }

    public void SetPointerEnter(int index)
    {
        // Grey rich text marks a preview rather than an assigned number.
        indexText.text = "<color=#9FA9C5>" + index + "</color>";
    }

    public void SetPointerExit()
    {
        // Clears only the preview; an assigned number stays visible.
        if (isClick || isSubmit) return;
        indexText.text = "";
    }

    public void SetPointerClick(int index)
    {
        indexText.text = index + "";
        showIndex = index;
    }

    public bool GetIsClick()
    {
        return isClick;
    }

    public void SetIsClick(bool b)
    {
        isClick = b;
        // Clearing hides the overlay; setting does not show it, because OnPointerClick() has
        // already done so before the delegate runs.
        if (!isClick)
        {
            blueObj.SetActive(false);
        }
    }

    public int GetRightIndexInGroup()
    { 
        return rightIndexInGroup;
    }

    public int GetRightIndexInParagraph()
    {
        return rightIndexInParagraph;
    }
    public int GetSelfIndex()
    { 
        return showIndex;
    }

    public bool Submit(bool b)
    {
        bool tag = true;
        isSubmit = b;
        if (b)
        {
            // Correct when the assigned number is in the accepted list. Wrong text turns red, and
            // correct text keeps the default dark colour.
            tag = rightIndexListInGroup.Contains(showIndex);
            greenObj.SetActive(tag);
            redObj.SetActive(!tag);
            string rgb = tag ? "333333" : "FF0000";
            sentenceText.color = Tools.HexToColor(rgb);
        }
        else
        {
            greenObj.SetActive(b);
            redObj.SetActive(b);
            sentenceText.color = Tools.HexToColor("333333");
        }
        // Returns true for a reset, so only graded calls can report false.
        return tag;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnPointerEnter();
        pointerEnterDelegate?.Invoke(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnPointerExit();
        pointerExitDelegate?.Invoke(this);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The overlay shows first; if the controller then unassigns the item, SetIsClick(false)
        // hides it again.
        OnPointerClick();
        pointerClickDelegate?.Invoke(this);
    }
}
