/*
 * Runs the ordering exercise one group at a time. NextGroup takes the next group from the index
 * controller, records each sentence's correct 1-based position, shuffles and builds one item per
 * sentence, then plays the group's audio. The pointer handlers give clicked items the lowest free
 * order number. The submit button appears only when every number is used and the audio indicator
 * has drained. Submitting grades the items, adds each result under its paragraph index, and moves
 * on. When no groups remain, the accumulated results go to the submit action.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
 using UnityEngine.UI;

 public class ParagraphListening_OperationCtrl : MonoBehaviour
 {
     public ParagraphListeningIndexCtrl indexCtrl;
     public ParagraphListening_SentenceListCtrl sentenceListCtrl;
     public Image audioPlaySign;
     public GameObject submitButtonObj;
     public GameObject clearBlocker;
 
     /// <summary>
     /// Seconds of audio for the group, each clip plus a 0.5 s gap.
     /// </summary>
     private float playTime;
     private ParagraphData.ParagraphObj paragraph;
     public Transform prefabTf;
     private bool isSubmit;
     private System.Action<Dictionary<int, bool>> submitAction;
     private System.Action audioCallback;
     private List<GameObject> sentenceObjs = new List<GameObject>();
     /// <summary>
     /// Key is a sentence's index in the paragraph; value is its correct 1-based position in the
     /// current group.
     /// </summary>
     private Dictionary<int, int> indexContrastDic = new Dictionary<int, int>();
     /// <summary>
     /// Slot i holds i + 1 once order number i + 1 is taken, or -1 while it is free.
     /// </summary>
     private List<int> selfSetIndexList = new List<int>();
     //key-带翻译段落的索引 value-答题的结果  true-对 false-错
     private Dictionary<int,bool> resultDictionary = new Dictionary<int, bool>();
 
     // Start is called before the first frame update
     void Start()
     {
     }
 
     // Update is called once per frame
     void Update()
     {
 
     }
 
     public void Init(ParagraphData.ParagraphObj paragraphObj,System.Action pAudioCallback)
     {
         paragraph = paragraphObj;
         // The group size must be set before indexCtrl.Init, which does the grouping.
         indexCtrl.SetGroupCount(4);
         indexCtrl.Init(paragraphObj);
         prefabTf.gameObject.SetActive(false);
         audioPlaySign.fillAmount = 1;

         // Called after each group's audio has finished playing.
         audioCallback = pAudioCallback;
     }
 
     public void SetSubmitButtonEvent(System.Action<Dictionary<int, bool>> action)
     {
         submitAction = action;
     }
     public void NextGroup()
     {
         isSubmit = false;
         if (indexCtrl.NextParagraph(out List<int> indexList, out string audioName))
         {
             // A full indicator is what lets OutOfOrderSentence start the audio.
             audioPlaySign.fillAmount = 1;
             indexContrastDic.Clear();
             selfSetIndexList.Clear();
             for (int i = 0; i < indexList.Count; i++)
             {
                 // Example: group [4, 5, 6, 7] maps to {4:1, 5:2, 6:3, 7:4}, with four free slots.
                 indexContrastDic.Add(indexList[i], i + 1);
                 selfSetIndexList.Add(-1);
             }
             sentenceListCtrl.Init(indexList.Count);
             OutOfOrderSentence();
         }
         else
         {
             Debug.Log("game over");
             // resultDictionary holds the results of every submitted group, keyed by paragraph
             // index.
             submitAction?.Invoke(resultDictionary);
         }
     }
 
     private void OutOfOrderSentence()
     {
         List<int> key = new List<int>(indexContrastDic.Keys);
         key = Tools.RandomSortList(key);
         Dictionary<int, int> tempDic = new Dictionary<int, int>();
         foreach (int index in key)
         {
             // tempDic is filled in shuffled order; the items are later created by enumerating it.
             tempDic.Add(index, indexContrastDic[index]);
         }
 
         // For each sentence, collects its own correct position plus the positions of any other
         // sentences whose text matches after stripping \p, tabs and newlines and trimming.
         // Identical sentences can therefore sit in either slot. Example: if positions 2 and 4
         // both read "Yes.", both entries hold {2, 4}.
         Dictionary<int, List<int>> dicIndexInGroup = new Dictionary<int, List<int>>();
         foreach (int index in key)
         {
             dicIndexInGroup.Add(index, new List<int>() { indexContrastDic[index] });
             foreach (int index2 in key)
             {
                 if (index2 != index)
                 {
                     if (paragraph.sentences[index2].Replace(@"\p", "").Replace("\t", "").Replace("\n", "").Trim() ==
                         paragraph.sentences[index].Replace(@"\p", "").Replace("\t", "").Replace("\n", "").Trim())
                     {
                         dicIndexInGroup[index].Add(indexContrastDic[index2]);
                     }
                 }
             }
         }
 
         // The old items are destroyed and the mapping is rebuilt in shuffled order as the new
         // items are created.
         indexContrastDic.Clear();
         ClearSentencObjs();
         foreach (KeyValuePair<int, int> pair in tempDic)
         {
             indexContrastDic.Add(pair.Key, pair.Value);
             CreateSentece(pair.Key, pair.Value, dicIndexInGroup[pair.Key]);
         }
         if (audioPlaySign.fillAmount == 1)
         {
             StartCoroutine(PlayAudioClips(indexCtrl.GetAudioClips()));
         }
     }

     /// <summary>
     /// The first pass sums length + 0.5 s over the non-null clips to time the indicator; for
     /// example, clips of 3 s and 5 s give 9 s. The second pass plays each clip and waits the same
     /// amount before the next. When the list is null, nothing plays and the callback is not
     /// called.
     /// </summary>
     private IEnumerator PlayAudioClips(List<AudioClip> audioClips)
     {
         if (audioClips != null)
         {
             playTime = 0;
            foreach (AudioClip audio in audioClips)
            {
                 if(audio == null)
                {
                    continue;
                }
                playTime += audio.length + 0.5f;
            }

            PlayAudioSign(playTime);
             foreach (AudioClip audio in audioClips)
             {
                if (audio == null)
                {
                    continue;
                }

                AudioController.Instance.PlaySound(audio);
                 playTime += audio.length + 0.5f;
                 yield return new WaitForSeconds(audio.length + 0.5f);
            }
            //防止重复播放问题
            Singleton<SpeakListenTimesManager>.Instance.idx -= (audioClips.Count - 1);
            audioCallback();
         }
     }
 
     /// <summary>
     /// Drains the fill linearly to 0 over the audio length, then rechecks whether submit can be
     /// shown.
     /// </summary>
     private void PlayAudioSign(float timeLength)
     {
         Sequence sequence = DOTween.Sequence();
         sequence.SetEase(Ease.Linear);
         sequence.Append(audioPlaySign.DOFillAmount(0, timeLength));
         sequence.AppendCallback(delegate { SetSubmitButton();});
     }
 
     /// <summary>
     /// Each item receives its text, its correct group position, its paragraph index, the positions
     /// accepted for it, and these pointer handlers.
     /// </summary>
     private void CreateSentece(int indexInParagraph, int indexInGroup, List<int> indexListInGroup)
     {
         Transform tf = Instantiate(prefabTf, prefabTf.parent);
         tf.GetComponent<ParagraphListening_OperationItemCtrl>().Init(
             paragraph.sentences[indexInParagraph],
             indexInGroup,
             indexInParagraph,
             indexListInGroup);
         tf.GetComponent<ParagraphListening_OperationItemCtrl>().SetPointerEvents(
             OnPointerEnter, OnPointerExit,OnPointerClick);
         tf.gameObject.SetActive(true);
         sentenceObjs.Add(tf.gameObject);
     }
 
     private void ClearSentencObjs()
     {
         if (sentenceObjs.Count > 0)
         {
             for (int i = 0; i < sentenceObjs.Count; i++)
             {
                 Destroy(sentenceObjs[i]);
             }
             sentenceObjs.Clear();
         }
     }
 
     /// <summary>
     /// Clicking a numbered item frees its number and shows that number as a grey hint. Clicking an
     /// unnumbered item gives it the lowest free number; for example, with 1 and 3 taken it gets 2.
     /// The sentence list then shows, at the item's number, either the item's own sentence or
     /// blank.
     /// </summary>
     public void OnPointerClick(ParagraphListening_OperationItemCtrl operationItemCtrl)
     {
         if (isSubmit) return;
         if (operationItemCtrl.GetIsClick())
         {
             operationItemCtrl.SetIsClick(false);
             // Order numbers are 1-based, so number n lives in slot n - 1.
             selfSetIndexList[operationItemCtrl.GetSelfIndex() - 1] = -1;
             operationItemCtrl.SetPointerEnter(operationItemCtrl.GetSelfIndex());
         }
         else
         {
             if (GetNextIndex(out int nextIndex))
             {
                 operationItemCtrl.SetIsClick(true);
                 operationItemCtrl.SetPointerClick(nextIndex);
                 selfSetIndexList[nextIndex - 1] = nextIndex;
                 SetSubmitButton();
             }
         }
         sentenceListCtrl.SetSort(
             operationItemCtrl.GetSelfIndex(),
             operationItemCtrl.GetIsClick() ? paragraph.sentences[operationItemCtrl.GetRightIndexInParagraph()] : "");
     }
 
     public void OnPointerEnter(ParagraphListening_OperationItemCtrl operationItemCtrl)
     {
         if (isSubmit) return;
         if (operationItemCtrl.GetIsClick())
         {
             return;
         }
         // Previews the number that a click would assign.
         if (GetNextIndex(out int index))
         {
             operationItemCtrl.SetPointerEnter(index);
         }
     }
 
     public void OnPointerExit(ParagraphListening_OperationItemCtrl operationItemCtrl)
     {
         if (isSubmit) return;
         operationItemCtrl.SetPointerExit();
     }
 
     /// <summary>
     /// Returns the lowest free 1-based number, or false when all are taken.
     /// </summary>
     private bool GetNextIndex(out int nextIndex)
     {
         bool hasNextIndex = false;
         nextIndex = -1;
         for (int i = 0; i < this.selfSetIndexList.Count; i++)
         {
             if (this.selfSetIndexList[i] == -1)
             {
                 nextIndex = i + 1;
                 hasNextIndex = true;
                 break;
             }
         }
         return hasNextIndex;
     }
 
     public void OnSubmitButtonClicked()
     {
         if (isSubmit) return;

         Dictionary<int, bool> dictionary = new Dictionary<int, bool>();
         foreach (GameObject obj in sentenceObjs)
         {
             // Submit(true) locks the item and grades it. The list display is keyed by correct
             // group position, while the running results are keyed by paragraph index.
             bool result = obj.GetComponent<ParagraphListening_OperationItemCtrl>().Submit(true);
             dictionary.Add(obj.GetComponent<ParagraphListening_OperationItemCtrl>().GetRightIndexInGroup(), result);
             resultDictionary.Add(
                 obj.GetComponent<ParagraphListening_OperationItemCtrl>().GetRightIndexInParagraph(), result);
         }
         isSubmit = true;
         submitButtonObj.transform.GetChild(0).gameObject.SetActive(false);
         clearBlocker.SetActive(true);
         sentenceListCtrl.SetResult(dictionary, indexCtrl.GetSentences());
         // If another group exists, its new items replace the graded ones; otherwise the submit
         // action receives all results.
         NextGroup();
     }
 
     private void SetSubmitButton()
     {
         bool isComplete = true;
         for (int i = 0; i < selfSetIndexList.Count; i++)
         {
             if (selfSetIndexList[i] == -1)
             {
                 isComplete = false;
                 break;
             }
         }
         // Shows the button only when every slot is filled and the indicator is exactly 0, which
         // is reached only when the drain tween completes.
         submitButtonObj.transform.GetChild(0).gameObject.SetActive(isComplete && audioPlaySign.fillAmount == 0);
     }
 }
