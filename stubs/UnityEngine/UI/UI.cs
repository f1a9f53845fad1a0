// Stand-ins for UnityEngine.UI: the components hold their values; Button, Toggle, Slider and
// InputField call their listeners when their value changes or when they are clicked.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public Material material { get; set; }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public void SetAllDirty() { }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic, IScreenText
    {
        public string text { get; set; } = string.Empty;
        public int fontSize { get; set; } = 14;
        public Font font { get; set; }
        public TextAnchor alignment { get; set; }
        public float preferredWidth { get { return text.Length * fontSize * 0.6f; } }
        /// <summary>
        /// Both sizes are estimates from character and line counts, not measured from the font as
        /// in Unity; for example, two lines at size 14 give a height of 33.6.
        /// </summary>
        public float preferredHeight { get { return fontSize * 1.2f * (1 + text.Split('\n').Length - 1); } }
        string IScreenText.ScreenText { get { return text; } }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        /// <summary>
        /// This reads and writes sprite itself; in Unity overrideSprite is held apart, and setting
        /// it leaves sprite unchanged.
        /// </summary>
        public Sprite overrideSprite { get { return sprite; } set { sprite = value; } }
        public Type type { get; set; }
        public float fillAmount { get; set; } = 1f;
        public bool preserveAspect { get; set; }
        public void SetNativeSize() { }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        /// <summary>
        /// This returns the Image on the same object and drops assignments; Unity's image is
        /// targetGraphic as an Image, and setting it sets targetGraphic.
        /// </summary>
        public Image image { get { return GetComponent<Image>(); } set { } }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool is_on_;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        /// <summary>
        /// The group is only stored, so switching a toggle on does not turn the others in its group
        /// off, as Unity's ToggleGroup does.
        /// </summary>
        public ToggleGroup group { get; set; }
        public bool isOn
        {
            get { return is_on_; }
            set { if (is_on_ == value) return; is_on_ = value; onValueChanged.Invoke(value); }
        }
    }

    public class ToggleGroup : Behaviour
    {
        public bool allowSwitchOff { get; set; }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float value_;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public float normalizedValue
        {
            get { return maxValue == minValue ? 0f : (value_ - minValue) / (maxValue - minValue); }
            set { this.value = minValue + value * (maxValue - minValue); }
        }
        public float value
        {
            get { return value_; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == value_) return;
                value_ = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable, IScreenText
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        string text_ = string.Empty;
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public int characterLimit { get; set; }
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public bool isFocused { get { return false; } }
        public string text
        {
            get { return text_; }
            set
            {
                string v = value ?? string.Empty;
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == text_) return;
                text_ = v;
                onValueChanged.Invoke(v);
            }
        }
        public void ActivateInputField() { }
        string IScreenText.ScreenText { get { return text_; } }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public Vector2 normalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; }
        public float horizontalNormalizedPosition { get; set; }
        public bool vertical { get; set; } = true;
        public bool horizontal { get; set; }
        public void StopMovement() { }
    }

    public class LayoutGroup : Behaviour { }
    public class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing { get; set; } }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup { public Vector2 cellSize { get; set; } public Vector2 spacing { get; set; } }
    public class ContentSizeFitter : Behaviour { }
    public class LayoutElement : Behaviour { public float preferredHeight { get; set; } public float preferredWidth { get; set; } }
    public class Mask : Behaviour { }
    public class Outline : Behaviour { public Color effectColor { get; set; } }
    public class Shadow : Behaviour { public Color effectColor { get; set; } }
    public class CanvasScaler : Behaviour { }
    public class GraphicRaycaster : Behaviour { }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
