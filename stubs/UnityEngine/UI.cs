// Stand-in for the Unity engine (UnityEngine.UI): Unity is the host and is not rebuilt here. Each control keeps its
// state and raises its events when its value changes, as Unity's do; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();
        public virtual void SetNativeSize() { }
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }
    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        float fill = 1;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public float alphaHitTestMinimumThreshold { get; set; }
        public override void SetNativeSize() { if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public override void SetNativeSize() { if (texture != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height); }
    }

    public class Text : MaskableGraphic
    {
        string value = "";
        public virtual string text { get => value; set => this.value = value ?? ""; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMaxSize { get; set; } = 40;
        public float lineSpacing { get; set; } = 1;
        /// <summary>An estimate: half the font size per character, one line.</summary>
        public float preferredWidth => value.Length * fontSize * 0.5f;
        public float preferredHeight => fontSize * lineSpacing * (1 + value.Count(c => c == '\n'));
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.gray, selectedColor = Color.white, disabledColor = Color.gray, colorMultiplier = 1, fadeDuration = 0.1f };
    }
    public struct Navigation { public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 } public Mode mode; public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic }; }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        bool interactableValue = true;
        public bool interactable { get => interactableValue; set => interactableValue = value; }
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public virtual bool IsInteractable()
        {
            if (!interactableValue) return false;
            for (var t = transform; t != null; t = t.parent) { var g = t.GetComponent<CanvasGroup>(); if (g != null && !g.interactable) return false; if (g != null && g.ignoreParentGroups) break; }
            return true;
        }
        protected override void Awake() { targetGraphic ??= GetComponent<Graphic>(); }
        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
        /// <summary>A press selects the control, as in Unity.</summary>
        public virtual void OnPointerDown(PointerEventData eventData) { if (IsInteractable()) EventSystem.current?.SetSelectedGameObject(gameObject, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>A click: runs onClick when the button is active and interactable, as a pointer click would.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
        public virtual void OnSubmit(BaseEventData eventData) => OnPointerClick(null);
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public Graphic graphic { get; set; }
        ToggleGroup groupValue;
        bool on;
        public ToggleGroup group
        {
            get => groupValue;
            set { groupValue?.Unregister(this); groupValue = value; if (value != null && isActiveAndEnabled) value.Register(this); if (on && value != null) value.NotifyToggleOn(this); }
        }
        public bool isOn { get => on; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        void Set(bool value, bool notify)
        {
            if (on == value) return;
            if (!value && groupValue != null && !groupValue.allowSwitchOff && groupValue.IsOnlyOn(this) && isActiveAndEnabled) return;
            on = value;
            if (graphic != null) graphic.canvasRenderer?.SetAlpha(on ? 1 : 0);
            if (on && groupValue != null && isActiveAndEnabled) groupValue.NotifyToggleOn(this, notify);
            if (notify) onValueChanged.Invoke(on);
        }
        protected override void OnEnable() { groupValue?.Register(this); if (on) groupValue?.NotifyToggleOn(this, false); }
        protected override void OnDisable() { groupValue?.Unregister(this); }
        /// <summary>
        /// As with Button, no mouse button is checked, unlike Unity, which flips the toggle only
        /// for a left click.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnSubmit(BaseEventData eventData) => OnPointerClick(null);
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }
        internal void Register(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        internal void Unregister(Toggle t) => toggles.Remove(t);
        internal bool IsOnlyOn(Toggle t) => toggles.Count(x => x.isOn) == 1 && t.isOn;
        public void NotifyToggleOn(Toggle toggle) => NotifyToggleOn(toggle, true);
        public void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (var t in toggles.ToList())
            {
                if (t == toggle) continue;
                if (sendCallback) { var allow = allowSwitchOff; allowSwitchOff = true; t.isOn = false; allowSwitchOff = allow; }
                else t.SetIsOnWithoutNotify(false);
            }
        }
        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn);
        public void SetAllTogglesOff() => SetAllTogglesOff(true);
        public void SetAllTogglesOff(bool sendCallback)
        {
            var allow = allowSwitchOff; allowSwitchOff = true;
            foreach (var t in toggles.ToList()) if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            allowSwitchOff = allow;
        }
    }

    /// <summary>What InputField and TMP_InputField share: the text and its limit, the caret, focus and submit.</summary>
    public abstract class InputFieldBase : Selectable, ISubmitHandler
    {
        string value = "";
        public int characterLimit { get; set; }
        public bool isFocused { get; private set; }
        public int caretPosition { get; set; }
        public string text { get => value; set => Set(value); }
        protected abstract bool IsPassword { get; }
        /// <summary>Puts the text (masked for a password) on the text component.</summary>
        protected abstract void ShowText(string shown);
        protected abstract void Changed(string v);
        protected abstract void EndEdit(string v);
        protected abstract void Submitted(string v);
        void Set(string v)
        {
            v ??= "";
            if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
            if (value == v) return;
            value = v;
            ShowText(IsPassword ? new string('*', v.Length) : v);
            caretPosition = v.Length;
            Changed(v);
        }
        /// <summary>
        /// Focus is given at once. Unity's ActivateInputField only marks the field to take focus at
        /// its next update, so isFocused turns true a frame later there.
        /// </summary>
        public void ActivateInputField() => isFocused = true;
        public void DeactivateInputField() => DeactivateInputField(false);
        public void DeactivateInputField(bool clearSelection) { if (isFocused) { isFocused = false; EndEdit(value); } }
        public virtual void OnSubmit(BaseEventData eventData) { Submitted(value); DeactivateInputField(); }
        public override void OnSelect(BaseEventData eventData) => ActivateInputField();
        public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();
    }

    public class InputField : InputFieldBase
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public OnValidateInput onValidateInput { get; set; }
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public ContentType contentType { get; set; }
        public InputType inputType { get; set; }
        public LineType lineType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public bool multiLine => lineType != LineType.SingleLine;
        protected override bool IsPassword => contentType == ContentType.Password || inputType == InputType.Password;
        protected override void ShowText(string shown) { if (textComponent != null) textComponent.text = shown; }
        protected override void Changed(string v) => onValueChanged.Invoke(v);
        protected override void EndEdit(string v) => onEndEdit.Invoke(v);
        protected override void Submitted(string v) => onSubmit.Invoke(v);
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        float min, max = 1, current;
        public float minValue { get => min; set { min = value; Set(current, true); } }
        public float maxValue { get => max; set { max = value; Set(current, true); } }
        public virtual float value { get => current; set => Set(value, true); }
        public void SetValueWithoutNotify(float v) => Set(v, false);
        void Set(float v, bool notify)
        {
            v = Mathf.Clamp(v, Math.Min(min, max), Math.Max(min, max));
            if (current == v) return;
            current = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        float current; float sizeValue = 0.2f;
        public float value { get => current; set { var v = Mathf.Clamp01(value); if (v == current) return; current = v; onValueChanged.Invoke(v); } }
        public void SetValueWithoutNotify(float v) => current = Mathf.Clamp01(v);
        public float size { get => sizeValue; set => sizeValue = Mathf.Clamp01(value); }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public Vector2 velocity { get; set; }
        Vector2 normalized = new Vector2(0, 1);
        public Vector2 normalizedPosition
        {
            get => normalized;
            set
            {
                // Only the stored value and the scrollbars change; the content is never moved, as
                // nothing is laid out.
                var v = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (v == normalized) return;
                normalized = v;
                if (horizontalScrollbar != null) horizontalScrollbar.SetValueWithoutNotify(v.x);
                if (verticalScrollbar != null) verticalScrollbar.SetValueWithoutNotify(v.y);
                onValueChanged.Invoke(v);
            }
        }
        public float verticalNormalizedPosition { get => normalized.y; set => normalizedPosition = new Vector2(normalized.x, value); }
        /// <summary>
        /// Dragging and the scroll wheel do nothing here; the position changes only when it is set.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData data) { }
    }

    /// <summary>What Dropdown and TMP_Dropdown share: the options, the chosen one and its caption.</summary>
    public abstract class DropdownBase<TOption> : Selectable, IPointerClickHandler
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<TOption> options { get; set; } = new List<TOption>();
        public RectTransform template { get; set; }
        public bool IsExpanded { get; private set; }
        int current;
        public int value { get => current; set => Set(value, true); }
        public void SetValueWithoutNotify(int v) => Set(v, false);
        protected abstract TOption Option(string text, Sprite image);
        protected abstract string TextOf(TOption option);
        protected abstract void ShowCaption(string text);
        // As Unity's: a value other than the current one (before it is clamped to the options) is set and notified.
        void Set(int v, bool notify)
        {
            if (v == current || options.Count == 0) return;
            current = Mathf.Clamp(v, 0, options.Count - 1); RefreshShownValue();
            if (notify) onValueChanged.Invoke(current);
        }
        public void RefreshShownValue() => ShowCaption(options.Count > 0 ? TextOf(options[Mathf.Clamp(current, 0, options.Count - 1)]) : "");
        public void AddOptions(List<string> list) { options.AddRange(list.Select(s => Option(s, null))); RefreshShownValue(); }
        public void AddOptions(List<TOption> list) { options.AddRange(list); RefreshShownValue(); }
        public void AddOptions(List<Sprite> list) { options.AddRange(list.Select(s => Option(null, s))); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); current = 0; RefreshShownValue(); }
        /// <summary>
        /// Only a flag: no list of items is built from the template, so an option is chosen by
        /// setting value.
        /// </summary>
        public void Show() => IsExpanded = true;
        public void Hide() => IsExpanded = false;
        /// <summary>
        /// Opens even when the control is inactive or not interactable; Unity's Show returns at
        /// once in those cases.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) => Show();
    }

    public class Dropdown : DropdownBase<Dropdown.OptionData>
    {
        [Serializable] public class OptionData { public string text; public Sprite image; public OptionData() { } public OptionData(string text) { this.text = text; } public OptionData(Sprite image) { this.image = image; } public OptionData(string text, Sprite image) { this.text = text; this.image = image; } }
        public Text captionText { get; set; }
        public Image captionImage { get; set; }
        protected override OptionData Option(string text, Sprite image) => new OptionData(text, image);
        protected override string TextOf(OptionData option) => option.text;
        protected override void ShowCaption(string text) { if (captionText != null) captionText.text = text; }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        /// <summary>
        /// Children are never arranged: padding, spacing and constraintCount are kept but not used.
        /// </summary>
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 spacing { get; set; }
        public int constraintCount { get; set; } = 2;
    }
    public class ContentSizeFitter : UIBehaviour
    {
        /// <summary>
        /// Does nothing: the size never follows the content.
        /// </summary>
        public void SetLayoutHorizontal() { }
        public void SetLayoutVertical() { }
    }
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float scaleFactor { get; set; } = 1;
    }
    public class Mask : UIBehaviour { public bool showMaskGraphic { get; set; } = true; }
    public static class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing, as no layout is computed.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> vertices = new List<UIVertex>();
        public int currentVertCount => vertices.Count;
        public void Clear() => vertices.Clear();
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = vertices[i];
        public void AddVert(UIVertex v) => vertices.Add(v);
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) => vertices.Add(new UIVertex { position = position, color = color, uv0 = new Vector4(uv0.x, uv0.y, 0, 0) });
        public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(vertices); }
        public void AddUIVertexTriangleStream(List<UIVertex> stream) => vertices.AddRange(stream);
        /// <summary>
        /// The indices are ignored and the vertices are appended as they are; Unity builds the
        /// triangles from them.
        /// </summary>
        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices) => vertices.AddRange(verts);
        public void Dispose() { }
    }
    public struct UIVertex { public Vector3 position, normal; public Vector4 tangent; public Color32 color; public Vector4 uv0, uv1; }
    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic => GetComponent<Graphic>();
        public abstract void ModifyMesh(VertexHelper vh);
    }
    /// <summary>
    /// Adds nothing; Unity's Shadow adds an offset, tinted copy of each vertex.
    /// </summary>
    public class Shadow : BaseMeshEffect { public override void ModifyMesh(VertexHelper vh) { } }
    public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
}
