/*
 * Builds a topic made of one shared passage followed by several sub-questions. Init destroys the
 * objects made by the previous call, then renders the passage title through GetExamTitle. It
 * writes the shared options either as text lines or as cloned image rows, and shows the listen
 * button only when an audio id is given. Finally it clones one sub-question control for each entry
 * in complex.questions and initialises it with istype true. The lists gameObjects and
 * choiseProblemBasesList hold everything Init creates, so a repeated Init starts from an empty
 * layout.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class ExaminationReadCQSingleMCTopic : ExaminationTopicBase
{
    public ExaminationChoiseProblemBase examinationChoiseProblemBase;
    public ExaminationChoiseProblemBase examinationChoiseProblemBase_MC;
    public ExaminationListenButtonCtrl buttonCtrl;
    public Image image;
    public TextMeshProUGUI optionsText;
    public TextMeshProUGUI paragraphText;
    public TextMeshProUGUI analyzesText;


    List<ExaminationChoiseProblemBase> choiseProblemBasesList;
    private List<GameObject> gameObjects;


    public override void Start()
    {

    }

    public override void Update()
    {
        base.Update();


    }

    /// <summary>
    /// Each time the topic becomes active, a layout rebuild of its own RectTransform is started as
    /// a coroutine.
    /// </summary>
    private void OnEnable()
    {
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }


    public override void Init(ExaminationTopicDate choise)
    {
        base.Init(choise);
        topic = choise;
        // The passage image, passage text and listen button all start hidden; the audio check
        // further down re-shows the button only when an audio id is present.
        image.transform.gameObject.SetActive(false);
        paragraphText.text = "";
        paragraphText.transform.gameObject.SetActive(false);
        buttonCtrl.gameObject.SetActive(false);


        // Objects created by the previous Init are destroyed and forgotten, so calling Init again
        // for another topic does not stack old passage pieces or option rows.
        if (gameObjects == null)
        {
            gameObjects = new List<GameObject>();
        }
        for (int i = 0; i < gameObjects.Count; i++)
        {
            Destroy(gameObjects[i]);
        }
        gameObjects.Clear();
        GetExamTitle(choise.complex.title, paragraphText, image, ref gameObjects);

        // Moving the analysis text to the last sibling keeps it below any siblings created by the
        // GetExamTitle call just above.
        if (analyzesText)
        {
            analyzesText.transform.SetAsLastSibling();
        }


        // The templates stay hidden and only their clones are shown. When no separate MC template
        // is assigned, the plain template is used for it, so both branches of the question loop
        // clone the same object.
        examinationChoiseProblemBase.gameObject.SetActive(false);
        if (examinationChoiseProblemBase_MC)
        {
            examinationChoiseProblemBase_MC.gameObject.SetActive(false);
        }
        else
        {
            examinationChoiseProblemBase_MC = examinationChoiseProblemBase;
        }





        if (optionsText)
        {
            optionsText.text = "";
            if (topic.complex.options != null)
            {
                // For TXT options, each option becomes one line: the option text, prefixed with a
                // letter from Tools.IntToLetter and a dot when isID is set. int.Parse throws if an
                // id is not numeric.
                if (topic.complex.optionsType == "TXT")
                {
                    foreach (var item in topic.complex.options)
                    {
                        if (isID)
                        {
                            optionsText.text += Tools.IntToLetter(int.Parse(item.id), true) + ".";
                        }
                        optionsText.text += item.op + "\n";
                    }
                }
                else if (topic.complex.optionsType == "IMG")
                {
                    // For IMG options, a container prefab is created under the options text's
                    // parent and tracked in gameObjects. Its first child serves as a row template
                    // that is cloned once per option, labelled from the id, and given a sprite
                    // decoded from the option's Base64 string.
                    var Obj = Instantiate(Resources.Load<GameObject>(Constants.ExaminationTypePrefabPath + "Prefabs/OptionsImageObj"), optionsText.transform.parent);
                    gameObjects.Add(Obj);
                    var shengcheng = Obj.transform.GetChild(0).gameObject;
                    foreach (var item in topic.complex.options)
                    {
                        var ob = Instantiate(shengcheng, shengcheng.transform.parent);
                        ob.SetActive(true);
                        if (isID)
                        {
                            ob.GetComponentInChildren<TextMeshProUGUI>().text = Tools.IntToLetter(int.Parse(item.id), true) + ".";
                        }
                        else
                        {
                            ob.GetComponentInChildren<TextMeshProUGUI>().text = item.id + ".";
                        }
                        Tools.SetSprite(ob.GetComponentInChildren<Image>(), Tools.Base64StringToSprite(item.op));
                    }
                }
            }
            // Trimming removes the newline left after the last text option.
            optionsText.text = optionsText.text.Trim();
        }

        // A null, empty or whitespace-only audio id leaves the listen button hidden.
        if (choise.complex.listeningAudio != null && choise.complex.listeningAudio.Trim() != "")
        {
            buttonCtrl.Init(ExaminationManager.Get.GetAudioClipByID(choise.complex.listeningAudio));
            buttonCtrl.gameObject.SetActive(true);
        }

        if (choiseProblemBasesList == null)
        {
            choiseProblemBasesList = new List<ExaminationChoiseProblemBase>();
        }
        for (int i = 0; i < choiseProblemBasesList.Count; i++)
        {
            Destroy(choiseProblemBasesList[i].gameObject);
        }
        choiseProblemBasesList.Clear();
        // A sub-question with a non-empty title is cloned from the MC template, and one without a
        // title from the plain template. The third Init argument, true, makes the clone read its
        // data from complex.questions[i].
        for (int i = 0; i < choise.complex.questions.Count; i++)
        {
            ExaminationChoiseProblemBase item;
            if (choise.complex.questions[i].title != null && choise.complex.questions[i].title.Count > 0)
            {
                item = Instantiate(examinationChoiseProblemBase_MC, examinationChoiseProblemBase_MC.transform.parent);
            }
            else
            {
                item = Instantiate(examinationChoiseProblemBase, examinationChoiseProblemBase.transform.parent);
            }
            choiseProblemBasesList.Add(item);
            item.gameObject.SetActive(true);
            item.Init(choise.complex, i, true, this);
        }
        // The layout rebuild targets the grandparent of the template, which holds the clones.
        StartCoroutine(Tools.UpdateLayout(examinationChoiseProblemBase.transform.parent.parent.GetComponent<RectTransform>()));
    }


    /// <summary>
    /// When true, option labels are the letters converted from numeric ids. When false, IMG rows
    /// show the raw id, while TXT lines get no prefix at all.
    /// </summary>
    public bool isID = true;
}
