// Stand-in for Unity's UI (UnityEngine.UI, RectTransform, CanvasGroup): nothing is drawn; components keep their
// state (Text.text, Toggle.isOn, Slider.value, Dropdown.options/value, InputField.text); Button.onClick calls its listeners for real.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
        // with no parent layout to stretch over, the size is sizeDelta
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        // upper-right corner relative to the anchor: moving it grows the size and shifts the position by the pivot's share
        public Vector2 offsetMax
        {
            get { Vector2 p = anchoredPosition; return new Vector2(p.x + sizeDelta.x * (1 - pivot.x), p.y + sizeDelta.y * (1 - pivot.y)); }
            set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += new Vector2(d.x * pivot.x, d.y * pivot.y); }
        }
    }

    public partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public abstract partial class UIBehaviour : MonoBehaviour { }

    public abstract partial class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => GetComponent<RectTransform>();
        /// <summary>
        /// This does nothing here, and Image does not override it, unlike Unity, where an Image
        /// with a sprite resizes its RectTransform to the sprite's native size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public abstract partial class MaskableGraphic : Graphic { }

    public partial class Text : MaskableGraphic
    {
        string t = "";
        public virtual string text { get { return t; } set { t = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
    }

    public partial class Image : MaskableGraphic
    {
        float fill = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public partial class RawImage : MaskableGraphic
    {
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    public partial class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Image image { get; set; }
        /// <summary>
        /// This throws when there is no current EventSystem, unlike Unity, which returns without
        /// selecting anything.
        /// </summary>
        public virtual void Select() { EventSystems.EventSystem.current.SetSelectedGameObject(gameObject); }
    }

    public partial class Button : Selectable
    {
        [Serializable] public partial class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public partial class Toggle : Selectable
    {
        /// <summary>
        /// This is a plain property, so setting it fires no value-changed event and ignores any
        /// toggle group, unlike Unity's Toggle.
        /// </summary>
        public bool isOn { get; set; }
    }

    public partial class Slider : Selectable
    {
        // no script sets a range: the value stays as set
        public float value { get; set; }
    }

    public partial class Dropdown : Selectable
    {
        [Serializable]
        public partial class OptionData
        {
            public string text { get; set; }
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        int v;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        // clamped to the options (ignored while there are none)
        public int value { get { return v; } set { if (options.Count > 0) v = Mathf.Clamp(value, 0, options.Count - 1); } }
        public void ClearOptions() { options.Clear(); v = 0; }
        public void AddOptions(List<OptionData> o) { options.AddRange(o); }
        public void AddOptions(List<string> o) { foreach (string s in o) options.Add(new OptionData(s)); }
        public void RefreshShownValue() { }   // the caption is art
    }

    public partial class InputField : Selectable
    {
        string t = "";
        public int selectionFocusPosition { get; set; }
        public string text { get { return t; } set { t = value ?? ""; } }
    }

    public partial class Scrollbar : Selectable
    {
        float v;
        public float size { get; set; } = 0.2f;
        public float value { get { return v; } set { v = Mathf.Clamp01(value); } }
    }

    public partial class ScrollRect : UIBehaviour
    {
        public Scrollbar verticalScrollbar { get; set; }
    }

    public partial class LayoutElement : UIBehaviour
    {
        public float minHeight { get; set; } = -1f;
    }

    public partial class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }
}
