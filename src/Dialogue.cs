/*
 * Builds a scrollable list of dialogue lines. Init stores the dialogue and creates one
 * DialogueContent row per line from a hidden template, each row paired with its audio clip. It
 * registers every clip with DialogueScoreCtrl and makes the first row DialogueGame's current
 * content. OnEnable restores the first row as current, scrolls back to the top and resets
 * DialogueGame's go button, mask and interchange flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dialogue : MonoBehaviour
{

    public Transform dialoguePrefab;

    List<DialogueContent> dialogueContents = new List<DialogueContent>();
    DialogueObj dialogueObj;
    string className;

    void OnEnable()
    {
        if (dialogueContents.Count > 0)
        {
            DialogueGame.Get.DialogueContent = dialogueContents[0];
        }
        // The ScrollRect is taken from the grandparent; a scrollbar value of 1 is the top.
        transform.parent.parent.GetComponent<UnityEngine.UI.ScrollRect>().verticalScrollbar.value = 1.0f;
        DialogueGame.Get.goButtonObj.SetActive(true);
        DialogueGame.Get.maskImageObj.SetActive(false);
        DialogueGame.Get.isInterChangeModule = false;
    }

    // Use this for initialization
    void Start()
    {

    }

    public void Init(DialogueObj dia)
    {
        dialogueObj = dia;
        className = Data.courseObj.courseid;
        CreateDialogueLines();
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }

    void CreateDialogueLines()
    {
        // The template stays hidden; only its clones are shown.
        dialoguePrefab.gameObject.SetActive(false);
        List<AudioClip> audioList = LoadAudioclips();
        // audioList is indexed per line, so the loader must return at least lines.Count clips.
        for (int i = 0; i < dialogueObj.lines.Count; i++)
        {
            Transform go = Instantiate(dialoguePrefab, transform);
            go.GetComponent<DialogueContent>().Init(dialogueObj, i, audioList[i], false, true);
            DialogueScoreCtrl.AddSentenceAudio(i, audioList[i], audioList[i].name);
            dialogueContents.Add(go.GetComponent<DialogueContent>());
            if (i == 0)
            {
                DialogueGame.Get.DialogueContent = go.GetComponent<DialogueContent>();
            }
        }
    }

    List<AudioClip> LoadAudioclips()
    {
        List<AudioClip> audioClips;
        // Courses whose chosen version is in the old-course list use the other loader; both
        // receive the dialogue id, 0 and the line count.
        bool oldcourse = Constants.oldCouresrList.Contains(Data.courseObj.chosenversion);
        if (!oldcourse)  
        {
            audioClips = LoadAudioSources.loadBBCEssayAudioList(dialogueObj.id, 0, dialogueObj.lines.Count);
           
        }
        else 
        {
            audioClips = LoadAudioSources.loadEssayAudioList(dialogueObj.id, 0, dialogueObj.lines.Count);
        }
        return audioClips;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
