/*
 * Reports whether the field's text exactly matches answer, using an ordinal, case-sensitive
 * comparison.
 */
using UnityEngine;
using UnityEngine.UI;

public class WordInputField : MonoBehaviour
{
    public Text idxText;
    public InputField inputField;
    public string answer;

    public bool isRight()
    {
        bool isRight = false;
        if(answer.Equals(inputField.text))
        {
            isRight = true;
        }
        return isRight;
    }
}
