// Stand-in for UnityEngine.UI: the controls keep their state (text, sprite, isOn, value, onClick, ...) and nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return Transform.MakeRect(gameObject); } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public virtual Texture mainTexture { get { return null; } }
        public virtual void SetNativeSize() { }
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { m_Color.a = alpha; }
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { m_Color = targetColor; }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public Type type;
        public FillMethod fillMethod;
        public bool fillClockwise = true;
        public int fillOrigin;
        public bool preserveAspect;
        public override Texture mainTexture { get { return m_Sprite == null ? null : m_Sprite.texture; } }
        public override void SetNativeSize() { if (m_Sprite != null) rectTransform.sizeDelta = m_Sprite.rect.size; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public TextAnchor alignment;
        public int fontSize = 14;
        public bool supportRichText = true;
        public bool resizeTextForBestFit;
        public float lineSpacing = 1f;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public float preferredWidth { get { return m_Text.Length * fontSize * 0.6f; } }
        public float preferredHeight { get { return (m_Text.Count(c => c == '\n') + 1) * fontSize * 1.2f; } }
        public Text() { m_Color = new Color(0.196f, 0.196f, 0.196f, 1f); }
    }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect = new Rect(0, 0, 1, 1);
        public override Texture mainTexture { get { return m_Texture; } }
        public override void SetNativeSize() { if (m_Texture != null) rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height); }
    }

    [Serializable]
    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode;
        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        public Transition transition = Transition.ColorTint;
        public Navigation navigation = Navigation.defaultNavigation;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        // Unset, the Image on the same object (as the editor would have assigned).
        public Graphic targetGraphic { get { return m_TargetGraphic != null ? m_TargetGraphic : (m_TargetGraphic = GetComponent<Image>()); } set { m_TargetGraphic = value; } }
        public Image image { get { return targetGraphic as Image; } set { m_TargetGraphic = value; } }
        public virtual bool IsInteractable() { return m_Interactable && isActiveAndEnabled; }
        public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
        // A click on an active, interactable button invokes onClick.
        public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
        void Press() { if (IsInteractable()) m_OnClick.Invoke(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool AnyTogglesOn() { return toggles.Any(t => t != null && t.isOn); }
        public IEnumerable<Toggle> ActiveToggles() { return toggles.Where(t => t != null && t.isOn); }
        public void SetAllTogglesOff() { foreach (Toggle t in toggles.ToArray()) if (t != null) t.isOn = false; }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn = true;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;
        public ToggleGroup group
        {
            get { return m_Group; }
            set { if (m_Group != null) Lifetime.RemoveRef(m_Group.toggles, this); m_Group = value; if (value != null) value.toggles.Add(this); }
        }
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && m_Group != null) foreach (Toggle t in m_Group.toggles.ToArray()) if (t != this && t != null && t.isOn) t.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) isOn = !isOn; }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_Value;
        public float minValue = 0f, maxValue = 1f;
        public bool wholeNumbers;
        public Direction direction;
        public RectTransform fillRect, handleRect;
        public SliderEvent onValueChanged = new SliderEvent();
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
        public float normalizedValue { get { return maxValue == minValue ? 0f : (m_Value - minValue) / (maxValue - minValue); } set { this.value = minValue + (maxValue - minValue) * value; } }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        [SerializeField] float m_Value, m_Size = 0.2f;
        public int numberOfSteps;
        public Direction direction;
        public RectTransform handleRect;
        public ScrollEvent onValueChanged = new ScrollEvent();
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
        public float value { get { return m_Value; } set { float v = Mathf.Clamp01(value); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); } }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        public Text captionText, itemText;
        public Image captionImage;
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
        public int value
        {
            get { return m_Value; }
            set
            {
                int v = m_Options.Count == 0 ? 0 : Mathf.Clamp(value, 0, m_Options.Count - 1);
                if (v == m_Value) return;
                m_Value = v; RefreshShownValue(); onValueChanged.Invoke(v);
            }
        }
        public void RefreshShownValue() { if (captionText != null && m_Value < m_Options.Count) captionText.text = m_Options[m_Value].text; }
        public void AddOptions(List<string> options) { m_Options.AddRange(options.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void Show() { }
        public void Hide() { }
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
        public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        [SerializeField] Text m_TextComponent;
        public Graphic placeholder;
        public int characterLimit;
        public ContentType contentType;
        public LineType lineType;
        public bool readOnly;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public bool isFocused { get; private set; }
        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) return;
                m_Text = v;
                if (m_TextComponent != null) m_TextComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
        public void ActivateInputField() { isFocused = true; }
        public void DeactivateInputField() { if (isFocused) { isFocused = false; onEndEdit.Invoke(m_Text); } }
        // What typing then leaving the field does (host/tests).
        public void SimulateEdit(string newText) { text = newText; onEndEdit.Invoke(m_Text); }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true, inertia = true;
        public MovementType movementType = MovementType.Elastic;
        public Scrollbar horizontalScrollbar, verticalScrollbar;
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        [SerializeField] Vector2 m_Normalized = new Vector2(0f, 1f);
        public Vector2 normalizedPosition { get { return m_Normalized; } set { m_Normalized = value; onValueChanged.Invoke(value); } }
        public float horizontalNormalizedPosition { get { return m_Normalized.x; } set { normalizedPosition = new Vector2(value, m_Normalized.y); } }
        public float verticalNormalizedPosition { get { return m_Normalized.y; } set { normalizedPosition = new Vector2(m_Normalized.x, value); } }
        public void StopMovement() { velocity = Vector2.zero; }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { if (content != null) content.anchoredPosition += new Vector2(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0); }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
    public class RectMask2D : UIBehaviour { }
    public class GraphicRaycaster : UIBehaviour { public bool ignoreReversedGraphics = true; }

    // --- Layout ---
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }
    public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }
    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    // No layout pass runs in this stand-in; SetDirty only marks the group.
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        [NonSerialized] protected DrivenRectTransformTracker m_Tracker;
        [NonSerialized] Vector2 m_TotalMinSize, m_TotalPreferredSize, m_TotalFlexibleSize;
        [NonSerialized] List<RectTransform> m_RectChildren = new List<RectTransform>();
        [NonSerialized] internal bool dirty;

        public RectOffset padding { get { return m_Padding; } set { SetProperty(ref m_Padding, value); } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { SetProperty(ref m_ChildAlignment, value); } }
        protected RectTransform rectTransform { get { return Transform.MakeRect(gameObject); } }
        protected List<RectTransform> rectChildren { get { return m_RectChildren; } }

        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            foreach (Transform t in rectTransform.children)
            {
                RectTransform rt = t as RectTransform;
                if (rt == null || t.destroyed || !t.gameObject.activeInHierarchy) continue;
                ILayoutIgnorer ig = t.gameObject.components.OfType<ILayoutIgnorer>().FirstOrDefault();
                if (ig == null || !ig.ignoreLayout) m_RectChildren.Add(rt);
            }
        }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        public virtual float minWidth { get { return m_TotalMinSize.x; } }
        public virtual float preferredWidth { get { return m_TotalPreferredSize.x; } }
        public virtual float flexibleWidth { get { return m_TotalFlexibleSize.x; } }
        public virtual float minHeight { get { return m_TotalMinSize.y; } }
        public virtual float preferredHeight { get { return m_TotalPreferredSize.y; } }
        public virtual float flexibleHeight { get { return m_TotalFlexibleSize.y; } }
        public virtual int layoutPriority { get { return 0; } }

        protected float GetTotalMinSize(int axis) { return m_TotalMinSize[axis]; }
        protected float GetTotalPreferredSize(int axis) { return m_TotalPreferredSize[axis]; }
        protected float GetTotalFlexibleSize(int axis) { return m_TotalFlexibleSize[axis]; }

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMinSize[axis] = totalMin;
            m_TotalPreferredSize[axis] = Mathf.Max(totalMin, totalPreferred);
            m_TotalFlexibleSize[axis] = totalFlexible;
        }

        // Where the children start on an axis: the padding, plus the spare room times the alignment (0, 0.5, 1).
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            float spare = rectTransform.rect.size[axis] - required;
            int a = (int)childAlignment;
            float align = axis == 0 ? (a % 3) * 0.5f : (a / 3) * 0.5f;
            return (axis == 0 ? padding.left : padding.top) + spare * align;
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos) { SetChildAlongAxis(rect, axis, pos, rect.sizeDelta[axis]); }
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            Vector2 sd = rect.sizeDelta; sd[axis] = size; rect.sizeDelta = sd;
            Vector2 ap = rect.anchoredPosition;
            ap[axis] = axis == 0 ? pos + size * rect.pivot.x : -pos - size * (1f - rect.pivot.y);
            rect.anchoredPosition = ap;
        }

        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue))) return;
            currentValue = newValue;
            SetDirty();
        }
        protected void SetDirty() { dirty = true; }
        protected bool isRootLayoutGroup { get { Transform p = transform.parent; return p == null || p.GetComponent<ILayoutGroup>() == null; } }
        protected virtual void OnTransformChildrenChanged() { SetDirty(); }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
        public Corner startCorner;
        public Axis startAxis;
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;
        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutHorizontal() { }
        public override void SetLayoutVertical() { }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true, childForceExpandHeight = true, childControlWidth, childControlHeight;
        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutHorizontal() { }
        public override void SetLayoutVertical() { }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }
        public FitMode horizontalFit, verticalFit;
        public void SetLayoutHorizontal() { }
        public void SetLayoutVertical() { }
    }

    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1, m_FlexibleWidth = -1, m_FlexibleHeight = -1;
        public bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
        public float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
        public float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
        public int layoutPriority { get { return 1; } }
        public void CalculateLayoutInputHorizontal() { }
        public void CalculateLayoutInputVertical() { }
    }

    public static class LayoutUtility
    {
        // The largest preferred size the object's layout elements give on the axis (0 when none does).
        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            float best = 0f;
            foreach (ILayoutElement e in rect.gameObject.components.OfType<ILayoutElement>())
                best = Mathf.Max(best, axis == 0 ? Mathf.Max(e.minWidth, e.preferredWidth) : Mathf.Max(e.minHeight, e.preferredHeight));
            return best;
        }
        public static float GetPreferredWidth(RectTransform rect) { return GetPreferredSize(rect, 0); }
        public static float GetPreferredHeight(RectTransform rect) { return GetPreferredSize(rect, 1); }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public ScaleMode uiScaleMode;
        public ScreenMatchMode screenMatchMode;
        public Vector2 referenceResolution = new Vector2(800, 600);
        public float matchWidthOrHeight;
        public float scaleFactor = 1f;
        public float referencePixelsPerUnit = 100f;
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic { get { return GetComponent<Graphic>(); } }
    }
    public class Shadow : BaseMeshEffect
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
        public bool useGraphicAlpha = true;
    }
    public class Outline : Shadow { }
}
