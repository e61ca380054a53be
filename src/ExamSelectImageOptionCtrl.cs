/*
 * Drives one image answer option, a Toggle inside a ToggleGroup. Each Init overload fills the
 * label and picture, rewires the toggle's handler, then sets the toggle from the stored answer. In
 * answer-review mode it locks the toggle, marks the user's choice, flags a wrong choice red and
 * flags the correct unchosen option green; otherwise it only reselects the saved answer. The first
 * overload reads ExamManagerBase and labels by option id, while the second reads
 * ExaminationManagerBase, labels by position letter and reports to ResiveExamAnswer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ExamSelectImageOptionCtrl : ExamSelectOptionBase
{
    public Image image;
    public GameObject selectIndexObj;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public override void Init(Option option, bool isDo, List<string> selfAnswer, bool isRight, string rightAnswer)
    {
        base.Init(option, isDo, selfAnswer, isRight, rightAnswer);

        if (option != null)
        {
            indexText.text = option.id;

            selectedObj.SetActive(false);

            selectIndexObj.SetActive(false);

            // The option text is passed as the picture's address; unlike the second overload, the
            // image box is not reshaped to the sprite.
            image.sprite = WebTools.DownLoadSpriteByUrl(option.option);

            if (ExamManagerBase.Instance.isLookAnswer)
            {
                GetComponent<Toggle>().interactable = false;
            }

            // Clearing first stops a reused object from stacking handlers. The handler is attached
            // before isOn is assigned below, so each of those assignments runs it whenever it
            // changes the value.
            GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
            GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool b) {

                if (b)
                {
                    indexText.text = "<color=#FFFFFF>" + option.id + "</color>";
                    selectedObj.SetActive(true);
                    selectIndexObj.SetActive(true);
                }
                else
                {
                    indexText.text = "<color=#5B9CFF>" + option.id + "</color>";
                    selectedObj.SetActive(false);
                    selectIndexObj.SetActive(false);
                }

                if (!ExamManagerBase.Instance.isLookAnswer)
                {
                    // Outside review mode every change is sent to the ToggleGroup's object, where
                    // ExamSelectOptionsCtrl.ResiveAnswer reads the group's active toggle and
                    // stores it as the answer.
                    GetComponent<Toggle>().group.gameObject.SendMessage("ResiveAnswer");
                }

            });

            // Example: outside review mode with saved answer "B", the B clone's isOn turns true
            // further down, its handler runs and ResiveAnswer records "B" again.
            GetComponent<Toggle>().isOn = false;
            if (ExamManagerBase.Instance.isLookAnswer)
            {
                GetComponent<Toggle>().interactable = false;
                if (isDo)
                {
                    // Here the match with the first saved answer is case-sensitive, while the
                    // non-review branch below ignores case.
                    if (option.id == selfAnswer[0])
                    {
                        GetComponent<Toggle>().isOn = true;
                        if (isRight)
                        {
                            indexText.text = "<color=#FFFFFF>" + option.id + "</color>";
                        }
                        else
                        {
                            redObj?.SetActive(true);
                            indexText.text = "<color=#FFFFFF>" + option.id + "</color>";
                        }
                    }
                    else
                    {
                        GetComponent<Toggle>().isOn = false;
                        if (option.id == rightAnswer)
                        {
                            greenObj?.SetActive(true);
                            indexText.text = "<color=#FFFFFF>" + option.id + "</color>";
                        }
                    }
                }
                else
                {
                    GetComponent<Toggle>().isOn = false;
                    if (option.id == rightAnswer)
                    {
                        greenObj?.SetActive(true);
                        indexText.text = "<color=#FFFFFF>" + option.id + "</color>";
                    }
                }
            }
            else
            {
                // Both sides are upper-cased, so a saved "b" reselects option "B".
                if (isDo && selfAnswer != null &&selfAnswer.Count >0 && option.id.ToUpper() == selfAnswer[0].ToUpper())
                {
                    GetComponent<Toggle>().isOn = true;
                    indexText.text = "<color=#FFFFFF>" + option.id + "</color>";
                }
            }
        }
    }

    public override void Init(ExaminationOptionDate option, bool isDo, List<string> selfAnswer, bool isRight, string rightAnswer, int pIdx)
    {
        base.Init(option, isDo, selfAnswer, isRight, rightAnswer, pIdx);

        if (option != null)
        {
            // The label is the letter at position pIdx rather than option.id, so the first option
            // shows A and pIdx must stay between 0 and 25. option.id is still the value compared
            // with the answers.
            indexText_Tmp.text = bigLetters[pIdx].ToString();

            selectedObj.SetActive(false);

            selectIndexObj.SetActive(false);

            // option.op goes through Tools.Base64StringToSprite, and SetSprite then reshapes the
            // image box to the sprite's proportions.
            SetSprite(image, Tools.Base64StringToSprite(option.op));

            if (ExaminationManagerBase.Instance.isLookAnswer)
            {
                GetComponent<Toggle>().interactable = false;
            }

            GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
            GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool b) {

                if (b)
                {
                    indexText_Tmp.text = "<color=#FFFFFF>"+ bigLetters[pIdx].ToString() + "</color>";
                    selectedObj.SetActive(true);
                    selectIndexObj.SetActive(true);
                }
                else
                {
                    // Deselected letters turn grey here, where the first overload uses blue.
                    indexText_Tmp.text = "<color=#666666>"+ bigLetters[pIdx].ToString() + "</color>";
                    selectedObj.SetActive(false);
                    selectIndexObj.SetActive(false);
                }

                if (!ExaminationManagerBase.Instance.isLookAnswer)
                {
                    GetComponent<Toggle>().group.gameObject.SendMessage("ResiveExamAnswer");
                }

            });

            GetComponent<Toggle>().isOn = false;
            if (ExaminationManagerBase.Instance.isLookAnswer)
            {
                GetComponent<Toggle>().interactable = false;
                if (isDo)
                {
                    if (option.id == selfAnswer[0])
                    {
                        GetComponent<Toggle>().isOn = true;
                        if (isRight)
                        {
                            indexText_Tmp.text = "<color=#FFFFFF>"+ bigLetters[pIdx].ToString() + "</color>";
                        }
                        else
                        {
                            redObj?.SetActive(true);
                            indexText_Tmp.text = "<color=#FFFFFF>"+ bigLetters[pIdx].ToString() + "</color>";
                        }
                    }
                    else
                    {
                        GetComponent<Toggle>().isOn = false;
                        if (option.id == rightAnswer)
                        {
                            greenObj?.SetActive(true);
                            indexText_Tmp.text = "<color=#FFFFFF>"+ bigLetters[pIdx].ToString() + "</color>";
                        }
                    }
                }
                else
                {
                    GetComponent<Toggle>().isOn = false;
                    if (option.id == rightAnswer)
                    {
                        greenObj?.SetActive(true);
                        indexText_Tmp.text = "<color=#FFFFFF>"+ bigLetters[pIdx].ToString() + "</color>";
                    }
                }
            }
            else
            {
                if (isDo && selfAnswer != null && selfAnswer.Count > 0 && option.id.ToUpper() == selfAnswer[0].ToUpper())
                {
                    GetComponent<Toggle>().isOn = true;
                    indexText_Tmp.text = "<color=#FFFFFF>"+ bigLetters[pIdx].ToString() + "</color>";
                }
            }
        }
    }

    /// <summary>
    /// Wide images keep the current width and shrink the height; tall images keep the height and
    /// shrink the width. For example, a width of 200 with a 400x200 texture (ratio 2) gives a
    /// height of 100, and a height of 300 with a 100x200 texture (ratio 0.5) gives a width of
    /// 150.
    /// </summary>
    private void SetSprite(Image img, Sprite sprite)
    {
        // 获取RectTransform组件
        RectTransform rt = img.GetComponent<RectTransform>();

        // 计算比例
        float aspectRatio = (float)sprite.texture.width / sprite.texture.height;

        // A ratio of exactly 1 takes the width branch, so a 150-wide box with a 64x64 texture
        // becomes 150x150. The ratio comes from the texture's full size, not the sprite's rect.
        if (aspectRatio >= 1)
        {
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.x / aspectRatio);
        }
        else
        {
            rt.sizeDelta = new Vector2(rt.sizeDelta.y * aspectRatio, rt.sizeDelta.y);
        }

        // 设置Image的Sprite
        img.sprite = sprite;
    }

    /// <summary>
    /// Position labels for the second Init overload; with 26 entries, only the first 26 options can
    /// be labelled.
    /// </summary>
    private List<char> bigLetters = new List<char> { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };
    
}
