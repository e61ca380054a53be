/*
 * Writing topic card. Init builds the passage from single.title as text and image blocks and
 * prepares a scaling free-text input. In review mode it shows the stored essay read-only, plus the
 * reference answer when that is not blank. The input's change callback, onInputFieldValueChanged,
 * stores the essay with spaces removed as the only user answer, and sets isDo and
 * ExaminationManager's isWriting flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class ExaminationWritingPracticalWritingTopic : ExaminationTopicBase
{

    public InputField inputField;//题目输入框
    public ExaminationChoiseProblemBase examinationChoiseProblemBase; //填空对象
    public RectTransform rectTransform; //输入框Transform
    public Image image;
    public TextMeshProUGUI paragraphText; //文章内容
    private List<GameObject> gameObjects;



    public override void Start()
    {

    }

    public override void Update()
    {
        base.Update();
    }

    private void OnEnable()
    {
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }


    /// <summary>
    /// 写作题
    /// </summary>
    /// <param name="choise"></param>
    public override void Init(ExaminationTopicDate choise)
    {
        base.Init(choise);
        topic = choise;
        inputField.text = "";
        image.transform.gameObject.SetActive(false);
        paragraphText.text = "";
        paragraphText.transform.gameObject.SetActive(false);

        if (gameObjects == null)
        {
            gameObjects = new List<GameObject>();
        }
        for (int i = 0; i < gameObjects.Count; i++)
        {
            Destroy(gameObjects[i]);
        }
        gameObjects.Clear();

        // Passage blocks are cloned beside paragraphText and image, which stay hidden as
        // templates. The clones go into gameObjects, so the next Init destroys them.
        GetExamTitle(choise.single.title, paragraphText, image,ref gameObjects);


        if(inputField)
        {
            // Adds an InputFieldScaler, then sets the first one found on the field to font size 26
            // with a fixed width.
            inputField.gameObject.AddComponent<InputFieldScaler>();
            InputFieldScaler inputFieldScaler = inputField.GetComponent<InputFieldScaler>();
            inputFieldScaler.fontSize = 26;
            inputFieldScaler.fixedWidth = true;
        }
        if (ExaminationManagerBase.Instance.isLookAnswer)
        {
            inputField.interactable = false;
            if (topic.single.userAnswers != null)
            {
                inputField.text = Tools.GetExamTitle(topic.single.userAnswers);
            }
            if (topic.single.answers != null && topic.single.answers.Count > 0)
            {
                string ss = Tools.GetExamTitle(topic.single.answers);
                if (!string.IsNullOrEmpty(ss.Trim()))
                {
                    // The reference answer is written before examinationChoiseProblemBase.Init
                    // runs below.
                    examinationChoiseProblemBase.answerText.text = "参考答案: " + ss;
                }
            }
        }

        examinationChoiseProblemBase.Init(choise.single, 0, true, this);
        inputField.transform.parent.SetAsLastSibling();//保证输入框在最后一位
        StartCoroutine(Tools.UpdateLayout(examinationChoiseProblemBase.transform.parent.parent.GetComponent<RectTransform>()));
    }


    /// <summary>
    /// 输入框回调
    /// </summary>
    public void onInputFieldValueChanged()
    {
        // Any non-blank text replaces the stored answers with one entry, spaces removed. Blank
        // text clears them and marks the topic as not done. isWriting follows the same split.
        if(inputField.text!=null && inputField.text.Trim()!="")
        {
            topic.single.isDo = true;
            if (topic.single.userAnswers != null)
            {
                topic.single.userAnswers.Clear();
            }
            else
            {
                topic.single.userAnswers = new List<string>();
            }
            topic.single.userAnswers.Add(Tools.RemoveSpace(inputField.text));
            ExaminationManager.Get.isWriting = true;
        }    
        else
        {
            topic.single.isDo = false;
            topic.single.userAnswers?.Clear();
            ExaminationManager.Get.isWriting = false;
        }
        
        // Refreshes the input's layout after each change.
        StartCoroutine(Tools.UpdateLayout(rectTransform));
    }
}
