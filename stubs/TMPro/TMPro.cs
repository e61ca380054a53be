// Stand-in for TextMesh Pro (TMPro), the Unity package: Unity is the host and is not rebuilt here. The text
// components keep their text and raise their events as the package's do; nothing is laid out or drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        internal string id, linkText;
        public int linkTextfirstCharacterIndex, linkTextLength;
        public string GetLinkID() => id;
        public string GetLinkText() => linkText;
    }
    public struct TMP_WordInfo { public int firstCharacterIndex, lastCharacterIndex, characterCount; internal string word; public string GetWord() => word; }
    /// <summary>A character and its box in the text's local space (the layout estimate of preferredWidth: half the font size wide, one font size a line).</summary>
    public struct TMP_CharacterInfo { public char character; public int index; public bool isVisible; public Vector3 bottomLeft, topRight; }
    public class TMP_TextInfo
    {
        public int characterCount, wordCount, linkCount, lineCount = 1;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_WordInfo[] wordInfo = new TMP_WordInfo[0];
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        string value = "";
        public virtual string text { get => value; set { this.value = value ?? ""; havePropertiesChanged = true; } }
        public bool havePropertiesChanged { get; set; }
        public float fontSize { get; set; } = 36;
        public bool richText { get; set; } = true;
        public float lineSpacing { get; set; }
        public Vector4 margin { get; set; }
        /// <summary>The text without rich-text tags, split into characters, words and &lt;link&gt; runs.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                // Here a new TMP_TextInfo is built from the text on every read, unlike TextMesh
                // Pro, which keeps one object and fills it only when the text's mesh is generated.
                var info = new TMP_TextInfo();
                var links = new List<TMP_LinkInfo>();
                var plain = new System.Text.StringBuilder();
                // With richText on, every run between angle brackets is dropped. TextMesh Pro
                // drops only the tags it recognises and shows unknown ones as text.
                foreach (Match m in Regex.Matches(value, "<link=\"?([^\">]*)\"?>(.*?)</link>|<[^>]+>|[^<]+|<"))
                {
                    if (m.Groups[1].Success)
                    {
                        var inner = Regex.Replace(m.Groups[2].Value, "<[^>]+>", "");
                        links.Add(new TMP_LinkInfo { id = m.Groups[1].Value, linkText = inner, linkTextfirstCharacterIndex = plain.Length, linkTextLength = inner.Length });
                        plain.Append(inner);
                    }
                    else if (!richText || !m.Value.StartsWith("<") || m.Value == "<") plain.Append(m.Value);
                }
                var s = plain.ToString();
                info.characterCount = s.Length;
                int line = 0, column = 0;
                info.characterInfo = s.Select((c, i) =>
                {
                    var ci = new TMP_CharacterInfo { character = c, index = i, isVisible = !char.IsWhiteSpace(c),
                        bottomLeft = new Vector3(column * fontSize * 0.5f, -(line + 1) * fontSize), topRight = new Vector3((column + 1) * fontSize * 0.5f, -line * fontSize) };
                    if (c == '\n') { line++; column = 0; } else column++;
                    return ci;
                }).ToArray();
                info.wordInfo = Regex.Matches(s, @"[\w']+").Cast<Match>().Select(m => new TMP_WordInfo { firstCharacterIndex = m.Index, lastCharacterIndex = m.Index + m.Length - 1, characterCount = m.Length, word = m.Value }).ToArray();
                info.wordCount = info.wordInfo.Length;
                info.linkInfo = links.ToArray(); info.linkCount = links.Count;
                // Only line breaks start a line here, since nothing wraps. TextMesh Pro also
                // counts the lines that word wrapping makes at the text box's width.
                info.lineCount = 1 + s.Count(c => c == '\n');
                return info;
            }
        }
        public string GetParsedText() => new string(textInfo.characterInfo.Select(c => c.character).ToArray());
        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, float arg0) => text = Format(sourceText, arg0);
        public void SetText(string sourceText, float arg0, float arg1) => text = Format(sourceText, arg0, arg1);
        static string Format(string s, params float[] a) => Regex.Replace(s, @"\{(\d)(?::(\d+))?\}", m => { var v = a[int.Parse(m.Groups[1].Value)]; return m.Groups[2].Success ? v.ToString("F" + m.Groups[2].Value) : v.ToString(); });
        /// <summary>
        /// Does nothing here because textInfo is rebuilt on each read. In TextMesh Pro this
        /// regenerates the text so that textInfo is current.
        /// </summary>
        public void ForceMeshUpdate() { }
        public void ForceMeshUpdate(bool ignoreActiveState, bool forceTextReparsing) { }
        /// <summary>An estimate: half the font size per character, one line per line break.</summary>
        public float preferredWidth => GetParsedText().Split('\n').Max(l => l.Length) * fontSize * 0.5f;
        public float preferredHeight => fontSize * textInfo.lineCount;
        public Vector2 GetPreferredValues() => new Vector2(preferredWidth, preferredHeight);
        public Vector2 GetPreferredValues(string t) { var old = value; value = t ?? ""; var r = GetPreferredValues(); value = old; return r; }
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public static class TMP_TextUtilities
    {
        /// <summary>The link whose characters' boxes hold the position, or -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            var info = text.textInfo;
            // The camera is ignored, and the position is only offset by the transform's position,
            // with no rotation or scale. TextMesh Pro converts a screen position into the text's
            // space through the camera.
            var local = position - text.transform.position;
            for (int l = 0; l < info.linkCount; l++)
                for (int i = info.linkInfo[l].linkTextfirstCharacterIndex; i < info.linkInfo[l].linkTextfirstCharacterIndex + info.linkInfo[l].linkTextLength; i++)
                {
                    var c = info.characterInfo[i];
                    if (local.x >= c.bottomLeft.x && local.x < c.topRight.x && local.y >= c.bottomLeft.y && local.y < c.topRight.y) return l;
                }
            return -1;
        }
    }

    public class TMP_InputField : InputFieldBase
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public OnValidateInput onValidateInput { get; set; }
        public TMP_Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        /// <summary>
        /// Setting contentType changes nothing else here. In TextMesh Pro it also sets the line
        /// type, input type and character validation to match.
        /// </summary>
        public ContentType contentType { get; set; }
        public InputType inputType { get; set; }
        public LineType lineType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public bool richText { get; set; } = true;
        public bool multiLine => lineType != LineType.SingleLine;
        public bool onFocusSelectAll { get; set; } = true;
        protected override bool IsPassword => contentType == ContentType.Password || inputType == InputType.Password;
        protected override void ShowText(string shown) { if (textComponent != null) textComponent.text = shown; }
        protected override void Changed(string v) => onValueChanged.Invoke(v);
        protected override void EndEdit(string v) => onEndEdit.Invoke(v);
        protected override void Submitted(string v) => onSubmit.Invoke(v);
    }

    public class TMP_Dropdown : DropdownBase<TMP_Dropdown.OptionData>
    {
        [Serializable]
        public class OptionData
        {
            public string text { get; set; }
            public Sprite image { get; set; }
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
        }
        public TMP_Text captionText { get; set; }
        public Image captionImage { get; set; }
        public TMP_Text itemText { get; set; }
        protected override OptionData Option(string text, Sprite image) => new OptionData(text, image);
        protected override string TextOf(OptionData option) => option.text;
        protected override void ShowCaption(string text) { if (captionText != null) captionText.text = text; }
    }
}
