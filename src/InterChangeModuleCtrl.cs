/*
 * Drives the role-play dialogue exercise. Init resets the progress counters and hands the dialogue
 * to InterChangeModule_DialogueCtrl. StartExercise then decides whether to show lines, return to
 * role selection or finish. NextLine scrolls to the current line before PlayAudioAndReadyRecord
 * advances the progress slider or waits out the model audio. Progress lives in
 * InterChangeModuleManager's static fields, which this class reads, advances and clears. On
 * finishing, it averages the speaking scores and either opens the score page or reports to
 * Director and moves on.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InterChangeModuleCtrl : MonoBehaviour
{

    private DialogueObj dialogueObj;
    public DialogueGame dialogueGame;
    public GameObject voiceModule;

    public InterChangeModule_DialogueCtrl interChangeModule_DialogueCtrl;

    public DialogueContent dialogueContent;

    public GameObject changeTip;
    public Image otherImage;
    public Image selfImage;
    public Text otherText;
    public Text selfText;
    public Slider slider;

    public ScorePageCtrl scorePageCtrl;

    public SelectRoleCtrl selectRoleCtrl;

    private void OnEnable()
    {
        // On every enable, the go button is hidden and the mask is shown through the DialogueGame
        // singleton.
        DialogueGame.Get.goButtonObj.SetActive(false);
        DialogueGame.Get.maskImageObj.SetActive(true);
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void Init(DialogueObj dialogue)
    {

        AudioController.Instance.Stop();
        dialogueObj = dialogue;
        changeTip.SetActive(false);
        // A null dialogue leaves the module as it was, apart from stopping audio and hiding the
        // change tip.
        if (dialogueObj != null)
        {
            // Only readCount and the slider restart here. nowLineIndex and the speaker lists are
            // not reset; StartExercise clears them when a pass ends.
            InterChangeModuleManager.readCount = 0;
            slider.value = 0;
            gameObject.SetActive(true);
            interChangeModule_DialogueCtrl.Init(dialogue);
            StartExercise();

        }
    }
    private int nowSpeakerIndex = -1;
    private void StartExercise()
    {
        Debug.Log("开始练习对话");
        // The roles just chosen are merged into readSpeakers without duplicates, so its count
        // tells how many roles have been practised.
        foreach (int num in InterChangeModuleManager.nowSpeakers)
        {
            if (!InterChangeModuleManager.readSpeakers.Contains(num))
            {
                InterChangeModuleManager.readSpeakers.Add(num);
            }
        }

      
        // Fewer practised roles than speakers means more passes remain. E.g. with 2 speakers and
        // one role done, running out of lines returns to role selection for the other role.
        if (InterChangeModuleManager.readSpeakers.Count < dialogueObj.speakers.Count)
        {
            if (InterChangeModuleManager.nowLineIndex >= dialogueObj.lines.Count)
            {

                InterChangeModuleManager.nowSpeakers.Clear();
                InterChangeModuleManager.nowLineIndex = 0;

                this.gameObject.SetActive(false);
                selectRoleCtrl.gameObject.SetActive(true);
                return;
            }
            SetDialogueContent();
        }
        else
        {
            // Every role has now been practised. An index above 0 means the final pass has just
            // run out of lines, so the exercise ends; at 0 a pass is just starting and its first
            // line is shown.
            if (InterChangeModuleManager.nowLineIndex > 0)
            {
                Debug.Log("EndGame");
                interChangeModule_DialogueCtrl.ResetPos();
                InterChangeModuleManager.nowSpeakers.Clear();
                InterChangeModuleManager.nowLineIndex = 0;

                InterChangeModuleManager.readSpeakers.Clear();
                InterChangeModuleManager.dialogueTF = null;
                InterChangeModuleManager.readCount = 0;
                DialogueGame.Get.isInterChangeModule = false;
                slider.value = 0;
                float score = 0;
                // Negative speaking scores are left out of the sum, but the average below still
                // divides by the full count; e.g. 80, -1 and 60 sum to 140 and give 46. Each
                // line's total averages its listening, reading and raw speaking scores, truncated.
                for (int i = 0; i < dialogueGame.element.listSpeakingScore.Count; i++)
                {
                    if (dialogueGame.element.listSpeakingScore[i] >= 0)
                    {
                        score += dialogueGame.element.listSpeakingScore[i];
                    }
                    dialogueGame.element.listTotalScore[i] = (int)((dialogueGame.element.listListeningScore[i] + dialogueGame.element.listReadingScore[i] + dialogueGame.element.listSpeakingScore[i]) / 3.0f);
                }
                dialogueGame.element.speakingScore = (int)(score / dialogueGame.element.listSpeakingScore.Count);
                dialogueGame.element.attemptSpeaking++;
                // For BBC courses the score page is shown; for other courses the score is reported
                // straight to Director, which then advances to the next element.
                if (Data.courseObj.courseid == "BBC")
                {
                   
                    scorePageCtrl.Init();
                }
                else
                {
                    Director.SpeakEvaluate((int)Director.element.speakingScore);
                    Director.NextElement();
                }
            
            }
            else
            {
                Debug.Log("4");
                SetDialogueContent();
            }
        }
    }

    private void SetDialogueContent()
    {
        //每次都重新构造一次
        interChangeModule_DialogueCtrl.SetDialogueContent();
        // Once the items have been rebuilt for the current roles, the line at the stored index is
        // shown.
        NextLine();

    }

    public void NextLine()
    {
        // Running past the last line hands control back to StartExercise, which either returns to
        // role selection or ends the exercise.
        if (InterChangeModuleManager.nowLineIndex >= dialogueObj.lines.Count)
        {
            StartExercise();
            return;
        }
    

        interChangeModule_DialogueCtrl.GetNowDialogue(InterChangeModuleManager.nowLineIndex, () =>
        {
           
            StartCoroutine(PlayAudioAndReadyRecord());
            // The index advances only in the scroll's callback, after the line is shown, so it
            // names the next line to show. Director.paragraphIdx is kept in step with it.
            InterChangeModuleManager.nowLineIndex++;
            Director.paragraphIdx = InterChangeModuleManager.nowLineIndex;
            StartCoroutine(Tools.UpdateLayout(interChangeModule_DialogueCtrl.GetComponent<RectTransform>()));
        });
    }

    private IEnumerator PlayAudioAndReadyRecord()
    {
       
        // The line to work on comes from the shared dialogueTF, which GetNowDialogue has just set.
        DialogueContent dialgoueContent = InterChangeModuleManager.dialogueTF.GetComponent<DialogueContent>();

        if (dialgoueContent.IsNeedRecord())//如果是需要读的
        {
           
            InterChangeModuleManager.readCount++;
            // The slider shows how far the learner has got; e.g. the 3rd of 4 lines to speak sets
            // it to 0.75.
            slider.value = (float)InterChangeModuleManager.readCount / interChangeModule_DialogueCtrl.GetSpeakCount();
        }
        else//非需要读的,也就是机器读然后开始录音
        {
            AudioClip clip = dialgoueContent.GetModleClip();
            if (clip != null)
            {
                // For a line the learner does not speak, the coroutine waits for the length of the
                // model clip.
                yield return new WaitForSeconds(clip.length);
            }
            else
            {
                Debug.Log("audioclip is null");
            }
        }
    }

}
