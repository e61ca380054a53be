/*
 * Builds and scrolls the list of dialogue lines for the role-play exercise. SetDialogueContent
 * replaces every line item with fresh clones, loads each line's audio and marks the lines that the
 * current speakers say. GetNowDialogue scrolls via MoveUp, then records the item at the given
 * index as the current line in InterChangeModuleManager and DialogueGame before running its
 * callback. Init must run first, because it sets the dialogue and caches the RectTransform.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InterChangeModule_DialogueCtrl : MonoBehaviour
{
    public Transform dialogueItemPrefab;
    private List<GameObject> dialogueItemObjs = new List<GameObject>();
    private Vector3 beginVector3;
    private DialogueObj dialogueObj;
    private RectTransform rectTransform;
    private int speakCount;
    void Start()
    {

    }

    void Update()
    {
    }

    public void Init(DialogueObj dialogue)
    {
      
        dialogueObj = dialogue;
        rectTransform = GetComponent<RectTransform>();

        // Init hides the list; SetDialogueContent shows it again once the items exist.
        gameObject.SetActive(false);

        dialogueItemPrefab.gameObject.SetActive(false);
    }

    public void ResetPos()
    {
        // Snaps the list back to y 0 at once, keeping x and z. It uses the rectTransform cached by
        // Init, so Init must already have run.
        transform.GetComponent<RectTransform>().localPosition = new Vector3(rectTransform.localPosition.x, 0, rectTransform.localPosition.z);
    }

    /// <summary>
    /// Tweens the list to beginVector3.y over one second, then runs the callback. A call with no
    /// arguments binds to the parameterless overload above, not to this one.
    /// </summary>
    public void ResetPos(Action action = null)
    {

        Sequence sq = DOTween.Sequence();
        sq.Append(rectTransform.DOLocalMoveY(beginVector3.y, 1.0f));
        sq.AppendCallback(() =>
        {
            if (action != null)
            {
                action();
            }
        });
    }

    public void SetDialogueContent()
    {
      
        //先清除当前的对话
        if (dialogueItemObjs != null)
        {
            for (int i = 0; i < dialogueItemObjs.Count; i++)
            {
                Destroy(dialogueItemObjs[i]);
            }
            dialogueItemObjs.Clear();
        }

        if (dialogueObj != null)
        {
            speakCount = 0;
            List<AudioClip> clips;
            // Course versions not in Constants.oldCouresrList load the BBC audio set. Both loaders
            // take the dialogue id and the full line range, and the clips are indexed by line
            // number.
            if (!Constants.oldCouresrList.Contains(Data.courseObj.chosenversion))
            {
                clips = LoadAudioSources.loadBBCEssayAudioList(dialogueObj.id, 0, dialogueObj.lines.Count);
            }
            else
            {
                clips = LoadAudioSources.loadEssayAudioList(dialogueObj.id, 0, dialogueObj.lines.Count);

            }
            foreach (Lines item in dialogueObj.lines)
            {

                Transform dialogueItem = Instantiate(dialogueItemPrefab, dialogueItemPrefab.parent);
                dialogueItem.gameObject.SetActive(true);
                // Each item receives its line index, its clip and whether a current speaker says
                // it. speakCount counts those spoken lines for the progress slider.
                dialogueItem.GetComponent<DialogueContent>().Init(dialogueObj, dialogueObj.lines.IndexOf(item),clips[dialogueObj.lines.IndexOf(item)],InterChangeModuleManager.nowSpeakers.Contains(item.s),false);
           
                if (InterChangeModuleManager.nowSpeakers.Contains(item.s))
                    speakCount++;
                dialogueItemObjs.Add(dialogueItem.gameObject);
            }


        }
        gameObject.SetActive(true);
        StartCoroutine( Tools.UpdateLayout(GetComponent<RectTransform>()));
    }

    public int GetSpeakCount()
    {
        
        return speakCount;
    }


    public void MoveUp(Action action = null)
    {
        Sequence sq = DOTween.Sequence();
        // With no current line, or at index 0, the list snaps back to the top, and at index 1 it
        // stays where it is. From index 2 on, it rises over 1.5 seconds by the height of the item
        // two back plus the layout spacing; e.g. at index 3, with item 1 at 80 high and spacing
        // 20, it moves up 100.
        if (InterChangeModuleManager.dialogueTF != null && InterChangeModuleManager.nowLineIndex != 0)
        {
            if (InterChangeModuleManager.nowLineIndex > 1)
            {
                Debug.Log("【移动高度索引】" + (InterChangeModuleManager.nowLineIndex - 2) + ": " + dialogueItemObjs[InterChangeModuleManager.nowLineIndex - 2].GetComponent<RectTransform>().sizeDelta.y);

                //这里还要加上spaceing的值
                sq.Append(rectTransform.DOLocalMoveY(transform.localPosition.y + dialogueItemObjs[InterChangeModuleManager.nowLineIndex - 2].GetComponent<RectTransform>().sizeDelta.y + GetComponent<VerticalLayoutGroup>().spacing, 1.5f));
            }

        }
        else
        {
            ResetPos();
        }


        // The callback is appended to the sequence, so it runs once any scroll tween has finished.
        sq.AppendCallback(()=> {
            if (action != null)
            {
                action();
            }
        });
    }

    public void GetNowDialogue(int index,Action action=null)
    {

        MoveUp(()=> {
            // If no items have been built, the current line stays unchanged but the callback still
            // runs.
            if (dialogueItemObjs.Count != 0)
            {
                // An index beyond the item list would throw here, so callers must keep it below
                // the line count.
                InterChangeModuleManager.dialogueTF = dialogueItemObjs[index].transform;

                Debug.Log("<color=white>当前对话索引：" + index + "</color>");

                DialogueContent dialogueContent = dialogueItemObjs[index].GetComponent<DialogueContent>();
                DialogueGame.Get.DialogueContent = dialogueContent;
            }
           
            if (action != null)
            {
                action();
            }

        });
    }
}
