/*
 * Base view for one question or sub-question inside an exam topic. Init records this view's index
 * and copies the paper index and topic index from the parent topic. Hovering reports those three
 * values to ExaminationManager as the current content, rebuilds the catalogue and refreshes the
 * done state. GetExamTitle turns a list of title fragments into alternating cloned text and image
 * objects, adding each one to the caller's list. Subclasses override Init, the Unity callbacks and
 * the pointer handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class ExaminationChoiseProblemBase : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
    public TextMeshProUGUI indexText;
    public TextMeshProUGUI questionTextPro;
	public Image titleImage;

	public ExaminationChoiseProblemDate choiseProblem;
	public ExaminationQuestionDate questionDate;

	/// <summary>
	/// This view's position in the parent's question data. On hover it is combined with paperIndex
	/// and topicIndex to name the current question.
	/// </summary>
	protected int index;

    protected int paperIndex;// 子卷id
    protected int topicIndex;// 当前题在当前子卷里的索引
    public TextMeshProUGUI answerText;
	public TextMeshProUGUI analyzesText;
	public TextMeshProUGUI explainText;
	public TextMeshProUGUI commentText;
    ExaminationTopicBase examinationTopicBase;//父题

    public virtual void Start()
    {
	}
	
	public virtual void Update () 
	{

	}

	/// <param name="isType">是否选择题总体Type：小题true 子题false</param>
	public virtual void Init(ExaminationChoiseProblemDate choise, int index, bool isType, ExaminationTopicBase pExaminationTopicBase)
	{
		this.index = index;

		//当前显示题目
		examinationTopicBase = pExaminationTopicBase;
		// Init must run before any hover; until then all three indices are 0.
		paperIndex = pExaminationTopicBase.paperIndex;
		topicIndex = pExaminationTopicBase.topicIndex;
	}
	public virtual void CallBack()
	{}

	public virtual void OnPointerClick(PointerEventData eventData)
	{}

	public virtual void OnPointerEnter(PointerEventData eventData)
	{
        // The current question is set first, so the catalogue built from GetExamNormalData and the
        // done refresh both see it.
        ExaminationManager.Get.SetCurrentContant(paperIndex,topicIndex, index);

        CatalogueCtrl.Instance.InitNormalExamCatalogue(ExaminationManager.Get.GetExamNormalData());

        ExaminationManager.Get.UpDateIsDo();
	}
	public virtual void OnPointerExit(PointerEventData eventData)
	{
		
	}

	/// <summary>
	/// 计算素材内容
	/// 新方式：在处理好字符串后，取出<img>和<img/>内的字符串，<img>需做处理：1.变成base64，2.替换实际内容
	/// 最后new出TMP和Image对象，将此对象放入传进去的列表中
	/// </summary>
	/// <param name="text">文本框资源</param>
	/// <param name="image">图片资源</param>
	/// <param name="objList">生成的对象放进去</param>
	/// <param name="tStr">原来使用的材料内容</param>
	public void GetExamTitle(List<string> pTitle, TextMeshProUGUI text, Image image, ref List<GameObject> objList,string tStr = "")
    {
		// An empty fragment list creates nothing, not even the leading text object.
		if (pTitle.Count <= 0)
			return;

		//生成第一个文本
		TextMeshProUGUI newText = null;
		// The first text clone is seeded with tStr, so any earlier material comes before the
		// fragments.
		newText = Instantiate(text, text.transform.parent);
		newText.gameObject.SetActive(true);
		newText.text = tStr;
		objList.Add(newText.gameObject);

		//遍历題目
		foreach (var item in pTitle)
		{
			// A fragment with either image tag is treated as base64 image data. <img> becomes a
			// newline and </img> is removed before decoding.
			if (item.Contains("<img>") || item.Contains("</img>"))
			{
				//这一行是<img>
				Image newImage = Instantiate(image, image.transform.parent);
				// Clicking the picture opens the shared image panel. The lambda captures newImage,
				// so each button shows its own sprite.
				newImage.gameObject.AddComponent<Button>();
                newImage.gameObject.GetComponent<Button>().onClick.AddListener(()=>
                {                    
                    ExaminationCtrl.Instance.imagePanel.Init(newImage.sprite);
                    ExaminationCtrl.Instance.imagePanel.gameObject.SetActive(true);
                });
				newImage.gameObject.SetActive(true);

				//等比例去缩放图片
				SetSprite(newImage, Tools.Base64StringToSprite(item.Replace("<img>", "\n").Replace("</img>", "")));

				objList.Add(newImage.gameObject);

				//Trim去掉结尾处的空格和回车
				newText.text = newText.text.Trim();

				//生成新的文本框
				newText = Instantiate(text, text.transform.parent);
				newText.gameObject.SetActive(true);
				objList.Add(newText.gameObject);
			}
			else
			{
				//文本引起的<BR/>会当在同一行，所以需要处理
				string s = item;
				// When a fragment has both <br/> and <p>, the breaks are dropped because the
				// paragraph adds its own blank line. For example, "<p>a<br/>b</p>" adds "ab"
				// followed by "\n\n".
				if (item.Contains("<br/>") && item.Contains("<p>"))
				{
					s = item.Replace("<br/>", "");
				}
				newText.text += s.Replace("<br/>", "\n").Replace("<p>", "").Replace("</p>", "");
                
                if (item.Contains("<p>") || item.Contains("</p>"))
                {
                    newText.text += "\n\n";
                }
                
			}
		}

		// The last text block always ends with exactly two newlines after trimming.
		newText.text = newText.text.Trim() + "\n\n";
	}

  

    private void SetSprite(Image img, Sprite sprite)
	{
		RectTransform rectTransform = img.GetComponent<RectTransform>();
		// Images wider than 800 px are scaled to width 800, keeping the aspect ratio: 1600x900
		// becomes 800x450. Narrower images keep their pixel size.
		if (sprite.texture.width > 800)
			rectTransform.sizeDelta = new Vector2(800, (float)sprite.texture.height / (float)sprite.texture.width * 800);
		else
			rectTransform.sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);

		img.sprite = sprite;
	}


}
