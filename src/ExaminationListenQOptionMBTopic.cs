/*
 * Builds the shared part of a listening topic and then one answer row per sub-question. Init
 * destroys objects left by an earlier call and renders the passage title through the base
 * GetExamTitle. It renders the options either as one text block or as image tiles, then clones the
 * hidden row template once per entry in complex.questions. Each clone is initialised with the same
 * complex data, its index and this topic. The topic audio button is set up last, and the lists of
 * created objects are kept so the next Init can destroy them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExaminationListenQOptionMBTopic : ExaminationTopicBase
{
    /// <summary>
    /// When true, each option id is parsed as an integer and shown as a letter label; ids must then
    /// be numeric or int.Parse throws.
    /// </summary>
    public bool isID = true;

    public ExaminationChoiseProblemBase examinationChoiseProblemBase;

    public GameObject imageOption;

    public ExaminationListenButtonCtrl buttonCtrl;


    public TextMeshProUGUI paragraphText;

    public TextMeshProUGUI analyzesText;
    public Image image;






    /// <summary>
    /// Objects created by Init, kept between calls so that the next Init can destroy them before
    /// rebuilding.
    /// </summary>
    private List<ExaminationChoiseProblemBase> choiseProblemBasesList;
    private List<GameObject> imageOptionList;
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

    public override void Init(ExaminationTopicDate choise)
    {
        base.Init(choise);
        topic = choise;
        // Templates stay hidden, and only their clones are shown.
        examinationChoiseProblemBase.gameObject.SetActive(false);
        if (image != null)
        {
            image.gameObject.SetActive(false);
        }

        if (gameObjects == null)
        {
            gameObjects = new List<GameObject>();
        }
        for (int i = 0; i < gameObjects.Count; i++)
        {
            Destroy(gameObjects[i]);
        }
        gameObjects.Clear();

        if (paragraphText != null)
        {
           
            paragraphText.gameObject.SetActive(false);
            // gameObjects is passed by ref, so GetExamTitle may add to or replace the list that
            // the next Init destroys.
            GetExamTitle(choise.complex.title, paragraphText, image, ref gameObjects);
        }
        imageOption.SetActive(false);
        if (imageOptionList != null)
        {
            for (int i = 0; i < imageOptionList.Count; i++)
            {
                Destroy(imageOptionList[i]);
            }
            imageOptionList.Clear();
        }
        if (topic.complex.options != null)
        {
            // optionsType is compared with the enum names TXT and IMG; any other value renders no
            // options.
            if (topic.complex.optionsType.Equals(ExaminationChoosePBaseTopic.OptionsType.TXT.ToString()))
            {
                // Text options go into one clone of the paragraph text, one option per line, each
                // prefixed by its Tools.IntToLetter label when isID is set; the final newline is
                // trimmed off.
                TextMeshProUGUI go = Instantiate(paragraphText, paragraphText.transform.parent);
                go.gameObject.SetActive(true);

                gameObjects.Add(go.gameObject);
                foreach (var item in topic.complex.options)
                {
                    if (isID)
                    {
                        go.text += Tools.IntToLetter(int.Parse(item.id), true) + ".";
                    }
                    go.text += item.op + "\n";
                }
                go.text = go.text.Trim();
            }
            else if (topic.complex.optionsType.Equals(ExaminationChoosePBaseTopic.OptionsType.IMG.ToString()))
            {
                if (imageOptionList == null)
                {
                    imageOptionList = new List<GameObject>();
                }
                for (int i = 0; i < imageOptionList.Count; i++)
                {
                    Destroy(imageOptionList[i]);
                }
                imageOptionList.Clear();
                foreach (var item in topic.complex.options)
                {
                    // Each image option gets its own tile, labelled with its letter (or blank) and
                    // showing a sprite decoded from the base64 op string.
                    var go = Instantiate(imageOption, imageOption.transform.parent);
                    imageOptionList.Add(go);
                    if (isID)
                    {
                        go.GetComponentInChildren<TextMeshProUGUI>().text = Tools.IntToLetter(int.Parse(item.id), true);
                    }
                    else
                    {
                        go.GetComponentInChildren<TextMeshProUGUI>().text = "";
                    }
                    go.SetActive(true);
                    SetSprite(go.GetComponentInChildren<Image>(), Tools.Base64StringToSprite(item.op));
                }
                StartCoroutine(Tools.UpdateLayout(imageOption.transform.parent.GetComponent<RectTransform>()));
            }
        }

        StartCoroutine(Tools.UpdateLayout(buttonCtrl.transform.parent.GetComponent<RectTransform>()));
       
        if (choiseProblemBasesList == null)
        {
            choiseProblemBasesList = new List<ExaminationChoiseProblemBase>();
        }
        for (int i = 0; i < choiseProblemBasesList.Count; i++)
        {
            Destroy(choiseProblemBasesList[i].gameObject);
        }
        choiseProblemBasesList.Clear();
        // Every row receives the whole complex object plus its index, so rows read and write their
        // own entry in the shared questions list.
        for (int i = 0; i < choise.complex.questions.Count; i++)
        {
            ExaminationChoiseProblemBase examinationCPro = Instantiate(examinationChoiseProblemBase, examinationChoiseProblemBase.transform.parent);
            choiseProblemBasesList.Add(examinationCPro);
            examinationCPro.gameObject.SetActive(true);
            examinationCPro.Init(choise.complex, i, true, this);
        }
        StartCoroutine(Tools.UpdateLayout(examinationChoiseProblemBase.transform.parent.parent.GetComponent<RectTransform>()));
        if (buttonCtrl)
        {
            buttonCtrl.gameObject.SetActive(false);
            // The topic audio button is shown only for a non-null, non-empty listeningAudio;
            // unlike the rows, whitespace is not trimmed here.
            if (choise.complex.listeningAudio != null && choise.complex.listeningAudio != "")
            {
                buttonCtrl.gameObject.SetActive(true);
                buttonCtrl.Init(ExaminationManager.Get.GetAudioClipByID(choise.complex.listeningAudio));
            }
        }
    }
    /// <summary>
    /// Fits the sprite into the image rect while keeping the texture's aspect ratio: a wide texture
    /// keeps the rect width and a tall one keeps the height. A 400x200 texture gives a ratio of 2,
    /// so a rect 300 wide becomes 150 high; a 100x200 texture gives 0.5, so a rect 200 high becomes
    /// 100 wide.
    /// </summary>
    private void SetSprite(Image img, Sprite sprite)
    {
        var rect = img.GetComponent<RectTransform>();
        float h = (float)(sprite.texture.width) / (float)(sprite.texture.height);
        if (h >= 1)
        {
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, rect.sizeDelta.x / h);
        }
        else
        {
            rect.sizeDelta = new Vector2(rect.sizeDelta.y*h, rect.sizeDelta.y);
        }
        img.sprite = sprite;
    }


}
