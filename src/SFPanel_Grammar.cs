/*
 * Runs the speaking step for SC, SF and SS items. Init must be called first with the owning
 * Grammar: it shows the item text, collects the SC choices, resets the buttons and hands record
 * and stop to the voice module. onRecordButtonClicked starts a LIMITED recording over those
 * choices for SC, or a SENTENCE recording of A otherwise. Callback, reached through
 * Grammar.Callback, reads the Chivox results and moves the lesson on through grammar.NextExplain.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class SFPanel_Grammar : MonoBehaviour
{
    public GameObject recordButton;
    public GameObject stopButton;
    public TextMeshProUGUI titText;
    public TextMeshProUGUI topicText;
    public GameObject nextButton;

    private Grammar grammar;

    private List<string> listSentence;
    // Start is called before the first frame update
    private void Start()
    {
    }

    public void Init(Grammar pGrammar)
    {
        grammar = pGrammar;

        titText.text = "";
        topicText.text = grammar.explainItem.content.Trim();
        if (grammar.explainItem.type == ExplainType.SC.ToString())
        {
            // Choices are kept trimmed in A to D order, and blank ones are dropped.
            listSentence = new List<string>();
            if (grammar.explainItem.A.Trim() != "")
            {
                listSentence.Add(grammar.explainItem.A.Trim());
            }

            if (grammar.explainItem.B.Trim() != "")
            {
                listSentence.Add(grammar.explainItem.B.Trim());
            }

            if (grammar.explainItem.C.Trim() != "")
            {
                listSentence.Add(grammar.explainItem.C.Trim());
            }

            if (grammar.explainItem.D.Trim() != "")
            {
                listSentence.Add(grammar.explainItem.D.Trim());
            }
        }

        recordButton.SetActive(true);
        stopButton.SetActive(false);
        nextButton.SetActive(false);
        CoreEngine.Get.voiceModule.recordButton = recordButton;
        CoreEngine.Get.voiceModule.stopButton = stopButton;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void onRecordButtonClicked()
    {
        titText.text = "";
        if (nextButton.active)
        {
            nextButton.SetActive(false);
        }
        if (grammar.explainItem.type == ExplainType.SC.ToString())
        {
            CoreEngine.Get.voiceModule.onRecordButtonClicked(AILayer.AiEngine.RecordType.LIMITED, listSentence);
        }
        else
        {
            // For SF and SS the target sentence is the trimmed A, which is also written to
            // Chivox.SentText before recording starts.
            Chivox.SentText = grammar.explainItem.A.Trim();
            CoreEngine.Get.voiceModule.onRecordButtonClicked(AILayer.AiEngine.RecordType.SENTENCE,
                grammar.explainItem.A.Trim());
        }
    }

    public void Callback()
    {
        // A grade of zero only asks for another attempt and does not move the lesson.
        if (Chivox.WordGrade == 0)
        {
            titText.text = "Try again";
        }
        else
        {
            if (grammar.explainItem.type == ExplainType.SF.ToString())
            {
                // SF branches on the integer in B: a grade at or below it goes to BP, and a grade
                // above it goes to AP. With B = "60", a grade of 60 goes to BP and 61 goes to AP.
                if (Chivox.WordGrade <= Int32.Parse(grammar.explainItem.B))
                {
                    grammar.NextExplain(grammar.explainItem.BP);
                }
                else
                {
                    grammar.NextExplain(grammar.explainItem.AP);
                }
            }
            else if (grammar.explainItem.type == ExplainType.SS.ToString())
            {
                // SS does not navigate here. Each scored character from a copy of Chivox.Charalist
                // is rendered through Tools.SetTextClor into the topic text, and the next button
                // then waits for onNextButton.
                List<WordBankData.WordBankObj.CharaObj> list =
                    new List<WordBankData.WordBankObj.CharaObj>(Chivox.Charalist);

                string str = "";
                for (int i = 0; i < list.Count; i++)
                {
                    str += Tools.SetTextClor(list[i].chara, list[i].score);
                }

                topicText.text = str;
                nextButton.SetActive(true);
            }
            else if (grammar.explainItem.type == ExplainType.SC.ToString())
            {
                Debug.Log(Chivox.SentRec);
                int i = Chivox.ChooseSentence();
                // An index of -1 asks for another attempt; 0 to 3 map to AP to DP.
                if (i == -1)
                {
                    titText.text = "Try again";
                    return;
                }

                switch (i)
                {
                    case 0:
                        grammar.NextExplain(grammar.explainItem.AP);
                        break;
                    case 1:
                        grammar.NextExplain(grammar.explainItem.BP);
                        break;
                    case 2:
                        grammar.NextExplain(grammar.explainItem.CP);
                        break;
                    case 3:
                        grammar.NextExplain(grammar.explainItem.DP);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Uses the same threshold rule as the SF branch of Callback, applied after an SS result has
    /// been shown.
    /// </summary>
    public void onNextButton()
    {
        if (Chivox.WordGrade <= Int32.Parse(grammar.explainItem.B))
        {
            grammar.NextExplain(grammar.explainItem.BP);
        }
        else
        {
            grammar.NextExplain(grammar.explainItem.AP);
        }
    }
}
