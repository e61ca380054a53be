/*
 * Shows a paragraph-completion problem. A header lists the problem's TEXT and IMG options, and
 * below it one input row is cloned from choiseProblemPrefab for each item and bound through
 * ExamInputOptionBase.Init. Each rebuild first destroys the clones recorded by the previous one in
 * textOptionObjs and inputObjs. The three-argument Init only runs the base setup and builds
 * neither the header nor the rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExamParagraphCompletiongTypeProblemCtrl : ExamProblemBase
{

    /// <summary>
    /// These are templates; their clones are placed under each template's own parent.
    /// </summary>
    public Transform sentenceOptionPrefab;
    public Transform wordOptionPrefab;
    public Transform imageOptionPrefab;
    List<GameObject> inputObjs = new List<GameObject>();
    List<GameObject> textOptionObjs = new List<GameObject>();
    // Start is called before the first frame update

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }


    //初始化
    public override void Init(ProblemType problem)
    {
        //初始化数据
        base.Init(problem);
        InitProblem(problem);

        // The word-option area is hidden on every Init and is not shown anywhere else in this
        // class.
        wordOptionPrefab.parent.gameObject.SetActive(false);

        if (problem != null)
        {
            //初始化头部
            InitTitleOptions(problem.title_options);

            //初始化小题组件
            InitInputs(problem.problem_list);
        }

        //刷新布局
        if (choiseProblemContentRect != null)
        {
            StartCoroutine(Tools.UpdateLayout(choiseProblemContentRect));
        }
    }

    //初始化
    public override void Init(ProblemType problem, ChoiseProblem choise, int index)
    {
        //初始化数据
        base.Init(problem, choise, index);
    }

    //初始化题目
    public override void InitProblem(ProblemType problem)
    {
        base.InitProblem(problem);

    }


    public override void RefreshScene()
    {
        base.RefreshScene();
    }



    /// <summary>
    /// 初始化头部选项
    /// </summary>
    void InitTitleOptions(List<Option> options)
    {
        // Both option areas and their templates are hidden first. An area is shown again only when
        // an option of its type is present, so a problem without image options shows no image
        // area.
        sentenceOptionPrefab.parent.gameObject.SetActive(false);
        sentenceOptionPrefab.gameObject.SetActive(false);
        imageOptionPrefab.parent.gameObject.SetActive(false);
        imageOptionPrefab.gameObject.SetActive(false);

        if (textOptionObjs.Count > 0)
        {
            for (int i = 0; i < textOptionObjs.Count; i++)
            {
                Destroy(textOptionObjs[i]);
            }
            textOptionObjs.Clear();
        }

        if (options != null)
        {
            foreach (Option op in options)
            {
                string s = "";
                // An id such as "A" gives the label prefix "A. "; a null or blank id gives no
                // prefix.
                if (op.id != null && op.id.Trim() != "")
                {
                    s = op.id + ". ";
                }

                // Options whose type is neither "TEXT" nor "IMG" are skipped without a row.
                if (op.type == "TEXT")
                {
                    sentenceOptionPrefab.parent.gameObject.SetActive(true);
                    Transform t = Instantiate(sentenceOptionPrefab, sentenceOptionPrefab.parent);
                    t.GetComponent<Text>().text = s + op.option;
                    t.gameObject.SetActive(true);
                    textOptionObjs.Add(t.gameObject);
                }
                else if (op.type == "IMG")
                {
                    imageOptionPrefab.parent.gameObject.SetActive(true);
                    Transform t1 = Instantiate(imageOptionPrefab, imageOptionPrefab.parent);
                    t1.Find("Text").GetComponent<Text>().text = s;
                    t1.gameObject.SetActive(true);
                    // For image options, the option string is passed as the URL to
                    // WebTools.DownLoadSpriteByUrl, and the sprite it returns is shown.
                    t1.Find("Image").GetComponent<Image>().sprite = WebTools.DownLoadSpriteByUrl(op.option);
                    textOptionObjs.Add(t1.gameObject);
                }

            }

        }
    }
    void InitInputs(List<ChoiseProblem> choises)
    {
        // The template is hidden so that only the bound clones show.
        choiseProblemPrefab.SetActive(false);

        if (inputObjs.Count > 0)
        {
            for (int i = 0; i < inputObjs.Count; i++)
            {
                Destroy(inputObjs[i]);
            }
            inputObjs.Clear();
        }

        if (choises != null)
        {
            for (int i = 0; i < choises.Count; i++)
            {
                //生成obj
                GameObject obj = Instantiate(choiseProblemPrefab, choiseProblemPrefab.transform.parent);

                // The row is bound through the base type, so any ExamInputOptionBase subclass on
                // the template works, such as ExamInputOptionCtrl, with zero-based indices.
                obj.GetComponent<ExamInputOptionBase>().Init(choises[i], i);

                obj.SetActive(true);
                inputObjs.Add(obj);
            }
        }

    }
}
