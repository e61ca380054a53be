using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Grows an answer field with its text: the height follows the lines, and the width follows the
/// text too unless fixedWidth is set.
/// </summary>
[RequireComponent(typeof(InputField))]
public class InputFieldScaler : MonoBehaviour
{
    public int fontSize = 24;
    public bool fixedWidth;
    public Vector2 minSize = new Vector2(100, 40);
    public int padding = 10;

    private InputField inputField;

    void Start()
    {
        inputField = GetComponent<InputField>();
        if (inputField.textComponent != null)
            inputField.textComponent.fontSize = fontSize;
        inputField.onValueChanged.AddListener(_ => Resize());
        Resize();
    }

    /// <summary>
    /// Sizes the field to its text plus the padding, never below the minimum size.
    /// </summary>
    public void Resize()
    {
        Text text = inputField.textComponent;
        if (text == null)
            return;
        text.text = inputField.text;
        var rect = (RectTransform)transform;
        float width = fixedWidth ? rect.sizeDelta.x : Mathf.Max(minSize.x, text.preferredWidth + padding * 2);
        float height = Mathf.Max(minSize.y, text.preferredHeight + padding * 2);
        rect.sizeDelta = new Vector2(width, height);
    }
}
