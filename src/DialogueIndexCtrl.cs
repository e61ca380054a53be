/*
 * Steps through a dialogue's lines in a caller-supplied order, keeping one position
 * (dialogueIndex) that the back, forward and jump methods move and that the label, audio and
 * button methods read. InitDialogue must run first: it stores the dialogue and the order list,
 * loads the clip list, and resets the position to -1, before any line. Each move returns the line
 * and its speaker's name through out parameters, then redraws the counter label and both buttons.
 * A position counts steps through the order list, and the entry at that step picks the real line,
 * clip and speaker.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DialogueIndexCtrl : MonoBehaviour
{
    private DialogueObj dialogueObj;
    private List<AudioClip> audioClips;

    public int dialogueIndex;
    private int dialogueCount;
    private List<int> dialogueIndexSortLit;
    public Text indexText;
    public Button lastButton;
    public Button nextButton;
    public void InitDialogue(DialogueObj dialogue, List<int> indexSort)
    {
        dialogueObj = dialogue;
        dialogueIndex = -1;
        dialogueCount = dialogueObj.lines.Count;
        dialogueIndexSortLit = indexSort;

        GetAudioClips();
        SetIndexText();
        SetButtonState();
    }

    private void GetAudioClips()
    {
        // The course version decides which loader fills the clip list; both are asked for this
        // dialogue's id from 0 up to its line count.
        if (!Constants.oldCouresrList.Contains(Data.courseObj.chosenversion))
        {
            audioClips = LoadAudioSources.loadBBCEssayAudioList(dialogueObj.id,0, dialogueObj.lines.Count);
        }
        else
        {
            audioClips = LoadAudioSources.loadEssayAudioList(dialogueObj.id, 0, dialogueObj.lines.Count);
        }
    }
    /// <param name="dialogueLine">上一站对话文本</param>
    /// <param name="dialogueRole">上一站对话人物</param>
    public bool LastDialogueLine(out string dialogueLine, out string dialogueRole)
    {
        dialogueLine = "";
        dialogueRole = "";
        // The result is true unless the position was already 0, and the position then clamps at 0,
        // so a back press on the first step reloads that line; from the initial -1 it also lands
        // on 0.
        bool tempState = dialogueIndex != 0;
        dialogueIndex = Mathf.Max(dialogueIndex - 1, 0);

        dialogueLine = dialogueObj.lines[dialogueIndexSortLit[dialogueIndex]].line;

        dialogueRole = dialogueObj.speakers[dialogueObj.lines[dialogueIndexSortLit[dialogueIndex]].s];
        SetIndexText();
        SetButtonState();
        return tempState;

    }
    /// <param name="dialogueLine">下一站对话文本</param>
    /// <param name="dialogueRole">下一站对话人物</param>
    public bool NextDialogueLine(out string dialogueLine, out string dialogueRole)
    {
        dialogueLine = "";
        dialogueRole = "";
        // The result is false only when the position is already on the last step, and the position
        // then clamps at dialogueCount - 1; from the initial -1 the first call lands on step 0 and
        // returns true.
        bool tempState = (dialogueIndex + 1 == dialogueObj.lines.Count) ? false : true;
        dialogueIndex = Mathf.Min(dialogueIndex + 1, dialogueCount - 1);

        dialogueLine = dialogueObj.lines[dialogueIndexSortLit[dialogueIndex]].line;

        dialogueRole = dialogueObj.speakers[dialogueObj.lines[dialogueIndexSortLit[dialogueIndex]].s];
        SetIndexText();
        SetButtonState();
        return tempState;
    }

    public bool GetDialogueLineByIndex(int idx, out string dialogueLine, out string dialogueRole)
    {
        dialogueLine = "";
        dialogueRole = "";
        // The bounds result is worked out before indexing, and an idx past the last line returns
        // false without moving the index.
        bool tempState =dialogueObj.lines.Count > idx;
        if (!tempState)
        {
            return false;
        }
        dialogueIndex = idx;
        dialogueLine = dialogueObj.lines[dialogueIndexSortLit[dialogueIndex]].line;

        dialogueRole = dialogueObj.speakers[dialogueObj.lines[dialogueIndexSortLit[dialogueIndex]].s];
        SetIndexText();
        SetButtonState();
        return tempState;
    }

    public int GetLineIndex()
    {
        // Turns the current step into the real line index through the order list, e.g. order [2,
        // 0, 1] at step 0 gives 2.
        return dialogueIndexSortLit[dialogueIndex];
    }
    private void SetIndexText()
    {
        // Shows the 1-based step over the total with the step number in green, e.g. step 2 of 5
        // shows 3/5, and right after InitDialogue it shows 0/5.
        indexText.text = "<color=#4BC553>" + (dialogueIndex + 1) + "</color>/" + dialogueCount;
    }

    public bool GetAudioClip(out AudioClip audioClip)
    {
        audioClip = null;
        bool tempState = false;

        if (audioClips == null || audioClips.Count <= 0)
        {
            tempState = false;
        }
        else if (audioClips.Count > dialogueIndex)
        {
            tempState = true;
            // The clip is picked by the real line index, as the line text is, not by the step
            // number.
            audioClip = audioClips[dialogueIndexSortLit[dialogueIndex]];
        }
        return tempState;
        
    }

    private void SetButtonState()
    {
        // Back is disabled only on step 0 and next only on the last step.
        lastButton.interactable = dialogueIndex == 0 ? false : true;
        nextButton.interactable = dialogueIndex + 1 == dialogueObj.lines.Count ? false : true;
    }
    public void SetButtonState_Recording(bool b )
    {
        // Same rule as SetButtonState, ANDed with b, so passing false disables both buttons
        // whatever the position.
        lastButton.interactable = dialogueIndex == 0 ? false & b : true & b;
        nextButton.interactable = dialogueIndex + 1 == dialogueObj.lines.Count ? false & b : true & b;
    }

    public void SetButtonState(string buttonName, bool b)
    {
        // Only "last" and "next" are recognised; any other name changes neither button.
        switch (buttonName)
        {
            case "last":
                lastButton.interactable = dialogueIndex == 0 ? false & b : true & b;
                break;
            case "next":
                nextButton.interactable = dialogueIndex + 1 == dialogueObj.lines.Count ? false & b : true & b;
                break;
            default:
                break;
        }
    }

}
