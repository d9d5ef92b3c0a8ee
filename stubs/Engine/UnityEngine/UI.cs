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
        [SerializeField] internal Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return Transform.MakeRect(gameObject); } }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        /// <summary>
        /// The sprite's rect size is used as it is, unlike Unity, which divides it by the image's
        /// pixels per unit and also sets anchorMax to anchorMin.
        /// </summary>
        public override void SetNativeSize() { if (m_Sprite != null) rectTransform.sizeDelta = m_Sprite.rect.size; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] internal string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public TextAnchor alignment;
        public Text() { m_Color = new Color(0.196f, 0.196f, 0.196f, 1f); }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        // Unset, the Image on the same object (as the editor would have assigned).
        internal Graphic targetGraphic { get { return m_TargetGraphic != null ? m_TargetGraphic : (m_TargetGraphic = GetComponent<Image>()); } set { m_TargetGraphic = value; } }
        public Image image { get { return targetGraphic as Image; } set { m_TargetGraphic = value; } }
        /// <summary>
        /// Canvas groups are not consulted, unlike Unity, where a parent CanvasGroup with
        /// interactable off makes the control non-interactable.
        /// </summary>
        public virtual bool IsInteractable() { return m_Interactable && isActiveAndEnabled; }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] internal class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        // A click on an active, interactable button invokes its click event.
        public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
        void Press() { if (IsInteractable()) m_OnClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] internal class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn = true;
        internal ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
        /// <summary>
        /// Any pointer button toggles here, unlike Unity, which reacts only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) isOn = !isOn; }
    }

    public class Slider : Selectable
    {
        [Serializable] internal class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_Value;
        internal float minValue = 0f, maxValue = 1f;
        internal bool wholeNumbers;
        internal SliderEvent onValueChanged = new SliderEvent();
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
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Size = 0.2f;
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
        }
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        internal Text captionText;
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
        internal void RefreshShownValue() { if (captionText != null && m_Value < m_Options.Count) captionText.text = m_Options[m_Value].text; }
        /// <summary>
        /// This does nothing, unlike Unity, where a left click on an interactable dropdown opens
        /// its option list.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] internal class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        [SerializeField] Text m_TextComponent;
        internal int characterLimit;
        public SubmitEvent onEndEdit = new SubmitEvent();
        internal OnChangeEvent onValueChanged = new OnChangeEvent();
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
    }

    // --- Layout ---
    internal interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
    }
    public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }
    public interface ILayoutSelfController : ILayoutController { }
    internal interface ILayoutIgnorer { bool ignoreLayout { get; } }

    // No layout pass runs in this stand-in; SetDirty does nothing.
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        [SerializeField] internal RectOffset m_Padding = new RectOffset();
        [SerializeField] internal TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        [NonSerialized] protected DrivenRectTransformTracker m_Tracker;
        [NonSerialized] Vector2 m_TotalMinSize, m_TotalPreferredSize;
        [NonSerialized] List<RectTransform> m_RectChildren = new List<RectTransform>();

        public RectOffset padding { get { return m_Padding; } set { SetProperty(ref m_Padding, value); } }
        internal TextAnchor childAlignment { get { return m_ChildAlignment; } set { SetProperty(ref m_ChildAlignment, value); } }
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
        public virtual float minHeight { get { return m_TotalMinSize.y; } }
        public virtual float preferredHeight { get { return m_TotalPreferredSize.y; } }

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMinSize[axis] = totalMin;
            m_TotalPreferredSize[axis] = Mathf.Max(totalMin, totalPreferred);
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

        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue))) return;
            currentValue = newValue;
            SetDirty();
        }
        protected void SetDirty() { }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { }
        public enum Axis { Horizontal = 0 }
        public enum Constraint { FixedColumnCount = 1, FixedRowCount = 2 }
        /// <summary>
        /// No override here calls SetLayoutInputForAxis, so this group's min and preferred sizes
        /// stay 0 and its children are never moved, unlike Unity, whose grid reports sizes from
        /// cell size, spacing and constraint and places the children in cells.
        /// </summary>
        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutHorizontal() { }
        public override void SetLayoutVertical() { }
    }

    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1;
        public bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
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
    }

    /// <summary>
    /// Nothing is scaled, unlike Unity, which sets the canvas scale factor from the scaler's mode.
    /// </summary>
    public class CanvasScaler : UIBehaviour { }

    public abstract class BaseMeshEffect : UIBehaviour { }
    public class Shadow : BaseMeshEffect
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }
    public class Outline : Shadow { }
}
