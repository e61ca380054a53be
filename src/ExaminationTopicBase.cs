/*
 * Base component for one exam topic card. Init fills the title from the main and sub type. For
 * single (type 0) or complex (type 1) topics it also shows the description when one is present.
 * While the pointer hovers over the card outside answer review, Update adds frame time to
 * topic.duration, so hover time is recorded on the shared topic data. GetExamTitle turns a list of
 * title fragments into cloned text blocks and clickable images under the templates' parents, and
 * records each clone in the caller's list so the caller can destroy them when it initialises
 * again.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExaminationTopicBase : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

    public TextMeshProUGUI titText; // 题型名称
    public TextMeshProUGUI descText; // 题型描述
    public ExaminationTopicDate topic; // 数据
    public ExaminationChoiseProblemDate choiseProblem; // 填空数据
    public int paperIndex; //卷子序列
    public int topicIndex; //试卷题库序列
    private bool _isEnter = false;

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
        // Time is added only while the pointer is inside (set by OnPointerEnter and
        // OnPointerExit), outside review mode, and once a topic is assigned; for example, 30
        // frames of 0.02 s add 0.6 s.
        if (_isEnter && !ExaminationManagerBase.Instance.isLookAnswer && topic != null)
        {
            topic.duration += Time.deltaTime;
        }
    }


    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="topic"></param>
    public virtual void Init(ExaminationTopicDate topic)
    {
        titText.text = topic.typeMain + "-" + topic.typeSub;
        // Type 0 reads the description from single and type 1 from complex. Any other type, an
        // empty description, or a missing descText leaves the description object in whatever
        // active state it already had.
        if (topic.type == 0)
        {
            if (topic.single.titleDesc != null && topic.single.titleDesc != "" && descText)
            {
                descText.text = topic.single.titleDesc;
                descText.gameObject.SetActive(true);
                return;
            }
        }
        else if (topic.type == 1 && topic.complex.titleDesc != null && topic.complex.titleDesc != "" && descText)
        {
            descText.text = topic.complex.titleDesc;
            descText.gameObject.SetActive(true);
            return;
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public virtual void CallBack()
    {
    }



    public void OnPointerEnter(PointerEventData eventData)
    {
        _isEnter = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isEnter = false;

    }


    /// <summary>
    /// 获取题目
    /// </summary>
    /// <param name="pTitle"></param>
    /// <param name="text"></param>
    /// <param name="image"></param>
    /// <param name="objList"></param>
    public void GetExamTitle(List<string> pTitle, TextMeshProUGUI text, Image image,ref List<GameObject> objList)
    {
        // An empty list creates nothing, while a non-empty one creates at least one text block.
        if (pTitle.Count <= 0)
        {
            return;
        }
        TextMeshProUGUI tgmpro_Word = null;
        tgmpro_Word = Instantiate(text, text.transform.parent) as TextMeshProUGUI;
        tgmpro_Word.gameObject.SetActive(true);
        objList.Add(tgmpro_Word.gameObject);
        foreach (string title in pTitle)
        {
            // A fragment with an image tag closes the current text block. The image is cloned
            // after it and a fresh text block is cloned for what follows, so text and images keep
            // their order both in objList and among the parent's children.
            if (title.Contains("<img>") || title.Contains("</img>"))
            { //因为需要换行所以断开文本创建一个图片预制物
                Image img = Instantiate(image, image.transform.parent) as Image;
                img.gameObject.AddComponent<Button>();
                // Clicking the image opens the shared image panel with this image's sprite. The
                // listener captures img, so it reads the sprite that SetSprite assigns below.
                img.gameObject.GetComponent<Button>().onClick.AddListener(delegate {
                    ExaminationCtrl.Instance.imagePanel.Init(img.sprite);
                    ExaminationCtrl.Instance.imagePanel.gameObject.SetActive(true);
                });
                img.gameObject.SetActive(true);
                // Once the tags are replaced, the rest of the fragment is passed to
                // Tools.Base64StringToSprite.
                SetSprite(img, Tools.Base64StringToSprite(title.Replace("<img>", "\n").Replace("</img>", "")));
                objList.Add(img.gameObject);
                tgmpro_Word.text = tgmpro_Word.text.Trim(); //去除重复换行
                tgmpro_Word = Instantiate(text, text.transform.parent) as TextMeshProUGUI;
                tgmpro_Word.gameObject.SetActive(true);
                objList.Add(tgmpro_Word.gameObject);
            }
            else
            {

                string ss = title;
                // When a fragment holds both a paragraph tag and a line break, the breaks are
                // dropped, because the paragraph adds two newlines below. In a fragment with only
                // <br/>, each break becomes a newline.
                if (title.Contains("<br/>") && title.Contains("<p>"))
                {
                    ss = title.Replace("<br/>", "");
                }
                tgmpro_Word.text += ss.Replace("<br/>", "\n").Replace("<p>", "").Replace("</p>", "");
                if (title.Contains("<p>") || title.Contains("</p>"))
                {
                    tgmpro_Word.text += "\n\n";
                }
            }
        }
        tgmpro_Word.text = tgmpro_Word.text.Trim() + "\n\n";//统一换行
    }

    private void SetSprite(Image img, Sprite sprite)
    {
        RectTransform rectTransform = img.GetComponent<RectTransform>();
        // Wide textures are scaled to 800 px width and keep their aspect ratio, so 1600x900
        // becomes 800x450. Narrower textures keep their own size.
        if (sprite.texture.width > 800)
        {
            rectTransform.sizeDelta = new Vector2(800, sprite.texture.height / (float)sprite.texture.width * 800);
        }
        else
        {
            rectTransform.sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);
        }
        img.sprite = sprite;
    }

}
