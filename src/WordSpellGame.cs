/*
 * Runs a spelling round for one word: each character gets an answer slot, and each non-blank
 * character gets a shuffled letter tile. Clicking a tile fills the first empty slot and records
 * the slot-to-tile pair in intDic. Clicking a filled slot empties it and makes its tile available
 * again. Once every tile is used, onOkButtonClicked grades through Judge, and EndGame reports time
 * and score to Director. With playButton set the word is heard and the timer starts after its
 * audio. With wordText set, text from the word's record is shown and the timer starts at once.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Linq;
using UnityEngine.Events;

public class WordSpellGame : GameModule
{
    /// <summary>
    /// Slots for non-blank characters only, in word order; Judge and ShowAnswer work on these.
    /// </summary>
    private List<Transform> answerTfs = new List<Transform>();
    /// <summary>
    /// Tiles in shuffled order; a tile whose Image child is active is still available.
    /// </summary>
    private List<Transform> letterTfs = new List<Transform>();
    /// <summary>
    /// Maps a filled slot to the tile that filled it, so emptying the slot can restore that tile.
    /// </summary>
    private Dictionary<Transform, Transform> intDic = new Dictionary<Transform, Transform>();
    public TextMeshProUGUI wordText;
    public Button playButton;
    public GameObject okButton;
    /// <summary>
    /// Set by the first grading; later OK presses no longer score.
    /// </summary>
    public bool isOK;
    public Image image;
    public Transform prefab1;
    public Transform prefab2;
    private float limitTime;
    private float keepTime;
    public Image timerImage;
    public RectTransform imageTf;
    public Transform inTf;
    public Transform outTf;
    public GameObject openButtonObj;
    public GameObject closeButtonObj;
    public AudioClip clickClip;
    public override void Start()
    {
        base.Start();
        ShowWrongGroup(false);
        StartGame();
        gameTopBar.progressSlider.value = 1;
        gameTopBar.progressSlider.gameObject.SetActive(true);
        prefab1.gameObject.SetActive(false);
        prefab2.gameObject.SetActive(false);
    }

    public override void Update()
    {
        base.Update();
        // Enter grades while the next button is hidden and moves on once it is shown.
        if (nextButton.active == false)
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                onOkButtonClicked();
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                onNextButtonClicked();
            }
        }

        if ((Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl)) && playButton != null)
        {
            soundPlayer.PlaySound(BundleData.GetWordAudio(word));
        }
    }
    public override void onTimeEnd()
    {
        base.onTimeEnd();
        // Timeout grades the current slots unless already graded.
        if (!isOK)
        {
            onOkButtonClicked();
        }
        timerImage.GetComponent<AudioSource>().Stop();
    }
    public override void StartGame()
    {
        base.StartGame();
        LoadQuestion();
        if (playButton != null)
        {
            gameTopBar.SetTitle("单词听力");
            playButton.onClick.AddListener(() =>
            {
                soundPlayer.PlaySound(BundleData.GetWordAudio(word));
            });
            // In the listening variant the limit of characters times spendTime starts only when
            // the word's audio ends.
            soundPlayer.PlaySound(BundleData.GetWordAudio(word), () =>
            {
                gameMaxTime = gameTime = Tools.RemoveSentensSymbol(word).Length * Director.gameScoreDataStruct.spendTime;
                StartCoroutine(PlayTimerAudio());
            });
        }
        if(wordText!=null)
        {
            gameTopBar.SetTitle("单词阅读");
            WordData.WordObj temp= Data.FindMasterWord(word);
            // Shows the first non-blank of c1, c2 and c3.
            if(temp.c1.Trim()!="")
            {
                wordText.text=temp.c1;
            }
            else if(temp.c2.Trim()!="")
            {
                wordText.text = temp.c2;
            }
            else 
            {
                wordText.text = temp.c3;
            }
        }
        Init();
    }
    public void Init()
    {
        timerImage.fillAmount = 1;
        limitTime = 0;
        string tempStr = Tools.RemoveSentensSymbol(word);
        // Every character, spaces included, gets a slot so the layout keeps word gaps. For "ice
        // cream" this makes 9 slots, of which 8 become answer slots, and 8 tiles.
        for (int i = 0; i < tempStr.Length; i++)
        {
            if (tempStr[i].ToString().Trim() != "")
            {
                limitTime += 3;
            }
            CreateLetterTf1(i, tempStr[i].ToString());
        }
        // Tiles come from a shuffled copy of the same characters with blanks skipped, so tiles and
        // answer slots are equal in number.
        char[] tempArray = Tools.GetRandomList<char>(new List<char>(tempStr.ToCharArray())).ToArray();
        for (int i = 0; i < tempArray.Length; i++)
        {
            if (tempArray[i].ToString().Trim() != "")
            {
                CreateLetterTf2(i, tempArray[i].ToString());
            }
        }
        if (playButton != null)
        {
            AudioClip tempClip = BundleData.GetWordAudio(word);
            if(tempClip!=null)
            {
                limitTime+=tempClip.length;
            }
        }
        // Both rows and their container are laid out again after the new children are added.
        StartCoroutine(Tools.UpdateLayout(prefab1.parent.GetComponent<RectTransform>()));
        StartCoroutine(Tools.UpdateLayout(prefab2.parent.GetComponent<RectTransform>()));
        StartCoroutine(Tools.UpdateLayout(prefab2.parent.parent.GetComponent<RectTransform>()));
        if (wordText != null)
        {
            gameMaxTime = gameTime = Tools.RemoveSentensSymbol(word).Length * Director.gameScoreDataStruct.spendTime;
            StartCoroutine(PlayTimerAudio());
        }

    }
    private void CreateLetterTf1(int index, string str)
    {
        Transform tempTf = Instantiate(prefab1, prefab1.parent);
        tempTf.gameObject.SetActive(true);
        // A slot's Text child holds the correct letter and its Image/Text holds the placed one. An
        // inactive Image means the slot is empty.
        tempTf.Find("Image/Text").GetComponent<TextMeshProUGUI>().text = str;
        tempTf.Find("Text").GetComponent<TextMeshProUGUI>().text = str;
        tempTf.Find("Image").gameObject.SetActive(false);
        tempTf.Find("Image").GetComponent<Button>().onClick.RemoveAllListeners();
        tempTf.Find("Image").GetComponent<Button>().onClick.AddListener(() =>
        {
            soundPlayer.PlaySystemSound(clickClip);
            OnDeleteSelectLetterButtonClicked(tempTf);
            tempTf.Find("Image").gameObject.SetActive(false);
        });
        // Blank characters become invisible spacers and stay out of answerTfs, so they never need
        // filling.
        if (str.Trim() == "")
        {
            tempTf.Find("Image").gameObject.SetActive(false);
            tempTf.GetComponent<Image>().enabled = false;
        }
        else
        {
            answerTfs.Add(tempTf);
        }

    }
    private void CreateLetterTf2(int index, string str)
    {
        Transform tempTf = Instantiate(prefab2, prefab2.parent);
        tempTf.gameObject.SetActive(true);
        tempTf.Find("Image/Text").GetComponent<TextMeshProUGUI>().text = str;
        tempTf.Find("Image").gameObject.SetActive(true);
        tempTf.Find("Image").GetComponent<Button>().onClick.RemoveAllListeners();
        tempTf.Find("Image").GetComponent<Button>().onClick.AddListener(() =>
        {
            soundPlayer.PlaySystemSound(clickClip);
            Debug.Log("1");
            // Only an available tile fills a slot. After any click, the word is graded once no
            // tile remains available.
            if (tempTf.Find("Image").gameObject.activeSelf)
            {
                Debug.Log("2");
                OnSelectLetterButtonClicked(str, tempTf);
                tempTf.Find("Image").gameObject.SetActive(false);
            }
            if (IsOk())
            {
                Debug.Log("-------");
                onOkButtonClicked();
            }

        });
        letterTfs.Add(tempTf);
    }
    private void OnSelectLetterButtonClicked(string str, Transform tf)
    {
        if (answerTfs.Count <= 0)
        {
            return;
        }

        // Fills the first empty slot in word order, so a gap left by removal is filled next.
        for (int i = 0; i < answerTfs.Count; i++)
        {
            if (!answerTfs[i].Find("Image").gameObject.activeSelf)
            {
                Debug.Log("3");
                if (!intDic.ContainsKey(answerTfs[i]))
                {
                    intDic.Add(answerTfs[i], tf);
                }
                else
                {
                    intDic[answerTfs[i]] = tf;
                }
                answerTfs[i].Find("Image").gameObject.SetActive(true);
                answerTfs[i].Find("Image/Text").GetComponent<TextMeshProUGUI>().text = str;
                break;
            }

        }

    }
    private void OnDeleteSelectLetterButtonClicked(Transform tf)
    {
        if (!intDic.ContainsKey(tf))
        {
            return;
        }
        intDic[tf].Find("Image").gameObject.SetActive(true);
        intDic.Remove(tf);
    }
    public override void EndGame()
    {
        float time;
        float score;
        if (answerIsCorrect)
        {
            // Correct answers report 90% of gameOKTime per letter, so 10 for a 5-letter word gives
            // 1.8. Wrong ones report 1.1 times the Director's maximum.
            time = gameOKTime * 0.9f / Tools.RemoveSentensSymbol(word).Length;
            score = 100;
        }
        else
        {
            time = Director.gameScoreDataStruct.gameMaxTime * 1.1f;
            score = 0;
        }
        Debug.Log("[更新时间]" + time + "  " + score);
        Director.GameEvaluate(time, score);
        base.EndGame();
    }
    public override void LoadQuestion()
    {
        base.LoadQuestion();
        word = element.index;
        image.sprite = Tools.LoadWordSprite(word);
        if (playButton != null)
        {
            soundPlayer.PlaySound(BundleData.GetWordAudio(word));
        }
    }

    public override void onOkButtonClicked()
    {
        base.onOkButtonClicked();
        // Only the first grading calls onCorrectAnswer or onWrongAnswer. After that, a correct
        // board shows the next button, and a wrong one plays the wrong sound and shows the answer
        // again.
        if (Judge() == true)
        {
            if (!isOK)
            {
                onCorrectAnswer();
            }
            else
            {
                ShowWrongGroup(true);
            }
        }
        else
        {
            if (!isOK)
            {
                onWrongAnswer();
            }
            else
            {
                soundPlayer.PlaySystemSound(seWrong);
            }
            ShowAnswer();
        }
        isOK = true;
        clearBlocker.SetActive(false);
    }
    public bool Judge()
    {
        // Grading silences the countdown warning sound.
        timerImage.GetComponent<AudioSource>().Stop();
        if (answerTfs.Count <= 0)
        {
            return false;
        }
        // Every slot must be filled with a letter equal to its own correct letter, so equal
        // letters may be placed in either order.
        foreach (Transform tf in answerTfs)
        {
            if (!tf.Find("Image").gameObject.activeSelf)
            {
                return false;
            }
            if (tf.Find("Text").GetComponent<TextMeshProUGUI>().text != tf.Find("Image/Text").GetComponent<TextMeshProUGUI>().text)
            {
                return false;
            }
        }

        // On success the slots lose their click listeners, so letters can no longer be removed.
        if (answerTfs.Count > 0)
        {
            foreach (Transform tf in answerTfs)
            {
                tf.Find("Image").GetComponent<Button>().onClick.RemoveAllListeners();
            }
        }
        return true;
    }
    public bool IsOk()
    {
        foreach (Transform tf in letterTfs)
        {
            if (tf.Find("Image").gameObject.activeSelf == true)
            {
                return false;
            }
        }
        return true;
    }
    public void ShowAnswer()
    {
        if (answerTfs.Count <= 0)
        {
            return;
        }
        if (letterTfs.Count <= 0)
        {
            return;
        }
        // Clears the mappings, shows each slot's correct letter over its placed one, and makes
        // every tile available again.
        intDic.Clear();
        foreach (Transform tf in answerTfs)
        {
            tf.Find("Text").gameObject.SetActive(true);
            tf.Find("Image").gameObject.SetActive(false);
        }
        foreach (Transform tf in letterTfs)
        {
            tf.Find("Image").gameObject.SetActive(true);
        }
    }
    public void OnTipButtonClicked()
    {
        Sequence sqe = DOTween.Sequence();
        // The tip image slides over one second, and the open and close buttons swap only after the
        // move ends.
        sqe.Append(imageTf.DOMove(inTf.position, 1));
        sqe.AppendCallback(() =>
        {
            openButtonObj.SetActive(false);
            closeButtonObj.SetActive(true);
        });
    }

    public void OnCloseTipButtonClicked()
    {
        Sequence sqe = DOTween.Sequence();
        sqe.Append(imageTf.DOMove(outTf.position, 1));
        sqe.AppendCallback(() =>
        {
            openButtonObj.SetActive(true);
            closeButtonObj.SetActive(false);
        });
    }
    IEnumerator PlayTimerAudio()
    {
        // The warning sound starts five seconds before the limit, or at once if the limit is
        // shorter: a 12 s limit waits 7 s. It is skipped if the word was graded meanwhile.
        float time = gameMaxTime - 5;
        if (time < 0)
        {
            time = 0;
        }
        yield return new WaitForSeconds(time);
        if (!isOK)
        {
            timerImage.GetComponent<AudioSource>().Play();
        }
    }

    public override void onNextButtonClicked()
    {
        base.onNextButtonClicked();
    }
    public override void FlagDone()
    {
        base.FlagDone();
        // A correct answer ends the round; a wrong one only clears the blocker.
        if (answerIsCorrect)
        {
            EndGame();
        }
        else
        {
            clearBlocker.SetActive(false);
        }
    }

    private void ShowWrongGroup(bool show)
    {
        // Shows the next button and blocker with OK hidden, or the reverse.
        clearBlocker.SetActive(show);
        nextButton.SetActive(show);
        okButton.SetActive(!show);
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
}
