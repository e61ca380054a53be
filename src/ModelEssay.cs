/*
 * Runs a model-essay exercise in two stages: the player first puts the paragraph's sentences back
 * in order in sortPane, then reads them aloud one by one in basePanel. Start chains StartGame,
 * LoadQuestion and Init, which loads the current element's paragraph and shows it whole. FlagDone
 * passes the sort result to sortPane. Text clicks and score callbacks go only to whichever pane is
 * active.
 */
using TMPro;
using UnityEngine;

public class ModelEssay : GameModule
{
    public ModelEssay_SortPane sortPane;
    public ModelEssay_BasePanel basePanel;
    public TextMeshProUGUI titleText;

    public TextMeshProUGUI paragraphText;

    private int wordLength;

    public override void Start()
    {

        base.Start();
        gameTopBar.SetTitle("范文");
        StartGame();
    }

    public override void Update()
    {
        base.Update();
    }

    public override void StartGame()
    {

        base.StartGame();
        LoadQuestion();
    }

    public override void EndGame()
    {
        Director.NextElement();
    }

    public override void LoadQuestion()
    {
        base.LoadQuestion();

        Init();
    }

    private void Init()
    {
        clearBlocker.SetActive(false);
        basePanel.gameObject.SetActive(false);
        // The paragraph is found by the element's index and handed to sortPane before the display
        // text is built.
        paragraph = Data.runData.paragraphDict[element.index];
        sortPane.Init(paragraph);
        string allText = string.Empty;
        foreach (string str in paragraph.sentences)
        {
            // A sentence holding a tab is the title: it goes to titleText with the tab removed and
            // is left out of the body.
            if (str.Contains("\t"))
            {
                titleText.text = str.Replace("\t", "");
                continue;
            }
            // Line breaks are doubled and each literal \p marker becomes a blank line plus a
            // five-space indent, so A\pB shows as A, an empty line, then an indented B.
            allText += str.Replace("\n", "\n\n").Replace(@"\p", "\n\n     ");
        }
        paragraphText.text = allText;

        StartCoroutine(Tools.UpdateLayout(paragraphText.transform.parent.GetComponent<RectTransform>(), null));


    }

    public override void onTimeEnd()
    {
        base.onTimeEnd();
        onOkButtonClicked();
    }

    public override void onOkButtonClicked()
    {
        base.onOkButtonClicked();
    }

    public override void onNextButtonClicked()
    {
        // The answer is marked not correct before the base handler runs, so skipping never counts
        // as a correct answer.
        answerIsCorrect = false;
        base.onNextButtonClicked();
    }

    private void ShowWrongGroup(bool show)
    {
        clearBlocker.SetActive(show);
        nextButton.SetActive(show);
    }

    public override void FlagDone()
    {
        base.FlagDone();
        clearBlocker.SetActive(false);

        // Only the sort stage reacts here, because onOkCallBack either opens the reading stage or
        // resets the sort.
        if (sortPane.gameObject.activeSelf)
        {
            sortPane.onOkCallBack();
        }
    }

    public override void onPauseButtonClicked()
    {
        base.onPauseButtonClicked();
    }

    public override void onContinueButtonClicked()
    {
        base.onContinueButtonClicked();
    }

    public override void onCorrectAnswer()
    {
        base.onCorrectAnswer();
    }

    public override void onWrongAnswer()
    {
        base.onWrongAnswer();
    }

    public override void onResultsGot()
    {
        base.onResultsGot();
    }

    public override void onTextClicked(string pId, string pLink, Vector3 pVector3)
    {
        base.onTextClicked(pId, pLink, pVector3);

        if (sortPane.gameObject.activeSelf)
        {
            sortPane.onTextClicked(pId, pLink, pVector3);
        }
    }

    public override void Callback()
    {
        base.Callback();

        if (basePanel.gameObject.activeSelf)
        {
            basePanel.Callback();
        }
    }
}
