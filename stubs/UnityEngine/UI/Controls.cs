// Stand-in for Unity's UI package (not Unity's code): Selectable, Button, Toggle, Slider, Dropdown, ScrollRect, GridLayoutGroup.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] Graphic m_TargetGraphic;
        [SerializeField] SpriteState m_SpriteState;

        public Image image { get { return m_TargetGraphic as Image; } }
        public SpriteState spriteState { get { return m_SpriteState; } }

        protected override void Awake() { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); }
    }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        [SerializeField] bool m_IsOn;
        /// <summary>
        /// Setting isOn only stores the value here; Unity's Toggle also raises onValueChanged and
        /// updates its toggle group and graphic.
        /// </summary>
        public bool isOn { get { return m_IsOn; } set { m_IsOn = value; } }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value;
        /// <summary>
        /// The value is clamped to 0..1 here with no other effect; Unity's Slider clamps to its
        /// minValue..maxValue (0..1 by default), rounds when wholeNumbers is set, and raises
        /// onValueChanged.
        /// </summary>
        public virtual float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public string text { get { return m_Text; } set { m_Text = value; } }
        }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }

        public void AddOptions(List<string> options) { foreach (var s in options) m_Options.Add(new OptionData(s)); }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] Vector2 m_Spacing;
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }

    // The view is the scroll rect's own rect. A drag moves the content by the pointer's delta, x always, y when vertical (no elasticity, no inertia).
    // onValueChanged fires with normalizedPosition when the content has moved: during a drag and at LateUpdate.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        bool m_Dragging, m_HasPrev;
        Vector2 m_PrevPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalizedPosition(0), GetNormalizedPosition(1)); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }

        // Along one axis: the view's min and size, the content's min (in the view's space: its parent) and size.
        void Bounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            Rect v = ((RectTransform)transform).rect, c = m_Content.rect;
            Vector2 p = m_Content.anchoredPosition;
            viewMin = axis == 0 ? v.xMin : v.yMin; viewSize = axis == 0 ? v.width : v.height;
            contentMin = axis == 0 ? p.x + c.xMin : p.y + c.yMin; contentSize = axis == 0 ? c.width : c.height;
        }

        float GetNormalizedPosition(int axis)
        {
            float viewMin, viewSize, contentMin, contentSize;
            Bounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
            if (contentSize <= viewSize) return viewMin > contentMin ? 1 : 0;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        void SetNormalizedPosition(float value, int axis)
        {
            float viewMin, viewSize, contentMin, contentSize;
            Bounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
            float move = viewMin - value * (contentSize - viewSize) - contentMin;
            Vector2 p = m_Content.anchoredPosition;
            if (axis == 0) p.x += move; else p.y += move;
            m_Content.anchoredPosition = p;
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
            if (position != m_Content.anchoredPosition) m_Content.anchoredPosition = position;
        }

        void CheckValueChanged()
        {
            if (m_Content == null) return;
            Vector2 p = m_Content.anchoredPosition;
            bool moved = m_HasPrev && p != m_PrevPosition;
            m_PrevPosition = p; m_HasPrev = true;
            if (moved) m_OnValueChanged.Invoke(normalizedPosition);
        }

        protected virtual void LateUpdate() { CheckValueChanged(); }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            CheckValueChanged();
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            SetContentAnchoredPosition(m_Content.anchoredPosition + eventData.delta);
            CheckValueChanged();
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false;
        }
    }
}
